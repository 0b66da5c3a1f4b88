/*
 * Tags native callback methods; its delegate type argument is discarded.
 */
using System;

[AttributeUsage (AttributeTargets.Method)]
public sealed class MonoPInvokeCallbackAttribute : System.Attribute
{
    public MonoPInvokeCallbackAttribute (Type t) {}
}

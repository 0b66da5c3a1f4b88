/*
 * Adds an in-place list shuffle and a Toggle.Set overload. The overload reaches the Toggle's
 * non-public two-argument Set method through reflection, and the static constructor finds that
 * method once.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Facebook.Unity;
using UnityEngine.UI;

public static class ExtensionsMethods {
    public static void Shuffle<T>(this IList<T> list)
    {
        // Fisher–Yates: for three items, index 2 swaps with a random index from 0 to 2, then index
        // 1 swaps with one from 0 to 1. Lists with 0 or 1 items are left unchanged.
        int n = list.Count;
        while (n > 1)
        {
            n--;
            var k = rng.Next(n + 1);
            var value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    private static System.Random rng = new System.Random();

    #region UI.Toggle
    private static MethodInfo toggleSetMethod;

    static ExtensionsMethods() {
        MethodInfo[] methods = typeof(Toggle).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance);
        for (int i = 0; i < methods.Length; i++) {
            if (methods[i].Name == "Set" && methods[i].GetParameters().Length == 2) {
                toggleSetMethod = methods[i];
                break;
            }
        }
    }

    public static void Set(this Toggle instance, bool value, bool sendCallback) {
        // This works only if the static constructor found the method; otherwise toggleSetMethod is
        // null and the call throws.
        toggleSetMethod.Invoke(instance, new object[] {value, sendCallback});
    }
    #endregion
}

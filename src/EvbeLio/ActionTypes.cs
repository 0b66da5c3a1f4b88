/*
 * Callback, modifier and enum types shared by action code.
 */
using System;

namespace EvbeLio
{
    public delegate void DelegateActionUpdated(Action action);
    public delegate void DelegateActionEnded(Action action);
    public delegate float Modifier(float time01);
    /// <summary>
    /// Flags combine bitwise: XY is X|Y (1+2=3) and XYZ is 7.
    /// </summary>
    public enum DirectionMask { X = 1, Y = 2, Z = 4, XY = 3, XYZ = 7 }
    public enum DirectionMode { Relative, Absolute }
}

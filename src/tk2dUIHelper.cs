using UnityEngine;

/// <summary>
/// Turns 2D Toolkit world coordinates (what the main camera sees) into coordinates of the uGUI
/// layout whose size Init was given, measured from the layout's centre.
/// </summary>
public static class tk2dUIHelper
{
    private static float _uGuiWidth;
    private static float _uGuiHeight;

    public static void Init(float uGuiWidth, float uGuiHeight)
    {
        _uGuiWidth = uGuiWidth;
        _uGuiHeight = uGuiHeight;
    }

    /// <summary>
    /// The world x goes to screen pixels through the main camera, then to the layout's width.
    /// Example: the middle of the screen gives 0, its right edge half the width.
    /// </summary>
    public static float ToUGuiXCoord(float x)
    {
        Camera cam = Camera.main;
        if (cam == null || Screen.width <= 0)
            return 0f;
        float screenX = cam.WorldToScreenPoint(new Vector3(x, 0f, 0f)).x;
        return (screenX / Screen.width - 0.5f) * _uGuiWidth;
    }
}

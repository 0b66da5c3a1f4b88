using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class MaskCollectionCorrection
{
    /// <summary>
    /// Static, so every instance shares one table; null until assigned.
    /// </summary>
    static Dictionary<string, int> fe;

    /// <summary>
    /// World units per pixel of the mask art. The board is laid out in mask pixels
    /// (GbParams.LayerMaskDimension), so one pixel is one unit.
    /// </summary>
    public const float kppm = 1f;

    /// <summary>
    /// Where a piece's sprite lies in the mask art, in pixels: its left, right, top and bottom
    /// edges and the art's width and height.
    /// </summary>
    public class TCollectionElementCorrectionInfo
    {
        public float l, r, t, b, w, h;
    }
}

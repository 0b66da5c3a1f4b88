using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Re-lays its object for the current layout. Each variant names the layout bits it is for
/// (GameUtils.ReTransformerMasks); reTransform applies the first variant whose bits are all in
/// the active mask. The popup manager runs retransformers by order, ties by index.
/// </summary>
public class ReTransformer : MonoBehaviour
{
    public enum Orientation
    {
        PadLanscape,
        PadPortrait,
        PhonePortrait
    }

    [System.Serializable]
    public class Variant
    {
        public int mask;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
    }

    public int order;

    [System.NonSerialized]
    public int index;

    [SerializeField]
    private List<Variant> variants = new List<Variant>();

    /// <summary>
    /// cameraScale is not used: the layout is in the camera's own units.
    /// </summary>
    public void reTransform(int mask, Vector2 cameraScale)
    {
        foreach (Variant variant in variants) {
            if ((variant.mask & mask) == variant.mask) {
                transform.localPosition = variant.localPosition;
                transform.localScale = variant.localScale;
                return;
            }
        }
    }
}

/*
 * Marks a renderer for popup fades; mode picks swapping to material, fading its own material, or
 * nothing.
 */
using UnityEngine;

public class GSPopupOpacityObject : MonoBehaviour
{
    public enum Mode
    {
        None,
        ChangeToOtherMaterial,
        UpdateObjectMaterial,
    };

    [SerializeField]
	public Mode mode;
    [SerializeField]
	public Material material = null;
    [SerializeField]
	public bool cacheMaterial = true;

	[System.NonSerialized]
	public Material _startedMaterial = null;
}

using UnityEngine;

[RequireComponent(typeof(GSInstantiatePoolItem))]
public class LoadIndicator : MonoBehaviour {
	/// <summary>
	/// One shared pool supplies the spinners. LORRONEXThreadedSprite uses it without a null check,
	/// so a pool must be set before a sprite shows its spinner.
	/// </summary>
	public static GSInstantiatePool activePool = null;
	
	
	public Vector2 size;
}

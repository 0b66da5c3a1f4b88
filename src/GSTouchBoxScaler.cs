/*
 * At Start, sizes the touch box to the rectangle between corner transforms UL and LR and moves
 * this object to its centre; UL (0, 2) and LR (4, 0) give box (4, 2) centred at (2, 1).
 */
using UnityEngine;

public class GSTouchBoxScaler : MonoBehaviour
{
	public Transform UL;
	public Transform LR;

	void Start() {
		var performer = GetComponent<GSTouchPerformer>();

		performer.boxSize = new Vector2(LR.position.x - UL.position.x,
		                                UL.position.y - LR.position.y);
		transform.position = new Vector3((LR.position.x + UL.position.x) / 2.0f,
		                                 (UL.position.y + LR.position.y) / 2.0f,
		                                 transform.position.z);
		performer.boxCenter = Vector2.zero;
	}
}

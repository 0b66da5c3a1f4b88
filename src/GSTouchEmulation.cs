/*
 * Simulated finger that the touch manager polls each frame while it is enabled and registered.
 * Switching touched on, keeping it on and switching it off produce Began, Moved and Ended touches
 * at the object's screen position. Destroying it ends any touches it still holds.
 */
using UnityEngine;

public class GSTouchEmulation : MonoBehaviour
{
	[System.NonSerialized]
	public int fingerId = 0;
	public bool touched = false;
	[System.NonSerialized]
	public bool previousTouched = false;
	[System.NonSerialized]
	public int tapCount = 1;
    public Camera touchCamera;

    Vector3 _startTransformPosition;
    Vector3 _startWorldPosition;

    public void initStartPositions() {
            // Called by the manager just before it reports Began, so touchPosition starts from the
            // object's screen point at that moment.
            _startTransformPosition = transform.position;
            Camera cam = touchCamera == null ? Camera.main : touchCamera;
            _startWorldPosition = cam.WorldToScreenPoint(transform.position);
    }

    public Vector2 touchPosition {
        get {
            Camera cam = touchCamera == null ? Camera.main : touchCamera;
            // Screen point recorded at Began plus how far the object has moved on screen since
            // then, both measured with the current camera.
            return cam.WorldToScreenPoint(transform.position) - 
                   cam.WorldToScreenPoint(_startTransformPosition) + 
                   _startWorldPosition;
        }
    }

	void OnEnable() {
		GSTouchManager.touchEmulations.Add(this);
	}
	
	void OnDisable() {
		GSTouchManager.touchEmulations.Remove(this);
	}

	void OnDestroy() {
		if (GSTouchManager.shared != null) {
			GSTouchManager.shared.cancelEmulateTouches(this, null);
		}
	}
}

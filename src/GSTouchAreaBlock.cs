/*
 * Makes its object swallow touches. It accepts every touch that begins on its performer, ignores
 * moves and ends, and vetoes every duplicate check, so while it holds a touch no other performer
 * can join a new one.
 */
using UnityEngine;
using System.Collections.ObjectModel;

[AddComponentMenu("[GS]/[GS] Touch block")]
[RequireComponent(typeof(GSTouchPerformer))]
public class GSTouchAreaBlock : MonoBehaviour, GSTouchPerformer.IHandler
{
	void Start() {
		GSTouchPerformer performer = GetComponent<GSTouchPerformer>();
		
		performer.handler = this;
	}
    
    public bool touchBegan(GSTouchPerformer touchPerformer, GSTouch touch, ReadOnlyCollection<GSTouchPerformer> casted) {
        return true;
    }
    public void touchMoved(GSTouchPerformer touchPerformer, GSTouch touch, bool isRayCast) {}
    public void touchEnded(GSTouchPerformer touchPerformer, GSTouch touch, bool isRayCast) {}

    public void touchDuplicate(GSTouchPerformer from, GSTouchPerformer to, GSTouchPerformer.enTouchDuplicate mode, ref bool canDuplicate) {
        canDuplicate = false;
    }
}

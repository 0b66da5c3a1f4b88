/*
 * Fades every mesh under a target transform over the action's duration, interpolating opacity and
 * applying it through FadeMesh to each MeshFilter mesh reached by GSUtils.enumChilds from the
 * root.
 */
using System;
using UnityEngine;

namespace EvbeLio {
public class FadeMeshWithChildren : Action {
	bool			_useShared;
	public float	fadeFrom	= 1;
	public float	fadeTo		= 1;
	float			_fadeStart  = 1;
	public FadeMeshWithChildren(float duration, float fadeFrom_, float fadeTo_, bool useShared) {
		_duration	= duration;
		_useShared = useShared;
		fadeFrom = fadeFrom_;
		_fadeStart = fadeFrom_;
		fadeTo = fadeTo_;
	}
	public override void update(GameObject target) {
		// Linear interpolation on time01: start 1, fadeTo 0 and time01 0.25 give (0-1)*0.25+1 =
		// 0.75; it reads _fadeStart, so later edits to public fadeFrom do not move the start.
		float	op = ((fadeTo - _fadeStart)*time01 + _fadeStart);
		setOpacity(target.transform, _useShared, op);
	}
	public static void setOpacity(Transform root, bool useShared, float a) {
		GSUtils.enumChilds(root, delegate(Transform child) {
			if(child.GetComponent<MeshFilter>() != null) {
				// useShared picks sharedMesh, the asset other objects also use; otherwise Unity's
				// mesh property, which gives this object its own copy.
				Mesh	mesh = useShared?child.GetComponent<MeshFilter> ().sharedMesh:child.GetComponent<MeshFilter>().mesh;
				if(mesh != null) {
					FadeMesh.setOpacity(mesh, a);
				}
			}
			return true;
		});
	}
}
}

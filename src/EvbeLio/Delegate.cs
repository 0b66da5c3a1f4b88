/*
 * Wraps caller-supplied callbacks as a timed action: on reinit the optional start callback runs
 * before the base reset, and each update calls the update callback.
 */
using System;
using UnityEngine;

namespace EvbeLio {
public class Delegate : Action {
	public delegate void ActionDelegate(Delegate action, GameObject target);
	ActionDelegate	_actionStart;
	ActionDelegate	_actionUpdate;
	public Delegate(float duration, ActionDelegate actionUpdate, ActionDelegate actionStart = null) {
		_duration	= duration;
		_actionStart	= actionStart;
		_actionUpdate	= actionUpdate;
	}
	public override void reinit(GameObject target) {
		if(_actionStart != null) {
			_actionStart(this, target);
		}
		base.reinit(target);
	}
	public override void update(GameObject target) {
		// The update callback is invoked unchecked, so the constructor requires a non-null one.
		_actionUpdate(this, target);
	}
}
}

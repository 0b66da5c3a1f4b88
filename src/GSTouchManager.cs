/*
 * Gathers touch input each frame from device touches, the left mouse button and registered
 * emulations, and routes it to GSTouchPerformer handlers. On Began it hit-tests performers under
 * the visible popup root for every camera, orders the hits by z, appends the always-listening
 * performers and lets handlers veto duplicates. A touch is kept only if some handler accepts it in
 * touchBegan. Moved and Ended touches are matched to kept touches by fingerId and forwarded to
 * each joined performer. Ending, cancelling and reassigning mark joins canceled, and a sweep after
 * each pass drops canceled joins and empty touches.
 */
using UnityEngine;
using System.Collections.Generic;

public class GSTouch
{
	/// <summary>
	/// Performers receiving this touch; filled on Began and emptied of canceled entries by the
	/// manager's sweep.
	/// </summary>
	public readonly List<GSTouchPerformer.Join> joins = new List<GSTouchPerformer.Join>();

	/// <summary>
	/// The began position is fixed here; assign never changes it, fingerId or joins.
	/// </summary>
	public GSTouch(TouchPhase phase, int fingerId, Vector2 positionTouch, bool checkMovePosition, int tapCount) {
		this.phase                 = phase;
		this.checkMovePosition     = checkMovePosition;
		this.beganPositionTouch    = positionTouch;
		this.positionTouch         = positionTouch;
		this.fingerId              = fingerId;
		this.tapCount              = tapCount;
	}

	public TouchPhase phase {
		get;
		private set;
	}

	public int fingerId {
		get;
		private set;
	}

    public int tapCount {
        get;
        private set;
    }

    public bool checkMovePosition {
		get;
		private set;
	}

	public Vector2 beganPositionTouch {
		get;
		private set;
	}

    public Vector2 positionTouch {
        get;
        private set;
    }

    public Vector3 beganPositionWorld(Camera cam = null) {
        return (cam == null ? Camera.main : cam).ScreenToWorldPoint(beganPositionTouch);
    }

    public Vector3 positionWorld(Camera cam = null) {
        return (cam == null ? Camera.main : cam).ScreenToWorldPoint(positionTouch);
    }

	/// <summary>
	/// Copies this frame's state into the kept touch while preserving where it began and which
	/// performers hold it.
	/// </summary>
	public void assign(GSTouch touch) {
		phase              = touch.phase;
		checkMovePosition  = touch.checkMovePosition;
		positionTouch      = touch.positionTouch;
        tapCount           = touch.tapCount;
	}

    public void ResetTouchCount() {
        tapCount = 1;
    }

    /// <summary>
    /// Matches by transform, so any joined performer on that object counts, including canceled
    /// joins not yet swept.
    /// </summary>
    public bool containsPerformer(Transform tr) {
		foreach (var join in joins) {
            if (join.performer.transform == tr) {
                return true;
            }
		}
		return false;
	}
}


public class GSTouchManager : MonoBehaviour
{
    /// <summary>
    /// Mouse multi-click counting: a press within 0.3 s of the previous press and within 5 pixels
    /// (squared distance 25) of the series' first press increments the count.
    /// </summary>
    float    mouseLastBeganTime = 0.0f;
    int      mouseTapCount = 0;

    [System.NonSerialized]
    public LayerMask raycastLayerMask = -1;

	public MonoBehaviour defaultButtonHandler;
	bool _touchEnabled = true;
	/// <summary>
	/// Touches still held by at least one join once the sweep has run.
	/// </summary>
	List<GSTouch> _touches = new List<GSTouch>();
	/// <summary>
	/// Performers that are offered every Began touch wherever it lands; they join with culling mask
	/// 0 and z 0, so they are served by the mask-0 passes of Moved and Ended.
	/// </summary>
	public List<GSTouchPerformer> performers = new List<GSTouchPerformer>();
    Vector2 mouseLastPosition = Vector2.zero;

	[SerializeField]
	public bool touchesEmulation = true;

	/// <summary>
	/// Static list that emulations add themselves to on enable and remove themselves from on
	/// disable.
	/// </summary>
	public static List<GSTouchEmulation> touchEmulations = new List<GSTouchEmulation>();
	/// <summary>
	/// Decremented before use, so emulated finger ids are -2, -3 and so on, never the mouse's -1.
	/// </summary>
	static int __emulateFingerId = -1;
	public static GSTouchEmulation createTouchEmulation() {
		__emulateFingerId--;
		var gameObject = new GameObject(string.Format("Touch Emulation [{0}]", __emulateFingerId));
		gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		gameObject.transform.localRotation = Quaternion.identity;
		var emulation		= gameObject.AddComponent<GSTouchEmulation>();
		emulation.fingerId	= __emulateFingerId;
		// Starts untouched, so no touch is produced until touched is set.
		emulation.touched	= false;
		return emulation;
	}
    public int touchesCount {
        get {
            return _touches.Count;
        }
    }
	void OnEnable() {
		// The most recently enabled manager becomes shared, and disabling any manager clears it.
		_shared = this;
	}
	
	void OnDisable() {
		_shared = null;
	}

	static GSTouchManager _shared = null;
	public static GSTouchManager shared {
		get {
			return _shared;
		}
	}

	public bool touchEnabled {
		get {
			return _touchEnabled;
		}
		set {
			// Switching off runs one pass with the flag already false, which cancels every touch
			// so handlers receive touchEnded.
			if (_touchEnabled && !value) {
				_touchEnabled = value;
				_processTouches();
			} else {
				_touchEnabled = value;
			}
		}
	}

	void Update() {
		if (_touchEnabled) {
			_processTouches();
		}
	}

	/// <summary>
	/// Returns the active popup's root only while that popup is fully visible; with null,
	/// hit-testing finds nothing and only the performers list is offered new touches.
	/// </summary>
	Transform _getActiveRoot() {
        var handler = GSPopupManager.shared.activeHandler;
        if ( handler == null) {
            return null;
        }
        if (GSPopupManager.shared.visibilityOf(handler) != GSPopupManager.VisibilityState.Visible) {
            return null;
        }
        var popupRoot = handler.popupGetRoot();
        if (popupRoot == null) {
            return null;
        }
		return popupRoot.transform;
	}

	void _processTouches() {
		if (_touchEnabled) {
			// This frame's raw touches: device touches first, then the mouse, then emulations.
			var castedTouches = new List<GSTouch>();
			foreach (var touch in Input.touches) {
				castedTouches.Add(new GSTouch(touch.phase, touch.fingerId, touch.position, false, touch.tapCount));
			}
			// The mouse is read only while no device touch is present.
			if (Input.touches.Length == 0) {
				if (Input.GetMouseButtonDown(0)) {
                    if (mouseTapCount == 0) {
                        mouseTapCount = 1;
                        // mouseLastPosition is updated only when a series starts, so distance is
                        // measured from the first press; presses at 0, 0.2 and 0.45 s on one spot
                        // count 1, 2, 3 because each gap is measured from the previous press.
                        mouseLastPosition = Input.mousePosition;
                    }
                    else {
                        if (Time.time - mouseLastBeganTime <= 0.3f && ((Vector2)Input.mousePosition - mouseLastPosition).sqrMagnitude <= 25.0f) {
                            mouseTapCount++;
                        } else {
                            mouseTapCount = 1;
                            mouseLastPosition = Input.mousePosition;
                        }
                    }
                    mouseLastBeganTime = Time.time;
                    // Mouse touches always use finger id -1.
                    castedTouches.Add(new GSTouch(TouchPhase.Began, -1, Input.mousePosition, false, mouseTapCount));
                }
                else if (Input.GetMouseButton(0)) {
					// A held button is reported as Moved every frame; checkMovePosition lets the
					// Moved branch skip frames without movement.
					castedTouches.Add(new GSTouch(TouchPhase.Moved, -1, Input.mousePosition, true, mouseTapCount));
				} else if (Input.GetMouseButtonUp(0)) {
					castedTouches.Add(new GSTouch(TouchPhase.Ended, -1, Input.mousePosition, false, mouseTapCount));
				}
			}

			if (touchesEmulation) {
				foreach (var emulation in touchEmulations) {
					if (emulation.touched) {
						// Edges of touched become phases: off to on gives Began, on to on gives
						// Moved, and on to off gives Ended.
						if (emulation.previousTouched) {
                            castedTouches.Add(new GSTouch(TouchPhase.Moved, emulation.fingerId, emulation.touchPosition, true, emulation.tapCount));
						} else {
                            // Must run before touchPosition is read, or the position would be
                            // based on stale start values.
                            emulation.initStartPositions();
                            castedTouches.Add(new GSTouch(TouchPhase.Began, emulation.fingerId, emulation.touchPosition, false, emulation.tapCount));
						}
					} else {
						if (emulation.previousTouched) {
                            castedTouches.Add(new GSTouch(TouchPhase.Ended, emulation.fingerId, emulation.touchPosition, true, emulation.tapCount));
						}
					}
					// Recorded after the phase is chosen, so the next frame compares against this
					// frame.
					emulation.previousTouched = emulation.touched;
				}
			}

            Transform activeRoot = _getActiveRoot();

            foreach (var touch in castedTouches) {
                if (touch.phase == TouchPhase.Began) {
                    var joins = new List<GSTouchPerformer.Join>();
                    var castedPerformers = new List<GSTouchPerformer>();
                    // Each camera converts the began screen point into its own world point before
                    // hit-testing.
                    foreach (Camera cam in Camera.allCameras) {
                        
                        Vector3 pointWorld = cam.ScreenToWorldPoint(touch.beganPositionTouch);
                        if (activeRoot != null) {
                            // The callback returns false for inactive objects and for paused
                            // GSPauseObject ones, and true otherwise.
                            GSUtils.enumChilds(activeRoot, (Transform child) => {
                                if (!child.gameObject.activeSelf)
                                    return false;

                                GSPauseObject pauseObject = child.GetComponent<GSPauseObject>();
                                if (pauseObject != null && pauseObject.isPaused)
                                    return false;

                                GSTouchPerformer touchPerformer = child.GetComponent<GSTouchPerformer>();
                                if (touchPerformer != null) {

                                    // isInTouchRegion expects the point in the child's local
                                    // space.
                                    Vector3 pointAtParent = child.InverseTransformPoint(pointWorld);

                                    if (touchPerformer.isInTouchRegion(pointAtParent)) {
                                        // Every hit goes into castedPerformers, but only active
                                        // performers with a handler join. A performer hit through
                                        // several cameras is added once per camera, each join
                                        // carrying that camera's culling mask.
                                        if (touchPerformer.isActive && touchPerformer.handler != null) {
                                            joins.Add (new GSTouchPerformer.Join(
                                                touchPerformer,
                                                (LayerMask) cam.cullingMask,
                                                child.position.z
                                                ));
                                        }
                                        castedPerformers.Add(touchPerformer);
                                    }
                                }

                                return true;
                            });
                        }
                    }

                    // Lower z is offered the touch first.
                    joins.Sort(delegate(GSTouchPerformer.Join a, GSTouchPerformer.Join b) {
                        return a.z.CompareTo(b.z);
                    });

                    // Global performers go after the sorted hits, so they are asked last; paused
                    // ones are skipped.
                    foreach (var performer in performers) {
                        if (performer.isActive && !GSUtils.isTransformPaused(performer.transform)) {
                            joins.Add(new GSTouchPerformer.Join(performer, (LayerMask) 0, 0.0f));
                        }
                    }

                    // Handlers share one flag by ref, so any of them can veto the candidate. Joins
                    // of other kept touches are asked with Other, and joins already accepted for
                    // this touch are asked with Same, in both directions.
                    foreach (var join in joins) {
                        bool canDuplicate = true;
                        foreach (var t in _touches) {
                            foreach (var tj in t.joins) {
                                tj.performer.handler.touchDuplicate(null, join.performer, GSTouchPerformer.enTouchDuplicate.Other, ref canDuplicate);
                                join.performer.handler.touchDuplicate(tj.performer, null, GSTouchPerformer.enTouchDuplicate.Other, ref canDuplicate);
                            }
                        }

                        foreach (var j in touch.joins) {
                            j.performer.handler.touchDuplicate(null, join.performer, GSTouchPerformer.enTouchDuplicate.Same, ref canDuplicate);
                            join.performer.handler.touchDuplicate(j.performer, null, GSTouchPerformer.enTouchDuplicate.Same, ref canDuplicate);
                        }

                        if (canDuplicate) {
                            // Only accepted joins are stored, and only they take part in later
                            // Same checks for this touch.
                            if (join.performer.handler.touchBegan(join.performer, touch, castedPerformers.AsReadOnly())) {
                                touch.joins.Add(join);
                            }
                        }

                    }
                    // A touch no handler accepted is dropped, so its later Moved and Ended phases
                    // find no match.
                    if (touch.joins.Count > 0) {
                        _touches.Add(touch);
                    }
                } else if (touch.phase == TouchPhase.Moved) {
                    foreach (var gtouch in _touches) {
                        if (gtouch.fingerId == touch.fingerId) {
							// Device moves always pass because checkMovePosition is false for
							// them; mouse and emulation moves pass only when the position changed.
							if (!touch.checkMovePosition || touch.positionTouch != gtouch.positionTouch) {
								gtouch.assign(touch);

								// A join gets one touchMoved for each camera whose culling mask
								// overlaps the join's stored mask.
								foreach (Camera cam in Camera.allCameras) {
									List<GSTouchPerformer> castedPerformers = null;
									foreach (var join in gtouch.joins) {
                                        if (join.isCanceled) {
                                            continue;
                                        }

                                        if (((int) join.cullingMask & cam.cullingMask) != 0) {
											// The hit list is built at most once per camera, and
											// only when a join wants it. This frame's touch began
											// where it is now, so the re-test uses the current
											// point.
											if (join.performer.rayCastMoved && castedPerformers == null) {
												castedPerformers = new List<GSTouchPerformer>();
												Vector3 pointWorld = cam.ScreenToWorldPoint(touch.beganPositionTouch);
                                                if (activeRoot != null) {
                                                    GSUtils.enumChilds(activeRoot, (Transform child) => {
                                                        if (!child.gameObject.activeSelf)
                                                            return false;

                                                        GSPauseObject pauseObject = child.GetComponent<GSPauseObject>();
                                                        if (pauseObject != null && pauseObject.isPaused)
                                                            return false;

                                                        GSTouchPerformer touchPerformer = child.GetComponent<GSTouchPerformer>();
                                                        if (touchPerformer != null) {

                                                            Vector3 pointAtParent = child.InverseTransformPoint(pointWorld);

                                                            if (touchPerformer.isInTouchRegion(pointAtParent)) {
                                                                castedPerformers.Add(touchPerformer);
                                                            }
                                                        }

                                                        return true;
                                                    });
                                                }
							                }

                                            // A join without rayCastMoved still gets a real result
                                            // if an earlier join for this camera built the list;
                                            // otherwise it gets false.
                                            bool isRayCast = false;
                                            if (castedPerformers != null) {
                                                isRayCast = castedPerformers.Contains(join.performer);
                                            }

                                            join.performer.handler.touchMoved(join.performer, gtouch, isRayCast);
										}
									}
								}

								// Global performers, whose mask 0 matches no camera, get exactly
								// one touchMoved per move, without a raycast result.
								foreach (var join in gtouch.joins) {
                                    if (join.isCanceled) {
                                        continue;
                                    }
                                   if (join.cullingMask == 0) {
										join.performer.handler.touchMoved(join.performer, gtouch, false);
									}
								}
							}
                        }
                    }
                } else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
                    foreach (var gtouch in _touches) {
                        if (gtouch.fingerId == touch.fingerId) {
							// Runs for every kept touch with this finger id, whether or not any of
							// its joins gets an end below.
							gtouch.assign(touch);
                            foreach (Camera cam in Camera.allCameras) {
								List<GSTouchPerformer> castedPerformers = null;
                                foreach (var join in gtouch.joins) {

                                    if (join.isCanceled) {
                                        continue;
                                    }

									if (((int) join.cullingMask & cam.cullingMask) != 0) {
										// Same lazy per-camera re-test as for moves, driven by
										// rayCastEnded.
										if (join.performer.rayCastEnded && castedPerformers == null) {
											castedPerformers = new List<GSTouchPerformer>();
											Vector3 pointWorld = cam.ScreenToWorldPoint(touch.beganPositionTouch);
                                            if (activeRoot != null) {
                                                GSUtils.enumChilds(activeRoot, (Transform child) => {
                                                    if (!child.gameObject.activeSelf)
                                                        return false;

                                                    GSPauseObject pauseObject = child.GetComponent<GSPauseObject>();
                                                    if (pauseObject != null && pauseObject.isPaused)
                                                        return false;

                                                    GSTouchPerformer touchPerformer = child.GetComponent<GSTouchPerformer>();
                                                    if (touchPerformer != null) {

                                                        Vector3 pointAtParent = child.InverseTransformPoint(pointWorld);

                                                        if (touchPerformer.isInTouchRegion(pointAtParent)) {
                                                            castedPerformers.Add(touchPerformer);
                                                        }
                                                    }

                                                    return true;
                                                });
                                            }
                                        }

										bool isRayCast = false;
										if (castedPerformers != null) {
											isRayCast = castedPerformers.Contains(join.performer);
										}
                                        // Marked before the call, so a cancel or reassign made
                                        // inside touchEnded skips this join instead of ending it
                                        // twice.
                                        join.isCanceled = true;
                                        join.performer.handler.touchEnded(join.performer, gtouch, isRayCast);
									}
								}
							}
							foreach (var join in gtouch.joins) {
                                if (join.isCanceled) {
                                    continue;
                                }
								if (join.cullingMask == 0) {
                                    join.isCanceled = true;
                                    join.performer.handler.touchEnded(join.performer, gtouch, false);
								}
							}
                        }
                    }
                }
            }
		} else {
			// With input disabled, every live join is ended through reassign with no target.
			cancelTouches(null, null);
		}
		// Sweep: stepping the index back after each RemoveAt keeps the next element from being
		// skipped.
		for (int i = 0; i < _touches.Count; ++i) {
			var gtouch = _touches[i];
			for (int j = 0; j < gtouch.joins.Count; ++j) {

				if (gtouch.joins[j].isCanceled) {
					gtouch.joins.RemoveAt(j);
					--j;
				}
			}
			if (gtouch.joins.Count <= 0) {
				_touches.RemoveAt(i);
				--i;
			}
		}
	}

	/// <summary>
	/// Ends every live join whose performer is the parent or below it; the sweep removes these
	/// joins later.
	/// </summary>
	public void cancelTouchesForParent(Transform parent) {
		foreach (var gtouch in _touches) {
			foreach (var join in gtouch.joins) {
                if (join.isCanceled) {
                    continue;
                }
                if (join.performer.transform.IsChildOf(parent)) {
                    join.isCanceled = true;
                    join.performer.handler.touchEnded(join.performer, gtouch, false);
                }
			}
		}
	}

	/// <summary>
	/// Filters match all touches or handlers when null. With no target, the join is canceled and
	/// ended. With a target, the old performer gets touchEnded and the join moves to toPerformer
	/// with its z but keeps its old culling mask. The join is canceled if toPerformer's handler
	/// refuses touchBegan, which receives an empty hit list.
	/// </summary>
	public void reassign(GSTouch touchReAssign, GSTouchPerformer.IHandler performerReAssign, GSTouchPerformer toPerformer) {
		foreach (var gtouch in _touches) {
			foreach (var join in gtouch.joins) {

                if (join.isCanceled) {
                    continue;
                }

				if (touchReAssign == null || gtouch == touchReAssign) {
					if (performerReAssign == null || join.performer.handler == performerReAssign) {
                        if (toPerformer == null) {
                            join.isCanceled = true;
                        }
						join.performer.handler.touchEnded(join.performer, gtouch, false);
                        if (toPerformer != null) {
							join.performer      = toPerformer;
                            join.z              = toPerformer.transform.position.z;

                            if (!join.performer.handler.touchBegan(toPerformer, gtouch, new List<GSTouchPerformer>().AsReadOnly())) {
                                join.isCanceled = true;
                            }
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Ends matching joins without moving them anywhere.
	/// </summary>
	public void cancelTouches(GSTouch touchCancel, GSTouchPerformer.IHandler performerHandler) {
        reassign(touchCancel, performerHandler, null);
	}

	/// <summary>
	/// Matches touches by the emulation's finger id; a null emulation matches every touch.
	/// </summary>
	public void cancelEmulateTouches(GSTouchEmulation touchCancel, GSTouchPerformer.IHandler performerHandler) {
		foreach (var gtouch in _touches) {
			foreach (var join in gtouch.joins) {

                if (join.isCanceled) {
                    continue;
                }

				if (touchCancel == null || gtouch.fingerId == touchCancel.fingerId) {
					if (performerHandler == null || join.performer.handler == performerHandler) {
                        join.isCanceled = true;
                        join.performer.handler.touchEnded(join.performer, gtouch, false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Includes touches whose join to the performer is canceled but not yet swept.
	/// </summary>
	public List<GSTouch> touchesForPerformer(GSTouchPerformer performer) {
		List<GSTouch> list = new List<GSTouch>();
		foreach (var touch in _touches) {
			if (GSUtils.contains(touch.joins, delegate(GSTouchPerformer.Join join) {
				return join.performer == performer ? true : false;
				})) {
				list.Add(touch);
			}
		}
		return list;
	}
}

/*
 * Keeps a stack of popups, each a handler whose root object is faded in or out over 0.3 seconds by
 * writing a "_popupOpacity" shader float on materials found under it. List order is the stack:
 * entry 0 is the root set through Root, and the last entry is on top. Opening a popup pauses the
 * current top and places the new root at a z offset beyond those already stacked. Per-popup fade
 * state lives in PopupInfo: _startPopup collects materials, _setPopupOpacity writes the fade on
 * each tick, and _endPopup restores and clears them. Layout passes rerun ReTransformer components
 * when forced or when the screen orientation changes, and one shared instance is made through
 * createPopupManager.
 */
using System.Collections.Generic;

using UnityEngine;

public class GSPopupManager
{
	/// <summary>
	/// Length in seconds of both the open and the close fade.
	/// </summary>
	private const float _popupTime = 0.3f;

	/// <summary>
	/// Implemented by every popup and by the root. popupOpening and popupClosing reach stacked
	/// handlers twice per transition, with false when the fade starts and true when it ends;
	/// popupDepth is the z spacing the popup needs; the three ReTransform calls bracket layout
	/// passes.
	/// </summary>
	public interface IHandler
	{
		GameObject popupGetRoot();
		void popupOpening(IHandler popup, bool opened);
		void popupClosing(IHandler popup, bool closed);
		float popupDepth();
		void popupBeforeReTransform(ReTransformer reTransformer, ReTransformType type);
		void popupReTransformAnchors();
		void popupAfterReTransform(ReTransformer reTransformer, ReTransformType type);
	}

	public enum ReTransformType
	{
		Manual = 1,
		Create,
		Orientation,
	}

	/// <summary>
	/// None means not stacked or fully closed; Opening and Hiding last for the fade; Visible
	/// follows the end of the open fade.
	/// </summary>
	public enum VisibilityState
	{
		None = 1,
		Opening,
		Visible,
		Hiding,
	}

	/// <summary>
	/// aalpha is the current fade from 0 to 1. opacityMaterials holds shared materials written
	/// directly, opacityObjects holds objects whose renderer material is looked up on each tick,
	/// and changedObjects holds objects whose material was swapped and must be put back.
	/// </summary>
	class PopupInfo
	{
		public IHandler              handler;
		public EvbeLioComponent     activeAction;
		public float                 aalpha;
		public List<Material>        opacityMaterials = new List<Material>();
		public List<GSPopupOpacityObject>     opacityObjects   = new List<GSPopupOpacityObject>();
		public List<GSPopupOpacityObject>     changedObjects   = new List<GSPopupOpacityObject>();
		public VisibilityState       visibilityState = VisibilityState.None;
	}

	/// <summary>
	/// On an empty stack the root is added already Visible at full fade and becomes the active
	/// handler; otherwise entry 0 is replaced by a fresh record in state None and the active
	/// handler is left as it was.
	/// </summary>
	public IHandler Root
	{
		set
		{
			if(_popups.Count == 0)
			{
				_popups.Add(new PopupInfo() { handler = value, activeAction = null, aalpha = 1.0f, visibilityState = VisibilityState.Visible });
				_activeHandler = value;
			}
			else
			{
				_popups[0] = new PopupInfo() { handler = value, activeAction = null, visibilityState = VisibilityState.None };
			}
		}
	}

	public IEnumerable<IHandler> Popups
	{
		get
		{
			foreach(PopupInfo pinfo in _popups)
			{
				yield return pinfo.handler;
			}
		}
	}

	private List<PopupInfo> _popups       = new List<PopupInfo>();
	private IHandler        _activeHandler;

	[System.NonSerialized]
	public int activeMask = -1;

	/// <summary>
	/// Null while an open fade runs, and while a close fade that resumes a lower popup runs; set
	/// when that fade ends.
	/// </summary>
	public IHandler activeHandler
	{
		get
		{
			return _activeHandler;
		}
	}

	/// <summary>
	/// Returns the last Opening or Visible entry in stack order, so popups being hidden are
	/// skipped; null if there is none.
	/// </summary>
	public IHandler CommonHandler
	{
		get
		{
			PopupInfo pi = null;
			foreach(var ppinfo in _popups)
			{
				if(ppinfo.visibilityState == VisibilityState.Opening || ppinfo.visibilityState == VisibilityState.Visible)
				{
					pi = ppinfo;
				}
			}
			return pi == null ? null : pi.handler;
		}
	}

	/// <summary>
	/// Linear search by reference; null when the handler is not stacked.
	/// </summary>
	PopupInfo _getPopupInfo(IHandler popup)
	{
		foreach(PopupInfo pi in _popups)
		{
			if(pi.handler == popup)
			{
				return pi;
			}
		}
		return null;
	}

	public VisibilityState visibilityOf(IHandler popup)
	{
		PopupInfo pi = _getPopupInfo(popup);
		return pi == null ? VisibilityState.None : pi.visibilityState;
	}

	/// <summary>
	/// Changes the state without running any fade; returns false when the handler is not stacked.
	/// </summary>
	public bool setVisibilityOf(IHandler popup, VisibilityState visibilityState)
	{
		PopupInfo pi = _getPopupInfo(popup);
		if(pi == null)
		{
			return false;
		}
		pi.visibilityState = visibilityState;
		return true;
	}

	/// <summary>
	/// Opening or Visible popups are ignored. A popup still Hiding has its close fade cancelled,
	/// its materials restored and its entry removed, so it is pushed again as a new top entry.
	/// </summary>
	public void popupOpen(IHandler popup)
	{
		var piOpen = _getPopupInfo(popup);
		if(piOpen != null)
		{
			switch(piOpen.visibilityState)
			{
			case VisibilityState.None:
				break;
			case VisibilityState.Opening:
				return;
			case VisibilityState.Visible:
				return;
			case VisibilityState.Hiding:
				piOpen.activeAction.cancelAction();
				piOpen.activeAction = null;
				_endPopup(piOpen);
				_popups.Remove(piOpen);
				break;
			}
		}

		// Needs a non-empty stack, so Root must be set first; the current top is paused and its
		// touches cancelled before the new popup covers it.
		var gobjHide = _popups[_popups.Count-1].handler.popupGetRoot();

		GSPauseObject.pause(gobjHide.transform);

		GSTouchManager.shared.cancelTouchesForParent(gobjHide.transform);

		_activeHandler = null;

		// Each stacked popup subtracts its depth, and the running value is clamped to no more than
		// any root's z minus its depth. Example: depths 10 with roots at z 0 and -10 give -10,
		// then -20; a root at z -50 instead would clamp to -60.
		float offsetZ = 0.0f;
		foreach(var pinfo in _popups)
		{
			offsetZ -= pinfo.handler.popupDepth();
			var depth = pinfo.handler.popupGetRoot().transform.position.z - pinfo.handler.popupDepth();
			if(offsetZ > depth)
			{
				offsetZ = depth;
			}
		}

		piOpen = new PopupInfo() { handler = popup, activeAction = null };
		_popups.Add(piOpen);

		var gobj = popup.popupGetRoot();

		// The new root is shown, moved to the computed z and paused; it stays paused until its
		// open fade ends.
		gobj.SetActive(true);

		gobj.transform.position = new Vector3(0.0f, 0.0f, offsetZ);
		GSPauseObject.pause(gobj.transform);

		// The action's normalized time drives aalpha from 0 to 1 over _popupTime, and each tick
		// rewrites the opacity of everything _startPopup collected.
		piOpen.activeAction = EvbeLioHelper.RunAction(gobj, new EvbeLio.Delegate(_popupTime, (EvbeLio.Delegate action, GameObject target) => 
		{
			piOpen.aalpha = action.time01;
			_setPopupOpacity(piOpen);
		}));

		// At the end the popup becomes active and Visible, swapped materials go back, and every
		// stacked handler, the new one included, gets popupOpening(popup, true); the list is
		// copied so callbacks can open or close popups.
		piOpen.activeAction.action.delegateActionEnded = delegate(EvbeLio.Action action) 
		{
			GSPauseObject.resume(gobj.transform);

			piOpen.activeAction = null;
			_activeHandler = popup;

			_endPopup(piOpen);
			piOpen.visibilityState = VisibilityState.Visible;

			foreach(var pi in new List<PopupInfo>(_popups))
			{
				pi.handler.popupOpening(popup, true);
			}
		};

		// Layout runs forced for the new popup before the opening notifications and before opacity
		// materials are collected.
		_layoutProcess(true, ReTransformType.Create, popup);

		foreach(var pi in new List<PopupInfo>(_popups))
		{
			pi.handler.popupOpening(popup, false);
		}

		// State and fade are set just before _startPopup so the materials it collects start at
		// opacity 0.
		piOpen.visibilityState = VisibilityState.Opening;
		piOpen.aalpha = 0.0f;

		_startPopup(piOpen);
	}

	/// <summary>
	/// Ignores unknown, None or already Hiding popups; an Opening popup has its open fade cancelled
	/// and materials restored, then fades out from full.
	/// </summary>
	public void popupClose(IHandler popup)
	{
		var piHide = _getPopupInfo(popup);
		if(piHide == null)
		{
			return;
		}

		switch(piHide.visibilityState)
		{
		case VisibilityState.None:
			return;
		case VisibilityState.Opening:
			piHide.activeAction.cancelAction();
			piHide.activeAction = null;
			_endPopup(piHide);
			break;
		case VisibilityState.Visible:
			break;
		case VisibilityState.Hiding:
			return;
		}

		// Only when the closing popup is the topmost Opening or Visible entry does another regain
		// control: the nearest such entry below it. Closing a lower popup leaves piResume null.
		PopupInfo piResume = null;

		foreach(var pi in _popups)
		{
			if(pi.visibilityState == VisibilityState.Opening || pi.visibilityState == VisibilityState.Visible)
			{
				piResume = pi;
			}
		}

		if(piResume == piHide)
		{
			piResume = null;

			foreach(var pi in _popups)
			{
				if(pi == piHide)
				{
					break;
				}

				if(pi.visibilityState == VisibilityState.Opening || pi.visibilityState == VisibilityState.Visible)
				{
					piResume = pi;
				}
			}
		}
		else
		{
			piResume = null;
		}

		var gobjHide = piHide.handler.popupGetRoot();
		var gobjResume = piResume == null ? null : piResume.handler.popupGetRoot();

		// With a popup to resume, it is activated, the closing root is paused with its touches
		// cancelled, and the active handler stays null until the fade ends; without one the active
		// handler is untouched.
		if(gobjResume != null)
		{
			gobjResume.SetActive(true);
			GSPauseObject.pause(gobjHide.transform);
			GSTouchManager.shared.cancelTouchesForParent(gobjHide.transform);

			_activeHandler = null;
		}

		piHide.activeAction = EvbeLioHelper.RunAction(piHide.handler.popupGetRoot(), new EvbeLio.Delegate(_popupTime, (EvbeLio.Delegate action, GameObject target) => 
		{
			piHide.aalpha = 1.0f - action.time01;
			_setPopupOpacity(piHide);
		}));

		// At the end the root is deactivated, both roots resume when there was a popup to resume,
		// the entry is removed, and each remaining handler and then the closed popup itself get
		// popupClosing with true.
		piHide.activeAction.action.delegateActionEnded = delegate(EvbeLio.Action action) 
		{
			piHide.activeAction = null;
			gobjHide.SetActive(false);

			if (gobjResume != null)
			{
				GSPauseObject.resume(gobjHide.transform);
				GSPauseObject.resume(gobjResume.transform);
				_activeHandler = piResume.handler;
			}

			_endPopup(piHide);
			piHide.visibilityState = VisibilityState.None;

			_popups.Remove(piHide);

			foreach(var pi in new List<PopupInfo>(_popups))
			{
				pi.handler.popupClosing(popup, true);
			}

			piHide.handler.popupClosing(piHide.handler, true);
		};

		foreach(var pi in new List<PopupInfo>(_popups))
		{
			pi.handler.popupClosing(popup, false);
		}

		// Starts at full opacity; the tick above lowers aalpha to 0.
		piHide.visibilityState = VisibilityState.Hiding;
		piHide.aalpha = 1.0f;

		_startPopup(piHide);
	}

	public ReTransformer.Orientation layoutOrientation
	{
		get
		{
			return _layoutOrientation;
		}
	}

	/// <summary>
	/// Maps the screen orientation to a layout orientation, falling back to the device orientation
	/// when the screen reports neither; anything not landscape there becomes portrait. Stores the
	/// value and returns true only when it differs from the last one.
	/// </summary>
	bool _layoutOrientationChanged()
	{
		var o = ReTransformer.Orientation.PadLanscape;

		bool pad = true;
		if(pad)
		{
			switch(Screen.orientation)
			{
			case ScreenOrientation.LandscapeLeft:
			case ScreenOrientation.LandscapeRight:
				o = ReTransformer.Orientation.PadLanscape;
				break;
			case ScreenOrientation.Portrait:
			case ScreenOrientation.PortraitUpsideDown:
				o = ReTransformer.Orientation.PadPortrait;
				break;
			default:
				Debug.Log("xorient default");
				switch(Input.deviceOrientation)
				{
				case DeviceOrientation.LandscapeLeft:
				case DeviceOrientation.LandscapeRight:
					o = ReTransformer.Orientation.PadLanscape;
					break;
				default:
					o = ReTransformer.Orientation.PadPortrait;
					break;
				}
				break;
			}
		}
		else
		{
			o = ReTransformer.Orientation.PhonePortrait;
		}

		if(_layoutOrientation != o)
		{
			_layoutOrientation = o;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Recomputes the tk2d camera matrix, then forces every anchor under the camera, inactive ones
	/// included, to reposition against it.
	/// </summary>
	void _layoutApply(tk2dCamera cam)
	{
		cam.UpdateCameraMatrix();
		var aa = cam.GetComponentsInChildren<tk2dCameraAnchor>(true);
		foreach(var a in aa)
		{
			a.ForceUpdateTransform();
		}
	}

	ReTransformer.Orientation _layoutOrientation;

	/// <summary>
	/// Runs only when forced or when the orientation changed, and returns whether it ran. After
	/// cancelling touches it calls the before-callbacks, updates camera and anchors, runs the
	/// ReTransformer pass, then the after-callbacks. On an orientation change every stacked popup
	/// joins each step with type Orientation, ahead of the passed handlers.
	/// </summary>
	bool _layoutProcess(bool force, ReTransformType type, params IHandler[] handlers)
	{
		var oc = _layoutOrientationChanged();

		if(oc || force)
		{
			var tk2dcam = (tk2dCamera)Camera.main.GetComponent<tk2dCamera>();

			GSTouchManager.shared.cancelTouches(null, null);

			if(oc)
			{
				foreach(var pi in _popups)
				{
					pi.handler.popupBeforeReTransform(null, ReTransformType.Orientation);
				}
			}

			foreach(var handler in handlers)
			{
				handler.popupBeforeReTransform(null, type);
			}

			_layoutApply(tk2dcam);

			Vector2 cameraScale = Vector2.zero;

			if(oc)
			{
				foreach(var pi in _popups)
				{
					_layoutForceReTransform(pi.handler, ReTransformType.Orientation, cameraScale);
				}
			}

			foreach(var handler in handlers)
			{
				_layoutForceReTransform(handler, type, cameraScale);
			}

			if(oc)
			{
				foreach(var pi in _popups)
				{
					pi.handler.popupAfterReTransform(null, ReTransformType.Orientation);
				}
			}

			foreach(var handler in handlers)
			{
				handler.popupAfterReTransform(null, type);
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Scratch list shared by every pass; cleared at both ends.
	/// </summary>
	List<ReTransformer> _retransformers = new List<ReTransformer>();

	/// <summary>
	/// Sorts enabled ReTransformers under the root by order, ties kept in visit order. Anchors are
	/// retransformed once, just before the first with order 0 or more, so negative orders run
	/// before them; if none qualifies, popupReTransformAnchors is not called. Each run is bracketed
	/// by before and after callbacks.
	/// </summary>
	void _layoutForceReTransform(IHandler handler, ReTransformType type, Vector2 cameraScale)
	{
		_retransformers.Clear();

		int index = 0;

		GSUtils.enumChilds(handler.popupGetRoot().transform, child =>
						   {
							   var trs = child.gameObject.GetComponents<ReTransformer>();
							   foreach(var tr in trs)
							   {
								   if(tr.enabled)
								   {
									   // Pre-incremented, so numbering starts at 1.
									   tr.index = index = index+1;
									   _retransformers.Add(tr);
								   }
							   }
							   return true;
						   });

		_retransformers.Sort((a, b) => a.order == b.order ? a.index.CompareTo(b.index) : a.order.CompareTo(b.order));

		bool reTransformedAnchors = false;

		foreach(var reTransformer in _retransformers)
		{
			if(reTransformer.order >= 0 && !reTransformedAnchors)
			{
				reTransformedAnchors = true;
				handler.popupReTransformAnchors();
			}

			handler.popupBeforeReTransform(reTransformer, type);
			reTransformer.reTransform(activeMask, cameraScale);
			handler.popupAfterReTransform(reTransformer, type);
		}

		_retransformers.Clear();
	}

	/// <summary>
	/// At runtime, when var is unset, keeps one of two layout variants: in PhonePortrait the pad
	/// object is destroyed and the phone one kept, otherwise the reverse. Returns false, changing
	/// nothing, when var is set or outside play mode.
	/// </summary>
	public bool initializeLayoutVariable<T>(ref T var, ref T varPad, ref T varPhone) where T : MonoBehaviour
	{
		if(var == null && Application.isPlaying)
		{
			if(_layoutOrientation == ReTransformer.Orientation.PhonePortrait)
			{
				GSUtils.DestroyObject(varPad.gameObject, true);
				varPad = null;
				var = varPhone;
			}
			else
			{
				GSUtils.DestroyObject(varPhone.gameObject, true);
				varPhone = null;
				var = varPad;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true when a layout pass ran, which needs force or an orientation change.
	/// </summary>
	public bool reTransform(bool force, ReTransformType type, params IHandler[] manual_handlers)
	{
		var handlers = new IHandler[_popups.Count + manual_handlers.Length];

		int index = 0;

		foreach(var pi in _popups)
		{
			handlers[index++] = pi.handler;
		}

		foreach(var h in manual_handlers)
		{
			handlers[index++] = h;
		}

		return _layoutProcess(force, type, manual_handlers);
	}

	public static GSPopupManager shared
	{
		get
		{
			return _shared;
		}
	}

	static GSPopupManager _shared = null;

	/// <summary>
	/// A second call logs an error and returns the existing instance.
	/// </summary>
	public static GSPopupManager createPopupManager()
	{
		if(_shared != null)
		{
			Debug.LogError("GSPopupManager already exists!");
			return _shared;
		}

		return _shared = new GSPopupManager();
	}

	/// <summary>
	/// Only drops the shared reference; stacked popups are not touched.
	/// </summary>
	public static void destroyPopupManager()
	{
		if(_shared == null)
		{
			Debug.LogError("GSPopupManager does not exists!");
			return;
		}

		_shared = null;
	}

	private GSPopupManager()
	{
	}

	/// <summary>
	/// Registers one opacity object with a fade. ChangeToOtherMaterial stores the renderer's shared
	/// material and assigns the object's material, recording it for restore; UpdateObjectMaterial
	/// fades the renderer's own material. With cacheMaterial the material is kept once in
	/// opacityMaterials; without it the object is kept. New materials get the current fade at once;
	/// a null renderer adds nothing.
	/// </summary>
	static void _addPopupOpacity(PopupInfo popup_info, GSPopupOpacityObject poobj, Renderer r)
	{
		if(r != null)
		{
			switch(poobj.mode)
			{
			case GSPopupOpacityObject.Mode.None:
				break;
			case GSPopupOpacityObject.Mode.ChangeToOtherMaterial:
			{
					Material nm = poobj.material;
					poobj._startedMaterial = r.sharedMaterial;

					if(poobj.cacheMaterial)
					{
						if(!popup_info.opacityMaterials.Contains(nm))
						{
							popup_info.opacityMaterials.Add(nm);
							nm.SetFloat("_popupOpacity", popup_info.aalpha);
						}
					}
					else
					{
						popup_info.opacityObjects.Add(poobj);
						if(nm != null)
						{
							nm.SetFloat("_popupOpacity", popup_info.aalpha);
						}
					}
					r.material = nm;
					popup_info.changedObjects.Add(poobj);
			} break;
			case GSPopupOpacityObject.Mode.UpdateObjectMaterial:
			{
				Material nm = r.material;

				if(poobj.cacheMaterial)
				{
					if(!popup_info.opacityMaterials.Contains(nm))
					{
						popup_info.opacityMaterials.Add(nm);
						nm.SetFloat("_popupOpacity", popup_info.aalpha);
					}
				}
				else
				{
					popup_info.opacityObjects.Add(poobj);
					if(nm != null)
					{
						nm.SetFloat("_popupOpacity", popup_info.aalpha);
					}
				}
			} break;
			}
		}
	}

	/// <summary>
	/// Registers each GSPopupOpacityObject visited under the popup's root.
	/// </summary>
	static void _startPopup(PopupInfo pi)
	{
		GSUtils.enumChilds(pi.handler.popupGetRoot().transform, child =>
						   {
							   GSPopupOpacityObject poobj = child.GetComponent<GSPopupOpacityObject>();
							   if(poobj != null)
							   {
								   _addPopupOpacity(pi, poobj, GSUtils.renderer(child));
							   }
							   return true;
						   });
	}

	/// <summary>
	/// Writes aalpha into every collected material; null or destroyed objects are skipped.
	/// </summary>
	static void _setPopupOpacity(PopupInfo popup_info)
	{
		foreach(Material m in popup_info.opacityMaterials)
		{
			m.SetFloat("_popupOpacity", popup_info.aalpha);
		}

		foreach(var pob in popup_info.opacityObjects)
		{
			if(pob == null)
			{
				continue;
			}
			var r = GSUtils.renderer(pob);
			if(r != null)
			{
				Material m = r.material;
				if(m != null)
				{
					m.SetFloat("_popupOpacity", popup_info.aalpha);
				}
			}
		}
	}

	/// <summary>
	/// Sets full opacity, puts back each swapped material, and empties the three lists so the next
	/// fade collects afresh.
	/// </summary>
	static void _endPopup(PopupInfo pi)
	{
		pi.aalpha = 1.0f;
		_setPopupOpacity(pi);

		foreach(var chobj in pi.changedObjects)
		{
			if(chobj == null)
			{
				continue;
			}
			if(chobj.mode != GSPopupOpacityObject.Mode.ChangeToOtherMaterial)
			{
				continue;
			}
			if(chobj._startedMaterial == null)
			{
				continue;
			}
			Renderer r = GSUtils.renderer(chobj);
			if(r != null)
			{
				r.material = chobj._startedMaterial;
			}
		}

		pi.changedObjects.Clear();
		pi.opacityMaterials.Clear();
		pi.opacityObjects.Clear();
	}

	/// <summary>
	/// For objects added under a popup mid-fade: each is registered with every Opening or Hiding
	/// popup whose root contains it, so it fades along; if none does, its materials are set to full
	/// opacity.
	/// </summary>
	public void addToVisibilityAction(Transform tr)
	{
		bool goToContr = false;

		foreach(var pinfo in _popups)
		{
			if(pinfo.visibilityState == VisibilityState.Opening || pinfo.visibilityState == VisibilityState.Hiding)
			{
				if(tr.IsChildOf(pinfo.handler.popupGetRoot().transform))
				{
					goToContr = true;

					GSUtils.enumChilds(tr, child => 
									   {
											var poobj = child.GetComponent<GSPopupOpacityObject>();
											if(poobj != null)
											{
												_addPopupOpacity(pinfo, poobj, GSUtils.renderer(poobj));
											}
											return true;
									   });
				}
			}
		}

		if(!goToContr)
		{
			GSUtils.enumChilds(tr, child => 
							   {
									var poobj = child.GetComponent<GSPopupOpacityObject>();
									if(poobj != null)
									{
										Material m = GSUtils.renderer(poobj).material;
										if(m != null)
										{
											m.SetFloat("_popupOpacity", 1.0f);
										}
									}
									return true;
							   });
		}
	}
}

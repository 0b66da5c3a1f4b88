/*
 * Turns a GSTouchPerformer's touch callbacks into a button with sprite id and color swaps for
 * pressed and disabled states, click dispatch to handlers, and click sounds. _initialize runs
 * once, caching the unpressed sprite state and registering as the performer's handler;
 * refreshPressed calls it before each refresh. A touch normally presses on begin, follows the ray
 * on move, and clicks on end only over the button; clickOnBegan clicks at once and cancels the
 * touch. Handlers come from _ehandlers: the manager's default handler first, then registered ones,
 * none outside play mode.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
/// <summary>
/// GSButton changes the sprite index based on touch.
/// </summary>

[AddComponentMenu("[GS]/GS Button")]
[RequireComponent(typeof(GSTouchPerformer))]
public class GSButton : MonoBehaviour, GSTouchPerformer.IHandler {
	internal tk2dBaseSprite sprite;
	[SerializeField] public bool	pressedSpriteActive = true;
	[SerializeField] public int		pressedSpriteId;
	/// <summary>
	/// Captured once in _initialize; shown whenever neither the disabled nor the pressed override
	/// applies.
	/// </summary>
	[NonSerialized]  public int		spriteIdUnpressed;
	[NonSerialized]  public Color	spriteColorUnpressed = Color.white;
	[SerializeField] public bool	pressedColorActive;
	[SerializeField] public bool	multiTouch;
	[SerializeField] public Color	pressedColor = Color.white;

	[NonSerialized]  public Dictionary<string, object> values;
	[SerializeField] public bool	disabledSpriteActive;
	[SerializeField] public int		disabledSpriteId;
	[SerializeField] public bool	disabledColorActive;
	[SerializeField] public Color	disabledColor = Color.white;

	internal bool	_isEnabled = true;
	[SerializeField] public ClickSound	clickSound = ClickSound.Default;
	public static string defaultButtonClickSound = null;

	[SerializeField] public string	clickSoundName;

	[SerializeField] public bool	clickOnBegan;

	public enum ClickSound {
		Default = 1,
		NoSound = 2,
		SelfSound = 3
	}
	[NonSerialized]  List<IHandler> _handlers;
	bool			_initialized;
	internal bool	_pressed;

	/// <summary>
	/// Extra types that isButtonClass accepts besides GSButton and its subclasses.
	/// </summary>
	static List<Type>	_buttonTypes;

	public interface IHandler {
		void buttonBegan(GSTouchPerformer.IHandler button);
		void buttonUpdateState(GSTouchPerformer.IHandler button);
		void buttonClick(GSTouchPerformer.IHandler button);
	};

	public List<IHandler>	handlers {
		get {
			if(_handlers == null) {
				_handlers = new List<IHandler>();
			}
			return _handlers;
		}
	}
	// Use this for initialization
	void	Start ()
	{
		refreshPressed();
	}
	
	internal IEnumerable<IHandler>	_ehandlers {
		get {
			if(Application.isPlaying) {
				IHandler	h = GSTouchManager.shared.defaultButtonHandler as IHandler;
				if(h != null) {
					yield return h;
				}
				if(_handlers != null) {
					foreach(IHandler h2 in _handlers) {
						yield return h2;
					}
				}
			}
		}
	}
	internal void	_initialize()
	{
		if(_initialized) {
			return;
		}
		_initialized = true;
		sprite				= GetComponent<tk2dBaseSprite>();
		if(sprite != null) {
			spriteIdUnpressed	= sprite.spriteId;
			spriteColorUnpressed	= sprite.color;
		}

		GSTouchPerformer	touchPerformer	= GetComponent<GSTouchPerformer>();
		touchPerformer.rayCastMoved		= true;
		touchPerformer.handler	= this;
	}

	public bool		pressed {
		get {
			return _pressed;
		}
		set {
			_pressed	= value;
			refreshPressed();
		}
	}
	public bool		isEnabled {
		get {
			return _isEnabled;
		}
		set {
			_isEnabled	= value;
			if(!_isEnabled) {
				_pressed	= false;
			}
			refreshPressed();
		}
	}
	/// <summary>
	/// Update the state of the button
	/// </summary>
	public virtual void		refreshPressed()
	{
		_initialize();
		// Sprite is fetched again on each refresh, but if it was missing at initialization the
		// unpressed id stays 0 and the color white.
		sprite	= GetComponent<tk2dBaseSprite>();
		if(sprite != null) {
			// Disabled outranks pressed: a disabled button with disabledSpriteActive shows
			// disabledSpriteId even while pressed; pressedSpriteId needs pressedSpriteActive and
			// pressed; otherwise the cached unpressed id.
			sprite.spriteId	= (disabledSpriteActive && !_isEnabled)?disabledSpriteId:((pressedSpriteActive && _pressed)?pressedSpriteId:spriteIdUnpressed);
			sprite.color	= (disabledColorActive && !_isEnabled)?disabledColor:((pressedColorActive && _pressed)?pressedColor:spriteColorUnpressed);
		}
		foreach(IHandler eh in _ehandlers) {
			eh.buttonUpdateState(this);
		}
	}

	public virtual bool		touchBegan(GSTouchPerformer touchPerformer, GSTouch touch, ReadOnlyCollection<GSTouchPerformer> casted)
	{
		// An already pressed or disabled button refuses a second touch.
		if(_pressed || !_isEnabled) {
			return false;
		}

		// For every ancestor GSScrollCtrl with cutChildButtons, the touch is refused unless that
		// control's own GSTouchPerformer is in casted.
		for(Transform t = this.transform.parent; t != null; t = t.parent) {
			GSScrollCtrl	scrollCtrl	= t.GetComponent<GSScrollCtrl>();
			if(scrollCtrl != null && scrollCtrl.cutChildButtons) {
				if(!casted.Contains(scrollCtrl.GetComponent<GSTouchPerformer>())) {
					return false;
				}
			}
		}

		if(clickOnBegan) {
			foreach(IHandler eh in _ehandlers) {
				eh.buttonClick(this);
			}
			// In this branch pressed is never set, and the touch is cancelled right after the
			// click.
			GSTouchManager.shared.cancelTouches(null, this);
		} else {
			foreach(IHandler eh in _ehandlers) {
				eh.buttonBegan(this);
			}
			pressed = true;
		}
		return true;
	}
	public virtual void		touchMoved(GSTouchPerformer touchPerformer, GSTouch touch, bool isRayCast)
	{
		// Only assigns on change, sparing a sprite refresh and handler notification on every move.
		if(_pressed != isRayCast) {
			pressed	= isRayCast;
		}
	}
	public virtual void		touchEnded(GSTouchPerformer touchPerformer, GSTouch touch, bool isRayCast)
	{
		// Released before click handlers run, so they see the button unpressed.
		pressed = false;
		if(isRayCast) {
			foreach(IHandler eh in _ehandlers) {
				eh.buttonClick(this);
			}

			// Default plays the shared static sound name; SelfSound plays this button's
			// clickSoundName.
			switch(clickSound) {
				case ClickSound.Default:
					GSUtils.PlaySound (defaultButtonClickSound);
					break;
				case ClickSound.NoSound:
					break;
				case ClickSound.SelfSound:
					GSUtils.PlaySound (clickSoundName);				
					break;
			}
		}
	}
	/// <summary>
	/// Blocks duplication when the button on either side is this one, or when neither it nor this
	/// button allows multiTouch; otherwise canDuplicate keeps the caller's value.
	/// </summary>
	public virtual void touchDuplicate(GSTouchPerformer from, GSTouchPerformer to, GSTouchPerformer.enTouchDuplicate mode, ref bool canDuplicate)
	{
		if(from != null && from.handler as GSButton != null) {
			GSButton	button	= from.handler as GSButton;
			if(!button.multiTouch && !multiTouch) {
				canDuplicate	= false;
			}
			if(button == this) {
				canDuplicate	= false;
			}
		}
		if(to != null && to.handler as GSButton != null) {
			GSButton	button	= to.handler as GSButton;
			if(!button.multiTouch && !multiTouch) {
				canDuplicate	= false;
			}
			if(button == this) {
				canDuplicate	= false;
			}
		}
	}
	void	OnDisable()
	{
		if(GSTouchManager.shared != null) {
			GSTouchManager.shared.cancelTouches(null, this);
		}
	}
	public static void	addButtonClass(Type cls)
	{
		if(_buttonTypes == null) {
			_buttonTypes	= new List<Type>();
		}
		_buttonTypes.Add(cls);
	}
	/// <summary>
	/// A null obj fails the first check and then throws on GetType once any type is registered;
	/// registered interfaces never match, since only the base-class chain is walked.
	/// </summary>
	public static bool	isButtonClass(object obj)
	{
		if(obj as GSButton != null) {
			return true;
		}
		if(_buttonTypes != null) {
			foreach(Type	t in _buttonTypes) {
				for(Type t2 = obj.GetType(); t2 != null; t2 = t2.BaseType) {
					if(t2 == t) {
						return true;
					}
				}
			}
		}
		return false;
	}
}

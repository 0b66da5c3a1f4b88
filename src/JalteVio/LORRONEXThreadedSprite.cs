using UnityEngine;
using UnityEngine.UI;
using System;
using JalteVio;


namespace JalteVio {
/// <summary>
/// A pooled image that is filled by Processor. While it waits it hides the picture and shows a
/// spinner from LoadIndicator.activePool.
/// </summary>
[ExecuteInEditMode]
public class LORRONEXThreadedSprite : MonoBehaviour, GSInstantiatePoolItem.IHandler {

	/// Show load indicator while loading.
	[SerializeField] public bool showIndicator = true;
	/// Auto un-loaded sprite while inactivated
	[SerializeField] public bool allowUnloadWhenInactive = true;
	/// Priority value for process..
	[SerializeField] public float priority = 100f;
	/// helper fake
	public static bool fake = false;

	private GameObject _loadIndicator;
	
	/// sprite url for downloading
	[System.NonSerialized] public string url;
	/// sprite @file for loading from @file
	[System.NonSerialized] public string @file;
	/// facebook photo for loading
	[System.NonSerialized] public string fbphoto;
	/// facebook photo is given as url
	[System.NonSerialized] public bool fbIsUrl;

	
	/// [MEMBER]: sprite UI object
	[SerializeField] private RawImage _sprite;
	/// [CODE]: handler notified when the texture is loaded.
	[System.NonSerialized] public IHandler handler;
	
	/// [PROPERTY]: texture width image
	public int textureWidth { get { return _textureWidth; } }
	/// [PROPERTY]: texture height image
	public int textureHeight { get { return _textureHeight; } }
	
	/// [METHOD]: 핸들러 정보 변경 처리.
	public virtual void instantiatePoolItemChangedUsed(GSInstantiatePoolItem item) {
		// When the pool releases this item, its source and spinner are dropped, so a reused clone
		// never shows an old picture.
		if (!item.poolUsed) {	// unused instant info.
			clear();
		}
	}
	
	/// [PROPERTY]: sprite 이미지
	public RawImage sprite { get { return _sprite; } }
	
	/// [CODE]: 핸들러 처리.
	public interface IHandler {
		/// [CODE]: texture loaded.
		void threadedSpriteLoaded(LORRONEXThreadedSprite sprite, bool loaded);
	}
	
	/// [MEMBER]: 이미지 가로 크기.
	private int _textureWidth = 0;
	/// [MEMBER]: 이미지 세로 크기.
	private int _textureHeight = 0;

	/// AWAKE
	protected void Awake(){
		GSInstantiatePoolItem item = GetComponent<GSInstantiatePoolItem>();
		if (item != null) {
			item.handler = this;
		}
	}
	
	
	
	
	
	
	
	/// [HANDLER]: 호출중.
	protected void OnEnable(){
		// Setting this to false asks for the texture again when the material has none, so a sprite
		// that was re-enabled reloads.
		allowUnload = false;
	}
	
	/// [HANDLER]: 호출중.
	protected void OnDisable(){
		if (allowUnloadWhenInactive) {
			// When allowUnloadWhenInactive is false, the load is cancelled only in OnDestroy.
			_unload();
		}
	}
	
	/// [HANDLER]: 호출중.
	protected void OnDestroy(){
		if (!allowUnloadWhenInactive) {
			_unload();
		}
		// The spinner goes back to the pool; otherwise it would stay in use and would never be
		// handed out again.
		if (_loadIndicator != null && LoadIndicator.activePool != null) {
			LoadIndicator.activePool.unUseItem(_loadIndicator.GetComponent<GSInstantiatePoolItem>());
		}
	}
	
	
	
	
	/// Property : prohibited unused
	public bool allowUnload { set {
		if (_allowUnload != value) {
			_allowUnload = value;
			if (!_allowUnload) {
				Material material = sprite.material;
		        // The request uses the stored source, so a sprite with no url, file or photo ends
		        // up with no request.
		        if(material != null && material.mainTexture == null)
		        	JalteVio.Processor.shared._loadSprite(this, url, file, fbphoto, fbIsUrl);
			}
		}
	} get { return _allowUnload; }
	
	}
	
	/// Allow auto unload when GameObject off.
	private bool _allowUnload = true;
	
	/// Property : changed check
	public bool textureChanged { get { return _textureChanged; } }
	
	/// 텍스쳐 변경 효과 변경 소모
	private bool _textureChangedChanged = false;
	
	/// 텍스쳐 변경 효과
	private bool _textureChanged = false;
	
	/// Handler for load
	public void textureLoaded(bool loaded, Texture2D texture, int w, int h) {
		// Both flags are set so textureChanged stays true for one full Update after the load,
		// however the load and Update are ordered.
		_textureChanged = true;
		_textureChangedChanged = true;
		_textureWidth = w;
		_textureHeight = h;
		if (loaded) {
			// A finished load with no texture counts as a failure, and the spinner stays in place
			// of the picture.
			if (texture == null) {
				sprite.enabled = false;
				Debug.Log( "failed sprite" + name );
				if (showIndicator) {
					if (_loadIndicator == null) {
						_loadIndicator = LoadIndicator.activePool.instantiatePool(transform, Vector3.zero);
					} else {
						_loadIndicator.transform.SetParent(transform);
						_loadIndicator.transform.localPosition = Vector3.zero;
						_loadIndicator.gameObject.SetActive(true);
						_loadIndicator.transform.localScale = Vector3.one;
					}
				}
			} else {
				sprite.enabled = true;
				sprite.texture = texture;
				if (_loadIndicator != null) {
					// Once a picture shows, the spinner is returned and the field is cleared, so
					// the next load takes a new one.
					LoadIndicator.activePool.unUseItem(_loadIndicator.GetComponent<GSInstantiatePoolItem>());
					_loadIndicator = null;
				}
			}
			if (handler != null) {
				handler.threadedSpriteLoaded( this, texture != null);
			}
		} else {
			sprite.enabled = false;
			if (showIndicator) {
				if (_loadIndicator == null) {
					if (LoadIndicator.activePool == null) {
						Debug.Log("active pull is null");
					}
					// This throws if no pool is set; the log line above only reports that case.
					_loadIndicator = LoadIndicator.activePool.instantiatePool(transform, Vector3.zero);
					_loadIndicator.transform.localScale = Vector3.one;
				} else {
					_loadIndicator.transform.SetParent(transform);
					_loadIndicator.transform.localPosition = Vector3.zero;
					_loadIndicator.transform.localScale = Vector3.one;
					_loadIndicator.gameObject.SetActive(true);
				}
			}
		}
	}
	
	/// Clear texture and url
	public void clear() {
		url = null;
		@file = null;
		fbphoto = null;
		fbIsUrl = false;
		// The sprite is reset to its waiting state before the request is cancelled.
		textureLoaded( false, null, 0, 0);
		Processor.shared.cancel(this);
	}
	
	/// 언로드 처리.
	private void _unload() {
		allowUnload = true;
		
		// Cancel runs only when a source is set, so a sprite with nothing stored causes no
		// dictionary walk.
		if (url != null && url.Length > 0 || @file != null && @file.Length > 0 || fbphoto != null && fbphoto.Length > 0) {
			Processor.shared.cancel(this);
		}
	}
	
	protected void Update () {
		// The first Update clears only the pending flag; the second clears textureChanged.
		if (_textureChanged) {
			if (_textureChangedChanged) {
				_textureChangedChanged = false;
			} else {
				_textureChanged = false;
			}
		}
	}
}
} // end of namespace JalteVio

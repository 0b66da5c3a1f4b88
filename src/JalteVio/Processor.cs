/*
 * Caches textures loaded by the native UPJPlugin in three tables, keyed by url, by file or by
 * photo id, all with case-insensitive keys, and hands each texture to the LORRONEXThreadedSprite
 * objects waiting on that key. _loadSprite registers a sprite under a key and then does one of
 * three things: it applies a loaded texture, it joins a load already in flight, or it pins the
 * entry with a GCHandle and asks the plugin to load it. delegateLoadedTexture gets that handle
 * back, wraps the native texture in a Texture2D and notifies the waiting sprites. cancel,
 * memoryWarning and deinitialize detach sprites, drop entries and free handles. The shared
 * instance also forwards plugin callbacks for logs, in-app purchase state, ad removal and pack
 * list changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using JalteVio;


namespace JalteVio {
public class Processor {
	/// singletone
	private static Processor _shared = null;
	
	/// texture info
	public class Texture {
		/// loading done callbacks
		public List<LORRONEXThreadedSprite> sprites = new List<LORRONEXThreadedSprite>();
		/// <summary>
		/// loading is true while a plugin request is outstanding; loaded is set once the callback
		/// has run, whether or not it produced a texture.
		/// </summary>
		public bool loading = false;
		public bool loaded = false;
		/// <summary>
		/// Lets native code pass this entry back as an IntPtr; _cancel, _memoryWarning and
		/// _deinitialize free it.
		/// </summary>
		public GCHandle handle;
		public int width = 0;
		public int height = 0;
		private UnityEngine.Texture2D _texture = null;
		public UnityEngine.Texture2D texture {
			// Assigning a new value, null included, first asks the plugin to release the native
			// texture behind the old wrapper and then destroys that wrapper, so setting null is
			// how an entry gives up its memory.
			set {
				if (_texture != null) {
					UPJPlugin.upjUnloadTexture( _texture.GetNativeTexturePtr());
					MonoBehaviour.DestroyImmediate(_texture);
				}
				_texture = value;
			}
			get { return _texture; }
		}
	};
	
	/// [PROPERTY]: check pack list changed.
	public bool IsPackListChanged = false;
	
	/// [HOLD]: concurrent download callback
	private Dictionary<string, Texture> _urlTextures = new Dictionary<string, Texture>(StringComparer.InvariantCultureIgnoreCase);
	/// concurrent load callback
	private Dictionary<string, Texture> _fileTextures = new Dictionary<string, Texture>(StringComparer.InvariantCultureIgnoreCase);
	/// concurrent load callback
	private Dictionary<string, Texture> _fbTextures = new Dictionary<string, Texture>(StringComparer.InvariantCultureIgnoreCase);
	/// <summary>
	/// Creates the instance lazily on first use, which also initializes the plugin.
	/// </summary>
	public static Processor shared { get {
		if (_shared == null) {
			initializeShared();
		}
		return _shared;
	} }
	
	/// initialize
	public static void initializeShared(){
		// The guard makes repeated calls harmless, so LORRONEXTextureProcessor and this getter can
		// both call it.
		if (_shared == null) {
			_shared = new Processor();
			UPJPlugin.upjInitialize_1();
			UPJPlugin.upjInitialize_2( _methodLog, _loadedTexture, _memoryWarningCallback, _adsRemoved, _packListChanged);
			UPJPlugin.upjInitializeInApps( _inAppStateCallback);
		}
	}
	/// The delegates handed to native code, held here so that the runtime doesn't collect them.
	static UPJPlugin.DelegateLog _methodLog = methodLog;
	static UPJPlugin.DelegateLoadedTexture _loadedTexture = delegateLoadedTexture;
	static UPJPlugin.DelegateApplicationAction _memoryWarningCallback = delegateMemoryWarning, _adsRemoved = delegateAdsRemoved, _packListChanged = delegatePackListChanged;
	static UPJPlugin.DelegateInAppState _inAppStateCallback = delegateInAppState;
	
	/// for inapp
	static DelegateInAppState inAppState;	// static so callbacks don't freeze

	public delegate void DelegateInAppState(string inapp, UPJPlugin.InAppState state, string message);
	/// <summary>
	/// Only one in-app listener is kept; a later call replaces it, and passing null removes it.
	/// </summary>
	public static void SetInAppCallback(DelegateInAppState callback) {
		inAppState = callback;
	}
	[MonoPInvokeCallbackAttribute( typeof(UPJPlugin.DelegateInAppState))]
	public static void delegateInAppState( string inapp, UPJPlugin.InAppState state, string message) {
		// A null message is logged as empty, but the listener still receives the original value.
		Debug.Log("in app delegate: " + inapp + " state: " + state + " ,m: "+((message==null)?string.Empty: message));
		if (inAppState != null) {
			inAppState( inapp, state, message);
		}
	}
	

	/// [CALLBACK]: log out
	[MonoPInvokeCallbackAttribute( typeof( UPJPlugin.DelegateLog))] public static void methodLog(IntPtr message) {
		// PtrToStringAuto reads the native string as UTF-16 on Windows and as ANSI elsewhere.
		Debug.Log( Marshal.PtrToStringAuto( message));
	}
	
	/// [CALLBACK]: Texture Loaded
	[MonoPInvokeCallbackAttribute( typeof( UPJPlugin.DelegateLoadedTexture))] public static void delegateLoadedTexture(IntPtr obj, IntPtr texture, int width, int height) {
		// Recovers the entry that _loadSprite pinned, from the pointer the native side hands back.
		GCHandle handle = (GCHandle) obj;
		Texture ut = handle.Target as Texture;
		// A zero pointer or a zero size counts as a failed load. The entry is still marked loaded,
		// but its texture is null, so a later _loadSprite for that key starts a new load instead
		// of waiting.
		if (texture == IntPtr.Zero || width == 0 || height == 0) {
			ut.texture = null;
			ut.width = 0;
			ut.height = 0;
		} else {
			// Wraps the native texture without copying pixels; the property setter destroys any
			// earlier wrapper first.
			ut.texture = UnityEngine.Texture2D.CreateExternalTexture( width, height, UnityEngine.TextureFormat.RGB24, false, false, texture);
			ut.width = width;
			ut.height = height;
			// memoryWarning counts wrappers by this name. HideAndDontSave keeps them out of scene
			// saving and out of Resources.UnloadUnusedAssets.
			ut.texture.name = "LORRONEXTexture";
			ut.texture.hideFlags = HideFlags.HideAndDontSave;
		}
		ut.loaded = true;
		ut.loading = false;
		// load.
		ut.sprites.RemoveAll(sprite => sprite == null);
		foreach(var sprite in ut.sprites) {
			sprite.textureLoaded( true, ut.texture, width, height);
		}
		
	}
	
	/// [CALLBACK]: memory warning.
	[MonoPInvokeCallbackAttribute( typeof( UPJPlugin.DelegateApplicationAction))] public static void delegateMemoryWarning() {
		UnityEngine.Debug.Log("******memory warrning!");
		shared.memoryWarning();
	}
	
	/// [CALLBACK]: removedAds
	[MonoPInvokeCallbackAttribute( typeof( UPJPlugin.DelegateApplicationAction))] public static void delegateAdsRemoved() {
		GeneralSettings.PremiumUpgraded();
	}
	
	/// [CALLBACK]: PackListChanged
	[MonoPInvokeCallbackAttribute( typeof( UPJPlugin.DelegateApplicationAction))] public static void delegatePackListChanged() {
		// Uses _shared directly. This works because initializeShared assigns it before the
		// callback is registered.
		_shared.IsPackListChanged = true;
	}
	
	/// [METHOD]: 텍스쳐 로드: url
	public void loadSpriteUrl(LORRONEXThreadedSprite sprite, string url) {
		_loadSprite( sprite, url, null, null, false);
	}
	
	/// [METHOD]: 텍스쳐 로드: file
	public void loadSpriteFile(LORRONEXThreadedSprite sprite, string file) {
		_loadSprite( sprite, null, file, null, false);
	}
	
	/// [METHOD]: 텍스쳐 로드: uid@photoid
	public void loadSpriteFbPhoto(LORRONEXThreadedSprite sprite, string fbphoto, bool fbIsUrl) {
		_loadSprite( sprite, null, null, fbphoto, fbIsUrl);
	}
	
	
	/// [METHOD]: 텍스쳐 로드.
	public void _loadSprite(LORRONEXThreadedSprite sprite, string url, string file, string fbphoto, bool fbIsUrl) {
		// With the static fake flag set, nothing is loaded and the sprite's fields stay as they
		// were.
		if(LORRONEXThreadedSprite.fake)
			return;
		
		// Detaches the sprite from any key it waited on before. If it was the last waiter on an
		// in-flight load, that load is cancelled.
		cancel(sprite);	// cancel data and instance
		
		Texture utexture = null;
		Dictionary<string, Texture> items = null;
		string key = null;
		// Only the first non-null source is used: url wins over file, and file over fbphoto. If
		// all three are null, the sprite stays detached and its fields are unchanged.
		if(url != null ) {
			items = _urlTextures;
			key = url;
		} else if (file != null) {
			items = _fileTextures;
			key = file;
		} else if (fbphoto != null) {
			items = _fbTextures;
			key = fbphoto;
		} else {
			return;
		}

		// The fields are stored even for an inactive object, so that
		// LORRONEXThreadedSprite.allowUnload can retry the load later from these values.
		sprite.url = url;
		sprite.file = file;
		sprite.fbphoto = fbphoto;
		sprite.fbIsUrl = fbIsUrl;
		if(!sprite.gameObject.activeInHierarchy)
			return;
			
		bool bContains = items.ContainsKey(key);
		if(bContains) {
			utexture = items[key];
			// A loaded entry with a texture is shared, so the sprite joins and gets the texture at
			// once. A loaded entry whose texture is null falls through and is loaded again.
			if(utexture.loaded) {	// if loaded, apply texture
				if(utexture.texture != null) {
					if(!utexture.sprites.Contains(sprite)) {
						utexture.sprites.Add(sprite);
						sprite.textureLoaded(true, utexture.texture, utexture.width, utexture.height);	// reload more spirte
					}
					return;	// apply only one
				}
			} else if(utexture.loading) {
				if(!utexture.sprites.Contains(sprite)) {
					utexture.sprites.Add(sprite);
					sprite.textureLoaded( false, null, 0, 0);
				}
				return;
			}
		} else {
			utexture = new Texture();
			items.Add(key, utexture);
		}
		if(!utexture.sprites.Contains(sprite))
			utexture.sprites.Add(sprite);
		// Reached either for a new key or for an entry whose last load gave no texture.
		utexture.loaded = false;
		utexture.loading = true;

		utexture.handle = GCHandle.Alloc( utexture);
		// Puts the sprite into its waiting state before the plugin request, which carries the
		// sprite's priority.
		sprite.textureLoaded( false, null, 0, 0);
		if (url != null) {
			UPJPlugin.upjUrlTexture( (IntPtr) utexture.handle, url, sprite.priority);
		} else if (file != null) {
			UPJPlugin.upjFileTexture( (IntPtr) utexture.handle, file, sprite.priority);
		} else if (fbphoto != null) {
			UPJPlugin.upjFacebookPhotoTexture( (IntPtr) utexture.handle, fbphoto, fbIsUrl, sprite.priority);
		}
	}
	
	///	local temporary for _cancel
	private List<string> _local_keysRemove = null;
	
	/// local method for cancel
	private uint _cancel( LORRONEXThreadedSprite sprite, Dictionary<string, Texture> items) {
		uint numRemoved = 0;
		foreach(var item in items) {
			// Removes every occurrence of the sprite and counts each removal in the returned
			// total.
			while(item.Value.sprites.Remove(sprite)) {
				++numRemoved;
			}
			// Only in-flight entries are dropped when their last waiter leaves. A loaded entry
			// stays cached with no waiters until memoryWarning finds it unused.
			if (item.Value.sprites.Count == 0 && item.Value.loading ) {
				UPJPlugin.upjCancelTexture( (IntPtr) item.Value.handle);
				item.Value.texture = null;
				item.Value.handle.Free();
				
				if (_local_keysRemove == null) {
					_local_keysRemove = new List<string>();
				}
				// The keys are collected and removed after the loop, because a Dictionary can't be
				// changed while it is being enumerated.
				_local_keysRemove.Add(item.Key);
			}
		}
		if (_local_keysRemove != null) {
			foreach(var key in _local_keysRemove) {
				items.Remove(key);
			}
			_local_keysRemove.Clear();
		}
		return numRemoved;
	}
	
	/// cancel textureFileUrl
	public uint cancel( LORRONEXThreadedSprite sprite) {
		uint numRemoved = 0;
		numRemoved += _cancel( sprite, _urlTextures);
		numRemoved += _cancel( sprite, _fileTextures);
		numRemoved += _cancel( sprite, _fbTextures);
		return numRemoved;
	}
	
	/// local method for memoryWarning
	private void _memoryWarning( Dictionary<string, Texture> items) {
		// An entry is released only when none of its remaining sprites has allowUnload false, and
		// an entry with no sprites counts as unused. For example, if one of two sprites is
		// enabled, OnEnable has set its allowUnload to false, so the texture stays.
		foreach(var item in items) {
			bool unused = true;
			item.Value.sprites.RemoveAll(sprite => sprite == null);	// remove null and destroyed
			foreach(var sprite in item.Value.sprites) {	// do not release if can use a object.
				if(!sprite.allowUnload) {
					unused = false;
					break;
				}
			}
			if (unused) { // release unused
				if (_local_keysRemove == null) {
					_local_keysRemove = new List<string>();
				}
				_local_keysRemove.Add(item.Key);
				
				// Each waiting sprite is switched to its not-loaded state, which hides its image
				// before the texture is destroyed.
				foreach(var sprite in item.Value.sprites) {
					sprite.textureLoaded( false, null, 0, 0);
				}
			
				if (item.Value.loading ) {
					UPJPlugin.upjCancelTexture( (IntPtr) item.Value.handle);
				}
				item.Value.texture = null;
				item.Value.handle.Free();
			}
		}
		if (_local_keysRemove != null) {
			foreach(var key in _local_keysRemove) {
				items.Remove(key);
			}
			_local_keysRemove.Clear();
		}
	}
	
	/// cancel textureFileUrl
	public void memoryWarning( ) {
		_memoryWarning( _urlTextures);
		_memoryWarning( _fileTextures);
		_memoryWarning( _fbTextures);
		if (LoadIndicator.activePool != null) {
			LoadIndicator.activePool.destroyUnused();
		}
		// After the pool cleanup, unused Unity assets are unloaded and the managed heap is
		// collected. The rest only logs how many wrappers named LORRONEXTexture still exist.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		
		Texture2D[] textures = Resources.FindObjectsOfTypeAll(typeof(Texture2D)) as Texture2D[];
		
		string debug = string.Empty;
		int num = 0; int myNum = 0;
		foreach (Texture2D tex in textures) {
			bool my = false;
			if (tex.name.Contains("LORRONEXTexture")) { my = true;	}
			
			if (my) {
				myNum++;
				debug += ++num + ") " + tex.name + "=" + tex.GetNativeTexturePtr() + "\n";
			}
		}
		Debug.Log("textures(" + textures.Length + ", " + myNum + ") _fileTextures=" + _fileTextures.Count + ":\n" + debug);
	}
	
	
	/// local method for deinitialize
	private void _deinitialize( Dictionary<string, Texture> items) {
		foreach (var item in items) {
			// Only in-flight entries are cancelled and unpinned, but every entry is dropped
			// afterwards.
			if(item.Value.loading) {
				UPJPlugin.upjCancelTexture( (IntPtr) item.Value.handle);
				item.Value.texture = null;
				item.Value.handle.Free();
			}
		}
		items.Clear();
	}
	
	/// deinitialize
	public void deinitialize() {
		_deinitialize( _urlTextures);
		_deinitialize( _fileTextures);
		_deinitialize( _fbTextures);
	}
}
} // end of namespace JalteVio

using UnityEngine;
using JalteVio;


public class LORRONEXTextureProcessor : MonoBehaviour {
	/// <summary>
	/// Native setup has to run before any sprite asks for a load; Processor.shared would also do it
	/// on first use.
	/// </summary>
	void Awake() {
		JalteVio.Processor.initializeShared();
		
		GeneralSettings.Initialize();
	}
	

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Native code is polled each frame; callbacks such as delegateLoadedTexture are expected
		// to arrive on this thread.
		UPJPlugin.upjUpdate();
	}
	
	/// [HANDLER]: 앱 종료.
	void OnApplicationQuit () {
	    JalteVio.Processor.shared.deinitialize();
		UPJPlugin.upjDeinitialize();
	}
}

/*
 * Receives ad events by method name, sets shared flags and writes log lines; it holds no ad logic.
 * Interstitial open and close toggle BlockInput, and interstitial open and fullscreen banner
 * changes set IgnoreNextOnResumeAction.
 */
using UnityEngine;
using Assets.Scripts.Managers;

public class AdvtAndroidPlugin : MonoBehaviour
{

	public bool showLog;

    public static bool BlockInput;

    void Awake()
    {
        // Keeps this receiver alive across scene loads so later ad events still find it.
        DontDestroyOnLoad(this);
    }

	// Use this for initialization
	void Start ()
	{
        Debug.Log("advt plug start");
	}

	// INTERSTITIAL CALLBACKS
	public void OnInterstitialOpen()
	{
        // An ad opening pauses the app, so the next resume is flagged to be ignored and input
        // stays blocked until OnInterstitialClose.
        GameProcessorObject.IgnoreNextOnResumeAction = true;
        BlockInput = true;
        Debug.Log ("advt Ad opened");
	}

	public void OnInterstitialClose()
	{
        // Only the close event clears BlockInput; if it never arrives, input stays blocked.
        BlockInput = false;
        Debug.Log ("advt Ad closed");
	}

    public void OnBannerShow()
    {
        Debug.Log("advt banner show");
    }

    public void OnBannerHide()
    {
        Debug.Log("advt banner hide");
    }

    public void OnBannerFsClosed()
    {
        GameProcessorObject.IgnoreNextOnResumeAction = true;
        Debug.Log("advt OnBannerFsClosed");
    }

    public void OnBannerFsOpened()
    {
        GameProcessorObject.IgnoreNextOnResumeAction = true;
        Debug.Log("advt OnBannerFsOpened");
    }

    public void OnNoInterstitialAvailable()
    {
        Debug.Log("advt OnNoInterstitialAvailable");
    }

	public void LogMessage(string msg)
	{
		// Messages are written only when showLog is enabled on the component.
		if (showLog) {
			Debug.Log (msg);
		}
	}
}

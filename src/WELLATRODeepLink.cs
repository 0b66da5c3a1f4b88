/*
 * Passes deep link urls to a game callback. Initialize runs once and ignores later calls: it
 * stores the callback and chooses the Android handler or the no-op one. Each time the app resumes
 * from pause, the handler checks for a deep link.
 */
using UnityEngine;

public class WELLATRODeepLink : MonoBehaviour {
    public delegate void DeeplinkDataReceived(string data);

    private static IDeepLinkHandler deepLinkHandler;

    private static DeeplinkDataReceived deepLinkDelegate;

    private const string methodName = "onDeeplinkOpened";

    private static bool inited = false;

    public static void Initialize(DeeplinkDataReceived deeplinkCallback, string scriptGameobjectName) {
        if (inited) {
            return;
        }
        deepLinkDelegate = deeplinkCallback;
        SharedData.StabilityLog("deeplinkInit", string.Empty);
        if (Application.platform == RuntimePlatform.Android) {
            deepLinkHandler = new DeepLinkAndroid(scriptGameobjectName, methodName);
        } else {
            deepLinkHandler = new DummyDeepLinkHandler();
        }
        inited = true;
        SharedData.StabilityLog("deeplinkInited", string.Empty);
    }

    public void OnApplicationPause(bool paused) {
        if (!inited) {
            return;
        }
        if (!paused) {
            deepLinkHandler.CheckForMessage();
        }
    }

    /// <summary>
    /// Its name matches methodName, which is passed to the Android handler. It forwards the url to
    /// the stored callback when one is set.
    /// </summary>
    private void onDeeplinkOpened(string url) {
        if (deepLinkDelegate != null) {
            deepLinkDelegate(url);
        }
    }
}

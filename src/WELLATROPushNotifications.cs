/*
 * Static entry point for push notifications: Initialize runs once, stores the two callbacks and
 * picks the Java-backed handler on Android or a no-op handler elsewhere, and the component
 * forwards app pause events and the Java side's callbacks.
 */
using UnityEngine;

public class WELLATROPushNotifications : MonoBehaviour
{
    public delegate void WELLATROPushReceived(string data);
    public delegate void WELLATROTokenReceived(string data);

    static IPushHandler pushHandler;
    static WELLATROPushReceived notificationReceivedDelegate;
    static WELLATROPushReceived tokenReceivedDelegate;

    static bool inited = false;

    public static void Initialize(string projectId, WELLATROPushReceived notificationDelegate, WELLATROPushReceived tokenDelegate, string scriptGameobjectName, bool isDebugMode)
    {
        // Later calls return here, so delegates passed after the first call are ignored.
        if (inited)
        {
            return;
        }

        SharedData.StabilityLog("pushInit", string.Empty);
        notificationReceivedDelegate = notificationDelegate;
        tokenReceivedDelegate = tokenDelegate;
        if (Application.platform == RuntimePlatform.Android)
        {
            pushHandler = new GoogleCloudMessage(projectId, scriptGameobjectName);
            if (isDebugMode)
            {
                pushHandler.EnableDebugMode();
            }
            pushHandler.Register();
        }
        else
        {
            pushHandler = new EditorPushHandler();
        }
        inited = true;
        SharedData.StabilityLog("pushInited", string.Empty);
    }

    void OnApplicationPause(bool paused)
    {
        // Pause events before Initialize are dropped, since pushHandler is still null.
        if (!inited)
        {
            return;
        }
        pushHandler.OnApplicationPause(paused);
    }

    /// <summary>
    /// Reached by name from the Java side on the object given to Register; a missing delegate is
    /// skipped.
    /// </summary>
    void onNotificationReceived(string message)
    {
        if (notificationReceivedDelegate != null)
        {
            notificationReceivedDelegate(message);
        }
    }

    void onRegistrationCompleted(string token)
    {
        if (tokenReceivedDelegate != null)
        {
            tokenReceivedDelegate(token);
        }
    }
}

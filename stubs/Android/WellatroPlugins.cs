// Stand-ins for the game's own Java plug-ins (not the plug-ins): deep links (env STUB_DEEPLINK), push (env STUB_PUSH_MESSAGE), photo picker/camera (env STUB_PICKER_IMAGE) and Android utilities (e-mail), answering by UnitySendMessage.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AndroidPlugins
{
    /// <summary>Delivers the link in env STUB_DEEPLINK (the link the app was opened with) to the
    /// game object/method it was given: once when created, and again on a check whenever the
    /// setting names a link not yet delivered.</summary>
    [AndroidJavaStandIn("com.wellatro.deeplinker.DeeplinkProxy")]
    public sealed class DeeplinkProxy : AndroidJavaStandIn
    {
        /// <summary>The last link handed to the game. For tests.</summary>
        public static string LastDelivered { get; private set; }

        readonly string objectName, methodName;

        public DeeplinkProxy(object[] args)
        {
            objectName = (string)args[0];
            methodName = (string)args[1];
            Deliver();
        }

        void Deliver()
        {
            var link = Environment.GetEnvironmentVariable("STUB_DEEPLINK");
            if (string.IsNullOrEmpty(link) || link == LastDelivered) return;
            LastDelivered = link;
            Debug.Log("DeeplinkProxy stand-in: opened " + link);
            UnityBridge.SendMessage(objectName, methodName, link);
        }

        public override object Call(string method, object[] args)
        {
            if (method == "CheckIfDeeplinkOpened") { Deliver(); return null; }
            return base.Call(method, args);
        }
    }

    /// <summary>Registers at once (token "local-push-&lt;project&gt;") and delivers the message in env
    /// STUB_PUSH_MESSAGE on init and on resume whenever it names one not yet delivered.</summary>
    [AndroidJavaStandIn("com.wellatro.pnotifications.PushNotifications")]
    public sealed class PushNotifications : AndroidJavaStandIn
    {
        /// <summary>The last message handed to the game. For tests.</summary>
        public static string LastDelivered { get; private set; }

        string objectName;

        public PushNotifications(object[] args) { }

        void Deliver()
        {
            var message = Environment.GetEnvironmentVariable("STUB_PUSH_MESSAGE");
            if (objectName == null || string.IsNullOrEmpty(message) || message == LastDelivered) return;
            LastDelivered = message;
            Debug.Log("PushNotifications stand-in: message " + message);
            UnityBridge.SendMessage(objectName, "onNotificationReceived", message);
        }

        public override object Call(string method, object[] args)
        {
            switch (method)
            {
                case "init":
                    objectName = (string)args[1];
                    UnityBridge.SendMessage(objectName, "onRegistrationCompleted", "local-push-" + args[0]);
                    Deliver();
                    return null;
                case "enableTest":
                case "onPause":
                    return null;
                case "onResume":
                    Deliver();
                    return null;
            }
            return base.Call(method, args);
        }
    }

    /// <summary>Photo picker and camera: both hand back the image file named by env
    /// STUB_PICKER_IMAGE (the camera fails, the picker is cancelled, when it names no file).</summary>
    [AndroidJavaStandIn("wellatro.mediautils.MediaUtilsPlugin")]
    public sealed class MediaUtilsPlugin : AndroidJavaStandIn
    {
        /// <summary>Files the game added to the gallery. For tests.</summary>
        public static readonly List<string> Gallery = new List<string>();

        static MediaUtilsPlugin instance;
        string objectName;
        string filePath = "";

        public MediaUtilsPlugin() { }

        public override object CallStatic(string method, object[] args)
        {
            if (method == "getInstance") return instance ?? (instance = new MediaUtilsPlugin());
            return base.CallStatic(method, args);
        }

        static string PickedImage
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("STUB_PICKER_IMAGE");
                return !string.IsNullOrEmpty(path) && File.Exists(path) ? Path.GetFullPath(path) : null;
            }
        }

        public override object Call(string method, object[] args)
        {
            switch (method)
            {
                case "InitUnity":
                    objectName = (string)args[0];
                    return null;
                case "HasCamera": return true;
                case "HasUnfinishedRequest":
                    // A request left open when the app was stopped in the picker, named by the setting
                    // STUB_PICKER_PENDING: 1 with its file (STUB_PICKER_IMAGE), 2 without; it is handed over once.
                    int pending;
                    int.TryParse(Environment.GetEnvironmentVariable("STUB_PICKER_PENDING"), out pending);
                    Environment.SetEnvironmentVariable("STUB_PICKER_PENDING", null);
                    if (pending == 1) filePath = PickedImage ?? "";
                    return pending;
                case "GetFilePath": return filePath;
                case "ChoosePictureFromLibrary":
                case "TakePicture":
                    var image = PickedImage;
                    Debug.Log("MediaUtilsPlugin stand-in: " + method + " -> " + (image ?? "nothing"));
                    if (image != null)
                    {
                        filePath = image;
                        UnityBridge.SendMessage(objectName, method == "TakePicture" ? "onCameraSuccess" : "onLibrarySuccess", image);
                    }
                    else if (method == "TakePicture")
                        UnityBridge.SendMessage(objectName, "onCameraFail", null);
                    return null;
                case "AddImageToGallery":
                    Gallery.Add((string)args[0]);
                    Debug.Log("MediaUtilsPlugin stand-in: added to gallery " + args[0]);
                    return null;
            }
            return base.Call(method, args);
        }
    }

    /// <summary>Android utilities: e-mails are recorded and logged, not sent.</summary>
    [AndroidJavaStandIn("wellatro.androidutils.AndroidUtils")]
    public sealed class AndroidUtils : AndroidJavaStandIn
    {
        /// <summary>Every call, as "method(arg, ...)", in order. For tests.</summary>
        public static readonly List<string> Calls = new List<string>();

        static AndroidUtils instance;

        public AndroidUtils() { }

        public override object CallStatic(string method, object[] args)
        {
            if (method == "getInstance") return instance ?? (instance = new AndroidUtils());
            return base.CallStatic(method, args);
        }

        public override object Call(string method, object[] args)
        {
            switch (method)
            {
                case "setActivity":
                case "SendEmail":
                    var call = UnityBridge.Describe(method, args);
                    Calls.Add(call);
                    Debug.Log("AndroidUtils stand-in: " + call);
                    return null;
            }
            return base.Call(method, args);
        }
    }
}

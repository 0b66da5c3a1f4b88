// Stand-in for the Android player's UnitySendMessage bridge (not the engine): plug-in stand-ins answer the game by GameObject.Find(name).SendMessage(method, arg), as the real plug-ins do.
using UnityEngine;

namespace AndroidPlugins
{
    internal static class UnityBridge
    {
        public static void SendMessage(string objectName, string method, string message)
        {
            var target = string.IsNullOrEmpty(objectName) ? null : GameObject.Find(objectName);
            if (target == null)
            {
                Debug.LogWarning("UnitySendMessage: object " + objectName + " not found (" + method + ")");
                return;
            }
            if (message == null) target.SendMessage(method);
            else target.SendMessage(method, message);
        }

        public static string Describe(string method, object[] args)
        {
            return method + "(" + (args == null ? "" : string.Join(", ", System.Array.ConvertAll(args, a => a == null ? "null" : a.ToString()))) + ")";
        }
    }

    [AndroidJavaStandIn("com.unity3d.player.UnityPlayer")]
    public sealed class UnityPlayer : AndroidJavaStandIn
    {
        static readonly UnityPlayerActivity activity = new UnityPlayerActivity(null);

        public UnityPlayer() { }

        public override object GetStatic(string field)
        {
            // currentActivity gives one shared placeholder object with no Android behaviour,
            // unlike the real UnityPlayer, whose static field holds the game's running activity.
            if (field == "currentActivity") return activity;
            return base.GetStatic(field);
        }
    }

    /// <summary>The game's activity, handed to plug-ins that need a context.</summary>
    [AndroidJavaStandIn("com.unity3d.player.UnityPlayerActivity")]
    public sealed class UnityPlayerActivity : AndroidJavaStandIn
    {
        public UnityPlayerActivity(object[] args) { }

        public override string ToString()
        {
            return "UnityPlayerActivity";
        }
    }
}

// Stand-in for the ads/analytics Java plug-in com.advt.cut.AdvtPlugin (not the plug-in): no ad is ever available or shown, ads are not removed; every call and analytics event is recorded and logged.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace AndroidPlugins
{
    /// <summary>One analytics event as the game sent it.</summary>
    public sealed class AnalyticEvent
    {
        public string Name;
        public Dictionary<string, string> Data = new Dictionary<string, string>();
        public Dictionary<string, string> UserProperties = new Dictionary<string, string>();

        public override string ToString()
        {
            return Name + " {" + string.Join(", ", Data.Select(d => d.Key + ": " + d.Value)) + "}";
        }
    }

    [AndroidJavaStandIn("com.advt.cut.AdvtPlugin")]
    public sealed class AdvtPlugin : AndroidJavaStandIn
    {
        /// <summary>The game object the C# side receives callbacks on (OnNoInterstitialAvailable ...).</summary>
        public const string CallbackObject = "AdvtAndroidPlugin";

        /// <summary>Every call, as "method(arg, ...)", in order. For tests.</summary>
        public static readonly List<string> Calls = new List<string>();
        /// <summary>Every analytics event logged. For tests.</summary>
        public static readonly List<AnalyticEvent> Events = new List<AnalyticEvent>();

        static AdvtPlugin instance;

        public AdvtPlugin() { }

        public override object CallStatic(string method, object[] args)
        {
            if (method == "getInstance") return instance ?? (instance = new AdvtPlugin());
            return base.CallStatic(method, args);
        }

        static float Density
        {
            get { return Screen.dpi > 0 ? Screen.dpi / 160f : 3f; }
        }

        public override object Call(string method, object[] args)
        {
            var call = UnityBridge.Describe(method, args);
            Calls.Add(call);
            switch (method)
            {
                case "setServers":
                case "setActivity":
                case "initializeUnity":
                case "saveConsentParams":
                case "setUserType":
                case "startAds":
                case "setShowParams":
                case "showBannerAds":
                case "hideBannerAds":
                case "RemoveAds":
                case "OnApplicationQuit":
                case "SessionStarted":
                case "SessionRestarted":
                case "LogRevenueEvent":
                case "SharePicture":
                case "ShareAppLink":
                    Debug.Log("AdvtPlugin stand-in: " + call);
                    return null;
                case "screenWidthDp": return (int)(Screen.width / Density);
                case "screenHeightDp": return (int)(Screen.height / Density);
                case "getInternetConnectionType": return "WiFi";
                case "GetPushNotificationsStatus": return "Enabled";
                case "IsAdsRemoved": return false;
                case "HasInterstitial": return false;
                case "ShowInterstitial":
                    Debug.Log("AdvtPlugin stand-in: " + call + ": no interstitial available");
                    UnityBridge.SendMessage(CallbackObject, "OnNoInterstitialAvailable", "");
                    return null;
                case "LogAnalyticEvent":
                    var e = new AnalyticEvent { Name = (string)args[0] };
                    if (args.Length == 2) e.Data = ((JavaHashMap)args[1]).ToStringDictionary();
                    if (args.Length == 3)
                    {
                        e.UserProperties = ((JavaHashMap)args[1]).ToStringDictionary();
                        e.Data = ((JavaHashMap)args[2]).ToStringDictionary();
                    }
                    Events.Add(e);
                    Debug.Log("AdvtPlugin stand-in: analytic event " + e);
                    return null;
                case "GetPriceSum":
                    long micros = ((JavaArray)args[1]).Items.Sum(v => Convert.ToInt64(v is JavaValue ? ((JavaValue)v).Value : v, CultureInfo.InvariantCulture));
                    return (micros / 1000000.0).ToString("0.00", CultureInfo.InvariantCulture) + " " + args[2];
            }
            return base.Call(method, args);
        }
    }
}

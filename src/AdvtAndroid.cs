/*
 * Bridges the game's Advt interface to a Java ad and analytics plugin on Android: banners,
 * interstitials, device info, analytic and revenue events, and sharing. Init gets the plugin
 * singleton, gives it the current activity, reads the screen size in dp and picks a banner height
 * by device type. StartServices then sends user data and consent, sets adsInitialized and places
 * the banner. Banner, interstitial and status methods do nothing or return a fallback until
 * adsInitialized is set. The other methods call the plugin directly, so they need Init to have
 * run. Private helpers turn C# arrays and dictionaries into Java HashMaps and arrays.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AdvtAndroid: Advt 
{
	/// <summary>
	/// Handle to the plugin singleton. It stays null until Init runs, and every plugin call in this
	/// class goes through it.
	/// </summary>
	private AndroidJavaObject _advtPlugin;
    private const string defaultPositionName = "game";
    private int n = 19;
    private int p = 31;

    /// <summary>
    /// Time.time of the last shown interstitial. It starts far in the past so the first
    /// TryShowInterstitial call is not held back by the cooldown.
    /// </summary>
    private float timeLastInterstitialShown = -9999f;

    /// <summary>
    /// Banner height in dp, set by Init to 50, 90 or 60 by device type. StartServices reads it for
    /// the banner size and the default position.
    /// </summary>
    public static float bannerHeightDp = 0;

	public override void Init()
	{
        // Guards against re-running the plugin setup: the constructor already ran it.
        if (_advtPlugin != null)
        {
            return;
        }

        // The plugin is reached through its static getInstance, so every call in this class works
        // on one shared Java object.
        AndroidJavaClass jc = new AndroidJavaClass("com.advt.cut.AdvtPlugin");
        _advtPlugin = jc.CallStatic<AndroidJavaObject>("getInstance");

        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        // The plugin gets Unity's current activity through setActivity before it is asked for
        // screen sizes or initialised.
        AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
        
        _advtPlugin.Call("setServers", 
            "https://cc.adserver.example", 
            "https://cc1.adserver.example",
            "https://adtracker.adserver.example",
            "https://advert.puzzles.adserver.example");

        _advtPlugin.Call("setActivity", ca);

        // The plugin reports the screen size in dp as ints. They are stored in the base-class
        // properties that StartServices later uses to size the banner.
        float dpWidth = _advtPlugin.Call<int>("screenWidthDp");
        float dpHeight = _advtPlugin.Call<int>("screenHeightDp");

        ScreenWidthDp = (int)dpWidth;
        ScreenHeighthDp = (int)dpHeight;

        // The device type is lowercased before matching, so "Phone" and "phone" pick the same
        // case. Any value other than phone or tablet falls to the default case, with a 60 dp
        // banner and tablet positioning.
        switch (SharedData.GetDeviceType().ToLower())
        {
            case "phone":
                _advtPlugin.Call("initializeUnity", n, p, 1, 0 , 8, 67, 18, 67);
                bannerHeightDp = 50;
                IsTabletAdsPosition = false;
                break;
            case "tablet":
                _advtPlugin.Call("initializeUnity", n, 33, 1, 2, 6, 99, 16, 66);
                bannerHeightDp = 90;
                IsTabletAdsPosition = true;
                break;
            default:
                _advtPlugin.Call("initializeUnity", n, 32, 1, 1, 0, 66, 8, 67);
                bannerHeightDp = 60;
                IsTabletAdsPosition = true;
                break;
        }
        Debug.Log("advt inited");

        SharedData.StabilityLog("advtInited", string.Empty);
    }

    /// <summary>
    /// Before StartServices this returns "Offline" whatever the real connection is.
    /// </summary>
    public override string GetInternetConnectionType()
    {
        if (!adsInitialized)
        {
            return "Offline";
        }
        return _advtPlugin.Call<string>("getInternetConnectionType");
    }

    /// <summary>
    /// This has no adsInitialized guard, so it can store consent before StartServices runs, as long
    /// as Init has run.
    /// </summary>
    public override void SaveGdprConsentParams(bool cmpPresent, string subjectToGdpr, string consentString, string purposeConsent, string vendorConsent)
    {
        _advtPlugin.Call("saveConsentParams", cmpPresent, subjectToGdpr, consentString, purposeConsent, vendorConsent);
    }

    /// <summary>
    /// Order matters here. User data and consent go to the plugin first, then adsInitialized is
    /// set, and only then does SetShowParameters run, because it returns early while the flag is
    /// false.
    /// </summary>
    public override void StartServices(bool consentRequired, GDPRConsent consent)
    {
        _advtPlugin.Call("setUserType", GeneralSettings.UserType, GeneralSettings.UserGender, GeneralSettings.UserAge, GeneralSettings.UserDateOfBirth, GeneralSettings.UserLanguage);

        _advtPlugin.Call("startAds", consentRequired, 
            consent.AllowedPurposeAdPersonalisation, 
            consent.AllowedPurposeAdSelectionAndDelivery, 
            consent.AllowedPurposeMeasurement, 
            consent.AllowedPurposeStorageAndAccess);

        adsInitialized = true;

        // Uses the shorter screen side in pixels as the banner's pixel width.
        float dpi = Mathf.Min(Screen.width, Screen.height);

        BannerSizeDp = new Vector2(ScreenWidthDp, bannerHeightDp);
        // Scales the dp height by the pixel-to-dp ratio of the width. For example, a 1080x1920
        // screen with ScreenWidthDp 360 and a 50 dp banner gives 1080 / 360 * 50 = 150 px.
        BannerSizePx = new Vector2(dpi, dpi / ScreenWidthDp * bannerHeightDp);

        Debug.Log("one screen size " + Screen.width + "x" + Screen.height);
        Debug.Log("dp banner: " + BannerSizeDp + ". px banner: " + BannerSizePx);

        PositionName = defaultPositionName;

        int position = GeneralSettings.BannerPosition;

        // With no saved position, heights of 90 and 60 dp get the tablet default and 50 dp gets
        // the phone default. The choice is written back to GeneralSettings, so later starts take
        // the else branch and reuse it.
        if (position == GeneralSettings.UndefBannerPosition)
        {
            if (bannerHeightDp >= 90)
            {
                Position = defTabletPosition;
            }
            else if (bannerHeightDp >= 60)
            {
                Position = defTabletPosition;
            }
            else if (bannerHeightDp >= 50)
            {
                Position = defPhonePosition;
            }
            GeneralSettings.BannerPosition = (int)Position;
        }
        else
        {
            Position = (BannerPosition)position;
        }

        // Passes the offset already held in HorizontalBannerOffset, so an offset set earlier
        // through UpdateShowParamWithOffset is applied here.
        SetShowParameters(Position, PositionName, HorizontalBannerOffset);

        Debug.Log("advt services started");
        SharedData.StabilityLog("advtServicesStarted", string.Empty);
    }

    /// <summary>
    /// Stores the pixel offset and delegates to the two-argument overload. Before StartServices it
    /// returns at once, and the offset is not stored.
    /// </summary>
    public override void SetShowParameters(BannerPosition position, string positionName, int pxOffset)
    {
        if (!adsInitialized)
        {
            return;
        }
        HorizontalBannerOffset = pxOffset;

        SetShowParameters(position, positionName);
    }

    /// <summary>
    /// Sends the plugin a numeric side code: Top 0, Bottom 1, Left 2, Right 3. Position and
    /// PositionName are stored even when the position matches none of these cases, but then nothing
    /// is sent and Rotation is left as it was.
    /// </summary>
    public override void SetShowParameters(BannerPosition position, string positionName)
    {
        if (!adsInitialized)
        {
            return;
        }
        Position = position;
        PositionName = positionName;

        switch (position)
        {
            case BannerPosition.Top:
                _advtPlugin.Call("setShowParams", 0, PositionName, HorizontalBannerOffset);
                Rotation = BannerRotation.zero;
                break;
            case BannerPosition.Bottom:
                _advtPlugin.Call("setShowParams", 1, PositionName, HorizontalBannerOffset);
                Rotation = BannerRotation.zero;
                break;
            case BannerPosition.Left:
                // Side placements send no horizontal offset and set the banner rotation to
                // ThreePiOverTwo. Top and bottom keep rotation zero.
                _advtPlugin.Call("setShowParams", 2, PositionName);
                Rotation = BannerRotation.ThreePiOverTwo;
                break;
            case BannerPosition.Right:
                _advtPlugin.Call("setShowParams", 3, PositionName);
                Rotation = BannerRotation.ThreePiOverTwo;
                break;
        }
    }

    /// <summary>
    /// Stores the offset even before StartServices, when the call below returns early, so
    /// StartServices will pick it up.
    /// </summary>
    public override void UpdateShowParamWithOffset(int pxOffset)
    {
        HorizontalBannerOffset = pxOffset;
        SetShowParameters(Position, PositionName, HorizontalBannerOffset);
    }

	/// <summary>
	/// Only sends the request after StartServices; before that the call is ignored.
	/// </summary>
	public override void ShowBanner()
	{
        if (!adsInitialized)
        {
            return;
        }
        _advtPlugin.Call ("showBannerAds");
	} 

	public override void HideBanner()
    {
        if (!adsInitialized)
        {
            return;
        }
        _advtPlugin.Call("hideBannerAds");
    }

    public override void RemoveAds()
    {
        if (!adsInitialized)
        {
            return;
        }
        _advtPlugin.Call("RemoveAds");
    }

    /// <summary>
    /// Reports false until StartServices has run, whatever the plugin has stored.
    /// </summary>
    public override bool IsAdsRemoved()
    {
        if (!adsInitialized)
        {
            return false;
        }
       return _advtPlugin.Call<bool>("IsAdsRemoved");
    }

    /// <summary>
    /// Returns "None" before StartServices, the same fallback the editor version uses.
    /// </summary>
    public override string ArePushNotificationsEnabled()
    {
        if (!adsInitialized)
        {
            return "None";
        }
        return _advtPlugin.Call<string>("GetPushNotificationsStatus");
    }

    private void ShowInterstitial(string placement)
    {
        if (!adsInitialized)
        {
            return;
        }
        _advtPlugin.Call("ShowInterstitial", placement);
    }

    private bool HasInterstitial(string placement)
    {
        if (!adsInitialized)
        {
            return false;
        }
        return _advtPlugin.Call<bool>("HasInterstitial", placement);
    }

    /// <summary>
    /// Cooldown check. For example, with InterstitialBlockShow at 60 and an ad shown at 100 s, a
    /// call at 130 s gives 30 &lt; 60 and returns false without asking the plugin.
    /// </summary>
    public override bool TryShowInterstitial(string placement = null)
    {
        if ((Time.time - timeLastInterstitialShown) < GeneralSettings.InterstitialBlockShow)
        {
            return false;
        }

        // The timestamp moves only when the plugin reports an ad for the placement, so a miss does
        // not restart the cooldown.
        var hasInterstitial = HasInterstitial(placement);
        if (hasInterstitial)
        {
            timeLastInterstitialShown = Time.time;
            ShowInterstitial(placement);
        }
        return hasInterstitial;
    }

    public override void OnPause()
    {
    }

    public override void OnResume()
    {
    }

    public override void OnApplicationQuit()
    {
        if (!adsInitialized)
        {
            return;
        }
        _advtPlugin.Call("OnApplicationQuit");
    }

    /// <summary>
    /// Session calls have no adsInitialized guard; they only need Init to have set _advtPlugin.
    /// </summary>
    public override void SessionStarted(string gdid)
    {
        _advtPlugin.Call("SessionStarted", gdid);
    }

    public override void SessionRestarted(string gdid)
    {
        _advtPlugin.Call("SessionRestarted", gdid);
    }

    /// <summary>
    /// Joins both key-value lists into one array for the params overload. For example,
    /// ["level","3"] and ["score","10"] become ["level","3","score","10"]. The event is dropped
    /// without notice if data1 is null, either list has odd length, or data2 is empty.
    /// </summary>
    public override void LogAnalyticEvent(string eventName, List<string> data1, params string[] data2)
    {
        if (data1 != null && 
            (data1.Count % 2) == 0 && 
            data2.Length > 0 && (data2.Length % 2) == 0)
        {
            var list = new List<string>(data1);
            list.AddRange(data2);
            LogAnalyticEvent(eventName, list.ToArray());
        }
    }

    public override void LogAnalyticEventWithProperties(string eventName, Dictionary<string, string> userProperties, params string[] data)
    {
        // Nothing is sent when there are no user properties or when data has odd length.
        if (userProperties.Count <= 0 || (data.Length % 2) != 0)
        {
            return;
        }

        // Both Java maps are disposed when the call returns, which releases their C# references.
        using (var properties = DictionaryToJavaHashMap(userProperties))
        using (var json = ArrayToJavaHashMap(data))
        {
            _advtPlugin.Call("LogAnalyticEvent", eventName, properties, json);
        }
    }

    /// <summary>
    /// With no data only the event name is sent. An even count goes as a key-value HashMap, and an
    /// odd count is dropped without notice.
    /// </summary>
    public override void LogAnalyticEvent(string eventName, params string[] data)
    {
        if (data.Length == 0)
        {
            _advtPlugin.Call("LogAnalyticEvent", eventName);
        }
        else if ((data.Length % 2) == 0)
        {
            using (var json = ArrayToJavaHashMap(data))
            {
                _advtPlugin.Call("LogAnalyticEvent", eventName, json);
            }
        }
    }

    public override void LogRevenueEvent(string purchaseId, double price, string currency, double priceUSD)
    {
        _advtPlugin.Call("LogRevenueEvent", purchaseId, price, currency, priceUSD);
    }

    /// <summary>
    /// Both arrays are converted into Java object arrays. The plugin computes the sum and its
    /// string is returned as it is.
    /// </summary>
    public override string GetPriceSum(string[] priceArray, long[] priceMicrosArray, string currency)
    {
        return _advtPlugin.Call<string>("GetPriceSum", javaArrayFromCS(priceArray), javaArrayFromLong(priceMicrosArray), currency);
    }

    // UNIVERSAL
    public override void SharePicture(string subject, string path)
    {
        _advtPlugin.Call("SharePicture", subject, path);
    }

    public override void ShareAppLink(string subject, string message)
    {
        _advtPlugin.Call("ShareAppLink", subject, message);
    }

    // PRIVATE

    private static AndroidJavaObject ArrayToJavaHashMap(string[] array)
    {
        // Builds a Java HashMap from alternating keys and values. The caller owns the returned
        // object and must dispose it.
        AndroidJavaObject hashMap = new AndroidJavaObject("java.util.HashMap");
        // The put method is looked up once per map and then called through raw JNI for each pair.
        IntPtr putMethod = AndroidJNIHelper.GetMethodID(hashMap.GetRawClass(), "put",
                "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");

        // Reads pairs at i and i+1, so it expects an even length; every caller checks that first.
        // With a repeated key, Java's HashMap keeps the last value.
        for (int i = 0; i < array.Length; i += 2)
        {
            // The temporary key and value wrappers are disposed after each put, once the map holds
            // its own reference to them.
            using (AndroidJavaObject k = new AndroidJavaObject("java.lang.String", array[i]))
            using (AndroidJavaObject v = new AndroidJavaObject("java.lang.String", array[i + 1]))
            {
                AndroidJNI.CallObjectMethod(hashMap.GetRawObject(), putMethod,
                            AndroidJNIHelper.CreateJNIArgArray(new object[] { k, v }));
            }
        }
        return hashMap;
    }

    private AndroidJavaObject javaArrayFromCS(string[] values)
    {
        // Creates a Java String[] of the same length through java.lang.reflect.Array and fills it
        // one index at a time.
        AndroidJavaClass arrayClass = new AndroidJavaClass("java.lang.reflect.Array");
        AndroidJavaObject arrayObject = arrayClass.CallStatic<AndroidJavaObject>("newInstance", new AndroidJavaClass("java.lang.String"), values.Count());
        for (int i = 0; i < values.Count(); ++i)
        {
            arrayClass.CallStatic("set", arrayObject, i, new AndroidJavaObject("java.lang.String", values[i]));
        }

        return arrayObject;
    }

    private AndroidJavaObject javaArrayFromInt(int[] values)
    {
        AndroidJavaClass arrayClass = new AndroidJavaClass("java.lang.reflect.Array");
        // Elements are boxed as java.lang.Integer objects, so the result is an Integer[] and not
        // an int[].
        AndroidJavaObject arrayObject = arrayClass.CallStatic<AndroidJavaObject>("newInstance", new AndroidJavaClass("java.lang.Integer"), values.Count());
        for (int i = 0; i < values.Count(); ++i)
        {
            arrayClass.CallStatic("set", arrayObject, i, new AndroidJavaObject("java.lang.Integer", values[i]));
        }

        return arrayObject;
    }

    private AndroidJavaObject javaArrayFromLong(long[] values)
    {
        AndroidJavaClass arrayClass = new AndroidJavaClass("java.lang.reflect.Array");
        // Elements are boxed as java.lang.Long, so the plugin receives a Long[] and not a long[].
        AndroidJavaObject arrayObject = arrayClass.CallStatic<AndroidJavaObject>("newInstance", new AndroidJavaClass("java.lang.Long"), values.Count());
        for (int i = 0; i < values.Count(); ++i)
        {
            arrayClass.CallStatic("set", arrayObject, i, new AndroidJavaObject("java.lang.Long", values[i]));
        }

        return arrayObject;
    }

    private static AndroidJavaObject DictionaryToJavaHashMap(Dictionary<string, string> dictionary)
    {
        // Works like ArrayToJavaHashMap, but takes its pairs from a Dictionary, so keys are
        // already unique.
        AndroidJavaObject hashMap = new AndroidJavaObject("java.util.HashMap");
        IntPtr putMethod = AndroidJNIHelper.GetMethodID(hashMap.GetRawClass(), "put",
                "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");

        foreach (KeyValuePair<string, string> item in dictionary)
        {
            using (AndroidJavaObject k = new AndroidJavaObject("java.lang.String", item.Key))
            using (AndroidJavaObject v = new AndroidJavaObject("java.lang.String", item.Value))
            {
                AndroidJNI.CallObjectMethod(hashMap.GetRawObject(), putMethod,
                            AndroidJNIHelper.CreateJNIArgArray(new object[] { k, v }));
            }
        }
        return hashMap;
    }
}

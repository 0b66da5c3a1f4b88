/*
 * Defines the platform-independent ad and analytics interface: a lazily created singleton picks
 * the Android or editor implementation. The base class keeps banner size, rotation and position
 * state that subclasses set. Only banner position checking and saving are implemented here;
 * consent, service start-up, banners, interstitials, analytics, revenue and sharing are left to
 * subclasses.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Advt
{
    private static Advt instance;
    /// <summary>
    /// The first access builds an AdvtAndroid on Android, and an AdvtEditor elsewhere.
    /// </summary>
    public static Advt Intance
    {
        get
        {
            if (instance == null)
            {
                // The cast to Advt gives the conditional operator a common type for its two
                // branches.
                instance = Application.platform == RuntimePlatform.Android ?
                    (Advt) new AdvtAndroid() : new AdvtEditor();
            }
            return instance;
        }
    }

    /// <summary>
    /// The abstract Init runs from the base constructor, so the subclass override executes before
    /// the subclass constructor body; it can use its field initializers but nothing set later in
    /// that body.
    /// </summary>
    public Advt()
    {
        Init();
    }
   
    public abstract void Init();
    public int ScreenWidthDp { get; protected set; }
    public int ScreenHeighthDp { get; protected set; }
    /// <summary>
    /// Decides which positions UpdateBannerPosition accepts; set by subclasses.
    /// </summary>
    public bool IsTabletAdsPosition { get; protected set; }


    public Vector2 BannerSizePx { get; protected set; }
    public Vector2 BannerSizeDp { get; protected set; }

    /// <summary>
    /// Quarter turns: value n stands for n times pi over two.
    /// </summary>
    public enum BannerRotation
    {
        zero = 0,
        piOverTwo = 1,
        pi = 2,
        ThreePiOverTwo = 3,
    }


    public BannerRotation Rotation { get; protected set; }

    /// <summary>
    /// These numbers are the ints that UpdateBannerPosition stores in
    /// GeneralSettings.BannerPosition, so renumbering changes the meaning of saved settings.
    /// </summary>
    public enum BannerPosition
    {
        Left = 0,
        Right = 1,
        Top = 2,
        Bottom = 3,
    }

    public BannerPosition Position { get; protected set; }
    protected string PositionName { get; set; }
    protected int HorizontalBannerOffset { get; set; }

    /// <summary>
    /// Both defaults are Right, which IsValidPosition accepts on phones and tablets alike.
    /// </summary>
    protected readonly BannerPosition defPhonePosition = BannerPosition.Right;
    protected readonly BannerPosition defTabletPosition = BannerPosition.Right;


    public abstract string GetInternetConnectionType();

    public abstract void SaveGdprConsentParams(bool cmpPresent, string subjectToGdpr, string consentString,
        string purposeConsent, string vendorConsent);
    public abstract void StartServices(bool consentRequired, GDPRConsent consent);

    protected bool adsInitialized = false;

    public abstract void SetShowParameters(BannerPosition position, string positionName);
    public abstract void SetShowParameters(BannerPosition position, string positionName, int pxOffset);
    public abstract void UpdateShowParamWithOffset(int pxOffset);
    public abstract void ShowBanner();
    public abstract void HideBanner();
    public abstract void RemoveAds();
    public abstract bool IsAdsRemoved();
    public abstract string ArePushNotificationsEnabled();
    public abstract bool TryShowInterstitial(string placement = null);


    /// <summary>
    /// Rejected positions change nothing, and the setting is written only on a real change, so
    /// repeating the current position neither writes nor logs.
    /// </summary>
    public void UpdateBannerPosition(BannerPosition pos)
    {
        if (!IsValidPosition(pos))
            return;
        if (pos != Position)
        {
            Debug.Log("position update " + pos);
            GeneralSettings.BannerPosition = (int)pos;
            Position = pos;
        }
    }

    /// <summary>
    /// Phones accept only Left and Right, while tablets accept all four; e.g. Top is rejected when
    /// IsTabletAdsPosition is false.
    /// </summary>
    private bool IsValidPosition(BannerPosition pos)
    {
        if (!IsTabletAdsPosition &&
            !(pos == BannerPosition.Left || pos == BannerPosition.Right))
        {
            Debug.Log("INVALID banner pos on phone " + pos);
            return false;
        }
        return true;
    }

    public abstract void OnPause();
    public abstract void OnResume();
    public abstract void OnApplicationQuit();

    public abstract void SessionStarted(string gdid);
    public abstract void SessionRestarted(string gdid);

    public abstract void LogAnalyticEvent(string eventName, List<string> data1, params string[] data2);
    public abstract void LogAnalyticEventWithProperties(string eventName, Dictionary<string, string> userProperties,
        params string[] data);
    public abstract void LogAnalyticEvent(string eventName, params string[] data);
    public abstract void LogRevenueEvent(string purchaseId, double price, string currency, double priceUSD = 0);

    public abstract string GetPriceSum(string[] priceArray, long[] priceMicrosArray, string currency);

    public abstract void SharePicture(string subject, string path);

    public abstract void ShareAppLink(string subject, string message);
}

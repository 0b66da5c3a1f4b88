/*
 * Implements the same Advt interface without any plugin, writing events to the Unity console and
 * returning fixed values. Init works out banner size and default position from screen pixels,
 * following the same rules as the Android version. Banner, consent, sharing and lifecycle calls
 * have empty bodies.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdvtEditor : Advt 
{
    public override void SessionStarted(string gdid)
    {
        Debug.Log("Session started");
    }

    public override void SessionRestarted(string gdid)
    {
        Debug.Log("Session restarted");
    }

    public override void LogAnalyticEvent(string eventName, List<string> data1, params string[] data2)
    {
        // data1 must not be null here, and an empty data2 still logs, unlike the Android version.
        // data1 items are appended with no separators, and data2 is printed as key : value pairs.
        if ((data1.Count % 2) == 0 && (data2.Length % 2) == 0)
        {
            string eventString = "analytic event: " + eventName + " ";
            data1.ForEach(item => eventString += item);
            for (int i = 0; i < data2.Length; i += 2)
            {
                eventString += " , " + data2[i] + " : " + data2[i + 1];
            }
            Debug.Log(eventString);
        }
    }

    public override void LogAnalyticEventWithProperties(string eventName, Dictionary<string, string> userProperties, params string[] data)
    {
        // Same checks as the Android version: no output for empty user properties or odd-length
        // data.
        if (userProperties.Count <= 0 || (data.Length % 2) != 0)
        {
            return;
        }

        string eventString = "analytic event: " + eventName + " ";
        eventString += " USER_PROPERTIES";
        foreach (KeyValuePair<string, string> property in userProperties)
        {
            eventString += ", " + property.Key + " : " + property.Value;
        }
        eventString += "; DATA";
        for (int i = 0; i < data.Length; i += 2)
        {
            eventString += ", " + data[i] + " : " + data[i + 1];
        }
        Debug.Log(eventString);
    }

    public override void LogAnalyticEvent(string eventName, params string[] data)
    {
        // Odd-length data is skipped. Empty data still logs the bare event name.
        if ((data.Length % 2) == 0)
        {
            string eventString = "analytic event: " + eventName + " " ;
            for (int i = 0; i < data.Length; i += 2)
            {
                eventString += " , " + data[i] + " : " + data[i+1];
            }
            Debug.Log(eventString);
        }
    }

    public override void LogRevenueEvent(string purchaseId, double price, string currency, double priceUSD)
    {
        Debug.Log("LogRevenueEvent: purchaseId=" + purchaseId +", price=" +price +", currency="+ currency +", priceUSD="+priceUSD);
    } 

    public override void Init()
    {
        adsInitialized = true;

        Rotation = BannerRotation.zero;

        // The shorter screen side in pixels is treated as the dp width, and pixel and dp sizes are
        // set to the same value.
        var dpWidth = Mathf.Min(Screen.width, Screen.height);

        Vector2 bannerSize;

        // For example, a 1080x1920 screen gives 1080 ≥ 720, so the banner is 90 tall with tablet
        // positioning. A 720x1280 screen also gets 90, and a 500x900 screen gets 60.
        if (dpWidth >= 720)
        {
            Rotation = BannerRotation.zero;
            bannerSize = new Vector2(dpWidth, 90);
            BannerSizeDp = bannerSize;
            BannerSizePx = bannerSize;
            IsTabletAdsPosition = true;
        }
        else if (dpWidth >= 468)
        {
            Rotation = BannerRotation.zero;
            bannerSize = new Vector2(dpWidth, 60);
            BannerSizeDp = bannerSize;
            BannerSizePx = bannerSize;
            IsTabletAdsPosition = true;
        }
        else
        {
            // Narrow screens under 468 get a 50-high banner and ThreePiOverTwo rotation, unlike
            // the wider cases.
            Rotation = BannerRotation.ThreePiOverTwo;
            bannerSize = new Vector2(dpWidth, 50);
            BannerSizeDp = bannerSize;
            BannerSizePx = bannerSize;
            IsTabletAdsPosition = false;
        }

        var position = GeneralSettings.BannerPosition;

        // The default position is picked only when none is saved, then persisted so later runs
        // reuse it.
        if (position == GeneralSettings.UndefBannerPosition)
        {
            if (dpWidth >= 720)
            {
                Position = defTabletPosition;
            }
            else if (dpWidth >= 468)
            {
                Position = defTabletPosition;
            }
            else
            {
                Position = defPhonePosition;
            }
            GeneralSettings.BannerPosition = (int)Position;
        }
        else
        {
            Position = (BannerPosition)position;
        }

        Debug.Log("dp banner: " + BannerSizeDp + ". px banner: " + BannerSizePx);
    }

    public override string GetInternetConnectionType()
    {
        // Reports "Wi-Fi" once Init has run, otherwise "Offline".
        return adsInitialized ? "Wi-Fi" : "Offline";
    }

    public override void SaveGdprConsentParams(bool cmpPresent, string subjectToGdpr, string consentString, string purposeConsent, string vendorConsent)
    {
      
    }

    public override void StartServices(bool consentRequired, GDPRConsent consent)
    {
        Debug.Log("Advt.StartServices" +
            "\nAllowedPurposeStorageAndAccess: " + consent.AllowedPurposeStorageAndAccess +
            "\nAllowedPurposeAdPersonalisation: " + consent.AllowedPurposeAdPersonalisation +
            "\nAllowedPurposeAdSelectionAndDelivery: " + consent.AllowedPurposeAdSelectionAndDelivery +
            "\nAllowedPurposeMeasurement: " + consent.AllowedPurposeMeasurement);
    }

    public override void SetShowParameters(BannerPosition position, string positionName)
    {

    }

    public override void SetShowParameters(BannerPosition position, string positionName, int t) 
    {

    }

    public override void UpdateShowParamWithOffset(int pxOffset)
    {
        Debug.Log("px offset " + pxOffset + " " + Screen.width);
    }
    
    public override void ShowBanner() 
    {
    }
    
    public override void HideBanner() 
    {

    }

    public override void RemoveAds()
    {
    }

    public override bool IsAdsRemoved()
    {
        return false;
    }

    public override string ArePushNotificationsEnabled()
    {
        return "None";
    }

    /// <summary>
    /// Always returns false, so no interstitial ever shows here. placement is uppercased for the
    /// log, so it must not be null.
    /// </summary>
    public override bool TryShowInterstitial(string placement)
    {
        Debug.Log("TryShowInterstitial: " + placement.ToUpper());
        return false;
    }
    
    public override void OnPause() 
    {
        
    }
    
    public override void OnResume() 
    {

    }
    
    public override void OnApplicationQuit() 
    {

    }

    public override string GetPriceSum(string[] priceArray, long[] priceMicrosArray, string currency)
    { 
        // Returns an empty string instead of a computed sum.
        return string.Empty;
    }

    // UNIVERSAL
    public override void SharePicture(string subject, string path)
    {
        
    }

    public override void ShareAppLink(string subject, string message)
    {

    }
}

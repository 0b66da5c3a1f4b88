/*
 * Starts in-app purchases and turns the plugin's state callbacks into analytics events. Purchase
 * stores the pending purchase in a single static slot before asking UPJPlugin to buy. InAppState
 * logs the purchase when the matching id is reported purchased and clears the slot when the flow
 * ends. Only one purchase is tracked at a time, so starting another replaces the pending one.
 */
using System.Collections.Generic;
using UnityEngine;

public class InAppManager
{
    public class PurchaseInfo
    {
        public string Id;
        public string price;
        public InAppManager.PurchaseType Type;
        public List<string> payload = new List<string>();
    }

    public enum PurchaseType
    {
        None = 0,
        Premium = 1,
        Pack = 2,
        Offer = 3,
    }

    /// <summary>
    /// Stays true until GeneralSettings.Initialize copies the stored flag in. While it is true,
    /// Purchase still records and logs but never calls the plugin.
    /// </summary>
    public static bool InAppDisabled = true;

    public static readonly string premiumPurchaseId = "inapp_jigsawcollectionhd_premium_1";

    private static InAppManager.PurchaseInfo info;

    /// <summary>
    /// The started event is logged only when both the id and the event name for the type are
    /// non-empty. The pending info is stored even when purchases are disabled, and an empty price
    /// is saved as None.
    /// </summary>
    public static void Purchase(string purchaseId, string purchsePrice, 
                                InAppManager.PurchaseType purchaseType,
                                params string[] data)
    {
        if (!string.IsNullOrEmpty(purchaseId) && 
            !string.IsNullOrEmpty(EventNames.GetPurchaseStartedEventName(purchaseType)))
        {
            Advt.Intance.LogAnalyticEvent(EventNames.GetPurchaseStartedEventName(purchaseType), data);
        }

        info = new PurchaseInfo()
        {
            Id = purchaseId,
            price = string.IsNullOrEmpty(purchsePrice) ? "None" : purchsePrice,
            Type = purchaseType,
            payload = new List<string>(data)
        };

        if (InAppDisabled)
            return;

        GameProcessorObject.IgnoreNextOnResumeAction = true;
        UPJPlugin.upjInAppBuy(purchaseId);
    }
    public static void InAppPremiumUpgrade(params string[] data)
    {
        Purchase(premiumPurchaseId, string.Empty, PurchaseType.Premium, data);
    }

    #region INAPP STATE CALLBACK
    /// <summary>
    /// Tracking needs the Purchased state to arrive before Ended, because Ended clears the pending
    /// info. A purchase reported for another id, or with no pending info, is not tracked. Pack
    /// purchases also update the downloads count.
    /// </summary>
    public static void InAppState(string inapp, UPJPlugin.InAppState state)
    {
        if (state == UPJPlugin.InAppState.InAppPurchased && 
            info != null && info.Id == inapp)
        {
            if (info.Type == PurchaseType.Pack)
                EventManager.TrackDownloadsCount();
            TrackPurchase();
        }
        if (state == UPJPlugin.InAppState.InAppEnded)
        {
            info = null;
        }
    }
    #endregion //INAPP STATE CALLBACK

    /// <summary>
    /// Skipped when the purchase type has no completed event name. The purchase count is read from
    /// the plugin after the purchase, so a count of 1 marks the first paid purchase and 2 the
    /// second.
    /// </summary>
    private static void TrackPurchase()
    {
        if (string.IsNullOrEmpty(EventNames.GetPurchaseCompletedEventName(info.Type)))
        {
            return;
        }

        var purchaseCountProperty = new Dictionary<string, string>();
        purchaseCountProperty.Add(EventUserPropertiesNames.PaidPurchasesCount, 
                                    GeneralSettings.InAppPurchasesCount.ToString());
        if (info.Type == PurchaseType.Premium)
        {
            purchaseCountProperty.Add(EventUserPropertiesNames.PremiumUser, "Yes");
        }

        Advt.Intance.LogAnalyticEventWithProperties(EventNames.GetPurchaseCompletedEventName(info.Type), 
                                                    purchaseCountProperty,
                                                    info.payload.ToArray());

        switch (GeneralSettings.InAppPurchasesCount)
        {
            case 1:
                // Convert.ToInt32 rounds the day span to the nearest whole number, with halves
                // going to even: 1.6 days gives 2, and 2.5 also gives 2.
                int timeFromFirstSession = System.Convert.ToInt32
                    ((System.DateTime.UtcNow - GeneralSettings.FirstSessionDate).TotalDays);

                Advt.Intance.LogAnalyticEvent(EventNames.Purchase_Paid_First_Done, 
                                              EventParameterNames.PurchaseType, info.Type.ToString(),
                                              EventParameterNames.TimeFromFirstSession, 
                                              timeFromFirstSession.ToString(),
                                              EventParameterNames.SessionNum, 
                                              GeneralSettings.SessionsCount.ToString());

                // Stamped only on the first purchase. The second-purchase branch reads it, and if
                // it was never set, its getter stamps the current time, giving 0 days.
                GeneralSettings.FirstPurchaseDate = System.DateTime.UtcNow;
                break;
            case 2:
                int timeFromFirstPurchase = System.Convert.ToInt32
                    ((System.DateTime.UtcNow - GeneralSettings.FirstPurchaseDate).TotalDays);

                Advt.Intance.LogAnalyticEvent(EventNames.Purchase_Paid_Second_Done,
                                              EventParameterNames.PurchaseType, info.Type.ToString(),
                                              EventParameterNames.TimeFromFirstPurchse, 
                                              timeFromFirstPurchase.ToString(),
                                              EventParameterNames.SessionNum,
                                              GeneralSettings.SessionsCount.ToString());

                break;
            default:
                break;
        }

        // Revenue is the micro amount divided by a million, so 1990000 gives 1.99. It is logged
        // only for a positive amount with a three-letter currency code, and any parse failure is
        // logged and ignored.
        System.IntPtr inAppInfo = SharedData.GetInAppPriceInfo(info.Id);
        if (inAppInfo != System.IntPtr.Zero)
        {
            var inAppJson = new LORRONEXJson(inAppInfo);
            try
            {
                System.Int64 amountMicros = inAppJson["price_amount_micros"].asLong;
                string currencyCode = inAppJson["price_currency_code"].asString;
                float revenue = amountMicros / 1000000.0f;

                if ((amountMicros > 0) && (currencyCode.Length == 3))
                {
                    Advt.Intance.LogRevenueEvent(info.Id, revenue, currencyCode);
                }
            }
            catch (System.Exception e)
            {
                Debug.Log(string.Format("Failed load inapp price info. Purchase id = {0}. {1}",
                                        info.Id, e.Message));
                
            }
        }
    }
}

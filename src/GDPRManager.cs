/*
 * Runs a consent check that asks a backend only when needed, keeps every answer in SharedData
 * settings, and reports the current purpose flags through GDPRManagerCallback.
 * updateGDPRWithCompletion calls ShouldUpdateGDPR and, if a query is needed, starts a native load
 * through UPJPlugin. Update polls that load each frame under a 10 second stopwatch timeout and
 * hands the result to DownloadedGDPRSettings. That method stores the requirement and then either
 * reports at once or opens InitialPopup. A choice made in ConsentChoicePopup comes back through
 * ConsentChoiceCompleted, ConsentReceived and FinalizeUpdate, which persist counters and
 * timestamps, build a consent string for Advt.Intance, send the consent upstream and then raise
 * the callback.
 */
using System;
using System.Diagnostics;
using UnityEngine;

public class GDPRManager : MonoBehaviour
{
    /// <summary>
    /// Unix epoch that GetTimeStampMs and GetTimeStampS subtract from, so every stored timestamp
    /// counts from 1970.
    /// </summary>
    private static DateTime DATE_TIME_ORIGIN = new DateTime(1970, 1, 1, 0, 0, 0);

    // Settings keys
    private static string GDPR_REQUIRED_KEY = "s_gdpr_required_key";
    /// <summary>
    /// These strings are the storage keys in SharedData, so changing one makes values saved under
    /// the old key unreadable and they fall back to defaults.
    /// </summary>
    private static string GDPR_STORAGE_AND_ACCESS_ALLOWED_KEY = "s_gdpr_consent_purpose_storage_and_access";
    private static string GDPR_AD_PERSONALIZATION_ALLOWED_KEY = "s_gdpr_consent_purpose_ad_personalization ";
    private static string GDPR_AD_SELECTION_AND_DELIVERY_ALLOWED_KEY = "s_gdpr_consent_purpose_ad_selection_and_delivery";
    private static string GDPR_MEASUREMENT_ALLOWED_KEY = "s_gdpr_consent_purpose_measurement";
    private static string GDPR_DIALOG_LAST_REQUEST_DATE_KEY = "s_gdpr_dialog_last_reqest_date";
    private static string GDPR_NEXT_UPDATE_DATE_KEY = "s_gdpr_next_update_date";
    private static string GDPR_IS_CONSENT_REVOKED_KEY = "s_gdpr_is_consent_revoked";
    private static string GDPR_UPDATES_COUNT_KEY = "s_gdpr_updates_count";
    private static string GDPR_LAST_UPDATE_DATE_KEY = "s_gdpr_last_update_date";
    private static string GDPR_CONSENT_SCREEN_KEY = "s_gdpr_consent_screen";
    private static string GDPR_CONSENT_CREATE_DATE_KEY = "s_gdpr_consent_create_date";
    private static string GDPR_CONSENT_UPDATE_DATE_KEY = "s_gdpr_consent_update_date";
    private static string GDPR_CONSENT_VERSION_KEY = "s_gdpr_consent_version";
    private static string GDPR_CONSENT_STRING_KEY = "s_gdpr_consent_string";

    // Backend response tags
    private static string RESPONSE_TAG_GDPR = "gdpr";
    /// <summary>
    /// Field names read inside the "gdpr" node of a backend response.
    /// </summary>
    private static string RESPONSE_TAG_CONSENT_REQUIRED = "consent_required";
    private static string RESPONSE_TAG_DIALOG_REQUIRED = "dialog_required";
    private static string RESPONSE_TAG_NEXT_UPDATE_DELAY_TS = "next_update_delay_ts";
    private static string RESPONSE_TAG_DIALOG_CONFIG = "dialog_config";
    private static string RESPONSE_TAG_MAIN_SCREEN = "main_screen";
    private static string RESPONSE_TAG_PURPOSE_SCREEN = "purpose_screen";

    /// <summary>
    /// Unknown is the default when nothing is stored, and ShouldUpdateGDPR treats it as a reason to
    /// query the backend.
    /// </summary>
    public enum GDPRRequiredType
    {
        No = 0,
        Yes = 1,
        Unknown = 99
    }

    /// <summary>
    /// Handle of the pending native load. A nonzero value means a request is in flight: Update
    /// polls it and updateGDPRWithCompletion will not start another. StopDownloading sets it back
    /// to zero.
    /// </summary>
    private IntPtr gdprSettingsLoadObject = IntPtr.Zero;
    /// <summary>
    /// The "gdpr" node of the last response, set only in DownloadedGDPRSettings.
    /// ManageConsentChoice and FinalizeUpdate read dialog config and delay from it after the popup,
    /// so they need a completed download first.
    /// </summary>
    private LORRONEXJson jSettings;

    [SerializeField]
    private GDPRInitialPopup InitialPopup;
    [SerializeField]
    private GDPRConsentChoicePopup ConsentChoicePopup;

    /// <summary>
    /// Runs only while a request is pending. Update compares its elapsed time with timeout, which
    /// is in milliseconds (10000 is 10 seconds).
    /// </summary>
    private Stopwatch sw = new Stopwatch();
    private int timeout = 10000;

    #region Properties

    public GDPRRequiredType CurrentGDPRRequired
    {
        get
        {
            int gdprRequired = SharedData.SettingsGetInt(GDPR_REQUIRED_KEY, (int)GDPRRequiredType.Unknown);
            // Any stored int that is not a member falls back to Unknown, so a stored 5 reads as
            // Unknown and triggers a backend query.
            return (Enum.IsDefined(typeof(GDPRRequiredType), gdprRequired) ? (GDPRRequiredType)gdprRequired : GDPRRequiredType.Unknown);
        }
        set
        {
            SharedData.SettingsSetInt(GDPR_REQUIRED_KEY, (int)value);
        }
    }

    public bool IsAllowedStorageAndAccess
    {
        get
        {
            // Each purpose flag is true when the user granted it or when GDPR is known not to
            // apply. A stored No therefore overrides a stored false, while Yes and Unknown rely
            // only on the stored value.
            return SharedData.SettingsGetBool(GDPR_STORAGE_AND_ACCESS_ALLOWED_KEY, false)
                || CurrentGDPRRequired == GDPRRequiredType.No;
        }
    }

    public bool IsAllowedAdPersonalization
    {
        get
        {
            return SharedData.SettingsGetBool(GDPR_AD_PERSONALIZATION_ALLOWED_KEY, false)
                || CurrentGDPRRequired == GDPRRequiredType.No;
        }
    }

    public bool IsAllowedAdSelectionAndDelivery
    {
        get
        {
            return SharedData.SettingsGetBool(GDPR_AD_SELECTION_AND_DELIVERY_ALLOWED_KEY, false)
                || CurrentGDPRRequired == GDPRRequiredType.No;
        }
    }

    public bool IsAllowedMeasurement
    {
        get
        {
            return SharedData.SettingsGetBool(GDPR_MEASUREMENT_ALLOWED_KEY, false)
                || CurrentGDPRRequired == GDPRRequiredType.No;
        }
    }

    public int UpdatesCount
    {
        get
        {
            // Incremented once per finalized consent and sent with each settings request.
            return SharedData.SettingsGetInt(GDPR_UPDATES_COUNT_KEY);
        }
        set
        {
            SharedData.SettingsSetInt(GDPR_UPDATES_COUNT_KEY, value);
        }
    }

    public bool IsConsentRevoked
    {
        get
        {
            // Set true only by RevokeConsent and cleared by FinalizeUpdate. While true,
            // ShouldUpdateGDPR forces a backend query.
            return SharedData.SettingsGetBool(GDPR_IS_CONSENT_REVOKED_KEY);
        }
    }

    public int NextUpdateDate
    {
        get
        {
            // Seconds since the epoch. ShouldUpdateGDPR compares it with the current time, and it
            // is written verbatim from next_update_delay_ts.
            return SharedData.SettingsGetInt(GDPR_NEXT_UPDATE_DATE_KEY);
        }
        internal set
        {
            SharedData.SettingsSetInt(GDPR_NEXT_UPDATE_DATE_KEY, value);
        }
    }

    public String ConsentString
    {
        get
        {
            return SharedData.SettingsGetString(GDPR_CONSENT_STRING_KEY);
        }
        set
        {
            SharedData.SettingsSetString(GDPR_CONSENT_STRING_KEY, value);
        }
    }

    public int ConsentScreen
    {
        get
        {
            return SharedData.SettingsGetInt(GDPR_CONSENT_SCREEN_KEY);
        }
        set
        {
            SharedData.SettingsSetInt(GDPR_CONSENT_SCREEN_KEY, value);
        }
    }

    public int ConsentVersion
    {
        get
        {
            return SharedData.SettingsGetInt(GDPR_CONSENT_VERSION_KEY);
        }
        set
        {
            SharedData.SettingsSetInt(GDPR_CONSENT_VERSION_KEY, value);
        }
    }

    public ulong consentCreateDateTimeStamp
    {
        get
        {
            // Kept as a decimal string because millisecond timestamps (about 1.7e12) exceed the
            // int range of SettingsGetInt and SettingsSetInt.
            string consentCreateDate = SharedData.SettingsGetString(GDPR_CONSENT_CREATE_DATE_KEY, String.Empty);

            if (string.IsNullOrEmpty(consentCreateDate))
            {
                return 0;
            }

            ulong gdprConsentCreateDateTimeStamp = 0;
            // TryParse leaves 0 on failure, so an unparsable value reads as no create date and
            // FinalizeUpdate will write a new create date.
            ulong.TryParse(consentCreateDate, out gdprConsentCreateDateTimeStamp);

            return gdprConsentCreateDateTimeStamp;
        }
        set
        {
            SharedData.SettingsSetString(GDPR_CONSENT_CREATE_DATE_KEY, value.ToString());
        }
    }

    public ulong consentUpdateDateTimeStamp
    {
        get
        {
            // Same string storage as the create date; stays 0 until a second consent is finalized.
            string consentUpdateDate = SharedData.SettingsGetString(GDPR_CONSENT_UPDATE_DATE_KEY, String.Empty);

            if (string.IsNullOrEmpty(consentUpdateDate))
            {
                return 0;
            }

            ulong gdprConsentUpdateDateTimeStamp = 0;
            ulong.TryParse(consentUpdateDate, out gdprConsentUpdateDateTimeStamp);

            return gdprConsentUpdateDateTimeStamp;
        }
        set
        {
            SharedData.SettingsSetString(GDPR_CONSENT_UPDATE_DATE_KEY, value.ToString());
        }
    }

    public int lastDialogTimeStamp
    {
        get
        {
            // Seconds since the epoch at which InitialPopup was last opened; sent with each
            // settings request.
            return SharedData.SettingsGetInt(GDPR_DIALOG_LAST_REQUEST_DATE_KEY, 0);
        }
        set { SharedData.SettingsSetInt(GDPR_DIALOG_LAST_REQUEST_DATE_KEY, value); }
    }

    public int lastUpdateTimeStamp
    {
        get
        {
            // Seconds since the epoch of the last FinalizeUpdate; sent with each settings request.
            return SharedData.SettingsGetInt(GDPR_LAST_UPDATE_DATE_KEY, 0);
        }
        set { SharedData.SettingsSetInt(GDPR_LAST_UPDATE_DATE_KEY, value); }
    }
    #endregion
    #region Debug

    public void debug()
    {
        // Logs the computed flags, so purposes show true whenever the requirement is No, even if
        // the stored value is false.
        UnityEngine.Debug.Log("===== D E B U G =====\n" +
                              "\tCurrentGDPRRequiredType: " + CurrentGDPRRequired + "\n" +
                              "\tIsAllowedStorageAndAccess: " + IsAllowedStorageAndAccess + "\n" +
                              "\tIsAllowedAdPersonalization: " + IsAllowedAdPersonalization + "\n" +
                              "\tIsAllowedAdSelectionAndDelivery: " + IsAllowedAdSelectionAndDelivery + "\n" +
                              "\tIsAllowedMeasurement: " + IsAllowedMeasurement + "\n" +
                              "\tIsConsentRevoked: " + IsConsentRevoked + "\n" +
                              "\tNextUpdateDate: " + NextUpdateDate + "\n" +
                              "\tConsentScreen: " + ConsentScreen + "\n" +
                              "\tConsentVersion: " + ConsentVersion + "\n" +
                              "\tconsentCreateDateTimeStamp: " + consentCreateDateTimeStamp + "\n" +
                              "\tconsentUpdateDateTimeStamp: " + consentUpdateDateTimeStamp);
    }

    public void debugPrintResponce(LORRONEXJson jResponse)
    {
        string text = "===DEBUG===\n";
        // Only this first lookup is inside the try; the lookups below it run unguarded.
        try
        {
            LORRONEXJson gdprNode = jResponse[RESPONSE_TAG_GDPR];
            UnityEngine.Debug.Log("===DEBUG=== response[" + RESPONSE_TAG_GDPR + "] is present\n");
        }
        catch (Exception)
        {
            UnityEngine.Debug.Log("===DEBUG=== Exception: gdpr[" + RESPONSE_TAG_GDPR + "] is broken ");
        }

        LORRONEXJson gdpr = jResponse[RESPONSE_TAG_GDPR];
        text += "gdpr[" + RESPONSE_TAG_CONSENT_REQUIRED + "]: " + gdpr[RESPONSE_TAG_CONSENT_REQUIRED].asBool + "\n";
        text += "gdpr[" + RESPONSE_TAG_DIALOG_REQUIRED + "]: " + gdpr[RESPONSE_TAG_DIALOG_REQUIRED].asBool + "\n";
        text += "gdpr[" + RESPONSE_TAG_NEXT_UPDATE_DELAY_TS + "]: " + gdpr[RESPONSE_TAG_NEXT_UPDATE_DELAY_TS].asInt + "\n";

        UnityEngine.Debug.Log(text);
    }
    #endregion

    private void StopDownloading()
    {
        // Clearing the handle and resetting the stopwatch together stops both the polling and the
        // timeout check for this request.
        this.gdprSettingsLoadObject = IntPtr.Zero;
        sw.Stop();
        sw.Reset();
    }

    private void Update()
    {
        if (this.gdprSettingsLoadObject != IntPtr.Zero)
        {
            IntPtr zero = IntPtr.Zero;
            int length = 0;
            // Returns true once the load has finished and writes the content pointer into zero.
            // length is filled but not read here.
            if (UPJPlugin.upjContentState(this.gdprSettingsLoadObject, ref zero, ref length))
            {
                StopDownloading();
                // A finished load with no content counts as a failure and reports the stored flags
                // unchanged.
                if (zero != IntPtr.Zero)
                {
                    LORRONEXJson jResponse = new LORRONEXJson(zero);
                    this.DownloadedGDPRSettings(jResponse);
                }
                else
                {
                    this.ReturnResult();
                    return;
                }
            }
        }
        // Runs every frame, but the stopwatch runs only while a request is pending. After a
        // timeout the handle is cleared, so a late native result is never read. A request that
        // finished earlier in this frame already reset the stopwatch, so the callback is not
        // raised twice.
        if (sw.IsRunning && sw.ElapsedMilliseconds > timeout)
        {
            StopDownloading();
            this.ReturnResult();
        }
    }
    #region Public Methods
    /// <summary>
    /// Raised by ReturnResult with a GDPRConsent built from the stored flags at that moment.
    /// </summary>
    public event Action<GDPRConsent> GDPRManagerCallback;
    /// <summary>
    /// When no update is needed, the callback fires synchronously before this returns. If a request
    /// is already pending, a second call does nothing and only one callback follows.
    /// </summary>
    public void updateGDPRWithCompletion()
    {
        if (!ShouldUpdateGDPR())
        {
            ReturnResult();
            return;
        }
        if ((this.gdprSettingsLoadObject == IntPtr.Zero))
        {
            // The whole query is lowercased, so bool values such as "True" become "true". For
            // example, UpdatesCount 3 with revoked consent gives
            // "&updates_count=3&consent_revoked=true".
            this.gdprSettingsLoadObject = UPJPlugin.upjLoadGdprSettings(("action=gdpr_settings&platform=android" +
                                                                        "&updates_count=" + this.UpdatesCount +
                                                                        "&consent_revoked=" + this.IsConsentRevoked +
                                                                        "&last_update_ts=" + this.lastUpdateTimeStamp +
                                                                        "&last_dialog_ts=" + this.lastDialogTimeStamp +
                                                                        "&allowed_purpose_storage_and_access=" + this.IsAllowedStorageAndAccess +
                                                                        "&allowed_purpose_ad_personalisation=" + this.IsAllowedAdPersonalization +
                                                                        "&allowed_purpose_ad_selection_and_delivery=" + this.IsAllowedAdSelectionAndDelivery +
                                                                        "&allowed_purpose_measurement=" + this.IsAllowedMeasurement)
                                                                       .ToLower());
            // Reset before Start so the elapsed time counts from this request only.
            sw.Reset();
            sw.Start();
        }
    }

    /// <summary>
    /// Checks run in order: Unknown queries, No never does, revoked always does, and all four
    /// purposes granted means no query. Otherwise a query happens once NextUpdateDate has passed.
    /// For example, with Yes, only storage allowed, NextUpdateDate 1000 and now 2000, it returns
    /// true.
    /// </summary>
    private bool ShouldUpdateGDPR()
    {
        if (CurrentGDPRRequired == GDPRRequiredType.Unknown)
        {
            return true;
        }
        if (CurrentGDPRRequired == GDPRRequiredType.No)
        {
            return false;
        }
        if (IsConsentRevoked)
        {
            return true;
        }
        if (IsAllowedStorageAndAccess && IsAllowedAdPersonalization && IsAllowedAdSelectionAndDelivery && IsAllowedMeasurement)
        {
            return false;
        }
        return (NextUpdateDate < GetTimeStampS(System.DateTime.UtcNow));
    }

    /// <summary>
    /// An empty response or missing gdpr node reports the stored flags without changing anything.
    /// </summary>
    public void DownloadedGDPRSettings(LORRONEXJson jResponse)
    {
        if (jResponse.empty || jResponse[RESPONSE_TAG_GDPR].empty)
        {
            this.ReturnResult();
            return;
        }
        this.jSettings = jResponse[RESPONSE_TAG_GDPR];

        // A response without consent_required keeps the previously stored requirement.
        if (!jSettings[RESPONSE_TAG_CONSENT_REQUIRED].empty)
        {
            bool consentRequired = jSettings[RESPONSE_TAG_CONSENT_REQUIRED].asBool;
            CurrentGDPRRequired = (consentRequired ? GDPRRequiredType.Yes : GDPRRequiredType.No);
        }

        // Covers No and a still Unknown requirement. Advt gets empty consent strings with subject
        // "0" or "" from subjectToGDPR.
        if (CurrentGDPRRequired != GDPRRequiredType.Yes)
        {
            UpdateIABKeysForNotGDPRSubject();
            ReturnResult();
            return;
        }

        //Check if dialog shown is required
        bool dialogRequired = jSettings[RESPONSE_TAG_DIALOG_REQUIRED].asBool;
        // No dialog needed: only the next check time is refreshed, and the flags are reported
        // unchanged.
        if (!dialogRequired)
        {
            if (!jSettings.empty && !jSettings.isNull)
            {
                if (!jSettings[RESPONSE_TAG_NEXT_UPDATE_DELAY_TS].empty)
                {
                    NextUpdateDate = jSettings[RESPONSE_TAG_NEXT_UPDATE_DELAY_TS].asInt;
                }
            }
            this.ReturnResult();
            return;
        }

        //Show dialog
        if ((!jSettings[RESPONSE_TAG_DIALOG_CONFIG].isNull)
            && (!jSettings[RESPONSE_TAG_DIALOG_CONFIG][RESPONSE_TAG_MAIN_SCREEN].isNull))
        {
            // The dialog time is stored before the popup opens. On this path the callback is
            // deferred until FinalizeUpdate.
            lastDialogTimeStamp = GetTimeStampS(System.DateTime.UtcNow);
            InitialPopup.Init(jSettings[RESPONSE_TAG_DIALOG_CONFIG][RESPONSE_TAG_MAIN_SCREEN]);
            InitialPopup.Open();
        }
        else
        {
            // Without a main screen config no dialog can be shown, so the stored flags are
            // reported as they are.
            this.ReturnResult();
        }
    }
    #endregion
    #region Private methods

    private void ConsentReceived(GDPRConsent consent)
    {
        // The four flags are written before FinalizeUpdate, because the consent string builder and
        // ReturnResult read them back from settings.
        SharedData.SettingsSetBool(GDPR_AD_PERSONALIZATION_ALLOWED_KEY, consent.AllowedPurposeAdPersonalisation);
        SharedData.SettingsSetBool(GDPR_AD_SELECTION_AND_DELIVERY_ALLOWED_KEY, consent.AllowedPurposeAdSelectionAndDelivery);
        SharedData.SettingsSetBool(GDPR_MEASUREMENT_ALLOWED_KEY, consent.AllowedPurposeMeasurement);
        SharedData.SettingsSetBool(GDPR_STORAGE_AND_ACCESS_ALLOWED_KEY, consent.AllowedPurposeStorageAndAccess);

        InitialPopup.Close();
        FinalizeUpdate(consent);
    }


    /// <summary>
    /// Requires jSettings from a prior download. The first finalize sets the create date in
    /// milliseconds and leaves the update date 0; each later one sets only the update date, so the
    /// create date stays fixed.
    /// </summary>
    public void FinalizeUpdate(GDPRConsent consent)
    {
        if (!jSettings.empty && !jSettings.isNull)
        {
            if (!jSettings[RESPONSE_TAG_NEXT_UPDATE_DELAY_TS].empty)
            {
                NextUpdateDate = jSettings[RESPONSE_TAG_NEXT_UPDATE_DELAY_TS].asInt;
            }
        }

        SharedData.SettingsSetBool(GDPR_IS_CONSENT_REVOKED_KEY, false);
        // UpdatesCount and ConsentVersion each grow by one per finalize, so after three consents
        // both have risen by 3 from their start values.
        UpdatesCount = UpdatesCount + 1;
        lastUpdateTimeStamp = GetTimeStampS(System.DateTime.UtcNow);

        ConsentVersion = ConsentVersion + 1;
        if (consentCreateDateTimeStamp == 0)
        {
            consentCreateDateTimeStamp = GetTimeStampMs(System.DateTime.UtcNow); ;
        }
        else
        {
            consentUpdateDateTimeStamp = GetTimeStampMs(System.DateTime.UtcNow);
        }

        // Runs after the flag, timestamp and version writes, so the consent string reflects this
        // consent and the ConsentScreen set by ConsentChoiceCompleted.
        UpdateIABKeysForGDPRSubject();

        SendConsent(consent);

        this.ReturnResult();
    }

    /// <summary>
    /// Writes "true" and "false" explicitly, so no lowercasing is needed. No handle is kept, so
    /// nothing waits for a reply.
    /// </summary>
    private static void SendConsent(GDPRConsent consent)
    {
        string consentJsonString = "action=gdpr_consent" +
            "&allowed_purpose_storage_and_access=" + (consent.AllowedPurposeStorageAndAccess ? "true" : "false") +
            "&allowed_purpose_ad_personalisation=" + (consent.AllowedPurposeAdPersonalisation ? "true" : "false") +
            "&allowed_purpose_ad_selection_and_delivery=" + (consent.AllowedPurposeAdSelectionAndDelivery ? "true" : "false") +
            "&allowed_purpose_measurement=" + (consent.AllowedPurposeMeasurement ? "true" : "false");
        UPJPlugin.upjSendGdprConsent(consentJsonString);
    }

    private void UpdateIABKeysForNotGDPRSubject()
    {
        // Clears all three consent strings and passes only the subject flag.
        Advt.Intance.SaveGdprConsentParams(false, subjectToGDPR(), string.Empty, string.Empty, string.Empty);
    }


    private void UpdateIABKeysForGDPRSubject()
    {
        // Purposes go in a fixed order (storage, personalisation, selection, measurement), each
        // added only when its flag reads true, including the case where the requirement is No.
        System.Collections.Generic.List<GDPRPurpose> allowedPurposes = new System.Collections.Generic.List<GDPRPurpose>();

        if (IsAllowedStorageAndAccess)
        {
            allowedPurposes.Add(GDPRPurpose.GDPRPurposeStorageAndAccess);
        }

        if (IsAllowedAdPersonalization)
        {
            allowedPurposes.Add(GDPRPurpose.GDPRPurposeAdPersonalisation);
        }

        if (IsAllowedAdSelectionAndDelivery)
        {
            allowedPurposes.Add(GDPRPurpose.GDPRPurposeAdSelectionAndDelivery);
        }

        if (IsAllowedMeasurement)
        {
            allowedPurposes.Add(GDPRPurpose.GDPRPurposeMeasurement);
        }

        // Language "EN" and the trailing true are passed as fixed values with the stored dates and
        // screen.
        GDPRConsentStringSettings settings = new GDPRConsentStringSettings(consentCreateDateTimeStamp, 
                                                                           consentUpdateDateTimeStamp, 
                                                                           ConsentScreen, 
                                                                           "EN",
                                                                           allowedPurposes,
                                                                           true);

        GDPRConsentStringBuilder consentStringBuilder = new GDPRConsentStringBuilder();
        consentStringBuilder.BuildWith(settings);

        // The builder's consent string is stored locally and passed to Advt with the purpose and
        // vendor strings.
        ConsentString = consentStringBuilder.ConsentString;

        Advt.Intance.SaveGdprConsentParams(false, subjectToGDPR(), consentStringBuilder.ConsentString,
            consentStringBuilder.PurposeConsentsString, consentStringBuilder.VendorConsentsString);


    }

    private string subjectToGDPR()
    {
        // "1" marks a GDPR subject, "0" a non-subject, and an empty string an Unknown or unmapped
        // requirement.
        switch (CurrentGDPRRequired)
        {
            case GDPRRequiredType.Unknown:
                return String.Empty;
            case GDPRRequiredType.Yes:
                return "1";
            case GDPRRequiredType.No:
                return "0";
            default:
                return String.Empty;
        }
    }

    private void ReturnResult()
    {
        // With no subscribers nothing happens; otherwise the flags are read from settings at call
        // time.
        if (GDPRManagerCallback != null)
        {
            GDPRConsent result = new GDPRConsent(IsAllowedStorageAndAccess,
                                                 IsAllowedAdPersonalization,
                                                 IsAllowedAdSelectionAndDelivery,
                                                 IsAllowedMeasurement);
            GDPRManagerCallback(result);
        }
    }

    private static ulong GetTimeStampMs(DateTime dateTime)
    {
        TimeSpan span = dateTime - DATE_TIME_ORIGIN;
        // The cast drops the fraction, so 1.5009 seconds after the epoch gives 1500.
        ulong timeStamp = (ulong)span.TotalMilliseconds;
        return timeStamp;
    }

    private static int GetTimeStampS(DateTime dateTime)
    {
        TimeSpan span = dateTime - DATE_TIME_ORIGIN;
        // The cast truncates toward zero, so 90.9 seconds gives 90.
        int timeStamp = (int)span.TotalSeconds;
        return timeStamp;
    }
    #endregion
    #region Public static methods
    /// <summary>
    /// Marks consent as revoked and clears all four purposes. The next update then always goes to
    /// the backend. The ad layer loses its consent string and the server is told at once.
    /// </summary>
    public static void RevokeConsent()
    {
        SharedData.SettingsSetBool(GDPR_IS_CONSENT_REVOKED_KEY, true);
        SharedData.SettingsSetBool(GDPR_AD_PERSONALIZATION_ALLOWED_KEY, false);
        SharedData.SettingsSetBool(GDPR_AD_SELECTION_AND_DELIVERY_ALLOWED_KEY, false);
        SharedData.SettingsSetBool(GDPR_MEASUREMENT_ALLOWED_KEY, false);
        SharedData.SettingsSetBool(GDPR_STORAGE_AND_ACCESS_ALLOWED_KEY, false);
        // Passes subject "1" whatever requirement is stored.
        Advt.Intance.SaveGdprConsentParams(false, "1", string.Empty, string.Empty, string.Empty);
        SendConsent(GDPRConsent.AllDisabled());
    }

    /// <summary>
    /// Static, so callers can check without an instance. Only Yes gives true; No, Unknown and
    /// unmapped stored values give false.
    /// </summary>
    public static bool IsConsentRequired
    {
        get
        {
            int gdprRequired = SharedData.SettingsGetInt(GDPR_REQUIRED_KEY, (int)GDPRRequiredType.Unknown);

            if (Enum.IsDefined(typeof(GDPRRequiredType), gdprRequired))
            {
                return gdprRequired == (int)GDPRRequiredType.Yes;
            }
            return false;
        }
    }
    #endregion
    /// <summary>
    /// Does nothing if the popup is not assigned. Otherwise it reads purpose_screen from the last
    /// response kept in jSettings.
    /// </summary>
    public void ManageConsentChoice()
    {
        if (ConsentChoicePopup != null)
        {
            ConsentChoicePopup.Init(jSettings[RESPONSE_TAG_DIALOG_CONFIG][RESPONSE_TAG_PURPOSE_SCREEN]);
            ConsentChoicePopup.Open();
        }
    }

    /// <summary>
    /// Closes only the choice popup. InitialPopup stays open and no callback is raised.
    /// </summary>
    public void BackFromConsentChoice()
    {
        this.ConsentChoicePopup.Close();
    }

    public void ConsentChoiceCompleted(GDPRConsent consent, int consentScreen)
    {
        // Set before ConsentReceived so the consent string built during finalize carries this
        // screen. InitialPopup closes inside ConsentReceived, then the choice popup closes here.
        ConsentScreen = consentScreen;
        this.ConsentReceived(consent);
        this.ConsentChoicePopup.Close();
    }
}

/*
 * Fetches remote configuration and start-session data through SharedData and applies it to
 * game-wide settings. Init asks SharedData for two load handles, and Update polls each handle
 * every frame with ContentState. When a load reports that it has finished, Update clears the
 * handle so the result is handled once, parses the data with LORRONEXJson and the RequestData
 * parsers, and writes the results to GameboardSettings, GeneralSettings, the ad banner and the
 * terms popup queue. Until Init runs, both handles are zero and Update does nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ConfigManager : MonoBehaviour {
    private static ConfigManager instance;

    public TermsPopupData termsData;

    [SerializeField]
    private SharedData sharedData;

    /// <summary>
    /// A scene instance found by search is returned as it is; one created here survives scene
    /// loads. Neither runs Init here: GameProcessorObject runs it once consent is known.
    /// </summary>
    public static ConfigManager Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType(typeof(ConfigManager)) as ConfigManager;
                if (instance == null) {
                    GameObject cm = new GameObject("_configManager");
                    DontDestroyOnLoad(cm);
                    instance = cm.AddComponent<ConfigManager>();
                    // GetComponent returns the component that was just added. A component created
                    // here has no serialized SharedData, so SharedData is looked up in the scene.
                    ConfigManager cms = cm.GetComponent<ConfigManager>();
                    cms.sharedData = FindObjectOfType<SharedData>();
                }
            }

            return instance;
        }
    }

    public class TermsPopupData {
        public int id;
        public string url;
        public string urlButtonText;
        public string buttonText;
        public string bodyText;
    }

    public class ServerEventResponse {
        public List<ServerEvent> events;
    }

    public struct ServerEvent {
        public string service;
        public string eventName;
    }

    private ServerEventResponse serverEventResp;

    /// <summary>
    /// Native load handles from SharedData; IntPtr.Zero means no load is pending.
    /// </summary>
    private IntPtr eventLoadObj;
    private IntPtr startSessionLoadObj;

    private void SendFbInfo() {
        string fbInfo = "{\"me\":{\"id\":\"100000000000001\",\"link\":\"https://www.facebook.com/app_scoped_user_id/100000000000001/\",\"verified\":true,\"locale\":\"be_BY\",\"updated_time\":\"2017-03-24T06:28:25+0000\",\"birthday\":\"01/01/1990\",\"first_name\":\"Test\",\"timezone\":3,\"last_name\":\"User\",\"email\":\"test.user@mail.example\",\"name\":\"Test User\",\"gender\":\"male\"},\"friends\":[]}";
        Debug.Log("fbInfo: " + fbInfo);
        fbInfo = Uri.EscapeDataString(fbInfo);
        Debug.Log("esc uri: " + fbInfo);
        SharedData.SendFbInfo(fbInfo);
    }

    /// <summary>
    /// Starts both loads and requires sharedData to be set. Calling it again replaces both handles,
    /// so an earlier load that is still pending is no longer polled.
    /// </summary>
    public void Init() {
        eventLoadObj = sharedData.ContentLoadServerEvents();
        startSessionLoadObj = sharedData.ContentLoadStartSession();
    }

    void Start() {
    }

    void Update() {
        if (eventLoadObj != IntPtr.Zero) {
            IntPtr contentDataPtr = IntPtr.Zero;
            int contentDataSize = 0;

            // A true result from ContentState means the load has finished. The handle is zeroed
            // before parsing, so the result is never handled twice, and a zero data pointer skips
            // parsing entirely.
            if (sharedData.ContentState(eventLoadObj, ref contentDataPtr, ref contentDataSize)) {
                eventLoadObj = IntPtr.Zero;

                if (contentDataPtr != IntPtr.Zero) {
                    SharedData.StabilityLog("configParsing", string.Empty);
                    LORRONEXJson json = new LORRONEXJson(contentDataPtr);

                    // A null config leaves the current gameboard settings unchanged.
                    GameboardSettings.SettingsConfig config = RequestData.ParseGameboardSettingsConfig(json);
                    if (config != null) {
                        GameboardSettings.UpdateSettingsConfig(config);
                    }

                    termsData = RequestData.ParseTermsPopup(json);
                    HandleTermsPopup(termsData);

                    // Only a positive mask replaces PictureShareMask; 0 or a negative value keeps
                    // the current one.
                    int sharingMask = RequestData.ParseShareMask(json);
                    if (sharingMask > 0) {
                        Debug.Log("share mask: " + sharingMask);
                        GeneralSettings.PictureShareMask = sharingMask;
                    }

                    int adPos = RequestData.ParseBannerPosition(json);
                    // -1 (missing or unknown) leaves the position; 0 (left) and up are applied.
                    if (adPos >= 0) {
                        Advt.Intance.UpdateBannerPosition((Advt.BannerPosition)adPos);
                    }

                    // -1 leaves the in-app state alone. 1 passes false to InAppsStateUpdate, and
                    // any other value, such as 0 or 2, passes true.
                    int inAppState = RequestData.ParseInAppState(json);
                    if (inAppState != -1) {
                        if (inAppState == 1) {
                            GeneralSettings.InAppsStateUpdate(false);
                        } else {
                            GeneralSettings.InAppsStateUpdate(true);
                        }
                    }
                    
                    SharedData.StabilityLog("configParsed", string.Empty);
                }
            }
        }

        if (startSessionLoadObj != IntPtr.Zero) {
            IntPtr contentDataPtr = IntPtr.Zero;
            int contentDataSize = 0;
            if (sharedData.ContentState(startSessionLoadObj, ref contentDataPtr, ref contentDataSize)) {
                startSessionLoadObj = IntPtr.Zero;

                if (contentDataPtr != IntPtr.Zero) {
                    LORRONEXJson json = new LORRONEXJson(contentDataPtr);

                    // These values are copied straight from their JSON keys without checks, so
                    // each setting gets whatever asInt or asString returns for its key.
                    GeneralSettings.AllowRate = RequestData.ParseStartSession(json);
                    GeneralSettings.InterstitialBlockShow = json["intads_block_show"].asInt;

                    GeneralSettings.UserType = json["user_type"].asInt;
                    GeneralSettings.UserGender = json["gender"].asString;
                    GeneralSettings.UserAge = json["age"].asInt;
                    GeneralSettings.UserDateOfBirth = json["dob"].asString;
                    GeneralSettings.UserLanguage = json["lang"].asString;
                }
            }
        }
    }

    private void HandleTermsPopup(TermsPopupData tData) {
        // The popup is queued only for a newer id: with a stored TermsPopupId of 3, id 4 queues it
        // and id 3 does not.
        if (tData != null && GeneralSettings.TermsPopupId < tData.id) {
            Messenger.AddSecondarySceneMessage(SceneMessageType.Terms, 0);
        }
    }
}

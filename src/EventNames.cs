/// <summary>
/// Holds analytics event names as public static string fields, grouped into screens, screen
/// actions, popups, purchases, Facebook, sharing, generic events and attribution milestones. The
/// fields are not readonly, so any code can reassign them. GetPurchaseStartedEventName and
/// GetPurchaseCompletedEventName map the Offer, Pack and Premium purchase types to their names and
/// return an empty string for any other type. Attribution_Downloaded_N_In_30d is a format template,
/// and EventManager.TrackDownloadsCount fills its {0} with the download count. Several string
/// values differ from their field names, and analytics receives the values.
/// </summary>
public class EventNames {
    // SCREEN OPENINGS
    public static string Screen_Start_Opened = "Screen_Start_Opened";
    public static string Screen_Select_Opened = "Screen_Select_Opened";
    public static string Screen_SelectPack_Opened = "Screen_PackSelect_Opened";
    public static string Screen_Own_Opened = "Screen_Own_Opened";
    public static string Screen_InProgress_Opened = "Screen_InProgress_Opened";
    public static string Screen_Store_Opened = "Screen_Store_Opened";
    public static string Screen_StorePack_Opened = "Screen_PackStore_Opened";
    public static string Screen_Game_Opened = "Screen_Game_Opened";
    public static string Screen_GameEnd_Opened = "Screen_GameEnd_Opened";

    // SCREEN ACTIONS
    // packs
    public static string Screen_Select_Pack_Deleted = "Select_Pack_Deleted";
    // own
    public static string Own_Puzzle_Creation_Started = "Own_Puzzle_Creation_Started";
    public static string Own_Puzzle_Creation_Completed = "Own_Puzzle_Creation_Completed";
    public static string Own_Puzzle_Deleted = "Own_Puzzle_Deleted";
    // inprogress
    public static string InProgress_Puzzle_Deleted = "InProgress_Puzzle_Deleted";
    // store
    public static string Store_Category_Selected = "Store_Category_Selected";
    // game
    public static string Game_Puzzle_Restarted = "Game_Puzzle_Restarted";
    public static string Game_Puzzle_Postponed = "Game_Puzzle_Postponed";
    public static string Game_Pieces_Border_Switched = "Game_Pieces_Border_Switched";
    public static string Game_Pieces_PanelToBoard_Moved = "Game_Pieces_PanelToBoard_Moved";
    public static string Game_Pieces_BoardToPanel_Moved = "Game_Pieces_BoardToPanel_Moved";
    public static string Game_BackgroundColor_Changed = "Game_BackgroundColor_Changed";
    // gameend
    public static string GameEnd_SuggestedImage_Clicked = "GameEnd_SuggestedImage_Clicked";
    public static string GameEnd_SolvedImage_Zoomed = "GameEnd_SolvedImage_Zoomed";

    // POPUPS
    public static string Popup_Show_Attempt = "Popup_Show_Attempt";
    public static string Popup_Showed = "Popup_Showed";

    // PURCHASES
    public static string Purchase_Paid_First_Done = "Purchase_Paid_First_Done";
    public static string Purchase_Paid_Second_Done = "Purchase_Paid_Second_Done";
    // purchase types
    public static string Purchase_Pack_Started = "Purchase_Pack_Started";
    public static string Purchase_Pack_Completed = "Purchase_Pack_Completed";
    public static string Purchase_Offer_Started = "Purchase_Offer_Started";
    public static string Purchase_Offer_Completed = "Purchase_Offer_Completed";
    public static string Purchase_Premium_Started = "Purchase_Premium_Started";
    public static string Purchase_Premium_Completed = "Purchase_Premium_Completed";
    public static string Native_Purchase_Completed = "Native_Purchase_Completed";

    public static string GetPurchaseStartedEventName(InAppManager.PurchaseType type) {
        switch (type) {
        case InAppManager.PurchaseType.Offer:
            return Purchase_Offer_Started;
        case InAppManager.PurchaseType.Pack:
            return Purchase_Pack_Started;
        case InAppManager.PurchaseType.Premium:
            return Purchase_Premium_Started;
        }
        return string.Empty;
    }

    public static string GetPurchaseCompletedEventName(InAppManager.PurchaseType type) {
        switch (type) {
        case InAppManager.PurchaseType.Offer:
            return Purchase_Offer_Completed;
        case InAppManager.PurchaseType.Pack:
            return Purchase_Pack_Completed;
        case InAppManager.PurchaseType.Premium:
            return Purchase_Premium_Completed;
        }
        return string.Empty;
    }

    // FACEBOOK
    public static string Facebook_Login_Started = "Facebook_Login_Started";
    public static string Facebook_Login_Completed = "Facebook_Login_Completed";
    // SHARING
    public static string Sharing_Started = "Sharing_Started";
    public static string Sharing_Completed = "Sharing_Completed";
    // GENERIC
    public static string Session_Started = "Session_Started";
    public static string Session_Report = "Session_Report";
    public static string Button_Clicked = "Button_Clicked";
    public static string Feature_Clicked = "Feature_Clicked";
    public static string News_Clicked = "News_Clicked";
    public static string RateUs_Result = "RateUs_Result";
    public static string Achievement_Completed = "Achievement_Completed";
    public static string Download_Completed = "Download_Completed";
    public static string Content_Scrolled = "Content_Scrolled";
    public static string Operation_Failed = "Operation_Failed";
    public static string Deeplink_Transition = "Deeplink_Transition";
    public static string PushNotification_Transition = "PushNotification_Transition";
    public static string App_GoesBackground = "App_GoesBackground";
    public static string App_GoesForeground = "App_GoesForeground";
    public static string Text_NotLoaded = "Text_NotLoaded";

    // ATTRIBUTIONs
    public static string Attribution_User_Report = "User_Behavior_Report";

    public static string Attribution_Played_25min_In_3d = "Played_25min_In_3d";
    public static string Attribution_Played_60min_In_7d = "Played_60min_In_7d";
    public static string Attribution_Played_180min_In_14d = "Played_180min_In_14d";
    public static string Attribution_Played_25min_In_30d = "Played_25min_In_30d";
    public static string Attribution_Played_60min_In_30d = "Played_60min_In_30d";
    public static string Attribution_Played_180min_In_30d = "Played_180min_In_30d";

    public static string Attribution_Solved_1_In_7d = "Solved_1_In_7d";
    public static string Attribution_Solved_10_In_7d = "Solved_10_In_7d";
    public static string Attribution_Solved_75_In_7d = "Solved_75_In_7d";
    public static string Attribution_Solved_25_In_30d = "Solved_25_In_30d";
    public static string Attribution_Solved_50_In_30d = "Solved_50_In_30d";
    public static string Attribution_Solved_75_In_30d = "Solved_75_In_30d";
    public static string Attribution_Solved_100_In_30d = "Solved_100_In_30d";
    public static string Attribution_Solved_200_In_30d = "Solved_200_In_30d";

    public static string Attribution_Solved_1_In_30d_360pcs = "Solved_1_In_30d_360pcs";
    public static string Attribution_Solved_10_In_30d_360pcs = "Solved_10_In_30d_360pcs";
    public static string Attribution_Solved_25_In_30d_360pcs = "Solved_30_In_30d_360pcs";
    public static string Attribution_Solved_1_In_30d_440pcs = "Solved_1_In_30d_440pcs";
    public static string Attribution_Solved_10_In_30d_440pcs = "Solved_10_In_30d_440pcs";
    public static string Attribution_Solved_25_In_30d_440pcs = "Solved_30_In_30d_440pcs";

    public static string Attribution_Downloaded_N_In_30d = "Downloaded_{0}_In_30d";
}

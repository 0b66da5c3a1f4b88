/*
 * Holds the parameter keys attached to analytics events as public static strings that can be
 * reassigned. EventManager.SendUserReport uses DaysSinceInstall, PuzzlesSolved, InGameTime and
 * PurcasesCount as the names in its name-value array.
 */
using System;

public class EventParameterNames {
    public static string AutoShow = "Auto_Show";
    public static string BackgroundTime = "Background_Time";
    public static string ButtonName = "Button_Name";
    public static string CategoryId = "Category_ID";
    public static string Color = "Color";
    public static string Contains_Premium = "Contains_Premium";
    /// <summary>
    /// Its value differs from EventUserPropertiesNames.DaysSinceInstall, which adds a _Count
    /// suffix, so the event parameter and the user property never share a key.
    /// </summary>
    public static string DaysSinceInstall = "Days_Since_Install";
    public static string Discount = "Discounted";
    public static string Featured = "Featured";
    public static string FeatureId = "Feature_ID";
    public static string Free = "Free";
    public static string GameMode = "Game_Mode";
    /// <summary>
    /// GameEndSuggestion and Result have the same value, so events that use either key report under
    /// one parameter name.
    /// </summary>
    public static string GameEndSuggestion = "Result";
    public static string ImageId = "Image_ID";
    public static string InGameTime = "In_Game_Time";
    public static string Internet = "Internet";
    public static string Item_Id = "Item_ID";
    public static string Label = "Label";
    public static string LocalizationKey = "Key";
    public static string NewsType = "News_Type";
    public static string OfferId = "Offer_ID";
    public static string PackName = "Pack_Name";
    public static string PackId = "Pack_ID";
    public static string PurchaseType = "Purchase_Type";
    public static string PopupName = "Popup_Name";
    public static string Position = "Feature_Position";
    public static string Price = "Price";
    public static string Progress = "Solve_Progress";
    public static string PurcasesCount = "Purcases_Count";
    public static string PuzzlesSolved = "Puzzles_Solved";
    public static string Result = "Result";
    public static string Rotation = "Rotation";
    public static string SessionInterval = "Session_Interval";
    public static string SessionNum = "Session_Number";
    public static string Showed = "Showed";
    public static string Size = "Size";
    public static string Slice = "Slice";
    public static string Source = "Source";
    public static string SourcePrevious = "Source_Previous";
    public static string SpentTime = "Spent_Time";
    public static string Start_Time = "Start_Time";
    public static string TimeFromFirstPurchse = "Time_From_First_Purchse";
    public static string TimeFromFirstSession = "Time_From_First_Session";
    public static string Trigger = "Trigger";
    public static string Type = "Type";
}

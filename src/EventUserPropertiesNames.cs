/// <summary>
/// Holds analytics user property keys as public static strings that can be reassigned. Some differ
/// from the matching keys in EventParameterNames: DaysSinceInstall here is
/// Days_Since_Install_Count, and InGameTime is spelled with a hyphen, so user properties and event
/// parameters use separate names.
/// </summary>
public class EventUserPropertiesNames {
    public static string FirstSessionDate = "First_Session_Date";
    public static string LastSessionDate = "Last_Session_Date";
    public static string DaysSinceInstall = "Days_Since_Install_Count";
    public static string ActiveDays = "Active_Days_Count";
    public static string InGameTime = "In-Game_Time";
    public static string UserType = "User_Type";
    public static string PremiumUser = "Premium_User";
    public static string SessionsCount = "Sessions_Count";
    public static string SolvedPuzzlesCount = "Solved_Puzzles_Count";
    public static string PaidPurchasesCount = "Paid_Purchases_Count";
    public static string OwnedPacksCount = "Owned_Packs_Count";
    public static string FacebookID = "Facebook_ID";
    public static string PushNotificationsEnabled = "Push_Notifications";
    public static string Application_Language = "Application_Language";
    public static string DeviceClass = "Device_Class";
    public static string GDID = "GDID";
}

/*
 * Tracks the current screen and sends analytics events through Advt.Intance. ViewChanged keeps a
 * two-step history of view names and records the view from which a game was started.
 * SendUserReport and the Track methods work out days since install from
 * GeneralSettings.FirstSessionDate and log milestone events from counters kept in GeneralSettings.
 * TrackPlayTime saves reached milestones as bits in PlayTimeFlags, and SendUserReport saves the
 * report date, so neither sends the same event twice. The three Track methods return early once
 * the rounded day count reaches 30.
 */
using System;
using Facebook.Unity;

public class EventManager {
    public static class GameView {
        public const string StartView = "Start";
        public const string SelectView = "Select";
        public const string SelectPackView = "SelectPack";
        public const string OwnView = "Own";
        public const string OwnCropView = "OwnCrop";
        public const string InProgressView = "InProgress";
        public const string StoreView = "Store";
        public const string StorePackView = "StorePack";
        public const string GameboadView = "Gameboard";
        public const string GameEndView = "GameEnd";
    }

    public static string lastView = GameView.StartView;
    public static string currentView = GameView.StartView;
    public static string gameLaunchedFromView = GameView.SelectView;

    /// <summary>
    /// Example: Select followed by Gameboard sets lastView and gameLaunchedFromView to Select. A
    /// second Gameboard call moves Gameboard into lastView but leaves gameLaunchedFromView at
    /// Select, because that is set only when arriving from another view. Repeating any other view
    /// changes nothing.
    /// </summary>
    public static void ViewChanged(string view) {
        if (currentView != view || view == GameView.GameboadView) {
            lastView = currentView;
            currentView = view;
        }
        if (currentView == GameView.GameboadView && lastView != currentView) {
            gameLaunchedFromView = lastView;
        }
    }

    // ПРИВЕДЕНИЕ ТИПОВ ИЗОБРАЖЕНИЙ К 4-M ТИПАМ
    public static string AdjustPictureType(GameboardSettings.PictureType type) {
        // Camera, library and Facebook pictures all report as Own; every other type reports its
        // enum name.
        switch (type) {
        case GameboardSettings.PictureType.OwnCamera:
        case GameboardSettings.PictureType.OwnLibrary:
        case GameboardSettings.PictureType.Facebook:
            return "Own";
        }
        return type.ToString();
    }

    public static void SendUserReport() {
        DateTime firstSessionDate = GeneralSettings.FirstSessionDate;
        // UTC calendar dates are compared, so the report is sent at most once per UTC day. The
        // first call on a new day sends it and stores the current time.
        if (DateTime.UtcNow.Date > GeneralSettings.LastUserReportDate.Date) {
            // Parameters alternate between name and value. Days since install is truncated, so 2.9
            // days is reported as 2.
            Advt.Intance.LogAnalyticEvent(EventNames.Attribution_User_Report, new string[]{
                EventParameterNames.DaysSinceInstall, ((int)(DateTime.UtcNow - firstSessionDate).TotalDays).ToString(),
                EventParameterNames.PuzzlesSolved, GeneralSettings.CompletedCount.ToString(),
                EventParameterNames.InGameTime, GeneralSettings.InGameTime.ToString(),
                EventParameterNames.PurcasesCount, GeneralSettings.InAppPurchasesCount.ToString()
            });
            GeneralSettings.LastUserReportDate = DateTime.UtcNow;
        }
    }

    /// <summary>
    /// Thresholds for TrackPlayTime, compared directly with GeneralSettings.InGameTime. Indexes 0,
    /// 1 and 2 pair with the 25, 60 and 180 flags.
    /// </summary>
    public static int[] ActiveUserStepsRequiredTime = new int[] { 25, 60, 180 };
    /// <summary>
    /// Bit values stored in GeneralSettings.PlayTimeFlags, one for each play time milestone.
    /// </summary>
    enum PlayTime : int {
        played25min3d = 0x01,
        played60min7d = 0x02,
        played180min14d = 0x04,
        played25min30d = 0x08,
        played60min30d = 0x10,
        played180min30d = 0x20
    }

    public static void TrackPlayTime() {
        DateTime firstSessionDate = GeneralSettings.FirstSessionDate;
        // Convert.ToInt32 rounds to the nearest day, with halves going to the even number: 2.4
        // days gives 2, and 2.6 days gives 3, which already fails the under-3-days test.
        int daysSinceInstall = Convert.ToInt32((DateTime.UtcNow-firstSessionDate).TotalDays);
        if (daysSinceInstall >= 30) {
            return;
        }
        int playTimeFlags = GeneralSettings.PlayTimeFlags;
        double gameTime = GeneralSettings.InGameTime;
        // 25 минут в первые 3 дня
        if (daysSinceInstall < 3 && (playTimeFlags & (int)PlayTime.played25min3d) == 0 && gameTime >= ActiveUserStepsRequiredTime[0]) {
            playTimeFlags += (int)PlayTime.played25min3d;
            GeneralSettings.PlayTimeFlags = playTimeFlags;
            Advt.Intance.LogAnalyticEvent(EventNames.Attribution_Played_25min_In_3d);
        }
        // 60 минут в первые 7 дней
        if (daysSinceInstall < 7 && (playTimeFlags & (int)PlayTime.played60min7d) == 0 && gameTime >= ActiveUserStepsRequiredTime[1]) {
            playTimeFlags += (int)PlayTime.played60min7d;
            GeneralSettings.PlayTimeFlags = playTimeFlags;
            Advt.Intance.LogAnalyticEvent(EventNames.Attribution_Played_60min_In_7d);
        }
        // 180 минут в первые 14 дней
        if (daysSinceInstall < 14 && (playTimeFlags & (int)PlayTime.played180min14d) == 0 && gameTime >= ActiveUserStepsRequiredTime[2]) {
            playTimeFlags += (int)PlayTime.played180min14d;
            GeneralSettings.PlayTimeFlags = playTimeFlags;
            Advt.Intance.LogAnalyticEvent(EventNames.Attribution_Played_180min_In_14d);
        }
        // 25, 60, 180 минут в первые 30 дней
        if (daysSinceInstall < 30) {
            if ((playTimeFlags & (int)PlayTime.played25min30d) == 0 && gameTime >= ActiveUserStepsRequiredTime[0]) {
                playTimeFlags += (int)PlayTime.played25min30d;
                GeneralSettings.PlayTimeFlags = playTimeFlags;
                Advt.Intance.LogAnalyticEvent(EventNames.Attribution_Played_25min_In_30d);
            }
            if ((playTimeFlags & (int)PlayTime.played60min30d) == 0 && gameTime >= ActiveUserStepsRequiredTime[1]) {
                playTimeFlags += (int)PlayTime.played60min30d;
                GeneralSettings.PlayTimeFlags = playTimeFlags;
                Advt.Intance.LogAnalyticEvent(EventNames.Attribution_Played_60min_In_30d);
            }
            if ((playTimeFlags & (int)PlayTime.played180min30d) == 0 && gameTime >= ActiveUserStepsRequiredTime[2]) {
                playTimeFlags += (int)PlayTime.played180min30d;
                GeneralSettings.PlayTimeFlags = playTimeFlags;
                Advt.Intance.LogAnalyticEvent(EventNames.Attribution_Played_180min_In_30d);
            }
        }
    }

    public static void TrackCompleteCount(int pcsCount) {
        DateTime firstSessionDate = GeneralSettings.FirstSessionDate;
        int daysSinceInstall = Convert.ToInt32((DateTime.UtcNow - firstSessionDate).TotalDays);
        if (daysSinceInstall >= 30) {
            return;
        }

        // An event fires only when CompletedCount equals the case value at call time. Nothing
        // records that the event was sent, so another call with the same count logs it again.
        switch(GeneralSettings.CompletedCount) {
            case 1:
                if (daysSinceInstall < 7) {
                    Advt.Intance.LogAnalyticEvent(EventNames.Attribution_Solved_1_In_7d);
                }
                break;
            case 10:
                if (daysSinceInstall < 7) {
                    Advt.Intance.LogAnalyticEvent(EventNames.Attribution_Solved_10_In_7d);
                }
                break;
            case 25:
                if (daysSinceInstall < 30) {
                    Advt.Intance.LogAnalyticEvent(EventNames.Attribution_Solved_25_In_30d);
                }
                break;
            case 50:
                if (daysSinceInstall < 30) {
                    Advt.Intance.LogAnalyticEvent(EventNames.Attribution_Solved_50_In_30d);
                }
                break;
            // A count of 75 can log both the 7-day event and the 30-day event in one call.
            case 75:
                if (daysSinceInstall < 7) {
                    Advt.Intance.LogAnalyticEvent(EventNames.Attribution_Solved_75_In_7d);
                }
                if (daysSinceInstall < 30) {
                    Advt.Intance.LogAnalyticEvent(EventNames.Attribution_Solved_75_In_30d);
                }
                break;
            case 100:
                if (daysSinceInstall < 30) {
                    Advt.Intance.LogAnalyticEvent(EventNames.Attribution_Solved_100_In_30d);
                }
                break;
            case 200:
                if (daysSinceInstall < 30) {
                    Advt.Intance.LogAnalyticEvent(EventNames.Attribution_Solved_200_In_30d);
                }
                break;
            }

        // 360 PUZZLES
        if (pcsCount == 360) {
            switch (GeneralSettings.CompletedCountOfSize((int)GameboardSettings.PieceCountToGameSize(360))) {
                case 1:
                    Advt.Intance.LogAnalyticEvent(EventNames.Attribution_Solved_1_In_30d_360pcs);
                    break;
                case 10:
                    Advt.Intance.LogAnalyticEvent(EventNames.Attribution_Solved_10_In_30d_360pcs);
                    break;
                case 25:
                    Advt.Intance.LogAnalyticEvent(EventNames.Attribution_Solved_25_In_30d_360pcs);
                    break;
            }
        }
        // 440 PUZZLES
        if (pcsCount == 440) {
            switch (GeneralSettings.CompletedCountOfSize((int)GameboardSettings.PieceCountToGameSize(440))) {
                case 1:
                    Advt.Intance.LogAnalyticEvent(EventNames.Attribution_Solved_1_In_30d_440pcs);
                    break;
                case 10:
                    Advt.Intance.LogAnalyticEvent(EventNames.Attribution_Solved_10_In_30d_440pcs);
                    break;
                case 25:
                    Advt.Intance.LogAnalyticEvent(EventNames.Attribution_Solved_25_In_30d_440pcs);
                    break;
            }
        }
    }

    public static void TrackDownloadsCount() {
        DateTime firstSessionDate = GeneralSettings.FirstSessionDate;
        int daysSinceInstall = Convert.ToInt32((DateTime.UtcNow - firstSessionDate).TotalDays);
        if (daysSinceInstall >= 30) {
            return;
        }
        // The count goes up only within the first 30 days, because the early return comes first,
        // and the new value is saved before the check. Example: the 25th download logs
        // Downloaded_25_In_30d.
        int downloadsCount = GeneralSettings.DownloadsCount + 1;
        GeneralSettings.DownloadsCount = downloadsCount;
        switch (downloadsCount) {
            case 1:
            case 10:
            case 25:
            case 50:
            case 75:
            case 100:
                Advt.Intance.LogAnalyticEvent(string.Format(EventNames.Attribution_Downloaded_N_In_30d, downloadsCount));
                break;
        }
    }
}

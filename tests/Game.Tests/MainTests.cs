/*
 * Drives the Main scene through HostRun scripts. Each test starts from ToMain and sends commands
 * as strings: call, wait, key, frames and show. It then asserts on the text the host prints back,
 * on the host's Reports() log, and on JSON files read with Data. Show dumps are cut apart at their
 * "\nscene " header lines, so a check meant for one scene or one moment can't match text printed
 * at another. Tests that need a second run, such as a restart, reuse the same HostRun, so its data
 * folder carries over between the two Run calls.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using static Game.Tests.HostRun;

namespace Game.Tests
{
    /// <summary>The Main scene's jobs through the host: menu and settings, language, daily puzzle, achievements, premium.</summary>
    public class MainTests
    {
        [Fact]
        public void MenuShowsItsLabelsAndPlayOpensSelect()
        {
            // The first show dumps Main before Play is pressed. The three-second wait gives the
            // Select scene time to load before the second show.
            string output = new HostRun().Run(ToMain, "show", "call MainMenu.OnPlayClick", "wait 3", "show");
            // Cutting at the last "\nscene " header keeps only the text printed before the Select
            // dump, so the label checks below see Main's menu and nothing from Select.
            string menu = output.Substring(0, output.LastIndexOf("\nscene ", StringComparison.Ordinal));
            Assert.Contains("lblButtonPlay [Text \"Play\"]", menu);
            // The exact four-space indent and the line break between the two names require both
            // buttons on consecutive lines at the same depth.
            Assert.Contains("    premiumButton\n    restoreButton\n", menu);
            Assert.Contains("\nscene Select", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void SoundToggleIsKeptAfterARestart()
        {
            // One HostRun serves both runs, so the toggle value written in the first run is what
            // the second one reads back.
            var host = new HostRun();
            // The sound toggle is found by its path under SettingsPopupManager and switched on
            // through its isOn setter, as a tap would.
            host.Run(ToMain, "call MainMenu.OnSettingsClick", "call UnityEngine.UI.Toggle@SettingsPopupManager/soundToggle.set_isOn true");
            // The second run does not start from ToMain; after five seconds the settings popup is
            // reopened, and sound is on while music, never touched here, is off.
            string output = host.Run("wait 5", "call MainMenu.OnSettingsClick", "show");
            Assert.Contains("soundToggle [Toggle on]", output);
            Assert.Contains("musicToggle [Toggle off]", output);
            Assert.Contains("txtLanguage [Text \"Language\"]", output);
        }

        [Fact]
        public void SettingsAndAboutLinksGoThroughThePlugIns()
        {
            var host = new HostRun();
            // Each link handler of the settings and about popups runs once, in order; the
            // one-second wait comes before the only show, so the about popup is in the dump.
            string output = host.Run(ToMain, "call MainMenu.OnSettingsClick", "call MainMenu.OnSettingsRateClick", "call MainMenu.OnSettingsShareClick",
                "call MainMenu.OnSettingsEmailClick", "call MainMenu.OnAboutClick", "call MainMenu.OnAboutFacebookClick",
                "call MainMenu.OnAboutSupportClick", "call MainMenu.OnAboutTermsClick", "wait 1", "show");
            Assert.Contains("Application.OpenURL: market://details?id=", output);
            // The regexes only need a non-empty first argument followed by a comma, so the shared
            // text or address itself is not pinned down.
            Assert.Matches(@"ShareAppLink\(\w[^,]*, ", output);
            Assert.Matches(@"AndroidUtils stand-in: SendEmail\(, \w[^,]*, ", output);
            Assert.Contains("Application.OpenURL: http://www.torlevex.example/r.php?s=fb&n=19&p=31", output);
            Assert.Contains("Application.OpenURL: https://torlevex.example/terms.php", output);
            // The support link leaves its trace in the host's report log, not in the printed
            // output.
            Assert.Contains("action=contact_us", host.Reports());
            Assert.Contains("about [Popup open", output);
            Assert.Contains("txtAboutHead [Text \"About\"]", output);
        }

        /// <summary>Back closes the top panel first (and a second close of a closed popup does nothing), then quits.</summary>
        [Fact]
        public void BackKeyClosesPanelsInTurnThenQuits()
        {
            // Settings and then about are opened. The first escape closes about; Close is then
            // called on the already closed popup; the next escape closes settings, and the last
            // one quits.
            string output = new HostRun().Run(ToMain, "call MainMenu.OnSettingsClick", "call MainMenu.OnAboutClick", "key escape", "wait 1",
                "call PopupManagerMain.Close", "show", "key escape", "show", "key escape");
            Assert.Contains("Closeabout", output);
            Assert.DoesNotContain("about [Popup open", output);
            Assert.DoesNotContain("Exception", output);
            // Quit has to appear after the last Main dump, which proves that it was the final
            // escape that quit, not an earlier one.
            Assert.True(output.IndexOf("Application.Quit", StringComparison.Ordinal) > output.LastIndexOf("\nscene Main", StringComparison.Ordinal));
        }

        [Fact]
        public void UnfinishedDownloadReopensTheDownloadsPopup()
        {
            // Pack 99 has no files on the server: its download fails and stays unfinished.
            string output = new HostRun().Run(ToMain, "call MainData.DownloadPack 99", "wait 1", "call SceneLoader.LoadScene Main", "wait 3", "show");
            // Loading Main again with the failed download still pending is what opens the
            // downloads popup, with its Show button.
            Assert.Contains("downloads [Popup open", output);
            Assert.Contains("txtDownloadsBrowse [Text \"Show\"]", output);
        }

        [Fact]
        public void LanguageChangeReloadsMainWithTheNewStrings()
        {
            var host = new HostRun();
            // The language list is dumped first. Then the third item, index [2], is picked and
            // confirmed, and MainMenu is told the language changed, which reloads the scene.
            string output = host.Run(ToMain, "call MainMenu.OnSettingsClick", "call SettingsPopupManager.OnLanguageClick", "wait 1", "show",
                "call LanguageController.OnClick SettingsPopupManager/language/rootPopup/contentContainer/LanguageItem(Clone)[2]",
                "wait 1", "call LanguageController.OnSelectLanguageConfirmed", "call MainMenu.OnLanguageChanged", "wait 3", "show");
            // Part of the text before the last scene header holds the list as dumped inside
            // settings, before the pick, so the device language is still the one switched on.
            string list = Part(output.Substring(0, output.LastIndexOf("\nscene ", StringComparison.Ordinal)), "contentContainer");
            Assert.Contains("languageTitle [Text \"Device language\"]\n            toggle [Toggle on]", list);
            Assert.Contains("languageTitle [Text \"Deutsch\"]\n            toggle [Toggle off]", list);
            // After the reload, Main's Play label comes out in the new language, and profile.json
            // keeps the chosen locale for later runs.
            Assert.Contains("lblButtonPlay [Text \"Spielen\"]", Part(output, "MainMenu"));
            Assert.Contains("\"locale\": \"de\"", host.Data("profile.json"));
            // The confirm popup's title is empty text, not the string of an empty key.
            Assert.DoesNotContain("Text_NotLoaded", output);
        }

        [Fact]
        public void DailyPuzzleStartsTheGameWithTheDailyPicture()
        {
            var host = new HostRun();
            // The first show is of plain Main, the second of the open daily popup, and the third
            // of the scene after Play was pressed on it.
            string output = host.Run(ToMain, "show", "call MainMenu.OnDailyPackClick DailyPopup/dailyPuzzle", "wait 1", "show",
                "call MainMenu.OnPlayDailyClick", "wait 3", "show");
            // Only text printed before the daily picture's loading log line is searched, so the
            // 64x48 image is the one shown in the popup.
            Assert.Contains("_sprite [RawImage image 64x48]", Part(output.Substring(0, output.IndexOf("trying to load daily pic", StringComparison.Ordinal)), "DailyPopup"));
            Assert.Contains("trying to load daily pic. path: daily/daily_1.png", output);
            // The config's picture path is moved under this host's own data folder, in its
            // pictures subfolder.
            Assert.Contains("Updating config with new pic path: " + Path.Combine(host.DataPath, "pictures"), output);
            Assert.Contains("startGamePopup [Popup open", output);
            // The text after the last scene header begins with Game, so the last dump was taken in
            // the game scene.
            Assert.StartsWith("scene Game", output.Substring(output.LastIndexOf("\nscene ", StringComparison.Ordinal) + 1));
        }

        /// <summary>The daily panel's button slides it closed, and a second press open again.</summary>
        [Fact]
        public void DailyPanelButtonMovesThePanel()
        {
            // A one-second wait separates the two presses, so the first slide has time to move
            // before the second press.
            string output = new HostRun().Run(ToMain, "call DailyAnimation.OnAboutOpenClick", "wait 1", "call DailyAnimation.OnAboutOpenClick");
            // The regex accepts any offset line beginning with 33; the second check requires the
            // exact line "off 330" somewhere in the output.
            Assert.Matches("\noff 33[0-9.]+\n", output);
            Assert.Contains("\noff 330\n", output);
        }

        [Fact]
        public void CompletedPuzzleShowsItsUnlockToastsOneAfterAnother()
        {
            var host = new HostRun();
            // Three dumps of the toasts are taken: 2 frames after completion, 2 s later, and
            // another 2.5 s later. A Store pack is then bought from the result popup's
            // recommendations.
            string output = host.Run(ToMain, "call MainMenu.OnDailyPackClick DailyPopup/dailyPuzzle", "wait 1", "call MainMenu.OnPlayDailyClick",
                "wait 4", "call GameScreen.OnPuzzleCompleted", "frames 2", "show", "wait 2", "show", "wait 2.5", "show",
                "wait 3", "call GameScreen.OnPackBuyClick GameScreen/ResultPopup/content/Recommendations/content/RecommendedItem(Clone)[1]/content/StorePackItem(Clone)", "wait 1");
            // Splitting at every "\nscene Game" puts the three dumps in shows[1] to shows[3], in
            // the order they were taken.
            string[] shows = output.Split(new[] { "\nscene Game" }, StringSplitOptions.None);
            Assert.Contains("title [Text \"12 pieces\"]", Part("\nscene " + shows[1], "AchievementAnimController"));
            Assert.Contains("title [Text \"Speedy\"]", Part("\nscene " + shows[2], "AchievementAnimController"));
            // By the third dump, the controller's section is only its own header line, so no toast
            // is left under it.
            Assert.Equal("  AchievementAnimController [AchievementAnimController, Animation]", Part("\nscene " + shows[3], "AchievementAnimController"));
            Assert.Contains("ResultPopup [Popup open", shows[3]);
            // A recommended paid pack bought from the result popup is refused: no download is counted.
            Assert.Contains("proccessor inapp callback InAppEnded", shows[3]);
            // settings.json holds no download count key, so the refused purchase counted nothing.
            Assert.DoesNotContain("s_downloads_count", host.Data("settings.json"));
        }

        /// <summary>Free pack downloads count toward the download achievements: the fifth unlocks the first one, listed as unlocked.</summary>
        [Fact]
        public void FifthFreePackUnlocksItsAchievementInTheList()
        {
            var host = new HostRun();
            // The check for free pack achievements runs five times, one run for each counted
            // download.
            var checks = Enumerable.Repeat("call AchievementsManager.CheckStoreFreePackAchievements", 5);
            string output = host.Run(ToMain, checks.Concat(new[] { "call MainMenu.OnSettingsClick", "call SettingsPopupManager.OnAchievementsClick", "wait 1", "show" }).ToArray());
            string list = Part(output, "achievements [Popup open");
            Assert.Contains("stateImage [Image image unlocked]\n          title [Text \"Real Puzzler\"]", list);
            Assert.Contains("stateImage [Image image locked]\n          title [Text \"Insatiable Puzzler\"]", list);
            // Exactly one line shows the unlocked image: five downloads unlock the first download
            // achievement and no other.
            Assert.Equal(1, list.Split('\n').Count(l => l.Contains("image unlocked")));
            Assert.Contains("\"freePacksDlCount\": 5", host.Data("settings.json"));
        }

        [Fact]
        public void PremiumHasNoPriceAndBuyAndRestoreLeaveItUnpaid()
        {
            string output = new HostRun().Run(ToMain, "call MainMenu.OnPremiumPopupClick", "wait 1", "show", "call MainMenu.OnPremiumBuyClick", "wait 1",
                "call MainMenu.OnSettingsRestoreClick", "wait 1", "call GeneralSettings.get_IsPremium");
            string popup = Part(output, "premium [Popup open");
            Assert.Contains("lblTitle [Text \"Premium upgrade\"]", popup);
            // The price Text has no text, and the loading indicator comes straight after it, so no
            // price was ever filled in.
            Assert.Contains("priceText [Text]\n        loadingIndocator", popup);
            Assert.Contains("state: InAppError ,m: purchases are not available", output);
            Assert.Contains("proccessor inapp callback InAppEnded", output);
            Assert.DoesNotContain("InAppPurchased", output);
            // The last command prints the getter's value after "=> ", and it is False after both
            // buy and restore.
            Assert.EndsWith("=> False\n", output);
        }
    }
}

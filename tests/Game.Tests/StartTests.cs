/*
 * Drives the Start scene through HostRun, which replays a script of commands (wait, show, call,
 * key, frames) against the game and returns its printed output. The same host also exposes the
 * stored settings files, its own copy of the server files and the reports sent out. Every test
 * builds a new host. Data written by one Run on that host, such as stored consent, is seen by a
 * later Run on the same host. Checks read text slices of the output, either up to the first Main
 * scene or the last show taken through LastShow.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.HostRun;

namespace Game.Tests
{
    /// <summary>The Start scene's jobs through the host: start-up, consent, server config, links, ads, picker.</summary>
    public class StartTests
    {
        /// <summary>
        /// Joins both stored files into one string, so a key is found whichever file holds it and
        /// the regex and Contains checks need not know where the value lives.
        /// </summary>
        static string Settings(HostRun host)
        {
            return host.Data("settings.json") + host.Data("PlayerPrefs.json");
        }

        [Fact]
        public void FirstStartAsksForConsentAndAcceptStoresItAndOpensTheMainMenu()
        {
            var host = new HostRun();
            // AcceptConsent sits between two shows: the first show records the consent popup, the
            // second records the scene reached after accepting.
            string output = host.Run("wait 5", "show", AcceptConsent, "wait 4", "show");
            // Cutting at the first "scene Main" keeps only what was printed while consent was
            // still being asked; if Main never appears, IndexOf gives -1 and Substring throws, so
            // the test fails then too.
            string asking = output.Substring(0, output.IndexOf("scene Main", StringComparison.Ordinal));
            Assert.Contains("scene Start", asking);
            Assert.Contains("InitialPopup [GDPRInitialPopup open", asking);
            Assert.Contains("title [Text \"Your privacy\"]", asking);
            // Only the start-up text printed before the Start scene is checked for exceptions.
            Assert.DoesNotContain("Exception", asking.Substring(0, asking.IndexOf("scene Start", StringComparison.Ordinal)));
            // Groups[1] is empty when the key is missing, which Assert.NotEmpty then reports.
            string consent = Regex.Match(Settings(host), "\"s_gdpr_consent_string\": \"([^\"]+)\"").Groups[1].Value;
            Assert.NotEmpty(consent);
            // The stored consent string must be the very one passed to the ads call, next to a
            // purposes field with bits 1, 2, 3 and 5 set.
            Assert.Contains("saveConsentParams(False, 1, " + consent + ", 111010000000000000000000, ", output);
            Assert.Contains("action=gdpr_consent&allowed_purpose_storage_and_access=true&allowed_purpose_ad_personalisation=true" +
                "&allowed_purpose_ad_selection_and_delivery=true&allowed_purpose_measurement=true", host.Reports());
            Assert.StartsWith("scene Main", LastShow(output));
        }

        [Fact]
        public void SecondStartGoesStraightToTheMainMenu()
        {
            var host = new HostRun();
            // The first Run stores consent; the second starts the game again on the same data.
            host.Run(ToMain);
            string output = host.Run("wait 5", "show");
            Assert.StartsWith("scene Main", LastShow(output));
            Assert.DoesNotContain("Your privacy", output);
            // Each report is one line beginning with its action, so splitting on newlines lets the
            // consent reports be counted.
            Assert.Single(host.Reports().Split('\n').Where(l => l.StartsWith("action=gdpr_consent")));
        }

        [Fact]
        public void ManagedChoiceStoresAndSendsOnlyTheChosenPurpose()
        {
            var host = new HostRun();
            // Manage opens the choice popup, the Measurement toggle is addressed by its object
            // path and switched on, and AcceptSelected saves only the switched-on purposes.
            string output = host.Run("wait 3", "call GDPRInitialPopup.OnManageClick",
                "call UnityEngine.UI.Toggle@GDPRManager/ConsentChoicePopup/Measurement.set_isOn true",
                "call GDPRConsentChoicePopup.OnConsentChoicePopupAcceptSelected", "wait 4", "show");
            // Measurement is the IAB purpose 5: the fifth bit of the purposes field.
            Assert.Contains(", 000010000000000000000000, ", output);
            Assert.Contains("allowed_purpose_storage_and_access=false&allowed_purpose_ad_personalisation=false" +
                "&allowed_purpose_ad_selection_and_delivery=false&allowed_purpose_measurement=true", host.Reports());
            Assert.Contains("\"s_gdpr_consent_screen\": 2", Settings(host));
            Assert.StartsWith("scene Main", LastShow(output));
        }

        [Fact]
        public void RevokeReachesAdsAndServerAtOnceAndTheNextStartAsksAgain()
        {
            var host = new HostRun();
            // Revoking is done from the settings popup right after reaching Main; the ads then get
            // empty consent fields.
            string output = host.Run(ToMain, "call SettingsPopupManager.OnConfirmReviseConsentsClick");
            Assert.Contains("saveConsentParams(False, 1, , , )", output);
            // EndsWith makes the revoke, with all four purposes false, the very last report sent.
            Assert.EndsWith("allowed_purpose_ad_selection_and_delivery=false&allowed_purpose_measurement=false\n", host.Reports());
            // A new Run on the same data starts the game again, and with consent gone the popup
            // returns.
            output = host.Run("wait 5", "show");
            Assert.Contains("InitialPopup [GDPRInitialPopup open", LastShow(output));
        }

        [Fact]
        public void NewerServerTermsOpenUntilAccepted()
        {
            var host = new HostRun();
            // The deep link makes the game move on from Main to the Store, where the terms popup
            // is seen.
            host.Environment["STUB_DEEPLINK"] = "jigsaw://open?n=1";
            // The show comes before OnConfirmClick, so LastShow still holds the open popup.
            string output = host.Run("wait 3", AcceptConsent, "wait 6", "show", "call TermsPopup.OnConfirmClick");
            Assert.Contains("terms [Popup open, TermsPopup", LastShow(output));
            Assert.Contains("body [Text \"We have updated our terms of use.\"]", LastShow(output));
            Assert.Contains("\"s_terms_id\": 1", Settings(host));
            // Restarting on the same data: the terms popup still exists in the Store but is no
            // longer open.
            output = host.Run("wait 7", "show");
            Assert.StartsWith("scene Store", LastShow(output));
            Assert.Contains("terms [Popup, TermsPopup", LastShow(output));
        }

        [Fact]
        public void ServerBannerPositionLeftIsApplied()
        {
            var host = new HostRun();
            // ServerCopy gives this host's copy of the server files, so editing news.json changes
            // what this host's game is served.
            string copy = host.ServerCopy();
            File.WriteAllText(Path.Combine(copy, "news.json"), File.ReadAllText(Path.Combine(copy, "news.json")).Replace("\"banner_pos_phone\": \"right\"", "\"banner_pos_phone\": \"left\""));
            string output = host.Run("wait 3", AcceptConsent, "wait 2");
            Assert.Contains("position update Left", output);
            // Left is stored as banner position 0.
            Assert.Contains("\"s_banner_pos\": 0", Settings(host));
        }

        [Fact]
        public void DeepLinkAndPushBecomeInstantMessagesAndReports()
        {
            var host = new HostRun();
            // Both a push and a deep link are set before start; each becomes an instant message
            // and its own deeplink report.
            host.Environment["STUB_PUSH_MESSAGE"] = "c=3&link_id=P9";
            host.Environment["STUB_DEEPLINK"] = "jigsaw://open?p=2&link_id=L7&click_id=C7";
            string output = host.Run("wait 3", AcceptConsent, "wait 6", "show");
            // c=3 from the push and p=2 from the link turn into a Category 3 message and a Pack 2
            // message.
            Assert.Contains("adding instant msg t: Category v: 3", output);
            Assert.Contains("adding instant msg t: Pack v: 2", output);
            string reports = host.Reports();
            Assert.Contains("action=register_push_token&token=local-push-", reports);
            Assert.Contains("action=deeplink&link_type=push&link_id=P9", reports);
            Assert.Contains("action=deeplink&link_type=deeplink&link_id=L7&click_id=C7", reports);
            // The last message, the link's pack, is what the main menu acts on: the store opens it.
            Assert.StartsWith("scene Store", LastShow(output));
            Assert.Contains("Pack_ID: 2", output);
        }

        [Fact]
        public void AdsStartOnceWithTheConsentAndTheSessionIsReported()
        {
            var host = new HostRun();
            string output = host.Run("wait 3", AcceptConsent, "wait 1");
            // Exactly one initializeUnity call across start-up and consent: accepting must not
            // start the ads a second time.
            Assert.Single(Regex.Matches(output, "initializeUnity\\("));
            Assert.Contains("startAds(True, True, True, True, True)", output);
            Assert.Contains("setShowParams(3, game)", output);
            // The first session has number 1 and interval 0.
            Assert.Contains("analytic event Session_Started {Session_Interval: 0, Session_Number: 1", output);
        }

        [Fact]
        public void PhotoPickerHandsTheChosenFileBackToTheMediaObject()
        {
            var host = new HostRun();
            // The picked file lives in this host's data folder and holds a single byte, since only
            // its path is checked.
            string image = Path.Combine(host.DataPath, "photo.png");
            File.WriteAllBytes(image, new byte[] { 1 });
            host.Environment["STUB_PICKER_IMAGE"] = image;
            // The path must come back through the call result, the "=> " line, and not through a
            // UnitySendMessage line.
            string output = host.Run("wait 1", "call WELLATROMediaUtils.LoadPictureFromLibrary", "call WELLATROMediaUtils.GetFilePath");
            Assert.Contains("ChoosePictureFromLibrary -> " + image, output);
            Assert.DoesNotContain("UnitySendMessage", output);
            Assert.Contains("=> " + image, output);
        }

        [Fact]
        public void PendingPhotoRequestOpensTheOwnPhotosInsteadOfTheIntro()
        {
            var host = new HostRun();
            host.Run(ToMain);
            // A real picture is used here because the crop view loads it and shows its dimensions.
            host.Environment["STUB_PICKER_IMAGE"] = Path.Combine(Repository(), "stubs/JalteVio.android/server/packs/0/lake.png");
            // A pick marked pending at start-up makes the game open Select on the own-photos tab.
            host.Environment["STUB_PICKER_PENDING"] = "1";
            string output = host.Run("wait 5", "show");
            Assert.StartsWith("scene Select", LastShow(output));
            Assert.Contains("ownTabToggle [Toggle on]", LastShow(output));
            Assert.Contains("sourceImage [RawImage image 128x96]", Part(LastShow(output), "ScaleAndCrop ["));
        }
    }
}

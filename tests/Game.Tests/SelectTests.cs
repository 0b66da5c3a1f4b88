/*
 * Drives the Select scene through HostRun scripts: downloads, pack pictures, saves, own and
 * Facebook photos, news, downloads control, arrival messages and the back key. Most tests change
 * the host before running, by moving or rewriting files in its server copy, or by setting
 * Environment variables that pick the photo or the Facebook result. Show(output, n) takes the n-th
 * dump, and Part narrows it further by a heading, so each check reads one moment and one branch of
 * the tree. Several tests call Run again on the same host, starting from BackToSelect, so saves,
 * packs and JSON data from the earlier run carry over.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;
using static Game.Tests.HostRun;

namespace Game.Tests
{
    /// <summary>The Select scene's jobs through the host: my packs, a pack's pictures into a game, delete a pack,
    /// in progress, own photos, Facebook photos, news, downloads, arrival messages and the back key.</summary>
    public class SelectTests
    {
        /// <summary>A picture file of the server's packs (128x96).</summary>
        static string Picture()
        {
            // The picture is built from the repository root, so every test copies the same file;
            // the crop sizes checked below depend on its 128x96 size.
            return Path.Combine(Repository(), "stubs", "JalteVio.android", "server", "packs", "1", "peak.png");
        }

        [Fact]
        public void MyPacksListTheDownloadedPacksWithTheFeaturedStripAndDailyCell()
        {
            var host = new HostRun();
            // The first show is taken before pack 2 is downloaded, the second one second after the
            // download starts.
            string output = host.Run(InSelect, "show", "call SelectData.DownloadPack 2", "wait 1", "show");
            string grid = Part(Show(output, 1), "categoryGridController [");
            Assert.Contains("dailyItem [DailyItem]", grid);
            Assert.Contains("0 [GSInstantiatePoolItem, PackItem, Button]", grid);
            Assert.Contains("packName [Text \"Welcome\"]", grid);
            // Before the download, only the Welcome pack is in the grid of owned packs.
            Assert.DoesNotContain("Pets", grid);
            string featured = Part(Show(output, 1), "featuredGridController [");
            Assert.Contains("2 [GSInstantiatePoolItem, FeaturedItem]", featured);
            Assert.Contains("lblPackName [Text \"Seaside\"]", featured);
            // The native side reports the changed pack list: the grid is built again with the new pack marked new.
            string pets = Part(Part(Show(output, 2), "categoryGridController ["), "2 [");
            Assert.Contains("packName [Text \"Pets\"]", pets);
            Assert.Contains("labelNew", pets);
            // Next visit: an owned pack is no longer featured; a featured pack opens in the Store, on its preview.
            output = host.Run(BackToSelect, new[] { "show", "call SelectPackMenu.OnFeaturedClick 1", "wait 2", "show" });
            featured = Part(Show(output, 1), "featuredGridController [");
            Assert.Contains("1 [GSInstantiatePoolItem, FeaturedItem]", featured);
            Assert.DoesNotContain("2 [GSInstantiatePoolItem, FeaturedItem]", featured);
            // Within the two-second wait, the featured click has loaded the Store, on the preview
            // of pack 1, Mountains.
            Assert.StartsWith("scene Store", Show(output, 2));
            Assert.Contains("packName [Text \"Mountains\"]", Part(Show(output, 2), "PackPreviewStore ["));
        }

        [Fact]
        public void AFailedPackDownloadsAgainFromItsTile()
        {
            var host = new HostRun();
            string pack = Path.Combine(host.ServerCopy(), "packs", "2");
            // With the pack's folder renamed in the host's server copy, pack 2 cannot be fetched,
            // and its download fails.
            Directory.Move(pack, pack + "-later");
            string output = host.Run(InSelect, "call SelectData.DownloadPack 2", "wait 1", "show");
            // The failed pack's tile carries a button to download it again.
            Assert.Contains("redownloadButton", Part(Show(output, 1), "2 [GSInstantiatePoolItem, PackItem"));
            // The server has the pack again.
            Directory.Move(pack + "-later", pack);
            // The folder is back, so clicking the failed tile downloads the pack again in the next
            // run.
            output = host.Run(BackToSelect, new[] { "call SelectPackMenu.OnFailedPackClick 2", "wait 1", "show" });
            string tile = Part(Show(output, 1), "2 [GSInstantiatePoolItem, PackItem");
            Assert.Contains("packName [Text \"Pets\"]", tile);
            Assert.DoesNotContain("redownloadButton", tile);
            // The pack's folder ends up with four files ending in _s.png.
            Assert.Equal(4, Directory.GetFiles(Path.Combine(host.DataPath, "packs", "2"), "*_s.png").Length);
        }

        [Fact]
        public void APicturePlaysInTheGameSceneWithTheChosenShapeSizeAndRotation()
        {
            var host = new HostRun();
            // Pack 0 is opened and its second preview chosen. Shape, size and rotation are then
            // changed in the start popup, and Play starts the game.
            string output = host.Run(InSelect, "call SelectPackMenu.OnPackClick 0", "wait 1", "call SelectPackMenu.OnPackPreviewClick 2", "wait 1", "show",
                "call StartGamePopup.OnWaveToggleClick", "call StartGamePopup.OnSizeClick _6x7", "call StartGamePopup.OnRotationChange true",
                "call SelectPackMenu.OnPlayClick", "wait 2", "show");
            string pictures = Part(Show(output, 1), "PackPreview [");
            // Pack 0 lists four pictures in its preview.
            Assert.Equal(4, pictures.Split('\n').Count(l => l.Contains("[GSInstantiatePoolItem, PackPreviewItem]")));
            Assert.Contains("packName [Text \"Welcome\"]", Part(Show(output, 1), "PackPreview ["));
            string popup = Part(Show(output, 1), "startGamePopup [");
            Assert.Contains("startGamePopup [Popup open", popup);
            Assert.Contains("classicShape [ToggleExtended, Toggle on]", popup);
            // At the first show, before any choice is made, the popup is on Classic and 3x4.
            Assert.Contains("_3x4 [GameboardSizeToggle, Toggle on", popup);
            // The logged event carries the choices: 6x7 gives Size 42, with Wave and rotation Yes,
            // for picture 0-lake of pack 0.
            Assert.Contains("Screen_Game_Opened {Source: SelectPack, Game_Mode: Pack, Size: 42, Slice: Wave, Rotation: Yes, Image_ID: 0-lake, Pack_ID: 0}", output);
            Assert.StartsWith("scene Game", Show(output, 2));
        }

        [Fact]
        public void DeletingAPackReportsItAndTheGridLosesIt()
        {
            var host = new HostRun();
            // Pack 2 is downloaded and opened. Its delete asks for confirmation, dumped in the
            // first show; after confirming, the second show has the grid again.
            string output = host.Run(InSelect, "call SelectData.DownloadPack 2", "wait 1", "call SelectPackMenu.OnPackClick 2", "wait 1",
                "call SelectPackMenu.OnPackDeleteClick packItem", "wait 1", "show", "call SelectPackMenu.OnConfirmDeletePack", "wait 1", "show");
            Assert.Contains("content [Text \"Delete this pack?\"]", Part(Show(output, 1), "deletePack [ConfirmPopup open"));
            Assert.Contains("action=remove_pack&pack_id=2", host.Reports());
            string grid = Part(Show(output, 2), "categoryGridController [");
            Assert.Contains("packName [Text \"Welcome\"]", grid);
            Assert.DoesNotContain("Pets", grid);
            // Confirming removes the pack's folder from the data folder as well as its tile from
            // the grid.
            Assert.False(Directory.Exists(Path.Combine(host.DataPath, "packs", "2")));
        }

        [Fact]
        public void AGameLeftUnfinishedIsListedInProgressResumesAndIsDeleted()
        {
            var host = new HostRun();
            // The app is left in the game: its save stays.
            host.Run(InSelect, "call SelectPackMenu.OnPackClick 0", "wait 1", "call SelectPackMenu.OnPackPreviewClick 2", "wait 1",
                "call SelectPackMenu.OnPlayClick", "wait 3");
            // The second run on the same host lists the save left by the first run, then resumes
            // it.
            string output = host.Run(BackToSelect, new[] { "call SelectPackMenu.OnProgressClick true", "wait 1", "show",
                "call SelectPackMenu.OnPregressPlayClick 1", "wait 3", "show" });
            string save = Part(Show(output, 1), "1 [GSInstantiatePoolItem, ProgressItem]");
            // The save made with the default choices shows 1 % done and size 12, that is 3x4
            // pieces.
            Assert.Contains("progressText [Text \"1 %\"]", save);
            Assert.Contains("sizeText [Text \"12\"]", save);
            Assert.Contains("Screen_Game_Opened {Source: InProgress, Game_Mode: Pack, Size: 12, Slice: Classic, Rotation: No, Image_ID: 0-lake", output);
            Assert.StartsWith("scene Game", Show(output, 2));

            // A third run deletes the same save through its confirm popup.
            output = host.Run(BackToSelect, new[] { "call SelectPackMenu.OnProgressClick true", "wait 1",
                "call SelectPackMenu.OnProgressDeleteClick 1", "call SelectPackMenu.OnConfirmDeleteProgress", "wait 1", "show" });
            Assert.DoesNotContain("ProgressItem]", Part(Show(output, 1), "progressGridController ["));
            // library.json keeps an empty saves list once the save is deleted.
            Assert.Contains("\"saves\": []", host.Data("library.json"));
            // The deleted save's own picture is logged, not the last game's (the default picture 1 in this run).
            Assert.Contains("InProgress_Puzzle_Deleted {Game_Mode: Pack, Size: 12, Slice: Classic, Rotation: No, Image_ID: 0-lake", output);
        }

        [Fact]
        public void AnOwnPhotoIsCroppedIntoTheOwnPackAndCanBeCancelledOrDeleted()
        {
            var host = new HostRun();
            // STUB_PICKER_IMAGE names the file that the gallery and camera choosers hand back.
            host.Environment["STUB_PICKER_IMAGE"] = Picture();
            // The first photo is rotated and cropped; the second, from the camera roll, is
            // cancelled. Three shows follow: the crop view, the own pack, and the own pack after
            // the cancel.
            string output = host.Run(InSelect, "call SelectPackMenu.OnOwnPuzzlesClick true", "wait 1",
                "call SelectPackMenu.OnGalleryChooserClick", "wait 1", "show", "call ScaleAndCrop.Rotate true", "call ScaleAndCrop.Done", "wait 1", "show",
                "call SelectPackMenu.OnCameraRollClick", "wait 1", "call ScaleAndCrop.Cancel", "wait 1", "show");
            // The crop view shows the whole picture at its size of 128x96.
            Assert.Contains("sourceImage [RawImage image 128x96]", Part(Show(output, 1), "ScaleAndCrop ["));
            // Turned a quarter: the 96 rows of the picture across, cut to the frame's 3:2.
            string own = Part(Show(output, 2), "packPreviewController [");
            // Turned, 128x96 becomes 96x128; a 3:2 frame 96 wide holds 96 / 1.5 = 64 rows, giving
            // 96x64.
            Assert.Contains("_sprite [RawImage image 96x64]", own);
            // An empty Part means the crop view is no longer in the dump after Done.
            Assert.Equal("", Part(Show(output, 2), "ScaleAndCrop ["));
            // Cancelled: no temporary picture is left, the own pack keeps its one picture.
            Assert.Equal(own, Part(Show(output, 3), "packPreviewController ["));
            Assert.DoesNotContain("\"pack\": -5", host.Data("library.json"));
            // The third line of the own section starts with the new tile's name, which the delete
            // call takes as its argument.
            string id = own.Split('\n')[2].Trim().Split(' ')[0];
            output = host.Run(BackToSelect, new[] { "call SelectPackMenu.OnOwnPuzzlesClick true", "wait 1",
                "call SelectPackMenu.OnOwnDeleteClick " + id, "call SelectPackMenu.OnConfirmDeleteOwn", "wait 1", "show" });
            // After the confirmed delete, the own section lists no picture.
            Assert.DoesNotContain("PackPreviewItem", Part(Show(output, 1), "own ["));
            Assert.DoesNotContain("\"pack\": -7", host.Data("library.json"));
        }

        [Fact]
        public void ADragOverTheCropViewPansThePicture()
        {
            var host = new HostRun();
            host.Environment["STUB_PICKER_IMAGE"] = Picture();
            // Choosing a photo and waiting one second; this pair is used twice below.
            var photo = new[] { "call SelectPackMenu.OnGalleryChooserClick", "wait 1" };
            // The first photo is cropped untouched. The second is dragged 100 pixels down the
            // screen before Done.
            string output = host.Run(InSelect, new[] { "call SelectPackMenu.OnOwnPuzzlesClick true", "wait 1" }
                .Concat(photo).Concat(new[] { "call ScaleAndCrop.Done", "wait 1" })
                .Concat(photo).Concat(new[] { "drag 540 960 540 1060", "wait 1", "call ScaleAndCrop.Done", "wait 1" }).ToArray());
            // Each Done logs a "crop rect: " line; they are kept in order, trimmed.
            string[] crops = output.Split('\n').Where(l => l.StartsWith("crop rect: ")).Select(l => l.Trim()).ToArray();
            // The 128x96 picture cut to the frame's 3:2 keeps 85 of its 96 rows: centred when untouched,
            // moved to the end of the spare rows by the finger pushing the picture up.
            Assert.Equal("crop rect: (x:0.00, y:5.00, width:128.00, height:85.00)", crops[0]);
            // After the drag, the cut starts at row 10 instead of row 5.
            Assert.Equal("crop rect: (x:0.00, y:10.00, width:128.00, height:85.00)", crops[1]);
        }

        [Fact]
        public void WithoutPremiumTheSixthOwnPhotoAsksForTheUpgrade()
        {
            var host = new HostRun();
            host.Environment["STUB_PICKER_IMAGE"] = Picture();
            var photo = new[] { "call SelectPackMenu.OnGalleryChooserClick", "wait 1", "call ScaleAndCrop.Done", "wait 1" };
            // Own photos is opened once, then choose, wait, Done, wait is repeated six times
            // before the only show.
            string output = host.Run(InSelect, new[] { "call SelectPackMenu.OnOwnPuzzlesClick true" }
                .Concat(Enumerable.Repeat(photo, 6).SelectMany(p => p)).Concat(new[] { "show" }).ToArray());
            // Only five photos became tiles; the sixth brought up the premium popup instead.
            Assert.Equal(5, Part(Show(output, 1), "own [").Split('\n').Count(l => l.Contains("PackPreviewItem]")));
            Assert.Contains("premiumAlbum [ConfirmPopup open", Show(output, 1));
        }

        [Fact]
        public void AFacebookPhotoIsCroppedIntoAPuzzleAfterLogin()
        {
            var host = new HostRun();
            // The photos folder sits beside the data folder, with one folder per album.
            string album = Path.Combine(host.DataPath + "-photos", "Holidays");
            Directory.CreateDirectory(album);
            // Sixteen copies named p01 to p16 fill Holidays; Pets gets one copy.
            for (int i = 1; i <= 16; i++)
                File.Copy(Picture(), Path.Combine(album, "p" + i.ToString("00") + ".png"));
            Directory.CreateDirectory(Path.Combine(host.DataPath + "-photos", "Pets"));
            File.Copy(Picture(), Path.Combine(host.DataPath + "-photos", "Pets", "p01.png"));
            // FB_PHOTOS_DIR points at the folder holding both album folders, and the albums listed
            // after login are named after them.
            host.Environment["FB_PHOTOS_DIR"] = Path.GetDirectoryName(album);
            // Log in, then switch albums from Holidays to Pets and back, page forward, and crop
            // the last Holidays photo.
            string output = host.Run(InSelect, "call SelectPackMenu.OnOwnPuzzlesClick true", "wait 1", "call SelectPackMenu.OnFacebookPhotosClick", "wait 1",
                "call FBLoginPopup.OnFacebookLoginClick", "wait 1", "show", "call OwnSelectPack.OnFacebookAlbumClick Pets", "wait 1", "show",
                "call OwnSelectPack.OnFacebookAlbumClick Holidays", "wait 1", "call FacebookSelect.OnNextPageClick", "wait 1", "show",
                "call OwnSelectPack.OnFacebookPreviewClick Holidays%2Fp16.png", "wait 1", "call ScaleAndCrop.Done", "wait 1", "show");
            Assert.Contains("Holidays [GSInstantiatePoolItem, FBAlbumItem, Toggle on]", Show(output, 1));
            // A page holds 14 photos, so Holidays' sixteen photos need two pages: 1 - 14, then 15
            // - 16.
            Assert.Contains("pagingText [Text \"1 - 14\"]", Show(output, 1));
            // One album on at a time: the scene's toggle group switches the other off.
            Assert.Contains("Holidays [GSInstantiatePoolItem, FBAlbumItem, Toggle off]", Show(output, 2));
            Assert.Contains("Pets [GSInstantiatePoolItem, FBAlbumItem, Toggle on]", Show(output, 2));
            string page = Part(Show(output, 3), "previewController [");
            Assert.Contains("pagingText [Text \"15 - 16\"]", page);
            // The preview's name is the album and file joined by a slash, percent-encoded as %2F.
            Assert.Contains("Holidays%2Fp16.png [GSInstantiatePoolItem, FBPreviewItem]", page);
            // Without rotation, the 3:2 cut keeps 128 columns and 85 rows, as 128 / 1.5 = 85.3.
            Assert.Contains("_sprite [RawImage image 128x85]", Part(Show(output, 4), "packPreviewController ["));
            Assert.Contains("\"type\": 4", host.Data("library.json"));
            // The user's profile is reported after login, as JSON.
            string report = host.Reports().Split('\n').First(l => l.StartsWith("action=fbinfo&info="));
            // The prefix is stripped, the rest URL-unescaped and parsed as JSON, so the check
            // reads the profile's name field.
            var info = JsonDocument.Parse(Uri.UnescapeDataString(report.Substring("action=fbinfo&info=".Length))).RootElement;
            Assert.Equal("Local User", info.GetProperty("me").GetProperty("name").GetString());
        }

        [Fact]
        public void AFailedFacebookLoginSaysSo()
        {
            var host = new HostRun();
            // FB_STUB_LOGIN set to fail makes the login step fail.
            host.Environment["FB_STUB_LOGIN"] = "fail";
            string output = host.Run(InSelect, "call SelectPackMenu.OnOwnPuzzlesClick true", "wait 1", "call SelectPackMenu.OnFacebookPhotosClick", "wait 1",
                "call FBLoginPopup.OnFacebookLoginClick", "wait 1", "show");
            Assert.Contains("content [Text \"Could not connect. Please check your connection and try again.\"]", Part(Show(output, 1), "connectErrorPopup [Popup open"));
            Assert.Contains("facebookPopup [Popup, ", Show(output, 1));
            // With a failed login, no profile is reported.
            Assert.DoesNotContain("action=fbinfo", host.Reports());
        }

        [Fact]
        public void OpenedNewsAreMarkedReadAndAPackNewsOpensTheStore()
        {
            var host = new HostRun();
            // The badge is dumped first. The news popup is then opened and dumped, and a click on
            // the first item leads to the Store.
            string output = host.Run(InSelect, "show", "call SelectPackMenu.OnNewsPopupClick true", "wait 1", "show",
                "call SelectPackMenu.OnNewsItemClick 1", "wait 2", "show");
            // The badge counts the two unread items.
            Assert.Contains("notificationCount [NotificationCountIndicator]\n          text [Text \"2\"]", Part(Show(output, 1), "newsPopupButton ["));
            string news = Part(Show(output, 2), "newsPopup [");
            Assert.Contains("title [Text \"New pack: Pets\"]", news);
            Assert.Contains("title [Text \"Welcome!\"]", news);
            // Opening marks them read: the badge goes, and they stay read.
            Assert.DoesNotContain("notificationCount", news);
            // profile.json lists both ids as read after the popup opened, so the badge stays gone
            // on later runs.
            Assert.Contains("\"news_readed\": [\n  1,\n  2\n ]", host.Data("profile.json"));
            Assert.StartsWith("scene Store", Show(output, 3));
            // Item 1 is the news about the Pets pack; its click opens Pets' preview in the Store.
            Assert.Contains("packName [Text \"Pets\"]", Part(Show(output, 3), "PackPreviewStore ["));
        }

        [Fact]
        public void ACategoryNewsOpensThatCategoryInTheStore()
        {
            var host = new HostRun();
            string news = Path.Combine(host.ServerCopy(), "news.json");
            // The pack news in the server copy is rewritten to a category news, keeping value 2;
            // the replace only works on this exact text and line layout.
            File.WriteAllText(news, File.ReadAllText(news).Replace("\"type\": \"pack\",\n   \"value\": \"2\"", "\"type\": \"category\",\n   \"value\": \"2\""));
            string output = host.Run(InSelect, "call SelectPackMenu.OnNewsPopupClick true", "wait 1", "call SelectPackMenu.OnNewsItemClick 1", "wait 3", "show");
            // The click then selects category 2 in the Store, as the logged event shows.
            Assert.Contains("Store_Category_Selected {Category_ID: 2", output);
        }

        [Fact]
        public void DownloadsCanBePausedResumedAndCancelled()
        {
            var host = new HostRun();
            // A long pack, so that its download lasts long enough to be seen.
            string pack = Path.Combine(host.ServerCopy(), "packs", "1", "pack.json");
            // 300 entries all point at the same picture and preview, which only makes the pack
            // long.
            var pictures = string.Join(",", Enumerable.Repeat("{\"image\": \"peak.png\", \"preview\": \"peak_s.png\"}", 300));
            File.WriteAllText(pack, "{\"id\": 1, \"name\": \"Mountains\", \"icon\": \"icon.png\", \"pictures\": [" + pictures + "]}");
            // After three seconds the downloads popup is opened. The download is paused and dumped
            // twice, resumed and dumped, then cancelled, confirmed and dumped.
            string output = host.Run(InSelect, "call SelectData.DownloadPack 1", "wait 3", "call SelectPackMenu.OnDlPopupClick true", "wait 1",
                "call SelectPackMenu.OnDlPackPause DownloadItem(Clone)", "wait 1", "show", "wait 1", "show",
                "call SelectPackMenu.OnDlPackResume DownloadItem(Clone)", "wait 1", "show",
                "call SelectPackMenu.OnDlPackCancel DownloadItem(Clone)", "call SelectPackMenu.OnConfirmCancelDownload", "wait 2", "show");
            string paused = Part(Show(output, 1), "DownloadItem(Clone) [");
            Assert.Contains("text [Text \"Mountains\"]", paused);
            Assert.Contains("resumeButton", paused);
            Assert.DoesNotContain("pauseButton", paused);
            // The downloads button still counts one download while it is paused.
            Assert.Contains("text [Text \"1\"]", Part(Show(output, 1), "downloadButton ["));
            // After resuming, the item shows pause again in the third dump.
            Assert.Contains("pauseButton", Part(Show(output, 3), "DownloadItem(Clone) ["));
            Assert.Equal("", Part(Show(output, 4), "DownloadItem(Clone) ["));
            // In the fourth dump, neither the download item nor a tile for pack 1 remains.
            Assert.Equal("", Part(Show(output, 4), "1 [GSInstantiatePoolItem, PackItem"));
            // Cancelling also removes the pack's folder from the data folder.
            Assert.False(Directory.Exists(Path.Combine(host.DataPath, "packs", "1")));
        }

        [Fact]
        public void ArrivalMessagesOpenTheirTabOrPopupAndTheBackKeyClosesTheTopmost()
        {
            var host = new HostRun();
            // Play[0] to Play[2] come after each back press. Dumps: Show 1 is the first arrival, 2
            // is after escape, 3 is the progress tab, 4 is the error popup, 5 is pack 0, and 6 is
            // the own tab.
            string output = host.Run(ToSelect.Concat(new[] { "show", "key escape", "show" }).Concat(AcceptSelectTerms).Concat(new[] {
                "call Messenger.AddSceneMessage InProgressTab", "key escape", "wait 2", Play[0], Play[1], Play[2], "show",
                "call Messenger.AddSceneMessage FailedLoadGameboardPicture", "key escape", "wait 2", Play[0], Play[1], Play[2], "show",
                "key escape", "call Messenger.AddSceneMessage Pack 0", "key escape", "wait 2", Play[0], Play[1], Play[2], "show",
                "call Messenger.AddSceneMessage OwnTabFromGame", "key escape", "wait 1", "key escape", "wait 2", Play[0], Play[1], Play[2], "show" }).ToArray());
            // New terms on the first arrival; the back key leaves them open.
            Assert.Contains("body [Text \"We have updated our terms of use.\"]", Part(Show(output, 1), "terms [Popup open"));
            // The back key leaves the terms popup open.
            Assert.Contains("terms [Popup open", Show(output, 2));
            // The InProgressTab message switches to the progress tab.
            Assert.Contains("progressTabToggle [Toggle on]", Show(output, 3));
            // The FailedLoadGameboardPicture message opens the picture error popup.
            Assert.Contains("content [Text \"The picture could not be loaded.\"]", Part(Show(output, 4), "errorLoadingPicturePopup [Popup open"));
            // The back key closes the topmost first: the error popup, the pack's pictures, then goes back to Main.
            Assert.Contains("packName [Text \"Welcome\"]", Part(Show(output, 5), "PackPreview ["));
            // For OwnTabFromGame, two escapes are needed before the own tab shows.
            Assert.Contains("ownTabToggle [Toggle on]", Show(output, 6));
        }

        [Fact]
        public void APictureTileOfAnotherPackForgetsTheSaveOfTheTileItReuses()
        {
            var host = new HostRun();
            // A Wave 6x7 save of the Welcome pack's second picture; the server's default is Classic 3x4.
            host.Run(InSelect, "call SelectPackMenu.OnPackClick 0", "wait 1", "call SelectPackMenu.OnPackPreviewClick 2", "wait 1",
                "call StartGamePopup.OnWaveToggleClick", "call StartGamePopup.OnSizeClick _6x7", "call SelectPackMenu.OnPlayClick", "wait 3");
            // Pack 0 is opened and closed so its picture tiles exist, then pack 2's sixth preview
            // is opened.
            string output = host.Run(BackToSelect, new[] { "call SelectPackMenu.OnPackClick 0", "wait 1", "key escape", "wait 1",
                "call SelectData.DownloadPack 2", "wait 1", "call SelectPackMenu.OnPackClick 2", "wait 1", "call SelectPackMenu.OnPackPreviewClick 6", "wait 1", "show" });
            string popup = Part(Show(output, 1), "startGamePopup [");
            // The start popup shows the default Classic shape and 3x4 size, not the Wave 6x7 save
            // of the reused tile.
            Assert.Contains("classicShape [ToggleExtended, Toggle on]", popup);
            Assert.Contains("waveShape [ToggleExtended, Toggle off]", popup);
            Assert.Contains("_3x4 [GameboardSizeToggle, Toggle on", popup);
        }
    }
}

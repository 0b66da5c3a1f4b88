/*
 * Drives the Store scene through HostRun with scripts built from ToMain plus the Store steps. The
 * checks cover the printed scene tree, the stored settings and the pack folders on disk, and, for
 * restore, a purchase recorded through the native library's test entry point. Part cuts out the
 * block under a named node. Cutting the output at the last "scene Store" or "scene " splits a run
 * with several shows into before and after. ToStore stops with the terms popup open, and InStore
 * also accepts it; most tests start from InStore.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.HostRun;

namespace Game.Tests
{
    /// <summary>The Store scene's jobs through the host: main page, category, preview, free and paid packs, restore, downloads, gifts, offers, terms and back key.</summary>
    public class StoreTests
    {
        /// <summary>Start, consent, Main, then the Store; the first visit opens the new terms, which AcceptTerms accepts.</summary>
        static readonly string[] ToStore = ToMain.Concat(new[] { "call SceneLoader.LoadScene Store", "wait 3" }).ToArray();
        /// <summary>
        /// Confirming stores the accepted terms, and then the store's popup manager closes the
        /// popup.
        /// </summary>
        static readonly string[] AcceptTerms = { "call TermsPopup.OnConfirmClick", "call PopupManagerStore.CloseTerms" };
        static readonly string[] InStore = ToStore.Concat(AcceptTerms).ToArray();

        /// <summary>
        /// A pack counts as downloaded when its folder packs/&lt;id&gt; holds at least one *_s.png
        /// file; a missing folder or one with no such file gives false.
        /// </summary>
        static bool Downloaded(HostRun host, int pack)
        {
            string dir = Path.Combine(host.DataPath, "packs", pack.ToString());
            return Directory.Exists(dir) && Directory.GetFiles(dir, "*_s.png").Length > 0;
        }

        [Fact]
        public void MainPageShowsTheServersRowsFeaturedStripAndTabsAndAsksForPrices()
        {
            string output = new HostRun().Run(InStore, "show");
            // Part limits each check to the main page's block, so names elsewhere in the scene
            // cannot satisfy it.
            string page = Part(output, "StoreMainPage [");
            Assert.Contains("Naturex1 [", page);
            Assert.Contains("Animalsx2 [", page);
            Assert.Contains("Mountains_1 [", page);
            Assert.Contains("packName [Text \"Seaside\"]", page);
            Assert.Contains("Pets_2 [", page);
            string featured = Part(output, "featuredGridController [");
            // Three featured items, each on a line of its own that starts with a one-digit index
            // and the pool item type.
            Assert.Equal(3, Regex.Matches(featured, @"^\s+\d \[GSInstantiatePoolItem, FeaturedItem\]", RegexOptions.Multiline).Count);
            // A label is its text, then its colour: "New blue".
            Assert.Contains("imgPackTitle [Image image blue]\n            lblPackName [Text \"Pets\"]\n            lblPackLabel [Text \"New\"]", featured);
            // Mountains_1 carries the green Free label.
            Assert.Contains("labelText [Text \"Free\"]\n              label [Image image green]", Part(page, "Mountains_1 ["));
            Assert.Contains("Animals_2 [GSInstantiatePoolItem, CategoryTabItem", Part(output, "categoriesToggle ["));
            Assert.Contains("MainPageStore prices loaded", output);
        }

        [Fact]
        public void MainPageThatFailsToLoadOpensTheErrorPopup()
        {
            var host = new HostRun();
            // Without MainPageStore.json the server has no main page to answer with.
            File.Delete(Path.Combine(host.ServerCopy(), "MainPageStore.json"));
            string output = host.Run(ToStore, "show");
            Assert.Contains("failOpenStore [Popup open", output);
            Assert.Contains("content [Text \"Could not connect.", Part(output, "failOpenStore ["));
            Assert.DoesNotContain("Mountains_1", Part(output, "StoreMainPage ["));
        }

        [Fact]
        public void CategoryOpensFromItsTabAndFromAMessageByName()
        {
            // Two shows: one after the Nature tab and one after an Animals category message;
            // before holds everything up to the last Store show.
            string output = new HostRun().Run(InStore, "call StoreMenu.OnCategoryTabMainPageClick Nature_1", "wait 2", "show",
                "call Messenger.AddInstantMessage Category Animals", "wait 2", "show");
            string before = output.Substring(0, output.LastIndexOf("scene Store", StringComparison.Ordinal));
            string nature = Part(before, "CategoriesStore [");
            string animals = Part(output, "CategoriesStore [");
            // One tab on at a time: the scene's toggle group switches the others off.
            Assert.Contains("toggle [Toggle on", Part(Part(before, "categoriesToggle ["), "Nature_1 ["));
            Assert.Contains("toggle [Toggle off", Part(Part(output, "categoriesToggle ["), "Nature_1 ["));
            Assert.Contains("toggle [Toggle on", Part(Part(output, "categoriesToggle ["), "Animals_2 ["));
            Assert.Contains("Mountains_1 [", nature);
            Assert.Contains("Seaside_3 [", nature);
            // The Animals category has one row.
            Assert.Equal(1, Regex.Matches(animals, @"row_ \[").Count);
            Assert.Contains("Pets_2 [", animals);
            Assert.DoesNotContain("Mountains_1", animals);
            // The last show has no main page, because the category view replaced it.
            Assert.DoesNotContain("StoreMainPage [", output.Substring(output.LastIndexOf("scene Store", StringComparison.Ordinal)));
        }

        [Fact]
        public void PackPreviewShowsThePicturesAndFollowsThePacksState()
        {
            var host = new HostRun();
            // The buy is addressed by path to the preview's packItem; afterwards the same item
            // shows play instead of buy.
            string output = host.Run(InStore, "call StoreMenu.OnPackClick Pets_2", "wait 2", "show",
                "call StoreMenu.OnPackBuyClick PackPreviewStore/packItem", "wait 2", "show");
            string before = Part(output.Substring(0, output.LastIndexOf("scene Store", StringComparison.Ordinal)), "PackPreviewStore [");
            // Four preview pictures for Pets.
            Assert.Equal(4, Regex.Matches(before, "StorePackPreviewItem").Count);
            Assert.Contains("packName [Text \"Pets\"]", before);
            Assert.Contains("categoryName [Text \"Animals\"]", before);
            Assert.Contains("buyButton [Button]", before);
            string after = Part(output, "packItem [");
            Assert.Contains("playButton [Button]", after);
            Assert.DoesNotContain("buyButton", after);
        }

        [Fact]
        public void FreePackDownloadsAndPlayGoesToSelectWithThePack()
        {
            var host = new HostRun();
            // The fifth free pack: four downloads before it stand in for the earlier ones.
            var earlier = Enumerable.Repeat("call AchievementsManager.CheckStoreFreePackAchievements", 4);
            // Buy Mountains, reload the main page by going to a category tab and back to the main
            // category, then play the pack.
            string output = host.Run(InStore.Concat(earlier), "call StoreMenu.OnPackBuyClick Mountains_1", "wait 1", "show",
                "call StoreMenu.OnCategoryTabClick Nature_1", "wait 1", "call StoreMenu.OnMainCategoryClick", "wait 2", "show",
                "call StoreMenu.OnPackPlayClick Mountains_1", "wait 2", "show");
            // store drops the last show, which is Select; bought also drops the reloaded main
            // page, leaving the show taken right after the buy.
            string store = output.Substring(0, output.LastIndexOf("scene ", StringComparison.Ordinal));
            string bought = store.Substring(0, store.LastIndexOf("scene Store", StringComparison.Ordinal));
            Assert.Contains("playButton [Button]", Part(bought, "Mountains_1 ["));
            Assert.True(Downloaded(host, 1));
            // One download is counted; the four achievement calls above do not add to it.
            Assert.Contains("\"s_downloads_count\": 1", host.Data("settings.json"));
            Assert.DoesNotContain("Exception", output);
            // The achievement shows in the show taken right after the buy.
            Assert.Contains("title [Text \"Real Puzzler\"]", Part(bought, "AchievementAnimController ["));
            // The reloaded main page leaves the owned pack out of the featured strip.
            Assert.DoesNotContain("1 [GSInstantiatePoolItem, FeaturedItem]", Part(store, "featuredGridController ["));
            Assert.Contains("2 [GSInstantiatePoolItem, FeaturedItem]", Part(store, "featuredGridController ["));
            // Select shows Mountains in its grid and its preview, so play carried the pack over.
            Assert.Contains("packName [Text \"Mountains\"]", Part(output, "categoryGridController ["));
            Assert.Contains("packName [Text \"Mountains\"]", Part(output, "PackPreview ["));
        }

        [Fact]
        public void PaidPackBuyIsRefusedAndNothingIsCounted()
        {
            var host = new HostRun();
            // The stub store starts the purchase of Seaside, reports an error and ends it, without
            // ever reporting it bought.
            string output = host.Run(InStore, "call StoreMenu.OnPackBuyClick Seaside_3", "wait 2", "show");
            Assert.Contains("proccessor inapp callback InAppStarted", output);
            Assert.Contains("proccessor inapp callback InAppError", output);
            Assert.Contains("proccessor inapp callback InAppEnded", output);
            Assert.DoesNotContain("InAppPurchased", output);
            string seaside = Part(output, "Seaside_3 [");
            Assert.Contains("buyButton [Button]", seaside);
            Assert.DoesNotContain("playButton", seaside);
            Assert.False(Downloaded(host, 3));
            // The download counter is never written.
            Assert.DoesNotContain("s_downloads_count", host.Data("settings.json"));
        }

        /// <summary>
        /// Native entry points: the library's test hook that records a purchase, its deinitialize,
        /// and libc's setenv and unsetenv. The libc calls are used because, on Unix, .NET's
        /// Environment.SetEnvironmentVariable does not change the environment that native code
        /// reads.
        /// </summary>
        [DllImport("JalteVio.android")] static extern void upjTestSetInAppPurchased(string inapp, int purchased);
        [DllImport("JalteVio.android")] static extern void upjDeinitialize();
        [DllImport("libc")] static extern int setenv(string name, string value, int overwrite);
        [DllImport("libc")] static extern int unsetenv(string name);

        [Fact]
        public void RestoreAsksFirstThenRestoresWhatWasBought()
        {
            var host = new HostRun();
            // A purchase made before, as a store would have recorded it (the test-only entry point, on this test's data).
            string data = Environment.GetEnvironmentVariable("JALTEVIO_DATA");
            // Deinitializing before and after the hook makes the purchase go under this host's
            // data path and leaves the library uninitialised for the run.
            upjDeinitialize();
            setenv("JALTEVIO_DATA", host.DataPath, 1);
            upjTestSetInAppPurchased("inapp_pack_3", 1);
            upjDeinitialize();
            // Put the variable back as it was, unsetting it when it had no value.
            if (data == null) unsetenv("JALTEVIO_DATA"); else setenv("JALTEVIO_DATA", data, 1);
            // The first call opens the restore question, and the confirm restores.
            string output = host.Run(InStore, "call StoreMenu.OnPackRestoreClick", "wait 1", "show", "call StoreMenu.OnConfirmRestoreClick", "wait 1");
            Assert.Contains("restore [Popup open", output);
            Assert.Contains("txtRestoreTitle [Text \"", output);
            Assert.Contains("in app delegate: inapp_pack_3 state: InAppPurchased ,m: restored", output);
            // Restore marks the pack bought but downloads nothing.
            Assert.False(Downloaded(host, 3));
        }

        [Fact]
        public void DownloadPausesResumesAndCancelsFromTheDownloadsPopup()
        {
            var host = new HostRun();
            // frames 1 lets each download start before PauseDownload halts it. Pets is paused,
            // seen in the downloads popup and resumed from its item. Mountains is then started,
            // paused and cancelled with a confirm.
            string output = host.Run(InStore, "call StoreMenu.OnPackBuyClick Pets_2", "frames 1", "call StoreData.PauseDownload 2",
                "call StoreSidePopups.DownloadsClick false", "wait 3", "show",
                "call StoreMenu.OnDlPackResume downloadItem(Clone)", "wait 3", "call StoreMenu.OnPackBuyClick Mountains_1", "frames 1",
                "call StoreData.PauseDownload 1", "call StoreSidePopups.DownloadsClick false", "wait 3",
                "call StoreMenu.OnDlPackCancel downloadItem(Clone)", "wait 1", "show", "call StoreMenu.OnConfirmCancelDownload", "wait 3", "show");
            // After the split, the last three pieces are the paused show, the cancel-confirm show
            // and the final show; "scene Store" is put back so Part sees the same text as printed.
            string[] shows = output.Split(new[] { "scene Store" }, StringSplitOptions.None);
            string paused = shows[shows.Length - 3], cancelling = shows[shows.Length - 2];
            Assert.Contains("text [Text \"Pets\"]", Part("scene Store" + paused, "DownloadPopup ["));
            Assert.Contains("resumeButton", Part("scene Store" + paused, "downloadItem(Clone) ["));
            // The badge on the downloads button counts the one paused download.
            Assert.Contains("notificationCount [NotificationCountIndicator]\n        text [Text \"1\"]", Part("scene Store" + paused, "downloadButton ["));
            Assert.True(Downloaded(host, 2));
            Assert.Contains("cancelDownload [ConfirmPopup open", cancelling);
            Assert.Contains("Mountains", Part("scene Store" + cancelling, "cancelDownload ["));
            // Cancelling removes the pack folder, and the pack offers buy again.
            Assert.False(Directory.Exists(Path.Combine(host.DataPath, "packs", "1")));
            Assert.Contains("buyButton [Button]", Part(output, "Mountains_1 ["));
        }

        [Fact]
        public void DownloadThatFailsOpensTheFailedDownloadPopup()
        {
            var host = new HostRun();
            // One file of pack 2, Pets, is removed from the server so its download cannot
            // complete.
            File.Delete(Path.Combine(host.ServerCopy(), "packs", "2", "dog.png"));
            // Both downloads are paused, then only Pets is resumed, so the failure comes from its
            // missing file.
            string output = host.Run(InStore, "call StoreMenu.OnPackBuyClick Mountains_1", "frames 1", "call StoreData.PauseDownload 1",
                "call StoreMenu.OnPackBuyClick Pets_2", "frames 1", "call StoreData.PauseDownload 2",
                "call StoreSidePopups.DownloadsClick false", "wait 3", "call StoreData.ResumeDownload 2", "wait 3", "show");
            Assert.Contains("failDownload [ConfirmPopup open", output);
            Assert.Contains("content [Text \"", Part(output, "failDownload ["));
        }

        [Fact]
        public void GiftCodeListsItsPackWhichOpensAsAFreePack()
        {
            // WELCOME is the code handed to the gift popup; OnGiftPackClick 3 opens the pack it
            // lists.
            string output = new HostRun().Run(InStore, "call FacebookStorePopup.LoadGift WELCOME", "wait 2", "show",
                "call StoreMenu.OnGiftPackClick 3", "wait 2", "show");
            Assert.Contains("description [Text \"A gift for you: the Seaside pack.\"]", Part(output, "FacebookStorePopup ["));
            string pack = Part(output, "packItem [");
            Assert.Contains("packName [Text \"Seaside\"]", pack);
            Assert.Contains("priceLabel [Text \"Get\"]", pack);
            Assert.Contains("buyButton [Button]", pack);
            // A gift pack shows Get and no price animation.
            Assert.DoesNotContain("priceAnimation", pack);
        }

        [Fact]
        public void OffersWithoutPricesAreDroppedAndTheSaleClockCountsDown()
        {
            // Outside the Store too (Main here) the popup shows its texts.
            string output = new HostRun().Run(ToMain.Concat(new[] { "call OfferManager.Open summer", "wait 1", "show" }).Concat(InStore.Skip(ToMain.Length)),
                "show", "call OfferManager.Open summer", "wait 2", "show");
            Assert.Contains("lblHeader [Text \"Special offer\"]", Part(Show(output, 1), "OfferManager ["));
            Assert.Contains("Prices for Offers loaded", output);
            // Opened again, with its content already loaded, the offer asks for its prices again.
            Assert.Contains("Prices for Offers loaded", Show(output, 2));
            Assert.DoesNotContain("at OfferLayoutController", output);
            string first = output.Substring(0, output.LastIndexOf("scene Store", StringComparison.Ordinal));
            // The Store show before the reopening has no offer button and the last one has no
            // offer items: offers without prices are left out.
            Assert.DoesNotContain("offerButton", Part(first, "OfferManager ["));
            Assert.DoesNotContain("offerItem", Part(output, "OfferManager ["));
            Assert.Contains("lblLoadingOffer [Text \"Loading the offer...\"]", Part(output, "OfferManager ["));
            // The sale clock starts at 24:00:00 and may have ticked some seconds by the time of
            // the show.
            Assert.Matches(@"text \[Text ""(24:00:00|23:59:\d\d)""\]", Part(first, "Seaside_3 ["));
        }

        [Fact]
        public void TermsHoldTheBackKeyWhichThenClosesThePreviewAndLeavesForSelect()
        {
            var host = new HostRun();
            // Escape while the terms are open is held by the terms; after the preview opens, one
            // escape closes it and the next leaves the Store for Select.
            string output = host.Run(ToStore.Concat(new[] { "key escape", "wait 1" }).Concat(AcceptTerms).Concat(new[] {
                "call StoreMenu.OnPackClick Pets_2", "wait 2", "key escape", "wait 1", "show", "key escape", "wait 2", "show" }).ToArray());
            Assert.Contains("terms back button", output);
            Assert.Contains("\"s_terms_id\": 1", host.Data("settings.json"));
            string store = output.Substring(0, output.LastIndexOf("scene ", StringComparison.Ordinal));
            // The last Store show, taken before leaving, no longer holds the preview.
            Assert.DoesNotContain("PackPreviewStore [", store.Substring(store.LastIndexOf("scene Store", StringComparison.Ordinal)));
            Assert.Contains("scene Select", output);
        }

        [Fact]
        public void ServerConfigWithoutASizeLeavesTheSizeToThePlayerAndTheShapeToTheServer()
        {
            var host = new HostRun();
            string news = Path.Combine(host.ServerCopy(), "news.json");
            // Removing default_size from news.json leaves the server with no size to set.
            File.WriteAllText(news, File.ReadAllText(news).Replace("\"default_size\": 12,", ""));
            host.Run(ToMain);
            // The size type stays 0, while the shape type 1 comes from the server.
            Assert.Contains("\"s_gb_size_type\": 0", host.Data("settings.json"));
            Assert.Contains("\"s_gb_shape_type\": 1", host.Data("settings.json"));
        }
    }
}

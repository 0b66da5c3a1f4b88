/*
 * Connects the UI to the native UPJPlugin for packs, pictures, saves, news, achievements, in-app
 * purchases, settings and server content loads. Each enumeration sets the static
 * sharedDataProcessor to this instance, then calls a UPJPlugin enumerate function. That function
 * invokes a static callback once per record, and the callback appends to an instance list before
 * sharedDataProcessor is cleared. When fakeShared is set, most methods return data generated by
 * the nested UPJModule_Test or empty values instead of calling the plugin. Download state lives in
 * packInfoList, which SelectPackRequest refills, and in the static pausedDlPacks, whose entries
 * replace refreshed entries for paused packs.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System.Text;
using Facebook.Unity;

public class SharedData : MonoBehaviour {
    /// <summary>
    /// Negative pack ids for system packs; SelectPackInfo compares against SystemPackStorage to
    /// drop Daily pictures from that pack.
    /// </summary>
    public const int SystemPackTemporary = -5;
    public const int SystemPackStorage = -7;

    /// <summary>
    /// Scheme names passed as the last argument of upjContentLoad by the content loaders below.
    /// </summary>
    protected const string PackInfoScheme = "PackInfo";
    protected const string MainPageStorePackInfoScheme = "MainPageStore";
    protected const string PackListByCategoryPackInfoScheme = "PackListByCategory";
    protected const string NewsScheme = "news";
    protected const string GiftPacksScheme = "gift_packs";
    protected const string FeaturedScheme = "Featured";
    protected const string DiscountScheme = "discount";
    protected const string OfferScheme = "offer";
    protected const string StartSessionSheme = "start_session";

    #region DEBUG
    /// <summary>
    /// When set, LoadPremiumPrice returns IntPtr.Zero without a request; this is checked separately
    /// from fakeShared.
    /// </summary>
    public bool fakePremiumPrice;  
    /// <summary>
    /// Switches most methods to generated data or no-ops so the UI can run without plugin calls.
    /// </summary>
    public bool fakeShared;
    internal UPJModule_Test upjFake = new UPJModule_Test();

    /// <summary>
    /// Item counts the fake mode generates; Awake uses the pack and news counts, SaveList the
    /// progress count, and DeleteProgress lowers the progress count so the next fake SaveList
    /// yields one fewer.
    /// </summary>
    public int preloadPackCount = 11;
    public int preloadNewsCount = 1;
    public int preloadProgressCount = 15;
    /// <summary>
    /// Generator of fake records; its counters are static, so ids keep increasing across all calls
    /// and all SharedData instances for the life of the process.
    /// </summary>
    internal class UPJModule_Test {
        /// <summary>
        /// One shared System.Random serves every generator method here.
        /// </summary>
        private static System.Random rnd = new System.Random();
        private const string _chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private static int id = 1;
        private static int pId = 0;
        private static int cId = 0;


        #region RND STRING
        /// <summary>
        /// Returns size random uppercase letters; size 0 gives an empty string.
        /// </summary>
        public static string RandomString(int size) {
            char[] buffer = new char[size];

            for (int i = 0; i < size; i++) {
                buffer[i] = _chars[rnd.Next(_chars.Length)];
            }
            return new string(buffer);
        }

        /// <summary>
        /// rnd.Next's upper bound is exclusive, so (2, 3, 11) produces two words of 3 to 10 letters
        /// each, concatenated with no separator.
        /// </summary>
        public static string RandomSentence(int wordsCount, int minCharInWord, int maxCharInWord) {
            string sentence = string.Empty;
            for (int i = 0; i < wordsCount; i++) {
                sentence += RandomString(rnd.Next(minCharInWord, maxCharInWord));
            }
            return sentence;
        }

        /// <summary>
        /// About half the time returns one word of charsCount letters; otherwise splits at a random
        /// first in [0, charsCount), e.g. charsCount 8 and first 3 gives three letters, a space,
        /// then five letters; first 0 gives a leading space.
        /// </summary>
        public static string RandomName(int charsCount) {
            int nameType = rnd.Next(10) % 2 == 0 ? 1 : 2;
            if (nameType == 1) {
                return RandomString(charsCount);
            } else {
                int first = rnd.Next(0, charsCount);
                return RandomString(first) + " " + RandomString(charsCount - first);
            }
        }

        public static PackItem.PackInfo GeneratePackInfo() {
            // rndState runs 0..99; values above 20 (79 of 100) mark the pack as finished with
            // state 1, the rest get a partial state between 0 and 0.8.
            int rndState = (rnd.Next(0, 100));
            PackItem.PackInfo p = new PackItem.PackInfo() {
                icon = string.Empty,
                name = RandomSentence(2, 3, 11),
                pack_id = id,
                state = rndState > 20 ? 1 : UnityEngine.Random.Range(0f, .8f),
            };

            id++;
            return p;
        }

        public static System.Collections.Generic.List<PackPreviewItem.PictureInfo> GeneratePackInfos(int packId) {
            System.Collections.Generic.List<PackPreviewItem.PictureInfo> infos = new System.Collections.Generic.List<PackPreviewItem.PictureInfo>();
            // The picture count is packId + 1 clamped to 1..35: pack 5 gives 6 pictures, any
            // negative id gives 1, pack 100 gives 35.
            for (int i = 0; i < Mathf.Clamp(packId + 1, 1, 35); i++) {
                infos.Add(new PackPreviewItem.PictureInfo() { pictureId = i, preview = string.Empty, completed100plus = false, completedSome = false });
            }
            return infos;
        }
        #endregion

        #region CATEGORIES PACKS
        public static void FakeCategoriesPacks(System.Collections.Generic.List<PackItem.PackInfo> pacList, int preloadCount) {
            for (int i = 0; i < preloadCount; i++) {
                pacList.Add(GeneratePackInfo());
            }
        }
        #endregion

        #region PROGRESS
        public static void FakeProgressList(System.Collections.Generic.List<ProgressItem.ProgressInfo> list, int count) {
            for (int i = 0; i < count; i++) {
                list.Add(GenerateRandomProgressInfo());
            }
        }

        /// <summary>
        /// rnd.Next(1, 3) returns 1 or 2, so shape and size only ever take those two enum values.
        /// </summary>
        private static ProgressItem.ProgressInfo GenerateRandomProgressInfo() {
            ProgressItem.ProgressInfo progressInfo = new ProgressItem.ProgressInfo() {
                save_id = rnd.Next(100, 1000),
                completed = rnd.Next(1, 99),
                keyname = string.Empty,
                keyname_preview = string.Empty,
                picture_type = GameboardSettings.PictureType.Pack,
                rotation = rnd.Next() % 2 == 0 ? true : false,
                shape = (GameboardSettings.GameShape)(rnd.Next(1, 3)),
                size = (GameboardSettings.GameSize)(rnd.Next(1, 3)),
            };
            return progressInfo;
        }
        #endregion

        #region ANY CONTENT
        public static bool FakeContentState() {
            return true;
        }
        #endregion

        #region FEATURED
        /// <summary>
        /// default(IntPtr) equals IntPtr.Zero, so fake featured loads yield an empty handle.
        /// </summary>
        public static IntPtr FakeFeaturedSelect() {            
            return default(IntPtr);
        }
        #endregion

        #region NEWS
        public static NewsItem.NewsInfo GenerateNewsInfo() {
            NewsItem.NewsInfo p = new NewsItem.NewsInfo() {
                id = rnd.Next(0, 1000),
                description = RandomSentence(4,1,7),
                type = "pack",
            };
            id++;
            return p;
        }

        public static void FakeNews(System.Collections.Generic.List<NewsItem.NewsInfo> newsInfos, int preloadCount) {
            for (int i = 0; i < preloadCount; i++) {
                newsInfos.Add(GenerateNewsInfo());
            }
        }
        #endregion

        #region STORE
        /// <summary>
        /// Цикл перебора списков
        /// В первом заполняем инфо о табах-категориях
        /// В списке ячеек храним заполненные категории + случайное кол-во случайных паков
        /// </summary>
        public static void FakeStoreResp(out CategoryCellItem.CategoryCellInfo[] cellInfo, out CategoryTabItem.CategoryTabInfo[] toggleInfo, out FeaturedItem.FeaturedItemInfo[] featured,int tabsCount, int featuredCount) {
            // Tabs are generated first because FakeCellInfos builds one cell per tab, each holding
            // its tab's info.
            toggleInfo = FakeTabs(tabsCount);
            cellInfo = FakeCellInfos(toggleInfo);
            featured = FakeFeaturedInfo(featuredCount);
        }

        private static CategoryTabItem.CategoryTabInfo[] FakeTabs(int preloadCount) {
            CategoryTabItem.CategoryTabInfo[] toggleInfo = new CategoryTabItem.CategoryTabInfo[preloadCount];
            for (int i = 0; i < preloadCount; i++) {
                toggleInfo[i] = new CategoryTabItem.CategoryTabInfo() {
                    id_category = cId,
                    name_category = RandomName(rnd.Next(6, 14)),
                };                               
                cId++;
            }
            return toggleInfo;
        }

        private static CategoryCellItem.CategoryCellInfo[] FakeCellInfos(CategoryTabItem.CategoryTabInfo[] tabInfos) {
            CategoryCellItem.CategoryCellInfo[] cellInfo = new CategoryCellItem.CategoryCellInfo[tabInfos.Length];
            for (int i = 0; i < cellInfo.Length; i++) {
                cellInfo[i] = new CategoryCellItem.CategoryCellInfo();
                cellInfo[i].categoryTabInfo = tabInfos[i];
                // Each cell gets between 1 and 3 store packs.
                cellInfo[i].packInfos = FakeStorePacks(rnd.Next(1, 4));
            }
            return cellInfo;
        }

        internal static StorePackItem.StorePackInfo[] FakeStorePacks(int count) {
            StorePackItem.StorePackInfo[] pacList = new StorePackItem.StorePackInfo[count];
            for (int i = 0; i < pacList.Length; i++) {
                pacList[i] = new StorePackItem.StorePackInfo() {
                    id = pId,
                    name = RandomName(rnd.Next(4, 12)),
                    downloads = rnd.Next(100, 10000),
                    app_store_price = rnd.Next(0,2),
                    icon_pack = RandomString(10),                   
                };
                pId++;
            }
            return pacList;           
        }

        /// <summary>
        /// Builds fakeFeaturedCount entries with a placeholder image path and a random id in
        /// 1..999999.
        /// </summary>
        public static FeaturedItem.FeaturedItemInfo[] FakeFeaturedInfo(int fakeFeaturedCount) {
            FeaturedItem.FeaturedItemInfo[] info = new FeaturedItem.FeaturedItemInfo[fakeFeaturedCount];
            for (int i = 0; i < fakeFeaturedCount; i++) {
                info[i] = new FeaturedItem.FeaturedItemInfo() {
                    featured_image_path = "somePath",
                    id = UnityEngine.Random.Range(1, 1000000),
                    saleleft = UnityEngine.Random.Range(0, 1),
                };
                if (info[i].saleleft > 0) {
                    info[i].saleleft = UnityEngine.Random.Range(30, 1000);
                }           
            }
            return info;
        }
        #endregion

        #region STORE PREWIEW
        /// <summary>
        /// Returns a fixed placeholder preview with nine identical image paths and a random id in
        /// 10..99.
        /// </summary>
        public static PackPreviewStore.PackPreviewInfo FakeStorePreview() {
            PackPreviewStore.PackPreviewInfo packPreviewInfo = new PackPreviewStore.PackPreviewInfo() {
                id = rnd.Next(10, 100),
                app_store_price = rnd.Next(0, 4),
                downloads = rnd.Next(100, 10000),
                icon_pack = "123",
                name = "qwe",
                preview_image_path = new string[] { "123", "123", "123", "123", "123", "123", "123", "123", "123" },
                purchase_id = "qwe",
                labels = string.Empty,
                category_name = "Category name",
            };
            return packPreviewInfo;
        }
        #endregion
    }
    #endregion

    /// <summary>
    /// Result buffers reused on each call; the public methods return these same list objects, so a
    /// caller's reference changes when the next call refills it.
    /// </summary>
    System.Collections.Generic.List<PackPreviewItem.PictureInfo> paPictureInfos = new System.Collections.Generic.List<PackPreviewItem.PictureInfo>();
    internal System.Collections.Generic.List<PackItem.PackInfo> packInfoList = new System.Collections.Generic.List<PackItem.PackInfo>();
    System.Collections.Generic.List<ProgressItem.ProgressInfo> progressInfos = new System.Collections.Generic.List<ProgressItem.ProgressInfo>();
    System.Collections.Generic.List<int> readedNews = new List<int>();
    System.Collections.Generic.List<AchievementItem.AchievementInfo> achievementInfos = new System.Collections.Generic.List<AchievementItem.AchievementInfo>();
    System.Collections.Generic.List<PackItem.PackInfo> dlPackInfoList = new System.Collections.Generic.List<PackItem.PackInfo>();
    System.Collections.Generic.List<NewsItem.NewsInfo> newsInfoList = new System.Collections.Generic.List<NewsItem.NewsInfo>();

    #region SELECT PACK INFO
    /// <summary>
    /// The static callbacks reach the instance only through this field, so it is set right before
    /// each enumerate call and reset to null after; callbacks are expected to arrive while it is
    /// set.
    /// </summary>
    internal static SharedData sharedDataProcessor = null;

    /// <summary>
    /// MonoPInvokeCallback marks a static method as callable from native code under AOT; the
    /// integer flags are turned into bools by comparing with 1.
    /// </summary>
    [MonoPInvokeCallback(typeof(UPJPlugin.DelegateEnumeratePackPictures))]
    static void __DelegateEnumeratePackPictures(int pictureId, GameboardSettings.PictureType pictureType, string preview, int completedSome, int completed100Plus) {
        sharedDataProcessor.paPictureInfos.Add(new PackPreviewItem.PictureInfo() {
            pictureId = pictureId,
            preview = preview,
            pictureType = pictureType,
            completedSome = completedSome == 1,
            completed100plus = completed100Plus == 1
        });
    }

    /// <summary>
    /// Real mode refills paPictureInfos through the plugin callback and returns that shared list;
    /// totalCount is passed by ref but not read afterwards.
    /// </summary>
    public List<PackPreviewItem.PictureInfo> SelectPackInfo(int packId) {
        if (!fakeShared) {
            sharedDataProcessor = this;
            paPictureInfos.Clear();
            int totalCount = 0;
            UPJPlugin.upjEnumeratePackPictures(packId, __DelegateEnumeratePackPictures, ref totalCount);
            sharedDataProcessor = null;
            if (packId == SystemPackStorage) {
                // Iterates backwards so RemoveAt does not shift entries not yet visited.
                for (int i = paPictureInfos.Count - 1; i >= 0; i--) {
                    if (paPictureInfos[i].pictureType == GameboardSettings.PictureType.Daily) {
                        paPictureInfos.RemoveAt(i);
                    }
                }
            }
            return paPictureInfos;
        } else {
            // Fake mode returns a new list each call instead of the shared buffer.
            return UPJModule_Test.GeneratePackInfos(packId);
        }
    }
    #endregion

    #region SELECT PACK LIST
    [MonoPInvokeCallback(typeof(UPJPlugin.DelegateEnumeratePacks))]
    static void __DelegateEnumeratePacks(int pack_id, float state, string name, string icon, int completed, int is_new) {
        sharedDataProcessor.DelegateEnumeratePacks(pack_id, state, name, icon, completed == 1 ? true : false, is_new == 1 ? true : false);
    }

    private void DelegateEnumeratePacks(int pack_id_, float state_, string name_, string icon_, bool completed_, bool is_new) {
        packInfoList.Add(new PackItem.PackInfo() {
            pack_id = pack_id_,
            state = state_,
            name = name_,
            icon = icon_,
            completed = completed_,
            is_new = is_new,
        });
    }

    /// <summary>
    /// In fake mode this returns the list filled by Awake and trimmed by DeletePack, without a
    /// refresh.
    /// </summary>
    public List<PackItem.PackInfo> SelectPackList() {
        if (!fakeShared) {
            SelectPackRequest();
        }
        return packInfoList;
    }

    /// <summary>
    /// Refills packInfoList from the plugin, then reconciles it with pausedDlPacks. If a paused
    /// pack's refreshed entry is still unfinished (state &lt; 1), the stored paused object replaces
    /// it, so its pausedDl flag survives the refresh. If the pack has since finished, it is dropped
    /// from the paused list. Example: pack 7 paused at 0.3 and reported at 0.3 keeps the paused
    /// object; reported at 1 it is removed.
    /// </summary>
    private void SelectPackRequest() {
        sharedDataProcessor = this;
        packInfoList.Clear();
        UPJPlugin.upjEnumeratePacks(__DelegateEnumeratePacks);
        if (pausedDlPacks.Count > 0) {
            // Walks the paused list backwards so removing entry i leaves the entries still to be
            // visited at their indexes.
            for (int i = pausedDlPacks.Count - 1; i >= 0; i--) {
                for (int j = 0; j < packInfoList.Count; j++) {
                    if (pausedDlPacks[i].pack_id == packInfoList[j].pack_id) {
                        if (packInfoList[j].state < 1) {
                            packInfoList[j] = pausedDlPacks[i];
                        } else {
                            Debug.Log("remove fail pause dl pack " + pausedDlPacks[i].name);
                            // After this RemoveAt the inner loop stops, because pausedDlPacks[i]
                            // may now point at a different entry or lie past the end of the
                            // list.
                            pausedDlPacks.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }
        sharedDataProcessor = null;
    }
    #endregion
    #region PROGRESS LIST
    [MonoPInvokeCallback(typeof(UPJPlugin.DelegateEnumerateSaves))]
    static void __DelegateEnumerateSaves(string keyname, string keyname_preview, int save_id, int pictureId, float completed, int rotation, int shape, int size, GameboardSettings.PictureType picture_type) {
        sharedDataProcessor.DelegateEnumerateSaves(keyname, keyname_preview, save_id, pictureId, completed, rotation, shape, size, picture_type);
    }

    /// <summary>
    /// Any nonzero rotation counts as true; shape and size are cast straight to their enums.
    /// </summary>
    private void DelegateEnumerateSaves(string keyname, string keyname_preview, int save_id, int pictureId, float completed, int rotation, int shape, int size, GameboardSettings.PictureType picture_type) {
        progressInfos.Add(new ProgressItem.ProgressInfo() {
            save_id = save_id,
            pictureId = pictureId,
            completed = completed,
            keyname = keyname,
            keyname_preview = keyname_preview,
            picture_type = picture_type,
            rotation = rotation == 0 ? false : true,
            shape = (GameboardSettings.GameShape)shape,
            size = (GameboardSettings.GameSize)size
        });
    }

    /// <summary>
    /// The buffer is cleared in both modes, so fake mode generates a fresh preloadProgressCount
    /// records on every call.
    /// </summary>
    public List<ProgressItem.ProgressInfo> SaveList() {
        progressInfos.Clear();
        if (!fakeShared) {
            sharedDataProcessor = this;
            UPJPlugin.upjEnumerateSaves(__DelegateEnumerateSaves);
            sharedDataProcessor = null;
        } else {
            UPJModule_Test.FakeProgressList(progressInfos, preloadProgressCount);
        }
        return progressInfos;
    }

    /// <summary>
    /// Reuses the save callback and buffer; the plugin's first reported save is returned, or null
    /// when it reports none.
    /// </summary>
    public ProgressItem.ProgressInfo GetLastSave() {
        progressInfos.Clear();
        sharedDataProcessor = this;
        UPJPlugin.upjGetLastSave(__DelegateEnumerateSaves);
        sharedDataProcessor = null;
        if (progressInfos.Count > 0) {
            return progressInfos[0];
        }
        return null;
    }

    /// <summary>
    /// A null saveInfo is ignored in real mode; otherwise the save's Daily type is passed to the
    /// plugin as the third argument.
    /// </summary>
    public void DeleteProgress(ProgressItem.ProgressInfo saveInfo) {
        if (fakeShared) {
            preloadProgressCount--;
        } else {
            bool daily = false;
            if (saveInfo != null) {
                daily = saveInfo.picture_type == GameboardSettings.PictureType.Daily;
                if (daily) {
                    Debug.LogError("DELETED DAILY");
                }
                UPJPlugin.upjSaveDelete(saveInfo.save_id, false, daily);
            }
        }
    }
    #endregion

    #region OWN DELETE
    /// <summary>
    /// Removes the item's picture from the system pack by pictureId; null items and fake mode do
    /// nothing.
    /// </summary>
    public void DeleteOwn(PackPreviewItem item) {
        if (fakeShared || item == null) {
            return;
        }
        UPJPlugin.upjSyspackDeletePicture(item.pictureId);
    }
    #endregion

    #region NEWS
    [MonoPInvokeCallback(typeof(UPJPlugin.DelegateEnumerateNewsReaded))]
    static void __DelegateEnumerateNewsReaded(int newsId) {
        sharedDataProcessor.DelegateEnumerateNewsReaded(newsId);
    }

    private void DelegateEnumerateNewsReaded(int newsId) {
        readedNews.Add(newsId);
    }

    /// <summary>
    /// Fake mode returns a fresh empty list, so no news counts as read there.
    /// </summary>
    public List<int> ReadedNews() {
        if (fakeShared) {
            return new List<int>();
        }
        readedNews.Clear();
        sharedDataProcessor = this;
        UPJPlugin.upjNewsEnumerateReaded(__DelegateEnumerateNewsReaded);
        sharedDataProcessor = null;
        return readedNews;
    }

    /// <summary>
    /// Entries already flagged readed are skipped; the rest are reported to the plugin and flagged
    /// locally, so calling again with the same list sends nothing new.
    /// </summary>
    public void MarkNewsAsReaded(List<NewsItem.NewsInfo> newsInfos) {
        if (fakeShared) {
            return;
        }
        for (int i = 0; i < newsInfos.Count; i++) {
            if (newsInfos[i].readed) {
                continue;
            } else {
                UPJPlugin.upjNewsAddViewed(newsInfos[i].id, true);
                newsInfos[i].MarkAsReaded();
            }
        }
    }
    #endregion

    #region ACHIEVEMENTS NEWS
    /// <summary>
    /// The achievement's name becomes its id; isClaimed, points and level_id are not stored.
    /// </summary>
    [MonoPInvokeCallback(typeof(UPJPlugin.DelegateEnumerateAchievements))]
    static void delegateEnumerateAchievements(string name, string title, string description, int progress, int border, int isClaimed, int points, int level_id) {
        sharedDataProcessor.achievementInfos.Add(new AchievementItem.AchievementInfo() {
            id = name,
            title = title,
            description = description,
            progress = progress,
            border = border,
        });
    }

    public List<AchievementItem.AchievementInfo> GetAchievements() {
        achievementInfos.Clear();
        sharedDataProcessor = this;        
        sharedDataProcessor = null;
        return achievementInfos;
    }
    #endregion

    #region INAPP SHOP
    /// <summary>
    /// Ids are sent as one comma-joined string, e.g. ["a", "b"] becomes "a,b"; results come back
    /// through the supplied delegate.
    /// </summary>
    public static void LoadInappPrice(List<string> inappIds, UPJPlugin.DelegateInAppPricesLoaded delegateInAppPricesLoaded, bool forceReload = false) {
        string joined = string.Join(",", inappIds.ToArray());
        UPJPlugin.upjLoadInAppPrice(joined, delegateInAppPricesLoaded, forceReload);
    }

    public static string GetInAppPrice(string inappId) {
        return UPJPlugin.upjGetInAppPrice(inappId);
    }

    public static IntPtr GetInAppPriceInfo(string inapp) {
        return UPJPlugin.upjGetInAppPriceInfo(inapp);
    }

    public void RestorePurchase() {
        UPJPlugin.upjRestore();
    }

    public void InAppBuy(string purchaseId) {
        UPJPlugin.upjInAppBuy(purchaseId);
    }

    public bool InAppPurchased(string purchaseId) {
        return UPJPlugin.upjInAppPurchased(purchaseId);
    }
    #endregion
    #region PACK TEMP
    /// <summary>
    /// Adds the file at path to the system pack as a Daily picture and returns the plugin's result.
    /// </summary>
    public int AddDailyPicture(string path) {
        return UPJPlugin.upjSyspackAddPicture(path, GameboardSettings.PictureType.Daily);
    }
    #endregion
    #region PACK MANAGE
    /// <summary>
    /// Static so paused packs persist across instances and across packInfoList refreshes; it holds
    /// the same PackInfo objects that were flagged pausedDl.
    /// </summary>
    static List<PackItem.PackInfo> pausedDlPacks = new List<PackItem.PackInfo>();


    /// <summary>
    /// Uses the last '/' segment as the identity, e.g. "a/b/c" looks up "c". Split always returns
    /// at least one element, and a plugin id of 0 or below leaves the result at -1.
    /// </summary>
    public static int FindDailyPicIdByUrl(string url) {
        int pictId = -1;
        string[] splits = url.Split(new char[] { '/'});
        if (splits.Length > 0) {
            string idName = splits[splits.Length - 1];
            int id = UPJPlugin.upjSyspackIdByIdentity(idName);
            if (id > 0) {
                pictId = id;
            }
        }
        return pictId;
    }
    #endregion

    #region REPACK REQUEST
    /// <summary>
    /// Starts a download again for every pack in the current packInfoList with a negative state;
    /// the list is not refreshed first.
    /// </summary>
    public void RestartDownloads() {
        packInfoList.FindAll(pi => pi.state < 0).ForEach(pi => {
            DownloadPack(pi.pack_id);
        });
    }

    public void DownloadPack(int packId) {
        if (!fakeShared) {
            UPJPlugin.upjPackDownload(packId);
        }
    }

    /// <summary>
    /// Only an unfinished pack marked pausedDl resumes; its pause record is removed before
    /// downloading so the next SelectPackRequest does not put the stale paused object back.
    /// </summary>
    public void ResumeDownload(int packId) {
        PackItem.PackInfo pi = GetPackInfoById(packId);

        if (pi.state < 1 && pi.pausedDl) {
            pausedDlPacks.RemoveAll(pack => pack.pack_id == packId);
            DownloadPack(packId);
        } else {
            Debug.LogError("fail resume dl " + packId + " n: " + pi.name);
        }
    }

    /// <summary>
    /// Stops an unfinished pack, flags it pausedDl and stores it, so SelectPackRequest keeps
    /// showing it as paused while it stays unfinished.
    /// </summary>
    public void PauseDownload(int packId) {
        if (fakeShared) {
            return;
        }
        PackItem.PackInfo pi = GetPackInfoById(packId);        
        if (pi != null && pi.state < 1) {
            UPJPlugin.upjPackStop(packId);
            pi.pausedDl = true;
            pausedDlPacks.Add(pi);
        } else {
            Debug.Log(pi == null ? "fail stop. pi = null" : "fail stop. state" + pi.state);           
        }
    }

    /// <summary>
    /// Only unfinished packs are cancelled: the pause record is dropped, then the pack is deleted;
    /// finished packs return false.
    /// </summary>
    public bool CancelDownload(int packId) {
        PackItem.PackInfo pi = GetPackInfoById(packId);
        if (pi.state < 1) {
            pausedDlPacks.RemoveAll(p => p.pack_id == packId);
            return DeletePack(packId);
        } else {
            return false;
        }
    }

    /// <summary>
    /// Fake mode removes only the first entry with a matching id and reports whether one was found.
    /// </summary>
    public bool DeletePack(int packId) {
        if (!fakeShared) {
            if (UPJPlugin.upjPackDelete(packId)) {
                return true;
            } else {
                return false;
            }
        } else {
            for (int i = 0; i < packInfoList.Count; i++) {
                if (packId == packInfoList[i].pack_id) {
                    packInfoList.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }
    }
    #endregion REPACK REQUEST

    #region CONTENT LOAD
    /// <summary>
    /// In fake mode this fills the pack and news lists once at startup with the preload counts.
    /// </summary>
    internal virtual void Awake() {

        if (fakeShared) {
            UPJModule_Test.FakeCategoriesPacks(packInfoList, preloadPackCount);
            UPJModule_Test.FakeNews(newsInfoList, preloadNewsCount);
        }
    }

    public void ContentClearCache(IntPtr loadObject) {
    }

    /// <summary>
    /// Takes a handle returned by a ContentLoad method; the plugin fills content and stamp. Fake
    /// mode returns true and leaves both refs unchanged.
    /// </summary>
    public bool ContentState(IntPtr loadObject, ref IntPtr content, ref int stamp) {
        if (!fakeShared) {
            return UPJPlugin.upjContentState(loadObject, ref content, ref stamp);
        } else {
            return UPJModule_Test.FakeContentState();
        }
    }
    #endregion CONTENT LOAD

    internal virtual void Start() {
    }

    internal virtual void Update() {

    }

    #region REPACK UI
    /// <summary>
    /// Downloading means state in [0, 1): 0.4 is included, while 1 (finished) and negative states
    /// are excluded.
    /// </summary>
    public List<PackItem.PackInfo> GetDownloadingPackInfos() {
        dlPackInfoList.Clear();
        if (!fakeShared) {
            SelectPackRequest();
        }
        for (int i = 0; i < packInfoList.Count; i++) {
            if (packInfoList[i].state >= 0 && packInfoList[i].state < 1) {
                dlPackInfoList.Add(packInfoList[i]);
            }
        }
        return dlPackInfoList;
    }

    /// <summary>
    /// Unlike GetDownloadingPackInfos, any state below 1 counts here, negative states included.
    /// </summary>
    public bool HasUnfinishedPacks() {
        dlPackInfoList.Clear();
        if (!fakeShared) {
            SelectPackRequest();
        }
        for (int i = 0; i < packInfoList.Count; i++) {
            if (packInfoList[i].state < 1) {
                return true;
            }
        }
        return false;
    }
    #endregion Repack UI

    #region LOADERS
    /// <summary>
    /// Each loader sends a query string and scheme name to upjContentLoad and returns a handle to
    /// poll with ContentState; fake mode returns an empty handle.
    /// </summary>
    public IntPtr ContentLoadOffers() {
        if (!fakeShared) {
            return UPJPlugin.upjContentLoad("action=discount", true, DiscountScheme);
        } else {
            return UPJModule_Test.FakeFeaturedSelect();
        }
    }
    public IntPtr ContentLoadNews() {
        if (!fakeShared) {
            return UPJPlugin.upjContentLoad("action=news", true, NewsScheme);
        } else {
            return IntPtr.Zero;
        }
    }

    public IntPtr ContentLoadGiftCode(string code) {
        if (fakeShared) {
            return IntPtr.Zero;
        }
        // The code is appended verbatim as the gift_code parameter.
        return UPJPlugin.upjContentLoad("action=gift_packs&gift_code=" + code, true, GiftPacksScheme);
    }
    #endregion LOADERS

    #region Content utils
    public IntPtr ContentLoadSingleOffer(string offerId) {
        if (fakeShared) {
            return IntPtr.Zero;
        }
        return UPJPlugin.upjContentLoad("action=offer&offer_id=" + offerId, true, OfferScheme);
    }
    #endregion
    #region SETTINGS
    public static string GetAppVersion() {        
        return UPJPlugin.upjAppVersion();
    }

    public static string GetDeviceType() {
        return UPJPlugin.upjDeviceType();
    }

    /// <summary>
    /// The plugin stores unsigned values: SettingsSetInt(-1) stores 4294967295, and reading it back
    /// through this cast gives -1 again.
    /// </summary>
    public static int SettingsGetInt(string paramName, uint defaultValue = 0) {
        return (int)UPJPlugin.upjSettingsGetInt(paramName, defaultValue);
    }

    public static void SettingsSetInt(string paramName, int value) {
        UPJPlugin.upjSettingsSetInt(paramName, (uint)value);
    }

    public static bool SettingsGetBool(string paramName, bool defaultValue = false) {
        return UPJPlugin.upjSettingsGetBool(paramName, defaultValue);
    }

    public static void SettingsSetBool(string paramName, bool value) {
        UPJPlugin.upjSettingsSetBool(paramName, value);
    }

    /// <summary>
    /// String arrays and strings go through PlayerPrefsX and PlayerPrefs rather than the plugin's
    /// settings store.
    /// </summary>
    public static void SettingsSetStringArray(string key, string[] value) {
        PlayerPrefsX.SetStringArray(key, value);
    }

    public static string[] SettingsGetStringArray(string key) {        
        return PlayerPrefsX.GetStringArray(key);      
    }

    public static string SettingsGetString(string key, string defaultVal = "") {
        return PlayerPrefs.GetString(key, defaultVal);
    }

    public static void SettingsSetString(string key, string value) {
        PlayerPrefs.SetString(key, value);
    }
    #endregion

    #region PREMIUM PACKS
    public IntPtr LoadPremiumPrice() {
        if (fakePremiumPrice) {
            return IntPtr.Zero;
        }
        // Passes no scheme name, unlike the other loaders.
        return UPJPlugin.upjContentLoad("action=premium_price", true, null);
    }
    #endregion

    #region PROGRESS UTILS

    public int GetPackIdBySaveId(int id) {
        if (fakeShared) {
            return 0;
        }
        return UPJPlugin.upjSavePackId(id);
    }

    public string PicturePathById(int picId) {
        if (fakeShared) {
            return string.Empty;
        }
        return UPJPlugin.upjPictureKey(picId);
    }
    #endregion ProgressUtils


    #region UTIL
    public static int GetTimeStamp() {
        return UPJPlugin.upjGetStamp();
    }
    #endregion
    #region DEEP
    /// <summary>
    /// The returned handle is discarded, so nothing polls this request's result.
    /// </summary>
    public void DeeplinkOpened(string clickId, string linkId) {
        if (!fakeShared) {
            UPJPlugin.upjContentLoad("action=deeplink&link_type=deeplink&link_id=" + linkId + "&click_id=" + clickId, false, null);
        }
    }

    public void PushOpened(string linkId) {
        if (!fakeShared) {
            UPJPlugin.upjContentLoad("action=deeplink&link_type=push&link_id=" + linkId, false, null);
        }
    }

    #endregion
    #region DAILY
    public IntPtr ContentLoadDaily() {
        if (fakeShared) {
            return IntPtr.Zero;
        }
        // Sends the same request and scheme as ContentLoadNews and ContentLoadServerEvents.
        return UPJPlugin.upjContentLoad("action=news", true, NewsScheme);
    }

    public void SavePictureToSystemPack(int pictureId) {
        UPJPlugin.upjPictureUnTemporary(pictureId);
    }
    public void DeleteTemporaryPicture(int pictureId) {
        UPJPlugin.upjSyspackDeleteTemporaryPicture(pictureId);
    }
    #endregion DAILY

    #region UTIL
    public bool SubmitAchieve(string id) {
        return UPJPlugin.upjAchievementSubmit(id);
    }

    public void OnAppResume() {
        UPJPlugin.upjApplicationWillEnterForeground();
    }

    /// <summary>
    /// Linear search over the current packInfoList; returns the first match or null, with no
    /// refresh.
    /// </summary>
    public PackItem.PackInfo GetPackInfoById(int id) {
        for (int i = 0; i < packInfoList.Count; i++) {
            if (packInfoList[i].pack_id == id) {
                return packInfoList[i];
            }
        }
        return null;
    }


    public bool CheckAchievemntComplete(string id) {
        return UPJPlugin.upjAchievementIsCompleted(id);
    }

    public static void SendFbInfo(string info) {
        UPJPlugin.upjContentLoad("action=fbinfo&info=" + info, false, null);
    }

    public IntPtr ContentLoadServerEvents() {
        if (!fakeShared) {
            return UPJPlugin.upjContentLoad("action=news", true, NewsScheme);
        } else {
            return IntPtr.Zero;
        }
    }

    public IntPtr ContentLoadStartSession() {
        if (fakeShared) {
            return IntPtr.Zero;
        }
        return UPJPlugin.upjContentLoad("action=start_session", true, StartSessionSheme);
    }

    public void RegisterPushToken(string token) {
        UPJPlugin.upjRegisterPushToken(token);
    }

    public string GetAppIdentifier() {
        return UPJPlugin.upjGetIdentifier();
    }

    public static void StabilityLog(string name, string parameter = "") {
        // Every step is sent with the "[A] " prefix added to its name.
        UPJPlugin.stabilityManagerStep("[A] " + name, parameter);
    }

    /// <summary>
    /// A null label is ignored, and a null text is written as an empty string.
    /// </summary>
    public static void SetText(UnityEngine.UI.Text label, string text) {
        if (label != null) {            
            label.text = string.IsNullOrEmpty(text) ? string.Empty : text;
        }
    }

    public static string GetLocalizedString(string key) {        
        string localized = UPJPlugin.upjGetLocalizedString(key);
        // A missing localization is logged as an analytics event with the current view and the
        // key; the empty or null value is still returned.
        if (string.IsNullOrEmpty(localized)) {
            Advt.Intance.LogAnalyticEvent(EventNames.Text_NotLoaded, EventParameterNames.Source, EventManager.currentView, EventParameterNames.LocalizationKey, key);
        }
        return localized;
    }

    #endregion Util
}

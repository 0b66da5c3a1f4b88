/*
 * Tracks 28 puzzle achievements: it builds an id-keyed table of records from three parallel static
 * lists and marks each record locked or unlocked from SharedData. After each finished puzzle, free
 * download or purchase, it works out which achievements qualify and submits them through
 * SharedData. Per-player counters live in SharedData integer settings, so they persist between
 * calls and sessions. These counters cover sizes completed, finishes at or above several tile
 * counts, downloads and purchases. Init must run before any check method, because the checks index
 * the table by id and call through sharedData. Each check returns only the records whose
 * submission returned true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class AchievementsManager : MonoBehaviour {

    /// <summary>
    /// Holds the singleton; Awake writes it, and the Instance getter reads it and fills it only
    /// while it is null.
    /// </summary>
    private static AchievementsManager instance;

    /// <summary>
    /// Searches loaded scenes first. Only when no manager exists does it build one on a new object,
    /// and only that new component gets sharedData assigned and Init called here. A manager found
    /// in a scene therefore needs both done before any check method runs. A SharedData object must
    /// already be loaded, or Init fails when SyncAchievementsState reads through a null sharedData.
    /// </summary>
    public static AchievementsManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(AchievementsManager)) as AchievementsManager;

                if (instance == null)
                {
                    GameObject container = new GameObject("_gamemanager");
                    // Keeps the created object, and with it the achievement table, alive across
                    // scene loads.
                    DontDestroyOnLoad(container);
                    // AddComponent runs Awake right away, so instance is already this component
                    // when the next lines look it up and set it up.
                    instance = container.AddComponent<AchievementsManager>();

                    AchievementsManager gameMang = container.GetComponent<AchievementsManager>();
                    gameMang.sharedData = FindObjectOfType<SharedData>();
                    gameMang.Init();
                }
            }

            return instance;
        }
    }

    /// <summary>
    /// Each Awake overwrites the slot, so with several managers the last one awakened is what
    /// Instance returns.
    /// </summary>
    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// One record per id, in ids order, filled by Init. The dictionary below holds the same record
    /// objects keyed by id, so a progress change made through one is seen through the other.
    /// </summary>
    public List<AchievementItem.AchievementInfo> achievementList = new List<AchievementItem.AchievementInfo>();
    private Dictionary<string, AchievementItem.AchievementInfo> achievementDict = new Dictionary<string, AchievementItem.AchievementInfo>();

    /// <summary>
    /// These ids are the dictionary keys and the strings handed to SharedData for submitting and
    /// checking, so changing a value changes what SharedData is asked about.
    /// </summary>
    public const string Achivement12tiles = "12tiles";
    public const string Achivement42tiles = "42tiles";
    public const string Achivement63tiles = "63tiles";
    public const string Achivement99tiles = "99tiles";
    public const string Achivement120tiles = "120tiles";
    public const string Achivement168tiles = "168tiles";
    public const string Achivement224tiles = "224tiles";
    public const string Achivement288tiles = "288tiles";
    public const string Achivement360tiles = "360tiles";
    public const string Achivement440tiles = "440tiles";
    public const string AchivementSpeedy = "AchivementSpeedy";
    public const string AchivementSmart = "AchivementSmart";
    public const string AchivementSuperSpeed = "AchivementSuperSpeed";
    public const string AchivementSpeedChampion = "AchivementSpeedChampion";
    public const string AchivementJigsawCollectionProfessional = "AchivementJigsawCollectionProfessional";
    public const string AchivementJigsawCollectionMaster = "AchivementJigsawCollectionMaster";
    public const string AchivementCollector = "AchivementCollector";
    public const string AchivementSuperCollector = "AchivementSuperCollector";
    public const string AchivementSilverCollectionOwner = "AchivementSilverCollectionOwner";
    public const string AchivementGoldCollectionOwner = "AchivementGoldCollectionOwner";
    public const string AchivementSuperMemory = "AchivementSuperMemory";
    public const string AchivementJigsawCollectionHonorablePlayer = "AchivementJigsawCollectionHonorablePlayer";
    public const string AchivementRealPuzzler = "AchivementRealPuzzler";
    public const string AchivementInsatiablePuzzler = "AchivementInsatiablePuzzler";
    public const string AchivementRecordBreakerPuzzler = "AchivementRecordBreakerPuzzler";
    public const string AchivementN1Shopper = "AchivementN1Shopper";
    public const string AchivementHatTrick = "AchivementHatTrick";
    public const string AchivementJigsawCollectionConnoisseur = "AchivementJigsawCollectionConnoisseur";

    /// <summary>
    /// Parallel lists: index i of ids, titleVal and descVale describes one achievement. All three
    /// must keep the same order and the same length, 28 each, because Init reads them by shared
    /// index.
    /// </summary>
    static List<string> ids;
    static List<string> titleVal;
    static List<string> descVale;

    /// <summary>
    /// Runs once, before the type is first used, so the lists are ready before any instance's Init.
    /// Reordering one block without the other two pairs titles and descriptions with the wrong id.
    /// </summary>
    static AchievementsManager()
    {
        {
            List<string> l = new List<string>();
            l.Add(Achivement12tiles);
            l.Add(Achivement42tiles);
            l.Add(Achivement63tiles);
            l.Add(Achivement99tiles);
            l.Add(Achivement120tiles);
            l.Add(Achivement168tiles);
            l.Add(Achivement224tiles);
            l.Add(Achivement288tiles);
            l.Add(Achivement360tiles);
            l.Add(Achivement440tiles);
            l.Add(AchivementSpeedy);
            l.Add(AchivementSmart);
            l.Add(AchivementSuperSpeed);
            l.Add(AchivementSpeedChampion);
            l.Add(AchivementJigsawCollectionProfessional);
            l.Add(AchivementJigsawCollectionMaster);
            l.Add(AchivementCollector);
            l.Add(AchivementSuperCollector);
            l.Add(AchivementSilverCollectionOwner);
            l.Add(AchivementGoldCollectionOwner);
            l.Add(AchivementSuperMemory);
            l.Add(AchivementJigsawCollectionHonorablePlayer);
            l.Add(AchivementRealPuzzler);
            l.Add(AchivementInsatiablePuzzler);
            l.Add(AchivementRecordBreakerPuzzler);
            l.Add(AchivementN1Shopper);
            l.Add(AchivementHatTrick);
            l.Add(AchivementJigsawCollectionConnoisseur);
            ids = l;
        }

        {
            List<string> l = new List<string>();
            l.Add("12 tiles");
            l.Add("42 tiles");
            l.Add("63 tiles");
            l.Add("99 tiles");
            l.Add("120 tiles");
            l.Add("168 tiles");
            l.Add("224 tiles");
            l.Add("288 tiles");
            l.Add("360 tiles");
            l.Add("440 tiles");
            l.Add("Speedy");
            l.Add("Smart");
            l.Add("Super Speed");
            l.Add("Speed Champion");
            l.Add("Jigsaw Collection Professional");
            l.Add("Jigsaw Collection Master");
            l.Add("Collector");
            l.Add("Super Collector");
            l.Add("Silver Collection Owner");
            l.Add("Gold Collection Owner");
            l.Add("Super Memory");
            l.Add("Jigsaw Collection Honorable Player");
            l.Add("Real Puzzler");
            l.Add("Insatiable Puzzler");
            l.Add("Record Breaker Puzzler");
            l.Add("#1 Shopper");
            l.Add("Hat Trick");
            l.Add("Jigsaw Collection Connoisseur");
            titleVal = l;
        }

        {
            List<string> l = new List<string>();
            l.Add("Complete a puzzle of 12 tiles");
            l.Add("Complete a puzzle of 42 tiles");
            l.Add("Complete a puzzle of 63 tiles");
            l.Add("Complete a puzzle of 99 tiles");
            l.Add("Complete a puzzle of 120 tiles");
            l.Add("Complete a puzzle of 168 tiles");
            l.Add("Complete a puzzle of 224 tiles");
            l.Add("Complete a puzzle of 288 tiles");
            l.Add("Complete a puzzle of 360 tiles");
            l.Add("Complete a puzzle of 440 tiles");
            // The time limits written here equal the second thresholds used by the check method:
            // 20, 150, 510 and 1320 seconds.
            l.Add("Complete a picture in less than 20 seconds (12+ tiles)");
            l.Add("Complete a picture in less than 2 min 30 sec (63+ tiles)");
            l.Add("Complete a picture in less than 8 min 30 sec (120+ tiles)");
            l.Add("Complete a picture in less than 22 minutes (224+ tiles)");
            l.Add("Complete a picture with tile rotation (63+ tiles)");
            l.Add("Complete a picture with tile rotation (168+ tiles)");
            // These counts and tile minimums are the thresholds compared in the check methods;
            // "all sizes" means CompleteSizes reaching 10.
            l.Add("Complete 5 pictures (224+ tiles)");
            l.Add("Complete 10 pictures (120+ tiles)");
            l.Add("Complete 20 pictures (99+ tiles)");
            l.Add("Complete 50 pictures (42+ tiles)");
            l.Add("Complete a picture without peeking (120+ tiles)");
            l.Add("Complete picture of all sizes.");
            l.Add("Download 5 free packs from the Store");
            l.Add("Download 10 free packs from the Store");
            l.Add("Download 15 free packs from the Store");
            l.Add("Buy one pack in the Store");
            l.Add("Buy 3 packs in the Store");
            l.Add("Buy 5 packs in the Store");
            descVale = l;
        }
    }

    /// <summary>
    /// Source of submission, completion state and persistent settings; the Instance getter fills it
    /// only for a manager it creates.
    /// </summary>
    public SharedData sharedData;

    /// <summary>
    /// Builds each record with progress 0 and border 1, indexes it by id, then pulls the unlocked
    /// state from SharedData. Run it once per instance: a second call appends 28 more records, and
    /// Dictionary.Add throws on the first repeated id.
    /// </summary>
    public void Init()
    {
        for (int i = 0; i < ids.Count; i++)
        {
            achievementList.Add(new AchievementItem.AchievementInfo()
            {
                id = ids[i],
                title = titleVal[i],
                description = descVale[i],
                progress = 0,//0 if not unlocked, 1 if unlocked.
                border = 1//Amount of progress that is required to unlock achievement
            });
        }
        // Assumes achievementList was empty before the loop above, so index j is the record just
        // built for ids[j].
        for (int j = 0; j < ids.Count; j++)
        {
            achievementDict.Add(ids[j], achievementList[j]);
        }
        SyncAchievementsState();
    }

    /// <summary>
    /// Every unlock in this class goes through here, and a record joins a result list only when
    /// this returns true; what true means is left to SharedData.SubmitAchieve.
    /// </summary>
    private bool Submit(string id)
    {
        return sharedData. SubmitAchieve(id);
    }

    /// <summary>
    /// Rewrites every record's progress to 1 or 0 from SharedData, so it can be run again to
    /// refresh the table without rebuilding it.
    /// </summary>
    public void SyncAchievementsState()
    {
        foreach (KeyValuePair<string, AchievementItem.AchievementInfo> entry in achievementDict)
        {
            entry.Value.progress = sharedData.CheckAchievemntComplete(entry.Key) ? 1 : 0;
        }
    }

    /// <summary>
    /// Counter of sizes whose tile achievement submission returned true; there are ten size cases,
    /// and reaching 10 qualifies Honorable Player.
    /// </summary>
    static int CompleteSizes
    {
        get
        {
            return SharedData.SettingsGetInt("completeSizes", 0);
        }
        set
        {
            SharedData.SettingsSetInt("completeSizes", value);
        }
    }

    /// <summary>
    /// Each counter reads and writes a SharedData integer setting, with 0 passed as the default. A
    /// prefix ++ reads the stored value, stores one more and yields it; e.g. stored 4 gives c = 5
    /// and persists 5.
    /// </summary>
    static int Complete5x224
    {
        get
        {
            return SharedData.SettingsGetInt("complete244", 0);
        }
        set
        {
            SharedData.SettingsSetInt("complete244", value);
        }
    }

    static int Complete10x120
    {
        get
        {
            return SharedData.SettingsGetInt("complete120", 0);
        }
        set
        {
            SharedData.SettingsSetInt("complete120", value);
        }
    }

    static int Complete20x99
    {
        get
        {
            return SharedData.SettingsGetInt("complete99", 0);
        }
        set
        {
            SharedData.SettingsSetInt("complete99", value);
        }
    }

    static int Complete50x42
    {
        get
        {
            return SharedData.SettingsGetInt("complete50", 0);
        }
        set
        {
            SharedData.SettingsSetInt("complete50", value);
        }
    }

    /// <summary>
    /// Call once per finished puzzle: size and rotation come from GameboardSettings.Config, while
    /// the gameboard supplies only finish time and peek. The first switch covers per-size tile,
    /// speed and rotation achievements, and the later switches raise cumulative counters. Example:
    /// a 14x16 finish in 1000 s with rotation submits 224tiles, SpeedChampion (1000 &lt; 1320),
    /// Professional and Master. It also moves Complete5x224 from, say, 4 to 5, so SuperCollector is
    /// submitted too.
    /// </summary>
    public List<AchievementItem.AchievementInfo> CheckGamescreenForCompletedAchievements(Gameboard gameboard)
    {
        List<AchievementItem.AchievementInfo> result = new List<AchievementItem.AchievementInfo>();
        // A size with no case here gets no size-specific submissions, but the later checks still
        // run.
        switch (GameboardSettings.Config.ActiveGameSize)
        {
            case GameboardSettings.GameSize._3x4:
                if (Submit(Achivement12tiles))
                {
                    // Counted only when the submission returns true, not on every finish at this
                    // size.
                    CompleteSizes++;
                    result.Add(achievementDict[Achivement12tiles]);
                }
                // && short-circuits, so Submit runs only under the limit; e.g. 19 s submits
                // Speedy, while exactly 20 s does not.
                if (gameboard.CompleteTimeSeconds < 20 && Submit(AchivementSpeedy))
                {
                    result.Add(achievementDict[AchivementSpeedy]);
                }
                break;
            case GameboardSettings.GameSize._6x7:
                if (Submit(Achivement42tiles))
                {
                    CompleteSizes++;
                    result.Add(achievementDict[Achivement42tiles]);
                }
                break;
            case GameboardSettings.GameSize._7x9:
                if (Submit(Achivement63tiles))
                {
                    CompleteSizes++;
                    result.Add(achievementDict[Achivement63tiles]);
                }
                // 150 s is the 2 min 30 sec in the Smart description; a time of 149 s qualifies.
                if (gameboard.CompleteTimeSeconds < 150 && Submit(AchivementSmart))
                {
                    result.Add(achievementDict[AchivementSmart]);
                }
                // Professional is tried at every size from 7x9 up when rotation is on, and Master
                // also from 12x14 up, so one finish can return both.
                if (GameboardSettings.Config.ActiveRotation && Submit(AchivementJigsawCollectionProfessional))
                {
                    result.Add(achievementDict[AchivementJigsawCollectionProfessional]);
                }
                break;
            case GameboardSettings.GameSize._9x11:
                if (Submit(Achivement99tiles))
                {
                    CompleteSizes++;
                    result.Add(achievementDict[Achivement99tiles]);
                }
                if (GameboardSettings.Config.ActiveRotation && Submit(AchivementJigsawCollectionProfessional))
                {
                    result.Add(achievementDict[AchivementJigsawCollectionProfessional]);
                }
                break;
            case GameboardSettings.GameSize._10x12:  
                if (Submit(Achivement120tiles))
                {
                    CompleteSizes++;
                    result.Add(achievementDict[Achivement120tiles]);
                }
                if (gameboard.CompleteTimeSeconds < 510 && Submit(AchivementSuperSpeed))
                {
                    result.Add(achievementDict[AchivementSuperSpeed]);
                }
                if (GameboardSettings.Config.ActiveRotation && Submit(AchivementJigsawCollectionProfessional))
                {
                    result.Add(achievementDict[AchivementJigsawCollectionProfessional]);
                }
                break;
            case GameboardSettings.GameSize._12x14:
                if (Submit(Achivement168tiles))
                {
                    CompleteSizes++;
                    result.Add(achievementDict[Achivement168tiles]);
                }
                if (GameboardSettings.Config.ActiveRotation && Submit(AchivementJigsawCollectionProfessional))
                {
                    result.Add(achievementDict[AchivementJigsawCollectionProfessional]);
                }
                // Master needs rotation and at least 168 tiles; 7x9 to 10x12 with rotation can
                // give only Professional.
                if (GameboardSettings.Config.ActiveRotation && Submit(AchivementJigsawCollectionMaster))
                {
                    result.Add(achievementDict[AchivementJigsawCollectionMaster]);
                }
                break;
            case GameboardSettings.GameSize._14x16:
                if (Submit(Achivement224tiles))
                {
                    CompleteSizes++;
                    result.Add(achievementDict[Achivement224tiles]);
                }
                if (gameboard.CompleteTimeSeconds < 1320 && Submit(AchivementSpeedChampion))
                {
                    result.Add(achievementDict[AchivementSpeedChampion]);
                }
                if (GameboardSettings.Config.ActiveRotation && Submit(AchivementJigsawCollectionProfessional))
                {
                    result.Add(achievementDict[AchivementJigsawCollectionProfessional]);
                }
                if (GameboardSettings.Config.ActiveRotation && Submit(AchivementJigsawCollectionMaster))
                {
                    result.Add(achievementDict[AchivementJigsawCollectionMaster]);
                }
                {
                    // Rises on every finish at 224 tiles or more, whether or not the size
                    // achievement was new. From the 5th such finish on, SuperCollector is
                    // submitted again each time.
                    int c = ++Complete5x224;
                    if (c >= 5 && Submit(AchivementSuperCollector))
                    {
                        result.Add(achievementDict[AchivementSuperCollector]);
                    }
                }
                break;
            case GameboardSettings.GameSize._16x18:
                if (Submit(Achivement288tiles))
                {
                    CompleteSizes++;
                    result.Add(achievementDict[Achivement288tiles]);
                }
                if (GameboardSettings.Config.ActiveRotation && Submit(AchivementJigsawCollectionProfessional))
                {
                    result.Add(achievementDict[AchivementJigsawCollectionProfessional]);
                }
                if (GameboardSettings.Config.ActiveRotation && Submit(AchivementJigsawCollectionMaster))
                {
                    result.Add(achievementDict[AchivementJigsawCollectionMaster]);
                }
                {
                    int c = ++Complete5x224;
                    if (c >= 5 && Submit(AchivementSuperCollector))
                    {
                        result.Add(achievementDict[AchivementSuperCollector]);
                    }
                }
                break;
            case GameboardSettings.GameSize._18x20:
                if (Submit(Achivement360tiles))
                {
                    CompleteSizes++;
                    result.Add(achievementDict[Achivement360tiles]);
                }
                if (GameboardSettings.Config.ActiveRotation && Submit(AchivementJigsawCollectionProfessional))
                {
                    result.Add(achievementDict[AchivementJigsawCollectionProfessional]);
                }
                if (GameboardSettings.Config.ActiveRotation && Submit(AchivementJigsawCollectionMaster))
                {
                    result.Add(achievementDict[AchivementJigsawCollectionMaster]);
                }
                {
                    int c = ++Complete5x224;
                    if (c >= 5 && Submit(AchivementSuperCollector))
                    {
                        result.Add(achievementDict[AchivementSuperCollector]);
                    }
                }
                break;
            case GameboardSettings.GameSize._20x22:
                if (Submit(Achivement440tiles))
                {
                    CompleteSizes++;
                    result.Add(achievementDict[Achivement440tiles]);
                }
                if (GameboardSettings.Config.ActiveRotation && Submit(AchivementJigsawCollectionProfessional))
                {
                    result.Add(achievementDict[AchivementJigsawCollectionProfessional]);
                }
                if (GameboardSettings.Config.ActiveRotation && Submit(AchivementJigsawCollectionMaster))
                {
                    result.Add(achievementDict[AchivementJigsawCollectionMaster]);
                }
                {
                    int c = ++Complete5x224;
                    if (c >= 5 && Submit(AchivementSuperCollector))
                    {
                        result.Add(achievementDict[AchivementSuperCollector]);
                    }
                }
                break;
        }
        // Checked after every finish of any size, once ten sizes have been counted.
        if (CompleteSizes >= 10 && Submit(AchivementJigsawCollectionHonorablePlayer))
        {
            result.Add(achievementDict[AchivementJigsawCollectionHonorablePlayer]);
        }
        // Each of these switches lists every size at or above a tile minimum (120, 99, 42), so one
        // finish raises each counter it qualifies for. E.g. 12x14 (168 tiles) raises
        // Complete10x120, Complete20x99 and Complete50x42, while 3x4 raises none.
        switch (GameboardSettings.Config.ActiveGameSize)
        {
            case GameboardSettings.GameSize._10x12:
            case GameboardSettings.GameSize._12x14:
            case GameboardSettings.GameSize._14x16:
            case GameboardSettings.GameSize._16x18:
            case GameboardSettings.GameSize._18x20:
            case GameboardSettings.GameSize._20x22:
                {
                    // Every finish from 10x12 up counts, and the 10th and each later one submit
                    // Collector.
                    int c = ++Complete10x120;
                    if (c >= 10 && Submit(AchivementCollector))
                    {
                        result.Add(achievementDict[AchivementCollector]);
                    }
                }
                break;
        }
        switch (GameboardSettings.Config.ActiveGameSize)
        {
            case GameboardSettings.GameSize._9x11:
            case GameboardSettings.GameSize._10x12:
            case GameboardSettings.GameSize._12x14:
            case GameboardSettings.GameSize._14x16:
            case GameboardSettings.GameSize._16x18:
            case GameboardSettings.GameSize._18x20:
            case GameboardSettings.GameSize._20x22:
                {
                    int c = ++Complete20x99;
                    if (c >= 20 && Submit(AchivementSilverCollectionOwner))
                    {
                        result.Add(achievementDict[AchivementSilverCollectionOwner]);
                    }
                }
                break;
        }
        switch (GameboardSettings.Config.ActiveGameSize)
        {
            case GameboardSettings.GameSize._6x7:
            case GameboardSettings.GameSize._7x9:
            case GameboardSettings.GameSize._9x11:
            case GameboardSettings.GameSize._10x12:
            case GameboardSettings.GameSize._12x14:
            case GameboardSettings.GameSize._14x16:
            case GameboardSettings.GameSize._16x18:
            case GameboardSettings.GameSize._18x20:
            case GameboardSettings.GameSize._20x22:
                {
                    // Every finish from 6x7 up counts, so 42 tiles is the smallest size toward
                    // Gold Collection Owner at 50 finishes.
                    int c = ++Complete50x42;
                    if (c >= 50 && Submit(AchivementGoldCollectionOwner))
                    {
                        result.Add(achievementDict[AchivementGoldCollectionOwner]);
                    }
                }
                break;
        }
        // SuperMemory is tried only from 120 tiles up, matching its description.
        switch (GameboardSettings.Config.ActiveGameSize)
        {
            case GameboardSettings.GameSize._10x12:
            case GameboardSettings.GameSize._12x14:
            case GameboardSettings.GameSize._14x16:
            case GameboardSettings.GameSize._16x18:
            case GameboardSettings.GameSize._18x20:
            case GameboardSettings.GameSize._20x22:
                // Only when the preview was never opened (no peeking).
                if (!gameboard.peek && Submit(AchivementSuperMemory))
                {
                    result.Add(achievementDict[AchivementSuperMemory]);
                }
                break;
        }
        // May be empty; no id appears twice, because each id is submitted at most once per call.
        return result;
    }

    /// <summary>
    /// Persistent count of free pack downloads, raised by one on each
    /// CheckStoreFreePackAchievements call.
    /// </summary>
    static int FreePacksDownloaded
    {
        get
        {
            return SharedData.SettingsGetInt("freePacksDlCount", 0);
        }
        set
        {
            SharedData.SettingsSetInt("freePacksDlCount", value);
        }
    }

    static int BuyPacksCount
    {
        get
        {
            return SharedData.SettingsGetInt("buyPacksCount", 0);
        }
        set
        {
            SharedData.SettingsSetInt("buyPacksCount", value);
        }
    }

    /// <summary>
    /// Call once per free pack download; the 5th, 10th and 15th unlock the download achievements,
    /// with the same retry rule as CheckStoreBuyPackAchievements.
    /// </summary>
    public List<AchievementItem.AchievementInfo> CheckStoreFreePackAchievements()
    {
        List<AchievementItem.AchievementInfo> result = new List<AchievementItem.AchievementInfo>();
        // The counter is stored before the cutoff, so it keeps rising past 15. Those calls submit
        // nothing, because all three thresholds lie behind them.
        int dlCount = ++FreePacksDownloaded;
        if (dlCount > 15)
        {
            return result;
        }
        // Lower thresholds are tried again on later calls: at count 12, both RealPuzzler and
        // InsatiablePuzzler are submitted, and each is returned only if its submission returns
        // true.
        if (dlCount >= 5 && Submit(AchivementRealPuzzler))
        {
            result.Add(achievementDict[AchivementRealPuzzler]);
        }
        if (dlCount >= 10 && Submit(AchivementInsatiablePuzzler))
        {
            result.Add(achievementDict[AchivementInsatiablePuzzler]);
        }
        if (dlCount >= 15 && Submit(AchivementRecordBreakerPuzzler))
        {
            result.Add(achievementDict[AchivementRecordBreakerPuzzler]);
        }
        return result;
    }

    /// <summary>
    /// Call once per purchase; same shape as the free-pack check, with thresholds 1, 3 and 5 and no
    /// submissions after 5. E.g. the 4th purchase submits N1Shopper and HatTrick but not
    /// Connoisseur.
    /// </summary>
    public List<AchievementItem.AchievementInfo> CheckStoreBuyPackAchievements()
    {
        List<AchievementItem.AchievementInfo> result = new List<AchievementItem.AchievementInfo>();
        // Saved before the cutoff test, so the count keeps growing after the 5th purchase.
        int buyCount = ++BuyPacksCount;
        if (buyCount > 5)
        {
            return result;
        }
        if (buyCount >= 1 && Submit(AchivementN1Shopper))
        {
            result.Add(achievementDict[AchivementN1Shopper]);
        }
        if (buyCount >= 3 && Submit(AchivementHatTrick))
        {
            Debug.Log("buyC " + buyCount + " id=AchivementHatTrick");
            result.Add(achievementDict[AchivementHatTrick]);
        }
        if (buyCount >= 5 && Submit(AchivementJigsawCollectionConnoisseur))
        {
            result.Add(achievementDict[AchivementJigsawCollectionConnoisseur]);
        }
        return result;
    }
}

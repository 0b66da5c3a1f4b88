/*
 * Drives the pack selection screen. On Start it records the panel's resting anchored position,
 * asks selectData to begin loading featured content and the daily puzzle, and fills the localized
 * labels. Each load gives back a handle kept in featuredObject or dailyLoadObject. Update polls
 * both handles every frame through selectData.ContentState, and zeroes a handle as soon as it
 * reports finished, so each result is used once. Finished featured data is trimmed to a limit and
 * stripped of packs selectData already lists, then shown with the open animation; a finished daily
 * item goes to categoryGridController.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CategoriesSelectPack : MonoBehaviour
{
    public bool fakeFeatured;
    public bool fakeDaily;
    /// <summary>
    /// Captured in Start; Open writes it back, while Close moves the panel to closedPosition
    /// instead.
    /// </summary>
    private Vector2 initPosition;
    private RectTransform rectTransform;

    [SerializeField]
    private CategoryGridController categoryGridController;

    [SerializeField]
    private FeaturedCategories featuredSection;

    /// <summary>
    /// The filtered list last shown in the featured section; null until a featured load finishes,
    /// and GetFeaturedPosition searches it.
    /// </summary>
    private FeaturedItem.FeaturedItemInfo[] featuredInfo;

    [SerializeField]
    private SelectData selectData;
    public Vector2 closedPosition = new Vector2(2000, 0);

    [SerializeField]
    private Text CategoriesHelpPackText;

    [SerializeField]
    private Text CategoriesHelpAllText;

	/// <summary>
	/// A non-zero handle means a featured load is pending and Update keeps polling it; zero stops
	/// polling.
	/// </summary>
	private System.IntPtr featuredObject;
	/// <summary>
	/// Same polling rule as featuredObject, for the daily puzzle request.
	/// </summary>
	private System.IntPtr dailyLoadObject;

    public int fakeFeaturedCount = 1;

    [SerializeField]
    private Text HelpProgressButtonText;

    [SerializeField]
    private Text HelpOwnButtonText;

    [SerializeField]
    private Text HelpStoreButtonText;

    private void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        // Open depends on this value, so Open is only usable after Start has run.
        initPosition = rectTransform.anchoredPosition;
		LoadFeaturingSection();
        LoadDailyPuzzle();
        SetLocalizedTexts();
    }

    void LoadDailyPuzzle()
    {
        // With fakeDaily no request is sent at all; the coroutine later sets a non-zero handle
        // that starts polling.
        if (fakeDaily)
        {
            StartCoroutine(FakeDailyDelay());
        }
        else
        {
            dailyLoadObject = selectData.ContentLoadDaily();
        }
    }

    IEnumerator FakeDailyDelay()
    {
        yield return new WaitForSeconds(5);

        // Any non-zero value makes CheckDailyLoadingState pass this handle to ContentState on the
        // next frames.
        dailyLoadObject = new System.IntPtr(2);
    }

    private void Update()
    {
        CheckFeaturingLoadingState();
        CheckDailyLoadingState();
    }

    private void CheckDailyLoadingState()
    {
        if (dailyLoadObject != System.IntPtr.Zero)
        {
            var jState = System.IntPtr.Zero;
            var featuringState = 0;
            
            // A true result is treated as finished: the handle is cleared first, so a bad or empty
            // result below is not polled again.
            if (selectData.ContentState(dailyLoadObject, ref jState, ref featuringState))
            {
                dailyLoadObject = System.IntPtr.Zero;

                if (fakeDaily)
                {
                    var dailyInfo = new DailyInfo()
                    {
                        pathPreview = @"/wp/normal/underwater_1/underwater_1_icon.jpg",
                        pathFull = @"/wp/normal/beach_1/beach_1_12_898x745.jpg",
                    };
                }
                else if (jState != System.IntPtr.Zero)
                {
                    // Reached only when jState is non-zero; a parsed item of null adds nothing to
                    // the grid and only logs.
                    LORRONEXJson jDailtItem = new LORRONEXJson(jState);
                    DailyInfo item = RequestData.ParseDaily(jDailtItem);
                    if (item != null)
                    {
                        // The grid re-orders its content so the daily item sits before every pack
                        // tile.
                        categoryGridController.AddDailyItem(item);
                    }
                    else
                    {
                        Debug.Log("no daily item");
                    }
                }
            }
        }
    }

    private void LoadFeaturingSection()
    {
		// The real request is sent even with fakeFeatured set; the coroutine then overwrites this
		// handle after its delay.
		featuredObject = selectData.LoadFeaturedSelectPack();

        if(fakeFeatured)
        {
            StartCoroutine(FakeDelayFeaturing());
        }
    }

    IEnumerator FakeDelayFeaturing()
    {
        yield return new WaitForSeconds(2);

        // Overwrites whatever handle LoadFeaturingSection stored, so polling continues with this
        // value.
        featuredObject = new System.IntPtr(1);
    }

    void CheckFeaturingLoadingState()
    {
		if (featuredObject != System.IntPtr.Zero)
		{
			var jState = System.IntPtr.Zero;
			var featuringState = 0;
			
			if (selectData.ContentState(featuredObject, ref jState, ref featuringState))
			{
				featuredObject = System.IntPtr.Zero;

                // With fakeFeatured the items come from FakeFeaturedInfo rather than parsing
                // jFeatured, but the settings object is still read from jState.
                if (fakeFeatured || (jState != System.IntPtr.Zero))
				{
                    LORRONEXJson jFeatured = new LORRONEXJson(jState)["featured"];
                    LORRONEXJson jFeaturedSettings = new LORRONEXJson(jState)["featured_settings"];
					// featuringState, filled by ContentState, is passed on to the parser along
					// with the item list.
					featuredInfo = FilterFeatured(fakeFeatured ? selectData.FakeFeaturedInfo() : RequestData.ParseFeaturedContentJson(jFeatured, featuringState), jFeaturedSettings);
					// An empty filtered list leaves the featured section unset and its open
					// animation unplayed.
					if (featuredInfo.Length > 0)
					{
                        featuredSection.SetFeaturedContent(featuredInfo);

                        OpenFeatured();
					}
				}
			}
		}
	}

    /// <summary>
    /// Returns at most GeneralSettings.FeaturedLimit items, in their original order, keeping only
    /// those whose id has no entry from selectData.GetPackInfoById. Example: items 1 to 5, limit 3,
    /// ids 2 and 4 known: 1 is kept, 2 skipped, 3 kept, 4 skipped, 5 kept, giving 1, 3, 5.
    /// </summary>
    FeaturedItem.FeaturedItemInfo[] FilterFeatured(FeaturedItem.FeaturedItemInfo[] featuredItems, LORRONEXJson jFeaturedSettings)
    {
        // Any exception while reading the settings is swallowed, so the previously stored
        // FeaturedLimit stays in force.
        try
        {
            if (!jFeaturedSettings.isNull)
            {
                if (!jFeaturedSettings["limit"].isNull)
                {
                    // The limit is written to GeneralSettings, so it also holds for later calls.
                    GeneralSettings.FeaturedLimit = jFeaturedSettings["limit"].asInt;
                }
            }
        }  
        catch
        {
            
        }

        // The smaller of the item count and the limit.
        int count = featuredItems.Length < GeneralSettings.FeaturedLimit ? featuredItems.Length : GeneralSettings.FeaturedLimit;

        selectData.SelectPackList();

        List<FeaturedItem.FeaturedItemInfo> featuredFilteredList = new List<FeaturedItem.FeaturedItemInfo>();
        // Stops at count kept items or the end of the input, so many known packs can leave fewer
        // than count.
        for (int i = 0; i < featuredItems.Length && featuredFilteredList.Count < count; ++i)
        {
            var item = featuredItems[i];
            var pack = selectData.GetPackInfoById(item.id);
            if (pack == null)
            {
                featuredFilteredList.Add(item);
            }
        }
        return featuredFilteredList.ToArray();
    }

    public void Open()
    {
        EventManager.ViewChanged("Select");

        Advt.Intance.LogAnalyticEvent(
            EventNames.Screen_Select_Opened,
            EventParameterNames.Source, EventManager.lastView);

        // Needs rectTransform, which is only set in Start.
        rectTransform.anchoredPosition = initPosition;
    }

    public void Close()
    {
        rectTransform.anchoredPosition = closedPosition;
    }

    public void OpenFeatured()
    {
        PlayOpenAnimation();
    }

    public int GetFeaturedPosition(int packId)
    {
        // Returns the zero-based index of packId in the shown featured list, or -1 when packId is
        // not positive, nothing has loaded, or the id is absent.
        if (packId > 0 && featuredInfo != null)
        {
            for (int i = 0; i < featuredInfo.Length; ++i)
            {
                if (featuredInfo[i].id == packId)
                {
                    return i;
                }
            }
        }
        return -1;
    }

    public void CloseFeatured()
    {
        PlayCloseAnimation();
    }

    private void PlayOpenAnimation()
    {
        GetComponent<Animation>().Play("sfo");
    }

    private void PlayCloseAnimation()
    {
        GetComponent<Animation>().Play("sfc");
    }

    public void ScrollToFailedPacks()
    {
        categoryGridController.ScrollToFailedPacks();
    }

    public void SetLocalizedTexts()
    {
        // Re-reads all five labels from SharedData; Start calls it once and later calls refresh
        // the same labels.
        CategoriesHelpPackText.text = SharedData.GetLocalizedString(LocalizationKeys.SelectCategoriesHelpPack);
        CategoriesHelpAllText.text = SharedData.GetLocalizedString(LocalizationKeys.SelectCategoriesHelpAll);
        HelpProgressButtonText.text = SharedData.GetLocalizedString(LocalizationKeys.SelectPackInProgressHint);
        HelpOwnButtonText.text = SharedData.GetLocalizedString(LocalizationKeys.SelectPackOwnPuzzlesHint);
        HelpStoreButtonText.text = SharedData.GetLocalizedString(LocalizationKeys.SelectPackStoreHint);
    }
}

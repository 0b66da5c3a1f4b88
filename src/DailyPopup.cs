/*
 * Shows the daily puzzle popup once its content has finished loading. Start fills the two labels
 * and either asks sharedData to begin a load, which returns a handle, or in fake mode sets a
 * nonzero handle after five seconds. Update polls that handle each frame through ContentState
 * until it reports completion, then sets up dailyPuzzle from parsed JSON or fixed image paths and
 * opens the DailyAnimation. Awake gives the loading indicator pool to LoadIndicator before any
 * load starts, and OnDestroy takes it back.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DailyPopup : MonoBehaviour
{
    public bool fakeDaily = false;

    [SerializeField]
    private GSInstantiatePool loadingIndcatorPool = null;
    [SerializeField]
    private DailyItem dailyPuzzle = null;
    [SerializeField]
    private SharedData sharedData = null;

    [SerializeField]
    private Text labelTop = null;
    [SerializeField]
    private Text labelBottom = null;

    /// <summary>
    /// A nonzero handle means a load is pending and Update keeps polling it; zero means nothing is
    /// waiting.
    /// </summary>
    private IntPtr dailyLoadObject = IntPtr.Zero;

    private void Awake()
    {
        LoadIndicator.activePool = loadingIndcatorPool;
    }

    private void Start()
    {
        labelTop.text = SharedData.GetLocalizedString(LocalizationKeys.MainMenuDailyTitle);
        labelBottom.text = SharedData.GetLocalizedString(LocalizationKeys.MainMenuDailyText);

        if (fakeDaily)
        {
            StartCoroutine(FakeDailyDelay());
        }
        else
        {
            dailyLoadObject = sharedData.ContentLoadDaily();
        }
    }

    private IEnumerator FakeDailyDelay()
    {
        yield return new WaitForSeconds(5f);
        // Any nonzero handle makes Update start polling, just as a real load handle would.
        dailyLoadObject = new IntPtr(2);
    }

    private void Update ()
    {
        if (dailyLoadObject != IntPtr.Zero)
        {
            IntPtr dailyObject = IntPtr.Zero;
            int index = 0;
            // A true result means polling is finished; dailyObject and index are filled in by
            // reference.
            if (sharedData.ContentState(dailyLoadObject, ref dailyObject, ref index))
            {
                // Cleared first so the same handle is not polled again next frame, whatever the
                // outcome below.
                dailyLoadObject = IntPtr.Zero;
                if (fakeDaily)
                {
                    // In fake mode the result object is ignored and fixed image paths are used
                    // instead.
                    dailyPuzzle.Init(new DailyInfo
                    {
                        pathPreview = "/wp/normal/underwater_1/underwater_1_icon.jpg",
                        pathFull = "/wp/normal/beach_1/beach_1_12_898x745.jpg"
                    });
                    GetComponent<DailyAnimation>().Open();
                }
                else if (dailyObject != IntPtr.Zero) // success
                {
                    var j = new LORRONEXJson(dailyObject);
                    // If parsing yields null, the popup stays closed and only a log line is
                    // written.
                    var daily = RequestData.ParseDaily(j);
                    if (daily != null)
                    {
                        dailyPuzzle.Init(daily);
                        GetComponent<DailyAnimation>().Open();
                    }
                    else
                    {
                        Debug.Log("no daily item");
                    }
                }
            }
        }
    }

    public void OnDestroy()
    {
        // Releases the puzzle item and removes the pool that Awake registered.
        dailyPuzzle.UnUseItem();
        LoadIndicator.activePool = null;
    }
}

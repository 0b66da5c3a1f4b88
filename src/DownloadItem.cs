using UnityEngine;
using JalteVio;
using LORRONEXSocket;

/// <summary>
/// One row in the downloads list. It is recycled through GSInstantiatePool, so every piece of
/// per-pack state is overwritten in InitItem.
/// </summary>
public class DownloadItem : MonoBehaviour, IScrollItem, GSInstantiatePoolItem.IHandler
{
    string name;
    public string Name
    {
        get { return name; }
        private set { 
            name = value;
            // The label is filled from the localized "Pack-" + packId string, not from the name
            // value, so packId must be assigned before Name.
            SharedData.SetText(text, SharedData.GetLocalizedString("Pack-" + packId));
        }
    }
    public Sprite[] bgSprites;
    public bool isDownloading = false;
    public int packId;

    [SerializeField]
    DownloadProgress progress;
    [SerializeField]
    private LORRONEXThreadedSprite spriteIcon;
    [SerializeField]
    private UnityEngine.UI.Text text;
    [SerializeField]
    private GameObject pauseButton;
    [SerializeField]
    private GameObject resumeButton;
    private bool prevPauseState = false;
    private float prevState = float.NaN;

    void Start()
    {
        GSInstantiatePoolItem itemHolder = GetComponent<GSInstantiatePoolItem>();
        if (itemHolder != null)
        {
            itemHolder.handler = this;
        }
    }

    public void InitItem(PackItem.PackInfo packInfo, int bgIndex)
    {
        packId = packInfo.pack_id;
        Name = packInfo.name;

        GetComponent<UnityEngine.UI.Image>().sprite = bgSprites[bgIndex];

        isDownloading = false;
        prevPauseState = false;
        prevState = float.NaN;
        // The bar is zeroed before the real value is applied, so a recycled row never shows
        // the previous pack's fill.
        progress.SetState(0);

        // A state in [0, 1) marks an unfinished download. At 1 or above the pack is done, and
        // below 0 it has failed; in both cases the bar stays empty and the buttons are left as
        // they are.
        if (packInfo.state < 1f && packInfo.state >= 0)
        {
            isDownloading = true;
            resumeButton.SetActive(packInfo.pausedDl);
            pauseButton.SetActive(!packInfo.pausedDl);
            progress.SetState(packInfo.state);
        }

        JalteVio.Processor.shared.loadSpriteUrl(spriteIcon, packInfo.icon);
    }

    /// <summary>
    /// Called every frame while the popup is open. The cached previous values keep unchanged data
    /// from touching the UI.
    /// </summary>
    public void SetState(PackItem.PackInfo packInfo, bool b)
    {
        // The pause and resume buttons follow pausedDl even when isDownloading is false, so a
        // paused row still flips back once the pack resumes.
        if (prevPauseState != packInfo.pausedDl)
        {
            resumeButton.SetActive(packInfo.pausedDl);
            pauseButton.SetActive(!packInfo.pausedDl);
            prevPauseState = packInfo.pausedDl;
        }

        // prevState starts unset (NaN), so the first update always reaches the bar, including
        // one that reports completion.
        if (!isDownloading || prevState == packInfo.state)
        {
            return;
        }
        else
        {
            prevState = packInfo.state;   
        }
        
        // Any state of 1 or more ends tracking, and from then on only the pause-state check above
        // runs.
        if (packInfo.state >= 1f)
        {
            progress.SetState(packInfo.state);
            isDownloading = false;
        }
        else if (packInfo.state >= 0)
        {
            progress.SetState(packInfo.state);
        }

        // The icon is loaded late here when the URL was missing at InitItem time.
        if (spriteIcon.url == null && packInfo.icon != null)
        {
            JalteVio.Processor.shared.loadSpriteUrl(spriteIcon, packInfo.icon);
        }
    }

    public void Pause()
    {
        isDownloading = false;
        resumeButton.SetActive(true);
        pauseButton.SetActive(false);

   }

    public void Resume()
    {
        isDownloading = true;
        resumeButton.SetActive(false);
        pauseButton.SetActive(true);
    }


    /// <summary>
    /// Hiding the icon while the row is scrolled out of view keeps offscreen rows from drawing.
    /// </summary>
    public void OnBecomeInvisible()
    {
        if (spriteIcon.isActiveAndEnabled)
        {
            spriteIcon.gameObject.SetActive(false);
        }
    }

    public RectTransform GetRectTransform()
    {
       return GetComponent<RectTransform>();
    }
    public void OnBecomeVisible()
    {
        if (!spriteIcon.isActiveAndEnabled)
        {
            spriteIcon.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// The row releases its icon once the pool marks it unused.
    /// </summary>
    public virtual void instantiatePoolItemChangedUsed(GSInstantiatePoolItem item)
    {
        if (!item.poolUsed)
        {
            UnUseItem();
        }
    }

    public void UnUseItem()
    {
        spriteIcon.clear();
    }
}

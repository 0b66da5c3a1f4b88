using UnityEngine;
using System;

/// <summary>
/// Shows one help popup through its Popup component. A synced dialog can open and close alongside
/// it, and a touch assistant can close it. Closing opens queuedDialog, so dialogs can be chained
/// into a sequence.
/// </summary>
public class HelpDialog : MonoBehaviour 
{
    public HelpDialog queuedDialog = null;
    public HelpDialog syncedDialog = null;
    public int index = 0;

    [SerializeField]
    private HelpTouchAssistant touchAssist = null;

	// Use this for initialization
	void Start () 
    {
	
    }
	
	// Update is called once per frame
	void Update () 
    {
	
    }

    public void Open()
    {
        // Adjust runs before the animation, so the pack list is already positioned when the popup
        // appears.
        Adjust();
        if (touchAssist != null)
            touchAssist.Open(this);
        PlayOpenAnimation();
    }

    public void Close()
    {
        PlayCloseAnimation();

        if (queuedDialog != null)
            queuedDialog.Open();
    }

    public void PlayOpenAnimation()
    {
        if (syncedDialog != null)
            syncedDialog.PlayOpenAnimation();

        gameObject.GetComponent<Popup>().Open();
    }

    public void PlayCloseAnimation()
    {
        gameObject.GetComponent<Popup>().Close();
        if (syncedDialog != null)
            syncedDialog.PlayCloseAnimation();
    }


    /// <summary>
    /// Only the dialog named HelpItemPacks is moved: its rootPopup/pack child takes HelpManager's
    /// SelectPackPosition as its x. This happens only when that value is above 0, so the default of
    /// -1 leaves the child in place. If the child is missing, the lookup throws, and the exception
    /// is logged and ignored.
    /// </summary>
    private void Adjust()
    {
        if (name == "HelpItemPacks")
        {
            try
            {
                RectTransform packList = transform.Find("rootPopup").Find("pack") as RectTransform;
                float position = HelpManager.Instance.SelectPackPosition;
                if (position > 0)
                    packList.anchoredPosition = new Vector2(position, packList.anchoredPosition.y);
            }
            catch (System.Exception)
            {
                Debug.Log("Failed to find HelpItemPreview.rootPopup.Pack at HelpDialog");
            }
        }
    }
}

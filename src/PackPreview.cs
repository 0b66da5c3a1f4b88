/*
 * Runs an animated panel showing one pack's header and the previews of its pictures. Open shows
 * the panel, loads the previews and the header from a PackItem or a pack id, and plays
 * preview_open. Close raises OnClosingPreview and plays preview_close. OnOpened finishes the
 * opening by logging the view and raising OnOpenedPreview. OnClosed finishes the closing by
 * clearing the data and deactivating the object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class PackPreview : MonoBehaviour
{
	private Animation anim;
	[SerializeField] private GameObject delButton;
	[SerializeField] private PreviewHeader packItem;
	[SerializeField] private PackPreviewController packPreviewController;
	[SerializeField] private SelectData selectData;
	[SerializeField] private Text HelpText;

	/// <summary>
	/// Set as soon as an animation starts, not when it finishes.
	/// </summary>
	public bool IsOpened { get; private set; }

	public event EventHandler OnOpenedPreview;
    public event EventHandler OnClosingPreview;

    private void Awake()
    {
        anim = GetComponent<Animation>();
    }

	private void Start()
	{
		HelpText.text = SharedData.GetLocalizedString(LocalizationKeys.PackPreviewHelp);
	}

	public void Deactivate()
	{
		gameObject.SetActive(false);
	}

	public void Open(PackItem item)
	{
		gameObject.SetActive(true);
		packPreviewController.LoadPreviewData(item.packId);
        SetPackDescriptionData(item);
        PlayOpenAnimation();
    }

	public void Open (int packIdToOpen)
	{
		bool found = false;

		// Looks the id up in the list from SelectData. An id that is not in the list leaves the
		// panel untouched.
		var packs = selectData.SelectPackList();
		PackItem.PackInfo selectedPackInfo = new PackItem.PackInfo();
		for(int i = 0; i < packs.Count; i++)
		{
			if(packs[i].pack_id == packIdToOpen)
			{
				selectedPackInfo = packs[i];
				found = true;
				break;
			}
		}

		if(found)
		{
			gameObject.SetActive(true);
			packPreviewController.LoadPreviewData(packIdToOpen);
      SetPackDescriptionData(selectedPackInfo);
      PlayOpenAnimation();
		}
	}
    
	private void SetPackDescriptionData(PackItem.PackInfo info)
	{
		// The delete button appears only for positive pack ids.
		delButton.SetActive(info.pack_id > 0); 
		packItem.InitPreviewItem(info);
	}

	private void SetPackDescriptionData(PackItem item)
	{
		delButton.SetActive(item.packId > 0); 
		packItem.InitPreviewItem(item);
	}

	private void PlayOpenAnimation()
	{
		IsOpened = true;
		anim.Play("preview_open");
	}

	private void PlayCloseAnimation()
	{
		IsOpened = false;
		anim.Play("preview_close");
	}

    public void Close()
    {
        if (OnClosingPreview != null)
        {
            OnClosingPreview(null, EventArgs.Empty);
        }
        PlayCloseAnimation();
	}

    public void OnClosed()
	{
		// Both data holders are cleared before deactivating, so the next Open starts from an empty
		// panel.
		packPreviewController.ClearData();
		packItem.ClearData();
		gameObject.SetActive(false);
	}

	public void OnOpened()
	{
		EventManager.ViewChanged("SelectPack");
		// Reports the pack id and name from the header that Open filled in.
		Advt.Intance.LogAnalyticEvent(EventNames.Screen_SelectPack_Opened, new string[]{EventParameterNames.Source, EventManager.lastView, EventParameterNames.PackId, packItem.packId.ToString(), EventParameterNames.PackName, packItem.PackName});

		HelpManager.Instance.TryShowSelect(HelpManager.SelectHelpState.ChoosePicture);
        if (OnOpenedPreview != null)
        {
            OnOpenedPreview(null, EventArgs.Empty);
        }
    }
}

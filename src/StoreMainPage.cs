/*
 * Shows a loading indicator on Open and hides it when content arrives through SetMainPageContent
 * or StopLoadingIndicator, passing the content on to StoreMainPageController.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreMainPage : MonoBehaviour
{
	[SerializeField]
	private StoreMainPageController storeMainPageController;
	[SerializeField]
	private GameObject loadingIndicator;

	[SerializeField] private Text txtHintPack;
	[SerializeField] private Text txtHintCategory;

	void Start () {
		SetLocalizedTexts();
	}

	void Update () {
		
	}

	public void Open()
	{
		gameObject.SetActive(true);
		loadingIndicator.SetActive(true);
	}

	public void Close()
	{
		// Returns pooled cells and blocks the featured animation before hiding, so the next Open
		// starts with an empty page.
		storeMainPageController.ClearData();
		loadingIndicator.SetActive(false);
		gameObject.SetActive(false);
	}

    public void SetMainPageContent(CategoryCellItem.CategoryCellInfo[] infos)
    {
	    loadingIndicator.SetActive(false);
	    storeMainPageController.SetMainPageContent(infos);
    }
    
    public void StopLoadingIndicator()
    {
	    loadingIndicator.SetActive(false);
    }

    public void SetLocalizedTexts()
    {
	    // Texts are set only in Start; call this again to refresh them.
	    txtHintPack.text = SharedData.GetLocalizedString(LocalizationKeys.TipsStoreMainPagePack);
	    txtHintCategory.text = SharedData.GetLocalizedString(LocalizationKeys.TipsStoreMainPageCategory);
    }
}

/*
 * Builds a horizontal strip of featured items, each taken from one of two pools, and registers
 * them with a ScrollHorizontalDynamicLoader. SetFeaturedContent always clears first and then adds
 * the new items. One frame later it centres the strip, refreshes the loader's scroll area and
 * checks which items are visible.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class FeaturedGridController : MonoBehaviour {
	[SerializeField] private GSInstantiatePool saleFeaturingPool;
	[SerializeField] private GSInstantiatePool featuringPool;

	private List<FeaturedItem> featuredItems = new List<FeaturedItem>();
	private ScrollHorizontalDynamicLoader scrollDynamicLoader;
	private ScrollRect scrollRect;

	private void Awake()
	{
		scrollRect = GetComponent<ScrollRect>();
		scrollDynamicLoader = GetComponent<ScrollHorizontalDynamicLoader>();
	}

	private void Start () {}

	private void Update () {}

	public void SetFeaturedContent(FeaturedItem.FeaturedItemInfo[] infoArray)
	{
		ClearData();
		for(int i = 0; i < infoArray.Length; i++)
		{
			AddFeaturedItem(infoArray[i]);
		}
		StartCoroutine(CheckVisibilityOnNextFrame());
	}

	private void ClearData()
	{
		featuringPool.unUseAll();
        saleFeaturingPool.unUseAll();
		scrollDynamicLoader.Clear();
		featuredItems.Clear();
	}

	/// <summary>
	/// Runs only when the items are narrower than this object. A fifth of the spare width is split
	/// across the gaps, and the left padding is half of the spare width less one gap. Example: a
	/// 1000 wide object holding three items of 200 leaves 400 spare, giving spacing 400/10 = 40 and
	/// left padding (400 - 40)/2 = 180. A single item gets spacing 1 and half the spare width as
	/// left padding.
	/// </summary>
	private void FormatScrollRect()
	{
		float itemsWidth = 0;
		for (int i = 0; i < featuredItems.Count; ++ i){
			itemsWidth += featuredItems[i].GetRectTransform().rect.width;
		}
		
		float padding = GetComponent<RectTransform>().rect.width - itemsWidth;
		if (padding > 0){
			if (featuredItems.Count > 1){
				((HorizontalOrVerticalLayoutGroup)scrollRect.content.GetComponent<HorizontalLayoutGroup>()).spacing = (int)(padding / (5*(featuredItems.Count-1)));
				scrollRect.content.GetComponent<HorizontalLayoutGroup>().padding.left = ((int)(padding - padding / (5*(featuredItems.Count-1)))) / 2;
			}
			else {
				((HorizontalOrVerticalLayoutGroup)scrollRect.content.GetComponent<HorizontalLayoutGroup>()).spacing = 1;
				scrollRect.content.GetComponent<HorizontalLayoutGroup>().padding.left = ((int)padding) / 2;
			}
		}
	}

	private void AddFeaturedItem(FeaturedItem.FeaturedItemInfo info)
	{
        // Sale tiles come from saleFeaturingPool only while a sale is running and in-app purchases
        // are enabled. All other tiles come from featuringPool.
        FeaturedItem featuredItem = info.saleleft > 0 && !InAppManager.InAppDisabled ? saleFeaturingPool.instantiateUIItem(scrollRect.content).GetComponent<FeaturedItem>() : featuringPool.instantiateUIItem(scrollRect.content).GetComponent<FeaturedItem>();
		featuredItem.InitItem(info);
		featuredItems.Add(featuredItem);
		scrollDynamicLoader.AddItem(featuredItem);
		featuredItem.gameObject.name = info.id.ToString();
	}
	
	private IEnumerator CheckVisibilityOnNextFrame(){
		yield return 0;
		FormatScrollRect();
		scrollDynamicLoader.GetScrollableAreaParams();
		scrollDynamicLoader.CheckVisible();
		yield return 0;
	}
}

/*
 * A store list entry that takes one StorePackItem from a pool into its content area and sets a
 * caption from the pack's labels and sale state. Visibility changes and pool release are passed on
 * to that pack.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecommendedItem : MonoBehaviour, GSInstantiatePoolItem.IHandler
{
	public RectTransform content;
	public Text caption;
	public GSInstantiatePool packPool;

	public StorePackItem pack;


	public void OnBecomeVisible()
	{
		pack.OnBecomeVisible();
	}

	public void OnBecomeInvisible()
	{
		pack.OnBecomeInvisible();
	}

	/// <summary>
	/// Only a change to unused is acted on; becoming used needs no work here.
	/// </summary>
	public void instantiatePoolItemChangedUsed(GSInstantiatePoolItem item)
	{
		if (!item.poolUsed)
		{
			UnUseItem();
		}
	}

	public void UnUseItem(bool clearTextData = false)
	{
		pack.UnUseItem();
	}

	/// <summary>
	/// The pack is placed at the content origin before it is filled. The caption is chosen
	/// afterwards.
	/// </summary>
	public void Init(StorePackItem.StorePackInfo packInfo)
	{
		pack = packPool.instantiateUIItem(content).GetComponent<StorePackItem>();
		pack.GetRectTransform().localPosition = new Vector3(0f, 0f, 0f);
		pack.InitNewPack(packInfo);

		// A "violet" label takes priority over a sale. With no such label and saleleft at or below
		// zero, the caption is cleared.
		if (!string.IsNullOrEmpty(packInfo.labels) && packInfo.labels.Contains("violet"))
		{
			caption.text = SharedData.GetLocalizedString(LocalizationKeys.ResultSimilarText);
		}
		else if (packInfo.saleleft > 0)
		{
			caption.text = string.Format(SharedData.GetLocalizedString(LocalizationKeys.ResultTimeLimitedOfferText), packInfo.salemsg, packInfo.salemsg);
		}
		else
		{
			caption.text = string.Empty;
		}
	}

	public RectTransform GetRectTransform()
	{
		return GetComponent<RectTransform>();
	}
}

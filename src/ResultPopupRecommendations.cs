/*
 * Fetches store recommendations and packs on sale and shows them as items under the result
 * picture. The static LoadRecomendations starts the requests. Update polls them each frame and
 * parses finished results into the static lists, dropping packs the player already owns. The
 * static fields are shared by all instances, so a request started before the popup exists is still
 * picked up. After a delay, DisplayRecommendations builds at most two items and lays them out, or
 * shows a compliment when there are none. Update also keeps each shown item's state in step with
 * the owned packs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

public class ResultPopupRecommendations : MonoBehaviour {
	[SerializeField]
	private StoreData storeData;

	[SerializeField]
	private Text lblCommplimentTitle;
	[SerializeField]
	private Text lblCommplimentCaption;
	
	public GSInstantiatePool itemPool;
	public RectTransform content;

	private static bool isRecommendationsLoading = false;
	private static bool isDiscountLoading = false;

	/// <summary>
	/// A zero handle means no request is pending.
	/// </summary>
	private static IntPtr loadObjectRecomendations = IntPtr.Zero;
	private static IntPtr loadObjectDiscount = IntPtr.Zero;

	[NonSerialized]
	public static List<StorePackItem.StorePackInfo> similarInfos = new List<StorePackItem.StorePackInfo>();
	public static List<StorePackItem.StorePackInfo> saleInfos = new List<StorePackItem.StorePackInfo>();

	private List<RecommendedItem> recommendationList = new List<RecommendedItem>();

	private void Awake() {
		lblCommplimentTitle.gameObject.SetActive(false);
		lblCommplimentCaption.gameObject.SetActive(false);
	}

	public static void LoadRecomendations(int objectId, int imajeIndex, string gameMode) {
		// The recommendation request starts only when a game mode is given, but the sale request
		// starts every time.
		if (!string.IsNullOrEmpty(gameMode)) {
			loadObjectRecomendations = StoreData.ContentLoadRecommendation(objectId, imajeIndex, gameMode);
			isRecommendationsLoading = true;
		}
		loadObjectDiscount = StoreData.ContentLoadPacksOnSale();
		isDiscountLoading = true;
	}

	public void ShowAfter(float delay) {
		StartCoroutine(DisplayRecommendations(delay));
	}

	private void Update() {
		if (loadObjectRecomendations != IntPtr.Zero) {
			IntPtr jsonObjectReferencePointer = IntPtr.Zero;
			int stamp = 0;
			// ContentState returns true when the request is finished. The handle is then cleared
			// even if no JSON came back.
			if (storeData.ContentState(loadObjectRecomendations, ref jsonObjectReferencePointer, ref stamp)) {
				loadObjectRecomendations = IntPtr.Zero;
				if (jsonObjectReferencePointer != IntPtr.Zero) {
					var jsonObject = new LORRONEXJson(jsonObjectReferencePointer);
					SetSimilarJson(jsonObject, stamp);
				}
				isRecommendationsLoading = false;
			}
		}
		if (loadObjectDiscount != IntPtr.Zero) {
			IntPtr jsonObjectReferencePointer = IntPtr.Zero;
			int stamp = 0;
			if (storeData.ContentState(loadObjectDiscount, ref jsonObjectReferencePointer, ref stamp)) {
				loadObjectDiscount = IntPtr.Zero;
				if (jsonObjectReferencePointer != IntPtr.Zero) {
					var jsonObject = new LORRONEXJson(jsonObjectReferencePointer);
					SetSaleJson(jsonObject, stamp);
				}
				isDiscountLoading = false;
			}
		}

		// Each frame, an item whose pack is owned gets that pack's state, and an item whose pack
		// is not owned gets SetState(true, 0).
		if (recommendationList.Count > 0) {
			List<PackItem.PackInfo> packInfos = storeData.SelectPackList();
			foreach (var item in recommendationList) {
				bool listed = false;
				foreach (var pack in packInfos) {
					if (pack.pack_id == item.pack.packId) {
						item.pack.SetState(false, pack.state);
						listed = true;
						break;
					}
				}
				if (!listed) {
					item.pack.SetState(true, 0);
				}
			}
		}
	}

	private void SetSimilarJson(LORRONEXJson upjJson, int stamp) {
		var jSimilar = upjJson["recommendations"]["packs"];
		StorePackItem.StorePackInfo[] similarPacks = RequestData.ParseStorePackInfos(jSimilar, stamp);
		// An empty result clears the similar list, but an empty sale result keeps the earlier sale
		// list.
		if (similarPacks.Length < 1) {
			similarInfos.Clear();
			return;
		}
		similarInfos = FilterPackList(similarPacks);
	}

	private void SetSaleJson(LORRONEXJson upjJson, int stamp) {
		var jSale = upjJson["packs_on_sale"];
		StorePackItem.StorePackInfo[] salePacks = RequestData.ParseStorePackInfos(jSale, stamp);
		if (salePacks.Length < 1) {
			return;
		}
		saleInfos = FilterPackList(salePacks);
	}

	/// <summary>
	/// Keeps only the packs whose id matches no owned pack_id, in their original order.
	/// </summary>
	private List<StorePackItem.StorePackInfo> FilterPackList(StorePackItem.StorePackInfo[] packList) {
		List<StorePackItem.StorePackInfo> list = new List<StorePackItem.StorePackInfo>();
		if (packList.Length == 0) {
			return list;
		}
		var ownedPackList = storeData.SelectPackList();
		foreach (var pack in packList) {
			if (!ownedPackList.Any(ownedPack => ownedPack.pack_id == pack.id)) {
				list.Add(pack);
			}
		}
		return list;
	}

	IEnumerator DisplayRecommendations(float delay) {
		// Waits one frame, hides the compliment labels, then waits out the delay.
		yield return 0;

		lblCommplimentTitle.gameObject.SetActive(false);
		lblCommplimentCaption.gameObject.SetActive(false);

		yield return new WaitForSeconds(delay);

		UpdatePackList();
		// Layout runs on every display, even when UpdatePackList keeps the existing items.
		if (recommendationList.Count == 0) {
			DisplayCompliment();
		}
		else {
			for (int i = 0; i < recommendationList.Count; i++) {
				PositionItemSize(recommendationList[i].GetRectTransform(), i, recommendationList.Count);
			}
		}
    }

	/// <summary>
	/// Builds at most two entries: the first similar pack and the first sale still running.
	/// </summary>
	private void UpdatePackList() {
		var packList = new List<StorePackItem.StorePackInfo>();
		if (similarInfos.Count > 0) {
			var similar = similarInfos[0];
			similar.labels = SharedData.GetLocalizedString(LocalizationKeys.ResultSimilar) + " violet";
			similar.saleleft = 0;
			packList.Add(similar);
		}

        foreach (var saleInfo in saleInfos) {
            // Time left is the stored saleleft minus the elapsed stamp difference divided by 1000.
            // With saleleft 3600, a stamp of 1,000,000 and a current stamp of 1,600,000, the
            // result is 3600 minus 600, which is 3000, so the pack is listed.
            var saleLeft = saleInfo.saleleft - (SharedData.GetTimeStamp() - saleInfo.stamp) / 1000;
            if (saleLeft > 0) {
                var pack = saleInfo;
                pack.labels = string.Empty;
                packList.Add(pack);
                break;
            }
        }

		// If the same pack ids are already shown in the same order, the items are kept rather than
		// rebuilt.
		if (!PackListUpdateRequired(packList)) {
			return;
		}

		// Existing items go back to the pool before new ones are taken from it.
		recommendationList.ForEach((item) => item.UnUseItem(false));
		recommendationList.Clear();

		foreach (var packInfo in packList) {
			var item = itemPool.instantiateUIItem(content).GetComponent<RecommendedItem>();
			item.Init(packInfo);
			recommendationList.Add(item);
		}
	}

	private bool PackListUpdateRequired(List<StorePackItem.StorePackInfo> packInfos) {
		if (packInfos.Count != recommendationList.Count) {
			return true;
		}

		for (int i = 0; i < packInfos.Count; i++) {
			if (recommendationList[i].pack.packId != packInfos[i].id) {
				return true;
			}	
		}

		return false;
	}

	/// <summary>
	/// Splits the box width into equal slots and scales the item to fit its slot. With a 600 by 200
	/// box and 2 items, each slot is 300 by 200. A 400 by 400 item then gets scale
	/// min(0.75,0.5)=0.5 and is centred at x 150 or 450.
	/// </summary>
	private void PositionItemSize(RectTransform item, int positioin, int itemsCount) {
		Vector2 size = transform.GetComponent<RectTransform>().sizeDelta;
		Vector2 itemMaxSize = new Vector2(size.x / itemsCount, size.y);
		float scale = Math.Min(itemMaxSize.x / item.sizeDelta.x, itemMaxSize.y / item.sizeDelta.y);
		item.localScale = new Vector3(scale, scale);
		item.anchoredPosition = new Vector3(itemMaxSize.x * (positioin + 0.5f), 0);
	}

	/// <summary>
	/// Shown when there is nothing to recommend.
	/// </summary>
	private void DisplayCompliment() {
		lblCommplimentTitle.text = SharedData.GetLocalizedString(LocalizationKeys.ResultNoRecommendationTextPart1);
		lblCommplimentCaption.text = SharedData.GetLocalizedString(LocalizationKeys.ResultNoRecommendationTextPart2);
		lblCommplimentTitle.gameObject.SetActive(true);
		lblCommplimentCaption.gameObject.SetActive(true);
	}
}

/*
 * Loads and shows one store category page. Open closes any page already open, shows the loading
 * indicator and requests the category from StoreData, keeping the returned handle. Update polls
 * that handle each frame through ContentState. Once it reports done, the JSON's "pack_list" is
 * parsed into pack infos, which go to CategoriesStoreController for display and have their in-app
 * prices requested. A null result or an empty pack list raises ErrorLoadingPage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UPJsonManaged;

public class CategoriesStore : MonoBehaviour
{
	/// <summary>
	/// When set, content comes from StoreData.FakeStoreCategory after a five-second coroutine
	/// delay, not from the real response.
	/// </summary>
	public bool fakeCategory;

	[SerializeField]
	private StoreData storeData;

	[SerializeField]
	private CategoriesStoreController categoriesStoreController;

	[SerializeField]
	private GameObject loadingIndicator;

	/// <summary>
	/// Handle of the pending request. A nonzero value makes Update keep polling, and IntPtr.Zero
	/// means nothing is outstanding.
	/// </summary>
	private IntPtr loadObjectCategoryPage;

	private bool isOpened;

	public event EventHandler ErrorLoadingPage;

	public void Open(int categoryId)
	{
		// Opening while already open closes first, so the previous page's rows are cleared before
		// the new one loads.
		if (isOpened)
		{
			Close();
		}
		loadingIndicator.SetActive(true);
		base.gameObject.SetActive(true);
		LoadCategoryInfo(categoryId);
		isOpened = true;
	}

	public void Close()
	{
		// Guarded so that a second Close, or a Close before any Open, does nothing.
		if (isOpened)
		{
			loadingIndicator.SetActive(false);
			Clear();
			base.gameObject.SetActive(false);
			isOpened = false;
		}
	}

	private void LoadCategoryInfo(int categoryId)
	{
		loadObjectCategoryPage = storeData.ContentCategoryInfo(categoryId);
		if (fakeCategory)
		{
			StartCoroutine(FakeDelayResponse(5f));
		}
	}

	private void Update()
	{
		// No request is outstanding, so there is nothing to poll this frame.
		if (!(loadObjectCategoryPage != IntPtr.Zero))
		{
			return;
		}
		IntPtr info = IntPtr.Zero;
		int stamp = 0;
		if (storeData.ContentState(loadObjectCategoryPage, ref info, ref stamp))
		{
			// Cleared before the result is handled, so the same response is processed only once.
			loadObjectCategoryPage = IntPtr.Zero;
			if (fakeCategory)
			{
				StorePackItem.StorePackInfo[] array = storeData.FakeStoreCategory();
				StartCoroutine(LoadPackPrices(array));
				categoriesStoreController.SetCategoryContent(array);
				loadingIndicator.SetActive(false);
			}
			if (info != IntPtr.Zero)
			{
				LORRONEXJson upjJson = new LORRONEXJson(info);
				SetContentJson(upjJson, stamp);
			}
			else
			{
				ShowErrorPopup();
			}
		}
	}

	private void ShowErrorPopup()
	{
		loadingIndicator.SetActive(false);
		// Listeners receive a null sender and empty event args.
		if (this.ErrorLoadingPage != null)
		{
			this.ErrorLoadingPage(null, EventArgs.Empty);
		}
	}

	private void SetContentJson(LORRONEXJson upjJson, int stamp)
	{
		LORRONEXJson packs_json = upjJson["pack_list"];
		StorePackItem.StorePackInfo[] array = RequestData.ParseStorePackInfos(packs_json, stamp);
		if (array.Length == 0)
		{
			ShowErrorPopup();
		}
		// Prices are requested from a coroutine that waits until the end of the frame, after
		// SetCategoryContent has built the rows.
		StartCoroutine(LoadPackPrices(array));
		categoriesStoreController.SetCategoryContent(array);
		loadingIndicator.SetActive(false);
	}

	private IEnumerator LoadPackPrices(StorePackItem.StorePackInfo[] packs)
	{
		yield return new WaitForEndOfFrame();
		List<string> packInapps = new List<string>();
		// Only packs with a positive app_store_price are sent for price lookup. No request is made
		// when none qualify.
		for (int i = 0; i < packs.Length; i++)
		{
			if (packs[i].app_store_price > 0)
			{
				packInapps.Add(packs[i].purchseId);
			}
		}
		if (packInapps.Count > 0)
		{
			SharedData.LoadInappPrice(packInapps, delegateInAppPricesLoaded, false);
		}
	}

	[MonoPInvokeCallback(typeof(UPJPlugin.DelegateInAppPricesLoaded))]
	public void delegateInAppPricesLoaded(IntPtr price_json)
	{
		Debug.Log("CategoriesStore prices loaded");
	}

	private IEnumerator FakeDelayResponse(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		// Any nonzero handle makes Update start polling ContentState with it.
		loadObjectCategoryPage = new IntPtr(1);
	}

	private void Clear()
	{
		categoriesStoreController.ClearData();
	}

	public void Deactivate()
	{
		base.gameObject.SetActive(false);
	}
}

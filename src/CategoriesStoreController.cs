/*
 * Builds the scrolling list of store pack rows for a category and keeps each pack item's state in
 * sync with StoreData. SetCategoryContent groups pack infos into rows of up to three. Each row is
 * taken from the pool, registered with the dynamic loader, and its items are collected. The
 * downloaded-content view stays blocked until visibility is checked two frames later. Every frame,
 * Update matches items to StoreData's pack list by id, and ClearData returns rows to the pool and
 * empties the lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CategoriesStoreController : MonoBehaviour
{
	[SerializeField]
	private StoreData storeData;

	[SerializeField]
	private GSInstantiatePool rowPool;

	[SerializeField]
	private StoreDownloadedContent storeDownloadedContent;

	private ScrollVerticalDynamicLoader scrollDynamicLoader;

	private ScrollRect scrollRect;

	private List<StorePackRow> storePackRows = new List<StorePackRow>();

	private List<StorePackItem> storePackItems = new List<StorePackItem>();

	private void Awake()
	{
		scrollRect = GetComponent<ScrollRect>();
		scrollDynamicLoader = GetComponent<ScrollVerticalDynamicLoader>();
	}

	private void Start()
	{
	}

	private void Update()
	{
		// Skipped until content has been set.
		if (storePackItems.Count <= 0)
		{
			return;
		}
		List<PackItem.PackInfo> packStates = storeData.SelectPackList();
		for (int i = 0; i < storePackItems.Count; i++)
		{
			bool flag = false;
			for (int j = 0; j < packStates.Count; j++)
			{
				// The first pack with a matching id supplies the state. Items with no match get
				// SetState(true, -2f).
				if (packStates[j].pack_id == storePackItems[i].packId)
				{
					storePackItems[i].SetState(false, packStates[j].state);
					flag = true;
					break;
				}
			}
			if (!flag)
			{
				storePackItems[i].SetState(true, -2f);
			}
		}
	}

	public void SetCategoryContent(StorePackItem.StorePackInfo[] infos)
	{
		storeDownloadedContent.Block(true);
		int num = 0;
		num = 2;
		// Full rows use indices num-2 to num, with num stepping by 3 while it is in range. With 7
		// items this gives rows {0,1,2} and {3,4,5}, and the loop exits at num 8.
		while (num < infos.Length)
		{
			AddRowItem(new StorePackItem.StorePackInfo[3]
			{
				infos[num - 2],
				infos[num - 1],
				infos[num]
			});
			num += 3;
		}
		// Steps back to the last index covered by a full row, or -1 when there were none. With 7
		// items num becomes 5, and 7-1-5 = 1 adds row {6}. With 8 items it leaves 2, giving row
		// {6,7}. With 0 items num is -1 and no row is added.
		num -= 3;
		if (infos.Length - 1 - num == 2)
		{
			AddRowItem(new StorePackItem.StorePackInfo[2]
			{
				infos[num + 1],
				infos[num + 2]
			});
		}
		else if (infos.Length - 1 - num == 1)
		{
			AddRowItem(new StorePackItem.StorePackInfo[1]
			{
				infos[num + 1]
			});
		}
		StartCoroutine(CheckVisibilityOnNextFrame());
	}

	private void AddRowItem(StorePackItem.StorePackInfo[] packInfos)
	{
		StorePackRow component = rowPool.instantiateUIItem(scrollRect.content).GetComponent<StorePackRow>();
		component.InitRow(packInfos);
		component.gameObject.name = "row_";
		storePackRows.Add(component);
		scrollDynamicLoader.AddItem(component);
		storePackItems.AddRange(component.PackItems);
	}

	private IEnumerator CheckVisibilityOnNextFrame()
	{
		// Waits one frame so the new rows are laid out before the loader measures the scroll area
		// and checks which rows are visible. The view is unblocked a frame later.
		yield return null;
		scrollDynamicLoader.GetScrollableAreaParams();
		scrollDynamicLoader.CheckVisible();
		yield return null;
		storeDownloadedContent.Block(false);
	}

	public void ClearData()
	{
		// Blocks the downloaded-content view while rows are torn down. The coroutine started by
		// SetCategoryContent unblocks it.
		storeDownloadedContent.Block(true);
		rowPool.unUseAll();
		storePackItems.Clear();
		storePackRows.Clear();
		scrollDynamicLoader.Clear();
	}
}

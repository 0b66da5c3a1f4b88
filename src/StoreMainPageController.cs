/*
 * Fills a scroll view with pooled category cells, registers each with the vertical dynamic loader,
 * and every frame syncs each pack item's state from storeData. SetMainPageContent clears old data,
 * unblocks the featured panel, adds cells and checks visibility one frame later; ClearData undoes
 * this and blocks the panel again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreMainPageController : MonoBehaviour
{
	[SerializeField]
	private StoreData storeData;
	[SerializeField]
	private GSInstantiatePool cellPool;
	[SerializeField]
	private StoreDownloadedContent storeDownloadedContent;

	private ScrollVerticalDynamicLoader scrollDynamicLoader;
	private ScrollRect scrollRect;

	private List<CategoryCellItem> categoryCells = new List<CategoryCellItem>();
	private List<StorePackItem> storePackItems = new List<StorePackItem>();

	void Awake()
	{
		scrollRect = GetComponent<ScrollRect>();
		scrollDynamicLoader = GetComponent<ScrollVerticalDynamicLoader>();
	}

	void Start () {
		
	}

	void Update () {

		if (storePackItems.Count > 0)
		{
			var packs = storeData.SelectPackList();
			for (int j = 0; j < storePackItems.Count; j++)
			{
				var packInfoExist = false;
				// Linear search by pack id, so each frame costs items times packs comparisons; an
				// item with no matching pack gets true and -2.
				for (int i = 0; i < packs.Count; i++)
				{
					if (packs[i].pack_id == storePackItems[j].packId)
					{
						storePackItems[j].SetState(false, packs[i].state);
						packInfoExist = true;
						break;
					}
				}

				if (!packInfoExist)
				{
					storePackItems[j].SetState(true, -2);
				}
			}
		}
	}

    public void SetMainPageContent(CategoryCellItem.CategoryCellInfo[] infos)
    {
		ClearData();
	    storeDownloadedContent.Block(false);
        for (int i = 0; i < infos.Length; i++)
        {
	        // Categories with no packs are skipped but keep their index i, so infos with 2, 0 and
	        // 3 packs give cells indexed 0 and 2.
	        if (infos[i].packInfos.Length > 0)
	        {
		        AddCategoryCell(infos[i], i);
	        }
        }
	    StartCoroutine(CheckVisibilityOnNextFrame());
    }
	
	private void AddCategoryCell(CategoryCellItem.CategoryCellInfo info, int index)
    {
		var item = cellPool.instantiateUIItem(scrollRect.content).GetComponent<CategoryCellItem>();
		item.InitCell(info, index);
		categoryCells.Add(item);
		scrollDynamicLoader.AddItem(item);
		item.gameObject.name = info.categoryTabInfo.name_category + "x" + info.categoryTabInfo.id_category;
		storePackItems.AddRange(item.StorePackRow.PackItems);
    }

    private IEnumerator CheckVisibilityOnNextFrame()
    {
	    // Waits one frame so the measurement runs after the frame in which the cells were added.
	    yield return null;
	    scrollDynamicLoader.GetScrollableAreaParams();
	    scrollDynamicLoader.CheckVisible();
	    yield return null;
    }

	public void ClearData()
	{
		storeDownloadedContent.Block(true);
		scrollRect.velocity = Vector2.zero;
		cellPool.unUseAll();
		storePackItems.Clear();
		scrollDynamicLoader.Clear();
		categoryCells.Clear();
	}
}

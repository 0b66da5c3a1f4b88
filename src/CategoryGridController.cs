/*
 * Builds and maintains the scrolling grid of pack tiles. Start returns every pooled tile, takes
 * the pack list from selectData, sorts it by name and creates one PackItem per pack, registering
 * each with the ScrollDynamicLoader; the grid is then sized and visibility checked a frame later.
 * Every frame it either rebuilds everything when Processor.shared flags a changed pack list, or
 * refreshes each tile's state from the current list. AddDailyItem puts the daily item before all
 * packs, and each grid update publishes an x offset to HelpManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JalteVio;
using UnityEngine.UI;
using System.Globalization;

public class CategoryGridController : MonoBehaviour
{
    public GSInstantiatePool packPool;
    public DailyItem dailyItem;
    public SelectData selectData;

	private ScrollRect scrollRect;
    private GridLayoutGroup grid;
    private ScrollDynamicLoader scrollDynamicLoader;

    /// <summary>
    /// Holds the pack tiles in loader order; AddDailyItem re-adds them in this order after the
    /// daily item.
    /// </summary>
    private List<PackItem> packItems = new List<PackItem>();

    /// <summary>
    /// Counts every loader item, including the daily item once added, unlike packItems.Count.
    /// </summary>
    private int GridItemCount
    {
        get
        {
            return scrollDynamicLoader.ItemCount;
        }
    }

    void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
        grid = scrollRect.content.GetComponent<GridLayoutGroup>();
        scrollDynamicLoader = GetComponent<ScrollDynamicLoader>();
    }

    private void Start()
    {
        FetchPackInfoData();
    }

    void Update()
    {
        UpdatePackInfoData();
    }

    private void FetchPackInfoData()
    {
        // Pool, list and loader are cleared together so all three stay in step for the rebuild.
        packPool.unUseAll();
        packItems.Clear();
        scrollDynamicLoader.Clear();
        var packList = selectData.SelectPackList();
        
        // Packs with a null name sort first; the rest use the culture-sensitive string.CompareTo.
        // Example: "b", null, "a" become null, "a", "b".
        packList.Sort((x, y) =>
            {
                if (x.name == null && y.name == null) return 0;
                else if (x.name == null) return -1;
                else if (y.name == null) return 1;
                return x.name.CompareTo(y.name);
            });
        
        for (int i = 0; i < packList.Count; ++i)
        {  
            var pack = packList[i];
            AddNewPack(pack);
        }

        grid.startCorner = GridLayoutGroup.Corner.UpperRight;
        grid.startCorner = GridLayoutGroup.Corner.UpperLeft;
        UpdateGrid();
        // Waiting a frame lets the layout update before the loader checks which tiles are visible.
        StartCoroutine(CheckVisibilityOnNextFrame());
    }

    private void UpdatePackInfoData()
    {
        var packs = selectData.SelectPackList();

        if (Processor.shared.IsPackListChanged)
        {
            // The flag is reset before rebuilding, so one change leads to one rebuild.
            Processor.shared.IsPackListChanged = false;
            FetchPackInfoData();
        }
        else
        {
            // Each tile gets the pack with its id from this frame's list; when the pack is gone,
            // Find returns null and that null is passed to SetState.
            packItems.ForEach(pi => pi.SetState(packs.Find(p => p.pack_id == pi.packId), false));
        }
    }

    private void AddNewPack(PackItem.PackInfo packInfo)
    {
        var item = packPool.instantiateUIItem(scrollRect.content).GetComponent<PackItem>();
        item.InitItem(packInfo);
        // The tile is named by pack id, using invariant digits.
        item.gameObject.name = packInfo.pack_id.ToString(CultureInfo.InvariantCulture);
        packItems.Add(item);
        scrollDynamicLoader.AddItem(item);
    }

    private void RemovePackAtIndex(int i)
    {
        // Out-of-range indexes are ignored; otherwise the tile leaves the loader, returns to the
        // pool and is dropped from packItems.
        if (i < 0 || i >= packItems.Count)
        {
            return;
        }
        scrollDynamicLoader.RemoveItem(packItems[i]);
        packPool.unUseItem(packItems[i].GetComponent<GSInstantiatePoolItem>());
        packItems.RemoveAt(i);
    }

    private IEnumerator CheckVisibilityOnNextFrame()
    {
        yield return 0;
        scrollDynamicLoader.CheckVisible();
        yield return 0;
    }

    public void AddDailyItem(DailyInfo info)
    {
        var trans = transform;

        // The loader is refilled from scratch: tiles are parked under this object, the daily item
        // joins the content, then tiles are re-parented after it, so child order matches loader
        // order.
        scrollDynamicLoader.Clear();

        for (int i = 0; i < packItems.Count; ++i)
        {
            packItems[i].transform.SetParent(trans);
        }

        dailyItem.Init(info);
        dailyItem.transform.SetParent(scrollRect.content);
        scrollDynamicLoader.AddItem(dailyItem);

        for (int i = 0; i < packItems.Count; ++i)
        {
            packItems[i].transform.SetParent(scrollRect.content);
            scrollDynamicLoader.AddItem(packItems[i]);
        }

        UpdateGrid();
    }

    public void ScrollToFailedPacks()
    {
        // A vertical scrollbar value of 0 is the bottom of the scroll area.
        scrollRect.verticalScrollbar.value = 0;
    }

    private void UpdateGrid()
    {
        UILayoutHelper.FormatGridLayout(grid, GridItemCount, scrollRect.content.rect.width);
        SetPackPositionForHelper();
    }

    private void SetPackPositionForHelper()
    {
        // Stays -1 when there are no packs. One pack alone: half a cell plus spacing and left
        // padding; otherwise one and a half cells. Example: cell 200, spacing 10, padding 20 gives
        // 130 or 330.
        float position = -1;

        switch (packItems.Count)
        {
            case 0:
                break;
            case 1:
                if (scrollDynamicLoader.ItemCount == 1)
                {
                    position = 0.5f * grid.cellSize.x + grid.spacing.x + grid.padding.left;
                }
                else
                {
                    position = 1.5f * grid.cellSize.x + grid.spacing.x + grid.padding.left;
                }
                break;
            default:
                position = 1.5f * grid.cellSize.x + grid.spacing.x + grid.padding.left;
                break;
        }

        HelpManager.Instance.SelectPackPosition = position;
    }
}

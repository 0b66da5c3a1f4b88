/*
 * Builds store content requests for the plugin and looks up cached category and featured data.
 * Each request returns an IntPtr handle that callers poll. With fake set, the instance request
 * methods return IntPtr.Zero, which callers treat as no pending request, and the Fake methods
 * supply test data instead.
 */
using System;

public class StoreData : SharedData {

	public bool fake;
    public CategoryTabItem.CategoryTabInfo[] toggleInfo;
    public FeaturedItem.FeaturedItemInfo[] featured;
    public CategoryCellItem.CategoryCellInfo[] cellInfo;
    public int categoriesCount = 15;
    public int featuredCount = 5;

    public IntPtr ContentLoadStore() {
        if (fake)
            return IntPtr.Zero;
        // The scheme argument passed alongside each action selects how that response is described
        // to the plugin.
        return UPJPlugin.upjContentLoad("action=MainPageStore", true, MainPageStorePackInfoScheme);
    }

    public static IntPtr ContentLoadRecommendation (int objectId, int imageIndex, string objectType)
	{
		var note = "action=recommendation&object_id="+objectId+"&image_index="+imageIndex+"&object_type="+objectType;
		return UPJPlugin.upjContentLoad(note, true, string.Empty);
	}

	public static IntPtr ContentLoadPacksOnSale()
	{
		return UPJPlugin.upjContentLoad("action=packs_on_sale", true, string.Empty);
	}

	public IntPtr ContentLoadPack(int packId) {
        if (fake)
            return IntPtr.Zero;
        return UPJPlugin.upjContentLoad("action=PackInfo&id=" + packId, true, PackInfoScheme);
	}

    public PackPreviewStore.PackPreviewInfo FakeStorePreview()
    {
        return UPJModule_Test.FakeStorePreview();
    }

    public StorePackItem.StorePackInfo[] FakeStoreCategory()
    {
        // Random.Range with int arguments excludes the upper bound, so this yields 30 to 49 packs.
        return UPJModule_Test.FakeStorePacks(UnityEngine.Random.Range(30, 50));
    }

    public IntPtr ContentCategoryInfo(int categoryId) {
        if (fake)
            return IntPtr.Zero;
        return UPJPlugin.upjContentLoad("action=PackListByCategory&category_id=" + categoryId, true, PackListByCategoryPackInfoScheme);
    }

    /// <summary>
    /// Returns the id of the first category whose name matches exactly. It returns 0 both when
    /// cellInfo is null and when no name matches, so 0 cannot be told apart from a category with id
    /// 0.
    /// </summary>
    public int GetCategoryIdByName(string categoryName) {
        if (cellInfo == null)
            return 0;

        for(int i=0; i<cellInfo.Length; i++)
        {
            if(cellInfo[i].categoryTabInfo.name_category.Equals(categoryName))
            {
                return cellInfo[i].categoryTabInfo.id_category;
            }
        }
        return 0;
    }

    /// <summary>
    /// Same scan as the name lookup but by id; a null cellInfo counts as not present.
    /// </summary>
    public bool IsCategoryPresent(int categoryId)
    {
        if (cellInfo == null)
        {
            return false;
        }

        for (int i = 0; i < cellInfo.Length; i++)
        {
            if (cellInfo[i].categoryTabInfo.id_category == categoryId)
            {
                return true;
            }
        }
        return false;
    }

    public int GetFeaturedPosition(int packId)
    {
        // Ids of zero or below return -1 without reading featured. Otherwise featured must be set,
        // and the index of the first match is returned, or -1 when no entry matches.
        if(packId > 0)
        {
            for(int i=0; i<featured.Length; i++)
            {
                if(featured[i].id == packId)
                {
                    return i;
                }
            }
        }
        return -1;
    }
}

/*
 * Pooled store cell that pairs a category header with one StorePackRow. InitCell fills both, and
 * the visibility and pool-release callbacks are passed on to the row.
 */
using UnityEngine;
using UnityEngine.UI;

public class CategoryCellItem : MonoBehaviour, IScrollItem, GSInstantiatePoolItem.IHandler {

	private Image categoryColor;

	public int categoryId;
	[SerializeField]
	private CategoryTabItem categoryTabItem = null;
	[SerializeField]
	private StorePackRow storePackRow = null;

	public StorePackRow StorePackRow { get { return storePackRow; } }

	public void InitCell(CategoryCellItem.CategoryCellInfo info, int index) {
		categoryTabItem.InitCategory(info.categoryTabInfo, index);
		storePackRow.InitRow (info.packInfos);
	}

	// Use this for initialization
	void Start () {
		// Registering as the pool item's handler lets the pool report when this cell is used or
		// released.
		GSInstantiatePoolItem item = GetComponent<GSInstantiatePoolItem>();
		if(item != null)
		{
			item.handler = this;
		}
	}

	// Update is called once per frame
	void Update () {
	}

	public RectTransform GetRectTransform() {
		return GetComponent<RectTransform> ();
	}

	public void OnBecomeVisible()
	{
		storePackRow.OnBecomeVisible();
	}

	public void OnBecomeInvisible() 
	{
		storePackRow.OnBecomeInvisible();
	}

	public void instantiatePoolItemChangedUsed(GSInstantiatePoolItem item)
	{
		// On release to the pool, the row's UnUseItem is called.
		if (!item.poolUsed) {
			storePackRow.UnUseItem();
		}
	}

	public struct CategoryCellInfo
	{
		public CategoryTabItem.CategoryTabInfo categoryTabInfo;
		public StorePackItem.StorePackInfo[] packInfos;
	}
}

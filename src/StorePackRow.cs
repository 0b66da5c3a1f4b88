/*
 * A store row built from pooled objects. InitRow creates up to maxPackInRow StorePackItems from
 * packPool and pads any shortfall with placeholder boxes from boxPool, so a full or short row has
 * maxPackInRow children. Visibility calls are forwarded to every pack item in the row. When the
 * row's own pool item is released, UnUseItem forgets the items and returns everything to both
 * pools.
 */
using System.Collections.Generic;
using UnityEngine;

public class StorePackRow : MonoBehaviour, IScrollItem, GSInstantiatePoolItem.IHandler
{
	[SerializeField] private GSInstantiatePool packPool;
	[SerializeField] private GSInstantiatePool boxPool;
	public Sprite[] sprites;
	public int maxPackInRow = 3;
	public List<StorePackItem> PackItems
	{
		get { return packItems; }
	}

	private List<StorePackItem> packItems = new List<StorePackItem>();

	private void Start()
	{
		GSInstantiatePoolItem item = GetComponent<GSInstantiatePoolItem>();
		if (item != null)
			item.handler = this;
	}

	void Update()
	{

	}

	private void AddPackItem(StorePackItem.StorePackInfo packInfo, int i)
	{
		var poolItem = packPool.instantiateUIItem(transform);
		var item = poolItem.GetComponent<StorePackItem>();
		// The column index is passed as rowIndex, so cart sprites alternate by column.
		item.InitPack(packInfo, i);
		item.gameObject.name = packInfo.name + "_" + packInfo.id;
		packItems.Add(item);
		
	}

	/// <summary>
	/// packItems is only appended to here, so a reused row relies on UnUseItem having emptied it.
	/// </summary>
	public void InitRow(StorePackItem.StorePackInfo[] packInfos)
	{
		for (int i = 0; i < Mathf.Min(packInfos.Length, maxPackInRow); i++)
		{
			AddPackItem(packInfos[i], i);
		}
		if (packInfos.Length < maxPackInRow)
		{
			// Example: maxPackInRow 3 with one pack adds two boxes.
			for (int i = 0; i < maxPackInRow - packInfos.Length; i++)
			{
				AddEmptyBox();
			}
		}
	}

	private void AddEmptyBox()
	{
		var boxItem = boxPool.instantiateUIItem(transform);
		boxItem.gameObject.name = "dummy";
	}

	public RectTransform GetRectTransform()
	{
		return GetComponent<RectTransform>();
	}

	public void OnBecomeVisible()
	{
		foreach (StorePackItem item in packItems)
		{
			item.OnBecomeVisible();
		}
	}

	public void OnBecomeInvisible()
	{
		foreach (StorePackItem item in packItems)
		{
			item.OnBecomeInvisible();
		}
	}

	public void instantiatePoolItemChangedUsed(GSInstantiatePoolItem item)
	{
		if (item.poolUsed == false)
		{
			UnUseItem();
		}
	}

	public void UnUseItem()
	{
		packItems.Clear();
		packPool.unUseAll();
		boxPool.unUseAll();
	}
}

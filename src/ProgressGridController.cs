/*
 * Fills a scrollable grid with one tile per saved game in progress, taking tiles from a pool that
 * is warmed up in Awake with one instance per save. FetchData releases the old tiles, builds new
 * ones from the save list, shows the empty label when no save exists, and sizes and formats the
 * grid right away. It then waits a frame before the ScrollDynamicLoader checks which tiles are
 * visible. ClearProgressData releases the tiles and empties both the local list and the loader.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProgressGridController : MonoBehaviour {
	const int IMAGES_IN_ROW = 3;

	ScrollDynamicLoader scrollDynamicLoader;
	List<ProgressItem> progressItems = new List<ProgressItem>();

	[SerializeField]
	private GSInstantiatePool progressPool;

	[SerializeField]
	RectTransform container;

	[SerializeField]
	SelectData selectData;

	[SerializeField]
	Text emptyProgressLabel;

	void Awake() {
		scrollDynamicLoader = GetComponent<ScrollDynamicLoader>();
		PreparePool();
	}

	/// <summary>
	/// Creates one pooled instance per save present at startup and then marks them all unused, so
	/// the first FetchData can reuse them.
	/// </summary>
	private void PreparePool() {
		int count = selectData.SaveList().Count;
		for(int i = 0; i < count; i++)
		{
			progressPool.instantiatePool();
		}
		progressPool.unUseAll();
	}

	public void FetchData() {
		ClearProgressData();
		List<ProgressItem.ProgressInfo> progressInfos = selectData.SaveList();

		for (int i = 0; i < progressInfos.Count; i++) {
			AddProgressItem(progressInfos[i]);
		}

		emptyProgressLabel.enabled = progressItems.Count == 0;

		GridLayoutGroup grid = container.GetComponent<GridLayoutGroup>();
		UILayoutHelper.AdjustGrid(grid, container.rect.width, IMAGES_IN_ROW, 1.2047619f);
		// Unlike the pack preview grid, formatting happens in the same frame, and only the
		// visibility check is deferred.
		UILayoutHelper.FormatGridLayout(container.GetComponent<GridLayoutGroup>(), progressItems.Count, container.rect.width);
		StartCoroutine(CheckVisibilityOnNextFrame());
	}

	IEnumerator CheckVisibilityOnNextFrame() {
		yield return 0;
		scrollDynamicLoader.CheckVisible();
		yield return 0;
	}

	void AddProgressItem(ProgressItem.ProgressInfo progressInfo) {
		ProgressItem item = progressPool.instantiateUIItem(container).GetComponent<ProgressItem>();
		item.InitItem(progressInfo);
		// Naming the object after save_id makes each tile identifiable by its save in the
		// hierarchy.
		item.gameObject.name = progressInfo.save_id.ToString();
		progressItems.Add(item);
		scrollDynamicLoader.AddItem(item);
	}

	void Start() {
	}

	void Update() {
	}

	/// <summary>
	/// Releases pooled objects before clearing the lists, so the tiles go back to the pool even
	/// though they are no longer referenced here.
	/// </summary>
	public void ClearProgressData() {
		progressPool.unUseAll();
		progressItems.Clear();
		scrollDynamicLoader.Clear();
	}
}

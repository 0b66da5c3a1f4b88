/*
 * Fills a horizontal scroll of category tabs from the pool and can scroll smoothly to a given tab.
 * SetToggleContent clears the old tabs and adds one per info. A frame later it records each tab's
 * scroll position, resets the scrollbar to the start, and shows the "All" category only when tabs
 * exist. ScrollToIndex relies on those recorded positions.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

public class CategoriesToggleController : MonoBehaviour {

	[SerializeField]
	private GSInstantiatePool pool;
	[SerializeField]
	private GameObject categoryAll;
	[SerializeField]
	private Text lblCategoryAll;

	private ScrollRect scrollRect;
	private float categoryWidth;
	private List<CategoryTabItem> categoryTabs = new List<CategoryTabItem>();
	private List<Vector3> _positions;

	void Awake() 
	{
		scrollRect = GetComponent<ScrollRect>();
	}

	// Use this for initialization
	void Start () 
	{
		lblCategoryAll.text = SharedData.GetLocalizedString(LocalizationKeys.Category_All);
	}

	private IEnumerator CheckVisibilityOnNextFrame() 
	{ 
		// Waits a frame so the new tabs are laid out before positions are sampled.
		yield return 0;
		GetScrollParams ();
		scrollRect.horizontalScrollbar.value = 0;
		categoryAll.SetActive(categoryTabs.Count > 0);

		yield return 0;
	}

	private void AddCategoryItem(CategoryTabItem.CategoryTabInfo info)
	{
		CategoryTabItem item = pool.instantiateUIItem(scrollRect.content).GetComponent<CategoryTabItem>();
		item.InitCategory(info);
		categoryTabs.Add(item);
		// The width is taken once, from the first tab's LayoutElement minWidth. Later tabs leave
		// it unchanged.
		if (categoryWidth <= 1) 
		{
			categoryWidth = item.GetComponent<LayoutElement> ().minWidth;
		}
	}

	/// <summary>
	/// Records the content position for each tab by stepping the normalized position from 0 to 1.
	/// </summary>
	private void GetScrollParams() {
		_positions = new List<Vector3>();
		float n = (float)categoryTabs.Count;
		for (int i = 0; i < categoryTabs.Count; i++) {
			// Steps the normalized position evenly: with 5 tabs it is 0, 0.25, 0.5, 0.75 and 1 for
			// i = 0 to 4. A single tab uses 0, which avoids dividing by zero. The content
			// localPosition at each step is stored.
			scrollRect.horizontalNormalizedPosition = n > 1 ? (float)i / (n-1) : 0f;
			_positions.Add(scrollRect.content.localPosition);
		}
		// Returned to the start after sampling.
		scrollRect.horizontalNormalizedPosition = 0.0f;
	}

	private void ScrollToIndex(int index) 
	{
		StartCoroutine (Scroll (index));
	}

	private IEnumerator Scroll(int index) 
	{
		yield return 0;
		bool lerp = true;
		// The index must be within the positions recorded by GetScrollParams.
		Vector3 target = _positions [index];      
		while (lerp) {
			// Moves 5*deltaTime of the remaining distance each frame, easing out, until within
			// 0.005 units of the target.
			scrollRect.content.localPosition = Vector3.Lerp(scrollRect.content.localPosition, target, 5 * Time.deltaTime);
			if (Vector3.Distance(scrollRect.content.localPosition, target) < 0.005f)
				lerp = false;
			yield return 0;
		}
	}

	private void ClearData() 
	{
		pool.unUseAll();
		categoryTabs.Clear();
		categoryAll.SetActive(false);
	}

	public void HightlightCategory(int id)
	{
		for (int i = 0; i < categoryTabs.Count; i++) 
		{
			if (id == categoryTabs[i].categoryId) 
			{
				categoryTabs[i].Hightlight(true);
				break;
			}
		}
	}

	public void SetToggleContent(CategoryTabItem.CategoryTabInfo[] toggleInfo) 
	{
		ClearData ();

		for (int i = 0; i < toggleInfo.Length; i++) 
		{
			AddCategoryItem (toggleInfo [i]);
		}
		StartCoroutine(CheckVisibilityOnNextFrame());
	}

}

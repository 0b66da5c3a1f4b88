/*
 * Category tab or header that sets its localized label and id, takes a cycling background sprite,
 * and raises OnClick when clicked. The two InitCategory overloads target different graphics. One
 * sets the toggle graphic from toggleSprites. The other sets this object's Image from
 * mainPageSprites and initializes GlowingCategoryStore. Release to the pool resets the toggle.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class CategoryTabItem : MonoBehaviour, GSInstantiatePoolItem.IHandler, IPointerClickHandler {

	public int categoryId;

	[SerializeField]
	private Toggle toggle;
	[SerializeField]
	private Text categoryName;
	[SerializeField]
	private Text lblButtonSeeAll;

	[SerializeField]
	private UnityEvent onClick = new UnityEvent();
	public UnityEvent OnClick {
		get { return onClick; }
		set { onClick = value; }
	}

	public Sprite[] mainPageSprites;
	public Sprite[] toggleSprites;

	/// <summary>
	/// Static, so the sprite cycle continues across every instance rather than restarting for each
	/// tab.
	/// </summary>
	private static int spriteIndex =0;
	private static int toggleSpriteIndex =0;

	// Use this for initialization
	void Start () {
		GSInstantiatePoolItem item = GetComponent<GSInstantiatePoolItem>();
		if(item != null)
		{
			item.handler = this;
		}
	}

	public void InitCategory(CategoryTabInfo info) 
	{
		SetLocalizedTexts (info.name_category);
		categoryId = info.id_category;
		gameObject.name = info.name_category + "_" + categoryId;
		(toggle.targetGraphic as Image).sprite = toggleSprites [toggleSpriteIndex];
		toggleSpriteIndex++;
		// Wraps to 0 after the last sprite. With 3 sprites, successive tabs get 0, 1, 2, 0 and so
		// on.
		if (toggleSpriteIndex == toggleSprites.Length) {
			toggleSpriteIndex = 0;
		}
	}

	public void InitCategory(CategoryTabInfo info, int index) 
	{
		SetLocalizedTexts (info.name_category);
		categoryId = info.id_category;
		gameObject.name = info.name_category + "_" + categoryId;
		GetComponent<Image> ().sprite = mainPageSprites [spriteIndex];
		spriteIndex++;
		if (spriteIndex == mainPageSprites.Length) {
			spriteIndex = 0;
		}
		// GlowingCategoryStore.Init receives the index times 0.25, so index 3 gives 0.75.
		GetComponent<GlowingCategoryStore>().Init (index*0.25f);
	}

	public void Hightlight(bool state) 
	{
		// Switches the toggle to the state passed in.
		toggle.isOn = state;
	}

	public void instantiatePoolItemChangedUsed(GSInstantiatePoolItem item)
	{
		if (!item.poolUsed) {
			// Released tabs are switched off and made clickable again, so a reused tab starts
			// clean.
			toggle.isOn = false;
			toggle.interactable = true;
		}
	}

	public void OnPointerClick (PointerEventData eventData){
		onClick.Invoke ();	
	}

	public void SetLocalizedTexts(string categoryTitle)
	{
		// The key is "Category-" plus the category name, so names must match localization keys.
		categoryName.text = SharedData.GetLocalizedString("Category-" + categoryTitle);
		if (lblButtonSeeAll != null) 
		{
			lblButtonSeeAll.text = SharedData.GetLocalizedString(LocalizationKeys.StoreButtonSeeAll);
		}
	}

	public struct CategoryTabInfo
	{
		public int id_category;
		public string name_category;
	}
}

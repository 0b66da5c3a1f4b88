/*
 * Passes featured item data straight through to its FeaturedGridController.
 */
using UnityEngine;

public class FeaturedCategories : MonoBehaviour {

	[SerializeField] private FeaturedGridController featuredGridController;

	public void SetFeaturedContent(FeaturedItem.FeaturedItemInfo[] info){
		featuredGridController.SetFeaturedContent(info);
	}

}

/*
 * Passes featured items to the grid and sets haveContent to whether the array has any entries; the
 * array must not be null.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
 

public class FeaturedStore : MonoBehaviour {

	[SerializeField] private FeaturedGridController featuredGridController;
	[NonSerialized] public bool haveContent;
	
	public void SetFeaturedContent(FeaturedItem.FeaturedItemInfo[] info){
		featuredGridController.SetFeaturedContent(info);
		haveContent = info.Length > 0;
	}
}

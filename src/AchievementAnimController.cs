/*
 * Plays the achievementShow animation once for each entry of a copied achievement list, and fills
 * the single item before each play. When OnShown runs, it moves to the next entry one frame later.
 * After the last entry it hides the item and invokes the completion callback.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;

public class AchievementAnimController : MonoBehaviour 
{
	[SerializeField] private AchievementItem item;
	private System.Action completeCallback;

	private int index;
	private int count;
	private List<AchievementItem.AchievementInfo> list;

	public void SetContent(List<AchievementItem.AchievementInfo> achievementList, System.Action completed)
	{
		index = 0;
		if(achievementList != null && achievementList.Count > 0)
		{
			Debug.Log("achievements complete count " + achievementList.Count);
			completeCallback = completed;
			item.gameObject.SetActive(true);
			// Copies the list so that later changes by the caller don't alter the queue being
			// shown.
			list = new List<AchievementItem.AchievementInfo>(achievementList);
			count = list.Count;
			item.Init(list[0]);
			index++;
			PlayShowAnimation();
		}
		else
		{
			if(completed != null)
				completed();
		}
	}

	private void PlayShowAnimation()
	{
		GetComponent<Animation>().Play("achievementShow");
	}

	private void OnShown()
	{
		if(index < count)
		StartCoroutine(QueueNextAchievement());
		else
		{
			item.gameObject.SetActive(false);
			if(completeCallback != null)
				completeCallback();
		}
	}

	private IEnumerator QueueNextAchievement()
	{
		// Waits one frame before refilling the item and restarting the animation.
		yield return null;
		item.Init(list[index]);
		index++;
		PlayShowAnimation();
	}
}

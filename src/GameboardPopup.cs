/*
 * Popup that enables touchBlock when opening and disables it when closing before the base actions
 * run, and on phones scales its "background" child.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameboardPopup : Popup
{
	public GameObject touchBlock;

	void Start()
	{
        if (scaleForPhones)
        {
		    ApplyPlatformSpecificSettings();
        }
	}

	protected override void CloseAction()
	{
		touchBlock.SetActive(false);
		base.CloseAction();
	}

	protected override void OpenAction()
	{
		touchBlock.SetActive(true);
		base.OpenAction();
	}
    
    private void ApplyPlatformSpecificSettings()
    {
        if (!GeneralSettings.IsTablet)
        {
			try
			{
				// A missing "rootPopup" makes the second Find throw, so it reaches the catch like
				// a missing background and only logs.
				var popupBg = transform.Find("rootPopup").Find("background");
				if (popupBg == null)
				{
					throw new Exception();
				}
				Scale(popupBg);
				
			}
			catch (Exception)
			{
				Debug.Log(name + ": popup background is not foun. Scaling for phones failed.");
				return;
			}
        }
    }
}

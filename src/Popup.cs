/*
 * Base popup: Open and Close play the open and close animations, set IsOpened, toggle the shadow
 * button and then call the virtual OpenAction and CloseAction hooks that subclasses override.
 * Close does nothing when the popup isn't open; Open has no such check. On phones Start scales the
 * "popupImage" child by GeneralSettings.phonePopupScale.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Popup : MonoBehaviour
{
    [SerializeField]
    private Button shadowButton;

	[SerializeField]
	public Text title;

    [SerializeField]
    public Text content;

    [SerializeField]
    public Text lblConfirm;
    
    [SerializeField]
    public bool scaleForPhones = true;

    public bool IsOpened { get; private set; }

    void Start()
    {
        if (scaleForPhones)
        {
		    ApplyPlatformSpecificSettings();
        }
    }

    public void Open()
    {
        // Analytics are logged only when the object name contains "rate" in any case.
        if (name.ToLower().Contains("rate"))
            Advt.Intance.LogAnalyticEvent(
                EventNames.Popup_Showed,
                EventParameterNames.Source, EventManager.currentView,
                EventParameterNames.PopupName, "RateUs",
                EventParameterNames.AutoShow, "Yes");

        IsOpened = true;
        GetComponent<Animation>().Play("openPopup");

        if (shadowButton != null)
        {
            shadowButton.interactable = true;
        }

		OpenAction();
    }

    public void Close()
    {
        if (!IsOpened)
        {
            return;
        }

        IsOpened = false;
        GetComponent<Animation>().Play("closePopup");

        if (shadowButton != null)
        {
            shadowButton.interactable = false;
        }

		CloseAction();
    }

    public void SetText(string title, string text, string confirm)
    {
        SharedData.SetText(this.title, title);
        SharedData.SetText(content, text);
        SharedData.SetText(lblConfirm, confirm);
    }

    public void SetText(string text, string confirm)
    {
        // This form blanks the title.
        SharedData.SetText(title, string.Empty);
        SharedData.SetText(content, text);
        SharedData.SetText(lblConfirm, confirm);
    }

	protected virtual void OpenAction()
	{
		//empty
	}

	protected virtual void CloseAction()
	{
		//empty
	}

    private void ApplyPlatformSpecificSettings()
    {
        if (!GeneralSettings.IsTablet)
        {
			try
			{
				// A missing "rootPopup" makes the second Find throw, which the catch handles like
				// a missing image.
				var popupBg = transform.Find("rootPopup").Find("popupImage");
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

    public static void Scale(Transform tr)
    {
        // Scales x and y alike and keeps z at 1.
        tr.localScale = new Vector3(GeneralSettings.phonePopupScale, GeneralSettings.phonePopupScale, 1.0f);
    }
}

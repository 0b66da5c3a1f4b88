using UnityEngine;
using UnityEngine.UI;

public class DownloadPopupButton :MonoBehaviour
{
    [SerializeField]
    NotificationCountIndicator notificationCount;

    [SerializeField]
    GameObject arrow;

    Button button;

    void Awake()
    {
        button = GetComponent<Button>();
    }

	void Start ()
    {
	}
    public void Enable()
    {
        button.interactable = true;
        arrow.SetActive(true);
        notificationCount.gameObject.SetActive(true);
    }
    public void Disable()
    {
        button.interactable = false;
        arrow.SetActive(false);
        notificationCount.gameObject.SetActive(false);
    }

    /// <summary>
    /// A positive count shows the badge and enables the button. A count of zero or less disables
    /// it. Enable and Disable run only when interactable actually changes.
    /// </summary>
    public void SetDownloadCount(int count)
    {
        if (count > 0)
        {
            // This is attempted on every call with a positive count, which includes every frame
            // while downloads are active.
            HelpManager.Instance.TryShowStore(HelpManager.StoreHelpState.Downloads);
            notificationCount.SetCount(count);
            if(!button.interactable)
            {
                Enable();
            }
        }
        else if (button.interactable)
        {
            Disable();
        }
    }
}

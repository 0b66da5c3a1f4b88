using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public class NewsPopupButton : MonoBehaviour
    {
        [SerializeField]
        NotificationCountIndicator notificationCount;

        Button button;

        void Awake()
        {
            button = GetComponent<Button>();
        }

        void Start()
        {
        }
        public void Enable()
        {
            button.interactable = true;
        }
        public void Disable()
        {
            button.interactable = false;
            notificationCount.gameObject.SetActive(false);
        }

        /// <summary>
        /// This overload shows the count without reactivating the badge. Once Disable has hidden
        /// the badge, only the two-argument overload brings it back.
        /// </summary>
        public void SetNewsCount(int count)
        {
            if (count > 0)
            {
                notificationCount.SetCount(count);
                if (!button.interactable)
                {
                    Enable();
                }
            }
            else if (button.interactable)
            {
                Disable();
            }
        }

        /// <summary>
        /// haveNews drives whether the button is enabled, and count drives whether the badge is
        /// shown. With news present but all of it read, the button stays enabled and the badge is
        /// hidden.
        /// </summary>
        public void SetNewsCount(int count, bool haveNews)
        {
            if (haveNews)
            {
                if (count < 1)
                {
                    notificationCount.gameObject.SetActive(false);
                }
                else
                {
                    if (!notificationCount.gameObject.activeSelf)
                    {
                        notificationCount.gameObject.SetActive(true);
                    }
                    notificationCount.SetCount(count);
                }
                if (!button.interactable)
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
}

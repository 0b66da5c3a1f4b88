using UnityEngine;
using UnityEngine.UI;
 
using System;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Plays the loading-screen animations and forwards their completion as events.
    /// </summary>
    public class LoadingAnimation : MonoBehaviour
    {
        public event EventHandler OnOpenAnimationFinished;
        public event EventHandler OnCloseAnimationFinished;
        

        public Text lblLoading;
        public bool playCloseAnimationOnStart = true;

        void Awake()
        {
            lblLoading.text = SharedData.GetLocalizedString(LocalizationKeys.LoadingText);

            // With the default setting the screen starts by playing its closing animation.
            if (playCloseAnimationOnStart)
            {
                Close();
            }
        }

        public void Open()
        {
            GetComponent<Animation>().Play("LoadScreenOpen");
        }

        public void Close()
        {
            GetComponent<Animation>().Play("LoadingScreen");
        }

        /// <summary>
        /// OnOpenFinished and OnClosingFinished are expected to be triggered as animation events.
        /// Their sender is always null.
        /// </summary>
        public void OnOpenFinished()
        {
            if (OnOpenAnimationFinished != null)
            {
                OnOpenAnimationFinished(null, EventArgs.Empty);
            }
        }

        public void OnClosingFinished()
        {
            if (OnCloseAnimationFinished != null)
            {
                OnCloseAnimationFinished(null, EventArgs.Empty);
            }
        }
    }
}

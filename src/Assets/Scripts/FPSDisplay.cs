/*
 * Shows a smoothed frame time and frame rate in the Text component on the same object, blue above
 * 30 fps and red below. Update returns at once while isOff is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts
{
    public class FPSDisplay : MonoBehaviour
    {
        float deltaTime = 0.0f;
        private Text text;
        private bool isOff = true;

        void Start()
        {
            text = GetComponent<Text>();
            text.text = string.Empty;
        }
        void Update()
        {
            if (isOff)
            {
                return;
            }

            // Exponential moving average: each frame moves the estimate 10% toward the latest
            // frame time. For example, a 0.016 s average and a 0.026 s frame give 0.017 s.
            deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
            float ms = deltaTime * 1000.0f;
            float fps = 1.0f / deltaTime;
            // At exactly 30 fps neither branch runs, so the previous colour stays.
            if (fps > 30)
            {
                text.color = Color.blue;
            }
            else if (fps < 30)
            {
                text.color = Color.red;
            }

            text.text = string.Format("{0:0.0} ms ({1:0.} fps)", ms, fps);
        }
    }
}

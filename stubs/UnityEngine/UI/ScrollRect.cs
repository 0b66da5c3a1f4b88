// Stand-in for the Unity engine's ScrollRect (not the engine): content, viewport, scrollbars, velocity and the horizontal normalized position computed from the content's place in the view.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public Scrollbar horizontalScrollbar { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
        public Vector2 velocity { get; set; }

        private RectTransform viewRect => viewport != null ? viewport : transform as RectTransform;

        /// <summary>
        /// 0 when the content's left edge is at the view's left edge, 1 when its right edge is at the
        /// view's right edge. Setting it moves the content and the horizontal scrollbar.
        /// </summary>
        public float horizontalNormalizedPosition
        {
            get
            {
                float viewMin = viewRect.rect.xMin, contentMin = ContentMinX();
                float hidden = content.rect.width - viewRect.rect.width;
                if (Mathf.Abs(hidden) < 0.001f) return viewMin > contentMin ? 1f : 0f;
                return (viewMin - contentMin) / hidden;
            }
            set
            {
                float hidden = content.rect.width - viewRect.rect.width;
                float wantedMin = viewRect.rect.xMin - value * hidden;
                float shift = wantedMin - ContentMinX();
                if (Mathf.Abs(shift) > 0.0001f || float.IsNaN(shift))
                    content.anchoredPosition = content.anchoredPosition + new Vector2(shift, 0f);
                if (horizontalScrollbar != null) horizontalScrollbar.value = value;
            }
        }

        // The content's left edge in the view's local space.
        private float ContentMinX()
        {
            Vector3 pivot = content.parent == viewRect ? content.localPosition : viewRect.InverseTransformPoint(content.position);
            return pivot.x + content.rect.xMin;
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The geometry read here follows isVertical. With isVertical false, positions, sizes and
/// the scrollbar use the horizontal axis, and x is negated so that items going right are checked
/// as items going down are.
/// </summary>
public class ScrollGridDynamicLoader : ScrollDynamicLoader
{
    public bool isVertical = true;

    public override void GetScrollableAreaParams()
    {
        scrollbar = isVertical ? GetComponent<ScrollRect>().verticalScrollbar : GetComponent<ScrollRect>().horizontalScrollbar;
        var GridLayoutGroup = GetComponent<ScrollRect>().content.gameObject.GetComponent<GridLayoutGroup>();
        itemScrollSize = isVertical ?
            GridLayoutGroup.cellSize.y + GridLayoutGroup.spacing.y :
            GridLayoutGroup.cellSize.x + GridLayoutGroup.spacing.x;
        visibleScrollSize = isVertical ?
            GetComponent<RectTransform>().rect.height :
            GetComponent<RectTransform>().rect.width;
    }

    internal override float GetItemPosition(IScrollItem item)
    {
        return isVertical ? item.GetRectTransform().anchoredPosition.y : -item.GetRectTransform().anchoredPosition.x;
    }

    internal override void CheckBoundsForItem(IScrollItem scrollItem)
    {
        float itemPosition = GetItemPosition(scrollItem);
        // Items sit at negative y going down. An item whose bottom edge is above the viewport top
        // is hidden.
        if (itemPosition - itemScrollSize > -scrolledOffset)
        {
            scrollItem.OnBecomeInvisible();
        }
        else if (-itemPosition > scrolledOffset + visibleScrollSize)
        {
            scrollItem.OnBecomeInvisible();
        }
        else
        {
            scrollItem.OnBecomeVisible();
        }
    }

    internal override float ScrolledOffset(float scrollSize)
    {
        // A vertical scrollbar value of 1 means the top, so the offset is inverted. Example: content
        // 1000, view 400, value 0.25 gives 600 × 0.75 = 450. A horizontal value of 0 is the left.
        return scrollSize < visibleScrollSize ? 0 : (scrollSize - visibleScrollSize) * (isVertical ? 1 - scrollbar.value : scrollbar.value);
    }

    internal override float GetScrollSize()
    {
        return isVertical ? 
            GetComponent<ScrollRect>().content.rect.height : 
            GetComponent<ScrollRect>().content.rect.width;
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only the vertical geometry is read here. With isVertical false, positions use x but sizes and
/// the scroll offset are still vertical.
/// </summary>
public class ScrollGridDynamicLoader : ScrollDynamicLoader
{
    public bool isVertical = true;

    public override void GetScrollableAreaParams()
    {
        scrollbar = GetComponent<ScrollRect>().verticalScrollbar;
        var GridLayoutGroup = GetComponent<ScrollRect>().content.gameObject.GetComponent<GridLayoutGroup>();
        itemScrollSize = GridLayoutGroup.cellSize.y + GridLayoutGroup.spacing.y;
        visibleScrollSize = GetComponent<RectTransform>().rect.height;
    }

    internal override float GetItemPosition(IScrollItem item)
    {
        return isVertical ? item.GetRectTransform().anchoredPosition.y : item.GetRectTransform().anchoredPosition.x;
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
        // A scrollbar value of 1 means the top, so the offset is inverted. Example: content 1000,
        // view 400, value 0.25 gives 600 × 0.75 = 450.
        return scrollSize < visibleScrollSize ? 0 : (scrollSize - visibleScrollSize) * (1 - scrollbar.value);
    }

    internal override float GetScrollSize()
    {
        return isVertical ? 
            GetComponent<ScrollRect>().content.rect.height : 
            GetComponent<ScrollRect>().content.rect.width;
    }
}

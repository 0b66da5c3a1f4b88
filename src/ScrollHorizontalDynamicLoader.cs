/*
 * Horizontal visibility check for a ScrollRect. GetScrollableAreaParams caches the horizontal
 * scrollbar and the view width. An item stays visible while any part of it overlaps the window
 * that runs from scrolledOffset to scrolledOffset plus that width.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollHorizontalDynamicLoader : ScrollDynamicLoader
{
    public override void GetScrollableAreaParams()
    {
        scrollbar = GetComponent<ScrollRect>().horizontalScrollbar;
        visibleScrollSize = GetComponent<RectTransform>().rect.width;
    }

    internal override float GetItemPosition(IScrollItem item)
    {
        // Rewritten for each item, so the bounds check must call this first.
        itemScrollSize = item.GetRectTransform().rect.width;
        return item.GetRectTransform().anchoredPosition.x;
    }

    internal override void CheckBoundsForItem(IScrollItem scrollItem)
    {
        float itemPosition = GetItemPosition(scrollItem);
        // The half-width terms treat anchoredPosition.x as the item's centre. Example: x 150,
        // width 100, offset 300 gives 200 < 300, so the item is hidden.
        if (itemPosition + itemScrollSize / 2 < scrolledOffset)
        {
            scrollItem.OnBecomeInvisible();
        }
        else if (itemPosition - itemScrollSize / 2 > scrolledOffset + visibleScrollSize)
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
        // A value of 0 is the left end. Example: content 1000, view 400, value 0.5 gives 300.
        // Content shorter than the view gives 0.
        return scrollSize < visibleScrollSize ? 0 : (scrollSize - visibleScrollSize) * scrollbar.value;
    }

    internal override float GetScrollSize()
    {
        return GetComponent<ScrollRect>().content.rect.width;
    }
}

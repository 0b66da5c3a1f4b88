/*
 * Vertical visibility check for a ScrollRect, reading item y positions as negative distances down
 * the content. Start caches the vertical scrollbar even when initOnStart is false, so
 * ScrolledOffset can still read it.
 */
using UnityEngine.UI;

public class ScrollVerticalDynamicLoader : ScrollDynamicLoader
{
    internal override void Start()
    {
        if (!initOnStart)
            scrollbar = GetComponent<ScrollRect>().verticalScrollbar;
        base.Start();
    }

    public override void GetScrollableAreaParams()
    {
        scrollbar = GetComponent<ScrollRect>().verticalScrollbar;
        visibleScrollSize = GetComponent<UnityEngine.RectTransform>().rect.height;
    }

    internal override float GetItemPosition(IScrollItem item)
    {
        // Overwritten for each item, so the bounds check depends on calling this first.
        itemScrollSize = item.GetRectTransform().rect.height;
        return item.GetRectTransform().anchoredPosition.y;
    }

    internal override void CheckBoundsForItem(IScrollItem scrollItem)
    {
        float itemPosition = GetItemPosition(scrollItem);
        // Read again on every check, so a resized view is picked up without another call to
        // GetScrollableAreaParams.
        visibleScrollSize = GetComponent<UnityEngine.RectTransform>().rect.height;
        // The item is above the window when its lower edge, y minus height, is still above
        // -scrolledOffset. Example: y -100, height 200, offset 400 gives -300 > -400, so the item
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
        // A value of 1 is the top, hence 1 - value. Example: content 1000, view 400, value 0.25
        // gives 450.
        return scrollSize < visibleScrollSize ? 0 : (scrollSize - visibleScrollSize) * (1 - scrollbar.value);
    }

    internal override float GetScrollSize()
    {
        return GetComponent<ScrollRect>().content.rect.height;
    }
}

/*
 * Base class for scroll-view loaders that keep a list of IScrollItem entries and tell each one
 * whether it is in view. CheckVisible asks the subclass for the content length, turns it into
 * scrolledOffset, and then runs CheckBoundsForItem for each item, so every check reads the same
 * fresh offset. The base geometry methods return 0 and do nothing, so a plain instance hides
 * nothing. GetScrollableAreaParams, which subclasses use to cache the scrollbar and view size,
 * runs from Start only when initOnStart is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScrollDynamicLoader : MonoBehaviour
{
    internal float visibleScrollSize;
    internal float itemScrollSize;
    internal float scrolledOffset;
    internal Scrollbar scrollbar;
    public bool initOnStart = true;

    public int ItemCount
    {
        get
        {
            return items.Count;
        }
    }

    internal List<IScrollItem> items = new List<IScrollItem>();

    // Use this for initialization
    internal virtual void Start()
    {
        if (initOnStart)
        {
            GetScrollableAreaParams();
        }
    }

    public virtual void GetScrollableAreaParams()
    {}

    internal virtual float GetItemPosition(IScrollItem item)
    {
        return 0f;
    }

    internal virtual float GetScrollSize()
    {
        return 0f;
    }

    public void AddItem(IScrollItem scrollItem)
    {
        items.Add(scrollItem);

    }

    public void CheckVisible()
    {
        float sscrollsize = GetScrollSize();
        scrolledOffset = ScrolledOffset(sscrollsize);
        for (int i = 0; i < items.Count; i++)
        {
            CheckBoundsForItem(items[i]);
        }
    }

    internal virtual float ScrolledOffset(float scrollSize)
    {
        return 0f;
    }

    internal virtual void CheckBoundsForItem(IScrollItem scrollItem)
    {}

    public void Clear()
    {
        items.Clear();
    }

    public void RemoveItem(IScrollItem packItem)
    {
        // Removes only the first matching reference; it does nothing if the item is absent.
        items.Remove(packItem);
    }
}

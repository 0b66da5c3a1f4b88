/*
 * Builds a scrolling list of gift items from pooled objects. FetchData releases the previous
 * items, adds unread entries before read ones, and registers each item with the dynamic loader.
 * Visibility is checked one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

 

public class GiftGridController : MonoBehaviour
{
	[SerializeField] private GSInstantiatePool newsPool;

    private ScrollDynamicLoader scrollDynamicLoader;
    private ScrollRect scrollRect;
    private List<NewsItem> giftItems = new List<NewsItem>();


    void Awake()
    {
        scrollDynamicLoader = GetComponent<ScrollDynamicLoader>();
        scrollRect = GetComponent<ScrollRect>();
    }


    /// <summary>
    /// Each item is taken from the pool under the scroll content, named after its id, and tracked
    /// both in giftItems and by the loader.
    /// </summary>
    private void Addtem(NewsItem.NewsInfo giftInfo)
    {
        GameObject newItem = newsPool.instantiateUIItem(scrollRect.content);
        NewsItem packItemScript = newItem.GetComponent<NewsItem>();
        packItemScript.InitAsGift(giftInfo);
        newItem.name = giftInfo.id.ToString();

        giftItems.Add(packItemScript);
        scrollDynamicLoader.AddItem(packItemScript);
    }

    private IEnumerator CheckVisibilityOnNextFrame() 
    {
        yield return null; 
        scrollDynamicLoader.CheckVisible();
        yield return null;
    }

    public void OnClosed()
    {
        ClearData();
    }

    void ClearData()
    {
        newsPool.unUseAll();
        giftItems.Clear();        
    }
    
    public void FetchData(List<NewsItem.NewsInfo> newsInfos)
    {
        ClearData();

        // Two passes keep the original order within each group: for [A read, B unread, C read] the
        // list shows B, A, C.
        for (int i = 0; i < newsInfos.Count; i++)
        {
            if(!newsInfos[i].readed)
                Addtem(newsInfos[i]);
        }

        for (int i = 0; i < newsInfos.Count; i++)
        {
            if (newsInfos[i].readed)
                Addtem(newsInfos[i]);
        }
        StartCoroutine(CheckVisibilityOnNextFrame());
    }
}

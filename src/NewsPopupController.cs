using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LORRONEXSocket;

/// <summary>
/// Builds the news list with unread items first and read items after, each group kept in its
/// original order.
/// </summary>
public class NewsPopupController : MonoBehaviour
{
    [SerializeField]
    GSInstantiatePool newsPool;

    ScrollDynamicLoader scrollDynamicLoader;
    ScrollRect scrollRect;

    List<NewsItem> newsItems = new List<NewsItem>();

    int bgIndex = 0;

    void Awake()
    {
        scrollDynamicLoader = GetComponent<ScrollDynamicLoader>();
        scrollRect = GetComponent<ScrollRect>();
    }

    /// <summary>
    /// Rows alternate backgrounds by insert position across both groups. For example, with 2 unread
    /// and 1 read, the backgrounds are 0, 1, 0.
    /// </summary>
    void Addtem(NewsItem.NewsInfo newsInfo)
    {
        var newItem = newsPool.instantiateUIItem(scrollRect.content).GetComponent<NewsItem>();
        newItem.InitNews(newsInfo, bgIndex%2);
        // The GameObject is named after the news id so rows can be identified.
        newItem.gameObject.name = newsInfo.id.ToString();
        newsItems.Add(newItem);
        scrollDynamicLoader.AddItem(newItem);
        bgIndex++;
    }

    
    IEnumerator CheckVisibilityOnNextFrame()
    {
        yield return 0;
        //update visible items
        scrollDynamicLoader.CheckVisible();
        //need to wait for layout rebuild
        yield return 0;
    }

    public void OnClosed()
    {
        ClearData();
    }
    /// <summary>
    /// Clearing the loader first avoids keeping rows that have already been returned to the pool.
    /// </summary>
    private void ClearData()
    {
        scrollDynamicLoader.Clear();
        newsPool.unUseAll();
        
       
        newsItems.Clear();
    }

    public void FetchData( List<NewsItem.NewsInfo> newsInfos)
    {
        ClearData();

        bgIndex = 0;
        for (int i = 0; i < newsInfos.Count; i++)
        {
            if (!newsInfos[i].readed)
            {
                Addtem(newsInfos[i]);
            }
        }
        for (int i = 0; i < newsInfos.Count; i++)
        {
            if (newsInfos[i].readed)
            {
                 Addtem(newsInfos[i]);
            }
        }
        StartCoroutine(CheckVisibilityOnNextFrame());
    }
}

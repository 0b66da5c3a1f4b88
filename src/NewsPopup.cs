using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LORRONEXSocket;

/// <summary>
/// Loads news through a native handle, marks items read on open, and keeps the badge count in step.
/// </summary>
public class NewsPopup : MonoBehaviour
{
    public bool fakeNews = false;

    [SerializeField]
    private SharedData sharedData;

    [SerializeField]
    private Assets.Scripts.UI.NewsPopupButton newsPopupButton;
    [SerializeField]
    private NewsPopupController newsPopupController;
    [SerializeField]
    private Button shadowButton;

    public bool IsAnimating { get { return GetComponent<Animation>().isPlaying; } }
    public bool IsOpened { get; set; }

    /// <summary>
    /// A zero handle means no load is pending. Update polls until ContentState reports that the
    /// load is done.
    /// </summary>
    private IntPtr newsLoadObject;

    bool isOpened = false;
    bool haveNews = false;
    List<NewsItem.NewsInfo> newsInfos = new List<NewsItem.NewsInfo>();


    void Start()
    {
        newsPopupButton.SetNewsCount(newsInfos.Count);
        newsLoadObject = sharedData.ContentLoadNews(); 
        if (fakeNews) 
            StartCoroutine(FakeDelay()); 
    }

    IEnumerator FakeDelay() 
    { 
        yield return new WaitForSeconds(1);
        
        // In fake mode the handle is replaced by an arbitrary non-zero value, so Update polls that
        // value instead.
        newsLoadObject = new IntPtr(2); 
    }

    void Update()
    {
        if (newsLoadObject != IntPtr.Zero)
        {
            IntPtr obj = IntPtr.Zero;
            int errId =0;
            if (sharedData.ContentState(newsLoadObject, ref obj, ref errId))
            {
                // The handle is cleared before parsing, so each load is processed only once, even
                // if the result is null.
                newsLoadObject = IntPtr.Zero;


                if (fakeNews)
                {
                    newsPopupButton.SetNewsCount(5);
                    this.haveNews = true;
                    this.newsInfos = new List<NewsItem.NewsInfo> { new NewsItem.NewsInfo { description = "123", id = 1, readed = false, title = "yo", type = "pack", url = string.Empty, value = "1" } };
                    UpdateNotificationCount();

                    return; 
                }

                if (obj != IntPtr.Zero)
                {
                    LORRONEXJson json = new LORRONEXJson(obj);
                    newsInfos = RequestData.ParseNews(json).ToList();

                    FilterNews(newsInfos);
                    UpdateNotificationCount();
                }
            }
        }
        if (!haveNews) return;
        if (isOpened)
        {
            if (newsInfos.Count < 1)
            {
                Close();
            }
        }
    }

    /// <summary>
    /// Stored read ids are applied in place, and only ever set readed to true.
    /// </summary>
    private void FilterNews(List<NewsItem.NewsInfo> list)
    {
        List<int> readedNews = sharedData.ReadedNews();
        for (int i = list.Count - 1; i >= 0; i--)
        {
            if (readedNews.Contains(list[i].id))
            {
                list[i].MarkAsReaded();
            }
        }
    }


    private void UpdateNotificationCount()
    {
        haveNews = newsInfos.Count > 0;
        newsPopupButton.SetNewsCount(CalculateUnreadCount(), haveNews);
    }
    private int CalculateUnreadCount()
    {
        int unreadCount = 0;
        for (int i = 0; i < newsInfos.Count; i++)
        {
            if (!newsInfos[i].readed)
            {
                unreadCount++;
            }
        }
        return unreadCount;
    }

    public void Open()
    {
        IsOpened = true;
        GetComponent<Animation>().Play("slidePopupOpen");

        StartCoroutine(FetchCoroutine());
    }

    private IEnumerator FetchCoroutine()
    {
        yield return new WaitForEndOfFrame();
        // The controller reads the readed flags before they are marked, so this open still shows
        // unread items first. Only then are the items marked read and the badge recounted.
        newsPopupController.FetchData(newsInfos);
        sharedData.MarkNewsAsReaded(newsInfos);
        UpdateNotificationCount();
        isOpened = true;
    }

    void OnOpened()
    {
        shadowButton.interactable = true;
    }

    public void Close()
    {
        Debug.Log("close news");
        isOpened = false;
        GetComponent<Animation>().Play("slidePopupClose");
        shadowButton.interactable = false;
    }

    void OnClosed()
    {
        newsPopupController.OnClosed();
        IsOpened = false;
    }
}

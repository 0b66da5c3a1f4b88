using System;
using UnityEngine;
using UnityEngine.UI;
using LORRONEXSocket;

/// <summary>
/// One pooled news row. Which field acts as its payload depends on newsType.
/// </summary>
public class NewsItem : MonoBehaviour, IScrollItem, GSInstantiatePoolItem.IHandler
{
    public enum NewsType
    {
        Offer,
        Pack,
        Category,
        Link,
        Text,
    }

    public class NewsInfo
    {
        public int id;
        public string value;
        public string type;
        public string title;
        public string description;
        public string url;
        public string giftType;
        public bool readed;
        public void MarkAsReaded()
        {
            readed = true;
        }
    }

    [SerializeField]
    private JalteVio.LORRONEXThreadedSprite sprite;
    [SerializeField]
    private Text description;
    [SerializeField]
    private Text title;
    [SerializeField]
    private Image unreadImg;

    public NewsType newsType;

    [SerializeField]
    private Sprite[] bgSprites;

    /// <summary>
    /// The value is kept as a string. GetIntValue parses it on demand.
    /// </summary>
    private string value; //int actually

    void Start()
    {
        GSInstantiatePoolItem itemHolder = GetComponent<GSInstantiatePoolItem>();
        if (itemHolder != null)
        {
            itemHolder.handler = this;
        }
    }

    public void InitNews(NewsInfo info, int bgIndex)
    {

        description.text = info.description;
        title.text = info.title;
        unreadImg.gameObject.SetActive(!info.readed);

        // bgIndex must be 0 or 1 to stay within bgSprites.
        GetComponent<Image>().sprite = bgSprites[bgIndex];

        // The match is exact and case-sensitive, and any unrecognized type falls back to Text. A
        // null type throws here.
        if (info.type.Equals("pack"))
        {
            newsType = NewsType.Pack;
        }
        else if (info.type.Equals("category"))
        {
            newsType = NewsType.Category;
        }
        else if(info.type.Equals("offer"))
        {
            newsType = NewsType.Offer;
        }
        else if(info.type.Equals("link"))
        {
            newsType = NewsType.Link;
        }
        else if (info.type.Equals("text"))
        {
            newsType = NewsType.Text;
        }
        else
        {
            newsType = NewsType.Text;
        }
        this.value = info.value;
        JalteVio.Processor.shared.loadSpriteUrl(sprite, info.url);
    }

    /// <summary>
    /// Gift display sets no unread marker and no background, and it always treats the news as a
    /// Pack.
    /// </summary>
    public void InitAsGift(NewsInfo info)
    {
        description.text = info.description;
        title.text = info.title;
        newsType = NewsType.Pack;
        value = info.value;
        JalteVio.Processor.shared.loadSpriteUrl(sprite, info.url);
    }

    /// <summary>
    /// This returns 0 when value is null or is not an integer.
    /// </summary>
    public int GetIntValue()
    {
        int val;
        int.TryParse(value, out val);
        return val;
    }

    public string GetStringValue()
    {
        return value;
    }

    
    public void OnBecomeInvisible()
    {
        if (sprite.isActiveAndEnabled)
        {
            sprite.gameObject.SetActive(false);
        }
    }

    public RectTransform GetRectTransform()
    {
       return GetComponent<RectTransform>();
    }
    public void OnBecomeVisible()
    {
        if (!sprite.isActiveAndEnabled)
        {
            sprite.gameObject.SetActive(true);
        }
    }
    public virtual void instantiatePoolItemChangedUsed(GSInstantiatePoolItem item)
    {
        if (!item.poolUsed)
        {
            UnUseItem();
        }
    }

    public void UnUseItem()
    {
        sprite.clear();
    }
}

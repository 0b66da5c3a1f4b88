using System.Collections.Generic;

/// <summary>
/// One offer of the "discount" content: its in-apps and the places where it may open.
/// </summary>
public class OfferInfo
{
    public string id;
    public string purchase_id;
    public string discount_image;
    public bool should_add_title;
    public string title;
    public List<string> places;
    public List<OfferInappInfo> inapps;
}

/// <summary>
/// A place's setting of the "discount" content: the chance of an offer opening there and the
/// count it starts from.
/// </summary>
public class OfferPlace
{
    public int chance;
    public string place;
    public int start;
}

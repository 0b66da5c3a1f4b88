/*
 * Builds an in-app offer from a JSON settings object; any "type" other than "removeADS" becomes
 * Pack.
 */
using UnityEngine;

public struct OfferInappInfo
{
	public string inapp_id;
	public string pack_id;
    public OfferInappType type;

    public enum OfferInappType
    {
        Pack,
        Premium
    }

	public OfferInappInfo(LORRONEXJson jSettings)
	{
        pack_id = jSettings["pack_id"].asString;
        inapp_id = jSettings["inapp"].asString;

        switch (jSettings["type"].asString)
        {
            case "pack":
                type = OfferInappType.Pack;
                break;
            case "removeADS":
                type = OfferInappType.Premium;
                break;
            default:
                type = OfferInappType.Pack;
                break;
        }
	}
}

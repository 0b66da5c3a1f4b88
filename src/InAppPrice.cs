/*
 * Loads the store price, micro amount and currency for one in-app id from native JSON at
 * construction. loaded becomes true only when all three fields are read without an exception. A
 * zero pointer leaves it false and the properties unset.
 */
using UnityEngine;

public class InAppPrice
{
    public bool loaded = false;

    public string Price { get; internal set; }
    public System.Int64 PriceMicro { get; internal set; }
    public string Currency { get; internal set; }

    public InAppPrice(string inappId)
    {
        System.IntPtr inAppInfo = SharedData.GetInAppPriceInfo(inappId);
        if (inAppInfo != System.IntPtr.Zero)
        {
            var inAppJson = new LORRONEXJson(inAppInfo);
            try
            {
                Price = inAppJson["price"].asString;
                PriceMicro = inAppJson["price_amount_micros"].asLong;
                Currency = inAppJson["price_currency_code"].asString;

                loaded = true;
            }
            catch (System.Exception e)
            {
                loaded = false;
                Debug.Log(string.Format("Failed load inapp price info. Purchase id = {0}. {1}", 
                                        inappId, e.Message));
            }
        }
    }
}

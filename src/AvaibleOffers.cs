/*
 * Keeps the offers from the latest server response grouped by placement, decides by a countdown
 * and a random roll whether a placement shows offers, and tracks which offers the user has seen.
 * CreateFromResponse rebuilds the placement map but skips the rebuild when the response matches
 * the previous one, so countdowns survive repeated identical responses. CheckAvaiblePosition reads
 * and lowers those countdowns, and DeleteOfferId prunes offers from the map. The seen list is
 * stored in persisted settings under seenOffersKey, written by MarkAsSeen and read by
 * UnseenOfferCount.
 */
using System.Collections.Generic;
using UnityEngine;

public class AvaibleOffers
{
    /// <summary>
    /// Key of the placement that holds every offer of the response. It is added after the server
    /// placements, so a server setting using this place would make Dictionary.Add throw.
    /// </summary>
    public const string allOffersKey = "all";

    public const string seenOffersKey = "user_seen_offers";

    private OfferResponse lastResponce;

    /// <summary>
    /// Maps a placement name to its countdown, chance and offers. Only CreateFromResponse fills it.
    /// </summary>
    private Dictionary<string, AvaiblePlaceForOffer> avaibleOffers = new Dictionary<string, AvaiblePlaceForOffer>();

    private System.Random rnd = new System.Random();

    public int OfferCount
    {
        get
        {
            if (avaibleOffers.ContainsKey(allOffersKey))
            {
                return avaibleOffers[allOffersKey].offers.Count;
            }
            return 0;
        }
    }

    public int UnseenOfferCount
    {
        get
        {
            if (avaibleOffers.ContainsKey(allOffersKey))
            {
                List<OfferInfo> allOffers = avaibleOffers[allOffersKey].offers;
                // Starts from the total and subtracts each offer whose purchase_id is in the
                // persisted seen list, e.g. 5 offers with 2 seen ids give 3.
                int unseenCount = allOffers.Count;

                List<string> seenList = new List<string>(SharedData.SettingsGetStringArray(AvaibleOffers.seenOffersKey));

                for (int i = 0; i < allOffers.Count; i++) {
                    if(seenList.Contains(allOffers[i].purchase_id)) {
                        unseenCount--;
                    }
                }
                return unseenCount;
            }
            return 0;
        }
    }

    public void CreateFromResponse(OfferResponse offerResponse)
    {
        if (lastResponce == null)
        {
            lastResponce = offerResponse;
        }
        else
        {
            // An identical response returns early, so the existing map is kept, including start
            // values that were already counted down.
            if (ResponceIsEqual(offerResponse))
            {
                return;
            }
            else
            {
                lastResponce = offerResponse;
            }
        }
        avaibleOffers.Clear();
        for (int i = 0; i < offerResponse.settings.Count; i++)
        {
            // When several settings share a place, the first one's chance and start are kept.
            if (!avaibleOffers.ContainsKey(offerResponse.settings[i].place))
            {
                avaibleOffers.Add(offerResponse.settings[i].place, new AvaiblePlaceForOffer(offerResponse.settings[i].chance, offerResponse.settings[i].start));
            }
        }
        // The all placement has chance 100 and start 1, so it passes the countdown at once and
        // always passes the roll of 1 to 99.
        avaibleOffers.Add(allOffersKey, new AvaiblePlaceForOffer(100, 1));
        avaibleOffers[allOffersKey].offers = new List<OfferInfo>(offerResponse.offers);
        for (int i = 0; i < offerResponse.offers.Count; i++)
        {
            // Offers are added only to places that some setting declared; other place names are
            // ignored.
            for (int j = 0; j < offerResponse.offers[i].places.Count; j++)
            {
                if (avaibleOffers.ContainsKey(offerResponse.offers[i].places[j]))
                {
                    avaibleOffers[offerResponse.offers[i].places[j]].offers.Add(offerResponse.offers[i]);
                }
            }
        }
    }

    public void DeleteOfferId(string purchaseId)
    {
        // Removes the id from every placement, including all, so OfferCount and later lookups no
        // longer see it.
        foreach (var offerPlace in avaibleOffers)
        {
            offerPlace.Value.TryDeletePurchaseId(purchaseId);
        }
    }

    public List<OfferInfo> CheckAvaiblePosition(string position)
    {
        if (avaibleOffers.ContainsKey(position))
        {
            // start works as a countdown. With start 3, the first two calls lower it to 2 and then
            // 1 and return null, and the third call rolls.
            if (avaibleOffers[position].start <= 1)
            {
                // Next(1, 100) yields 1 to 99, so chance 30 passes on 30 of 99 values, and any
                // chance of 99 or more always passes.
                int percent = rnd.Next(1, 100);
                if (percent <= avaibleOffers[position].chance)
                {
                    // This local shadows the field, hence this.avaibleOffers below. Only offers
                    // whose price OfferManager reports as loaded are returned, so the list can be
                    // empty.
                    List<OfferInfo> avaibleOffers = new List<OfferInfo>();
                    foreach (var offer in this.avaibleOffers[position].offers)
                    {
                        if (OfferManager.IsOfferPriceLoaded(offer))
                        {
                            avaibleOffers.Add(offer);
                        }
                    }
                    return avaibleOffers;
                }
            }
            else
            {
                avaibleOffers[position].start--;
            }
        }

        // null covers three cases: an unknown position, a countdown step and a failed roll.
        return null;
    }

    public void MarkAsSeen(List<string> offers)
    {
        if (offers == null || offers.Count == 0)
        {
            return;
        }

        // Merges the new ids into the stored array without duplicates and writes the whole array
        // back.
        string[] seenOffers = SharedData.SettingsGetStringArray(seenOffersKey);

        List<string> offersList = new List<string>(seenOffers);
        for (int i = 0; i < offers.Count; i++) {
            if (!offersList.Contains(offers[i])) {
                offersList.Add(offers[i]);
            }   
        }

        SharedData.SettingsSetStringArray(AvaibleOffers.seenOffersKey, offersList.ToArray());
    }

    private bool ResponceIsEqual(OfferResponse responce)
    {
        // The comparison is order-sensitive: the same offers or settings in another order count as
        // different and trigger a rebuild.
        if (lastResponce.offers.Count != responce.offers.Count
            || lastResponce.settings.Count != responce.settings.Count)
        {
            return false;
        }

        for (int i = 0; i < lastResponce.offers.Count; i++)
        {
            if (!lastResponce.offers[i].purchase_id.Equals(responce.offers[i].purchase_id))
            {
                return false;
            }
            if (lastResponce.offers[i].places.Count != responce.offers[i].places.Count)
            {
                return false;
            }
            for (int j = 0; j < lastResponce.offers[i].places.Count; j++)
            {
                if (!lastResponce.offers[i].places[j].Equals(responce.offers[i].places[j]))
                {
                    return false;
                }
            }
        }

        for (int i = 0; i < lastResponce.settings.Count; i++)
        {
            if (lastResponce.settings[i].chance != responce.settings[i].chance ||
                !lastResponce.settings[i].place.Equals(responce.settings[i].place) ||
                lastResponce.settings[i].start != responce.settings[i].start)
            {
                return false;
            }
        }

        return true;
    }
}

/*
 * Holds one placement's display chance, countdown start value and offer list, and removes offers
 * by purchase id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AvaiblePlaceForOffer
{
    public int chance;

    public int start;

    public List<OfferInfo> offers = new List<OfferInfo>();

    public AvaiblePlaceForOffer(int chance, int start)
    {
        this.chance = chance;
        this.start = start;
    }

    public void TryDeletePurchaseId(string purchaseId)
    {
        // Walks backward so RemoveAt does not shift items that are still to be checked; every
        // match is removed.
        for (int i = offers.Count - 1; i >= 0; i--)
        {
            if (offers[i].purchase_id.Equals(purchaseId))
            {
                offers.RemoveAt(i);
            }
        }
    }
}

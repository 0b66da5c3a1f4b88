/*
 * Holds a parsed offer reply: the offer list and the place settings.
 */
using System.Collections.Generic;
using UnityEngine;

public class OfferResponse
{
    public List<OfferInfo> offers;
    public List<OfferPlace> settings;
}

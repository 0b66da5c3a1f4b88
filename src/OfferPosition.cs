/*
 * Holds one offer position string, set once by the constructor.
 */
using UnityEngine;

public class OfferPosition
{
    public readonly string position;
    public OfferPosition(string position)
    {
        this.position = position;
    }
}

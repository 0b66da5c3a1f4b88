/*
 * Forwards offer content, clearing and the seen-offer list to an OfferLayoutController and keeps
 * no state of its own.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class OfferPopup : MonoBehaviour
{
    [SerializeField]
    private OfferLayoutController offerLayoutController;
    public List<string> SeenOffers { get { return offerLayoutController.SeenOffers; } }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SetOfferContent(List<OfferInfo> infos)
    {
        offerLayoutController.SetContent(infos);
    }

    public void SetOfferContent(OfferInfo offerResponse)
    {
        offerLayoutController.SetContent(offerResponse);
    }

    public void ClearData()
    {
        offerLayoutController.ClearData();
    }
}

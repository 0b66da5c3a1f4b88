using UPJ.Internal.Json;

/// <summary>
/// Four independent purpose flags. Any combination is valid, and the choice popup can send a
/// partial set.
/// </summary>
public struct GDPRConsent
{
    public bool AllowedPurposeStorageAndAccess;
    public bool AllowedPurposeAdPersonalisation;
    public bool AllowedPurposeAdSelectionAndDelivery;
    public bool AllowedPurposeMeasurement;

    public GDPRConsent(bool AllowedPurposeStorageAndAccess,
                       bool AllowedPurposeAdPersonalisation,
                       bool AllowedPurposeAdSelectionAndDelivery,
                       bool AllowedPurposeMeasurement)
    {
        this.AllowedPurposeStorageAndAccess = AllowedPurposeStorageAndAccess;
        this.AllowedPurposeAdPersonalisation = AllowedPurposeAdPersonalisation;
        this.AllowedPurposeAdSelectionAndDelivery = AllowedPurposeAdSelectionAndDelivery;
        this.AllowedPurposeMeasurement = AllowedPurposeMeasurement;
    }

    public static GDPRConsent AllEnabled()
    {
        return new GDPRConsent(true, 
                               true, 
                               true, 
                               true);
    }

    public static GDPRConsent AllDisabled()
    {
        return new GDPRConsent(false,
                               false,
                               false,
                               false);
    }
}

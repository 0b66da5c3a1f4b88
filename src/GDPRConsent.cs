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

/// <summary>
/// Consent purposes; the value is the purpose's bit position in the consent string's 24-bit
/// purposes field, counted from the left from 0 (purpose number less one), as
/// GDPRConsentStringSettings.PurposesAllowedBitMask reads it.
/// </summary>
public enum GDPRPurpose
{
	GDPRPurposeStorageAndAccess = 0,
	GDPRPurposeAdPersonalisation = 1,
	GDPRPurposeAdSelectionAndDelivery = 2,
	GDPRPurposeMeasurement = 4
}

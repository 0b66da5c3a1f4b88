using System;
using System.Collections.Generic;

/// <summary>
/// Helper class to set settings about GDPR Consent String, pursuant to IAB specification's v1.1.0
/// See: https://github.com/InteractiveAdvertisingBureau/GDPR-Transparency-and-Consent-Framework/blob/master/Consent%20string%20and%20vendor%20list%20formats%20v1.1%20Final.md
/// </summary>
public class GDPRConsentStringSettings
{

    /// <summary>
    /// 6 bit - Version
    /// </summary>
    public int Version;

    /// <summary>
    /// 36 bit - Created - Datetime the consent was given in Unix timestamp NTP form but in deciseconds
    /// </summary>
    public ulong CreatedTS;

    /// <summary>
    /// 36 bit Deciseconds (ds) - Datetime when consent was last updated in Unix timestamp NTP form but in deciseconds
    /// </summary>
    public ulong UpdatedTS;

    /// <summary>
    /// 12 bit - CmpId - Consent Management Platform ID, unique per CMP provider
    /// </summary>
    public int CmpId;

    /// <summary>
    /// 12 bit - CmpVersion - Version of the CMP used
    /// </summary>
    public int CmpVersion;

    /// <summary>
    /// 6 bit - ConsentScreen - Identifies the screen the user gave their consent from
    /// </summary>
    public int ConsentScreen;

    /// <summary>
    /// 12 bit - ConsentLanguage - Language the CMP was configured for to obtain consent
    /// </summary>
    public string ConsentLanguage;

    /// <summary>
    /// 12 bit - VendorListVersion - Version of the vendor list used in last consent update
    /// </summary>
    public int VendorListVersion;

    /// <summary>
    /// 16 bit - MaxVendorId - Max vendor ID for this consent string
    /// </summary>
    public int MaxVendorId;

    /// <summary>
    /// 1 bit - EncodingType - Whether or not the string encodes each possibile vendor ID (0) or a range (1)
    /// </summary>
    public int EncodingType;

    /// <summary>
    /// 1 bit - DefaultConsent - Whether or not the presence of each vendor ID (or range) is a yes (0) or no (1)
    /// </summary>
    public bool DefaultConsent;

    public GDPRConsentStringSettings() {}

    /// <summary>
    /// The CMP id, CMP version, vendor list version and max vendor id keep the defaults set by
    /// RetDefaultValues.
    /// </summary>
    public GDPRConsentStringSettings(ulong createdTS, ulong updatedTS, int consentScreen, string consentLanguage, List<GDPRPurpose> purposesAllowed, bool defaultConsent)
    {
        // Defaults are set first so the constructor arguments that follow override them.
        RetDefaultValues();

        CreatedTS = createdTS;
        UpdatedTS = updatedTS;
        ConsentScreen = consentScreen;
        ConsentLanguage = consentLanguage;

        PurposesAllowed = purposesAllowed;

        DefaultConsent = defaultConsent;
    }

    /// <summary>
    /// Arguments are positional; callers must keep the order cmpId, cmpVersion, consentScreen, then
    /// the language string.
    /// </summary>
    public GDPRConsentStringSettings(ulong createdTS, ulong updatedTS, int cmpId, int cmpVersion, int consentScreen, string consentLanguage, int vendorListVersion, List<GDPRPurpose> purposesAllowed, int maxVendorId, bool defaultConsent, List<int> vendorsForbidden)
    {
        RetDefaultValues();

        CreatedTS = createdTS;
        UpdatedTS = updatedTS;
        CmpId = cmpId;
        CmpVersion = cmpVersion;
        ConsentScreen = consentScreen;
        ConsentLanguage = consentLanguage;
        VendorListVersion = vendorListVersion;

        PurposesAllowed = purposesAllowed;
        MaxVendorId = maxVendorId;

        DefaultConsent = defaultConsent;
        
        VendorsForbidden = vendorsForbidden;
    }

    public List<GDPRPurpose> PurposesAllowed = new List<GDPRPurpose>();
    public List<int> VendorsAllowed;
    public List<int> VendorsForbidden;

    /// <summary>
    /// CreatedTS is taken as milliseconds: 1510082155400 / 100 gives 15100821554 deciseconds.
    /// </summary>
    public ulong CreatedTSDeciseconds { get { return CreatedTS / 100; } }
    public ulong UpdatedTSDeciseconds { get { return UpdatedTS / 100; } }

    /// <summary>
    /// 12 bit - ConsentLanguage code
    /// </summary>
    public ulong ConsentLanguageCode {
        // Each letter becomes its offset from 'A' in 6 bits, and only the first two letters are
        // used: "en" gives E=4 and N=13, so 4*64+13 = 269.
        get{
            string _tempStr = ConsentLanguage.ToUpper ();

            ulong result = 0;
            char capA = 'A';

            for (int i = 0; i < 2 && i < _tempStr.Length; i++) {
                // A non-letter gives an out-of-range offset; the 0x3F mask keeps it to 6 bits.
                byte charCode = (byte)(_tempStr [i] - capA);
                result <<= 6;
                result += charCode & 0x3FUL;
            }

            return result;
        }
    }

    /// <summary>
    /// 24 bit - PurposesAllowed - A sequence of 24 consecutive bits, where the bit with bit number N (with the left-most bit being number 1) is set if the user gave permission for purpose N beforehand.
    /// </summary>
	public ulong PurposesAllowedBitMask { 
		// Enum value i ends up at bit i+1 counted from the left of the 24 bits; values outside the
		// enum or above 23 never set a bit.
		get { 
			ulong result = 0;
			for (int i = 0; i < 24; i++) {
				result <<= 1;
				if (Enum.IsDefined (typeof(GDPRPurpose), i) && PurposesAllowed.Contains ((GDPRPurpose)i)) {
					result++;
				}
			}
			return result;
		}
	}

	public List<int> VendorsList {
		get {
			// When DefaultConsent is true, the listed ids are the exceptions that are refused;
			// otherwise they are the ones allowed.
			return DefaultConsent ? VendorsForbidden : VendorsAllowed;
		}
	}

	public int VendorsNumEntries {
		get {
			return VendorsList.Count;
		}
	}

	//for now we return default - 0
	public ulong VendorEntryEncodingAt(int index) {
		// Returning 0 makes every entry a single vendor id.
		return 0;
	}

	public int VendorEntryVendorIdAt(int index) {
		return VendorsList [index];
	}

	/// <summary>
	/// The constructors reset the vendor lists here, so a list passed to a constructor replaces the
	/// new empty one.
	/// </summary>
	private void RetDefaultValues() {
        Version = 1;
 
		CmpId = 0;

		CmpVersion = 0;

		VendorListVersion = 26;

		MaxVendorId = 280;

        EncodingType = 1;
        DefaultConsent = false;
        
        VendorsAllowed = new List<int>();
        VendorsForbidden = new List<int>();
    }
}

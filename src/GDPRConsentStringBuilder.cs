/*
 * Builds a consent string by writing settings fields as fixed-width binary fields, in a fixed
 * order, into a bit string of '0'/'1' characters. GDPRConsentStringHelper then packs that bit
 * string into URL-safe Base64. Field values come from GDPRConsentStringSettings, several through
 * computed properties such as the deciseconds timestamps, language code and purposes mask.
 * ConsentStringParts is the only working state: BuildWith clears it before and after each build.
 * The public fields keep the results of the last call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Helper class to build GDPR Consent String, pursuant to IAB specification's v1.1.0
/// See: https://github.com/InteractiveAdvertisingBureau/GDPR-Transparency-and-Consent-Framework/blob/master/Consent%20string%20and%20vendor%20list%20formats%20v1.1%20Final.md
/// </summary>
public class GDPRConsentStringBuilder
{
    /// <summary>
    /// URL-safe Base64 result of the last BuildWith call, or empty before any call.
    /// </summary>
    public string ConsentString;
    /// <summary>
    /// 24 '0'/'1' characters of the purposes mask, with the leftmost character for GDPRPurpose
    /// value 0.
    /// </summary>
    public string PurposeConsentsString;
    /// <summary>
    /// After BuildWith this holds MaxVendorId '1' characters whatever the vendor list holds, for
    /// example 280 ones with the defaults.
    /// </summary>
    public string VendorConsentsString;

    /// <summary>
    /// Holds the fields in write order, so the order of addPart calls is the bit order of the
    /// output.
    /// </summary>
    private List<string> ConsentStringParts = new List<string>();
	
    public GDPRConsentStringBuilder()
    {
        ConsentString = string.Empty;
        PurposeConsentsString = string.Empty;
        VendorConsentsString = string.Empty;
    }

	/// <summary>
	/// The header is 186 bits: 6+36+36+12+12+6+12+12+24+16+1+1+12. Each vendor entry of type 0 adds
	/// 17 more bits. With one entry that gives 203 bits, padded to 208 bits (26 bytes), which is 36
	/// Base64 characters with one '=' trimmed, so 35 characters.
	/// </summary>
	public string BuildWith(GDPRConsentStringSettings settings)
	{
        // Clearing first keeps parts left by an earlier call that threw partway from being
        // prepended.
        ConsentStringParts.Clear();

        /// Version
        addPart(GDPRConsentStringHelper.DecimalToBitString((ulong)settings.Version, 6));
		
        /// Created
        addPart(GDPRConsentStringHelper.DecimalToBitString(settings.CreatedTSDeciseconds, 36));
		
        /// LastUpdated
        addPart(GDPRConsentStringHelper.DecimalToBitString(settings.UpdatedTSDeciseconds, 36));
		
        /// CmpId
        addPart(GDPRConsentStringHelper.DecimalToBitString((ulong)settings.CmpId, 12));
		
        /// CmpVersion
        addPart(GDPRConsentStringHelper.DecimalToBitString((ulong)settings.CmpVersion, 12));
		
        /// ConsentScreen
        addPart(GDPRConsentStringHelper.DecimalToBitString((ulong)settings.ConsentScreen, 6));
		
        /// ConsentLanguage
        addPart(GDPRConsentStringHelper.DecimalToBitString(settings.ConsentLanguageCode, 12));
		
        /// VendorListVersion
        addPart(GDPRConsentStringHelper.DecimalToBitString((ulong)settings.VendorListVersion, 12));
		
        /// PurposesAllowed
        addPart(GDPRConsentStringHelper.DecimalToBitString(settings.PurposesAllowedBitMask, 24));
		
        /// MaxVendorId
        addPart(GDPRConsentStringHelper.DecimalToBitString((ulong)settings.MaxVendorId, 16));
		
        /// EncodingType
        addPart(GDPRConsentStringHelper.DecimalToBitString((ulong)settings.EncodingType, 1));
		
        /// DefaultConsent
        addPart(GDPRConsentStringHelper.DecimalToBitString((ulong)(settings.DefaultConsent ? 1 : 0), 1));

        /// NumEntries
        ulong numEntries = (ulong)settings.VendorsNumEntries;
        // DecimalToBitString keeps only the low bits that fit, so 4096 or more entries would
        // silently wrap in this 12-bit field.
        addPart(GDPRConsentStringHelper.DecimalToBitString(numEntries, 12));

        // i holds the entry count and j is the entry index.
        for (int i = settings.VendorsNumEntries, j = 0; j < i; j++)
        {
            /// EncodingType
            ulong entryEncodingType = settings.VendorEntryEncodingAt(j);
            addPart(GDPRConsentStringHelper.DecimalToBitString(entryEncodingType, 1));

            // Only type 0 writes a payload, a 16-bit vendor id. Any other type adds just its 1-bit
            // marker.
            if (entryEncodingType == 0)
            {
                /// EncodingType RANGE
                addPart(GDPRConsentStringHelper.DecimalToBitString((ulong)settings.VendorEntryVendorIdAt(j), 16));
            }

        }

        /// Build The Base64 Consent String
        string bitString = string.Concat(ConsentStringParts.ToArray());
		// The helper pads with trailing zero bits to a whole byte before encoding.
		ConsentString = GDPRConsentStringHelper.BitStringToBase64String(bitString);
		
		/// Update Consent String Fields
		PurposeConsentsString = GDPRConsentStringHelper.DecimalToBitString(settings.PurposesAllowedBitMask, 24);
		VendorConsentsString = string.Empty.PadRight(settings.MaxVendorId, '1');
				
        ConsentStringParts.Clear();
 
		return ConsentString;
	}

    void addPart(string part)
    {
        ConsentStringParts.Add(part);
    }
}

/*
 * Debug.Log checks for the consent string code. decodeEncodeTest sends each sample string through
 * Base64StringToBitString and back through BitStringToBase64String, then logs whether the result
 * equals the input. composeExampleTest fills settings with a known example and compares
 * GDPRConsentStringBuilder output to an expected string. Results appear only in the log; nothing
 * fails or throws on a mismatch.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GDPRTest
{
	static Action<string> hs;


	/// <summary>
	/// Tests the decode encode.
	/// </summary>
    public static void decodeEncodeTest()
    {
        Debug.Log("------------------------------------------------------");
        Debug.Log("decode / encode test");

        // Decoding yields whole bytes, so re-encoding adds no padding bits and should reproduce
        // each sample exactly.
        List<string> consentStrings = new List<string>() {
			"BOEFEAyOEFEAyAHABDENAI4AAAB9vABAASA",
			"BONiGz2OODe-bABABBENAXAAAAAQCAAA",
			"BONiGz2OODfCDABABBENAX-AAAAQB7______b9_3__7v9uT7Kr_K7VfxiHGQr2hGVA8KBOAo",
			"BONiGz2OODfKxABABDENAXAAAAAQCAAA"
        };

        consentStrings.ForEach(consentString =>
        {
            Debug.Log("///");
            Debug.Log("Consent string: " + consentString);
            // Each byte becomes 8 characters, so the bit string length is a multiple of 8.
            string _bitString = GDPRConsentStringHelper.Base64StringToBitString(consentString);
            Debug.Log("bitString: " + _bitString);
            string _base64String = GDPRConsentStringHelper.BitStringToBase64String(_bitString);
            Debug.Log("base64String: " + _base64String + "\tString match: " + (_base64String.Equals(consentString) ? "YES" : "NO !!!"));
        });

		Debug.Log("decode / encode test complete");
	}

	/// <summary>
	/// Test the ConsentString Creation Process
	/// using the original example given at https://github.com/InteractiveAdvertisingBureau/GDPR-Transparency-and-Consent-Framework/blob/master/Consent%20string%20and%20vendor%20list%20formats%20v1.1%20Final.md#example
	/// </summary>
    public static void composeExampleTest()
    {
        Debug.Log("-------------------------------------------------------");
        Debug.Log("compose example test");

        // Expected output for the settings built below.
        string exampleConsentString = "BOEFEAyOEFEAyAHABDENAI4AAAB9vABAASA";

        // Milliseconds; the settings divide by 100, so the builder writes 15100821554 deciseconds,
        // which fits 36 bits.
        long createdTS = 1510082155400;
        long updatedTS = 1510082155400;
        int consentScreen = 7;
        int consentLanguage = 1;
        int policyVersion = 3;
        // Encoded by ConsentLanguageCode as ('E'-'A')<<6 + ('N'-'A') = 4*64 + 13 = 269.
        string cleanLanguage = "en";
        int vendorListVersion = 8;

        List<GDPRPurpose> purposesAllowed = new List<GDPRPurpose>() {
            GDPRPurpose.GDPRPurposeStorageAndAccess,
            GDPRPurpose.GDPRPurposeAdPersonalisation,
            GDPRPurpose.GDPRPurposeAdSelectionAndDelivery
        };

		// Fits the 16-bit MaxVendorId field.
		int maxVendorId = 2011;
		// With default consent true, VendorsList returns VendorsForbidden, so vendor 9 is written
		// as the single 17-bit entry.
		bool defaultConsent = true;
        List<int> vendorsForbidden = new List<int>()
        {
            9
        };

		GDPRConsentStringSettings _settings = new GDPRConsentStringSettings ((ulong)createdTS, (ulong)updatedTS, consentScreen, consentLanguage, policyVersion, cleanLanguage, vendorListVersion, purposesAllowed, maxVendorId, defaultConsent, vendorsForbidden);

		GDPRConsentStringBuilder builder = new GDPRConsentStringBuilder ();
		string consentString = builder.BuildWith (_settings);

        Debug.Log("consentString: " + consentString);
        Debug.Log("exampleConsentString: " + exampleConsentString);
        // Exact string comparison, so any single differing bit shows as a mismatch.
        Debug.Log("compose example test string match: " + (consentString.Equals(exampleConsentString) ? "YES" : "NO !!!"));
        Debug.Log("compose example test complete");
    }

    public static void composeJigsawParticularVendorsTest()
    {
        Debug.Log("------------------------------------------------------");
        Debug.Log("compose jigsaw particular vendors test");
		Debug.Log("");
        Debug.Log("compose jigsaw particular vendors complete");
    }

    public static void composeJigsawAllVendorsTest()
    {

    }

    static DateTime dateTimeOrigin = new DateTime(1970, 1, 1, 0, 0, 0);
}

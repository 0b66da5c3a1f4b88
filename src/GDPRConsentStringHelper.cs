/*
 * Converts between URL-safe Base64 consent strings and strings of '0'/'1' characters, most
 * significant bit first. Decoding restores the standard Base64 alphabet and '=' padding, decodes
 * to bytes, then expands each byte into 8 characters. Encoding pads with zero bits to a whole
 * number of bytes, packs every 8 characters into a byte, Base64-encodes it, switches to the
 * URL-safe alphabet and strips '='. Both directions use the same bit order, so a decoded string
 * re-encodes to the same bytes.
 */
using UnityEngine;

/// <summary>
/// Helper class for GDPR Consent String (IAB Europe) version 1.1.0.
/// See: https://github.com/InteractiveAdvertisingBureau/GDPR-Transparency-and-Consent-Framework/blob/master/Consent%20string%20and%20vendor%20list%20formats%20v1.1%20Final.md
/// </summary>
public class GDPRConsentStringHelper
{
	/// <summary>
	/// Returns the bit string from Base64 encoded string.
	/// </summary>
    public static string Base64StringToBitString(string base64String)
    {
        string _urlDecodedBase64String = UrlDecodeBase64String(base64String);

        byte[] byteArray = Base64StringToByteArray(_urlDecodedBase64String);

        ulong bytesCount = (ulong)byteArray.Length;
        ulong charsCount = 0;
        // charsCount is set to eight times bytesCount.
        char[] charArray = ByteArrayToPrintableCharArray(byteArray, bytesCount, ref charsCount);

        string bitString = CharArrayToBitString(charArray);
        return bitString;
    }

    /// <summary>
    /// Fills the array from the right, taking the lowest bit each step, so bits above length are
    /// dropped: (5, 4) gives "0101" and (17, 4) gives "0001".
    /// </summary>
    public static string DecimalToBitString(ulong number, int length)
    {
        ulong _number = number;
        char[] bits = new char[length];
        for (int i = length; i > 0; )
        {
            if ((_number & 0x01) != 0) bits[--i] = '1';
            else bits[--i] = '0';
            _number >>= 1;
        }
        return CharArrayToBitString(bits);
    }

    public static string BitStringToBase64String(string bitString) {

		string safeBitString = SafeBitString (bitString);

		ulong bytesCount = 0;
		byte[] byteArray = BitStringToByteArray (safeBitString, ref bytesCount);

		string base64String = System.Convert.ToBase64String (byteArray);
		string urlEncodedBase64String = UrlEncodeBase64String (base64String);
		return urlEncodedBase64String;
	}

    static string UrlDecodeBase64String(string base64String)
    {
        string s = base64String.Replace('-', '+').Replace('_', '/');
        // Rounds the length up to a multiple of 4, so 35 characters become 36 with one '='.
        int mod4 = ((s.Length + 3) / 4) * 4;
        return s.PadRight(mod4, '=');
    }


    public static byte[] Base64StringToByteArray(string base64String) {
		// Convert.FromBase64String throws FormatException on malformed input.
		byte[] byteArray = System.Convert.FromBase64String (base64String);
		return byteArray;
	}

    public static char[] ByteArrayToPrintableCharArray(byte[] byteArray, ulong bytesCount, ref ulong charsCount)
    {
        charsCount = bytesCount * 8;
        char[] charArray = new char[charsCount];

        ulong j = 0;
        for(ulong i = 0; i < bytesCount; i++) {
            byte _byte = byteArray[i];

            // n starts one past this byte's last slot and moves back to j, so the lowest bit lands
            // last and the byte's first character is its top bit: 0x05 gives "00000101".
            for(ulong n = 8 * (i + 1); n > j;) {
                if ((_byte & 0x01) != 0) charArray[--n] = '1';
                else charArray[--n] = '0';
                _byte >>= 1;
            }

            // j becomes the start of the next byte's 8-character block.
            j = 8 * (i + 1);
        }

        return charArray;
    }

    public static string CharArrayToBitString(char[] byteArray)
    {
        return new string(byteArray);
    }

	public static string SafeBitString(string unsafeBitString) {
		// Rounds up to a multiple of 8, so 203 becomes 208.
		int _safeLength = ((int)(unsafeBitString.Length + 7) / 8) * 8;
		return unsafeBitString.PadRight (_safeLength, '0');
	}

	public static byte[] BitStringToByteArray (string bitString, ref ulong bytesCount) {
		char[] charArray = bitString.ToCharArray ();

		ulong byteLength = 8;
		// Integer division drops a trailing partial byte, which is why BitStringToBase64String
		// pads first.
		bytesCount = (ulong) (bitString.Length) / byteLength;
		byte[] byteArray = new byte[bytesCount];

		for (ulong i = 0; i < bytesCount; i++) {

			byte powValue = 1;
			byte byteResult = 0;

			for (ulong j = 0; j < byteLength; j++) {
				// j = 0 reads the block's last character with weight 1, and j = 7 reads its first
				// with weight 128. Any character other than '1' counts as 0.
				ulong index = i * byteLength + (byteLength - 1) - j;
				if (charArray [index] == '1') {
					byteResult += powValue;
				}
				powValue *= 2;
			}

			byteArray [i] = byteResult;
		}

		return byteArray;
	}

	public static string UrlEncodeBase64String (string base64String) {
		string _tempStr = base64String.Replace ('+', '-');
		_tempStr = _tempStr.Replace ('/', '_');
		// Strips the '=' padding, which UrlDecodeBase64String restores when decoding.
		return _tempStr.TrimEnd (new char[]{'='});
	}
}

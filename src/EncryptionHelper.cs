/*
 * Reversible character XOR scrambling plus UTF-8 Base64 encoding and decoding. Each method catches
 * its own exceptions and returns an empty string instead.
 */
using System;
using System.Text;

public static class EncryptionHelper
{
    public static string EncryptDecrypt(string szPlainText, string szEncryptionKey)
    {
        try
        {
            StringBuilder szInputStringBuild = new StringBuilder(szPlainText);
            StringBuilder szOutStringBuild = new StringBuilder(szPlainText.Length);
            char Textch;
            for (int iCount = 0; iCount < szPlainText.Length; iCount++)
            {
                Textch = szInputStringBuild[iCount];
                for (int iCounter = 0; iCounter < szEncryptionKey.Length; iCounter++)
                {
                    // XORing with every key character in turn equals one XOR with all of them
                    // combined: key "ab" gives 0x61^0x62 = 0x03, so 'A' (0x41) becomes 'B' (0x42),
                    // and a second pass restores it. An empty key leaves the text unchanged.
                    Textch = (char)(Textch ^ szEncryptionKey[iCounter]);
                }
                szOutStringBuild.Append(Textch);
            }
            return szOutStringBuild.ToString();
        }
        catch
        {
            // A null text or key throws and ends up here.
            return "";
        }
    }

    public static string Base64Encode(string plainText)
    {
        try
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }
        catch { }
        return "";
    }

    public static string Base64Decode(string base64EncodedData)
    {
        try
        {
            if(base64EncodedData == null)
            {
                return "";
            }
            // This exact literal is treated like null and yields an empty string.
            if (base64EncodedData == "evaluation copy")
            {
                return "";
            }
            // Input that isn't valid Base64 throws FormatException and yields an empty string.
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }
        catch { }
        return "";
    }

}

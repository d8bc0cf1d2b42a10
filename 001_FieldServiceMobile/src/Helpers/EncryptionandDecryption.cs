namespace FieldServiceMobile.Helpers
{
    using System;
    using System.Text;

    public class EncryptionandDecryption
    {
        /// <summary>
        /// UTF-8 bytes as Base64, e.g. "hi" gives "aGk="; null input throws.
        /// </summary>
        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }

        public static string Base64Decode(string base64EncodedData)
        {
            // Throws FormatException when the input is not valid Base64.
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return Encoding.UTF8.GetString(base64EncodedBytes, 0, base64EncodedBytes.Length);
        }
    }
}

/*
 * Converts strings to and from Base64 over their UTF-8 bytes. It also hashes passwords with salted
 * PBKDF2, so they can be checked later but not recovered.
 */
namespace FieldServiceMobile.Helpers
{
    using System;
    using System.Security.Cryptography;
    using System.Text;

    public class EncryptionandDecryption
    {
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

        /// <summary>
        /// A salted PBKDF2 hash of the password, "salt:hash" in Base64; the password can't be read
        /// back from it, only checked with VerifyPassword.
        /// </summary>
        public static string HashPassword(string password)
        {
            // A fresh random 16-byte salt on each call means hashing the same password twice gives
            // two different strings.
            var salt = new byte[16];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }
            return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(Pbkdf2(password, salt));
        }

        public static bool VerifyPassword(string password, string hashed)
        {
            // Base64 never contains a colon, so a well-formed value splits into exactly two parts,
            // and any other count returns false. Malformed Base64 in either part throws.
            var parts = hashed.Split(':');
            // FixedTimeEquals takes the same time wherever the bytes differ.
            return parts.Length == 2 && CryptographicOperations.FixedTimeEquals(Pbkdf2(password, Convert.FromBase64String(parts[0])), Convert.FromBase64String(parts[1]));
        }

        static byte[] Pbkdf2(string password, byte[] salt)
        {
            // 100000 iterations of HMAC-SHA256 yield 32 bytes. Changing the iteration count, the
            // algorithm or the length makes every stored hash fail to verify.
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, 100000, HashAlgorithmName.SHA256))
            {
                return pbkdf2.GetBytes(32);
            }
        }
    }
}

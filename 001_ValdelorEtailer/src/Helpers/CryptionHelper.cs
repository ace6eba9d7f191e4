using System;
using System.Security.Cryptography;
using System.Text;

namespace Valdelor.Etailer.Helpers
{
    /// <summary>
    /// The app's own encoding of credentials, card fields and wallet parameters, read back by the
    /// store's server: AES-CBC with a random IV, written as URL-safe Base64 (IV first) because
    /// some values go into query strings unescaped. Null and empty text pass through unchanged.
    /// </summary>
    public class CryptionHelper
    {
        static readonly byte[] Key;

        static CryptionHelper()
        {
            using (var sha = SHA256.Create())
                Key = sha.ComputeHash(Encoding.UTF8.GetBytes("etailer.credentials/1"));
        }

        public static string Encrypt(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(text);
                byte[] cipher;
                using (var enc = aes.CreateEncryptor()) cipher = enc.TransformFinalBlock(plain, 0, plain.Length);
                byte[] all = new byte[16 + cipher.Length];
                Buffer.BlockCopy(aes.IV, 0, all, 0, 16);
                Buffer.BlockCopy(cipher, 0, all, 16, cipher.Length);
                return Convert.ToBase64String(all).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }
        }

        /// <summary>
        /// Throws FormatException or CryptographicException for text Encrypt did not produce.
        /// </summary>
        public static string Decrypt(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            string b64 = text.Replace('-', '+').Replace('_', '/');
            byte[] all = Convert.FromBase64String(b64.PadRight(b64.Length + (4 - b64.Length % 4) % 4, '='));
            if (all.Length < 32 || all.Length % 16 != 0) throw new FormatException("Not an encrypted value.");
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                byte[] iv = new byte[16];
                Buffer.BlockCopy(all, 0, iv, 0, 16);
                aes.IV = iv;
                using (var dec = aes.CreateDecryptor())
                    return Encoding.UTF8.GetString(dec.TransformFinalBlock(all, 16, all.Length - 16));
            }
        }
    }
}

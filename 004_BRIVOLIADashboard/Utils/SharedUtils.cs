using System;
using System.Security.Cryptography;
using System.Text;

namespace LanvoLix.Common.Utils
{
    public static class SharedUtils
    {
        public static string Encrypt(string plain, string key)
        {
            using var tripleDES = CreateTripleDes(key);
            byte[] data = Encoding.UTF8.GetBytes(plain);
            return Convert.ToBase64String(tripleDES.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
        }

        public static string Decrypt(string cipher, string key)
        {
            using var tripleDES = CreateTripleDes(key);
            byte[] data = Convert.FromBase64String(cipher);
            return Encoding.UTF8.GetString(tripleDES.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
        }

        private static TripleDES CreateTripleDes(string key)
        {
            var tripleDES = TripleDES.Create();
            // MD5 yields 16 bytes, which is a valid two-key Triple DES key length. A null key is
            // hashed the same way as an empty one.
            tripleDES.Key = MD5.HashData(Encoding.UTF8.GetBytes(key ?? string.Empty));
            // ECB mode uses no IV, so equal input blocks under the same key give equal output
            // blocks.
            tripleDES.Mode = CipherMode.ECB;
            tripleDES.Padding = PaddingMode.PKCS7;
            return tripleDES;
        }

        /// <summary>
        /// Reverses what the relay does to secrets it hands out (VM PIN, SIP password): reversed text, Base64 encoded.
        /// </summary>
        public static string DeObfuscate(this string obfuscated)
        {
            try
            {
                char[] chars = Encoding.UTF8.GetString(Convert.FromBase64String(obfuscated)).ToCharArray();
                Array.Reverse(chars);
                return new string(chars);
            }
            catch (FormatException)
            {
                // Only input that is not valid Base64 ends up here. A null argument throws before
                // this catch and is not handled.
                return string.Empty;
            }
        }
    }
}

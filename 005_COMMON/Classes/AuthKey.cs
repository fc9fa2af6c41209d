/*
 * Decrypts auth keys through SharedUtils.Decrypt and defines two versioned auth key shapes,
 * AuthKeyV1 and AuthKeyV2, each holding only a company name.
 */
using System;
using LanvoLix.Common.Utils;

namespace LanvoLix.Licensing.Classes
{
    public static class AuthKey
    {
        /// <summary>
        /// The result is whatever SharedUtils.Decrypt returns for this text and key; nothing here
        /// checks or parses it.
        /// </summary>
        public static string DecryptAuthKey(string authKey, String encryptionKey)
        {
            string decrypted = SharedUtils.Decrypt(authKey, encryptionKey);

            return decrypted;
        }

        public static AuthKeyV1 ExtractAuthKeyObjectV1(string authKey)
        {
            AuthKeyV1 response = new AuthKeyV1();
            var decrypted = DecryptAuthKey(authKey, "");

            return response;
        }
        public static AuthKeyV2 ExtractAuthKeyObjectV2(string authKey)
        {
            AuthKeyV2 response = new AuthKeyV2();
            var decrypted = DecryptAuthKey(authKey, "");

            return response;
        }
    }

    public class AuthKeyV1
    {
        public string company { get; set; }
    }
    public class AuthKeyV2
    {
        public string company { get; set; }
    }
}

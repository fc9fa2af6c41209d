using System.IO;
using LanvoLix.Common.Utils;

namespace LanvoLix.Common
{
    public static class CommonStringExtensions
    {
        private const string QuickKey = "LanvoLix.Common.QuickKey";

        /// <summary>
        /// A path written with either separator, made usable on the running OS.
        /// </summary>
        public static string Safe(this string path)
        {
            // Backslashes are first turned into '/', then every '/' becomes the OS separator;
            // "a\b/c" gives "a/b/c" on Linux. Null stays null.
            return path?.Replace('\\', '/').Replace('/', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Pairs with QuickDecrypt; both use the same constant key.
        /// </summary>
        public static string QuickEncrypt(this string plain)
        {
            return SharedUtils.Encrypt(plain, QuickKey);
        }

        public static string QuickDecrypt(this string cipher)
        {
            return SharedUtils.Decrypt(cipher, QuickKey);
        }
    }
}

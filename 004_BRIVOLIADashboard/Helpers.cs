/*
 * Turns text into unpadded Base64url: UTF-8 bytes, then Base64, with '=' trimmed, '+' replaced by
 * '-' and '/' by '_'.
 */
using System;
using System.Text;

namespace LanvoLix.Common
{
    public static class Helpers
    {
        public static string Base64UrlEncode(string value)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}

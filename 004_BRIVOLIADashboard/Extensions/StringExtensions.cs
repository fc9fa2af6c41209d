using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace LanvoLix.Common.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// 3CX names recordings and voicemails with their creation time as yyyyMMddHHmmss, e.g. [Name]_100-200_20230512093015(12).wav.
        /// </summary>
        public static DateTime Parse3CXCreationTimeFromFileNameString(string fileName)
        {
            // Lookarounds reject runs longer than 14 digits; when several stamps appear, the last
            // one is used.
            var matches = Regex.Matches(Path.GetFileNameWithoutExtension(fileName), @"(?<!\d)\d{14}(?!\d)");
            // A name without a stamp gives DateTime.MinValue instead of an exception.
            if (matches.Count == 0)
                return DateTime.MinValue;

            return DateTime.ParseExact(matches[matches.Count - 1].Value, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace _BRIVOLIA_Competitive_Wallboard.Data
{
    /// <summary>
    /// Resolves operating system time-zone identifiers in either the Windows or the IANA format.
    /// On Linux hosts such as Debian/Ubuntu the IANA aliases (Asia/Calcutta, US/Eastern) are shipped in a
    /// separate tzdata package and are frequently absent, so a direct FindSystemTimeZoneById fails.
    /// Every lookup therefore tries the identifier as stored, then its translation into the other format,
    /// and finally scans the operating system time-zone collection for an identifier whose Windows form
    /// matches before giving up.
    /// </summary>
    public static class TimeZoneLookup
    {
        /// <summary>
        /// Resolves a time-zone identifier against the platform, accepting both Windows and IANA formats.
        /// Returns null when the identifier cannot be resolved on this host.
        /// </summary>
        public static TimeZoneInfo? Find(string? timeZoneId)
        {
            if (string.IsNullOrWhiteSpace(timeZoneId))
                return null;

            // Trimming stops stray whitespace in a stored setting from making every lookup fail.
            string trimmed = timeZoneId.Trim();

            TimeZoneInfo? direct = TryFind(trimmed);
            if (direct is not null)
                return direct;

            string counterpart;
            // Only one translation direction is tried. A recognised IANA id is tried in its
            // Windows form, for example Asia/Calcutta as India Standard Time; any other id is
            // treated as Windows and tried in IANA form.
            if (TimeZoneInfo.TryConvertIanaIdToWindowsId(trimmed, out string windowsId))
            {
                TimeZoneInfo? counterpartFound = TryFind(windowsId);
                if (counterpartFound is not null)
                    return counterpartFound;
            }
            else if (TimeZoneInfo.TryConvertWindowsIdToIanaId(trimmed, out string? ianaId))
            {
                TimeZoneInfo? counterpartFound = TryFind(ianaId);
                if (counterpartFound is not null)
                    return counterpartFound;
            }

            // An IANA input is compared in its Windows form, and anything else as given. A Windows
            // id the host cannot load directly can still match a listed IANA zone that translates
            // to it.
            string wanted = TimeZoneInfo.TryConvertIanaIdToWindowsId(trimmed, out counterpart)
                ? counterpart
                : trimmed;

            foreach (TimeZoneInfo candidate in TimeZoneInfo.GetSystemTimeZones())
            {
                // Comparisons ignore case, so "utc" matches "UTC".
                if (string.Equals(candidate.Id, wanted, StringComparison.OrdinalIgnoreCase))
                    return candidate;

                if (TimeZoneInfo.TryConvertIanaIdToWindowsId(candidate.Id, out string? candidateWindowsId)
                    && string.Equals(candidateWindowsId, wanted, StringComparison.OrdinalIgnoreCase))
                    return candidate;
            }

            return null;
        }

        /// <summary>
        /// Resolves a time-zone identifier and throws a descriptive exception when the host cannot resolve it,
        /// explaining the missing tzdata to the administrator.
        /// </summary>
        public static TimeZoneInfo FindOrThrow(string timeZoneId)
        {
            TimeZoneInfo? found = Find(timeZoneId);
            if (found is not null)
                return found;

            throw new TimeZoneNotFoundException(
                $"The time zone id {timeZoneId} could not be resolved on this host. On Linux the historic "
                + "IANA aliases (for example Asia/Calcutta) live in a separate tzdata package; installing "
                + "tzdata-legacy, or storing the modern IANA id, resolves it.");
        }

        /// <summary>
        /// Selects the entry in a list of time-zone identifiers that corresponds to a stored identifier.
        /// It is matched literally first, then by the identifier the stored zone resolves to on this host,
        /// and finally by the candidate whose offset and adjustment rules equal the stored zone, to handle the
        /// case where the same zone is listed under its Windows name on one host and its IANA name on another.
        /// Returns null when the stored zone cannot be resolved or no listed value matches it.
        /// </summary>
        public static string? MatchId(IEnumerable<string>? availableIds, string? storedId)
        {
            if (availableIds is null || string.IsNullOrWhiteSpace(storedId))
                return null;

            // Blank entries are dropped so they are never returned or passed to TryFind.
            List<string> candidates = availableIds.Where(i => !string.IsNullOrWhiteSpace(i)).ToList();

            string? literalMatch = candidates.FirstOrDefault(i => string.Equals(i, storedId, StringComparison.OrdinalIgnoreCase));
            if (literalMatch is not null)
                return literalMatch;

            TimeZoneInfo? wanted = Find(storedId);
            if (wanted is null)
                return null;

            // wanted.Id is the id the host actually loaded, which can be the translated form
            // rather than storedId.
            string? resolvedMatch = candidates.FirstOrDefault(i => string.Equals(i, wanted.Id, StringComparison.OrdinalIgnoreCase));
            if (resolvedMatch is not null)
                return resolvedMatch;

            // Each candidate is resolved in list order and the first with the same offset and
            // rules wins. When several listed zones behave identically, the earliest one is
            // returned.
            string? rulesMatch = candidates.FirstOrDefault(i =>
            {
                TimeZoneInfo? candidateZone = TryFind(i);
                return candidateZone is not null
                    && candidateZone.BaseUtcOffset == wanted.BaseUtcOffset
                    && candidateZone.HasSameRules(wanted);
            });

            return rulesMatch;
        }

        /// <summary>
        /// Only not-found and invalid-data errors become null; any other exception propagates to
        /// the caller.
        /// </summary>
        private static TimeZoneInfo? TryFind(string id)
        {
            try
            {
                return TimeZoneInfo.FindSystemTimeZoneById(id);
            }
            catch (TimeZoneNotFoundException)
            {
                return null;
            }
            catch (InvalidTimeZoneException)
            {
                return null;
            }
        }
    }
}

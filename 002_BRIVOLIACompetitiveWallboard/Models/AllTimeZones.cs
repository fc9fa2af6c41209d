namespace _BRIVOLIA_Competitive_Wallboard.Models
{
    /// <summary>
    /// A time zone offered in the report and settings selectors: its identifier, its display name and its
    /// current UTC offset in the "+hh:mm" form that SQL Server's SWITCHOFFSET takes.
    /// </summary>
    public class AllTimeZones
    {
        public string? TimeZoneId { get; set; }
        public string? TimeZoneName { get; set; }
        public string? DisplayName { get; set; }
        public string? Value { get; set; }
        public string? Text { get; set; }
        public string? offset { get; set; }

        /// <summary>
        /// Returns the time zones of this host, ordered by their base UTC offset.
        /// </summary>
        public static IEnumerable<AllTimeZones> GetTimeZones()
        {
            return TimeZoneInfo.GetSystemTimeZones()
                .OrderBy(tz => tz.BaseUtcOffset)
                .Select(tz =>
                {
                    // The offset is taken at the current instant, so a zone in daylight saving
                    // shows its summer offset while the list is still ordered by the base offset.
                    TimeSpan utcOffset = tz.GetUtcOffset(DateTime.UtcNow);
                    // TimeSpan's hh format drops the sign, so it is added by hand: -5 h gives
                    // "-05:00" and zero gives "+00:00".
                    string offset = (utcOffset < TimeSpan.Zero ? "-" : "+") + utcOffset.ToString(@"hh\:mm");
                    return new AllTimeZones
                    {
                        TimeZoneId = tz.Id,
                        TimeZoneName = tz.DisplayName,
                        DisplayName = tz.DisplayName,
                        Value = tz.Id,
                        Text = tz.DisplayName,
                        offset = offset
                    };
                })
                .ToList();
        }
    }
}

namespace _BRIVOLIA_Competitive_Wallboard.Data
{
    /// <summary>
    /// Converts a shift's time of day in the wallboard's time zone to the UTC time of day (today's offset).
    /// </summary>
    public static class ShiftTimeConverter
    {
        public static TimeSpan ToUtc(TimeSpan localTime, string timeZoneId)
        {
            // An unknown zone id falls back to the server's local zone.
            TimeZoneInfo zone = TimeZoneLookup.Find(timeZoneId) ?? TimeZoneInfo.Local;
            // Today's date is taken in the target zone, so today's offset is used and the result
            // can move an hour across a DST change.
            DateTime today = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, zone).Date;
            DateTime local = DateTime.SpecifyKind(today.Add(localTime), DateTimeKind.Unspecified);
            // A time skipped by a spring-forward change would make ConvertTimeToUtc throw. For
            // example, 02:30 on a day that jumps from 02:00 to 03:00 becomes 03:30.
            if (zone.IsInvalidTime(local))
                local = local.AddHours(1);
            return TimeZoneInfo.ConvertTimeToUtc(local, zone).TimeOfDay;
        }
    }
}

/*
 * Turns DateTime and DateTimeOffset values into a key=value text with no culture-specific
 * formatting, reads the DateTime form back, and attaches a UTC offset to a wall-clock time. The
 * writers emit fields in a fixed order: month, day, year, hour, minute, second, millisecond. The
 * reader relies on that order and not on the keys. ConvertFromUtcToSpecificOffset shifts a UTC
 * value into a zone and passes the result to SpecifyOffset, which works out the offset. Both wrap
 * any failure in a new Exception that names the inputs.
 */
using System;
using System.Text;

namespace LanvoLix.Common.Extensions
{
    public static class DateTimeExtensions
    {
        public static string ToCultureNeutralDateTimeString(this DateTime dt)
        {
            // Numbers are written unpadded, so 9:07:03.042 becomes HOUR=9:MIN=7:SEC=3:MS=42, and
            // the Kind of the value is not recorded.
            return $"MON={dt.Month}:DAY={dt.Day}:YEAR={dt.Year}:HOUR={dt.Hour}:MIN={dt.Minute}:SEC={dt.Second}:MS={dt.Millisecond}";
        }

        /// <summary>
        /// Returns DateTime.MinValue for null or blank input and for any string that fails to split
        /// or parse, because every exception is swallowed, so callers must treat MinValue as
        /// failure.
        /// </summary>
        public static DateTime FromCultureNeutralDateTimeString(string cultureNeutralDateString)
        {
            DateTime created = DateTime.MinValue;

            try
            {
                if (!string.IsNullOrWhiteSpace(cultureNeutralDateString))
                {
                    string[] parts = cultureNeutralDateString.Split(new char[] { ':' });
                    StringBuilder sb = new StringBuilder();
                    // Rebuilds the fields as yyyy-MM-ddTHH:mm:ss.fff by position, with parts[2] as
                    // the year and parts[0] as the month, padding each to two digits, so HOUR=9
                    // gives 09.
                    sb.Append(parts[2].Split(new char[] { '=' })[1] + "-");
                    sb.Append(parts[0].Split(new char[] { '=' })[1].PadLeft(2, '0') + "-");
                    sb.Append(parts[1].Split(new char[] { '=' })[1].PadLeft(2, '0') + "T");
                    sb.Append(parts[3].Split(new char[] { '=' })[1].PadLeft(2, '0') + ":");
                    sb.Append(parts[4].Split(new char[] { '=' })[1].PadLeft(2, '0') + ":");
                    sb.Append(parts[5].Split(new char[] { '=' })[1].PadLeft(2, '0') + ".");
                    // Milliseconds need three digits: MS=42 must become .042, because .42 would
                    // parse as 420 milliseconds.
                    sb.Append(parts[6].Split(new char[] { '=' })[1].PadLeft(3, '0'));
                    created = DateTime.Parse(sb.ToString());
                }
            }
            catch (Exception) { }

            return created;
        }


        public static string ToCultureNeutralDateTimeOffsetString(this DateTimeOffset dt)
        {
            // The offset text, such as 05:30:00, has its colons changed to '~' so that it cannot
            // add extra parts when the string is split on ':'.
            return $"MON={dt.Month}:DAY={dt.Day}:YEAR={dt.Year}:HOUR={dt.Hour}:MIN={dt.Minute}:SEC={dt.Second}:MS={dt.Millisecond}:OFFSET={dt.Offset.ToString().Replace(":", "~")}";
        }

        /// <summary>
        /// Converts a UTC-based datetime into a local datetime with offset. This method is better used than Convert.ToLocalTime() as it will return the Offset value as well, preventing ambiguities when storing the date data.
        /// </summary>
        public static DateTimeOffset ConvertFromUtcToSpecificOffset(this DateTime utcDateTime, TimeZoneInfo destinationTimeZone)
        {
            try
            {
                var localTime = TimeZoneInfo.ConvertTimeFromUtc(utcDateTime, destinationTimeZone);

                var retVal = localTime.SpecifyOffset(destinationTimeZone);

                return retVal;
            }
            catch (Exception exc)
            {
                throw new Exception($"Exception in ConvertFromUtcToSpecificOffset with parameters: utcDateTime={utcDateTime},destinationTimeZone={destinationTimeZone}", exc);
            }
        }

        /// <summary>
        /// Returns a DateTimeOffset object with the correct offset, related to the passed in TimeZone. Beware: passed in DateTime is assumed to be localized.
        /// </summary>
        public static DateTimeOffset SpecifyOffset(this DateTime localizedDateTimeButMissingOffset, TimeZoneInfo destinationTimeZone)
        {
            try
            {
                if (destinationTimeZone == null)
                    throw new ArgumentNullException("destinationTimeZone", "Time Zone must be specified to add offset to DateTime object");

                // The offset is the zone's base offset, with one hour added when the given time
                // falls in daylight saving, so a base of -5:00 becomes -4:00.
                var hours = destinationTimeZone.BaseUtcOffset.Hours;
                var minutes = destinationTimeZone.BaseUtcOffset.Minutes;
                var seconds = destinationTimeZone.BaseUtcOffset.Seconds;

                if (destinationTimeZone.SupportsDaylightSavingTime && destinationTimeZone.IsDaylightSavingTime(localizedDateTimeButMissingOffset))
                    hours++;

                // Only year through second are copied, so milliseconds are dropped. The
                // DateTimeOffset constructor throws for an offset it cannot accept, and that error
                // is wrapped below.
                return new DateTimeOffset(localizedDateTimeButMissingOffset.Year, localizedDateTimeButMissingOffset.Month, localizedDateTimeButMissingOffset.Day, localizedDateTimeButMissingOffset.Hour, localizedDateTimeButMissingOffset.Minute, localizedDateTimeButMissingOffset.Second, new TimeSpan(hours, minutes, seconds));
            }
            catch (Exception exc)
            {
                throw new Exception($"Exception in SpecifyOffset with parameters: localizedDateTimeButMissingOffset={localizedDateTimeButMissingOffset},destinationTimeZone={destinationTimeZone}", exc);
            }
        }
    }
}

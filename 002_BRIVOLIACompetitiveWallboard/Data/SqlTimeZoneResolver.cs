/*
 * Maps a Windows or IANA time-zone id to the spelling listed in sys.time_zone_info. ForSqlServer
 * normalizes the id through TimeZoneLookup and the IANA-to-Windows conversion. It then matches the
 * result, ignoring case, against names that GetServerNames reads and caches per connection string
 * in a shared ConcurrentDictionary.
 */
using System.Collections.Concurrent;
using Microsoft.Data.SqlClient;
using Serilog;

namespace _BRIVOLIA_Competitive_Wallboard.Data
{
    /// <summary>
    /// Turns a time-zone identifier in the Windows or the IANA format into the name that SQL Server's AT TIME ZONE
    /// and the statistics procedures accept: the Windows name as listed in sys.time_zone_info.
    /// </summary>
    public static class SqlTimeZoneResolver
    {
        // The names in sys.time_zone_info, per connection string, read once.
        private static readonly ConcurrentDictionary<string, List<string>> _serverNames = new();

        public static string ForSqlServer(string timeZoneId, string connectionString)
        {
            // Blank input yields "UTC" without contacting the server.
            if (string.IsNullOrWhiteSpace(timeZoneId))
                return "UTC";

            string windowsId = timeZoneId.Trim();
            // A zone found by the lookup replaces the input with its Id; an IANA id such as
            // "Europe/Paris" then converts to "Romance Standard Time", while a Windows id fails
            // the conversion and stays as it is.
            TimeZoneInfo? zone = TimeZoneLookup.Find(windowsId);
            if (zone != null)
                windowsId = zone.Id;
            if (TimeZoneInfo.TryConvertIanaIdToWindowsId(windowsId, out string? converted))
                windowsId = converted;

            List<string> serverNames = GetServerNames(connectionString);
            // Returning the server's own casing keeps the name exact; with no match, or with no
            // names read, the normalized id is returned unchanged.
            string? serverName = serverNames.FirstOrDefault(n => string.Equals(n, windowsId, StringComparison.OrdinalIgnoreCase));
            return serverName ?? windowsId;
        }

        private static List<string> GetServerNames(string connectionString)
        {
            if (string.IsNullOrWhiteSpace(connectionString))
                return new List<string>();
            // Only successful reads are cached, so a failed query is retried on the next call;
            // concurrent first calls may each run the query, and TryAdd keeps the first list.
            if (_serverNames.TryGetValue(connectionString, out List<string>? cached))
                return cached;

            List<string> names = new List<string>();
            try
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    using (SqlCommand cmd = new SqlCommand("SELECT [name] FROM sys.time_zone_info", connection))
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                            names.Add(reader.GetString(0));
                    }
                }
                _serverNames.TryAdd(connectionString, names);
            }
            catch (Exception ex)
            {
                Log.Error("Method: SqlTimeZoneResolver.GetServerNames, ERROR: " + ex.Message);
            }
            return names;
        }
    }
}

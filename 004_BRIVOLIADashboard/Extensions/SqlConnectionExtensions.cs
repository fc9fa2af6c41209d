/*
 * Reads and writes single string values in a settings table keyed by SettingID, through a
 * SqlConnection supplied by the caller. Each call opens the connection if needed and closes it
 * afterwards unless keepConnectionOpen is true, so a caller doing several lookups can pass true
 * and avoid reopening. The short overloads close the connection when they finish.
 */
using Microsoft.Data.SqlClient;

namespace VoIPToys.Common.Extensions
{
    /// <summary>
    /// Application settings kept as rows of settings(SettingID, SettingValue).
    /// </summary>
    public static class SqlConnectionExtensions
    {
        public enum WhichSettingsTable
        {
            Main
        }

        public static string GetLanvoLixApplicationSetting(this SqlConnection connection, string settingId)
        {
            return connection.GetLanvoLixApplicationSetting(settingId, WhichSettingsTable.Main, false);
        }

        public static string GetLanvoLixApplicationSetting(this SqlConnection connection, string settingId, WhichSettingsTable table, bool keepConnectionOpen)
        {
            try
            {
                using var command = new SqlCommand("SELECT [SettingValue] FROM [settings] WHERE [SettingID] = @SettingID", connection);
                command.Parameters.AddWithValue("@SettingID", settingId);
                // Opening only when it is not already open lets callers pass a connection that is
                // either open or closed.
                if (connection.State != System.Data.ConnectionState.Open)
                    connection.Open();
                var value = command.ExecuteScalar();
                // A missing row gives null from ExecuteScalar and a NULL value gives DBNull; both
                // come back as null.
                return value == null || value is System.DBNull ? null : value.ToString();
            }
            finally
            {
                // Closing in finally means a failed query still closes the connection unless the
                // caller asked to keep it open; with true, a connection that was opened here stays
                // open.
                if (!keepConnectionOpen)
                    connection.Close();
            }
        }

        public static void UpdateLanvoLixApplicationSetting(this SqlConnection connection, string settingId, string value)
        {
            connection.UpdateLanvoLixApplicationSetting(settingId, value, WhichSettingsTable.Main, false);
        }

        public static void UpdateLanvoLixApplicationSetting(this SqlConnection connection, string settingId, string value, WhichSettingsTable table, bool keepConnectionOpen)
        {
            try
            {
                // Runs as one batch: the UPDATE goes first, and the INSERT runs only when it
                // matched no row, so a new SettingID is inserted and an existing one is
                // overwritten.
                using var command = new SqlCommand("UPDATE [settings] SET [SettingValue] = @SettingValue WHERE [SettingID] = @SettingID; " +
                    "IF @@ROWCOUNT = 0 INSERT INTO [settings] ([SettingID], [SettingValue]) VALUES (@SettingID, @SettingValue);", connection);
                command.Parameters.AddWithValue("@SettingID", settingId);
                // AddWithValue needs DBNull to send SQL NULL; a plain null would leave the
                // parameter without a value.
                command.Parameters.AddWithValue("@SettingValue", (object)value ?? System.DBNull.Value);
                if (connection.State != System.Data.ConnectionState.Open)
                    connection.Open();
                command.ExecuteNonQuery();
            }
            finally
            {
                if (!keepConnectionOpen)
                    connection.Close();
            }
        }
    }
}

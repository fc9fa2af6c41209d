/*
 * Calls the relay client held in WallboardServiceLibrary.rsClient once the listener has started.
 * It covers extension lookup, password checks, the admin flag and group membership. A separate
 * test exercises the settings helpers on a SQL connection: it deletes the row so the missing case
 * can be seen, then writes twice to show that the second write updates the row rather than adding
 * one.
 */
using _BRIVOLIA_Competitive_Wallboard.Services;
using Microsoft.Data.SqlClient;
using VoIPToys.Common.Extensions;
using Xunit;

namespace BRIVOLIACompetitiveWallboard.Tests
{
    /// <summary>The relay client's routes and payloads against the relay stand-in the tests start, and the settings store.</summary>
    [Collection("stand-ins")]
    public class RelayClientTests
    {
        private readonly StandIns standIns;

        public RelayClientTests(StandIns standIns) => this.standIns = standIns;

        [Fact]
        public async Task ExtensionComesWithItsSecretsRevealedAndPasswordsWithSlashesAreChecked()
        {
            await standIns.StartedListenerAsync();
            // Static field read after the listener has started. The ! only suppresses the nullable
            // warning.
            var client = WallboardServiceLibrary.rsClient!;

            // The lookup must return the voicemail PIN and the auth password in clear, not masked.
            var extension = await client.GetExtensionByNumber("104");

            Assert.Equal(("Elena", "3141", "Elena/2024"), (extension.FirstName, extension.VMPIN, extension.AuthPassword));
            Assert.True(await client.ValidatePassword("104", "Elena/2024"));
            // The check is case-sensitive, and a slash in the password must pass to the relay
            // unchanged.
            Assert.False(await client.ValidatePassword("104", "elena/2024"));
            Assert.True(await client.IsSysAdmin("105"));
            // Extension 103 must belong to the Sales group alone.
            Assert.Equal(new[] { "Sales" }, (await client.GetMyGroups("103", true, 1)).Select(g => g.Name));
        }

        [Fact]
        public async Task SettingsStoreUpdatesAnExistingRowAndInsertsAMissingOne()
        {
            using var connection = new SqlConnection(standIns.ConnectionString);
            // Deleting the row first lets the test repeat and makes the first read hit the missing
            // case.
            await standIns.ExecuteAsync("DELETE FROM settings WHERE SettingID = 'TestSetting'");

            // A missing setting reads as null.
            string missing = connection.GetLanvoLixApplicationSetting("TestSetting");
            connection.UpdateLanvoLixApplicationSetting("TestSetting", "first");
            connection.UpdateLanvoLixApplicationSetting("TestSetting", "second");

            Assert.Null(missing);
            Assert.Equal("second", connection.GetLanvoLixApplicationSetting("TestSetting"));
            // Exactly one row after two writes proves that the second write took the update path.
            Assert.Single(await standIns.QueryAsync("SELECT SettingValue FROM settings WHERE SettingID = 'TestSetting'"));
        }
    }
}

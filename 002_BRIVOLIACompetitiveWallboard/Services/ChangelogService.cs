using _BRIVOLIA_Competitive_Wallboard.Settings;
using Serilog;

namespace _BRIVOLIA_Competitive_Wallboard.Services
{
    /// <summary>
    /// Decides whether a user sees the changelog of this version after sign-in, and records that the user has seen it
    /// (table UserChangelogPreferences, through DataAccess).
    /// </summary>
    public class ChangelogService
    {
        private readonly IDataAccess _dataAccess;
        private readonly Serilog.ILogger _log = Log.ForContext<ChangelogService>();

        public ChangelogService(IDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        /// <summary>
        /// True when the user has not acknowledged this version yet.
        /// </summary>
        public async Task<bool> ShouldShowChangelogAsync(string userExtension, string currentVersion)
        {
            try
            {
                string? lastSeenVersion = await _dataAccess.GetUserLastSeenChangelogVersionAsync(userExtension);
                // A user with no recorded version gets null here, which differs from any version,
                // so the changelog shows. The comparison ignores case, so "V2.1" matches "v2.1".
                return !string.Equals(lastSeenVersion, currentVersion, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                // On a read failure the dialog is skipped rather than shown.
                _log.Error("Method: ShouldShowChangelogAsync, ERROR: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The changelog of the installed version.
        /// </summary>
        public ChangelogInfo GetCurrentChangelog()
        {
            // Only the version is filled; the date and all three lists are empty.
            return new ChangelogInfo
            {
                Version = ProjectConstants.ProductVersionNumber,
                ReleaseDate = string.Empty,
                Features = new List<string>(),
                Enhancements = new List<string>(),
                BugFixes = new List<string>()
            };
        }

        /// <summary>
        /// Records that the user acknowledged this version.
        /// </summary>
        public async Task<bool> MarkChangelogAsSeenAsync(string userExtension, string version, string? userDisplayName = null)
        {
            return await _dataAccess.SaveUserChangelogPreferenceAsync(userExtension, version, userDisplayName);
        }
    }
}

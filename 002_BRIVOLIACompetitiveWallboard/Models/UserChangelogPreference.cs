namespace _BRIVOLIA_Competitive_Wallboard.Models
{
    /// <summary>
    /// The changelog version a user acknowledged (table UserChangelogPreferences).
    /// </summary>
    public class UserChangelogPreference
    {
        public int Id { get; set; }
        public string UserExtension { get; set; } = string.Empty;
        /// <summary>
        /// LastSeenVersion is text, so versions compare as strings unless they are parsed first.
        /// </summary>
        public string LastSeenVersion { get; set; } = string.Empty;
        public DateTime AcknowledgedAt { get; set; }
        public string? UserDisplayName { get; set; }
    }
}

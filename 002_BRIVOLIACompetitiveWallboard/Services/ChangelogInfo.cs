namespace _BRIVOLIA_Competitive_Wallboard.Services
{
    /// <summary>
    /// What the changelog dialog shows for one version.
    /// </summary>
    public class ChangelogInfo
    {
        /// <summary>
        /// With these defaults a new instance never holds null: text starts empty and lists start
        /// with no items.
        /// </summary>
        public string Version { get; set; } = string.Empty;
        public string ReleaseDate { get; set; } = string.Empty;
        public List<string> Features { get; set; } = new List<string>();
        public List<string> Enhancements { get; set; } = new List<string>();
        public List<string> BugFixes { get; set; } = new List<string>();
    }
}

namespace VoIPToys.Common.Models
{
    /// <summary>
    /// One product of the updater's ProductVersions.json: its code, its latest version and where to download it.
    /// </summary>
    public class UpdaterProductVersions
    {
        /// <summary>
        /// Each property stays an empty string when its JSON entry omits it.
        /// </summary>
        public string ProductCode { get; set; } = string.Empty;
        public string Version { get; set; } = string.Empty;
        public string DownloadURL { get; set; } = string.Empty;
    }
}

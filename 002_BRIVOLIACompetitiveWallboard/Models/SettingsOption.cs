namespace _BRIVOLIA_Competitive_Wallboard.Models
{
    /// <summary>
    /// A global option of the program (table settingsoptions), e.g. NAME = "DBLogger".
    /// </summary>
    public class SettingsOption
    {
        /// <summary>
        /// Value is nullable, so an option can exist without a value.
        /// </summary>
        public string NAME { get; set; } = string.Empty;
        public string? Value { get; set; }
    }
}

namespace _BRIVOLIA_Competitive_Wallboard.Models
{
    /// <summary>
    /// A culture offered in the settings (name and display name).
    /// </summary>
    public class CultureModel
    {
        /// <summary>
        /// cultureName is the value kept; DisplayName is only for showing.
        /// </summary>
        public string? cultureName { get; set; }
        public string? DisplayName { get; set; }
    }
}

namespace _BRIVOLIA_Competitive_Wallboard.Data
{
    /// <summary>
    /// The tabs a 3CX role may see (table role_preferences).
    /// </summary>
    public class Role_Preferences
    {
        /// <summary>
        /// Each flag shows or hides one tab for the role named in roleName.
        /// </summary>
        public string? roleName { get; set; }
        public bool wallboard { get; set; }
        public bool queues { get; set; }
        public bool reports { get; set; }
        public bool settings { get; set; }
        public bool logs { get; set; }
    }
}

namespace _BRIVOLIA_Competitive_Wallboard.Settings
{
    public static class ProjectConstants
    {
        public const string ProductName = "BRIVOLIA Competitive Wallboard";
        public const int ProductBaseWebPort = 7250;
        
        public const string PBX = "20.0";
        public const string ProductCode = "3CXWBV20";
        public const string ProductVersion = "V20";
        public const string ProductVersionNumber = "20.0.23.0";

        /// <summary>
        /// Reads DateTime.Now.Year each time, so the range always ends at the current local year.
        /// </summary>
        public static string CopyRights { get => $"Copyright © LanvoLix, LLC 2011-{System.DateTime.Now.Year}. All Rights Reserved."; }
    }
}

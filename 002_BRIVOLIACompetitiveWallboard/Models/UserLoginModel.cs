namespace _BRIVOLIA_Competitive_Wallboard.Models
{
    /// <summary>
    /// The sign-in form: extension, PIN (or web password) and remember-me.
    /// </summary>
    public class UserLoginModel
    {
        public string Extension { get; set; } = string.Empty;
        /// <summary>
        /// The PIN is kept as a string, so leading zeros are preserved.
        /// </summary>
        public string Pin { get; set; } = string.Empty;
        public bool _RemenberChk { get; set; }
    }
}

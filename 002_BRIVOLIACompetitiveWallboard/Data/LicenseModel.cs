/*
 * Form model that is checked with DataAnnotations, where every field except Address2 and Address3
 * carries [Required]. Each field starts as string.Empty, and [Required] rejects empty strings by
 * default, so a new model fails validation until those fields are filled.
 */
using System.ComponentModel.DataAnnotations;

namespace _BRIVOLIA_Competitive_Wallboard.Data
{
    /// <summary>
    /// The licence registration form (licence key and customer details).
    /// </summary>
    public class LicenseModel
    {
        [Required]
        public string Key { get; set; } = string.Empty;
        [Required]
        public string CustName { get; set; } = string.Empty;
        [Required]
        public string ContactName { get; set; } = string.Empty;
        [Required]
        public string Address1 { get; set; } = string.Empty;
        /// <summary>
        /// Address2 and Address3 have no [Required], so they may stay empty.
        /// </summary>
        public string Address2 { get; set; } = string.Empty;
        public string Address3 { get; set; } = string.Empty;
        [Required]
        public string City { get; set; } = string.Empty;
        [Required]
        public string State { get; set; } = string.Empty;
        [Required]
        public string ZipCode { get; set; } = string.Empty;
        [Required]
        public string Country { get; set; } = string.Empty;
        [Required]
        public string Phone { get; set; } = string.Empty;
        [Required]
        public string Email { get; set; } = string.Empty;
        [Required]
        public string Reseller { get; set; } = string.Empty;
    }
}

/*
 * A plain contact record marked [Serializable], holding a nullable integer Id and seventeen string
 * fields for names, company, phone numbers, email, fax, pager, CRM data, image and tag.
 */
using System;

namespace PrireDor.Models
{
    [Serializable]
    public class Contact
    {
        public int? Id { get; set; }
        /// <summary>
        /// Every string property starts as an empty string rather than null, so a new Contact reads
        /// empty text for any field left unset; only Id starts as null.
        /// </summary>
        public string FirstName { get; set; } = string.Empty;
        public string LastName { get; set; } = string.Empty;
        public string Company { get; set; } = string.Empty;
        public string Mobile { get; set; } = string.Empty;
        public string Mobile2 { get; set; } = string.Empty;
        public string Home { get; set; } = string.Empty;
        public string Home2 { get; set; } = string.Empty;
        public string Business { get; set; } = string.Empty;
        public string Business2 { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public string Other { get; set; } = string.Empty;
        public string BusinessFax { get; set; } = string.Empty;
        public string HomeFax { get; set; } = string.Empty;
        public string Pager { get; set; } = string.Empty;
        public string CrmContactData { get; set; } = string.Empty;
        public string ContactImage { get; set; } = string.Empty;
        public string Tag { get; set; } = string.Empty;
    }
}

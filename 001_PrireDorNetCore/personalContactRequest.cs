/*
 * A request shape that carries an Action string, an optional Id and a DN along with the same
 * contact fields as personalContact.
 */
using System;

namespace PrireDor.Models
{
    public class PersonalContactRequest
    {
        /// <summary>
        /// Action is free text and no values are restricted here, so the receiving code decides
        /// what each value means.
        /// </summary>
        public string Action { get; set; }
        public int? Id { get; set; }
        public string DN { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Company { get; set; }
        public string Title { get; set; }
        public string Department { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public string Mobile2 { get; set; }
        public string Home { get; set; }
        public string Business { get; set; }
        public string Business2 { get; set; }
        public string BusinessFax { get; set; }
        public string Other { get; set; }
        public string ContactImage { get; set; }
    }
}

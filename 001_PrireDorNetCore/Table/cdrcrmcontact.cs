/*
 * Row shape that pairs a cdr_participant_id key with an optional 64-bit crm_contact_id and a
 * journaled flag.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// <summary>
    /// Class for Modifying.
    /// </summary>
    public class cdrcrmcontact
    {
        [Key]
        public Guid cdr_participant_id { get; set; }
        public Int64? crm_contact_id { get; set; }
        public Boolean journaled { get; set; }
    }
}

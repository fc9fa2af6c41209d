/*
 * Mirrors cdrcrmcontact, adds an optional cdr_ended_at time and marks no key.
 */
using System;

namespace PrireDor.Models
{
    public class cdrcrmcontactdto
    {
        public Guid cdr_participant_id { get; set; }
        public long? crm_contact_id { get; set; }
        public bool journaled { get; set; }
        public DateTimeOffset? cdr_ended_at { get; set; }
    }
}

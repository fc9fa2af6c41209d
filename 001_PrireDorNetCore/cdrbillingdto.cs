/*
 * A copy of the cdrbilling row shape that uses C# keyword types, marks no key and adds an optional
 * cdr_ended_at.
 */
using System;

namespace PrireDor.Models
{
    public class cdrbillingdto
    {
        public Guid cdr_id { get; set; }
        public string source_bill_code { get; set; }
        public string source_bill_rate_name { get; set; }
        public decimal? source_bill_rate { get; set; }
        public TimeSpan? source_bill_duration { get; set; }
        public string destination_bill_code { get; set; }
        public string destination_bill_rate_name { get; set; }
        public decimal? destination_bill_rate { get; set; }
        public TimeSpan? destination_bill_duration { get; set; }
        public bool migrated { get; set; }
        /// <summary>
        /// cdr_ended_at is the only member absent from cdrbilling, and it matches the cdroutput
        /// field of the same name.
        /// </summary>
        public DateTimeOffset? cdr_ended_at { get; set; }
        public Int64 id { get; set; }
    }
}

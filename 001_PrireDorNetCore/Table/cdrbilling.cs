/*
 * Row shape for the billing data of the record keyed by cdr_id, giving each of the source and
 * destination sides a code, a rate name, an optional rate and an optional duration, plus a
 * migrated flag and a 64-bit id.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// <summary>
    /// Class for Modifying.
    /// </summary>
    public class cdrbilling
    {
        [Key]
        public Guid cdr_id { get; set; }  
        public String source_bill_code { get; set; }
        public String source_bill_rate_name { get; set; }
        public Decimal? source_bill_rate { get; set; }
        public TimeSpan? source_bill_duration { get; set; }
        public String destination_bill_code { get; set; }
        public String destination_bill_rate_name { get; set; }
        public Decimal? destination_bill_rate { get; set; }
        public TimeSpan? destination_bill_duration { get; set; }
        public Boolean migrated { get; set; }
        /// <summary>
        /// id is a separate Int64 next to the Guid key and carries no [Key] attribute.
        /// </summary>
        public Int64 id { get; set; }
    }
}

/*
 * Row shape for one participant of a call, whose call_id and info_id are integers matching the id
 * keys of cl_calls and cl_party_info, with an optional role, direction, reasons and times, an end
 * status, billing fields, a recording URL and a billing group.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// <summary>
    /// Class for Modifying.
    /// </summary>
    public class cl_participants
    {
        [Key]
        public Int32 id { get; set; }
        public Int32 call_id { get; set; }
        public Int32 info_id { get; set; }
        public Int32? role { get; set; }
        public Boolean? is_inbound { get; set; }
        public Int32 end_status { get; set; }
        public Int32? forward_reason { get; set; }
        public Int32? failure_reason { get; set; }
        /// <summary>
        /// These times are DateTime rather than DateTimeOffset, so they carry no offset of their
        /// own.
        /// </summary>
        public DateTime? start_time { get; set; }
        public DateTime? answer_time { get; set; }
        public DateTime? end_time { get; set; }
        public String billing_code { get; set; }
        public String billing_ratename { get; set; }
        public Decimal? billing_rate { get; set; }
        public Decimal? billing_cost { get; set; }
        public TimeSpan? billing_duration { get; set; }
        public String recording_url { get; set; }
        public String billing_group { get; set; }
    }
}

/*
 * Row shape for one record keyed by cdr_id within call_history_id, describing a source participant
 * and a destination participant with matching sets of fields, plus links to related records, how
 * the record was created and ended, its timestamps and processing flags.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// <summary>
    /// Class for Modifying.
    /// </summary>
    public class cdroutput
    {
        [Key]
        public Guid cdr_id { get; set; }
        public Guid call_history_id { get; set; }
        /// <summary>
        /// The source_ block and the destination_ block mirror each other field for field; on each
        /// side the participant Guid is nullable, while the incoming and already-connected booleans
        /// always hold a value.
        /// </summary>
        public Guid? source_participant_id { get; set; }
        public String source_entity_type { get; set; }
        public String source_dn_number { get; set; }
        public String source_dn_type { get; set; }
        public String source_dn_name { get; set; }
        public String source_participant_name { get; set; }
        public String source_participant_phone_number { get; set; }
        public String source_participant_trunk_did { get; set; }
        public Boolean source_participant_is_incoming { get; set; }
        public Boolean source_participant_is_already_connected { get; set; }
        public String source_participant_group_name { get; set; }
        public String source_participant_billing_suffix { get; set; }
        public Guid? destination_participant_id { get; set; }
        public String destination_entity_type { get; set; }
        public String destination_dn_number { get; set; }
        public String destination_dn_type { get; set; }
        public String destination_dn_name { get; set; }
        public String destination_participant_name { get; set; }
        public String destination_participant_phone_number { get; set; }
        public String destination_participant_trunk_did { get; set; }
        public Boolean destination_participant_is_incoming { get; set; }
        public Boolean destination_participant_is_already_connected { get; set; }
        public String destination_participant_group_name { get; set; }
        public String destination_participant_billing_suffix { get; set; }
        /// <summary>
        /// base_cdr_id, originating_cdr_id and continued_in_cdr_id are nullable Guids named after
        /// cdr_id, and null leaves that link empty.
        /// </summary>
        public Guid? base_cdr_id { get; set; }
        public Guid? originating_cdr_id { get; set; }
        public String creation_method { get; set; }
        public String creation_forward_reason { get; set; }
        public String termination_reason { get; set; }
        public Guid? terminated_by_participant_id { get; set; }
        public Guid? continued_in_cdr_id { get; set; }
        /// <summary>
        /// All three timestamps are nullable, so the start, end or answer time may each be absent.
        /// </summary>
        public DateTimeOffset? cdr_started_at { get; set; }
        public DateTimeOffset? cdr_ended_at { get; set; }
        public DateTimeOffset? cdr_answered_at { get; set; }
        public String termination_reason_details { get; set; }
        /// <summary>
        /// processed and migrated are plain booleans and are false on a new instance.
        /// </summary>
        public Boolean processed { get; set; }
        public Boolean migrated { get; set; }
        public Guid? main_call_history_id { get; set; }
        public String source_presentation { get; set; }
        /// <summary>
        /// offload_id is an optional 64-bit number, unlike the Guid identifiers above.
        /// </summary>
        public Int64? offload_id { get; set; }
    }
}

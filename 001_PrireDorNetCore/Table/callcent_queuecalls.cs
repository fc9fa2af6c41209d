/*
 * Row shape for one call in queue q_num, with its start and end, optional durations for waiting,
 * polling, servicing and locating, poll and dial counters, no-answer and failure codes with their
 * text, caller and dialed-party details, a result, a deal status, visibility and agent flags, and
 * an optional participant Guid.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// <summary>
    /// Class for Modifying.
    /// </summary>
    public class callcent_queuecalls
    {
        [Key]
        public Int32 idcallcent_queuecalls { get; set; }
        public String q_num { get; set; }
        public DateTimeOffset time_start { get; set; }
        public DateTimeOffset time_end { get; set; }
        /// <summary>
        /// The four TimeSpan? durations are nullable, so a missing duration stays null, whereas the
        /// Int32 counters and codes below cannot be null and default to 0.
        /// </summary>
        public TimeSpan? ts_waiting { get; set; }
        public TimeSpan? ts_polling { get; set; }
        public TimeSpan? ts_servicing { get; set; }
        public TimeSpan? ts_locating { get; set; }
        public Int32 count_polls { get; set; }
        public Int32 count_dialed { get; set; }
        public Int32 count_rejected { get; set; }
        public Int32 count_dials_timed { get; set; }
        public Int32 reason_noanswercode { get; set; }
        public Int32 reason_failcode { get; set; }
        public String reason_noanswerdesc { get; set; }
        public String reason_faildesc { get; set; }
        public String call_history_id { get; set; }
        public String q_cal { get; set; }
        public String from_userpart { get; set; }
        public String from_displayname { get; set; }
        public String to_dialednum { get; set; }
        public String to_dn { get; set; }
        public Int32 to_dntype { get; set; }
        public String cb_num { get; set; }
        public String call_result { get; set; }
        public Int32 deal_status { get; set; }
        public Boolean is_visible { get; set; }
        public Boolean is_agent { get; set; }

        public Guid? cdr_participant_id { get; set; }
    }
}

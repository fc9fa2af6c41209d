/*
 * Row shape for one dropped-call entry that ties q_num and ag_num to start and end times, a
 * no-answer code and description, two call history ids, and an optional polling time and
 * participant Guid.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// <summary>
    /// Class for Modifying.
    /// </summary>
    public class callcent_ag_dropped_calls
    {
        [Key]
        public Int32 idcallcent_ag_dropped_calls { get; set; }
        public String q_num { get; set; }
        public String ag_num { get; set; }
        /// <summary>
        /// time_start and time_end always hold values, while ts_polling and q_cdr_participant_id
        /// may be null.
        /// </summary>
        public DateTimeOffset time_start { get; set; }
        public DateTimeOffset time_end { get; set; }
        public Int32 reason_noanswercode { get; set; }
        public String reason_noanswerdesc { get; set; }
        public String call_history_id { get; set; }
        public String q_call_history_id { get; set; }
        public TimeSpan? ts_polling { get; set; }
        public Guid? q_cdr_participant_id { get; set; }
    }
}

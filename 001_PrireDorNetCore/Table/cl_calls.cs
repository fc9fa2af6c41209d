/*
 * Row shape for one call keyed by id, with start and end times, an answered flag, optional
 * ringing, talking and queue-wait durations, call_history_id as text, and duplicated and migrated
 * flags.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// <summary>
    /// Class for Modifying.
    /// </summary>
    public class cl_calls
    {
        [Key]
        public Int32 id { get; set; }
        public DateTime start_time { get; set; }
        public DateTime end_time { get; set; }
        public Boolean is_answered { get; set; }
        public TimeSpan? ringing_dur { get; set; }
        public TimeSpan? talking_dur { get; set; }
        public TimeSpan? q_wait_dur { get; set; }
        public String call_history_id { get; set; }
        public Boolean duplicated { get; set; }
        public Boolean migrated { get; set; }
    }
}

/*
 * Result row in which every string field defaults to string.Empty, so missing text reads as empty
 * rather than null. The three times are nullable DateTimeOffset values, and the ring and talk
 * durations are nullable TimeSpan values, so a row may lack any of them.
 */
namespace _BRIVOLIA_Competitive_Wallboard.Models
{
    /// <summary>
    /// One row of procedure sp_Extension_CallLog_Report; a keyless query type.
    /// </summary>
    public class CallLogCdrData : ICallLogCdrData
    {
        public string HistoryOfTheCallId { get; set; } = string.Empty;
        public string CdrId { get; set; } = string.Empty;
        public DateTimeOffset? StartTime { get; set; }
        public DateTimeOffset? AnswerTime { get; set; }
        public DateTimeOffset? EndTime { get; set; }
        public string Extension { get; set; } = string.Empty;
        public string AgentName { get; set; } = string.Empty;
        public string Direction { get; set; } = string.Empty;
        /// <summary>
        /// RingTime and TalkTime are durations, not timestamps like the three times above.
        /// </summary>
        public TimeSpan? RingTime { get; set; }
        public TimeSpan? TalkTime { get; set; }
        public string CallType { get; set; } = string.Empty;
        public string CallDirection { get; set; } = string.Empty;
        public string Status { get; set; } = string.Empty;
        public string ContactNumber { get; set; } = string.Empty;
    }
}

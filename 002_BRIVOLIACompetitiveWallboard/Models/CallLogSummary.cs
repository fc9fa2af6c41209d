/*
 * EF entity holding one row per Extension: nullable phone and presence status strings, a nullable
 * LastCallEnd, and int counters that default to 0 when a row is created in code. Calls and minutes
 * come in day, week and month groups for each direction. These are followed by undivided totals,
 * talk times, averages and percentages.
 */
namespace _BRIVOLIA_Competitive_Wallboard.Models
{
    /// <summary>
    /// The live counters and phone/presence status of one extension (table CallLogSummary, key Extension).
    /// The counters are written by sp_Extension_Statistics_Report and reset by DataAccess.ModifyCounters.
    /// </summary>
    public class CallLogSummary
    {
        public string Extension { get; set; } = string.Empty;
        public string? PhoneStatus { get; set; }
        public string? PresenceStatus { get; set; }
        public DateTimeOffset? LastCallEnd { get; set; }
        public int OutboundCallsDay { get; set; }
        public int OutboundCallsWeek { get; set; }
        public int OutboundCallsMonth { get; set; }
        public int InboundCallsDay { get; set; }
        public int InboundCallsWeek { get; set; }
        public int InboundCallsMonth { get; set; }
        public int OutboundMinutesDay { get; set; }
        public int OutboundMinutesWeek { get; set; }
        public int OutboundMinutesMonth { get; set; }
        public int InboundMinutesDay { get; set; }
        public int InboundMinutesWeek { get; set; }
        public int InboundMinutesMonth { get; set; }
        /// <summary>
        /// Attempts, missed calls and the totals below carry no period; TalkTimeTotal is its own
        /// column, so nothing here keeps it equal to inbound plus outbound.
        /// </summary>
        public int OutboundCallAttempts { get; set; }
        public int MissedCalls { get; set; }
        public int TotalCallsInbound { get; set; }
        public int TotalCallsOutbound { get; set; }
        public int TalkTimeInbound { get; set; }
        public int TalkTimeOutbound { get; set; }
        public int TalkTimeTotal { get; set; }
        public int InboundCallsAverageLength { get; set; }
        public int OutboundCallsAverageLength { get; set; }
        public int InboundPercentage { get; set; }
        public int OutboundPercentage { get; set; }
    }
}

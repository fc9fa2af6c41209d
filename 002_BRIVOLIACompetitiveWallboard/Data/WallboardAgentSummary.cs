/*
 * View model for one agent row. Almost every value is a nullable string, so counts, minutes,
 * quotas and percentages arrive already formatted, and nothing here checks that they parse as
 * numbers. Only PresenceTime, idleTimetoday and idleTimeCurrent are decimals.
 */
namespace _BRIVOLIA_Competitive_Wallboard.Data
{
    /// <summary>
    /// One agent row of the live wallboard (counters, quotas, phone and presence status).
    /// </summary>
    public class WallboardAgentSummary
    {
        public string? IdPrescence { get; set; }
        public string? IdCPrescence { get; set; }
        public string? IdCurrent { get; set; }
        public string? IdToday { get; set; }
        public string? Extension { get; set; }
        public string? AgentName { get; set; }
        public string? PicturePath { get; set; }
        /// <summary>
        /// Outbound call counts for day, week and month, paired by period with QuotaDay, QuotaWeek
        /// and QuotaMonth below.
        /// </summary>
        public string? OutboundCallsDay { get; set; }
        public string? OutboundCallsWeek { get; set; }
        public string? OutboundCallsMonth { get; set; }
        public string? QuotaDay { get; set; }
        public string? QuotaWeek { get; set; }
        public string? QuotaMonth { get; set; }
        /// <summary>
        /// Inbound counts per period, paired in the same order with the three InBound quota fields
        /// that follow.
        /// </summary>
        public string? InboundCallsDay { get; set; }
        public string? InboundCallsWeek { get; set; }
        public string? InboundCallsMonth { get; set; }
        public string? InBoundDayQuota { get; set; }
        public string? InBoundWeekQuota { get; set; }
        public string? InBoundMonthQuota { get; set; }
        /// <summary>
        /// Attempts and missed calls are single counts with no day, week or month split.
        /// </summary>
        public string? OutboundCallAttempts { get; set; }
        public string? MissedCalls { get; set; }
        public string? InboundCallsAverageLength { get; set; }
        public string? OutboundCallsAverageLength { get; set; }
        public string? TalkTimeInbound { get; set; }
        public string? TalkTimeOutbound { get; set; }
        public string? TalkTimeTotal { get; set; }
        public string? TotalCallsInbound { get; set; }
        public string? TotalCallsOutbound { get; set; }
        public string? InboundPercentage { get; set; }
        public string? OutboundPercentage { get; set; }
        public string? PhoneStatus { get; set; }
        public string? PresenceStatus { get; set; }
        public string? CustomStatus { get; set; }
        public string? CustomColor { get; set; }
        /// <summary>
        /// The three decimal times are the only non-nullable values; a row built without them shows
        /// 0.
        /// </summary>
        public decimal PresenceTime { get; set; }
        public decimal idleTimetoday { get; set; }
        public decimal idleTimeCurrent { get; set; }
        /// <summary>
        /// Minute totals per period, followed by their per-period minute quotas in the same day,
        /// week, month order.
        /// </summary>
        public string? OutboundMinutesDay { get; set; }
        public string? OutboundMinutesWeek { get; set; }
        public string? OutboundMinutesMonth { get; set; }
        public string? InboundMinutesDay { get; set; }
        public string? InboundMinutesWeek { get; set; }
        public string? InboundMinutesMonth { get; set; }
        public string? OutboundMinutesQuotaDay { get; set; }
        public string? OutboundMinutesQuotaWeek { get; set; }
        public string? OutboundMinutesQuotaMonth { get; set; }
        public string? InBoundMinutesDayQuota { get; set; }
        public string? InBoundMinutesWeekQuota { get; set; }
        public string? InBoundMinutesMonthQuota { get; set; }
    }
}

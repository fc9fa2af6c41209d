/*
 * Agent row holding identity and picture strings, an Active flag, and twelve int quotas. The
 * quotas form four day/week/month groups: outbound calls, inbound calls, outbound minutes and
 * inbound minutes. Ints default to 0, so an unset quota reads as 0.
 */
namespace _BRIVOLIA_Competitive_Wallboard.Models
{
    /// <summary>
    /// An agent of a department with that department's quotas (tables Agent and AgentStatus).
    /// </summary>
    public class AgentData
    {
        public string? AgentStatusId { get; set; }
        public string? Photo { get; set; }
        public string? Picture { get; set; }
        public string? Extension { get; set; }
        public string? AgentName { get; set; }
        public bool Active { get; set; }
        public int QuotaDay { get; set; }
        public int QuotaWeek { get; set; }
        public int QuotaMonth { get; set; }
        public int InBoundDayQuota { get; set; }
        public int InBoundWeekQuota { get; set; }
        public int InBoundMonthQuota { get; set; }
        public int OutboundMinutesDayQuota { get; set; }
        public int OutboundMinutesWeekQuota { get; set; }
        public int OutboundMinutesMonthQuota { get; set; }
        public int InboundMinutesDayQuota { get; set; }
        public int InboundMinutesWeekQuota { get; set; }
        public int InboundMinutesMonthQuota { get; set; }
    }
}

namespace _BRIVOLIA_Competitive_Wallboard.Models
{
    /// <summary>
    /// One presence-history row of the agent status report (table AgentPresenceStatus joined to Agent).
    /// </summary>
    public class AgentStatusData : IAgentStatusData
    {
        public int RowId { get; set; }
        public string? Extension { get; set; }
        public string? AgentName { get; set; }
        public string? PreviousStatus { get; set; }
        public string? CustomStatus { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        /// <summary>
        /// Duration is preformatted text, not a TimeSpan, so it cannot be summed or sorted
        /// numerically without parsing.
        /// </summary>
        public string? Duration { get; set; }
    }
}

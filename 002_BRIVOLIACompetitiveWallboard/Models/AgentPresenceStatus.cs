namespace _BRIVOLIA_Competitive_Wallboard.Models
{
    /// <summary>
    /// One presence period of an extension (table AgentPresenceStatus).
    /// </summary>
    public class AgentPresenceStatus
    {
        public int Id { get; set; }
        public string? Extension { get; set; }
        public string? Status { get; set; }
        public string? PreviousStatus { get; set; }
        /// <summary>
        /// Both ends are nullable, so code reading a period must handle a missing start or end.
        /// </summary>
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public string? CustomStatus { get; set; }
    }
}

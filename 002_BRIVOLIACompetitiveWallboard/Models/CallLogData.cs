namespace _BRIVOLIA_Competitive_Wallboard.Models
{
    /// <summary>
    /// One call row of the call log report (tables CallLog_Day and CallLog joined to Agent).
    /// </summary>
    public class CallLogData : ICallLogData
    {
        public int RowId { get; set; }
        public string? Extension { get; set; }
        public string? AgentName { get; set; }
        public string? Phone { get; set; }
        public string? Status { get; set; }
        /// <summary>
        /// IsOutboundCall is text, not a bool, so it is compared as the report returns it.
        /// </summary>
        public string? IsOutboundCall { get; set; }
        public DateTime? CallStart { get; set; }
        public DateTime? CallEnd { get; set; }
        /// <summary>
        /// RingTime is a point in time here, and Duration is preformatted text.
        /// </summary>
        public DateTime? RingTime { get; set; }
        public string? Duration { get; set; }
    }
}

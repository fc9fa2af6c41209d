namespace _BRIVOLIA_Competitive_Wallboard.Models
{
    /// <summary>
    /// A call event of an extension, queued by the relay handlers and written to the database in order.
    /// </summary>
    public class CallSummaryInfo
    {
        public string? EventType { get; set; }
        public string? Extension { get; set; }
        public string? PhoneNumber { get; set; }
        public string? HistoryIDOfTheCall { get; set; }
        public string? queueNumber { get; set; }
        public string? AgentName { get; set; }
        /// <summary>
        /// The three flags default to false, so an event that sets none reads as not outbound, not
        /// internal and not a transfer.
        /// </summary>
        public bool isOutboundCall { get; set; }
        public bool isInternalCall { get; set; }
        public bool isTransfer { get; set; }
        public int HCallId { get; set; }
        public int ConnectionId { get; set; }
        /// <summary>
        /// EventTimeUtc is not nullable; an unset value is DateTime.MinValue rather than null.
        /// </summary>
        public DateTime EventTimeUtc { get; set; }
    }
}

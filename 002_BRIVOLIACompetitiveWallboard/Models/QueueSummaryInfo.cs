namespace _BRIVOLIA_Competitive_Wallboard.Models
{
    /// <summary>
    /// A call event of a queue, queued by the relay handlers and written to QueueCalls_Day in order.
    /// </summary>
    public class QueueSummaryInfo
    {
        /// <summary>
        /// Unlike CallSummaryInfo, it carries no event time and no call flags.
        /// </summary>
        public string? EventType { get; set; }
        public string? Extension { get; set; }
        public string? PhoneNumber { get; set; }
        public string? HistoryIDOfTheCall { get; set; }
        public string? QueueNumber { get; set; }
    }
}

namespace _BRIVOLIA_Competitive_Wallboard.Models
{
    /// <summary>
    /// One leg of a queue call of today (table QueueCalls_Day). Status: 1 = answered, 0 = abandoned.
    /// </summary>
    public class QueueCallsDay
    {
        public int Id { get; set; }
        public string? CallID { get; set; }
        public string? QueueNumber { get; set; }
        public string? PhoneNumber { get; set; }
        public string? Extension { get; set; }
        public DateTimeOffset? RingTime { get; set; }
        public DateTimeOffset? StartTime { get; set; }
        public DateTimeOffset? EndTime { get; set; }
        public TimeSpan? ServicingTime { get; set; }
        public TimeSpan? WaitTime { get; set; }
        /// <summary>
        /// A null Status with EndTime set is counted as missed by GetCountSql; a null Status
        /// without EndTime is counted only in the totals.
        /// </summary>
        public int? Status { get; set; }
    }
}

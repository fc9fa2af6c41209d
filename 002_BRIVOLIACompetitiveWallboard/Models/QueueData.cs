/*
 * Holds one queue's counts as plain integers. The average wait and the SLA percentage arrive as
 * ready-made strings, so they must be parsed before any arithmetic or sorting by value.
 */
namespace _BRIVOLIA_Competitive_Wallboard.Models
{
    /// <summary>
    /// One queue row of the old queue page (procedure GetQueueLogSummary).
    /// </summary>
    public class QueueData
    {
        public string? QueueNumber { get; set; }
        public string? QueueName { get; set; }
        public int CallsWaiting { get; set; }
        public int AnsweredCalls { get; set; }
        public int AbandonedCalls { get; set; }
        public int AgentsAvailable { get; set; }
        public int AgentsBusy { get; set; }
        public int TotalCallsToday { get; set; }
        public int AnsweredCallsSLA { get; set; }
        public string? AverageWaitTime { get; set; }
        public string? SLApercentage { get; set; }
    }
}

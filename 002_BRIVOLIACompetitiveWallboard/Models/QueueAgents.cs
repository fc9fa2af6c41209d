namespace _BRIVOLIA_Competitive_Wallboard.Models
{
    /// <summary>
    /// An agent's membership of a queue (table QueueAgents, key Extension + QueueNum).
    /// </summary>
    public class QueueAgents
    {
        /// <summary>
        /// Extension and QueueNum together form the key, so an agent appears at most once per
        /// queue.
        /// </summary>
        public string Extension { get; set; } = string.Empty;
        public string QueueNum { get; set; } = string.Empty;
        public bool IsLoggedIn { get; set; }
        public string? QueueName { get; set; }
        public bool AgentBusy { get; set; }
        public bool InQueueCall { get; set; }
        public int? DepartmentId { get; set; }
        public string? DepartmentName { get; set; }
    }
}

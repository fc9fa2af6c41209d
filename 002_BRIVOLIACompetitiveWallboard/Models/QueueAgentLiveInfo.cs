namespace _BRIVOLIA_Competitive_Wallboard.Models
{
    /// <summary>
    /// Live agent counts of a queue (view vw_QueueAgentSummary_Info); a keyless query type.
    /// </summary>
    public class QueueAgentLiveInfo
    {
        /// <summary>
        /// These non-nullable counts feed the nullable agent-count fields of QueueCallLogSummary.
        /// </summary>
        public string? QueueNum { get; set; }
        public int TotalAgents { get; set; }
        public int LoggedInAgents { get; set; }
        public int LoggedOutAgents { get; set; }
        public int AgentInCall { get; set; }
        public int AgentTalking { get; set; }
        public int AvailableAgents { get; set; }
        public int WaitingCalls { get; set; }
    }
}

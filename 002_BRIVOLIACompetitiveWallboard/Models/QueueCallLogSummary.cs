/*
 * Holds one queue's row of QueueCallLogSummary. Every statistic column is nullable, so a queue
 * that InsertQueueCallLogSummary has just added, with only its number and name, reads back with
 * empty statistics instead of zeros. The not-mapped counters below are named exactly like the
 * column aliases that GetCountSql returns, so its result can be copied onto them by name.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace _BRIVOLIA_Competitive_Wallboard.Models
{
    /// <summary>
    /// The statistics of one queue (table QueueCallLogSummary, key QueueNumber). The call statistics are written by
    /// sp_UpdateQueueCallLogSummary, the agent counts come live from vw_QueueAgentSummary_Info.
    /// </summary>
    public class QueueCallLogSummary
    {
        /// <summary>
        /// This is the key that InsertQueueCallLogSummary matches on when it chooses between
        /// renaming and inserting, so the table holds one row per queue number.
        /// </summary>
        public string QueueNumber { get; set; } = string.Empty;
        public string? QueueName { get; set; }
        public int? TotalAgents { get; set; }
        public int? LoggedInAgents { get; set; }
        public int? LoggedOutAgents { get; set; }
        public int? AvailableAgents { get; set; }
        public int? AgentInCall { get; set; }
        public int? AgentTalking { get; set; }
        public int? WaitingCalls { get; set; }
        public int? TotalCalls { get; set; }
        public int? AnsweredCalls { get; set; }
        public int? AbandonedCalls { get; set; }
        public int? ServiceCallBack { get; set; }
        public int? AnsweredSLACalls { get; set; }
        /// <summary>
        /// These percentages are decimals, unlike the whole-number day and hour percentages that
        /// GetCountSql computes below.
        /// </summary>
        public decimal? SLAPercentage { get; set; }
        public decimal? AnswredPercentage { get; set; }
        public decimal? AbandonedPercentage { get; set; }
        public TimeSpan? MeanTalktime { get; set; }
        public TimeSpan? TalkTime { get; set; }
        public TimeSpan? AverageWaitTime { get; set; }
        public TimeSpan? LongestWaitTime { get; set; }

        // Day and hour counts of the older queue page (DataAccess.UpdateQueueInfo); not columns of the EF model.
        [NotMapped] public string? Name { get; set; }
        [NotMapped] public string? Extension { get; set; }
        /// <summary>
        /// Each of these has the same name as one column alias in GetCountSql.
        /// </summary>
        [NotMapped] public int MissDayCount { get; set; }
        [NotMapped] public int AnsDayCount { get; set; }
        [NotMapped] public int AbnDayCount { get; set; }
        [NotMapped] public int TotalDayCount { get; set; }
        [NotMapped] public int MissHourCount { get; set; }
        [NotMapped] public int AnsHourCount { get; set; }
        [NotMapped] public int AbnHourCount { get; set; }
        [NotMapped] public int TotalHourCount { get; set; }
        /// <summary>
        /// These are whole numbers from SQL integer division. For example, 7 answered of 9 calls
        /// gives 700 / 9 = 77, so the answered and abandoned percentages need not add up to 100.
        /// </summary>
        [NotMapped] public int AnsDayPercentage { get; set; }
        [NotMapped] public int AbnDayPercentage { get; set; }
        [NotMapped] public int AnsHourPercentage { get; set; }
        [NotMapped] public int AbnHourPercentage { get; set; }

        /// <summary>
        /// The SQL that counts a queue's calls of today and of the last hour from QueueCalls_Day: answered (Status 1),
        /// abandoned (Status 0), missed (ended without a status) and total, with the answered and abandoned percentages.
        /// </summary>
        public static string GetCountSql(string queueNumber)
        {
            // Single quotes are doubled because the number is spliced into an N'...' literal, so
            // O'1 becomes O''1. A null number gives an empty literal, which matches only rows
            // whose QueueNumber is empty.
            string queue = (queueNumber ?? string.Empty).Replace("'", "''");
            // Day counts cover every row of the queue in QueueCalls_Day. Hour counts also need a
            // RingTime within one hour of the server clock, and datetimeoffset values are compared
            // as instants, so the offset a row was stored with does not shift the window. ISNULL
            // turns the NULL that SUM gives over no rows into 0. NULLIF turns a zero divisor into
            // NULL, so an empty day or hour yields 0 percent instead of a division error. A call
            // counts as missed when it has ended without a Status.
            return "SELECT "
                + "CAST(ISNULL(SUM(CASE WHEN [Status] IS NULL AND [EndTime] IS NOT NULL THEN 1 ELSE 0 END), 0) AS INT) AS MissDayCount, "
                + "CAST(ISNULL(SUM(CASE WHEN [Status] = 1 THEN 1 ELSE 0 END), 0) AS INT) AS AnsDayCount, "
                + "CAST(ISNULL(SUM(CASE WHEN [Status] = 0 THEN 1 ELSE 0 END), 0) AS INT) AS AbnDayCount, "
                + "CAST(COUNT(*) AS INT) AS TotalDayCount, "
                + "CAST(ISNULL(SUM(CASE WHEN [RingTime] >= DATEADD(HOUR, -1, SYSDATETIMEOFFSET()) AND [Status] IS NULL AND [EndTime] IS NOT NULL THEN 1 ELSE 0 END), 0) AS INT) AS MissHourCount, "
                + "CAST(ISNULL(SUM(CASE WHEN [RingTime] >= DATEADD(HOUR, -1, SYSDATETIMEOFFSET()) AND [Status] = 1 THEN 1 ELSE 0 END), 0) AS INT) AS AnsHourCount, "
                + "CAST(ISNULL(SUM(CASE WHEN [RingTime] >= DATEADD(HOUR, -1, SYSDATETIMEOFFSET()) AND [Status] = 0 THEN 1 ELSE 0 END), 0) AS INT) AS AbnHourCount, "
                + "CAST(ISNULL(SUM(CASE WHEN [RingTime] >= DATEADD(HOUR, -1, SYSDATETIMEOFFSET()) THEN 1 ELSE 0 END), 0) AS INT) AS TotalHourCount, "
                + "CAST(ISNULL(SUM(CASE WHEN [Status] = 1 THEN 100 ELSE 0 END) / NULLIF(COUNT(*), 0), 0) AS INT) AS AnsDayPercentage, "
                + "CAST(ISNULL(SUM(CASE WHEN [Status] = 0 THEN 100 ELSE 0 END) / NULLIF(COUNT(*), 0), 0) AS INT) AS AbnDayPercentage, "
                + "CAST(ISNULL(SUM(CASE WHEN [RingTime] >= DATEADD(HOUR, -1, SYSDATETIMEOFFSET()) AND [Status] = 1 THEN 100 ELSE 0 END) / NULLIF(SUM(CASE WHEN [RingTime] >= DATEADD(HOUR, -1, SYSDATETIMEOFFSET()) THEN 1 ELSE 0 END), 0), 0) AS INT) AS AnsHourPercentage, "
                + "CAST(ISNULL(SUM(CASE WHEN [RingTime] >= DATEADD(HOUR, -1, SYSDATETIMEOFFSET()) AND [Status] = 0 THEN 100 ELSE 0 END) / NULLIF(SUM(CASE WHEN [RingTime] >= DATEADD(HOUR, -1, SYSDATETIMEOFFSET()) THEN 1 ELSE 0 END), 0), 0) AS INT) AS AbnHourPercentage "
                + "FROM [QueueCalls_Day] WITH (NOLOCK) WHERE [QueueNumber] = N'" + queue + "'";
        }
    }
}

/*
 * Declares the second data contract, in which every member returns a Task and none takes a
 * SqlConnection, so opening and closing connections stays inside the implementation. The two
 * report queries hand back IQueryable inside the Task, so filters a caller adds are composed into
 * the query before it runs.
 */
using _BRIVOLIA_Competitive_Wallboard.Data;
using _BRIVOLIA_Competitive_Wallboard.Models;

namespace _BRIVOLIA_Competitive_Wallboard.Services
{
    /// <summary>
    /// The EF Core data layer of the wallboard (implemented by DbAccess): phone status, queue statistics,
    /// the statistics stored procedures, the reports and the Exporter SQL installers.
    /// </summary>
    public interface IDbAccess
    {
        /// <summary>
        /// eventTimeUtc falls back to default(DateTime) when the caller omits it.
        /// </summary>
        Task<bool> UpdateAgentPhoneStatus(string extension, string historyIDOfTheCall, string queueNumber, bool isOutboundCall, string eventType, DateTime eventTimeUtc = default);
        Task UpdateQueueCallLogSummary(int sla_seconds, int exclude_dropped_before_seconds, string report_timezone);
        /// <summary>
        /// Timezone, shift start and end, excluded play file and call duration are all passed as
        /// strings, with the shift and internal-call choices as flags.
        /// </summary>
        Task UpdateCallLogSummary(string report_timezone, string exclude_playFile, bool shift_result, string shift_startTime, string shift_endTime, bool isinternal_call, string CallDuration);
        Task<List<QueueCallLogSummary>> GetQueueCallLogSummary(IEnumerable<QueueDisplayInfo> SelectedQueuesItems);
        Task DeleteQueuesInQueueCallLogSummary(Dictionary<string, string> queueInfo);
        Task InsertQueueCallLogSummary(string queueNumber, string queueName);
        /// <summary>
        /// The period is given in local time together with a timezone name, so converting it is
        /// left to the implementation.
        /// </summary>
        Task<IQueryable<ICallLogCdrData>> GetCallLogCdrData(DateTime periodFromLocal, DateTime periodToLocal, string timeZone);
        Task<IQueryable<IQueueCallsReportData>> GetQueueCallsReportData(DateTime startTimeLocal, DateTime endTimeLocal, string timeZone);
        Task<string> CalculateTextColorForBackground(string hexColor);
        Task EnsureExporterDependencies(string DatabaseName);
        Task CreateExtensionStatisticsSP(string DatabaseName);
        Task CreateQueueStatisticsSP(string DatabaseName);
        Task CreateExtensionCallLogReportSP(string DatabaseName);
        Task CreateQueueLogReportSP(string DatabaseName);
    }
}

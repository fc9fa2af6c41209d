/*
 * Keeps the wallboard tables in step with phone-system events and exporter statistics through
 * WallboardDbContext. Call events enter at UpdateAgentPhoneStatus, which runs private helpers in a
 * fixed order to update the extension's phone status, its queue-agent flags and the open
 * queue-call row. The other public methods run stored procedures that refresh the summary tables
 * or return report rows, and the Create*SP methods and EnsureExporterDependencies install those
 * procedures and a helper function from SQL text. Each operation opens its own short-lived context
 * from options that GetDbContextOptions builds once and caches in a static field. A static
 * per-extension timestamp map, shared by every instance, drops phone-status events older than the
 * last one written.
 */
using _BRIVOLIA_Competitive_Wallboard.Data;
using _BRIVOLIA_Competitive_Wallboard.Models;
using _BRIVOLIA_Competitive_Wallboard.Settings;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using PrireDor.Models.TcxClones;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using VoIPToys.Common;
using static MudBlazor.CategoryTypes;

namespace _BRIVOLIA_Competitive_Wallboard.Services
{
    /// <summary>
    /// Except for GetDbContextOptions and the constructor, every method catches all exceptions,
    /// logs them and then returns false, an empty result, black, or nothing, so callers learn of a
    /// failure only through that value or the log.
    /// </summary>
    public class DbAccess : IDbAccess
    {
        /// <summary>
        /// Logger tagged with this class as its source context, so entries from every method here
        /// can be filtered together.
        /// </summary>
        private Serilog.ILogger _log = Log.ForContext<DbAccess>();
        private string _connectionString;
        /// <summary>
        /// Read once in the constructor and compared case-insensitively in GetDbContextOptions,
        /// where only "sqlserver" and "mysql" are accepted.
        /// </summary>
        private string _databaseProvider;
        /// <summary>
        /// Kept because every WallboardDbContext built below takes the configuration alongside the
        /// options.
        /// </summary>
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Holds cached options, not a context. Because it is static, the first instance that calls
        /// GetDbContextOptions fixes the provider and connection string for every instance in the
        /// process. Locals named _context in the methods below are DbContext objects that hide this
        /// field inside those methods.
        /// </summary>
        private static DbContextOptions<WallboardDbContext> _context;
        /// <summary>
        /// Written by CheckExporterDBExists with the exporter's timer interval.
        /// </summary>
        private readonly IUserSettings _mySettings;

        public DbAccess(IConfiguration configuration, IUserSettings mySettings)
        {
            _configuration = configuration;
            _mySettings = mySettings;
            // Both values are read only here, so a configuration change after construction does
            // not reach this instance.
            _connectionString = _configuration.GetConnectionString("DefaultConnection");
            _databaseProvider = _configuration.GetValue<string>("DatabaseProvider");
        }

        /// <summary>
        /// Maps one call event to database writes and returns the result of the last step that
        /// matters. Ringing returns the phone-status write. Answered returns whether an open
        /// queue-call row was closed, and the results of the earlier status and busy writes are
        /// dropped. Disconnected always returns true. Any other event returns false. Example:
        /// Answered for extension 101 in queue 800 sets PhoneStatus Connected, sets AgentBusy true
        /// in every queue row of 101, sets AgentBusy and InQueueCall true in queue 800, then closes
        /// the open QueueCallsDay row for 800 with that call id.
        /// </summary>
        public async Task<bool> UpdateAgentPhoneStatus(string extension, string historyIDOfTheCall,
            string queueNumber, bool isOutboundCall, string eventType, DateTime eventTimeUtc = default)
        {
            try
            {
                // The match is case-sensitive, so "ringing" or "answered" falls to the default
                // branch and nothing is written.
                switch (eventType)
                    {
                    case "Ringing":
                        {
                            var result = await UpdateRingingPhoneStatus(extension, "Ringing", eventTimeUtc);
                            return result;
                        }
                    case "Answered":
                        {
                            // Each helper saves through its own context, so the steps are not one
                            // transaction. If a later step fails, the earlier writes stay in
                            // place.
                            await UpdateRingingPhoneStatus(extension, "Connected", eventTimeUtc);
                            await UpdateAgentBusyStatus(extension, true);
                            // With a queue number, the open queue-call row is matched on queue and
                            // call id. Without one, it is matched on call id alone.
                            if (!string.IsNullOrEmpty(queueNumber))
                            {
                                await UpdateAgentQueueStatus(extension, queueNumber, true, true);
                                var res2 = await UpdateQueueCallEndTimeByQueueAndHistoryID(queueNumber, historyIDOfTheCall, extension);
                                return res2;
                            }
                            else
                            {
                                // Closes the first open QueueCallsDay row carrying this call id,
                                // whichever queue it belongs to.
                                var res1 = await UpdateQueueCallEndTimeByHistoryID(historyIDOfTheCall, extension);
                                return res1;
                            }
                        }
                    case "Disconnected":
                        {
                            // Writing Available while the stored status is still Connected makes
                            // UpdateRingingPhoneStatus stamp LastCallEnd before it overwrites the
                            // status.
                            await UpdateRingingPhoneStatus(extension, "Available", eventTimeUtc);
                            await UpdateAgentBusyStatus(extension, false);
                            if (!string.IsNullOrEmpty(queueNumber))
                            {
                                // Clears both flags for this one queue. AgentBusy was already
                                // cleared in all of the extension's queues by the call before.
                                await UpdateAgentQueueStatus(extension, queueNumber, false, false);
                            }
                            // Returns true whether or not the writes above found rows to update.
                            return true;
                        }
                    default:
                        _log.Warning("Unsupported event type: " + eventType);
                        return false;
                    }
            }
            catch (Exception ex)
            {
                // Also catches anything that escapes the helpers, although each helper already
                // catches its own exceptions and returns false.
                _log.Error("Page: DbAccess Method: RingingAgent: " + ex.Message);
                return false;
            }
        }

        // Time of the last PhoneStatus event written to the DB per extension. An event carrying
        // an OLDER timestamp than this is stale and is skipped, so it cannot overwrite a newer status.
        private static readonly ConcurrentDictionary<string, DateTime> _lastPhoneStatusEventUtc = new();

        /// <summary>
        /// Writes phoneStatus to the extension's CallLogSummary row unless the event is older than
        /// the last one stored for that extension. A default eventTimeUtc bypasses the check and is
        /// never recorded. Returns false when the extension has no summary row or the save throws.
        /// </summary>
        private async Task<bool> UpdateRingingPhoneStatus(string extension, string phoneStatus, DateTime eventTimeUtc = default)
        {
            try
            {
                // Example: after an event at 10:00:05 was stored, an event stamped 10:00:03 is
                // skipped. One stamped exactly 10:00:05 is still applied, because the comparison
                // is strict.
                if (eventTimeUtc != default
                    && _lastPhoneStatusEventUtc.TryGetValue(extension, out var lastUtc)
                    && eventTimeUtc < lastUtc)
                {
                    _log.Information($"Skipped stale PhoneStatus '{phoneStatus}' for Extension: {extension} (event {eventTimeUtc:HH:mm:ss.fff} < last {lastUtc:HH:mm:ss.fff})");
                    // A skipped event reports true, so the caller treats the discarded stale event
                    // as handled.
                    return true;
                }

                using var _context = new WallboardDbContext(GetDbContextOptions(), _configuration);
                // Find looks the row up by its key, so the extension string must equal the stored
                // key exactly.
                var summaryRecord = _context.CallLogSummary.Find(extension);
                if (summaryRecord != null)
                {
                    // Must run before the status is overwritten, because it reads the previous
                    // status. Any move away from Connected, including Connected to Connected,
                    // records the call end in UTC.
                    if (summaryRecord.PhoneStatus == "Connected")
                        summaryRecord.LastCallEnd = DateTime.UtcNow;

                    summaryRecord.PhoneStatus = phoneStatus;
                    _context.SaveChanges();

                    // Recorded only after a successful save, so a failed or missing-row write does
                    // not move the threshold. The update function keeps the later of the stored
                    // and new times, so two events racing on other threads cannot move the
                    // threshold backwards.
                    if (eventTimeUtc != default)
                        _lastPhoneStatusEventUtc.AddOrUpdate(extension, eventTimeUtc, (_, prev) => eventTimeUtc > prev ? eventTimeUtc : prev);
                    return true;
                }
                // The timestamp map is left unchanged here, so a later event for an extension that
                // gains a row is not blocked.
                return false; // No record found
            }
            catch (Exception ex)
            {
                _log.Error("Page: DbAccess Method: UpdatePhoneStatus: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Sets only PhoneStatus for the extension. It has none of the stale-event check or
        /// LastCallEnd stamping of UpdateRingingPhoneStatus. Returns false when the extension has
        /// no summary row.
        /// </summary>
        private async Task<bool> UpdateAnsweredPhoneStatus(string extension, string historyIDOfTheCall, string queueNumber, bool isOutboundCall, string phoneStatus)
        {
            try
            {
                using var _context = new WallboardDbContext(GetDbContextOptions(), _configuration);
                var summaryRecord = _context.CallLogSummary.Find(extension);
                if (summaryRecord != null)
                {
                    summaryRecord.PhoneStatus = phoneStatus;
                    _context.SaveChanges();
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                _log.Error("Page: DbAccess Method: UpdatePhoneStatus: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Same single-column write as UpdateAnsweredPhoneStatus, but it uses the asynchronous Find
        /// and save calls.
        /// </summary>
        private async Task<bool> UpdatePhoneStatus(string extension, string phoneStatus)
        {
            try
            {
                using var _context = new WallboardDbContext(GetDbContextOptions(), _configuration);

                var summaryRecord = await _context.CallLogSummary
                    .FindAsync(extension);
                if (summaryRecord != null)
                {
                    summaryRecord.PhoneStatus = phoneStatus;
                    await _context.SaveChangesAsync();

                    return true;
                }
                return false; // No record found
            }
            catch (Exception ex)
            {
                _log.Error("Page: DbAccess Method: UpdatePhoneStatus: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Sets AgentBusy on every QueueAgents row for the extension, so an agent in queues 800 and
        /// 801 shows busy in both. Returns false when the extension belongs to no queue, and that
        /// includes every call for an extension outside all queues.
        /// </summary>
        private async Task<bool> UpdateAgentBusyStatus(string extension, bool isBusy)
        {
            try
            {
                using var _context = new WallboardDbContext(GetDbContextOptions(), _configuration);
                // Update AgentBusy for all queue records matching the extension
                var queueAgents = await _context.QueueAgents
                    .Where(qa => qa.Extension == extension)
                    .ToListAsync();

                if (queueAgents != null && queueAgents.Any())
                {
                    foreach (var queueAgent in queueAgents)
                    {
                        queueAgent.AgentBusy = isBusy;
                    }
                    // One save covers all the changed rows, so either every queue row for the
                    // extension is updated or, if the save throws, none is.
                    await _context.SaveChangesAsync();
                    _log.Information($"Updated AgentBusy={isBusy} for Extension: {extension} in {queueAgents.Count} queue(s)");
                    return true;
                }
                else
                {
                    _log.Warning("No queue agent records found for Extension: " + extension);
                    return false;
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page: DbAccess Method: UpdateAgentBusyStatus: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Updates the single row for this extension and queue pair. If duplicate pairs exist, only
        /// the first one the database returns is changed. Returns false when the agent is not a
        /// member of that queue.
        /// </summary>
        private async Task<bool> UpdateAgentQueueStatus(string extension, string queueNumber, bool isBusy, bool isInQueueCall)
        {
            try
            {
                using var _context = new WallboardDbContext(GetDbContextOptions(), _configuration);
                var queueAgent = await _context.QueueAgents
                    .FirstOrDefaultAsync(qa => qa.Extension == extension && qa.QueueNum == queueNumber);

                if (queueAgent != null)
                {
                    queueAgent.AgentBusy = isBusy;
                    queueAgent.InQueueCall = isInQueueCall;
                    await _context.SaveChangesAsync();
                    _log.Information($"Updated AgentBusy={isBusy}, InQueueCall={isInQueueCall} for Extension: {extension}, Queue: {queueNumber}");
                    return true;
                }
                else
                {
                    _log.Warning("No queue agent record found for Extension: " + extension + ", Queue: " + queueNumber);
                    return false;
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page: DbAccess Method: UpdateAgentQueueStatus: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Closes the open QueueCallsDay row for this call id and derives its timings. The
        /// extension is used only in log text. Returns false when no open row exists, which is the
        /// case for a repeated Answered event because the first one set EndTime.
        /// </summary>
        private async Task<bool> UpdateQueueCallEndTimeByHistoryID(string historyIDOfTheCall, string extension)
        {
            try
            {
                using var _context = new WallboardDbContext(GetDbContextOptions(), _configuration);
                // The EndTime == null filter limits the match to rows not yet closed, so an
                // already closed row is never stamped a second time.
                var queueCallRecord = await _context.QueueCallsDay
                    .FirstOrDefaultAsync(q => q.CallID == historyIDOfTheCall && q.EndTime == null);

                if (queueCallRecord != null)
                {
                    // Stamped with the server's local offset. DateTimeOffset subtraction works on
                    // the absolute instant, so the durations below stay correct even when other
                    // stored values carry a different offset.
                    queueCallRecord.EndTime = DateTimeOffset.Now;
                    // Example: RingTime 10:00:00, StartTime empty, now 10:00:12. StartTime becomes
                    // 10:00:12, ServicingTime becomes 0 and WaitTime becomes 12 s.
                    queueCallRecord.StartTime ??= queueCallRecord.EndTime; // answered: the agent took the call now

                    if (queueCallRecord.StartTime != null)
                    {
                        // Example with StartTime already stored: StartTime 10:00:08 and EndTime
                        // 10:00:12 give ServicingTime 4 s. With RingTime 10:00:00, WaitTime is 8
                        // s.
                        queueCallRecord.ServicingTime = queueCallRecord.EndTime.Value - queueCallRecord.StartTime.Value;
                        if (queueCallRecord.RingTime != null)
                        {
                            // WaitTime stays as stored when the row has no RingTime.
                            queueCallRecord.WaitTime = queueCallRecord.StartTime.Value - queueCallRecord.RingTime.Value;
                        }
                        queueCallRecord.Status = 1; // Answered
                    }
                    else
                    {
                        queueCallRecord.ServicingTime = TimeSpan.Zero;
                        if (queueCallRecord.RingTime != null)
                        {
                            queueCallRecord.WaitTime = queueCallRecord.EndTime.Value - queueCallRecord.RingTime.Value;
                        }
                        queueCallRecord.Status = 0; // Abandoned
                    }
                    await _context.SaveChangesAsync();
                    _log.Information($"Updated QueueCalls_Day for CallID: {historyIDOfTheCall}, Extension: {extension}");
                    return true;
                }
                else
                {
                    _log.Warning($"No active queue call found for CallID: {historyIDOfTheCall}, Extension: {extension}");
                    return false;
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page: DbAccess Method: UpdateQueueCallEndTimeByHistoryID: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Same closing logic as UpdateQueueCallEndTimeByHistoryID, but the row must also belong to
        /// queueNumber, so a call id that passed through several queues closes only this queue's
        /// leg. EndTime here is taken in UTC.
        /// </summary>
        private async Task<bool> UpdateQueueCallEndTimeByQueueAndHistoryID(string queueNumber, string historyIDOfTheCall, string extension)
        {
            try
            {
                using var _context = new WallboardDbContext(GetDbContextOptions(), _configuration);
                var queueCallRecord = await _context.QueueCallsDay
                    .FirstOrDefaultAsync(q => q.QueueNumber == queueNumber && q.CallID == historyIDOfTheCall && q.EndTime == null);

                if (queueCallRecord != null)
                {
                    // Sets EndTime before StartTime is defaulted, because the null StartTime is
                    // filled from this value.
                    queueCallRecord.EndTime = DateTimeOffset.UtcNow;
                    queueCallRecord.StartTime ??= queueCallRecord.EndTime; // answered: the agent took the call now
                    if (queueCallRecord.StartTime != null)
                    {
                        queueCallRecord.ServicingTime = queueCallRecord.EndTime.Value - queueCallRecord.StartTime.Value;
                        if (queueCallRecord.RingTime != null)
                        {
                            queueCallRecord.WaitTime = queueCallRecord.StartTime.Value - queueCallRecord.RingTime.Value;
                        }
                        queueCallRecord.Status = 1; // Answered
                    }
                    else
                    {
                        queueCallRecord.ServicingTime = TimeSpan.Zero;
                        if (queueCallRecord.RingTime != null)
                        {
                            queueCallRecord.WaitTime = queueCallRecord.EndTime.Value - queueCallRecord.RingTime.Value;
                        }
                        queueCallRecord.Status = 0; // Abandoned
                    }
                    await _context.SaveChangesAsync();
                    _log.Information($"Updated QueueCalls_Day for QueueNumber: {queueNumber}, CallID: {historyIDOfTheCall}, Extension: {extension}");
                    return true;
                }
                else
                {
                    _log.Warning($"No active queue call found for QueueNumber: {queueNumber}, CallID: {historyIDOfTheCall}, Extension: {extension}");
                    return false;
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Method: UpdateQueueCallEndTimeByQueueAndHistoryID: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Runs sp_UpdateQueueCallLogSummary, which CreateQueueStatisticsSP installs. The
        /// interpolated values become SQL parameters, not text spliced into the command. The report
        /// time zone is first turned into a SQL Server time-zone name by SqlTimeZoneResolver, using
        /// this instance's connection string. Failures are only logged.
        /// </summary>
        public async Task UpdateQueueCallLogSummary(int sla_seconds, int exclude_dropped_before_seconds, string report_timezone)
        {
            try
            {
                using var _context = new WallboardDbContext(GetDbContextOptions(), _configuration);

                // Executing stored procedure timezone naming aligned with SP params
                await _context.Database.ExecuteSqlInterpolatedAsync($"EXEC [dbo].[sp_UpdateQueueCallLogSummary] @sla_seconds = {sla_seconds}, @report_timezone = {SqlTimeZoneResolver.ForSqlServer(report_timezone, _connectionString)}, @exclude_dropped_before_seconds = {exclude_dropped_before_seconds}");
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Method: UpdateQueueCallLogSummary: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs sp_Extension_Statistics_Report, which CreateExtensionStatisticsSP installs, to
        /// rewrite the day, week and month counters in CallLogSummary. String settings are
        /// converted here to the parameter types the procedure declares. If a conversion fails, the
        /// procedure is not called and the error is logged.
        /// </summary>
        public async Task UpdateCallLogSummary(string report_timezone, string exclude_playFile, bool shift_result, string shift_startTime, string shift_endTime, bool isinternal_call, string CallDuration)
        {
            try
            {
                using var _context = new WallboardDbContext(GetDbContextOptions(), _configuration);
                _log.Information("Executing stored procedure sp_Extension_Statistics_Report with TimeZone: " + report_timezone + "...");

                // The 120-second limit applies only to this context, because each method builds
                // its own context, and the procedure runs six exporter procedures in sequence.
                _context.Database.SetCommandTimeout(120);

                // Only a case-insensitive "true" enables the exclusion. Any other text, such as
                // "yes" or "1", passes false.
                bool shouldExcludePlayFile = exclude_playFile.ToLower() == "true";
                int call_area = 0;
                // call_area is 0 when internal calls are included and 2 otherwise. The procedure
                // forwards the number unchanged to the exporter's CDR procedures.
                if (!isinternal_call)
                {
                    call_area = 2;
                }
                // Text that is not a whole number throws FormatException here, so the procedure is
                // skipped and the catch logs the error.
                int MinCallDurationSeconds = Convert.ToInt32(CallDuration);
                // Calling the stored procedure with the current timeZone.
                await _context.Database.ExecuteSqlInterpolatedAsync($@"EXEC [dbo].[sp_Extension_Statistics_Report] @TimeZone = {SqlTimeZoneResolver.ForSqlServer(report_timezone, _connectionString)}, @ExcludePlayFile = {shouldExcludePlayFile}, @Shift = {shift_result}, @StartTime = {shift_startTime}, @EndTime = {shift_endTime}, @call_area = {call_area},@MinCallDuration={MinCallDurationSeconds}");

                _log.Information("Successfully executed sp_Extension_Statistics_Report with TimeZone: " + report_timezone + ".");
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Method: sp_Extension_Statistics_Report with TimeZone: " + report_timezone + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Reads queue summaries, optionally only for the selected queues, and overlays the stored
        /// agent counts with live values from vw_QueueAgentSummary_Info. Returns an empty list on
        /// any error.
        /// </summary>
        public async Task<List<QueueCallLogSummary>> GetQueueCallLogSummary(IEnumerable<QueueDisplayInfo> SelectedQueuesItems)
        {
            try
            {
                using var _context = new WallboardDbContext(GetDbContextOptions(), _configuration);

                // Apply queue number filter at DB level
                var query = _context.QueueCallLogSummary.AsQueryable();

                // A null or empty selection applies no filter and returns every queue.
                if (SelectedQueuesItems?.Any() == true)
                {
                    // Only entries that parse as whole numbers stay in the filter. Selecting "800"
                    // and "abc" filters on "800" only, and a selection where nothing parses
                    // matches no rows at all.
                    var queueNumbers = SelectedQueuesItems
                        .Where(q => long.TryParse(q.QueueNumber, out _))
                        .Select(q => q.QueueNumber)
                        .ToList();

                    query = query.Where(q => queueNumbers.Contains(q.QueueNumber.ToString()));
                }

                // The summaries must be loaded before the overlay loop, because it changes the
                // loaded objects in memory and nothing is saved back.
                var queueSummaries = await query.ToListAsync();

                // Fetch real-time agent counts via vw_QueueAgentSummary_Info
                var queueInfo = await _context.Database
                    .SqlQueryRaw<QueueAgentLiveInfo>("SELECT QueueNum, TotalAgents, LoggedInAgents, LoggedOutAgents, AgentInCall, AgentTalking, AvailableAgents, WaitingCalls FROM dbo.vw_QueueAgentSummary_Info")
                    .ToListAsync();

                // Lookup by queue number, skipping rows without one
                var queueInfoLookup = queueInfo
                    .Where(l => l.QueueNum != null)
                    .GroupBy(l => l.QueueNum!)
                    .ToDictionary(g => g.Key, g => g.First());

                // Queues absent from the live view keep the counts last written to the table, for
                // example by sp_UpdateQueueCallLogSummary.
                foreach (var queue in queueSummaries)
                {
                    // The lookup keeps the first live row per queue number, so duplicate rows in
                    // the view collapse to one, and rows with a null queue number are skipped.
                    if (queue.QueueNumber != null && queueInfoLookup.TryGetValue(queue.QueueNumber, out var info))
                    {
                        queue.TotalAgents = info.TotalAgents;
                        queue.LoggedInAgents = info.LoggedInAgents;
                        queue.LoggedOutAgents = info.LoggedOutAgents;
                        queue.AgentInCall = info.AgentInCall;
                        queue.AgentTalking = info.AgentTalking;
                        queue.AvailableAgents = info.AvailableAgents;
                        queue.WaitingCalls = info.WaitingCalls;
                    }
                }

                _log.Information($"Successfully retrieved {queueSummaries.Count} queue call log summaries (agent counts live)");
                // The returned objects carry live counts that the database row does not hold until
                // the next procedure run.
                return queueSummaries;
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Method: GetQueueCallLogSummary: " + ex.Message);
                // An empty list, not null, lets callers iterate without a null check.
                return new List<QueueCallLogSummary>();
            }
        }

        /// <summary>
        /// Builds the options on first call and returns the cached object afterwards. The database
        /// provider setting chooses the EF Core provider. No context is created here. The cache is
        /// checked without a lock, so two first calls made at the same time may each build options,
        /// and the last assignment is kept.
        /// </summary>
        public DbContextOptions<WallboardDbContext> GetDbContextOptions()
        {
            if (_context == null)
            {
                var optionsBuilder = new DbContextOptionsBuilder<WallboardDbContext>();

                switch (_databaseProvider.ToLower())
                {
                    case "sqlserver":
                        optionsBuilder.UseSqlServer(_connectionString);
                        break;
                    case "mysql":
                        // ServerVersion.AutoDetect connects to the server to read its version, so
                        // the MySQL server must be reachable the first time options are built.
                        optionsBuilder.UseMySql(_connectionString, ServerVersion.AutoDetect(_connectionString));
                        break;
                    default:
                        // An unknown provider throws here and nothing is cached, so every later
                        // call throws again. Callers wrap the call in their try blocks and log it.
                        throw new InvalidOperationException("Unsupported database provider: " + _databaseProvider);
                }

                _context = optionsBuilder.Options;
            }
            return _context;

        }

        /// <summary>
        /// Keeps only the queues named by the dictionary keys. Any queue number in
        /// QueueCallLogSummary that is not a key is removed, together with its QueueAgents rows.
        /// Example: stored 800, 801 and 802 with keys 800 and 802 removes 801. An empty dictionary
        /// removes every queue. Dictionary values are not read.
        /// </summary>
        public async Task DeleteQueuesInQueueCallLogSummary(Dictionary<string, string> queueInfo)
        {
            try
            {
                using var _context = new WallboardDbContext(GetDbContextOptions(), _configuration);
                // Fetch the DB query string results first
                var queueNumbersInSummary = await _context.QueueCallLogSummary
                    .Select(q => q.QueueNumber.ToString())
                    .ToListAsync();
                // Perform the .Contains check on the list in C# memory
                List<string> removeQueuesInSummary = queueNumbersInSummary
                    .Where(q => !queueInfo.Keys.Contains(q)) // Case-sensitive by default; use q.Equals(..., StringComparison.OrdinalIgnoreCase) for case-insensitive
                    .ToList();
                // Nothing is queried or saved when every stored queue is still a key.
                if (removeQueuesInSummary != null && removeQueuesInSummary.Count > 0)
                {
                    // Fetch the records to delete
                    var recordsToDelete = await _context.QueueCallLogSummary
                        .Where(q => removeQueuesInSummary.Contains(q.QueueNumber.ToString()))
                        .ToListAsync();

                    // Mark them for deletion
                    _context.QueueCallLogSummary.RemoveRange(recordsToDelete);

                    // Delete related records in QueueAgents table
                    var queueAgentsToDelete = await _context.QueueAgents
                        .Where(qa => removeQueuesInSummary.Contains(qa.QueueNum))
                        .ToListAsync();
                    // Agent rows are matched on the same removed numbers, so agents in kept queues
                    // stay.
                    _context.QueueAgents.RemoveRange(queueAgentsToDelete);

                    // One save deletes the summary rows and the agent rows together. EF Core wraps
                    // this save in a single transaction on relational providers.
                    await _context.SaveChangesAsync();
                    _log.Information($"Successfully deleted {removeQueuesInSummary.Count} queue(s) from QueueCallLogSummary and QueueAgents tables");
                }
                else
                {
                    _log.Information("No queues to delete from QueueCallLogSummary and QueueAgents tables");
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Method: DeleteQueuesInQueueCallLogSummary: " + ex.Message);
            }
        }

        /// <summary>
        /// Upserts one queue by number: an existing row gets the new name, and a missing one is
        /// added with only number and name set, its statistics left to
        /// sp_UpdateQueueCallLogSummary. A single save at the end covers both paths.
        /// </summary>
        public async Task InsertQueueCallLogSummary(string queueNumber, string queueName)
        {
            try
            {
                using var _context = new WallboardDbContext(GetDbContextOptions(), _configuration);

                // Check if queue already exists
                var existingQueue = await _context.QueueCallLogSummary
                    .FirstOrDefaultAsync(q => q.QueueNumber.ToString() == queueNumber);

                // Looking the queue up first stops a second row being added for the same queue
                // number on repeated calls.
                if (existingQueue != null)
                {
                    // Update queue name for existing queue
                    existingQueue.QueueName = queueName;
                    _log.Information($"Updated QueueName for QueueNumber: {queueNumber}");
                }
                else
                {
                    // Insert new queue record
                    var newQueue = new QueueCallLogSummary
                    {
                        QueueNumber = queueNumber,
                        QueueName = queueName
                    };
                    await _context.QueueCallLogSummary.AddAsync(newQueue);
                    _log.Information($"Inserted new queue - QueueNumber: {queueNumber}, QueueName: {queueName}");
                }
                // Commits either the rename or the insert, whichever branch ran.
                await _context.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Method: InsertQueueCallLogSummary: " + ex.Message);
            }
        }

        /// <summary>
        /// Closes a presence period at endTime for every extension whose current profile is
        /// "available", so a period that spans a day boundary is split into two rows. Each new row
        /// starts where the extension's latest stored row ended. All inserts are saved together at
        /// the end.
        /// </summary>
        public async Task UpdateAgentPresenceDaySplit(DateTime endTime)
        {
            try
            {
                using var _context = new WallboardDbContext(GetDbContextOptions(), _configuration);

                // Extension data comes from the phone-system client, not from this database, so a
                // failure of that call also ends up in the catch and nothing is written.
                var allExtensions = await WallboardServiceLibrary.rsClient.GetExtensions(3);

                foreach (var ext in allExtensions)
                {
                    var presenceStatus = ext.CurrentProfile.Name;
                    // The comparison ignores case. Extensions in any other profile get no row from
                    // this method.
                    if (presenceStatus.ToLower() == "available")
                    {
                        var currentRecord = await _context.AgentPresenceStatus
                            .Where(a => a.Extension == ext.Number)
                            .OrderByDescending(a => a.EndTime)
                            .FirstOrDefaultAsync();

                        // Example: the latest row for 101 ends at 08:00 with status "Away", and
                        // endTime is 00:00. The new row has PreviousStatus "Away", StartTime 08:00
                        // and EndTime 00:00. With no earlier row, the previous status, start time
                        // and custom status are left null.
                        var newRecord = new AgentPresenceStatus
                        {

                            Extension = ((PrireDor.Models.TcxClones.DN)ext).Number,
                            Status = presenceStatus,
                            PreviousStatus = currentRecord?.Status,
                            StartTime = currentRecord?.EndTime,
                            EndTime = endTime,
                            CustomStatus = currentRecord?.CustomStatus
                        };
                        // Added to the tracked set only, so an error thrown partway through the
                        // loop discards every row added before it.
                        await _context.AgentPresenceStatus.AddAsync(newRecord);

                    }
                }
                await _context.SaveChangesAsync();
                // The logged count covers all fetched extensions, not only the available ones that
                // received a row.
                _log.Information($"Successfully updated AgentPresenceStatus for {allExtensions.Count} extensions.");
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Method: UpdateAgentPresenceDaySplit: " + ex.Message);
            }
        }


        /// <summary>
        /// Runs sp_Extension_CallLog_Report for a local wall-clock period and returns its rows
        /// through the interface type. The numbered placeholders become SQL parameters. Result
        /// columns map to CallLogCdrData properties by name, so a renamed column in the procedure
        /// leaves that property at its default.
        /// </summary>
        public async Task<IQueryable<ICallLogCdrData>> GetCallLogCdrData(DateTime periodFromLocal, DateTime periodToLocal, string timeZone)
        {
            try
            {
                using var _context = new WallboardDbContext(GetDbContextOptions(), _configuration);

                _log.Information($"Executing stored procedure sp_Extension_CallLog_Report from {periodFromLocal} to {periodToLocal} with TimeZone: {timeZone}");

                // The procedure joins the exporter CDR table with itself twice, so it gets the
                // same 120-second limit as the other report calls.
                _context.Database.SetCommandTimeout(120);

                // Execute the stored procedure and retrieve the data
                var result = await _context.Database
                    .SqlQueryRaw<CallLogCdrData>(
                        "EXEC [dbo].[sp_Extension_CallLog_Report] @period_from_local = {0}, @period_to_local = {1}, @time_zone = {2}",
                        periodFromLocal,
                        periodToLocal,
                        SqlTimeZoneResolver.ForSqlServer(timeZone, _connectionString)
                    )
                    .ToListAsync();

                _log.Information($"Successfully retrieved {result.Count} call log CDR records");

                // Convert to IQueryable<ICallLogCdrData>
                IQueryable<ICallLogCdrData> queryable = result.Cast<ICallLogCdrData>().AsQueryable();
                // The rows were copied into a list before this point, so the returned IQueryable
                // runs in memory and stays usable after the context is disposed when the method
                // returns.
                return queryable;
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Method: GetCallLogCdrData: " + ex.Message);
                // An unknown time zone makes the procedure raise an error, and that error ends
                // here as an empty result instead of an exception.
                return Enumerable.Empty<ICallLogCdrData>().AsQueryable();
            }
        }



        /// <summary>
        /// Runs sp_GetQueueCallLog_Report for a local start and end time and returns the queue-call
        /// rows in the same in-memory IQueryable form as GetCallLogCdrData.
        /// </summary>
        public async Task<IQueryable<IQueueCallsReportData>> GetQueueCallsReportData(DateTime startTimeLocal, DateTime endTimeLocal, string timeZone)
        {
            try
            {
                using var _context = new WallboardDbContext(GetDbContextOptions(), _configuration);

                _log.Information($"Executing stored procedure sp_GetQueueCallLog_Report from {startTimeLocal} to {endTimeLocal} with TimeZone: {timeZone}");

                _context.Database.SetCommandTimeout(120);

                // Execute the stored procedure : NOTE - Parameters must match your SQL procedure definition
                var result = await _context.Database
                    .SqlQueryRaw<QueueCallsReportData>(
                        "EXEC [dbo].[sp_GetQueueCallLog_Report] @StartTime = {0}, @EndTime = {1}, @TimeZone = {2}",
                        startTimeLocal,
                        endTimeLocal,
                        SqlTimeZoneResolver.ForSqlServer(timeZone, _connectionString)
                    )
                    .ToListAsync();

                _log.Information($"Successfully retrieved {result.Count} queue calls report records");

                // Convert to IQueryable<IQueueCallsReportData>
                IQueryable<IQueueCallsReportData> queryable = result.Cast<IQueueCallsReportData>().AsQueryable();
                // The list was filled before the context is disposed, so later LINQ over this
                // value never touches the database.
                return queryable;

            }

            catch (Exception ex)

            {
                _log.Error(ex, "Method: GetQueueCallsReportData: " + ex.Message);
                // Returns an empty sequence on failure, so callers cannot tell a failed query from
                // a period with no calls.
                return Enumerable.Empty<IQueueCallsReportData>().AsQueryable();
            }
        }

        /// <summary>
        /// Picks black or white text for a six-digit hex background colour by its weighted
        /// brightness. Null, empty, wrong-length or non-hex input returns black. The method has no
        /// await, so it completes synchronously.
        /// </summary>
        public async Task<string> CalculateTextColorForBackground(string hexColor)
        {
            try
            {
                if (string.IsNullOrEmpty(hexColor))
                    return "#000000";

                // Removes every leading '#', so "##FFCC00" is still read as FFCC00.
                hexColor = hexColor.TrimStart('#');
                // Three-digit shorthand such as "#FFF" is not expanded and falls back to black.
                if (hexColor.Length != 6)
                    return "#000000";

                // A pair that is not hex, such as "GG", throws FormatException, and the catch
                // turns it into black.
                int r = Convert.ToInt32(hexColor.Substring(0, 2), 16);
                int g = Convert.ToInt32(hexColor.Substring(2, 2), 16);
                int b = Convert.ToInt32(hexColor.Substring(4, 2), 16);

                // Weights red, green and blue 0.299, 0.587 and 0.114, and divides by 255 to scale
                // the result to the range 0 to 1.
                double luminance = (0.299 * r + 0.587 * g + 0.114 * b) / 255;
                // Example: FFCC00 gives (76.245 + 119.748 + 0) / 255 ≈ 0.77, so black. 003366
                // gives (0 + 29.937 + 11.628) / 255 ≈ 0.16, so white. A value of exactly 0.5 gives
                // white.
                return luminance > 0.5 ? "#000000" : "#FFFFFF";
            }
            catch (Exception)
            {
                // Conversion errors are the only exceptions expected here, and each one gives
                // black.
                return "#000000";
            }
        }


        /// <summary>
        /// Creates or replaces the cl_is_internal function inside the named exporter database.
        /// Failures are only logged, so a caller cannot tell whether the function now exists.
        /// </summary>
        public async Task EnsureExporterDependencies(string DatabaseName)
        {
            try
            {
                // The definition sits inside a string run by the database-qualified sp_executesql,
                // because CREATE FUNCTION must start its own batch and cannot take a database
                // prefix. This is how it lands in the exporter database rather than in the
                // wallboard one. The function returns 1, 0 or NULL from fixed lists of type and
                // action codes, and NULL for any combination not listed.
                const string DependencyShimSql = @"
EXEC [{DatabaseName}].sys.sp_executesql N'
CREATE OR ALTER FUNCTION [dbo].[cl_is_internal]
(
    @dn_type   INT,
    @act_id    INT,
    @is_source BIT
)
RETURNS BIT
AS
BEGIN
    -- Internal dn types
    IF @dn_type IN (0, 2, 3, 4, 9) RETURN 1;
    -- External dn types
    IF @dn_type IN (1, 13) RETURN 0;
    IF @is_source = 0 AND @dn_type = 12 AND @act_id IN (408, 426, 431, 432) RETURN 0;
    IF @is_source = 1 AND @dn_type = 12 AND @act_id IN (1, 6) RETURN 1;
    RETURN NULL;
END';";

                // Each ']' in the name is doubled, so the name stays inside its bracket quoting.
                // The same substitution is made in every Create*SP method below.
                string dependencyShimSql = DependencyShimSql.Replace("{DatabaseName}", DatabaseName?.Replace("]", "]]"));

                // This context runs the batch on the wallboard connection, and the database prefix
                // in the batch redirects the work to the exporter database.
                using var _context = new WallboardDbContext(GetDbContextOptions(), _configuration);
                _context.Database.SetCommandTimeout(120);

                await _context.Database.ExecuteSqlRawAsync(dependencyShimSql);
                _log.Information("EnsureExporterDependencies: ensured Exporter dependencies (cl_is_internal) in database: " + DatabaseName);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Method: EnsureExporterDependencies: " + ex.Message);
            }
        }


        /// <summary>
        /// Installs sp_Extension_Statistics_Report in the database the wallboard context points to.
        /// The procedure reads the exporter database only through [{DatabaseName}] three-part
        /// names, so it must be reinstalled whenever the exporter database name changes.
        /// </summary>
        public async Task CreateExtensionStatisticsSP(string DatabaseName)
        {
            try
            {
                // Procedure flow: six temp tables are filled by INSERT ... EXEC from the
                // exporter's CDR and cl procedures for day, week and month. Each period's two
                // sources are summed per dn over a UNION ALL. The periods are joined into #Stats
                // starting from the month set, and existing CallLogSummary rows are updated by
                // Extension. Because month drives the LEFT JOINs, a dn that appears only in the
                // day or week sets is not updated. The procedure never inserts rows.
                const string CreateCollationCheckProcSql = @"

CREATE OR ALTER PROCEDURE [dbo].[sp_Extension_Statistics_Report]
(
       @TimeZone NVARCHAR(100)='UTC',
    @ExcludePlayFile BIT = NULL,
@Shift BIT = 0,
@StartTime TIME = NULL,
@EndTime TIME = NULL,
@call_area INT = 0,
@MinCallDuration INT = 0
)
AS
BEGIN
    SET NOCOUNT ON;
 SET ANSI_WARNINGS OFF

------------------------------------------------
-- TEMP TABLES C# Code
------------------------------------------------
CREATE TABLE #cdr_today
(
    dn NVARCHAR(50) COLLATE DATABASE_DEFAULT,
    display_name NVARCHAR(100) COLLATE DATABASE_DEFAULT,
    inbound_answered_count INT,
    inbound_answered_talking_dur FLOAT,
    inbound_unanswered_count INT,
    outbound_answered_count INT,
    outbound_answered_talking_dur FLOAT,
    outbound_unanswered_count INT,
    -- 9th column from the exporter proc: outbound ATTEMPTS, not duration-filtered.
    -- INSERT..EXEC maps BY POSITION, so this must stay last and match the proc.
    outbound_attempts_count INT
);

CREATE TABLE #cl_today
(
    dn NVARCHAR(50) COLLATE DATABASE_DEFAULT,
    display_name NVARCHAR(100) COLLATE DATABASE_DEFAULT,
    inbound_answered_count INT,
    inbound_answered_talking_dur FLOAT,
    inbound_unanswered_count INT,
    outbound_answered_count INT,
    outbound_answered_talking_dur FLOAT,
    outbound_unanswered_count INT,
    -- Mirrors #cdr_today so the UNION ALL below still lines up. sp_cl_* returns only the
    -- first 8 columns, so its INSERT names them explicitly and leaves this NULL.
    outbound_attempts_count INT
);

CREATE TABLE #cdr_week
(
    dn NVARCHAR(50) COLLATE DATABASE_DEFAULT,
    display_name NVARCHAR(100) COLLATE DATABASE_DEFAULT,
    inbound_answered_count INT,
    inbound_answered_talking_dur FLOAT,
    inbound_unanswered_count INT,
    outbound_answered_count INT,
    outbound_answered_talking_dur FLOAT,
    outbound_unanswered_count INT
);

CREATE TABLE #cl_week
(
    dn NVARCHAR(50) COLLATE DATABASE_DEFAULT,
    display_name NVARCHAR(100) COLLATE DATABASE_DEFAULT,
    inbound_answered_count INT,
    inbound_answered_talking_dur FLOAT,
    inbound_unanswered_count INT,
    outbound_answered_count INT,
    outbound_answered_talking_dur FLOAT,
    outbound_unanswered_count INT
);

CREATE TABLE #cdr_month
(
    dn NVARCHAR(50) COLLATE DATABASE_DEFAULT,
    display_name NVARCHAR(100) COLLATE DATABASE_DEFAULT,
    inbound_answered_count INT,
    inbound_answered_talking_dur FLOAT,
    inbound_unanswered_count INT,
    outbound_answered_count INT,
    outbound_answered_talking_dur FLOAT,
    outbound_unanswered_count INT
);

CREATE TABLE #cl_month
(
    dn NVARCHAR(50) COLLATE DATABASE_DEFAULT,
    display_name NVARCHAR(100) COLLATE DATABASE_DEFAULT,
    inbound_answered_count INT,
    inbound_answered_talking_dur FLOAT,
    inbound_unanswered_count INT,
    outbound_answered_count INT,
    outbound_answered_talking_dur FLOAT,
    outbound_unanswered_count INT
);

------------------------------------------------
-- EXEC PROCEDURES TO FILL TEMP TABLES
------------------------------------------------
INSERT INTO #cdr_today
EXEC [{DatabaseName}].dbo.sp_rpt_extension_statistics_cdr_today @TimeZone, @ExcludePlayFile,@Shift,@StartTime,@EndTime,@call_area,@MinCallDuration;

INSERT INTO #cl_today
    (dn, display_name, inbound_answered_count, inbound_answered_talking_dur,
     inbound_unanswered_count, outbound_answered_count, outbound_answered_talking_dur,
     outbound_unanswered_count)
EXEC  [{DatabaseName}].dbo.sp_cl_get_extension_statistics_today @TimeZone;

INSERT INTO #cdr_week
EXEC  [{DatabaseName}].dbo.sp_rpt_extension_statistics_cdr_week @TimeZone, @ExcludePlayFile,@Shift,@StartTime,@EndTime,@call_area,@MinCallDuration;

INSERT INTO #cl_week
EXEC  [{DatabaseName}].dbo.sp_cl_get_extension_statistics_week @TimeZone;

INSERT INTO #cdr_month
EXEC  [{DatabaseName}].dbo.sp_rpt_extension_statistics_cdr_month @TimeZone, @ExcludePlayFile,@Shift,@StartTime,@EndTime,@call_area,@MinCallDuration;

INSERT INTO #cl_month
EXEC  [{DatabaseName}].dbo.sp_cl_get_extension_statistics_month @TimeZone;

------------------------------------------------
-- SUPPRESS NULL WARNINGS FOR AGGREGATIONS
------------------------------------------------
SET ANSI_WARNINGS OFF;

------------------------------------------------
-- DAY AGGREGATION
------------------------------------------------
SELECT
    dn,
   MAX(ISNULL(display_name, '')) AS display_name,

    SUM(ISNULL(inbound_answered_count,0)) as inbound_answered,
    SUM(ISNULL(inbound_unanswered_count,0)) as inbound_unanswered,
    SUM(ISNULL(outbound_answered_count,0)) as outbound_answered,
    SUM(ISNULL(outbound_unanswered_count,0)) as outbound_unanswered,
    SUM(ISNULL(inbound_answered_talking_dur,0)) as inbound_answered_talking_dur,
    SUM(ISNULL(outbound_answered_talking_dur,0)) as outbound_answered_talking_dur,
    SUM(ISNULL(outbound_attempts_count,0)) as outbound_attempts,
    SUM(ISNULL(inbound_answered_talking_dur,0) + ISNULL(outbound_answered_talking_dur,0)) as total_talking_seconds
INTO #day_stats
FROM
(
    SELECT * FROM #cdr_today
    UNION ALL
    SELECT * FROM #cl_today
) d
GROUP BY dn;

------------------------------------------------
-- WEEK AGGREGATION
------------------------------------------------
SELECT
    dn,
    MAX(ISNULL(display_name, '')) AS display_name,

    SUM(ISNULL(inbound_answered_count,0)) as inbound_answered,
    SUM(ISNULL(inbound_unanswered_count,0)) as inbound_unanswered,
    SUM(ISNULL(outbound_answered_count,0)) as outbound_answered,
    SUM(ISNULL(outbound_unanswered_count,0)) as  outbound_unanswered,
    SUM(ISNULL(inbound_answered_talking_dur,0)) as inbound_answered_talking_dur,
    SUM(ISNULL(outbound_answered_talking_dur,0)) as outbound_answered_talking_dur,
    SUM(ISNULL(inbound_answered_talking_dur,0) + ISNULL(outbound_answered_talking_dur,0)) as total_talking_seconds
INTO #week_stats
FROM
(
    SELECT * FROM #cdr_week
    UNION ALL
    SELECT * FROM #cl_week
) w
GROUP BY dn;

------------------------------------------------
-- MONTH AGGREGATION
------------------------------------------------
SELECT
    dn,
  MAX(COALESCE(display_name, '')) AS display_name,


    SUM(ISNULL(inbound_answered_count,0)) as inbound_answered,
    SUM(ISNULL(inbound_unanswered_count,0)) as inbound_unanswered,
    SUM(ISNULL(outbound_answered_count,0)) as outbound_answered,
    SUM(ISNULL(outbound_unanswered_count,0)) as outbound_unanswered,
    SUM(ISNULL(inbound_answered_talking_dur,0)) as inbound_answered_talking_dur,
    SUM(ISNULL(outbound_answered_talking_dur,0)) as outbound_answered_talking_dur,
    SUM(ISNULL(inbound_answered_talking_dur,0) + ISNULL(outbound_answered_talking_dur,0)) as total_talking_seconds
INTO #month_stats
FROM
(
    SELECT * FROM #cdr_month
    UNION ALL
    SELECT * FROM #cl_month
) m
GROUP BY dn;

SET ANSI_WARNINGS ON; -- restore default

------------------------------------------------
-- CREATE COMBINED #Stats TABLE
------------------------------------------------
CREATE TABLE #Stats
(
    Extension NVARCHAR(50) COLLATE DATABASE_DEFAULT,
    DisplayName NVARCHAR(100) COLLATE DATABASE_DEFAULT,

    -- DAY
    Day_Inbound_Answered INT,
	Day_Inbound_Unanswered INT,
    Day_Outbound_Answered INT,
	Day_Outbound_Unanswered INT,
    Day_Total_Answered INT,
	Day_Total_Unanswered INT,
    Day_Inbound_Talking FLOAT,
	Day_Outbound_Talking FLOAT,
	Day_Total_Talking FLOAT,

    -- WEEK
    Week_Inbound_Answered INT, 
	Week_Inbound_Unanswered INT,
    Week_Outbound_Answered INT,
	Week_Outbound_Unanswered INT,
    Week_Total_Answered INT, 
	Week_Total_Unanswered INT,
    Week_Inbound_Talking FLOAT,
	Week_Outbound_Talking FLOAT, 
	Week_Total_Talking FLOAT,

    -- MONTH
    Month_Inbound_Answered INT,
	Month_Inbound_Unanswered INT,
    Month_Outbound_Answered INT,
	Month_Outbound_Unanswered INT,
    Month_Total_Answered INT,
	Month_Total_Unanswered INT,
    Month_Inbound_Talking FLOAT
	, Month_Outbound_Talking FLOAT, 
	Month_Total_Talking FLOAT,

    -- Outbound ATTEMPTS (day). Appended last deliberately: the INSERT below is positional,
    -- so adding it here rather than in the DAY block avoids renumbering every value.
    Day_Outbound_Attempts INT
);

INSERT INTO #Stats
SELECT
    m.dn AS Extension,
    COALESCE(m.display_name, '') AS DisplayName,

    -- DAY
    ISNULL(d.inbound_answered,0),
    ISNULL(d.inbound_unanswered,0),
    ISNULL(d.outbound_answered,0),
    ISNULL(d.outbound_unanswered,0),
    ISNULL(d.inbound_answered,0) + ISNULL(d.outbound_answered,0),
    ISNULL(d.inbound_unanswered,0) + ISNULL(d.outbound_unanswered,0),
    ISNULL(d.inbound_answered_talking_dur,0),
    ISNULL(d.outbound_answered_talking_dur,0),
    ISNULL(d.total_talking_seconds,0),

    -- WEEK
    ISNULL(w.inbound_answered,0),
    ISNULL(w.inbound_unanswered,0),
    ISNULL(w.outbound_answered,0),
    ISNULL(w.outbound_unanswered,0),
    ISNULL(w.inbound_answered,0) + ISNULL(w.outbound_answered,0),
    ISNULL(w.inbound_unanswered,0) + ISNULL(w.outbound_unanswered,0),
    ISNULL(w.inbound_answered_talking_dur,0),
    ISNULL(w.outbound_answered_talking_dur,0),
    ISNULL(w.total_talking_seconds,0),

    -- MONTH
    ISNULL(m.inbound_answered,0),
    ISNULL(m.inbound_unanswered,0),
    ISNULL(m.outbound_answered,0),
    ISNULL(m.outbound_unanswered,0),
    ISNULL(m.inbound_answered,0) + ISNULL(m.outbound_answered,0),
    ISNULL(m.inbound_unanswered,0) + ISNULL(m.outbound_unanswered,0),
    ISNULL(m.inbound_answered_talking_dur,0),
    ISNULL(m.outbound_answered_talking_dur,0),
    ISNULL(m.total_talking_seconds,0),

    -- Day_Outbound_Attempts (see #Stats note)
    ISNULL(d.outbound_attempts,0)
FROM #month_stats m
LEFT JOIN #week_stats w ON m.dn = w.dn
LEFT JOIN #day_stats d ON m.dn = d.dn;

UPDATE CLS
SET
    -- ================= DAY =================
    CLS.InboundCallsDay = ISNULL(S.Day_Inbound_Answered,0),
    CLS.OutboundCallsDay = ISNULL(S.Day_Outbound_Answered,0),
    -- Attempts comes straight from the exporter now, unfiltered by @MinCallDuration.
    -- An attempt is the act of dialling and has no talk time, so a talk-time threshold
    -- cannot apply to it. The old sum filtered its answered half, so a connected 2-second
    -- call counted for LESS than one nobody answered. Matches pre-CDR behaviour / ADR-0007.
    CLS.OutboundCallAttempts = ISNULL(S.Day_Outbound_Attempts,0),
    CLS.TotalCallsInbound = ISNULL(S.Day_Inbound_Answered,0),
    CLS.TotalCallsOutbound = ISNULL(S.Day_Outbound_Answered,0),
    -- Missed = INBOUND unanswered only (incl. queue ring-no-answer legs). Was Day_Total_Unanswered
    -- which added outbound-unanswered (already in OutboundCallAttempts → double-counted). See ADR-0007.
    CLS.MissedCalls = ISNULL(S.Day_Inbound_Unanswered,0),

    CLS.TalkTimeInbound =  ROUND(ISNULL(S.Day_Inbound_Talking,0),0),
    CLS.TalkTimeOutbound = ROUND(ISNULL(S.Day_Outbound_Talking,0),0),
    CLS.TalkTimeTotal = ROUND(ISNULL(S.Day_Total_Talking,0),0),

    CLS.InboundMinutesDay = ROUND(ISNULL(S.Day_Inbound_Talking,0),0),
    CLS.OutboundMinutesDay = ROUND(ISNULL(S.Day_Outbound_Talking,0),0),

    -- Average call length (seconds) = answered talk time / answered count, per direction (day-scoped).
    -- Exporter path (this proc) is the only writer for these two columns; CallLog_Day is empty in
    -- exporter mode, so without this they stayed 0 on the wallboard. Inputs already in #Stats.
    CLS.InboundCallsAverageLength  = CASE WHEN ISNULL(S.Day_Inbound_Answered,0)  > 0 THEN ROUND(ISNULL(S.Day_Inbound_Talking,0)  / S.Day_Inbound_Answered,  0) ELSE 0 END,
    CLS.OutboundCallsAverageLength = CASE WHEN ISNULL(S.Day_Outbound_Answered,0) > 0 THEN ROUND(ISNULL(S.Day_Outbound_Talking,0) / S.Day_Outbound_Answered, 0) ELSE 0 END,

    -- Answered-call share by direction (day-scoped): answered-in-direction / total-answered * 100.
    -- Same class as Average Length: the exporter path is the only writer, so without this they stayed 0.
    CLS.InboundPercentage  = CASE WHEN ISNULL(S.Day_Total_Answered,0) > 0 THEN ROUND(ISNULL(S.Day_Inbound_Answered,0)  * 100.0 / S.Day_Total_Answered, 0) ELSE 0 END,
    CLS.OutboundPercentage = CASE WHEN ISNULL(S.Day_Total_Answered,0) > 0 THEN ROUND(ISNULL(S.Day_Outbound_Answered,0) * 100.0 / S.Day_Total_Answered, 0) ELSE 0 END,

    -- ================= WEEK =================
    CLS.InboundCallsWeek = ISNULL(S.Week_Inbound_Answered,0),
    CLS.OutboundCallsWeek = ISNULL(S.Week_Outbound_Answered,0),
    CLS.InboundMinutesWeek = ROUND(ISNULL(S.Week_Inbound_Talking,0),0),
    CLS.OutboundMinutesWeek = ROUND(ISNULL(S.Week_Outbound_Talking,0),0),

    -- ================= MONTH =================
    CLS.InboundCallsMonth = ISNULL(S.Month_Inbound_Answered,0),
    CLS.OutboundCallsMonth = ISNULL(S.Month_Outbound_Answered,0),
    CLS.InboundMinutesMonth = ROUND(ISNULL(S.Month_Inbound_Talking,0),0),
    CLS.OutboundMinutesMonth = ROUND(ISNULL(S.Month_Outbound_Talking,0),0)

FROM dbo.CallLogSummary CLS
INNER JOIN #Stats S 
ON CLS.Extension = S.Extension;
END
";

                // UpdateCallLogSummary passes exactly the seven parameters declared here, by name.
                // Each cdr procedure receives all seven by position, and each cl procedure
                // receives only @TimeZone.
                string createStoredProcedureSql = CreateCollationCheckProcSql.Replace("{DatabaseName}", DatabaseName?.Replace("]", "]]"));

                using var _context = new WallboardDbContext(GetDbContextOptions(), _configuration);
                _log.Information("crate or alter stored procedure sp_Extension_Statistics_Report exporter databse name: " + DatabaseName);

                // Creating the procedure is a quick DDL batch. The limit matches the other calls
                // here.
                _context.Database.SetCommandTimeout(120);

                // Example of the derived day columns: 3 inbound answered calls with 452 s of talk
                // and 1 outbound with 60 s give InboundCallsAverageLength ROUND(452 / 3) = 151,
                // OutboundCallsAverageLength 60, InboundPercentage 75 and OutboundPercentage 25. A
                // zero answered count gives 0 instead of a division error.
                await _context.Database.ExecuteSqlRawAsync(createStoredProcedureSql);
                _log.Information("Successfully created or altered stored procedure sp_Extension_Statistics_Report in database: " + DatabaseName);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Method: CreateExtensionStatisticsSP: " + ex.Message);
            }
        }
        /// <summary>
        /// Installs sp_UpdateQueueCallLogSummary in the wallboard database, reading sp_queue_stats
        /// from the named exporter database. UpdateQueueCallLogSummary runs the procedure it
        /// creates.
        /// </summary>
        public async Task CreateQueueStatisticsSP(string DatabaseName)
        {
            try
            {
                // Procedure flow: sp_queue_stats output is loaded by position into #QueueStats,
                // and QueueCallLogSummary rows whose number matches queue_dn get their counts and
                // times. The live agent columns then come from vw_QueueAgentSummary_Info. Example:
                // 50 total, 40 within SLA and 5 abandoned give SLAPercentage 80.00 and
                // AbandonedPercentage 10.00. A queue with no calls gets 0 for both.
                // AnswredPercentage is copied from the exporter unchanged, and queues absent from
                // the exporter output keep their previous call statistics.
                const string CreateCollationCheckProcSql = @"
                
CREATE OR ALTER PROCEDURE [dbo].[sp_UpdateQueueCallLogSummary]
(
    @sla_seconds INT = 20,
    @report_timezone VARCHAR(100) = 'UTC',
    @exclude_dropped_before_seconds INT = 0
)
AS
BEGIN
    SET NOCOUNT ON;

    ------------------------------------------------------------
    -- 1️⃣ Temp table for stats c#
    ------------------------------------------------------------
    IF OBJECT_ID('tempdb..#QueueStats') IS NOT NULL
        DROP TABLE #QueueStats;

    CREATE TABLE #QueueStats
    (
        queue_dn BIGINT,
        queue_display_name NVARCHAR(150) COLLATE DATABASE_DEFAULT,
        total_calls BIGINT,
        abandoned_calls BIGINT,
        answered_calls BIGINT,
        answered_percent DECIMAL(5,2),
        -- Column order below MUST match sp_queue_stats' final SELECT exactly: INSERT ... EXEC maps
        -- by POSITION, not name. The proc emits serviced_callbacks, then answered_within_sla, then
        -- answered_within_sla_percent. Declaring them in any other order rotates the three values
        -- (ServiceCallBack would receive the SLA %, AnsweredSLACalls the callback count, etc.).
        serviced_callbacks BIGINT,
        answered_within_sla BIGINT,
        answered_within_sla_percent DECIMAL(5,2),
        total_talking TIME(7),
        mean_talking_time TIME(7),
        avg_wait_time TIME(7),
		    avg_wait_answered_only TIME(7),  
        longest_wait_time TIME(7)
    );

    ------------------------------------------------------------
    -- 2️⃣ Load queue stats
    ------------------------------------------------------------
    INSERT INTO #QueueStats
    EXEC [{DatabaseName}].dbo.sp_queue_stats
         @sla_seconds = @sla_seconds,
         @report_timezone = @report_timezone,
         @exclude_dropped_before_seconds = @exclude_dropped_before_seconds;

    ------------------------------------------------------------
    -- 3️⃣ Update call statistics
    ------------------------------------------------------------
    UPDATE T
    SET
        T.TotalCalls        = S.total_calls,
        T.AnsweredCalls     = S.answered_calls,
        T.AbandonedCalls    = S.abandoned_calls,
        T.ServiceCallBack   = S.serviced_callbacks,
        T.AnsweredSLACalls  = S.answered_within_sla,
        -- SLA% is computed here (not copied from the exporter's answered_within_sla_percent, which
        -- divides by answered calls) so it reflects Service Level against TOTAL offered calls:
        -- answered-within-SLA / total offered. Abandoned calls now correctly count against SLA%.
        T.SLAPercentage     = CASE WHEN ISNULL(S.total_calls,0) > 0
                                   THEN CAST(ISNULL(S.answered_within_sla,0) * 100.0 / S.total_calls AS DECIMAL(5,2))
                                   ELSE 0 END,
        T.AnswredPercentage = S.answered_percent,
        T.AbandonedPercentage = CASE WHEN ISNULL(S.total_calls,0) > 0
                                     THEN CAST(ISNULL(S.abandoned_calls,0) * 100.0 / S.total_calls AS DECIMAL(5,2))
                                     ELSE 0 END,
        T.MeanTalktime      = S.mean_talking_time,
        T.TalkTime          = S.total_talking,
        T.AverageWaitTime   = S.avg_wait_time,
        T.LongestWaitTime   = S.longest_wait_time
    FROM dbo.QueueCallLogSummary T
    INNER JOIN #QueueStats S
        ON T.QueueNumber = S.queue_dn;

    ------------------------------------------------------------
    -- 4️⃣ Update agent + real-time queue info
    ------------------------------------------------------------
    UPDATE T
    SET
        T.TotalAgents     = V.TotalAgents,
        T.LoggedInAgents  = V.LoggedInAgents,
        T.LoggedOutAgents = V.LoggedOutAgents,
        T.AvailableAgents = V.AvailableAgents,
        T.AgentInCall     = V.AgentInCall,
        T.AgentTalking    = V.AgentTalking,
        T.WaitingCalls    = V.WaitingCalls
    FROM dbo.QueueCallLogSummary T
    INNER JOIN dbo.vw_QueueAgentSummary_Info V
        ON T.QueueNumber = V.QueueNum;

END
";

                // The same bracket escaping as in the other installers. The name appears once, in
                // the EXEC of sp_queue_stats.
                string createStoredProcedureSql = CreateCollationCheckProcSql.Replace("{DatabaseName}", DatabaseName?.Replace("]", "]]"));

                using var _context = new WallboardDbContext(GetDbContextOptions(), _configuration);
                _log.Information("crate or alter stored procedure sp_UpdateQueueCallLogSummary exporter databse name: " + DatabaseName);

                _context.Database.SetCommandTimeout(120);

                await _context.Database.ExecuteSqlRawAsync(createStoredProcedureSql);
                _log.Information("Successfully created or altered stored procedure sp_UpdateQueueCallLogSummary in database: " + DatabaseName);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Method: CreateQueueStatisticsSP: " + ex.Message);
            }
        }

        /// <summary>
        /// Installs sp_Extension_CallLog_Report, which GetCallLogCdrData executes. It reads the
        /// exporter's cdroutput table and users_view through [{DatabaseName}] names.
        /// </summary>
        public async Task CreateExtensionCallLogReportSP(string DatabaseName)
        {
            try
            {
                // Procedure flow: an unknown time zone raises error 16 and returns nothing. The
                // local bounds are converted to UTC, and cdroutput rows whose end time lies
                // inclusively between them are kept when either side is a user extension. When
                // both sides are users, the destination is preferred: 101 calling 102 reports
                // Extension 102 with Direction Inbound. RingTime runs from start to answer, or to
                // end if the call was never answered. TalkTime runs from answer to end, so it is
                // zero for an unanswered call. ContactNumber walks the listed fallbacks through
                // the originating and base CDRs.
                const string CreateCollationCheckProcSql = @"
CREATE OR ALTER   PROCEDURE [dbo].[sp_Extension_CallLog_Report]
    @period_from_local  datetime2(0),                   -- e.g., '2026-03-17 00:00:00' in local wall clock
    @period_to_local    datetime2(0),                   -- e.g., '2026-03-17 23:59:59' in local wall clock
    @time_zone          sysname = N'UTC'  -- any Windows TZ from sys.time_zone_info
AS
BEGIN
    SET NOCOUNT ON;

    /* Validate time zone name (optional but helpful) */
    IF NOT EXISTS (SELECT 1 FROM sys.time_zone_info WHERE name = @time_zone)
    BEGIN
        RAISERROR(N'Unknown time zone: %s. Check sys.time_zone_info.', 16, 1, @time_zone);
        RETURN;
    END

    /* Convert local wall-clock bounds to UTC for filtering */
    DECLARE @from_utc datetimeoffset(0) = (@period_from_local AT TIME ZONE @time_zone) AT TIME ZONE 'UTC';
    DECLARE @to_utc   datetimeoffset(0) = (@period_to_local   AT TIME ZONE @time_zone) AT TIME ZONE 'UTC';

    SELECT
        /* Identifiers */
        CAST(c.call_history_id AS nvarchar(36)) AS HistoryOfTheCallId,
        CAST(c.cdr_id          AS nvarchar(36)) AS CdrId,

        /* UTC timestamps as stored */
        --c.cdr_started_at  AS start_time_utc,
        --c.cdr_answered_at AS answertime_utc,
        --c.cdr_ended_at    AS endtime_utc,

        /* Localized timestamps (for display) */
        (c.cdr_started_at  AT TIME ZONE @time_zone) AS StartTime,
        (c.cdr_answered_at AT TIME ZONE @time_zone) AS AnswerTime,
        (c.cdr_ended_at    AT TIME ZONE @time_zone) AS EndTime,

        /* Extension identity (prefer destination match) */
        COALESCE(uv_dest.dn, uv_src.dn) AS [Extension],
        COALESCE(uv_dest.display_name, uv_src.display_name) AS [AgentName],

        /* CallDirection based on where the extension is */
        CASE
            WHEN uv_dest.dn IS NOT NULL
                 AND (uv_src.dn IS NULL OR uv_src.dn <> uv_dest.dn)
                THEN N'Inbound'
            WHEN uv_src.dn IS NOT NULL
                 AND (uv_dest.dn IS NULL OR uv_src.dn <> uv_dest.dn)
                THEN N'Outbound'
            WHEN uv_dest.dn IS NOT NULL AND uv_src.dn IS NOT NULL
                THEN N'Internal'
            ELSE NULL
        END AS Direction,

        /* Durations as HH:MM:SS (time zone independent) */
        CAST(DATEADD(SECOND, DATEDIFF(SECOND, c.cdr_started_at, COALESCE(c.cdr_answered_at, c.cdr_ended_at)), CAST('00:00:00' AS time(0))) AS time(0)) AS RingTime,
        CAST(DATEADD(SECOND, DATEDIFF(SECOND, COALESCE(c.cdr_answered_at, c.cdr_ended_at), c.cdr_ended_at), CAST('00:00:00' AS time(0))) AS time(0)) AS TalkTime,

        /* A higher-level direction hint (kept from your draft) */
        CASE
            WHEN c.destination_entity_type IN (N'external_line', N'outbound_rule')
                 AND ISNULL(c.destination_participant_is_incoming, 0) = 0
                THEN N'Outbound'
            WHEN c.source_entity_type IN (N'external_line', N'inbound_routing')
                 AND ISNULL(c.source_participant_is_incoming, 0) = 1
                THEN CASE WHEN c.destination_entity_type = N'queue' THEN N'Inbound Queue' ELSE N'Inbound' END
            WHEN c.source_entity_type IN (N'external_line', N'inbound_routing')
                 AND ISNULL(c.source_participant_is_incoming, 0) = 0
                THEN N'Outbound'
            ELSE N'Internal'
        END AS [CallType],

        c.destination_entity_type AS CallDirection,

        /* Answer status (unchanged from your version) */
        CASE
            WHEN c.cdr_answered_at IS NOT NULL AND c.destination_entity_type = N'voicemail' THEN N'Answered'
            WHEN c.destination_dn_type = N'queue'
                 AND NOT (c.termination_reason = N'continued_in' AND c.termination_reason_details = N'polling') THEN N'Unanswered'
            WHEN c.cdr_answered_at IS NOT NULL
                 AND c.termination_reason = N'continued_in'
                 AND c.destination_dn_type NOT IN (N'ivr', N'ring_group_ring_all', N'ring_group_hunt', N'queue') THEN N'Answered'
            WHEN c.cdr_answered_at IS NULL
                 AND c.termination_reason = N'continued_in'
                 AND c.destination_dn_type NOT IN (N'ivr', N'group', N'queue', N'ring_group_ring_all', N'ring_group_hunt') THEN N'Unanswered'
            WHEN c.termination_reason = N'continued_in' AND c.destination_entity_type = N'queue' THEN N'Waiting'
            WHEN c.termination_reason = N'continued_in'
                 AND c.destination_entity_type IN (N'group', N'ring_group_ring_all', N'ring_group_hunt')
                 AND ISNULL(c.termination_reason_details, N'') NOT IN (N'no_answer', N'no_destinations') THEN N'Redirected'
            WHEN c.termination_reason = N'redirected'
                 AND c.destination_entity_type IN (N'ring_group_ring_all', N'ring_group_hunt')
                 AND ISNULL(c.termination_reason_details, N'') NOT IN (N'no_answer', N'no_destinations') THEN N'Redirected'
            WHEN c.termination_reason = N'src_participant_terminated' AND c.destination_entity_type = N'group' THEN N'Redirected'
            WHEN c.cdr_answered_at IS NOT NULL THEN N'Answered'
            ELSE N'Unanswered'
        END AS [Status],

        /* 
           PhoneNumber (direction-aware + fallbacks to related CDRs)
           - Inbound  -> other party is SOURCE => source phone
           - Outbound -> other party is DEST   => destination phone
           Fallbacks handle queue/IVR/transfers using c_orig/c_base.
           Final fallback: source DN so it’s not blank.
        */
        CASE
            WHEN (uv_dest.dn IS NOT NULL AND (uv_src.dn IS NULL OR uv_src.dn <> uv_dest.dn)) -- Inbound
                THEN COALESCE(
                        NULLIF(LTRIM(RTRIM(c.source_participant_phone_number)), N''),
                        NULLIF(LTRIM(RTRIM(c_orig.source_participant_phone_number)), N''),
                        NULLIF(LTRIM(RTRIM(c_base.source_participant_phone_number)), N''),
                        NULLIF(LTRIM(RTRIM(c_orig.destination_participant_phone_number)), N''),
                        NULLIF(LTRIM(RTRIM(c_base.destination_participant_phone_number)), N''),
                        NULLIF(LTRIM(RTRIM(c.source_dn_number)), N'')
                     )
            WHEN (uv_src.dn IS NOT NULL AND (uv_dest.dn IS NULL OR uv_src.dn <> uv_dest.dn))  -- Outbound
                THEN COALESCE(
                        NULLIF(LTRIM(RTRIM(c.destination_participant_phone_number)), N''),
                        NULLIF(LTRIM(RTRIM(c_orig.destination_participant_phone_number)), N''),
                        NULLIF(LTRIM(RTRIM(c_base.destination_participant_phone_number)), N''),
                        NULLIF(LTRIM(RTRIM(c_orig.source_participant_phone_number)), N''),
                        NULLIF(LTRIM(RTRIM(c_base.source_participant_phone_number)), N''),
                        NULLIF(LTRIM(RTRIM(c.source_dn_number)), N'')
                     )
            ELSE -- Internal/ambiguous
                COALESCE(
                    NULLIF(LTRIM(RTRIM(c.source_participant_phone_number)), N''),
                    NULLIF(LTRIM(RTRIM(c.destination_participant_phone_number)), N''),
                    NULLIF(LTRIM(RTRIM(c_orig.source_participant_phone_number)), N''),
                    NULLIF(LTRIM(RTRIM(c_orig.destination_participant_phone_number)), N''),
                    NULLIF(LTRIM(RTRIM(c_base.source_participant_phone_number)), N''),
                    NULLIF(LTRIM(RTRIM(c_base.destination_participant_phone_number)), N''),
                    NULLIF(LTRIM(RTRIM(c.source_dn_number)), N'')
                )
        END AS ContactNumber

    FROM [{DatabaseName}].dbo.cdroutput c WITH (NOLOCK)

    /* users_view (dest first for extension preference) */
    LEFT JOIN [{DatabaseName}].[dbo].[users_view] AS uv_dest WITH (NOLOCK)
        ON uv_dest.dn = c.destination_dn_number
    LEFT JOIN [{DatabaseName}].[dbo].[users_view] AS uv_src  WITH (NOLOCK)
        ON uv_src.dn  = c.source_dn_number

    /* fallbacks for caller id resolution (originating/base chains) */
    OUTER APPLY (
        SELECT TOP 1 c1.*
        FROM [{DatabaseName}].dbo.cdroutput c1 WITH (NOLOCK)
        WHERE c1.cdr_id = c.originating_cdr_id
    ) AS c_orig
    OUTER APPLY (
        SELECT TOP 1 c2.*
        FROM [{DatabaseName}].dbo.cdroutput c2 WITH (NOLOCK)
        WHERE c2.cdr_id = c.base_cdr_id
    ) AS c_base

    WHERE
        c.cdr_ended_at BETWEEN @from_utc AND @to_utc
        AND (uv_dest.dn IS NOT NULL OR uv_src.dn IS NOT NULL)

    ORDER BY c.main_call_history_id DESC, c.cdr_id DESC;
END

";

                // The name appears in five places in the text: cdroutput, both users_view joins,
                // and both OUTER APPLY lookups.
                string createStoredProcedureSql = CreateCollationCheckProcSql.Replace("{DatabaseName}", DatabaseName?.Replace("]", "]]"));

                using var _context = new WallboardDbContext(GetDbContextOptions(), _configuration);
                _log.Information("crate or alter stored procedure sp_Extension_CallLog_Report exporter databse name: " + DatabaseName);

                _context.Database.SetCommandTimeout(120);

                await _context.Database.ExecuteSqlRawAsync(createStoredProcedureSql);
                _log.Information("Successfully created or altered stored procedure sp_Extension_CallLog_Report in database: " + DatabaseName);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Method: CreateExtensionCallLogSP: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns true as soon as a connection opens, even if the settings query after it throws,
        /// because res is set before that query runs. Along the way it copies the exporter's
        /// TimerIntervalSeconds setting into the user settings.
        /// </summary>
        public async Task<bool> CheckExporterDBExists(string connectionString)
        {
            bool res = false;
            try
            {
                // Null or whitespace is answered with false without trying to connect.
                if (string.IsNullOrWhiteSpace(connectionString))
                {
                    _log.Information("Method: CheckExporterDBExists, Exporter connection string is null or empty.");
                    return false;
                }

                // A plain SqlConnection is used here, not the EF context, because this connection
                // string belongs to the exporter database, not to the wallboard one.
                using (var connection = new SqlConnection(connectionString))
                {
                    await connection.OpenAsync();
                    res = true;

                    // Reads the exporter's own settings table, so the query runs against whatever
                    // database the exporter connection string names.
                    string cmdText = "select [SettingValue] FROM settings where [SettingID] = 'TimerIntervalSeconds'";

                    using (var cmd = new SqlCommand(cmdText, connection))
                    {
                        var exporterInterval = await cmd.ExecuteScalarAsync();
                        if (exporterInterval != null)
                        {
                            // A missing row leaves the setting untouched. A NULL or non-numeric
                            // value fails TryParse and keeps the current interval, so only a whole
                            // number replaces it.
                            _mySettings.ExporterTimerIntervalSeconds = int.TryParse(exporterInterval.ToString(), out int v) ? v : _mySettings.ExporterTimerIntervalSeconds;
                        }
                    }

                    _log.Information("DataAccess.CheckExporterDBExists: Exporter DB connection successful.");
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, without the exception object, so no stack trace is
                // recorded.
                _log.Error("Method: CheckExporterDBExists, Error while checking Exporter SQL connection, exception: {ExceptionMessage}", ex.Message);
            }
            // False means no connection could be opened, or the connection string was blank.
            return res;
        }

        /// <summary>
        /// Installs sp_GetQueueCallLog_Report, which GetQueueCallsReportData executes, over the
        /// exporter's callcent_queuecalls_view.
        /// </summary>
        public async Task CreateQueueLogReportSP(string DatabaseName)
        {
            try
            {
                // Procedure flow: the local @StartTime and @EndTime are converted to UTC and used
                // as a half-open range on time_start, so a call starting exactly at @EndTime
                // belongs to the next period. TimeStart and TimeEnd are converted back to local
                // time for display. Unlike sp_Extension_CallLog_Report, it does not check the
                // time-zone name first, so an unknown name fails inside AT TIME ZONE.
                const string CreateCollationCheckProcSql = @"
CREATE OR ALTER PROCEDURE dbo.sp_GetQueueCallLog_Report
(
      @StartTime DATETIME
    , @EndTime   DATETIME
    , @TimeZone  NVARCHAR(100) = 'UTC'
)
AS
BEGIN
    SET NOCOUNT ON;
 
    DECLARE @UTCStartTime DATETIME;
    DECLARE @UTCEndTime   DATETIME;
 
    ----------------------------------------------------------------
    -- Convert input local datetime to UTC
    ----------------------------------------------------------------
    SET @UTCStartTime =
        CAST(
            (@StartTime AT TIME ZONE @TimeZone)
            AT TIME ZONE 'UTC'
        AS DATETIME);
 
    SET @UTCEndTime =
        CAST(
            (@EndTime AT TIME ZONE @TimeZone)
            AT TIME ZONE 'UTC'
        AS DATETIME);
 
    ----------------------------------------------------------------
    -- Get filtered data
    ----------------------------------------------------------------
    SELECT
          [q_num] AS QNum

        , CAST(
            time_start AT TIME ZONE 'UTC'
            AT TIME ZONE @TimeZone
          AS DATETIME) AS TimeStart

        , CAST(
            time_end AT TIME ZONE 'UTC'
            AT TIME ZONE @TimeZone
          AS DATETIME) AS TimeEnd

        , ts_servicing AS TsServicing

        , [wait_seconds] AS WaitSeconds
        , [ring_time] AS RingTime
        , [talk_seconds] AS TalkSeconds
        , [reason_noanswercode] AS ReasonNoAnswerCode
        , [reason_failcode] AS ReasonFailCode
        , [call_history_id] AS CallHistoryId
        , [from_userpart] AS FromUserPart
        , [from_displayname] AS FromDisplayName
        , [to_dn] AS ToDn
        , [cb_num] AS CbNum
        , [is_answered] AS IsAnswered
        , [is_callback] AS IsCallback
        , [cdr_participant_id] AS CdrParticipantId

    FROM [{DatabaseName}].dbo.callcent_queuecalls_view

    WHERE time_start >= @UTCStartTime
      AND time_start <  @UTCEndTime

    ORDER BY time_start;
END

";

                // The name is used once, in the FROM clause on the exporter view.
                string createStoredProcedureSql = CreateCollationCheckProcSql.Replace("{DatabaseName}", DatabaseName?.Replace("]", "]]"));

                using var _context = new WallboardDbContext(GetDbContextOptions(), _configuration);
                _log.Information("crate or alter stored procedure sp_GetQueueCallLog_Report exporter databse name: " + DatabaseName);

                _context.Database.SetCommandTimeout(120);

                await _context.Database.ExecuteSqlRawAsync(createStoredProcedureSql);
                _log.Information("Successfully created or altered stored procedure sp_GetQueueCallLog_Report in database: " + DatabaseName);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Method: CreateQueueLogReportSP: " + ex.Message);
            }
        }
    }
}

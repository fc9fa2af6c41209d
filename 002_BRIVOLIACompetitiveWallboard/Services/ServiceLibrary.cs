/*
 * Runs the wallboard's background side. On start it reads configuration from the phone system
 * through the shared rsClient, brings the SQL tables for agents, queues and extension groups in
 * line with it, then subscribes to change events for connections, presence, queue logins, groups
 * and numbers. Connection events become CallSummaryInfo and QueueSummaryInfo items on two
 * concurrent queues, and two background loops drain those items one at a time into the data layer,
 * so each queue's writes keep arrival order. The extensionListInfo and queueListInfo maps are
 * filled at start and kept current by the number and queue-login handlers, and they decide which
 * events count as agent or queue traffic. Timers run a stale-call cleanup every minute, a midnight
 * move-and-truncate job and, in shift mode, a daily counter reset, and most handlers finish by
 * broadcasting UpdateWallboardUI to connected SignalR clients.
 */
using _BRIVOLIA_Competitive_Wallboard.Data;
using _BRIVOLIA_Competitive_Wallboard.Models;
using _BRIVOLIA_Competitive_Wallboard.Services;
using _BRIVOLIA_Competitive_Wallboard.Settings;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using PrireDor.Models.DTO;
using PrireDor.Models.Event;
using PrireDor.Models.TcxClones;
using PrireDor.Shared;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using VoIPToys.Common.Models;
using DocumentType = PrireDor.Models.TcxClones.DocumentType;
using Extension = PrireDor.Models.TcxClones.Extension;
using Group = PrireDor.Models.TcxClones.Group;
using TcxClones = PrireDor.Models.TcxClones;
using Serilog;


namespace _BRIVOLIA_Competitive_Wallboard.Services
{
    /// <summary>
    /// Serves both as a SignalR hub, whose Clients property carries the refresh broadcasts, and as
    /// a hosted service, whose StartAsync starts the two queue-draining loops.
    /// StartCallEventListener must run before anything else here, because it creates rsClient and
    /// the event objects and fills the lookup maps that every handler reads. Event callbacks, timer
    /// threads and the two loops all touch instance state at the same time, which is why the maps
    /// and work queues are concurrent collections.
    /// </summary>
    public class WallboardServiceLibrary : Hub, IHostedService,IDisposable
    {
        /// <summary>
        /// Shared by every instance. StartCallEventListener replaces it, and the handlers, timers
        /// and queue lookups all call through it without a null check, so they depend on that start
        /// having run first.
        /// </summary>
        public static Client? rsClient { get; set; }
        /// <summary>
        /// Address of the product-versions JSON list that GetLatestVersionNumber reads. Because the
        /// setter is public and static, the address can be changed before a version check runs.
        /// </summary>
        public static string ProductVersionsUrl { get; set; } = "https://installers.example/Downloads/Updater/ProductVersions.json";
        /// <summary>
        /// One HttpClient is shared by every instance, both for the version list and for
        /// GetContentForFile, so the same client serves all of those requests.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();
        /// <summary>
        /// Marks the last time DailyCountersReset applied a reset. It starts at construction time,
        /// so the first daily or monthly reset happens only after the local date or month has moved
        /// past the day the instance was built.
        /// </summary>
        private DateTime lastUpdateDate = DateTime.Now;

        /// <summary>
        /// Static map of queue number to name. StartCallEventListener fills it and passes it to
        /// DeleteQueuesInQueueCallLogSummary. Dictionary.Add throws ArgumentException on a number
        /// already present, so a second start in the same process stops at the first repeated
        /// queue.
        /// </summary>
        public static Dictionary<string, string> queueList = new Dictionary<string, string>();


        /// <summary>
        /// Work queue of agent call changes. The connection handlers enqueue items, and
        /// ProcessCallLogQueue is its only consumer, writing them out one at a time in the order
        /// they arrived.
        /// </summary>
        ConcurrentQueue<CallSummaryInfo> callQueue = new ConcurrentQueue<CallSummaryInfo>();
        /// <summary>
        /// Maps a call's HistoryIDOfTheCall to the DN number of the leg that first showed an
        /// internal party of QCB. While an entry exists, later UPDATE items for that call are
        /// marked outbound. DeleteConnectionEvent removes the entry when it enqueues the call's
        /// closing DELETE.
        /// </summary>
        ConcurrentDictionary<string, string> queueQCBQueue = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// Work queue of queue-call changes, filled by the connection handlers and drained in
        /// arrival order by ProcessQueueCallLogQueue.
        /// </summary>
        ConcurrentQueue<QueueSummaryInfo> queueCallsQueue = new ConcurrentQueue<QueueSummaryInfo>();
        /// <summary>
        /// One event source per change type. Each is created and has its handler attached in
        /// StartCallEventListener before its ConnectToHub call is made.
        /// </summary>
        private PrireDor.Shared.ConnectionInsertEvents connectionInsertEvents;
        private PrireDor.Shared.ConnectionUpdateEvents connectionUpdateEvents;
        private PrireDor.Shared.ConnectionDeleteEvents connectionDeleteEvents;
        private PrireDor.Shared.PresenceUpdateEvents presenceUpdateEvents;
        private PrireDor.Shared.QueueLoginStatusUpdateEvents queueLoginStatusUpdateEvents;
        /// <summary>
        /// Serilog logger tagged with this class as its source context. Almost every method logs
        /// its failures here and then swallows them instead of rethrowing, so callers seldom see an
        /// exception.
        /// </summary>
        private Serilog.ILogger
 _log = Serilog.Log.ForContext<WallboardServiceLibrary>();


        /// <summary>
        /// Daily timer. Its first tick falls at the next local midnight, and after that it runs
        /// MoveDataAndTruncate every 24 hours.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// StartCallEventListener passes this token to StartAsync, and Stop cancels it. The loops
        /// watch _cts instead, so cancelling this token only matters if it happens before Task.Run
        /// has started them.
        /// </summary>
        CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Queue number to queue name for every queue the wallboard knows. A DN number or
        /// OriginatedBy value counts as a queue in the connection handlers only if it is a key
        /// here.
        /// </summary>
        private ConcurrentDictionary<string, string> queueListInfo = new ConcurrentDictionary<string, string>();
        private PrireDor.Shared.GroupUpdateEvents groupUpdateEvents;
        private PrireDor.Shared.GroupDeleteEvents groupDeleteEvents;
        private PrireDor.Shared.DnUpdateEvents extUpdateEvents;
        private PrireDor.Shared.DnDeleteEvents extDeleteEvents;
        /// <summary>
        /// Shift-mode timer created by SchedulerStart. SchedulerStop pauses it with
        /// Timeout.Infinite rather than disposing it, and the next SchedulerStart replaces the
        /// reference with a new timer.
        /// </summary>
        private Timer _timerReset;
        /// <summary>
        /// Settings shared with the rest of the program. String flags such as ConverFirstTimeUTC
        /// work as run-once markers: they stay empty until their one-time step has run and are then
        /// set to "True".
        /// </summary>
        public readonly IUserSettings _mySettings;
        private readonly IDataAccess _dataAccess;
        private readonly IDbAccess _dbAccess;
        /// <summary>
        /// Each StartAsync creates a new one, and StopAsync and Dispose cancel it. Both background
        /// loops watch its token.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// The two loop tasks are kept so that StopAsync can hand the call-log task back to the
        /// host to await.
        /// </summary>
        private Task _processingcallLogTask;
        private Task _processingQueueCallLogTask;
        /// <summary>
        /// Extension number to first name for every agent extension. It decides which DN numbers
        /// the connection handlers treat as agents, and it supplies AgentName for UPDATE items.
        /// </summary>
        private ConcurrentDictionary<string, string> extensionListInfo = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// Only stores the injected settings and data services. Nothing else runs until
        /// StartCallEventListener is called.
        /// </summary>
        public WallboardServiceLibrary(IUserSettings mySettings, IDataAccess dataAccess, IDbAccess dbAccess)
        {
            _mySettings = mySettings;
            _dataAccess = dataAccess;
            _dbAccess = dbAccess;
        }
        private bool IsCompleted = true;

        /// <summary>
        /// Brings the service up and returns true only when every step through the midnight timer
        /// completes. An exception outside the inner SQL block is logged and becomes false, and the
        /// later steps are left undone. The order matters: rsClient is created first because
        /// everything after it calls the phone system, the lookup maps and tables are refreshed
        /// before the event hubs connect, and the hosted loops start only after the hubs are
        /// connected.
        /// </summary>
        public async Task<bool> StartCallEventListener()
        {
            try
            {
                // Both shift markers start at the current time, so ShiftStartReset and
                // ShiftEndReset act only once the local date has moved past this start.
                _mySettings.shiftEndlastUpdateDate = DateTime.Now;
                _mySettings.shiftStartlastUpdateDate = DateTime.Now;
                _log.Information("Method: StartCallEventListener, Start");
                rsClient = new PrireDor.Shared.Client();
                _log.Information("Method: StartCallEventListener, rsClient init completed");
                // Task.Run(...).Result blocks this thread until the phone system answers. A
                // failure surfaces as an AggregateException, which the outer catch logs before
                // returning false.
                string Version = Task.Run(() => rsClient.Get3CXVersion()).Result;
                _log.Information("Method: StartCallEventListener, BRIVOLIA Version" + Version);
                // Get custom presence status
                PrireDor.Models.TcxClones.Parameter? parameter1 = Task.Run(() => rsClient.GetParameterByName("CUSTOM1NAME")).Result;
                // The two custom presence labels are read once here and copied into settings only
                // when the parameter exists. HandlePresenceUpdateEvent looks the labels up again
                // on every event rather than reading them from settings.
                PrireDor.Models.TcxClones.Parameter? parameter2 = Task.Run(() => rsClient.GetParameterByName("CUSTOM2NAME")).Result;
                // All three connection handlers compare DN.Number with this stored number and drop
                // the event on a match, so connections on it never reach the call log.
                _mySettings.BargeinExtension = Task.Run(() => rsClient.GetLanvoLixAIVoiceExtension()).Result;
                _log.Information("Method: StartCallEventListener, Bargein Extension: " + _mySettings.BargeinExtension);

                if (parameter1 != null)
                {
                    _mySettings.AgentPresenceCustomStatus1 = parameter1.Value;

                }
                if (parameter2 != null)
                {
                    _mySettings.AgentPresenceCustomStatus2 = parameter2.Value;
                }

                // Any WorkHourType other than exactly "Regular", including an empty value, puts
                // Shiftresult into shift mode.
                if (_mySettings.WorkHourType == "Regular")
                {
                    _mySettings.Shiftresult = false;
                }
                else
                {
                    _mySettings.Shiftresult = true;
                }

                // One-time UTC conversion of stored times. ConvertToUtcTime logs and swallows its
                // own errors, so the marker is set even when the conversion failed, and the step
                // is not tried again on later starts.
                if (string.IsNullOrEmpty(_mySettings.ConverFirstTimeUTC))
                {
                    ConvertToUtcTime();
                    _mySettings.ConverFirstTimeUTC = "True";
                }
                else 
                {
                    _log.Information("Method: StartCallEventListener, ConvertToUtcTime is not executed as the settings are already set.");
                }

                // Same run-once pattern: an empty marker means the grid-column step has not run
                // yet, and it is set once the awaited save returns.
                if (string.IsNullOrEmpty(_mySettings.FirstTimeUpdateGridColumns))
                {
                    await _dataAccess.SaveGridColumnSettings();
                    _mySettings.FirstTimeUpdateGridColumns = "True";
                }

                // Convert.ToBoolean accepts "True" or "False" in any letter case. Any other
                // non-empty text throws FormatException, which ends the start in the outer catch
                // with false.
                if (!string.IsNullOrEmpty(_mySettings.CustomStatus))
                {
                    if (Convert.ToBoolean(_mySettings.CustomStatus))
                    {
                        _dataAccess.UpdateAgentCustomStatus();
                    }
                }

               
                // Two more run-once steps follow. Each runs only while its marker is empty and
                // sets the marker to "True" right after its call.
                if (string.IsNullOrEmpty(_mySettings.FirstTimeNewService))
                {
                    _dataAccess.UpdateRingTime();
                    _mySettings.FirstTimeNewService = "True";
                }

                if (string.IsNullOrEmpty(_mySettings.FirstTimeUpdateInternalCalls))
                {
                    await _dataAccess.UpdateCallLogDayTableInternalCalls();
                    _mySettings.FirstTimeUpdateInternalCalls = "True";
                }
                // Every default role name returned by the phone system is inserted into the
                // database if it is missing, with one awaited call per role, in the order the
                // dictionary yields them.
                _mySettings.GetDefaultExtensionRoles = Task.Run(() => rsClient.GetDefaultExtensionRoles()).Result;
                foreach(var item in _mySettings.GetDefaultExtensionRoles)
                {
                    _log.Information("Checking existence of role: " + item.Key);
                    await _dataAccess.InsertRoleIfNotExist(item.Key);

                }



                // The event objects are created and their handlers attached here, before any
                // ConnectToHub call further down.
                connectionInsertEvents = new PrireDor.Shared.ConnectionInsertEvents();
                connectionUpdateEvents = new PrireDor.Shared.ConnectionUpdateEvents();
                connectionDeleteEvents = new PrireDor.Shared.ConnectionDeleteEvents();
                presenceUpdateEvents = new PrireDor.Shared.PresenceUpdateEvents();
                queueLoginStatusUpdateEvents = new PrireDor.Shared.QueueLoginStatusUpdateEvents();
                groupUpdateEvents = new PrireDor.Shared.GroupUpdateEvents();
                groupDeleteEvents = new PrireDor.Shared.GroupDeleteEvents();
                extUpdateEvents = new PrireDor.Shared.DnUpdateEvents();
                extDeleteEvents = new PrireDor.Shared.DnDeleteEvents();


                connectionInsertEvents.InsertEvent += HandleConnectionInsertEvent;

                connectionUpdateEvents.UpdateEvent += HandleConnectionUpdateEvent;
                connectionDeleteEvents.DeleteEvent += HandleConnectionDeleteEvent;
                presenceUpdateEvents.UpdateEvent += HandlePresenceUpdateEvent;
                queueLoginStatusUpdateEvents.UpdateEvent += HandleQueueLoginStatusUpdateEvent;
                groupUpdateEvents.UpdateEvent += HandleGroupUpdateEvent;
                groupDeleteEvents.DeleteEvent += HandleGroupDeleteEvent;
                extUpdateEvents.UpdateEvent += HandleDnUpdateEvent;
                extDeleteEvents.DeleteEvent += HandleDnDeleteEvent;


                // The extension list fills extensionListInfo. For a number already present, the
                // stored name is replaced with the latest FirstName.
                List<Extension> allExtensions = await rsClient.GetExtensions(3);
              

                foreach (var ext in allExtensions)
                {
                    if (!extensionListInfo.ContainsKey(ext.Number))
                    {
                        extensionListInfo.TryAdd(ext.Number, ext.FirstName);
                    }
                    else
                    {
                        // TryUpdate replaces the value only if it still equals the value just
                        // read, so a concurrent change made between the read and this call is
                        // kept.
                        extensionListInfo.TryUpdate(ext.Number, ext.FirstName, extensionListInfo[ext.Number]);
                    }
                }

                // Groups and queues are both fetched before the SQL connection opens. Both lists
                // are used inside the database block, and the group list is used again after it.
                var ExtGroupList = Task.Run(() => rsClient.GetExtensionGroups(3)).Result;

                //get all queue details
                List<TcxClones.Queue> totalQueues = Task.Run(() => rsClient.GetQueuesMinimalInfo(4)).Result;

                // All startup table changes share this one connection. A SqlException inside is
                // logged and the start continues; any other exception leaves through the outer
                // catch and the method returns false.
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        await connection.OpenAsync();
                        // Run-once step: the UserPreference table is emptied only the first time,
                        // while FTGroupPreference is still empty.
                        if(string.IsNullOrEmpty(_mySettings.FTGroupPreference))
                        {

                            using (SqlCommand cmd = new SqlCommand("truncate table [UserPreference]", connection))
                            {
                                var commandResult = await cmd.ExecuteNonQueryAsync();
                            }
                            _mySettings.FTGroupPreference = "True";
                        }

                       

                        // Agent rows are added or updated from the full extension list before the
                        // queue-agent flags are cleared and the queues are processed.
                        var res = await _dataAccess.AddorUpdateAgentSummaryInfo(allExtensions, connection);

                        // Clears the busy and in-queue-call flags on every queue-agent row, so no
                        // agent starts out marked busy or in a queue call.
                        using (SqlCommand cmd = new SqlCommand("UPDATE [QueueAgents] SET [AgentBusy]=0,[InQueueCall]=0", connection))
                        {
                            cmd.ExecuteNonQuery();
                        }

                        // For each queue: record it in queueListInfo, refresh its agents and its
                        // call-log summary row, and add it to queueList for the cleanup call after
                        // the loop.
                        foreach (TcxClones.Queue queueInfo in totalQueues)
                        {

                            if (!queueListInfo.ContainsKey(queueInfo.Number))
                            {
                                queueListInfo.TryAdd(queueInfo.Number, queueInfo.Name);
                            }
                            else
                            {
                                queueListInfo.TryUpdate(queueInfo.Number, queueInfo.Name, queueListInfo[queueInfo.Number]);
                            }



                            // UpdateQueueAgents takes the open connection, while the _dbAccess
                            // summary call below takes only the queue number and name.
                            await _dataAccess.UpdateQueueAgents(queueInfo, connection);

                            await _dbAccess.InsertQueueCallLogSummary(queueInfo.Number, queueInfo.Name);
                            queueList.Add(queueInfo.Number, queueInfo.Name);


                            if (_mySettings.Mydebug)
                            {
                                _log.Information("Queue Number : " + queueInfo.Number + "\n Queue Name " + queueInfo.Name);
                            }
                        }

                        // Runs once every current queue has its summary row. It is called with 0,
                        // 0 and the selected time zone, and then rows for queues missing from
                        // queueList are deleted.
                        await _dbAccess.UpdateQueueCallLogSummary(0, 0, _mySettings.SelectedTimezone);
                        await _dbAccess.DeleteQueuesInQueueCallLogSummary(queueList);
                        // groupIDs collects the quoted id of every group that is kept; ids 5 and 7
                        // give "'5','7',". Groups whose names contain __DEFAULT__ or FAVORITES are
                        // left out of both this list and UpdateGroupId.
                        string groupIDs = string.Empty;
                        foreach (var ext in ExtGroupList)
                        {
                            if (!ext.Name.Contains("__DEFAULT__") && !ext.Name.Contains("FAVORITES"))
                            {
                                groupIDs += $"'{ext.Id}',";
                                await _dataAccess.UpdateGroupId(ext.Id, ext.Name);
                            }

                        }
                        // Runs after every kept group has been written and before the NOT IN
                        // deletes below.
                        await _dataAccess.DeletedExtensionGroup();

                        // Only when at least one group was kept are ExtensionGroup and AgentStatus
                        // rows outside those ids deleted. With no kept groups, both tables are
                        // left as they are.
                        if (!string.IsNullOrEmpty(groupIDs))
                        {
                            // Drops the final comma, so "'5','7'," becomes "'5','7'" and can serve
                            // as the IN list.
                            groupIDs = groupIDs.Remove(groupIDs.Length - 1);
                            string queryString = "DELETE FROM [ExtensionGroup] WHERE [Id] NOT IN (" + groupIDs + ")";
                            using (SqlCommand cmd = new SqlCommand(queryString, connection))
                            {
                                var commandResult = cmd.ExecuteNonQuery();
                            }

                            // The same id list limits AgentStatus, keeping only rows whose GroupId
                            // is one of the kept groups.
                            queryString = "DELETE FROM [AgentStatus] WHERE [GroupId] NOT IN (" + groupIDs + ")";
                            using (SqlCommand cmd = new SqlCommand(queryString, connection))
                            {
                                var commandResult = cmd.ExecuteNonQuery();
                            }

                        }

                    }

                    catch (SqlException ex)
                    {
                        _log.Error("Method: StartCallEventListener, ERROR: " + ex.Message);

                    }
                    finally
                    {
                        // Add any cleanup code here, such as closing the connection if needed
                        if (connection.State == ConnectionState.Open)
                        {
                            // The using block would dispose the connection anyway; here it is
                            // closed explicitly first, also after a logged SqlException.
                            await connection.CloseAsync();
                        }
                    }
                }

                // Runs only when the phone system returned at least one group. It fills in missing
                // extensions and groups, refreshes AgentStatus for each kept group name, and then
                // removes duplicate ExtensionGroup rows.
                if (ExtGroupList.Count > 0)
                {
                    await _dataAccess.GetMissingExtensions();
                    await _dataAccess.GetMissingExtensionGroups();
                    foreach (var ext in ExtGroupList)
                    {
                        if (!ext.Name.Contains("__DEFAULT__") && !ext.Name.Contains("FAVORITES"))
                        {

                            await _dataAccess.AddORUpdateAgentStatus(ext.Name);

                        }
                    }
                    // Runs after the AgentStatus refresh, so any duplicate (Id, GroupName) rows
                    // present at this point are removed, whatever produced them.
                    DeleteDuplicateGroups();
                }




                _log.Information("Method: StartCallEventListener, Hub Connecting......");
                // The nine hub connections open one after another. If one throws, those after it
                // stay unconnected and the method returns false.
                await connectionInsertEvents.ConnectToHub();
                await connectionUpdateEvents.ConnectToHub();
                await connectionDeleteEvents.ConnectToHub();
                await presenceUpdateEvents.ConnectToHub();
                await queueLoginStatusUpdateEvents.ConnectToHub();
                await groupUpdateEvents.ConnectToHub();
                await groupDeleteEvents.ConnectToHub();
                await extUpdateEvents.ConnectToHub();
                await extDeleteEvents.ConnectToHub();
                _log.Information("Method: StartCallEventListener, Hub Connected.");

                // Starts both queue-draining loops. This call returns at once and does not wait
                // for them.
                await StartAsync(_cancellationTokenSource.Token);

                // Every 60 seconds ClearBadDataThread compares stored calls with the phone
                // system's live connections, and AutoReset keeps the timer repeating.
                System.Timers.Timer clearBadDatatimer = new System.Timers.Timer(TimeSpan.FromSeconds(60).TotalMilliseconds);
                clearBadDatatimer.AutoReset = true;
                clearBadDatatimer.Elapsed += ClearBadDataThread;
                clearBadDatatimer.Start();



                // SchedulerStart arms the shift timer only when WorkHourType is "Shifts"; in any
                // other mode it does nothing.
                await SchedulerStart();
                // Delay until the next local midnight. At 22:30 the first run is 1.5 hours away,
                // and after that the job repeats every 24 hours.
                DateTime now = DateTime.Now;
                DateTime midnight = now.Date.AddDays(1);
                TimeSpan timeUntilMidnight = midnight - now;

                // The timer calls the async lambda without awaiting it, so the try/catch inside
                // MoveDataAndTruncate is what keeps its errors from escaping on the timer thread.
                _timer = new System.Threading.Timer(async (state) =>
                {

                    await MoveDataAndTruncate();


                }, null, timeUntilMidnight, TimeSpan.FromDays(1));

                _log.Information("Method: StartCallEventListener,Completed.");
                return true;

            }
            catch (Exception ex)
            {

                _log.Error("Method: StartCallEventListener, ERROR: " + ex.Message);
                return false;
            }

        }

        /// <summary>
        /// Runs the ConvertAllDateTimeToUtc stored procedure once. It passes the local machine's
        /// time-zone id after running it through SqlTimeZoneResolver.ForSqlServer together with the
        /// connection string. Any error is logged and swallowed, so the caller cannot tell success
        /// from failure.
        /// </summary>
        private void ConvertToUtcTime()
        {
            var tzSystemInfo = TimeZoneInfo.Local;

            // Getting the ID of the time zone
            string timeZoneId = tzSystemInfo.Id;
            try
            {
                using (var connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    connection.Open();
                    using (var command = new SqlCommand("ConvertAllDateTimeToUtc", connection))
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@TimeZoneId",SqlTimeZoneResolver.ForSqlServer(timeZoneId, _mySettings.ConnectionString));
                        command.ExecuteNonQuery();
                        _log.Information("Method: ConvertToUtcTime();UTC conversion completed successfully using time zone: " + timeZoneId );
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Method ConvertToUtcTime(); Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Keeps one row per (Id, GroupName) pair in ExtensionGroup. Rows within each pair are
        /// numbered in GroupId order, and every row numbered above 1 is deleted, so three rows for
        /// the same pair lose the two numbered 2 and 3. The count goes to the console. SQL errors
        /// are logged by the inner catch and anything else by the outer one.
        /// </summary>
        private void DeleteDuplicateGroups()
        {
            try
            {
                string query = @"
WITH CTE AS (
    SELECT *,
           ROW_NUMBER() OVER (PARTITION BY Id, GroupName ORDER BY GroupId) AS rn
    FROM [ExtensionGroup]
)
DELETE FROM CTE WHERE rn > 1;";
                using (var conn = new SqlConnection(_mySettings.ConnectionString))
                {

                    var cmd = new SqlCommand(query, conn);

                    try
                    {
                        conn.Open();
                        int rowsAffected = cmd.ExecuteNonQuery();
                        Console.WriteLine($"{rowsAffected} duplicate records removed.");
                    }
                    catch (SqlException ex)
                    {
                        _log.Error("Method DeleteDuplicateGroups; Error: " + ex.Message);

                    }



                    finally
                    {
                        if (conn.State == ConnectionState.Open)
                        {
                            conn.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Method DeleteDuplicateGroups; Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Starts ProcessCallLogQueue and ProcessQueueCallLogQueue on the thread pool with a new
        /// _cts and returns a completed task without waiting. The incoming token only keeps the
        /// tasks from starting if it is already cancelled; stopping a running loop needs _cts.
        /// Calling it again replaces _cts and the task fields, leaving loops from the earlier call
        /// watching the old token.
        /// </summary>
        public Task StartAsync(CancellationToken cancellationToken)
        {
            _cts = new CancellationTokenSource();
            _processingcallLogTask = Task.Run(() => ProcessCallLogQueue(_cts.Token), cancellationToken);
            _processingQueueCallLogTask =Task.Run(() => ProcessQueueCallLogQueue(_cts.Token), cancellationToken);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Signals both loops through _cts but returns only the call-log task. A host awaiting it
        /// therefore waits for that loop to leave its current delay, while the queue-call loop
        /// stops by itself on the same signal.
        /// </summary>
        public Task StopAsync(CancellationToken cancellationToken)
        {

            _cts?.Cancel();
            _log.Information("Method:StopAsync, Completed");

            return _processingcallLogTask ?? Task.CompletedTask;
        }
        /// <summary>
        /// Cancels the loops' token and disposes it. _cancellationTokenSource, the timers and the
        /// event subscriptions are left as they are.
        /// </summary>
        public void Dispose()
        {
            // Cancel the task if it is still running
            _cts?.Cancel();

            // Dispose of the CancellationTokenSource
            _cts?.Dispose();
            _log.Information("Method:Dispose, Completed");

        }
        /// <summary>
        /// In shift mode, arms _timerReset so that ResetCallLog runs at the next occurrence of
        /// CallCountStartTime and every 24 hours after that. The stored time is compared with
        /// UtcNow, matching SchedulerEnable, which converts local times to UTC before saving them.
        /// Parsing uses the "g" TimeSpan format; text that fails throws ArgumentException, which
        /// the catch logs, and no timer is armed. Any other WorkHourType does nothing.
        /// </summary>
        public Task SchedulerStart()
        {
            try
            {
                if (_mySettings.WorkHourType == "Shifts")
                {
                    string st = _mySettings.CallCountStartTime;
                    _log.Information("SchedulerStart:Start; System time: " + DateTime.Now.ToString() + ". RestartTime Time: " + st);

                    // A stored value that does not parse stops the scheduling here; the exception
                    // goes to the catch below instead of reaching the caller.
                    if (!TimeSpan.TryParseExact(st, "g", null, out TimeSpan t_st))
                    {
                        throw new ArgumentException("Invalid time format. Please provide time in HH:mm:ss format.");
                    }

                    // Get the current date and time
                    DateTime now = DateTime.UtcNow;

                    // Create a DateTime object for today with the provided time
                    DateTime today_st = new DateTime(now.Year, now.Month, now.Day, t_st.Hours, t_st.Minutes, 0);

                    // Calculate the time difference to today or tomorrow's scheduled time
                    if (today_st <= now)
                    {
                        // If today's scheduled time has passed, set the schedule for tomorrow
                        today_st = today_st.AddDays(1);
                    }

                    // Example: a stored "09:30:00" with the clock at 10:00 UTC puts today's 09:30
                    // in the past, so the target moves to tomorrow and the first tick is 23.5
                    // hours away. Any seconds in the stored time are dropped when the target is
                    // built.
                    TimeSpan timeUntilRestart = today_st - now;

                    // Set up a Timer to trigger the restart routine at the computed time
                    _timerReset = new System.Threading.Timer(ResetCallLog, null, timeUntilRestart, TimeSpan.FromDays(1));
                    _log.Information("SchedulerStart:End;  System time: " + DateTime.Now.ToString() + ". RestartTime Time: " + st);
                }
            }
            catch (Exception ex)
            {

                _log.Error("Page SchedulerStart, Error: " + ex.Message);
            }


            return Task.CompletedTask;
        }

        /// <summary>
        /// Callback for _timerReset. It is async void, so this try/catch is what keeps a failed
        /// reset from escaping on the timer thread.
        /// </summary>
        private async void ResetCallLog(object state)
        {
            try
            {
                await ShiftResetCalculations();
            }
            catch (Exception ex)
            {
                _log.Error("Reset Call log table If Scheduler time matches with current time block error :" + ex.Message);
            }
        }

        /// <summary>
        /// Pauses _timerReset by setting both its due time and period to infinite. The timer object
        /// stays referenced, and a later SchedulerStart replaces it with a new one. Does nothing
        /// when SchedulerStart never armed a timer.
        /// </summary>
        public Task SchedulerStop()
        {
            try
            {
                if (_timerReset != null)
                {
                    _log.Information("SchedulerStop:Start;");
                    _timerReset?.Change(Timeout.Infinite, Timeout.Infinite);
                    _log.Information("SchedulerStop:End; Timer Clear");
                }
            }
            catch (Exception ex)
            {
                _log.Error("Stopping the Existing Scheduler block error:" + ex.Message);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Picks exactly one counter reset from the local date: the 1st of a month gets "Monthly",
        /// otherwise a Monday gets "Weekly", and any other day gets "Daily". A month that starts on
        /// a Monday therefore gets only the monthly call that day.
        /// </summary>
        public async Task ShiftResetCalculations()
        {
            try
            {
                DateTime now = DateTime.Now;
                bool isFirstDayOfMonth = now.Day == 1;
                if (isFirstDayOfMonth)
                {
                    await _dataAccess.ModifyCounters("Monthly");
                    return;
                }
                bool isFirstDayOfWeek = now.DayOfWeek == DayOfWeek.Monday;
                if (isFirstDayOfWeek)
                {
                    await _dataAccess.ModifyCounters("Weekly");
                    return;
                }
                await _dataAccess.ModifyCounters("Daily");
            }
            catch (Exception ex)
            {
                _log.Error("Method :ShiftStartReset; Error Message: " + ex.Message);
            }
        }


        /// <summary>
        /// Applies a work-hour mode chosen in settings. It returns true only when the shift times
        /// were rewritten and the scheduler restarted. In shift mode, the incoming times of day, as
        /// TimeSpan text, are compared with the stored strings; if either differs, both are
        /// converted from the selected time zone to UTC, stored, and the timer is rebuilt. Leaving
        /// shift mode stops the timer only when the mode actually changed. Errors are logged and
        /// the method returns false.
        /// </summary>
        public async Task<bool> SchedulerEnable(string WorkHourType, DateTime StartTime, DateTime EndTime)
        {
            bool status = false;
            try
            {
                if (_mySettings.WorkHourType != WorkHourType)
                {
                    _mySettings.WorkHourType = WorkHourType;
                    if (WorkHourType == "Shifts")
                    {
                        _mySettings.Shiftresult = true;

                        // TimeSpan.ToString gives the constant format, so 8:00 is compared as
                        // "08:00:00", the same form used when the converted values are stored
                        // below.
                        if (_mySettings.CallCountStartTime != StartTime.TimeOfDay.ToString() || _mySettings.CallCountEndTime != EndTime.TimeOfDay.ToString())
                        {
                            var localTime = StartTime.TimeOfDay;
                            var utcTime = ConvertLocalTimeToUtc(localTime);
                            _mySettings.CallCountStartTime = utcTime.ToString();
                            localTime = EndTime.TimeOfDay;
                            utcTime = ConvertLocalTimeToUtc(localTime);
                            _mySettings.CallCountEndTime = utcTime.ToString();
                            // The old timer is paused first, then SchedulerStart arms a new one
                            // from the start time just stored.
                            await SchedulerStop();
                            await SchedulerStart();
                            status = true;
                        }
                    }
                    else
                    {
                        // Switching to any mode other than "Shifts" clears Shiftresult and pauses
                        // the reset timer, while the stored shift times are kept.
                        _mySettings.Shiftresult = false;
                        await SchedulerStop();

                    }
                }
                else
                {

                    // Same mode as before: shift mode still re-checks the times, and any other
                    // mode only clears Shiftresult without touching the timer.
                    if (WorkHourType == "Shifts") {

                        _mySettings.Shiftresult = true;

                        if (_mySettings.CallCountStartTime != StartTime.TimeOfDay.ToString() || _mySettings.CallCountEndTime != EndTime.TimeOfDay.ToString())
                        {
                            
                            var localTime = StartTime.TimeOfDay;
                            var utcTime = ConvertLocalTimeToUtc(localTime);
                            _mySettings.CallCountStartTime = utcTime.ToString();
                            localTime = EndTime.TimeOfDay;
                            utcTime = ConvertLocalTimeToUtc(localTime);
                            _mySettings.CallCountEndTime = utcTime.ToString();
                            await SchedulerStop();
                            await SchedulerStart();
                            status = true;
                        }

                    }
                    else
                    {

                        _mySettings.Shiftresult = false;
                    }

                }
            }
            catch (Exception ex)
            {
                _log.Error("Page: Settings.razor.cs; Method:SchedulerEnable() : " + ex.Message);
            }
            return status;
        }

        /// <summary>
        /// Hands the work to ShiftTimeConverter.ToUtc with the selected time zone from settings.
        /// The result is a time of day only, with no date attached.
        /// </summary>
        public TimeSpan ConvertLocalTimeToUtc(TimeSpan localTime)
        {

           
            return ShiftTimeConverter.ToUtc(localTime, _mySettings.SelectedTimezone);
        }
        /// <summary>
        /// Nightly job: on one opened connection it runs the MoveDataAndTruncate stored procedure,
        /// then ReCalculateCallLogData with an empty argument, then DailyRestCalculations. If the
        /// procedure or the recalculation throws, the steps after it are skipped and the error
        /// logged, but the UI refresh below is still sent.
        /// </summary>
        private async Task MoveDataAndTruncate()
        {
            try
            {


                using (SqlConnection conn = new SqlConnection(_mySettings.ConnectionString))
                {
                    await conn.OpenAsync();

                    try
                    {
                        using (SqlCommand cmd = new SqlCommand("MoveDataAndTruncate", conn))
                        {
                            cmd.CommandType = CommandType.StoredProcedure;
                            await cmd.ExecuteNonQueryAsync();
                        }
                        // Runs only after the stored procedure has returned, so the recalculation
                        // sees the moved and truncated tables.
                        var isCalculationCompleted = await _dataAccess.ReCalculateCallLogData("");
                        _log.Information("Method :MoveDataAndTruncate; Data moved successfully.");
                        await DailyRestCalculations();
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method :MoveDataAndTruncate; Error Message: " + ex.Message);
                    }
                    finally
                    {
                        // Add any cleanup code here, such as closing the connection if needed
                        if (conn.State == ConnectionState.Open)
                        {
                            conn.Close();
                        }
                    }
                }

                // The broadcast is skipped when this instance has no Clients proxy; SignalR
                // assigns that property to hub instances it activates itself.
                if (Clients != null)
                {
                    await this.Clients.All.SendAsync("UpdateWallboardUI", "UpdateWallboardUI", "UpdateWallboardUI");
                }
            }
            catch (Exception ex)
            {
                _log.Error("Method :MoveDataAndTruncate; Error Message: " + ex.Message);
            }
        }
        /// <summary>
        /// Cancels and disposes the startup token. The running loops watch _cts, not this token, so
        /// this does not stop them. A second call throws ObjectDisposedException, because the
        /// source is already disposed.
        /// </summary>
        public void Stop()
        {

            _cancellationTokenSource.Cancel();
            // Dispose of the CancellationTokenSource
            _cancellationTokenSource.Dispose();

        }

        /// <summary>
        /// Elapsed-style handler that chooses the reset path. A non-empty CallCountStartTime sends
        /// it down the shift path through ShiftStartReset; otherwise DailyCountersReset handles the
        /// plain day change. Being async void, its try/catch is the last place errors are caught.
        /// </summary>
        public async void DailyEventsThread(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                string scheduledTime = Convert.ToString(_mySettings.CallCountStartTime);
  
                if (!string.IsNullOrEmpty(scheduledTime))
                {

                    await ShiftStartReset(scheduledTime);
                }
                else
                {
                    await DailyCountersReset();
                }


            }
            catch (Exception ex)
            {
                _log.Error("Method :DailyEventsThread; Error Message: " + ex.Message);
            }
        }

        /// <summary>
        /// Resets the queue counters, then re-reads all queues from the phone system. On one
        /// connection it refreshes each queue's agents and summary row, then deletes summary rows
        /// for queues no longer returned. The local queueList hides the static field, so the
        /// startup map is not changed. A queue number returned twice makes Add throw; the inner
        /// catch logs it and the delete step is skipped.
        /// </summary>
        private async Task DailyRestCalculations()
        {
            try
            {
                await _dataAccess.ModifyQueueCounters();
                // Task.Run(...).Result blocks this caller until the queue list arrives; a failure
                // here is caught by the outer catch, before any connection opens.
                System.Collections.Generic.List<TcxClones.Queue> totalQueues = Task.Run(() => rsClient.GetQueuesMinimalInfo(4)).Result;
                Dictionary<string, string> queueList = new Dictionary<string, string>();

                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        connection.Open();
                        foreach (TcxClones.Queue queueInfo in totalQueues)
                        {
                            await _dataAccess.UpdateQueueAgents(queueInfo, connection);

                            await _dbAccess.InsertQueueCallLogSummary(queueInfo.Number, queueInfo.Name);
                            queueList.Add(queueInfo.Number, queueInfo.Name);


                            if (_mySettings.Mydebug)
                            {
                                _log.Information("Queue Number : " + queueInfo.Number + "\n Queue Name " + queueInfo.Name);
                            }
                        }
                        await _dbAccess.DeleteQueuesInQueueCallLogSummary(queueList);
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: DailyRestCalculations, ERROR: " + ex.Message);
                    }
                    finally
                    {
                        // Add any cleanup code here, such as closing the connection if needed
                        if (connection.State == ConnectionState.Open)
                        {
                            connection.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Method :DailyRestCalculations; Error Message: " + ex.Message);
            }
        }

        /// <summary>
        /// Applies a shift-start reset at most once per local day, keyed on
        /// shiftStartlastUpdateDate. On a new month it resets the monthly counters; on a new day in
        /// the same month it resets the daily ones, plus the weekly ones when GetFirstDayOfWeek
        /// returns today. In both cases nothing happens unless Shiftenable accepts the given time,
        /// and only then does the marker move. Whenever Shiftresult is true afterwards,
        /// ShiftEndReset is tried as well.
        /// </summary>
        public async Task ShiftStartReset(string shiftsenable) 
        {
            try
            {
                // Months are compared as year*12+month, so December of year Y (12Y+12) is still
                // less than January of Y+1 (12Y+13), and the year change counts as a new month.
                if (_mySettings.shiftStartlastUpdateDate.Year * 12 + _mySettings.shiftStartlastUpdateDate.Month < DateTime.Now.Year * 12 + DateTime.Now.Month)
                {
                    if (!string.IsNullOrEmpty(shiftsenable)) 
                    {
                        var status = await _dataAccess.Shiftenable(shiftsenable);
                        if (status)
                        {
                            // The marker moves only after Shiftenable returns true, so a time it
                            // does not accept is tried again on the next call.
                            _mySettings.shiftStartlastUpdateDate = DateTime.Now;
                            _mySettings.Shiftresult = true;
                            var isMonthlyChange = await _dataAccess.ModifyCounters("Monthly");
                        }
                    }

                }

                else if (_mySettings.shiftStartlastUpdateDate.Date < DateTime.Now.Date)
                {
                    if (!string.IsNullOrEmpty(shiftsenable)) 
                    {
                        var status = await _dataAccess.Shiftenable(shiftsenable);
                        if (status)
                        {
                            _mySettings.Shiftresult = true;
                            _mySettings.shiftStartlastUpdateDate = DateTime.Now;
                            var isDailyChange = await _dataAccess.ModifyCounters("Daily");
                            DateTime firstDateOfWeek = await _dataAccess.GetFirstDayOfWeek(DateTime.Now);
                            if (firstDateOfWeek.Date == DateTime.Now.Date)
                            {
                                await _dataAccess.ModifyCounters("Weekly");
                            }

                        }
                    }


                }
                // Shiftresult may have been true before this call too, so the end-of-shift check
                // can run even when no start reset happened on this call.
                if (_mySettings.Shiftresult) 
                {
                    // shiftend call timer started

                    await ShiftEndReset();
                
                }

                

            }
            catch (Exception ex)
            {
                _log.Error("Method :ShiftStartReset; Error Message: " + ex.Message);
            }
        }
        /// <summary>
        /// Mirror of ShiftStartReset, keyed on shiftEndlastUpdateDate and CallCountEndTime. Only
        /// the new-day branch sets Shiftresult back to false; the new-month branch applies the
        /// monthly reset and leaves Shiftresult as it was.
        /// </summary>
        public async Task ShiftEndReset() 
        {
            
            try
            {
                if (_mySettings.shiftEndlastUpdateDate.Year * 12 + _mySettings.shiftEndlastUpdateDate.Month < DateTime.Now.Year * 12 + DateTime.Now.Month)
                {
                    string Shiftendtime1 = Convert.ToString(_mySettings.CallCountEndTime);

                    if (!String.IsNullOrEmpty(Shiftendtime1))
                    {
                        var status = await _dataAccess.Shiftenable(Shiftendtime1);
                        if (status)
                        {


                            _mySettings.shiftEndlastUpdateDate = DateTime.Now;
                            var isMonthlyChange = await _dataAccess.ModifyCounters("Monthly");
                        }
                    }
                }
                else if (_mySettings.shiftEndlastUpdateDate.Date < DateTime.Now.Date)
                {
                    string Shiftendtime2 = Convert.ToString(_mySettings.CallCountEndTime);

                    if (!String.IsNullOrEmpty(Shiftendtime2))
                    {
                        var status = await _dataAccess.Shiftenable(Shiftendtime2);
                        if (status)
                        {
                            // Clearing Shiftresult here means the next ShiftStartReset call will
                            // not chain into this method until a start reset sets the flag again.
                            _mySettings.Shiftresult = false;
                            _mySettings.shiftEndlastUpdateDate = DateTime.Now;
                            var isDailyChange = await _dataAccess.ModifyCounters("Daily");
                            DateTime firstDateOfWeek = await _dataAccess.GetFirstDayOfWeek(DateTime.Now);
                            if (firstDateOfWeek.Date == DateTime.Now.Date)
                            {
                                await _dataAccess.ModifyCounters("Weekly");
                            }

                        }
                    }


                }

            }
            catch (Exception ex)
            {
                _log.Error("Method :ShiftEndReset; Error Message: " + ex.Message);
            }
        }
        /// <summary>
        /// Reset path used when there are no shift times, keyed on lastUpdateDate. A new month runs
        /// the monthly counter reset; a new day runs the daily one, plus the weekly one when
        /// GetFirstDayOfWeek returns today. Either way, queue counters are then reset through
        /// DailyRestCalculations. The marker moves before the awaited calls, so a failure in them
        /// is not retried that day.
        /// </summary>
        public async Task DailyCountersReset() 
        {
            
            try
            {
                // Same year*12+month comparison as in ShiftStartReset, so a year change also
                // counts as a new month.
                if (lastUpdateDate.Year * 12 + lastUpdateDate.Month < DateTime.Now.Year * 12 + DateTime.Now.Month)
                {
                    lastUpdateDate = DateTime.Now;
                    var isMonthlyChange = await _dataAccess.ModifyCounters("Monthly");

                    //Reset the Queue Counters
                    await DailyRestCalculations();

                }
                else if (lastUpdateDate.Date < DateTime.Now.Date)
                {
                    lastUpdateDate = DateTime.Now;
                    var isDailyChange = await _dataAccess.ModifyCounters("Daily");
                    DateTime firstDateOfWeek = await _dataAccess.GetFirstDayOfWeek(DateTime.Now);
                    if (firstDateOfWeek.Date == DateTime.Now.Date)
                    {
                        await _dataAccess.ModifyCounters("Weekly");
                    }
                    //Reset the Queue Counters
                    await DailyRestCalculations();

                }
            }
            catch (Exception ex)
            {
                _log.Error("Method :DailyCountersReset; Error Message: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs every 60 seconds from the timer set up at start. It reads every live connection
        /// from the phone system; if there are any, it passes their history ids as a quoted comma
        /// list to PurgeCallFromQueueAndSetAgentAvailable, and with no list or an empty one it
        /// calls ClearBadData instead. The UI refresh is sent after the connection closes.
        /// Task.Run(...).Result blocks the timer thread while the live list is fetched.
        /// </summary>
        private async void ClearBadDataThread(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                System.Collections.Generic.List<ActiveConnection>? ActiveConnections = Task.Run(() => rsClient.GetAllActiveConnectionsEverywhere(1)).Result;

                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        connection.Open();
                        if (ActiveConnections != null)
                        {
                            if (ActiveConnections.Count() > 0)
                            {
                                // Builds the IN-list text: ids A and B give "'A','B'", with only
                                // the first id written without a leading comma.
                                string ACTIVECONVALUE = string.Empty;
                                foreach (var item in ActiveConnections)
                                {
                                    if (string.IsNullOrEmpty(ACTIVECONVALUE))
                                    {
                                        ACTIVECONVALUE = "'" + item.HistoryIDOfTheCall + "'";
                                    }
                                    else
                                    {
                                        ACTIVECONVALUE = ACTIVECONVALUE + ",'" + item.HistoryIDOfTheCall + "'";
                                    }
                                }
                                // An early return here leaves through the using block, which still
                                // closes the connection, but the UI refresh below is skipped.
                                if(string.IsNullOrEmpty(ACTIVECONVALUE))
                                {
                                    return;
                                }    
                                await _dataAccess.PurgeCallFromQueueAndSetAgentAvailable(connection, ACTIVECONVALUE);
                            }
                           else{
                                // Both "no live calls" cases lead to ClearBadData, whether the
                                // phone system returned an empty list or null.
                                await _dataAccess.ClearBadData(connection);
                            }
                        }
                        else
                        {
                            await _dataAccess.ClearBadData(connection);
                        }
                       
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: ClearBadDataThread, ERROR: " + ex.Message);
                    }
                    finally
                    {
                        // Add any cleanup code here, such as closing the connection if needed
                        if (connection.State == ConnectionState.Open)
                        {
                            connection.Close();
                        }
                    }
                }
                if (Clients != null)
                {
                    await this.Clients.All.SendAsync("UpdateWallboardUI", "UpdateWallboardUI", "UpdateWallboardUI");
                }
            }
            catch (Exception ex)
            {
                _log.Error("Method: ClearBadDataThread, ERROR: " + ex.Message);

            }
        }

        /// <summary>
        /// Only consumer of callQueue. Each pass drains everything queued, awaiting
        /// UpdateCallLogSummaryInfo for one item at a time so that events for the same call reach
        /// the database in the order they were enqueued, then waits one second. Cancellation during
        /// the wait ends the loop; any other error is logged and the next pass runs.
        /// </summary>
        private async Task ProcessCallLogQueue(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    if (!callQueue.IsEmpty)
                    {
                        // Process all items in the queue
                        while (callQueue.TryDequeue(out var callLogSummary))
                        {
                            // Items enqueued while this inner loop runs are picked up in the same
                            // pass, because TryDequeue keeps going until the queue is empty.
                            await UpdateCallLogSummaryInfo(callLogSummary);
                        }
                    }
                    // Task.Delay throws TaskCanceledException once _cts is cancelled, and the
                    // catch below turns that into a clean exit from the loop.
                    await Task.Delay(1000, token); // Delay for a second before checking the queue again
                }
                catch (TaskCanceledException)
                {
                    // Handle cancellation
                    break;
                }
                catch (Exception ex)
                {
                    _log.Error("Error in ProcessQueue: " + ex.Message);
                }
            }
        }
        /// <summary>
        /// Same drain-then-wait pattern for queueCallsQueue. Cancellation returns from the method;
        /// the outer catch guards only against errors outside the loop body.
        /// </summary>
        private async Task ProcessQueueCallLogQueue(CancellationToken token)
        {
            try
            {

                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        if (!queueCallsQueue.IsEmpty)
                        {
                            // Process all items in the queue
                            while (queueCallsQueue.TryDequeue(out var queueDetails))
                            {
                                await UpdateQueueCallLogSummaryInfo(queueDetails);
                            }
                        }
                        await Task.Delay(1000, token); // Delay for a second before checking the queue again
                    }
                    catch (TaskCanceledException)
                    {
                        // Handle cancellation
                        return;
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Error in ProcessQueueCallLogQueue: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Method:ProcessQueueCallLogQueue; Error:" + ex.Message);
            }
        }
        /// <summary>
        /// Maps the item's EventType to the phone status written for the agent: INSERT to
        /// "Ringing", UPDATE to "Answered" and DELETE to "Disconnected", each sent with the
        /// extension, history id, queue number, outbound flag and event time. AnsweredCalls and any
        /// other type write nothing but still trigger the UI refresh. A null item returns before
        /// the refresh.
        /// </summary>
        private async Task UpdateCallLogSummaryInfo(CallSummaryInfo callLogSummary)
        {
            try
            {

                if (callLogSummary == null)
                {
                    return;
                }
               
                string subject = string.Empty;
                switch (callLogSummary.EventType)
                {
                    case "INSERT":
                        var isInserted = await _dbAccess.UpdateAgentPhoneStatus(callLogSummary.Extension, callLogSummary.HistoryIDOfTheCall, callLogSummary.queueNumber, callLogSummary.isOutboundCall, "Ringing", callLogSummary.EventTimeUtc);
                        break;
                    case "UPDATE":
                        var isUpdated = await _dbAccess.UpdateAgentPhoneStatus(callLogSummary.Extension, callLogSummary.HistoryIDOfTheCall, callLogSummary.queueNumber, callLogSummary.isOutboundCall, "Answered", callLogSummary.EventTimeUtc);
                        break;
                    case "DELETE":
                        var isDeleted = await _dbAccess.UpdateAgentPhoneStatus(callLogSummary.Extension, callLogSummary.HistoryIDOfTheCall, callLogSummary.queueNumber, callLogSummary.isOutboundCall, "Disconnected", callLogSummary.EventTimeUtc);
                        break;
                    case "AnsweredCalls":
                        break;
                }


                // One broadcast is sent per processed item, so a burst of queued events produces a
                // matching burst of refresh messages.
                if (Clients != null)
                {
                    await this.Clients.All.SendAsync("UpdateWallboardUI", "UpdateWallboardUI", "UpdateWallboardUI");
                }
            }
            catch (Exception ex)
            {
                _log.Error("Method :UpdateCallLogSummaryInfo; Error Message: " + ex.Message);
            }
        }

        /// <summary>
        /// INSERT records a queue call with its caller number, history id and extension; DELETE
        /// sets its end time, found by queue number and history id. Any other type, such as the
        /// UPDATE, Transfer, QueueDelete and NonQueueDelete items enqueued by the _old handlers,
        /// writes nothing and only refreshes the UI.
        /// </summary>
        private async Task UpdateQueueCallLogSummaryInfo(QueueSummaryInfo queueDetails)
        {
            try
            {
               
                switch (queueDetails.EventType)
                {
                    case "INSERT":
                        await _dataAccess.InsertQueueCallsInfo(queueDetails.QueueNumber, queueDetails.PhoneNumber, queueDetails.HistoryIDOfTheCall, queueDetails.Extension);
                        break;
                    case "DELETE":
                        await _dataAccess.UpdateQueueCallsEndTime(queueDetails.QueueNumber,queueDetails.HistoryIDOfTheCall);
                        break;

                }

                if (Clients != null)
                {
                    await this.Clients.All.SendAsync("UpdateWallboardUI", "UpdateWallboardUI", "UpdateWallboardUI");
                }



            }
            catch (Exception ex)
            {
                _log.Error("Method :UpdateQueueCallLogSummaryInfo; Error Message: " + ex.Message);
            }
        }


        /// <summary>
        /// Builds a multi-line debug text of a connection for the Mydebug logs. It writes the
        /// history id, then a marked block with each listed AttachedData key that is present, then
        /// the party numbers, type name, ids, status and direction flags. It never awaits, so it
        /// completes synchronously. A null connection gives an empty string.
        /// </summary>
        private async Task<string> PrepareConnectionProperties(ActiveConnection con)
        {
            string returnvalue = "";

            if (con != null)
            {

                returnvalue = returnvalue + "con.HistoryIDOfTheCall: " + con.HistoryIDOfTheCall;

                returnvalue += System.Environment.NewLine;
                // Keys missing from AttachedData are left out rather than printed empty, so the
                // block lists only what the event carried.
                if (con.AttachedData != null)
                {
                    returnvalue += " :::con.AttachedData:::BEGIN::: ";
                    if (con.AttachedData.ContainsKey("requested-target-id"))
                    {
                        returnvalue = returnvalue + "; con.AttachedData[requested - target - id]: " + con.AttachedData["requested-target-id"].ToString();
                    }
                    if (con.AttachedData.ContainsKey("prevCall"))
                    {
                        returnvalue = returnvalue + "; con.AttachedData[prevCall]: " + con.AttachedData["prevCall"].ToString();
                    }
                    if (con.AttachedData.ContainsKey("prevLeg"))
                    {
                        returnvalue = returnvalue + "; con.AttachedData[prevLeg]: " + con.AttachedData["prevLeg"].ToString();
                    }
                    if (con.AttachedData.ContainsKey("devcontact"))
                    {
                        returnvalue = returnvalue + "; con.AttachedData[devcontact]: " + con.AttachedData["devcontact"].ToString();
                    }
                    if (con.AttachedData.ContainsKey("sip_dialog_set_id"))
                    {
                        returnvalue = returnvalue + "; con.AttachedData[sip_dialog_set_id]: " + con.AttachedData["sip_dialog_set_id"].ToString();
                    }
                    if (con.AttachedData.ContainsKey("extnumber"))
                    {
                        returnvalue = returnvalue + "; con.AttachedData[extnumber]: " + con.AttachedData["extnumber"].ToString();
                    }
                    if (con.AttachedData.ContainsKey("onbehlfof"))
                    {
                        returnvalue = returnvalue + "; con.AttachedData[onbehlfof]: " + con.AttachedData["onbehlfof"].ToString();
                    }
                    if (con.AttachedData.ContainsKey("chid"))
                    {
                        returnvalue = returnvalue + "; con.AttachedData[chid]: " + con.AttachedData["chid"].ToString();
                    }
                    if (con.AttachedData.ContainsKey("public_qticket"))
                    {
                        returnvalue = returnvalue + "; con.AttachedData[public_qticket]: " + con.AttachedData["public_qticket"].ToString();
                    }
                    if (con.AttachedData.ContainsKey("recordsetate"))
                    {
                        returnvalue = returnvalue + "; con.AttachedData[recordsetate]: " + con.AttachedData["recordsetate"].ToString();
                    }
                    if (con.AttachedData.ContainsKey("recordpaused"))
                    {
                        returnvalue = returnvalue + "; con.AttachedData[recordpaused]: " + con.AttachedData["recordpaused"].ToString();
                    }
                    if (con.AttachedData.ContainsKey("public_push_callername"))
                    {
                        returnvalue = returnvalue + "; con.AttachedData[public_push_callername]: " + con.AttachedData["public_push_callername"].ToString();
                    }
                    if (con.AttachedData.ContainsKey("public_push_callerid"))
                    {
                        returnvalue = returnvalue + "; con.AttachedData[public_push_callerid]: " + con.AttachedData["public_push_callerid"].ToString();
                    }
                    if (con.AttachedData.ContainsKey("public_push_pickupinfo"))
                    {
                        returnvalue = returnvalue + "; con.AttachedData[public_push_pickupinfo]: " + con.AttachedData["public_push_pickupinfo"].ToString();
                    }

                    returnvalue += " :::con.AttachedData:::END::: ";
                }
                // A missing OriginatedBy or ExternalParty is printed as empty text rather than
                // skipped, so the field labels always appear.
                string OriginatedBy, ExternalParty;
                OriginatedBy = con.OriginatedBy == null ? string.Empty : con.OriginatedBy.Number;
                returnvalue += System.Environment.NewLine;
                returnvalue = returnvalue + "; con.DN.Number: " + con.DN.Number;

                ExternalParty = con.ExternalParty == null ? string.Empty : con.ExternalParty;
                returnvalue = returnvalue + "; con.ExternalParty: " + ExternalParty;
                if (con.InternalParty != null&& con.InternalParty.Number!=null)
                {
                    returnvalue = returnvalue + "; con.InternalParty: " + con.InternalParty.Number;
                }

                returnvalue = returnvalue + "; con.DN.ActualTypeName: " + con.DN.ActualTypeName;

                returnvalue = returnvalue + "; con.CallConnectionID: " + con.CallConnectionID.ToString();
                returnvalue = returnvalue + "; con.Status: " + con.Status.ToString();
                returnvalue = returnvalue + "; con.IsInbound: " + con.IsInbound.ToString();
                returnvalue = returnvalue + "; con.OutBound: " + con.IsOutbound.ToString();
                returnvalue = returnvalue + "; con.ID: " + con.ID.ToString();
                returnvalue = returnvalue + "; con.CallID: " + con.CallID.ToString();
                returnvalue = returnvalue + "; con.OriginatedBy: " + OriginatedBy;
                returnvalue += System.Environment.NewLine;




            }

            return returnvalue;
        }
        /// <summary>
        /// Filters insert events before InsertConnectionEvent. A null argument is logged; other
        /// actions and connections on the barge-in number are ignored. An ExternalParty starting
        /// with SP or sp is replaced by the public_push_callerid value when it is attached and
        /// non-empty. The call counts as internal when the resulting ExternalParty has fewer than
        /// six characters.
        /// </summary>
        private async void HandleConnectionInsertEvent(object? sender, ConnectionEventArgs? con)
        {
            try
            {
                if (con == null)
                {
                    _log.Error("Method: HandleConnectionInsertEvent, ERROR: ConnectionEventArgs is null");
                    return;
                }

                if(con.Action.ToString() != "INSERT")
                {
                    return;
                }
                if (con.ActiveConnection.DN.Number == _mySettings.BargeinExtension)
                {
                    return;
                }
                // This debug dump is taken before the SP rewrite below, so it shows the number as
                // the event delivered it.
                if (_mySettings.Mydebug)
                {

                    var preparedConnection = await PrepareConnectionProperties(con.ActiveConnection);
                    _log.Information("HandleConnectionInsertEvent  begin:" + preparedConnection);
                }


                bool internalCall = true;
                // The rewrite changes the ActiveConnection object inside the event, so
                // InsertConnectionEvent and anything else reading this event see the substituted
                // number. A null ExternalParty throws at StartsWith and is logged by the catch.
                if (con.ActiveConnection.ExternalParty.StartsWith("SP") || con.ActiveConnection.ExternalParty.StartsWith("sp")) 
                {
                    if (con.ActiveConnection.AttachedData != null)
                    {
                        if (con.ActiveConnection.AttachedData.ContainsKey("public_push_callerid"))
                        {
                            string queueSchedule = con.ActiveConnection.AttachedData["public_push_callerid"].ToString();
                            if (!string.IsNullOrEmpty(queueSchedule))
                            {
                                con.ActiveConnection.ExternalParty = queueSchedule;
                            }
                        }
                    }
                }
                internalCall = true;
                // Example: "101", with 3 characters, stays internal, while a seven-digit caller
                // number marks the call external.
                if (con.ActiveConnection.ExternalParty.Length >= 6)
                {
                    internalCall = false;
                }


                // InsertConnectionEvent is async void, so this handler does not wait for it; that
                // method's own catch handles its errors.
                InsertConnectionEvent(con, internalCall);
            }
            catch (Exception ex)
            {
                _log.Error("Method: HandleConnectionInsertEvent, ERROR: " + ex.Message);
            }
        }
        /// <summary>
        /// Same filtering, SP rewrite and internal test as the insert handler, but for UPDATE
        /// actions. Here the debug dump is taken after the rewrite, so it shows the substituted
        /// number.
        /// </summary>
        private async void HandleConnectionUpdateEvent(object? sender, PrireDor.Models.Event.ConnectionEventArgs? con)
        {
            try
            {
                if (con == null)
                {
                    _log.Error("Method: HandleConnectionUpdateEvent, ERROR: ConnectionEventArgs is null");
                    return;
                }


                if (con.Action.ToString() != "UPDATE")
                {
                    return;
                }
                if (con.ActiveConnection.DN.Number == _mySettings.BargeinExtension)
                {
                    return;
                }


                bool internalCall = true;

                if (con.ActiveConnection.ExternalParty.StartsWith("SP") || con.ActiveConnection.ExternalParty.StartsWith("sp"))
                {
                    if (con.ActiveConnection.AttachedData != null)
                    {
                        if (con.ActiveConnection.AttachedData.ContainsKey("public_push_callerid"))
                        {
                            string queueSchedule = con.ActiveConnection.AttachedData["public_push_callerid"].ToString();
                            if (!string.IsNullOrEmpty(queueSchedule))
                            {
                                con.ActiveConnection.ExternalParty = queueSchedule;
                            }
                        }
                    }
                }

                internalCall = true;
                if (con.ActiveConnection.ExternalParty.Length >= 6)
                {
                    internalCall = false;
                }

                if (_mySettings.Mydebug)
                {
                    var preparedConnection = await PrepareConnectionProperties(con.ActiveConnection);
                    _log.Information("HandleConnectionUpdateEvent Begin:" + preparedConnection);

                }

                UpdateConnectionEvent(con, internalCall);
            }
            catch (Exception ex)
            {
                _log.Error("Method: HandleConnectionUpdateEvent, ERROR: " + ex.Message);
            }
        }
        /// <summary>
        /// Accepts only DELETE actions and skips the barge-in number, then hands off to
        /// DeleteConnectionEvent without the SP rewrite or internal-call test that inserts and
        /// updates get.
        /// </summary>
        private async void HandleConnectionDeleteEvent(object? sender, PrireDor.Models.Event.ConnectionEventArgs? con)
        {
            try
            {

                if (con == null)
                {
                    _log.Error("Method: HandleConnectionDeleteEvent, ERROR: ConnectionEventArgs is null");
                    return;
                }

                if (con.Action.ToString() != "DELETE")
                {
                    return;
                }
                if (con.ActiveConnection.DN.Number == _mySettings.BargeinExtension)
                {
                    return;
                }

                if (_mySettings.Mydebug)
                {
                    var preparedConnection = await PrepareConnectionProperties(con.ActiveConnection);
                    _log.Information("HandleConnectionDeleteEvent  begin:" + preparedConnection);
                }

                DeleteConnectionEvent(con);
            }
            catch (Exception ex)
            {
                _log.Error("Method: HandleConnectionDeleteEvent, ERROR: " + ex.Message);
            }
        }
        /// <summary>
        /// For each login change it trims the queue number, fetches the queue from the phone
        /// system, and takes the queue's first group as its department (0 and empty when there is
        /// none). It then adds or refreshes the name in queueListInfo, ensures a call-log summary
        /// row, and records the agent's login state for that queue. The catch sits outside the
        /// loop, so one failure stops the remaining items.
        /// </summary>
        private async void HandleQueueLoginStatusUpdateEvent(object? sender, QueueLoginStatusUpdateEventArgs? e)
        {
            try
            {
                if (e == null)
                {
                    _log.Error("Method: HandleQueueLoginStatusUpdateEvent(), ERROR: QueueLoginStatusUpdateEventArgs is null");
                    return;
                }

                var queueResultList = e.QueueLoginStatusUpdateList;

                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    await connection.OpenAsync();
                    try
                    {

                        foreach (QueueLoginStatus queueArrayList in queueResultList)
                        {

                            string queueNumber = queueArrayList.QueueNumber.Trim();

                            // The queue is fetched once per item, even when several items name the
                            // same queue.
                            TcxClones.Queue queue = Task.Run(() => rsClient.GetQueueExtension(queueNumber.ToString(), 1)).Result;
                            int departmentId = 0;
                            string departmentName = String.Empty;
                            if (queue.Groups != null && queue.Groups.Count() > 0)
                            {
                                departmentId = queue.Groups[0].Id;
                                departmentName = queue.Groups[0].Name;
                            }
                            // Both branches insert the summary row; they differ only in adding
                            // versus updating the queueListInfo entry.
                            if (!queueListInfo.ContainsKey(queueNumber))
                            {
                                queueListInfo.TryAdd(queueNumber, queue.Name);

                                if (connection.State != ConnectionState.Open)
                                {
                                    await connection.OpenAsync();
                                }
                                await _dbAccess.InsertQueueCallLogSummary(queueNumber, queue.Name);

                            }
                            else
                            {
                                queueListInfo.TryUpdate(queueNumber, queue.Name, queueListInfo[queueNumber]);

                                if (connection.State != ConnectionState.Open)
                                {
                                    await connection.OpenAsync();
                                }
                                await _dbAccess.InsertQueueCallLogSummary(queueNumber, queue.Name);

                            }
                           // The department passed here comes from the queue's first group, found
                           // above, not from the agent.
                           _dataAccess.AddORUpdateQueueAgentInfo(queueArrayList.ExtensionNumber, queueNumber, queueArrayList.IsLoggedIn, queue.Name,departmentId,departmentName);
                        }


                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: HandleQueueLoginStatusUpdateEvent(), ERROR: " + ex.Message + "  " + ex);


                    }
                    finally
                    {
                        // Add any cleanup code here, such as closing the connection if needed
                        if (connection.State == ConnectionState.Open)
                        {
                            connection.Close();
                        }
                    }
                }

                // Sent after the connection is closed, and only once per event, however many items
                // the event held.
                if (Clients != null)
                {
                    await this.Clients.All.SendAsync("UpdateWallboardUI", "UpdateCallLogSummaryInfo", "UpdateCallLogSummaryInfo");
                }

            }
            catch (Exception ex)
            {

                _log.Error(String.Format($"HandleQueueLoginStatusDeleteEvent() : Exception:'{ex.Message}'"));
            }
        }

        /// <summary>
        /// Turns a presence change into stored agent status. Custom 1 and Custom 2 are replaced by
        /// the configured CUSTOM1NAME and CUSTOM2NAME values, and both spellings of out of office
        /// become Do Not Disturb. When the CustomStatus setting is on, the stored custom status and
        /// colour for the extension take the place of the presence text in the details call.
        /// </summary>
        private async void HandlePresenceUpdateEvent(object sender, PresenceEventArgs e)
        {
            string presense = string.Empty;

            try
            {
                if (e == null)
                {
                    _log.Error("Method: HandlePresenceUpdateEvent(), ERROR: PresenceEventArgs is null");
                    return;
                }

                if (e.CurrentPresence != null)
                {
                    if (e.CurrentPresence == "Custom 1")
                    {
                        // A missing parameter leaves it null, so reading Value throws and the
                        // catch logs the error without updating the agent.
                        Parameter? parameter = Task.Run(() => rsClient.GetParameterByName("CUSTOM1NAME")).Result;

                        presense = parameter.Value;

                    }
                    else if (e.CurrentPresence == "Custom 2")
                    {
                        Parameter? parameter = Task.Run(() => rsClient.GetParameterByName("CUSTOM2NAME")).Result;
                        presense = parameter.Value;
                    }
                    else
                    {
                        presense = e.CurrentPresence;
                    }

                }
                // A null CurrentPresence leaves the text empty, and the agent is still updated
                // with an empty status.
                if (presense == "Out+of+office" || presense == "Out of office")
                {
                    presense = "Do Not Disturb";
                }
                string CustomStatus = string.Empty;
                string DxColor = string.Empty;
                if (!string.IsNullOrEmpty(_mySettings.CustomStatus))
                {
                    if (Convert.ToBoolean(_mySettings.CustomStatus))
                    {
                        // Thread.Sleep blocks the event thread for one second before the custom
                        // status is read back.
                        System.Threading.Thread.Sleep(1000);
                        Dictionary<string, string> ExtInformation = await _dataAccess.GetCustomStatus(e.Extension.ToString());
                        if (ExtInformation.ContainsKey("CustomStatus"))
                        {
                            CustomStatus = ExtInformation["CustomStatus"];
                        }

                        if (ExtInformation.ContainsKey("DxColor"))
                        {
                            DxColor = ExtInformation["DxColor"];
                        }
                    }
                }


                // With a custom status, the details get the presence plus that custom text;
                // otherwise the presence text fills both places.
                if (!string.IsNullOrEmpty(CustomStatus))
                {
                    _dataAccess.UpdateAgentPresenceDetails(e.Extension, presense, CustomStatus);

                }
                else
                {
                    _dataAccess.UpdateAgentPresenceDetails(e.Extension, presense, presense);

                }
                // UpdateAgentStatus is called on every path that reaches here, with 0 as its third
                // argument and with CustomStatus and DxColor possibly empty.
                _dataAccess.UpdateAgentStatus(e.Extension, presense, 0, CustomStatus, DxColor);

                if (Clients != null)
                {
                    await this.Clients.All.SendAsync("UpdateWallboardUI", "UpdateCallLogSummaryInfo", "UpdateCallLogSummaryInfo");
                }

            }
            catch (Exception ex)
            {
                _log.Error("Method: HandlePresenceUpdateEvent(), ERROR: " + ex.Message + "  " + ex);
            }
            finally
            {
                presense = string.Empty;
            }
        }
        /// <summary>
        /// Reacts to a changed number by deciding whether it is an extension or a queue. A number
        /// the phone system does not return as an extension is handled as a queue when
        /// queueListInfo knows it: its name, department and summary row are refreshed, and the
        /// method returns without a UI refresh. An extension already in the database gets its name
        /// and queue memberships updated. A new one is inserted with a status and colour taken from
        /// its current profile, but only when it belongs to a group.
        /// </summary>
        private async void HandleDnUpdateEvent(object? sender, DnEventArgs? e)
        {
            try
            {
                if (e == null)
                {
                    _log.Error("Method: HandleDnUpdateEvent, ERROR: DnEventArgs is null");
                    return;
                }

                if (e.Action.ToString() != "UPDATE")
                {
                    return;
                }
                if (e.DN == null || string.IsNullOrEmpty(e.DN.Number))
                {
                    _log.Error("Method: HandleDnUpdateEvent, ERROR: DN or DN.Number is null");
                    return;
                }
                    
                    int departmentId = 0;
                    string departmentName = String.Empty;
                    // The first group in the list is used as the department; a number with no
                    // groups keeps id 0 and an empty name.
                    if (e.DN.Groups != null && e.DN.Groups.Count() > 0)
                    {
                        departmentId = e.DN.Groups[0].Id;
                        departmentName = e.DN.Groups[0].Name;
                    }

                    Extension ?extensionCls = null;
                    // A lookup failure is logged and treated as "not an extension", so the queue
                    // branch below gets its turn.
                    try
                    {
                        extensionCls = Task.Run(() => rsClient.GetExtensionByNumber(e.DN.Number)).Result;
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: HandleDnUpdateEvent, GetExtensionByNumber failed: " + ex.Message);
                    }

                    if (extensionCls == null || string.IsNullOrEmpty(extensionCls.Number))
                    {
                        if (queueListInfo.ContainsKey(e.DN.Number))
                        {

                        TcxClones.Queue? queueCls = null;
                        try
                        {
                            queueCls = Task.Run(() => rsClient.GetQueueExtension(e.DN.Number, 1)).Result;
                        }
                        catch (Exception ex)
                        {
                            _log.Error("Method: HandleDnUpdateEvent, GetQueueExtension failed: " + ex.Message);
                        }

                        if (queueCls != null)
                        {


                            // TryUpdate replaces the name only if the entry still holds the value
                            // just read from the map.
                            queueListInfo.TryUpdate(e.DN.Number, queueCls.Name ?? string.Empty,
                                queueListInfo[e.DN.Number]);


                            await _dataAccess.UpdateQueueDepartmentName(e.DN.Number, departmentId, departmentName, queueCls.Name ?? string.Empty);
                            using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                            {
                                try
                                {
                                    await connection.OpenAsync();
                                    await _dbAccess.InsertQueueCallLogSummary(queueCls.Number, queueCls.Name);
                                   
                                }
                                catch (Exception ex)
                                {
                                    _log.Error("Method: HandleDnUpdateEvent, ERROR: " + ex.Message);

                                }
                                finally
                                {
                                // Add any cleanup code here, such as closing the connection if needed
                                if (connection.State == ConnectionState.Open)
                                    {
                                        connection.Close();
                                    }
                                }
                            }
                        }
                        else
                            {
                                _log.Error("Method: HandleDnUpdateEvent, ERROR: queue not found for DN: " + e.DN.Number);
                            }
                        }
                        // Returns for every number that is not an extension, queue or not, before
                        // the extension handling and the UI refresh.
                        return;
                    }
                    bool drecord = await _dataAccess.IsExtensionExists(extensionCls.Number);
                    if (drecord)
                    {
                        // The name is FirstName and LastName joined by a space, with missing parts
                        // taken as empty: FirstName "A" and no LastName give "A ".
                        var name = (extensionCls.FirstName ?? string.Empty) + " " + (extensionCls.LastName ?? string.Empty);

                        await _dataAccess.UpdateAgentName(extensionCls.Number, name);

                        // Queue memberships become a quoted list for DeleteQueueAgentsInfo:
                        // memberships in 800 and 801 give "'800','801'", and no memberships give
                        // an empty string. Entries with no queue number are skipped.
                        List<string> queueList = e.DN.QueueMembership?.Select(s => s?.Queue?.Number ).Where(n => !string.IsNullOrEmpty(n)).ToList() ?? new List<string>();
                        string queuesNumbers = queueList.Count > 0 ? string.Format("'{0}'", string.Join("','", queueList.ToArray())) : string.Empty;
                        await _dataAccess.DeleteQueueAgentsInfo(e.DN.Number, queuesNumbers, e.DN.QueueMembership,departmentId,departmentName);
                    }

                    else
                    {
                        string groupName = String.Empty;

                        // The current profile name picks the status text, using the same
                        // custom-name and out-of-office mapping as HandlePresenceUpdateEvent.
                        string profileName = extensionCls?.CurrentProfile?.Name;

                        if (!string.IsNullOrEmpty(profileName))
                        {

                            if (profileName == "Custom 1")
                            {
                                Parameter? parameter = Task.Run(() => rsClient.GetParameterByName("CUSTOM1NAME")).Result;
                                groupName = parameter?.Value ?? string.Empty;

                            }
                            else if (profileName == "Custom 2")
                            {
                                Parameter? parameter = Task.Run(() => rsClient.GetParameterByName("CUSTOM2NAME")).Result;
                                groupName = parameter?.Value ?? string.Empty;
                            }
                            else
                            {
                                groupName = profileName;
                            }

                        }

                        if (groupName == "Out+of+office" || groupName == "Out of office")
                        {
                            groupName = "Do Not Disturb";
                        }
                        // The colour defaults to #00FF00, and Available, Away and Do Not Disturb
                        // each have a fixed colour. Any other name falls to the default case,
                        // where a Custom 1 profile keeps #00FF00 and a Custom 2 profile gets
                        // #953734. A custom profile reaches the default case unless its configured
                        // name equals one of the three fixed names.
                        string ForeColor = "#00FF00";
                        switch (groupName)
                        {
                            case "Available":
                                ForeColor = "#00FF00";
                                break;
                            case "Away":
                                ForeColor = "#ffff00";
                                break;
                            case "Do Not Disturb":
                                ForeColor = "#953734";
                                break;
                            default:
                                if (profileName == "Custom 1")
                                {
                                    ForeColor = "#00FF00";
                                }
                                if (profileName == "Custom 2")
                                {
                                    ForeColor = "#953734";
                                }
                                break;
                        }



                        var presenceUpdateName = (extensionCls?.FirstName ?? string.Empty) + " " + (extensionCls?.LastName ?? string.Empty);
                        // A new extension without a department is not inserted and no UI refresh
                        // is sent; it also stays out of extensionListInfo.
                        if(string.IsNullOrEmpty(departmentName))
                        {
                            return;
                        }
                        await _dataAccess.InsertAgentInfo(extensionCls.Number, presenceUpdateName, groupName, ForeColor, departmentId, departmentName);
                        // Adding the number to extensionListInfo after the insert makes the
                        // connection handlers treat it as an agent from this point on.
                        if(!extensionListInfo.ContainsKey(extensionCls.Number))
                        {
                            extensionListInfo.TryAdd(extensionCls.Number, extensionCls.FirstName??string.Empty);
                        }else
                        {
                            extensionListInfo.TryUpdate(extensionCls.Number, extensionCls.FirstName ?? string.Empty,
                                extensionListInfo[extensionCls.Number]);
                        }


                    }

                    if (Clients != null)
                    {
                        await this.Clients.All.SendAsync("UpdateWallboardUI", "UpdateCallLogSummaryInfo", "UpdateCallLogSummaryInfo");
                    }

            }
            catch (Exception ex)
            {
                _log.Error("Method: HandleDnUpdateEvent, ERROR: " + ex.Message);
            }
        }
        /// <summary>
        /// Removes a deleted number from whichever lookup maps hold it, deleting the matching agent
        /// or queue data first. A number present in both maps is removed from both; a number in
        /// neither only triggers the UI refresh. Once removed, connection events for that number
        /// are no longer treated as agent or queue traffic.
        /// </summary>
        private async void HandleDnDeleteEvent(object? sender, DnEventArgs? e)
        {
            try
            {
                if (e == null)
                {
                    _log.Error("Method: HandleDnDeleteEvent, ERROR: DnEventArgs is null");
                    return;
                }

                if (e.Action.ToString() != "DELETE")
                {
                    return;
                }


                // A null DN returns quietly, without logging and without a UI refresh.
                if (e.DN == null)
                { 
                    return;
                }
                if (e.Action.ToString() == "DELETE")
                {



                    if (extensionListInfo.ContainsKey(e.DN.Number))
                    {
                       
                        _dataAccess.DeleteAgentInfo(e.DN.Number);
                        extensionListInfo.TryRemove(e.DN.Number, out string? name);
                    }

                    if (queueListInfo.ContainsKey(e.DN.Number))
                    {

                        _dataAccess.DeleteQueueInfo(e.DN.Number);
                        queueListInfo.TryRemove(e.DN.Number, out string? name);
                    }


                    if (Clients != null)
                    {
                        await this.Clients.All.SendAsync("UpdateWallboardUI", "UpdateCallLogSummaryInfo", "UpdateCallLogSummaryInfo");
                    }
                }



            }
            catch (Exception ex)
            {
                _log.Error("Method: HandleDnDeleteEvent, ERROR: " + ex.Message);
            }
        }

        /// <summary>
        /// Syncs one extension group on UPDATE. Names with four or more dashes, and FAVORITES or
        /// __DEFAULT__ groups, are ignored. A group not yet stored is inserted with one AgentStatus
        /// row per member. A stored group has rows for removed members deleted, its name updated,
        /// and rows added for members missing from the wallboard list.
        /// </summary>
        private async void HandleGroupUpdateEvent(object? sender, GroupEventArgs? e)
        {

            try
            {
                if (e == null)
                {
                    _log.Error("Method: HandleGroupUpdateEvent, ERROR: GroupEventArgs is null");
                    return;
                }

                if (e.Action.ToString() == "UPDATE")
                {
                    // Example: "a-b-c-d-e" has four dashes and is skipped, while "a-b-c-d" has
                    // three and is processed.
                    int dashCount = e.Group.Name.Count(x => x == '-');
                    if (Convert.ToInt32(dashCount) >= 4)
                    {
                        return;
                    }
                    if (e.Group.Name.Contains("FAVORITES") || e.Group.Name.Contains("__DEFAULT__"))
                    {
                        return;
                    }
                    var isGrouTable = await _dataAccess.IsGroupExists(e.Group.Id);
                    if (!isGrouTable)
                    {
                        await _dataAccess.InsertGroupData(e.Group.Name, e.Group.Id);
                        if (e.Group.GroupMembers.Count > 0)
                        {
                            for (int i = 0; i < e.Group.GroupMembers.Count; i++)
                            {
                                await _dataAccess.InsertAgentStatus(e.Group.GroupMembers[i].DN.Number, e.Group.Name, e.Group.Id);

                            }
                        }
                    }
                    else
                    {

                        // Members become a quoted list: 101 and 102 give "'101','102'", and a
                        // group with no members gives "''".
                        List<string> groupAgentList = e.Group.GroupMembers.Select(s => s.DN.Number).ToList();
                        var groupAgent = string.Format("'{0}'", string.Join("','", groupAgentList.ToArray()));

                        await _dataAccess.DeleteAgentStatusData(e.Group.Id, groupAgent);
                        await _dataAccess.UpdateAgentStatusData(e.Group.Name, e.Group.Id);
                        List<string> wallboardExtensionGroupList = await _dataAccess.GetWallboardExtensionGroupList(e.Group.Id);

                        // Example: members 101, 102 and 103, with only 101 already listed, insert
                        // rows for 102 and 103.
                        List<string> missingGroupMembers = e.Group.GroupMembers
     .Where(groupMember => !wallboardExtensionGroupList.Contains(groupMember.DN.Number))
     .Select(groupMember => groupMember.DN.Number)
     .ToList();

                        if (missingGroupMembers.Count > 0)
                        {
                            for (int i = 0; i < missingGroupMembers.Count; i++)
                            {
                                await _dataAccess.InsertAgentStatus(missingGroupMembers[i], e.Group.Name, e.Group.Id);

                            }
                        }



                    }
                    // The refresh is sent for both the new-group and existing-group paths, but not
                    // when the group was filtered out above.
                    if (Clients != null)
                    {
                        await this.Clients.All.SendAsync("UpdateWallboardUI", "UpdateQueueLogSummaryInfo", "UpdateQueueLogSummaryInfo");
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error("Method: HandleGroupUpdateEvent, ERROR: " + ex.Message);
            }
        }
        /// <summary>
        /// On DELETE, removes the group's stored data by id and refreshes the UI; any other action
        /// is ignored without a broadcast.
        /// </summary>
        private async void HandleGroupDeleteEvent(object? sender, GroupEventArgs? e)
        {

            try
            {
                if (e == null)
                {
                    _log.Error("Method: HandleGroupDeleteEvent, ERROR: GroupEventArgs is null");
                    return;
                }

                if (e.Action.ToString() == "DELETE")
                {
                    _dataAccess.DeleteGroupData(e.Group.Id);
                    if (Clients != null)
                    {
                        await this.Clients.All.SendAsync("UpdateWallboardUI", "UpdateQueueLogSummaryInfo", "UpdateQueueLogSummaryInfo");
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error("Method: HandleGroupDeleteEvent, ERROR: " + ex.Message);
            }
        }

        //distinct DateTime.UtcNow under concurrent calls.
        static long _monotonicUtcTicks;

        /// <summary>
        /// Returns a UTC time later than any value it returned before in this process, even with
        /// concurrent callers. Each try reads the last ticks, proposes the larger of the clock and
        /// last+1, and publishes that with CompareExchange, trying again if another caller got in
        /// first. Example: last 1000 ticks with the clock still at 1000 gives 1001; a clock at 1500
        /// gives 1500. The connection handlers stamp EventTimeUtc with it, so no two events share a
        /// time.
        /// </summary>
        internal static DateTime MonotonicUtcNow()
        {
            long assumed, proposed;

            do
            {
                assumed = Interlocked.Read(ref _monotonicUtcTicks);

                // DateTime.UtcNow only has 10 microsecond precision.  If we
                // don't have a new time, this will spin for 10 microseconds.
                proposed = Math.Max(DateTime.UtcNow.Ticks, assumed + 1);
            }
            while (Interlocked.CompareExchange(ref _monotonicUtcTicks, proposed, assumed) != assumed);

            return new DateTime(proposed, DateTimeKind.Utc);
        }

        /// <summary>
        /// Turns one inserted connection into up to three queue items, tested independently. A
        /// known agent extension that is Dialing or Ringing gets an INSERT. A known agent that is
        /// Connected and reported IsInCall by the phone system gets an UPDATE. A DN number in
        /// queueListInfo that is Dialing gets a queue INSERT. Connections whose ExternalParty is
        /// cm_barge_in or ROUTER are ignored.
        /// </summary>
        public async void InsertConnectionEvent(PrireDor.Models.Event.ConnectionEventArgs con, bool internalCall)
        {
            bool IsOutboundCall = false;
            string ExternalPartyNumber = string.Empty;
            // The time is taken before any await, so it follows the order in which events reached
            // this method.
            DateTime eventTimeUtc = MonotonicUtcNow();

            try
            {

                if (con.ActiveConnection.ExternalParty != "cm_barge_in" &&
                    con.ActiveConnection.ExternalParty != "ROUTER")
                {

                    string OriginatedBy;
                    OriginatedBy = con.ActiveConnection.OriginatedBy == null ? string.Empty : con.ActiveConnection.OriginatedBy.Number;
                    string extensionNumber = con.ActiveConnection.DN?.Number ?? string.Empty;


                    if (extensionListInfo.ContainsKey(extensionNumber))
                    {
                        if (con.ActiveConnection.Status == ConnectionStatus.Dialing ||
                           con.ActiveConnection.Status == ConnectionStatus.Ringing)
                        {
                            int CallConnectionID = con.ActiveConnection.CallConnectionID;
                            int CallID = con.ActiveConnection.CallID;
                            string DialedNumber = con.ActiveConnection.DialedNumber;
                            string ExternalParty = con.ActiveConnection.ExternalParty == null ? string.Empty : con.ActiveConnection.ExternalParty;
                            string HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                            bool IsInbound = con.ActiveConnection.IsInbound;
                            bool IsOutbound = con.ActiveConnection.IsOutbound;
                            DateTime LastChangeStatus = DateTime.UtcNow;
                            string QueueNumber = string.Empty;
                            // The queue is known only when OriginatedBy is a queue in
                            // queueListInfo; otherwise the item carries an empty queue number.
                            if (!string.IsNullOrEmpty(OriginatedBy))
                            {
                                if (queueListInfo.ContainsKey(OriginatedBy))
                                {
                                    QueueNumber = OriginatedBy;
                                }
                            }

                            if (_mySettings.Mydebug)
                            {
                                _log.Information("InsertEvent:Extension:" + extensionNumber + "Phone Status:" + con.ActiveConnection.Status.ToString() + "  CallConnectionID: " + CallConnectionID.ToString() + " CallID: " + CallID.ToString() + " DialedNumber: " + DialedNumber + " ExternalParty: " + ExternalParty + " HistoryIDOfTheCall: " + HistoryIDOfTheCall + " IsInbound: " + IsInbound.ToString() + " IsOutbound: " + IsOutbound.ToString() + " LastChangeStatus: " + LastChangeStatus.ToString() + " QueueNumber: " + QueueNumber);
                            }

                            CallSummaryInfo callLogSummaryInfo = new CallSummaryInfo();
                            callLogSummaryInfo.EventType = "INSERT";
                            callLogSummaryInfo.Extension = extensionNumber;
                            callLogSummaryInfo.PhoneNumber = con.ActiveConnection.ExternalParty;
                            callLogSummaryInfo.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                            callLogSummaryInfo.isOutboundCall = IsOutbound;
                            callLogSummaryInfo.queueNumber = QueueNumber;
                            callLogSummaryInfo.HCallId = con.ActiveConnection.CallID;
                            callLogSummaryInfo.ConnectionId = con.ActiveConnection.CallConnectionID;
                            callLogSummaryInfo.isInternalCall = internalCall;
                            callLogSummaryInfo.EventTimeUtc = eventTimeUtc;


                            callQueue.Enqueue(callLogSummaryInfo);
                        }

                    }

                    // Connected agents are checked with GetCurrentUserStatus, and only an IsInCall
                    // flag of True produces an item.
                    if (extensionListInfo.ContainsKey(extensionNumber) && con.ActiveConnection.Status == ConnectionStatus.Connected)
                    {

                        bool isInCall = false;
                        var userStatus = await rsClient.GetCurrentUserStatus(extensionNumber);
                        if (userStatus != null)
                        {
                            // Example: a status text containing "IsInCall: True" matches with
                            // group 1 "True", which bool.Parse reads as true. No match, or a null
                            // status, leaves isInCall false.
                            string pattern = @"IsInCall:\s*(True|False)";
                            Match match = Regex.Match(userStatus, pattern, RegexOptions.IgnoreCase);

                            if (match.Success)
                            {
                                isInCall = bool.Parse(match.Groups[1].Value);

                            }
                        }    
                        if (_mySettings.Mydebug)
                        {
                            _log.Information("UpdateConnectionEvent:Extension:" + extensionNumber + "Agent call Status: " + isInCall.ToString() + " Phone Status:" + con.ActiveConnection.Status.ToString() + "  CallConnectionID: " + con.ActiveConnection.CallConnectionID.ToString() + " CallID: " + con.ActiveConnection.CallID.ToString() + " DialedNumber: " + con.ActiveConnection.DialedNumber + " ExternalParty: " + con.ActiveConnection.ExternalParty + " HistoryIDOfTheCall: " + con.ActiveConnection.HistoryIDOfTheCall + " IsInbound: " + con.ActiveConnection.IsInbound.ToString() + " IsOutbound: " + con.ActiveConnection.IsOutbound.ToString() + " LastChangeStatus: " + DateTime.UtcNow.ToString() + " QueueNumber: ");
                        }
                        if (isInCall) 
                        {
                            string QueueNumber = string.Empty;
                            if (!string.IsNullOrEmpty(OriginatedBy))
                            {
                                if (queueListInfo.ContainsKey(OriginatedBy))
                                {
                                    QueueNumber = OriginatedBy;
                                }

                            }

                            string internalParty = (con.ActiveConnection.InternalParty == null ? string.Empty : con.ActiveConnection.InternalParty.Number);

                            bool initialOutboundCall = false;
                            // Outbound flag: a call already marked in queueQCBQueue, or one whose
                            // internal party is QCB (which also records it there), counts as
                            // outbound. Any other call uses IsOutbound.
                            if (queueQCBQueue.ContainsKey(con.ActiveConnection.HistoryIDOfTheCall))
                            {
                                initialOutboundCall = true;
                            }
                            else if (internalParty == "QCB")
                            {
                                initialOutboundCall = true;
                                if (!queueQCBQueue.ContainsKey(con.ActiveConnection.HistoryIDOfTheCall))
                                {
                                    queueQCBQueue.TryAdd(con.ActiveConnection.HistoryIDOfTheCall, con.ActiveConnection.DN.Number);


                                }

                            }
                            else
                            {
                                initialOutboundCall = con.ActiveConnection.IsOutbound;
                            }

                            string PhoneNumber = con.ActiveConnection.ExternalParty;

                            CallSummaryInfo callLogSummaryInfo = new CallSummaryInfo();
                            callLogSummaryInfo.EventType = "UPDATE";
                            callLogSummaryInfo.Extension = extensionNumber;
                            //short ExternalParty in case of connection reconfigure event
                            if (PhoneNumber?.Length <= 5 && con.ActiveConnection.InternalParty == null && con.ActiveConnection.OtherCallParties != null)
                            {

                                // A phone number of five characters or fewer with no internal
                                // party is replaced by the ExternalParty of the first connected
                                // leg of the same call: "12345" is swapped, while "123456" is
                                // kept. A null number fails the length test and stays null.
                                var otherLegs = con.ActiveConnection.OtherCallParties.Where(a => a.HistoryIDOfTheCall == con.ActiveConnection.HistoryIDOfTheCall).Where(a => a.Status == ConnectionStatus.Connected).ToList();
                                if (otherLegs != null && otherLegs.Count() > 0)
                                {
                                    PhoneNumber = otherLegs[0].ExternalParty;
                                }
                            }
                            var agentName = string.Empty;
                            if (extensionListInfo.TryGetValue(extensionNumber, out string? agentExtName))
                            {
                                agentName = agentExtName;
                            }

                            callLogSummaryInfo.AgentName = agentName;
                            callLogSummaryInfo.PhoneNumber = PhoneNumber;
                            callLogSummaryInfo.HCallId = con.ActiveConnection.ID;
                            callLogSummaryInfo.ConnectionId = con.ActiveConnection.CallConnectionID;
                            callLogSummaryInfo.isOutboundCall = initialOutboundCall;
                            callLogSummaryInfo.isInternalCall = internalCall;
                            callLogSummaryInfo.queueNumber = QueueNumber;
                            callLogSummaryInfo.isTransfer = false;
                            callLogSummaryInfo.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                            callLogSummaryInfo.EventTimeUtc = eventTimeUtc;

                            callQueue.Enqueue(callLogSummaryInfo);

                        }

                    }

                    //Queue call
                    if (queueListInfo.ContainsKey(extensionNumber))
                    {
                        // Queue legs arrive with the queue number as their DN. Only the Dialing
                        // state records a new queue call, and it has no extension yet.
                        if (con.ActiveConnection.Status == ConnectionStatus.Dialing)
                        {

                            QueueSummaryInfo queueLogSummary = new QueueSummaryInfo();
                            queueLogSummary.EventType = "INSERT";
                            queueLogSummary.Extension = string.Empty;
                            queueLogSummary.PhoneNumber = con.ActiveConnection.ExternalParty;
                            queueLogSummary.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                            queueLogSummary.QueueNumber = extensionNumber;


                            queueCallsQueue.Enqueue(queueLogSummary);
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                _log.Error("Method: UpdateConnectionEvent, ERROR: " + ex.Message);
            }
        }
        /// <summary>
        /// Handles a changed connection. cm_barge_in parties and the ROUTER number are ignored. A
        /// number containing SP that is a park extension enqueues a DELETE for that number and
        /// stops; any other SP number is replaced by the first connected Extension-type party on
        /// the same call. A known agent that is Connected then gets an UPDATE when IsInCall is
        /// reported, or an AnsweredCalls item when it is not in a call but the connection is
        /// outbound.
        /// </summary>
        public async void UpdateConnectionEvent(PrireDor.Models.Event.ConnectionEventArgs con, bool internalCall)
        {

            DateTime eventTimeUtc = MonotonicUtcNow();

            try
            {

                if (con.ActiveConnection.ExternalParty != "cm_barge_in")
                {

                if (con.ActiveConnection.DN?.Number != "ROUTER")
                {
                    string OriginatedBy;
                    OriginatedBy = con.ActiveConnection.OriginatedBy == null ? string.Empty : con.ActiveConnection.OriginatedBy.Number;

                    string extensionNumber = con.ActiveConnection.DN?.Number ?? string.Empty;

                    // Contains is case-sensitive here, so only upper-case SP takes this branch.
                    if (extensionNumber.Contains("SP"))
                    {
                        if (con.ActiveConnection.DN.ActualTypeName == "TCX.Configuration.Interop.Wparkextension")
                        {

                            if (_mySettings.Mydebug)
                            {
                                _log.Information("UpdateConnectionEvent:Park Extension:" + extensionNumber + "Park call Status: True Phone Status:" + con.ActiveConnection.Status.ToString() + "  CallConnectionID: " + con.ActiveConnection.CallConnectionID.ToString() + " CallID: " + con.ActiveConnection.CallID.ToString() + " DialedNumber: " + con.ActiveConnection.DialedNumber + " ExternalParty: " + con.ActiveConnection.ExternalParty + " HistoryIDOfTheCall: " + con.ActiveConnection.HistoryIDOfTheCall + " IsInbound: " + con.ActiveConnection.IsInbound.ToString() + " IsOutbound: " + con.ActiveConnection.IsOutbound.ToString() + " LastChangeStatus: " + DateTime.UtcNow.ToString());
                            }

                            CallSummaryInfo callLogSummaryInfo = new CallSummaryInfo();
                            callLogSummaryInfo.EventType = "DELETE";
                            callLogSummaryInfo.Extension = extensionNumber;
                            callLogSummaryInfo.PhoneNumber = con.ActiveConnection.ExternalParty;
                            callLogSummaryInfo.HCallId = con.ActiveConnection.ID;
                            callLogSummaryInfo.ConnectionId = con.ActiveConnection.CallConnectionID;
                            callLogSummaryInfo.isOutboundCall = con.ActiveConnection.IsOutbound;
                            callLogSummaryInfo.isInternalCall = internalCall;
                            callLogSummaryInfo.queueNumber = string.Empty;
                            callLogSummaryInfo.isTransfer = false;
                            callLogSummaryInfo.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                            callLogSummaryInfo.EventTimeUtc = eventTimeUtc;
                            callQueue.Enqueue(callLogSummaryInfo);
                            return;
                        }
                        if (con.ActiveConnection.OtherCallParties != null)
                        {
                            if (con.ActiveConnection.OtherCallParties.Count > 0)
                            {
                                // The first connected leg of this call whose DN type is Extension
                                // becomes the agent the update is recorded against.
                                var agentExtension = con.ActiveConnection.OtherCallParties
                                    .Where(a => a.HistoryIDOfTheCall == con.ActiveConnection.HistoryIDOfTheCall)
                                    .Where(a => a.DN.ActualTypeName == "Extension")
                                    .Where(a => a.Status == ConnectionStatus.Connected).ToList();
                                if (agentExtension != null && agentExtension.Count() > 0)
                                {
                                    extensionNumber = agentExtension[0].DN.Number;

                                }
                            }
                        }
                    }



                    if (extensionListInfo.ContainsKey(extensionNumber) && con.ActiveConnection.Status == ConnectionStatus.Connected)
                    {


                        bool isInCall = false;
                        var userStatus = await rsClient.GetCurrentUserStatus(extensionNumber);
                        // Unlike the insert and delete paths, an empty status string is skipped
                        // here as well as null; in both cases isInCall stays false.
                        if (!string.IsNullOrEmpty(userStatus))
                        {
                            string pattern = @"IsInCall:\s*(True|False)";
                            Match match = Regex.Match(userStatus, pattern, RegexOptions.IgnoreCase);

                            if (match.Success)
                            {
                                isInCall = bool.Parse(match.Groups[1].Value);

                            }
                        }
                        if(_mySettings.Mydebug)
                        {
                            _log.Information("UpdateConnectionEvent:Extension:" + extensionNumber + "Agent call Status:" + isInCall.ToString() + " Phone Status:" + con.ActiveConnection.Status.ToString() + "  CallConnectionID: " + con.ActiveConnection.CallConnectionID.ToString() + " CallID: " + con.ActiveConnection.CallID.ToString() + " DialedNumber: " + con.ActiveConnection.DialedNumber + " ExternalParty: " + con.ActiveConnection.ExternalParty + " HistoryIDOfTheCall: " + con.ActiveConnection.HistoryIDOfTheCall + " IsInbound: " + con.ActiveConnection.IsInbound.ToString() + " IsOutbound: " + con.ActiveConnection.IsOutbound.ToString() + " LastChangeStatus: " + DateTime.UtcNow.ToString() + " QueueNumber: ");
                        }
                        if (isInCall)
                        {
                            if (_mySettings.Mydebug)
                            {
                                _log.Information("UpdateConnectionEvent:Extension:" + extensionNumber + "Agent call Status:True Phone Status:" + con.ActiveConnection.Status.ToString() + "  CallConnectionID: " + con.ActiveConnection.CallConnectionID.ToString() + " CallID: " + con.ActiveConnection.CallID.ToString() + " DialedNumber: " + con.ActiveConnection.DialedNumber + " ExternalParty: " + con.ActiveConnection.ExternalParty + " HistoryIDOfTheCall: " + con.ActiveConnection.HistoryIDOfTheCall + " IsInbound: " + con.ActiveConnection.IsInbound.ToString() + " IsOutbound: " + con.ActiveConnection.IsOutbound.ToString() + " LastChangeStatus: " + DateTime.UtcNow.ToString() + " QueueNumber: ");
                            }
                            string QueueNumber = string.Empty;
                            if (!string.IsNullOrEmpty(OriginatedBy))
                            {
                                if (queueListInfo.ContainsKey(OriginatedBy))
                                {
                                    QueueNumber = OriginatedBy;
                                }

                            }

                            string internalParty = (con.ActiveConnection.InternalParty == null ? string.Empty : con.ActiveConnection.InternalParty.Number);

                            bool initialOutboundCall = false;
                            if (queueQCBQueue.ContainsKey(con.ActiveConnection.HistoryIDOfTheCall))
                            {
                                initialOutboundCall = true;
                            }
                            else if (internalParty == "QCB")
                            {
                                initialOutboundCall = true;
                                if (!queueQCBQueue.ContainsKey(con.ActiveConnection.HistoryIDOfTheCall))
                                {
                                    queueQCBQueue.TryAdd(con.ActiveConnection.HistoryIDOfTheCall, con.ActiveConnection.DN.Number);


                                }

                            }
                            else
                            {
                                initialOutboundCall = con.ActiveConnection.IsOutbound;
                            }

                            string PhoneNumber = con.ActiveConnection.ExternalParty;

                            CallSummaryInfo callLogSummaryInfo = new CallSummaryInfo();
                            callLogSummaryInfo.EventType = "UPDATE";
                            callLogSummaryInfo.Extension = extensionNumber;
                            //short ExternalParty in case of connection reconfigure event
                            if (PhoneNumber?.Length <= 5 && con.ActiveConnection.InternalParty == null && con.ActiveConnection.OtherCallParties != null)
                            {

                                var otherLegs = con.ActiveConnection.OtherCallParties.Where(a => a.HistoryIDOfTheCall == con.ActiveConnection.HistoryIDOfTheCall).Where(a => a.Status == ConnectionStatus.Connected).ToList();
                                if (otherLegs != null && otherLegs.Count() > 0)
                                {
                                    PhoneNumber = otherLegs[0].ExternalParty;
                                }
                            }
                            var agentName = string.Empty;
                            if (extensionListInfo.TryGetValue(extensionNumber, out string? agentExtName))
                            {
                                agentName = agentExtName;
                            }

                            callLogSummaryInfo.AgentName = agentName;
                            callLogSummaryInfo.PhoneNumber = PhoneNumber;
                            callLogSummaryInfo.HCallId = con.ActiveConnection.ID;
                            callLogSummaryInfo.ConnectionId = con.ActiveConnection.CallConnectionID;
                            callLogSummaryInfo.isOutboundCall = initialOutboundCall;
                            callLogSummaryInfo.isInternalCall = internalCall;
                            callLogSummaryInfo.queueNumber = QueueNumber;
                            callLogSummaryInfo.isTransfer = false;
                            callLogSummaryInfo.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                            callLogSummaryInfo.EventTimeUtc = eventTimeUtc;

                            callQueue.Enqueue(callLogSummaryInfo);

                        }
                        else 
                        {
                            // AnsweredCalls items only trigger a UI refresh in
                            // UpdateCallLogSummaryInfo; no phone status is written for them.
                            if (con.ActiveConnection.IsOutbound)
                            {
                                string PhoneNumber = con.ActiveConnection.ExternalParty;
                                CallSummaryInfo callLogSummaryInfo = new CallSummaryInfo();
                                callLogSummaryInfo.EventType = "AnsweredCalls";
                                callLogSummaryInfo.Extension = extensionNumber;
                                callLogSummaryInfo.PhoneNumber = PhoneNumber;
                                callLogSummaryInfo.HCallId = con.ActiveConnection.ID;
                                callLogSummaryInfo.ConnectionId = con.ActiveConnection.CallConnectionID;
                                callLogSummaryInfo.isOutboundCall = con.ActiveConnection.IsOutbound;
                                callLogSummaryInfo.isInternalCall = internalCall;
                                callLogSummaryInfo.queueNumber = string.Empty;
                                callLogSummaryInfo.isTransfer = false;
                                callLogSummaryInfo.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                                callLogSummaryInfo.EventTimeUtc = eventTimeUtc;
                                callQueue.Enqueue(callLogSummaryInfo);
                            }
                        }
                    }

                }
            }
            }
            catch (Exception ex)
            {
                _log.Error("Method: UpdateConnectionEvent, ERROR: " + ex.Message);
            }
        }
        /// <summary>
        /// Handles a removed connection with three independent checks. For a known agent that was
        /// Connected, or Dialing or Ringing, a DELETE is enqueued when the phone system no longer
        /// reports the agent in a call, or when it does but none of the agent's connected
        /// connections share this history id. For a queue DN, a queue DELETE is enqueued when the
        /// connected agent on the call is no longer in a call; a call DELETE plus a queue DELETE
        /// follow when the call has no internal party and an ExternalParty longer than five
        /// characters.
        /// </summary>
        public async void DeleteConnectionEvent(PrireDor.Models.Event.ConnectionEventArgs con)
        {

            DateTime eventTimeUtc = MonotonicUtcNow();

            try
            {


                if (con.ActiveConnection.ExternalParty != "cm_barge_in" && con.ActiveConnection.ExternalParty != "ROUTER")
                {



                    string OriginatedBy = con.ActiveConnection.OriginatedBy == null ? string.Empty : con.ActiveConnection.OriginatedBy.Number;

                    string extensionNumber = con.ActiveConnection.DN?.Number ?? string.Empty;




                    // Connected case: if the agent is not in a call, this call is over for them;
                    // if they are in a call, the list of live connections decides whether it is
                    // this call.
                    if (extensionListInfo.ContainsKey(extensionNumber) && con.ActiveConnection.Status == ConnectionStatus.Connected)
                    {
                        bool isInCall = false;
                        var userStatus = await rsClient.GetCurrentUserStatus(extensionNumber);

                        if (userStatus != null)
                        {
                            string pattern = @"IsInCall:\s*(True|False)";
                            Match match = Regex.Match(userStatus, pattern, RegexOptions.IgnoreCase);

                            if (match.Success)
                            {
                                isInCall = bool.Parse(match.Groups[1].Value);
                            }
                            if (_mySettings.Mydebug)
                            {
                                _log.Information($"Delete event: for extension: {con.ActiveConnection.DN.Number} isInCall: {isInCall}, userStatus: {userStatus} and match.Success: {match.Success}");
                            }
                        }
                        if (!isInCall)
                        {
                            CallSummaryInfo callLogSummaryInfo = new CallSummaryInfo();
                            callLogSummaryInfo.EventType = "DELETE";
                            callLogSummaryInfo.Extension = extensionNumber;
                            callLogSummaryInfo.PhoneNumber = con.ActiveConnection.ExternalParty;
                            callLogSummaryInfo.HCallId = con.ActiveConnection.ID;
                            callLogSummaryInfo.ConnectionId = con.ActiveConnection.CallConnectionID;
                            callLogSummaryInfo.isOutboundCall = con.ActiveConnection.IsOutbound;
                            callLogSummaryInfo.isInternalCall = false;
                            // OriginatedBy is empty rather than null when absent, so a missing
                            // origin simply finds no queue.
                            callLogSummaryInfo.queueNumber = queueListInfo.ContainsKey(OriginatedBy) ? OriginatedBy : string.Empty;
                            callLogSummaryInfo.isTransfer = false;
                            callLogSummaryInfo.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                            callLogSummaryInfo.EventTimeUtc = eventTimeUtc;
                            callQueue.Enqueue(callLogSummaryInfo);

                            // A call that came from a queue also closes the queue's record for it.
                            if (queueListInfo.ContainsKey(OriginatedBy))
                            {

                                QueueSummaryInfo queueLogSummary = new QueueSummaryInfo();
                                queueLogSummary.EventType = "DELETE";
                                queueLogSummary.QueueNumber = OriginatedBy;
                                queueLogSummary.PhoneNumber = con.ActiveConnection.ExternalParty;
                                queueLogSummary.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                                queueCallsQueue.Enqueue(queueLogSummary);
                            }

                            // Removing the QCB entry here ends the outbound marking for this call
                            // id. The in-call branch below leaves the entry in place.
                            if (queueQCBQueue.ContainsKey(con.ActiveConnection.HistoryIDOfTheCall))
                            {
                                queueQCBQueue.TryRemove(con.ActiveConnection.HistoryIDOfTheCall, out string? queueNumber);
                            }
                        }
                        else
                        {
                            // The agent is still in a call: a DELETE is sent only if none of the
                            // agent's connected connections carry this history id. This branch
                            // updates neither the queue record nor the QCB entry.
                            List<ActiveConnection> ActiveConnectionList = await rsClient.GetActiveConnectionsByNumber(extensionNumber, ConnectionStatus.Connected, 1);

                            var activeConnection = ActiveConnectionList.Where(x => x.HistoryIDOfTheCall == con.ActiveConnection.HistoryIDOfTheCall).FirstOrDefault();
                            if (activeConnection == null)
                            {
                                CallSummaryInfo callLogSummaryInfo = new CallSummaryInfo();
                                callLogSummaryInfo.EventType = "DELETE";
                                callLogSummaryInfo.Extension = con.ActiveConnection.DN.Number;
                                callLogSummaryInfo.PhoneNumber = con.ActiveConnection.ExternalParty;
                                callLogSummaryInfo.HCallId = con.ActiveConnection.ID;
                                callLogSummaryInfo.ConnectionId = con.ActiveConnection.CallConnectionID;
                                callLogSummaryInfo.isOutboundCall = con.ActiveConnection.IsOutbound;
                                callLogSummaryInfo.isInternalCall = false;
                                callLogSummaryInfo.queueNumber = queueListInfo.ContainsKey(OriginatedBy) ? OriginatedBy : string.Empty;
                                callLogSummaryInfo.isTransfer = false;
                                callLogSummaryInfo.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                                callLogSummaryInfo.EventTimeUtc = eventTimeUtc;
                                callQueue.Enqueue(callLogSummaryInfo);
                            }
                        }

                    }

                    if (extensionListInfo.ContainsKey(extensionNumber))
                    {

                        // Dialing or Ringing agent legs use the same in-call test, with an empty
                        // queue number and no queue-record update.
                        if (con.ActiveConnection.Status == ConnectionStatus.Dialing ||
                           con.ActiveConnection.Status == ConnectionStatus.Ringing)
                        {
                            bool isInCall = false;
                            var userStatus = await rsClient.GetCurrentUserStatus(extensionNumber);

                            if (userStatus != null)
                            {
                                string pattern = @"IsInCall:\s*(True|False)";
                                Match match = Regex.Match(userStatus, pattern, RegexOptions.IgnoreCase);

                                if (match.Success)
                                {
                                    isInCall = bool.Parse(match.Groups[1].Value);
                                }
                                if (_mySettings.Mydebug)
                                {
                                    _log.Information($"Delete event: for extension: {con.ActiveConnection.DN.Number} isInCall: {isInCall}, userStatus: {userStatus} and match.Success: {match.Success}");
                                }
                            }
                            if (!isInCall)
                            {
                                CallSummaryInfo callLogSummaryInfo = new CallSummaryInfo();
                                callLogSummaryInfo.EventType = "DELETE";
                                callLogSummaryInfo.Extension = extensionNumber;
                                callLogSummaryInfo.PhoneNumber = con.ActiveConnection.ExternalParty;
                                callLogSummaryInfo.HCallId = con.ActiveConnection.ID;
                                callLogSummaryInfo.ConnectionId = con.ActiveConnection.CallConnectionID;
                                callLogSummaryInfo.isOutboundCall = con.ActiveConnection.IsOutbound;
                                callLogSummaryInfo.isInternalCall = false;
                                callLogSummaryInfo.queueNumber = string.Empty;
                                callLogSummaryInfo.isTransfer = false;
                                callLogSummaryInfo.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                                callLogSummaryInfo.EventTimeUtc = eventTimeUtc;
                                callQueue.Enqueue(callLogSummaryInfo);
                                if (queueQCBQueue.ContainsKey(con.ActiveConnection.HistoryIDOfTheCall))
                                {
                                    queueQCBQueue.TryRemove(con.ActiveConnection.HistoryIDOfTheCall, out string? queueNumber);
                                }
                            }
                            else
                            {
                                List<ActiveConnection> ActiveConnectionList = await rsClient.GetActiveConnectionsByNumber(extensionNumber, ConnectionStatus.Connected, 1);

                                var activeConnection = ActiveConnectionList.Where(x => x.HistoryIDOfTheCall == con.ActiveConnection.HistoryIDOfTheCall).FirstOrDefault();
                                if (activeConnection == null)
                                {
                                    CallSummaryInfo callLogSummaryInfo = new CallSummaryInfo();
                                    callLogSummaryInfo.EventType = "DELETE";
                                    callLogSummaryInfo.Extension = con.ActiveConnection.DN.Number;
                                    callLogSummaryInfo.PhoneNumber = con.ActiveConnection.ExternalParty;
                                    callLogSummaryInfo.HCallId = con.ActiveConnection.ID;
                                    callLogSummaryInfo.ConnectionId = con.ActiveConnection.CallConnectionID;
                                    callLogSummaryInfo.isOutboundCall = con.ActiveConnection.IsOutbound;
                                    callLogSummaryInfo.isInternalCall = false;
                                    callLogSummaryInfo.queueNumber = string.Empty;
                                    callLogSummaryInfo.isTransfer = false;
                                    callLogSummaryInfo.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                                    callLogSummaryInfo.EventTimeUtc = eventTimeUtc;
                                    callQueue.Enqueue(callLogSummaryInfo);
                                }
                            }

                        }

                    }

                    // Queue DN: the queue call is closed once its connected agent is no longer in
                    // a call.
                    if (queueListInfo.ContainsKey(extensionNumber))
                    {

                        if (con.ActiveConnection.OtherCallParties != null)
                        {

                            var agentExtension = con.ActiveConnection.OtherCallParties.Where(a => a.HistoryIDOfTheCall == con.ActiveConnection.HistoryIDOfTheCall && a.DN.ActualTypeName == "Extension").Where(a => a.Status == ConnectionStatus.Connected).ToList();
                            if (agentExtension!=null && agentExtension.Count()>0)
                            {
                                string agentExtensionnumber = agentExtension[0].DN.Number;
                                if (extensionListInfo.ContainsKey(agentExtensionnumber))
                                {

                                    bool isInCall = false;
                                    var userStatus = await rsClient.GetCurrentUserStatus(agentExtensionnumber);

                                    if (userStatus != null)
                                    {
                                        string pattern = @"IsInCall:\s*(True|False)";
                                        Match match = Regex.Match(userStatus, pattern, RegexOptions.IgnoreCase);

                                        if (match.Success)
                                        {
                                            isInCall = bool.Parse(match.Groups[1].Value);
                                        }
                                        if (_mySettings.Mydebug)
                                        {
                                            _log.Information($"Delete event: for extension: {con.ActiveConnection.DN.Number} isInCall: {isInCall}, userStatus: {userStatus} and match.Success: {match.Success}");
                                        }
                                    }
                                    if (!isInCall)
                                    {
                                        QueueSummaryInfo queueLogSummary = new QueueSummaryInfo();
                                        queueLogSummary.EventType = "DELETE";
                                        queueLogSummary.QueueNumber = extensionNumber;
                                        queueLogSummary.PhoneNumber = con.ActiveConnection.ExternalParty;
                                        queueLogSummary.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                                        queueCallsQueue.Enqueue(queueLogSummary);

                                    }
                                }
                            }
                            

                            

                        }
                        

                      
                        // Example: a seven-digit ExternalParty passes, while "12345" does not. The
                        // call DELETE carries the queue number as its extension, and the QCB entry
                        // for the call is dropped.
                        if (con.ActiveConnection.InternalParty == null && con.ActiveConnection.ExternalParty.Length > 5)
                        {
                            CallSummaryInfo callLogSummaryInfo = new CallSummaryInfo();
                            callLogSummaryInfo.EventType = "DELETE";
                            callLogSummaryInfo.Extension = extensionNumber;
                            callLogSummaryInfo.PhoneNumber = con.ActiveConnection.ExternalParty;
                            callLogSummaryInfo.HCallId = con.ActiveConnection.ID;
                            callLogSummaryInfo.ConnectionId = con.ActiveConnection.CallConnectionID;
                            callLogSummaryInfo.isOutboundCall = con.ActiveConnection.IsOutbound;
                            callLogSummaryInfo.isInternalCall = false;
                            callLogSummaryInfo.queueNumber = string.Empty;
                            callLogSummaryInfo.isTransfer = false;
                            callLogSummaryInfo.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                            callLogSummaryInfo.EventTimeUtc = eventTimeUtc;
                            callQueue.Enqueue(callLogSummaryInfo);

                            QueueSummaryInfo queueLogSummary = new QueueSummaryInfo();
                            queueLogSummary.EventType = "DELETE";
                            queueLogSummary.QueueNumber = extensionNumber;
                            queueLogSummary.PhoneNumber = con.ActiveConnection.ExternalParty;
                            queueLogSummary.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                            queueCallsQueue.Enqueue(queueLogSummary);

                            if (queueQCBQueue.ContainsKey(con.ActiveConnection.HistoryIDOfTheCall))
                            {
                                queueQCBQueue.TryRemove(con.ActiveConnection.HistoryIDOfTheCall, out string? queueNumber);
                            }

                        }
                    }


                }
            }
            catch (Exception ex)
            {
                _log.Error("Method DeleteConnectionEvent: Error:" + ex.Message);
            }
        }

        /*****************************************
      * OLD CONNECTION EVENTS
      * ***************************************/

        public async void InsertConnectionEvent_old(PrireDor.Models.Event.ConnectionEventArgs con, bool internalCall)
        {
            // Handles an inserted connection using its AttachedData. A Queue-type DN records a
            // queue INSERT. For a known agent extension it records INSERT and UPDATE items, queue
            // UPDATEs and Transfer items, taking queue numbers from the requested-target-id value
            // and deciding transfers from onbehlfof values on this or other legs.
            bool IsOutboundCall = false;
            string ExternalPartyNumber = string.Empty;

            try
            {

                if ((con == null) || (con.ActiveConnection.DN == null))
                {
                    return;
                }

                if (con.ActiveConnection.ExternalParty != "cm_barge_in")
                {

                    string extensionNumber = con.ActiveConnection.DN?.Number ?? string.Empty;


                    if (con.ActiveConnection.ExternalParty == "MakeCall" & IsOutboundCall
                        && con.ActiveConnection.Status == ConnectionStatus.Connected
                    )
                    {
                        IsOutboundCall = true;
                    }
                    else
                    {
                        IsOutboundCall = con.ActiveConnection.IsOutbound;
                        ExternalPartyNumber = con.ActiveConnection.ExternalParty;
                    }

                    if (con.ActiveConnection.DN.ActualTypeName == "Queue")
                    {

                        QueueSummaryInfo queueLogSummary = new QueueSummaryInfo();
                        queueLogSummary.EventType = "INSERT";
                        queueLogSummary.Extension = con.ActiveConnection.DN.Number;
                        queueLogSummary.PhoneNumber = con.ActiveConnection.ExternalParty;
                        queueLogSummary.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                        queueLogSummary.QueueNumber = con.ActiveConnection.DN.Number;
                        queueCallsQueue.Enqueue(queueLogSummary);
                    }

                    if (extensionListInfo.ContainsKey(extensionNumber))
                    {

                        // Insert Call
                        if (con.ActiveConnection.ExternalParty != "MakeCall")
                        {
                            if (con.ActiveConnection.Status == ConnectionStatus.Connected)
                            {
                                string QueueNumber = string.Empty;
                                if (con.ActiveConnection.AttachedData.ContainsKey("requested-target-id"))
                                {
                                    var queueMemberInstanceBeingCalledID = con.ActiveConnection.AttachedData["requested-target-id"].ToString();
                                    // The queue number is the part of requested-target-id before
                                    // the first dot, so "800.3" gives "800". A value with no dot
                                    // makes IndexOf return -1, and Substring then throws; the
                                    // catch logs it.
                                    int _index = queueMemberInstanceBeingCalledID.IndexOf('.');
                                    QueueNumber = queueMemberInstanceBeingCalledID.Substring(0, _index);
                                }

                                if (!IsOutboundCall)
                                {



                                    CallSummaryInfo callLogSummaryInfo = new CallSummaryInfo();
                                    callLogSummaryInfo.EventType = "UPDATE";
                                    callLogSummaryInfo.queueNumber = QueueNumber;
                                    callLogSummaryInfo.Extension = con.ActiveConnection.DN.Number;

                                    if (ExternalPartyNumber?.Length <= 5 && con.ActiveConnection.InternalParty == null && con.ActiveConnection.OtherCallParties != null)
                                    {

                                        var otherLegs = con.ActiveConnection.OtherCallParties.Where(a => a.HistoryIDOfTheCall == con.ActiveConnection.HistoryIDOfTheCall).Where(a => a.Status == ConnectionStatus.Connected).ToList();
                                        if (otherLegs != null && otherLegs.Count() > 0)
                                        {
                                            ExternalPartyNumber = otherLegs[0].ExternalParty;
                                        }
                                    }
                                    string agentName=string.Empty;
                                    if (extensionListInfo.TryGetValue(con.ActiveConnection.DN.Number,out string? agentExtName))
                                    {
                                        agentName= agentExtName;
                                    }

                                    callLogSummaryInfo.AgentName = agentName;
                                    callLogSummaryInfo.PhoneNumber = ExternalPartyNumber;
                                    callLogSummaryInfo.HCallId = con.ActiveConnection.ID;
                                    callLogSummaryInfo.ConnectionId = con.ActiveConnection.CallConnectionID;
                                    callLogSummaryInfo.isOutboundCall = IsOutboundCall;
                                    callLogSummaryInfo.isInternalCall = internalCall;
                                    callLogSummaryInfo.ConnectionId = con.ActiveConnection.CallConnectionID;
                                    callLogSummaryInfo.isTransfer = false;
                                    callLogSummaryInfo.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                                    callQueue.Enqueue(callLogSummaryInfo);

                                }
                                else if (con.ActiveConnection.DialedNumber != null && con.ActiveConnection.InternalParty != null)
                                {
                                    CallSummaryInfo callLogSummaryInfo = new CallSummaryInfo();
                                    callLogSummaryInfo.EventType = "UPDATE";
                                    callLogSummaryInfo.queueNumber = QueueNumber;
                                    callLogSummaryInfo.Extension = con.ActiveConnection.DN.Number;
                                    callLogSummaryInfo.PhoneNumber = ExternalPartyNumber;
                                    callLogSummaryInfo.HCallId = con.ActiveConnection.ID;
                                    callLogSummaryInfo.ConnectionId = con.ActiveConnection.CallConnectionID;
                                    callLogSummaryInfo.isOutboundCall = IsOutboundCall;
                                    callLogSummaryInfo.isInternalCall = internalCall;
                                    callLogSummaryInfo.ConnectionId = con.ActiveConnection.CallConnectionID;
                                    callLogSummaryInfo.isTransfer = false;
                                    callLogSummaryInfo.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                                    callQueue.Enqueue(callLogSummaryInfo);
                                }

                            }
                        }


                        // A leg without an onbehlfof key, but with requested-target-id and a
                        // prevLeg other than "0", is recorded as a queue UPDATE.
                        if (!con.ActiveConnection.AttachedData.ContainsKey("onbehlfof"))
                        {

                            if (con.ActiveConnection.AttachedData.ContainsKey("requested-target-id"))
                            {
                                var queueMemberInstanceBeingCalledID = con.ActiveConnection.AttachedData["requested-target-id"].ToString();
                                int _index = queueMemberInstanceBeingCalledID.IndexOf('.');
                                var queueNumber = queueMemberInstanceBeingCalledID.Substring(0, _index);
                                if (con.ActiveConnection.AttachedData.ContainsKey("prevLeg") && con.ActiveConnection.AttachedData["prevLeg"].ToString() != "0")
                                {
                                   
                                    QueueSummaryInfo queueLogSummary = new QueueSummaryInfo();
                                    queueLogSummary.EventType = "UPDATE";
                                    queueLogSummary.PhoneNumber = ExternalPartyNumber;
                                    queueLogSummary.QueueNumber = queueNumber;
                                    queueLogSummary.Extension = con.ActiveConnection.DN.Number;
                                    queueLogSummary.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                                    queueCallsQueue.Enqueue(queueLogSummary);
                                }
                            }


                        }

                        // Every Extension-type DN gets an INSERT item, whatever its status, with
                        // isTransfer false.
                        if (con.ActiveConnection.DN.ActualTypeName == "Extension")
                        {
                            string QueueNumber = string.Empty;
                            if (con.ActiveConnection.AttachedData.ContainsKey("requested-target-id"))
                            {
                                var queueMemberInstanceBeingCalledID = con.ActiveConnection.AttachedData["requested-target-id"].ToString();
                                int _index = queueMemberInstanceBeingCalledID.IndexOf('.');
                                QueueNumber = queueMemberInstanceBeingCalledID.Substring(0, _index);
                            }
                            
                            bool IsInboundCall = false;

                            CallSummaryInfo callLogSummaryInfo = new CallSummaryInfo();
                            callLogSummaryInfo.EventType = "INSERT";
                            callLogSummaryInfo.Extension = con.ActiveConnection.DN.Number;
                            callLogSummaryInfo.PhoneNumber = ExternalPartyNumber;
                            callLogSummaryInfo.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                            callLogSummaryInfo.HCallId = con.ActiveConnection.ID;
                            callLogSummaryInfo.ConnectionId = con.ActiveConnection.CallConnectionID;
                            callLogSummaryInfo.queueNumber = QueueNumber;
                        
                            callLogSummaryInfo.ConnectionId = con.ActiveConnection.CallConnectionID;
                            callLogSummaryInfo.isOutboundCall = IsOutboundCall;
                            callLogSummaryInfo.isInternalCall = internalCall;
                            callLogSummaryInfo.isTransfer = IsInboundCall;
                            callQueue.Enqueue(callLogSummaryInfo);

                        }

                        // Connected legs: work out whether the call is being handled on behalf of
                        // another extension. If it is, a DELETE for that extension (AssignedBy) is
                        // enqueued, and the method stops when AssignedBy is this DN or the
                        // external party itself.
                        if (con.ActiveConnection.Status == ConnectionStatus.Connected)
                        {
                            string queueNumber = string.Empty;
                            if (con.ActiveConnection.AttachedData.ContainsKey("requested-target-id"))
                            {
                                var queueMemberInstanceBeingCalledID = con.ActiveConnection.AttachedData["requested-target-id"].ToString();
                                int _index = queueMemberInstanceBeingCalledID.IndexOf('.');
                                queueNumber = queueMemberInstanceBeingCalledID.Substring(0, _index);

                                QueueSummaryInfo queueLogSummary = new QueueSummaryInfo();
                                queueLogSummary.EventType = "UPDATE";
                                queueLogSummary.PhoneNumber = ExternalPartyNumber;
                                queueLogSummary.QueueNumber = queueNumber;
                                queueLogSummary.Extension = con.ActiveConnection.DN.Number;
                                queueLogSummary.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;

                                queueCallsQueue.Enqueue(queueLogSummary);
                            }

                            bool isCallTransferred = false;
                            bool isConnected = true;
                            string AssignedBy = string.Empty;
                            if (!con.ActiveConnection.AttachedData.ContainsKey("onbehlfof"))
                            {

                                if (con.ActiveConnection.OtherCallParties != null)
                                {

                                    // For internal calls, any other leg with onbehlfof counts. For
                                    // external ones, the leg must also match this DN and this
                                    // external party.
                                    if (internalCall)
                                    {
                                        var AgentCallWhenCallWasQueued = con.ActiveConnection.OtherCallParties.Where(a => a.AttachedData.ContainsKey("onbehlfof")).ToList();
                                        if (AgentCallWhenCallWasQueued != null && AgentCallWhenCallWasQueued.Count > 0)
                                        {
                                            isCallTransferred = true;
                                            AssignedBy = AgentCallWhenCallWasQueued[0].AttachedData["onbehlfof"].ToString();
                                            extensionNumber = AgentCallWhenCallWasQueued[0].DN.Number;
                                            if (AgentCallWhenCallWasQueued[0].AttachedData.ContainsKey("requested-target-id"))
                                            {
                                                isConnected = true;

                                                CallSummaryInfo updateCallLogSummary = new CallSummaryInfo();
                                                updateCallLogSummary.Extension = AssignedBy;
                                                updateCallLogSummary.HistoryIDOfTheCall=con.ActiveConnection.HistoryIDOfTheCall;
                                                updateCallLogSummary.EventType = "DELETE";
                                                updateCallLogSummary.isOutboundCall = IsOutboundCall;
                                                callQueue.Enqueue(updateCallLogSummary);
                                            }
                                            else
                                            {
                                                isConnected = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        var AgentCallInternallyCall = con.ActiveConnection.OtherCallParties.Where(a => a.AttachedData.ContainsKey("onbehlfof") && a.DN.Number == con.ActiveConnection.DN.Number && a.ExternalParty == con.ActiveConnection.ExternalParty).ToList();
                                        if (AgentCallInternallyCall != null && AgentCallInternallyCall.Count > 0)
                                        {
                                            isCallTransferred = true;
                                            AssignedBy = AgentCallInternallyCall[0].AttachedData["onbehlfof"].ToString();
                                            extensionNumber = AgentCallInternallyCall[0].DN.Number;
                                            if (AgentCallInternallyCall[0].AttachedData.ContainsKey("requested-target-id"))
                                            {
                                                isConnected = true;

                                                // Delete Existing call event call
                                                CallSummaryInfo updateCallLogSummary = new CallSummaryInfo();
                                                updateCallLogSummary.Extension = AssignedBy;
                                                updateCallLogSummary.HistoryIDOfTheCall= con.ActiveConnection.HistoryIDOfTheCall;
                                                updateCallLogSummary.EventType = "DELETE";
                                                updateCallLogSummary.isOutboundCall = IsOutboundCall;
                                                callQueue.Enqueue(updateCallLogSummary);
                                            }
                                            else
                                            {
                                                isConnected = false;
                                            }

                                        }

                                    }



                                }
                            }
                            else
                            {
                                isCallTransferred = true;
                                AssignedBy = con.ActiveConnection.AttachedData["onbehlfof"].ToString();
                                extensionNumber = con.ActiveConnection.DN.Number;
                            }

                            if (string.IsNullOrEmpty(AssignedBy))
                            {
                                extensionNumber = con.ActiveConnection.DN.Number;
                            }

                            // The single & evaluates both sides; with two plain bools the result
                            // is the same as with &&.
                            if (!string.IsNullOrEmpty(AssignedBy) & isCallTransferred)
                            {
                                CallSummaryInfo updateCallLogSummary = new CallSummaryInfo();
                                updateCallLogSummary.Extension = AssignedBy;
                                updateCallLogSummary.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                                updateCallLogSummary.EventType = "DELETE";
                                updateCallLogSummary.isOutboundCall = IsOutboundCall;
                                callQueue.Enqueue(updateCallLogSummary);
                                if (AssignedBy == con.ActiveConnection.DN.Number)
                                {
                                    return;
                                }

                                if (AssignedBy == ExternalPartyNumber)
                                {
                                    return;
                                }
                            }

                            if (con.ActiveConnection.OtherCallParties == null)
                            {
                                isConnected = false;
                            }
                            // udpate Queue SUMMARY LOG table
                            if (con.ActiveConnection.AttachedData.ContainsKey("requested-target-id"))
                            {

                                var queueMemberInstanceBeingCalledID = con.ActiveConnection.AttachedData["requested-target-id"].ToString();
                                int _index = queueMemberInstanceBeingCalledID.IndexOf('.');
                                queueNumber = queueMemberInstanceBeingCalledID.Substring(0, _index);


                                
                                QueueSummaryInfo queueLogSummary = new QueueSummaryInfo();
                                queueLogSummary.EventType = "UPDATE";
                                queueLogSummary.PhoneNumber = ExternalPartyNumber;
                                queueLogSummary.QueueNumber = queueNumber;
                                queueLogSummary.Extension = con.ActiveConnection.DN.Number;
                                queueLogSummary.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                                queueCallsQueue.Enqueue(queueLogSummary);
                            }

                            if (!IsOutboundCall)
                            {
                                CallSummaryInfo  callLogSummaryInfo = new CallSummaryInfo();
                                callLogSummaryInfo.EventType = "UPDATE";
                                callLogSummaryInfo.queueNumber = queueNumber;
                                callLogSummaryInfo.Extension = extensionNumber;
                                callLogSummaryInfo.PhoneNumber = ExternalPartyNumber;
                                callLogSummaryInfo.HCallId = con.ActiveConnection.ID;
                                callLogSummaryInfo.ConnectionId = con.ActiveConnection.CallConnectionID;
                                callLogSummaryInfo.isOutboundCall = IsOutboundCall;
                                callLogSummaryInfo.isInternalCall = internalCall;
                                callLogSummaryInfo.isTransfer = isCallTransferred;
                                callLogSummaryInfo.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                                callQueue.Enqueue(callLogSummaryInfo);

                            }
                            else if (con.ActiveConnection.DialedNumber != null && con.ActiveConnection.InternalParty != null)
                            {
                                CallSummaryInfo callLogSummaryInfo = new CallSummaryInfo();
                                callLogSummaryInfo.EventType = "UPDATE";
                                callLogSummaryInfo.queueNumber = queueNumber;
                                callLogSummaryInfo.Extension = extensionNumber;
                                callLogSummaryInfo.PhoneNumber = ExternalPartyNumber;
                                callLogSummaryInfo.HCallId = con.ActiveConnection.ID;
                                callLogSummaryInfo.ConnectionId = con.ActiveConnection.CallConnectionID;
                                callLogSummaryInfo.isOutboundCall = IsOutboundCall;
                                callLogSummaryInfo.isInternalCall = internalCall;
                                callLogSummaryInfo.isTransfer = isCallTransferred;
                                callLogSummaryInfo.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                                callQueue.Enqueue(callLogSummaryInfo);

                            }


                        }
                        // A Dialing leg without requested-target-id is recorded as a queue
                        // Transfer item.
                        if (con.ActiveConnection.Status == ConnectionStatus.Dialing)
                        {
                            if (!con.ActiveConnection.AttachedData.ContainsKey("requested-target-id"))
                            {
                                QueueSummaryInfo queueLogSummary = new QueueSummaryInfo();
                                queueLogSummary.EventType = "Transfer";
                                queueLogSummary.PhoneNumber = ExternalPartyNumber;
                                queueLogSummary.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                                queueLogSummary.Extension = con.ActiveConnection.DN.Number;
                                queueCallsQueue.Enqueue(queueLogSummary);
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Method: UpdateConnectionEvent, ERROR: " + ex.Message);
            }
        }
        /// <summary>
        /// Handles an updated connection for a known agent extension. When the agent is in a call,
        /// an UPDATE is enqueued with the queue number taken from requested-target-id. Then
        /// onbehlfof data on this or other legs decides which extension was acting for the call, a
        /// DELETE is enqueued for it, and that extension's in-call state decides a further UPDATE.
        /// Dialing inbound legs with onbehlfof produce a QueueDelete item.
        /// </summary>
        public async void UpdateConnectionEvent_old(PrireDor.Models.Event.ConnectionEventArgs con, bool internalCall)
        {
            // IsOutboundCall starts true, so a Connected MakeCall leg sets it to false. Any other
            // leg copies IsOutbound and ExternalParty from the connection.
            bool IsOutboundCall = true;
            string ExternalPartyNumber = string.Empty;

            try
            {

                if ((con.ActiveConnection.DN == null))
                {
                    return;
                }

                if (con.ActiveConnection.ExternalParty != "cm_barge_in")
                {
                    string extensionNumber = con.ActiveConnection.DN.Number;

                    if (extensionListInfo.ContainsKey(extensionNumber))
                    {

                        if (con.ActiveConnection.ExternalParty == "MakeCall" & IsOutboundCall
                            && con.ActiveConnection.Status == ConnectionStatus.Connected
                        )
                        {

                            IsOutboundCall = false;
                        }
                        else
                        {
                            IsOutboundCall = con.ActiveConnection.IsOutbound;
                            ExternalPartyNumber = con.ActiveConnection.ExternalParty;
                        }

                        // Insert Call
                        if (con.ActiveConnection.DN != null && con.ActiveConnection.ExternalParty != "MakeCall" && con.ActiveConnection.Status == ConnectionStatus.Connected)
                        {
                            string QueueNumber = string.Empty;
                            if (con.ActiveConnection.AttachedData.ContainsKey("requested-target-id"))
                            {

                                var queueMemberInstanceBeingCalledID = con.ActiveConnection.AttachedData["requested-target-id"].ToString();
                                int _index = queueMemberInstanceBeingCalledID.IndexOf('.');
                                QueueNumber = queueMemberInstanceBeingCalledID.Substring(0, _index);

                            }
                            bool isInCall = false;
                            var userStatus = await rsClient.GetCurrentUserStatus(extensionNumber);

                            if (userStatus != null)
                            {
                                string pattern = @"IsInCall:\s*(True|False)";
                                Match match = Regex.Match(userStatus, pattern, RegexOptions.IgnoreCase);

                                if (match.Success)
                                {
                                    isInCall = bool.Parse(match.Groups[1].Value);

                                }
                            }
                            if (isInCall)
                            {
                                if (!IsOutboundCall)
                                {


                                    CallSummaryInfo callLogSummaryInfo = new CallSummaryInfo();
                                    callLogSummaryInfo.EventType = "UPDATE";
                                    callLogSummaryInfo.queueNumber = QueueNumber;
                                    callLogSummaryInfo.Extension = con.ActiveConnection.DN.Number;
                                    callLogSummaryInfo.PhoneNumber = ExternalPartyNumber;
                                    callLogSummaryInfo.HCallId = con.ActiveConnection.ID;
                                    callLogSummaryInfo.ConnectionId = con.ActiveConnection.CallConnectionID;
                                    callLogSummaryInfo.isOutboundCall = IsOutboundCall;
                                    callLogSummaryInfo.isInternalCall = internalCall;
                                    callLogSummaryInfo.ConnectionId = con.ActiveConnection.CallConnectionID;
                                    callLogSummaryInfo.isTransfer = false;
                                    callLogSummaryInfo.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                                    callQueue.Enqueue(callLogSummaryInfo);

                                }
                                else if (con.ActiveConnection.DialedNumber != null && con.ActiveConnection.InternalParty != null)
                                {
                                    CallSummaryInfo callLogSummaryInfo = new CallSummaryInfo();
                                    callLogSummaryInfo.EventType = "UPDATE";
                                    callLogSummaryInfo.queueNumber = QueueNumber;
                                    callLogSummaryInfo.Extension = con.ActiveConnection.DN.Number;
                                    callLogSummaryInfo.PhoneNumber = ExternalPartyNumber;
                                    callLogSummaryInfo.HCallId = con.ActiveConnection.ID;
                                    callLogSummaryInfo.ConnectionId = con.ActiveConnection.CallConnectionID;
                                    callLogSummaryInfo.isOutboundCall = IsOutboundCall;
                                    callLogSummaryInfo.isInternalCall = internalCall;
                                    callLogSummaryInfo.ConnectionId = con.ActiveConnection.CallConnectionID;
                                    callLogSummaryInfo.isTransfer = false;
                                    callLogSummaryInfo.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                                    callQueue.Enqueue(callLogSummaryInfo);
                                }
                            }
                        }

                        if (con.ActiveConnection.DN != null && con.ActiveConnection.Status == ConnectionStatus.Connected)
                        {
                            bool IsInboundCall = false;
                            string agentNumber = string.Empty;
                            string queueNumber = string.Empty;
                            if (!con.ActiveConnection.AttachedData.ContainsKey("onbehlfof"))
                            {

                                if (con.ActiveConnection.OtherCallParties != null)
                                {

                                    if (internalCall)
                                    {
                                        var AgentCallWhenCallWasQueued = con.ActiveConnection.OtherCallParties.Where(a => a.AttachedData.ContainsKey("onbehlfof")).ToList();
                                        if (AgentCallWhenCallWasQueued != null && AgentCallWhenCallWasQueued.Count > 0)
                                        {
                                            agentNumber = AgentCallWhenCallWasQueued[0].AttachedData["onbehlfof"].ToString();
                                            queueNumber = AgentCallWhenCallWasQueued[0].DN.Number;
                                            IsInboundCall = true;

                                        }

                                    }
                                    else
                                    {
                                        var AgentCallInternallyCall = con.ActiveConnection.OtherCallParties.Where(a => a.AttachedData.ContainsKey("onbehlfof") && a.DN.Number == con.ActiveConnection.DN.Number && a.ExternalParty == con.ActiveConnection.ExternalParty).ToList();
                                        if (AgentCallInternallyCall != null && AgentCallInternallyCall.Count > 0)
                                        {
                                            agentNumber = AgentCallInternallyCall[0].AttachedData["onbehlfof"].ToString();
                                            queueNumber = AgentCallInternallyCall[0].DN.Number;
                                            IsInboundCall = true;

                                        }
                                    }
                                }
                            }
                            else
                            {
                                IsInboundCall = true;
                                agentNumber = con.ActiveConnection.AttachedData["onbehlfof"].ToString();
                                queueNumber = con.ActiveConnection.DN.Number;
                            }

                          
                            // With no acting extension, queueNumber holds this leg's own DN
                            // number. That value is passed to GetCurrentUserStatus below and used
                            // as the UPDATE's extension.
                            if (string.IsNullOrEmpty(agentNumber))
                            {
                                queueNumber = con.ActiveConnection.DN.Number;
                            }

                           
                            string QueueNumber = string.Empty;

                            if (con.ActiveConnection.AttachedData.ContainsKey("requested-target-id"))
                            {
                                var queueMemberInstanceBeingCalledID = con.ActiveConnection.AttachedData["requested-target-id"].ToString();
                                int _index = queueMemberInstanceBeingCalledID.IndexOf('.');
                                QueueNumber = queueMemberInstanceBeingCalledID.Substring(0, _index);
                                QueueSummaryInfo queueLogSummary = new QueueSummaryInfo();
                                queueLogSummary.EventType = "UPDATE";
                                queueLogSummary.PhoneNumber = ExternalPartyNumber;
                                queueLogSummary.QueueNumber = QueueNumber;
                                queueLogSummary.Extension = con.ActiveConnection.DN.Number;
                                queueLogSummary.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;

                                queueCallsQueue.Enqueue(queueLogSummary);
                            }
                            else if (con.ActiveConnection.AttachedData.ContainsKey("onbehlfof"))
                            {
                                var queueSchedule = new QueueSummaryInfo();
                                queueSchedule.EventType = "NonQueueDelete";
                                queueSchedule.PhoneNumber = ExternalPartyNumber;
                                queueSchedule.Extension = agentNumber;
                                queueSchedule.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                                queueCallsQueue.Enqueue(queueSchedule);
                            }

                            

                            if (!string.IsNullOrEmpty(agentNumber) & IsInboundCall)
                            {
                                

                                CallSummaryInfo callLogSummaryInfo = new CallSummaryInfo();
                                callLogSummaryInfo.Extension = agentNumber;
                                callLogSummaryInfo.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                                callLogSummaryInfo.EventType = "DELETE";
                                callLogSummaryInfo.isOutboundCall = IsOutboundCall;
                                callQueue.Enqueue(callLogSummaryInfo);

                                if (agentNumber == con.ActiveConnection.DN.Number)
                                {
                                    return;
                                }

                                if (agentNumber == ExternalPartyNumber)
                                {
                                    return;
                                }
                            }
                            
                            bool isInCall = false;
                            var userStatus = await rsClient.GetCurrentUserStatus(queueNumber);

                            if (userStatus != null)
                            {
                                string pattern = @"IsInCall:\s*(True|False)";
                                Match match = Regex.Match(userStatus, pattern, RegexOptions.IgnoreCase);

                                if (match.Success)
                                {
                                    isInCall = bool.Parse(match.Groups[1].Value);

                                }
                            }
                            if (isInCall)
                            {

                                if (!IsOutboundCall)
                                {



                                    CallSummaryInfo callLogSummaryInfo = new CallSummaryInfo();
                                    callLogSummaryInfo.EventType = "UPDATE";
                                    callLogSummaryInfo.queueNumber = QueueNumber;
                                    callLogSummaryInfo.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                                    callLogSummaryInfo.PhoneNumber =ExternalPartyNumber;
                                    callLogSummaryInfo.HCallId = con.ActiveConnection.ID;
                                    callLogSummaryInfo.ConnectionId = con.ActiveConnection.CallConnectionID;
                                    callLogSummaryInfo.Extension = queueNumber;
                                    callLogSummaryInfo.isOutboundCall = IsOutboundCall;
                                    callLogSummaryInfo.isInternalCall = internalCall;
                                    callQueue.Enqueue(callLogSummaryInfo);

                                }
                                else if (con.ActiveConnection.DialedNumber != null && con.ActiveConnection.InternalParty != null)
                                {
                                    CallSummaryInfo callLogSummaryInfo = new CallSummaryInfo();
                                    callLogSummaryInfo.EventType = "UPDATE";
                                    callLogSummaryInfo.queueNumber = QueueNumber;
                                    callLogSummaryInfo.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                                    callLogSummaryInfo.PhoneNumber = ExternalPartyNumber;
                                    callLogSummaryInfo.HCallId = con.ActiveConnection.ID;
                                    callLogSummaryInfo.ConnectionId = con.ActiveConnection.CallConnectionID;
                                    callLogSummaryInfo.Extension = queueNumber;
                                    callLogSummaryInfo.isOutboundCall = IsOutboundCall;
                                    callLogSummaryInfo.isInternalCall = internalCall;
                                    callQueue.Enqueue(callLogSummaryInfo);

                                }



                            }
                        }
                    }
                    // This check runs for any DN, whether or not it is a known extension.
                    if (con.ActiveConnection.Status == ConnectionStatus.Dialing)
                    {
                        if (con.ActiveConnection.IsInbound)
                        {

                            if (con.ActiveConnection.AttachedData.ContainsKey("onbehlfof"))
                            {
                                string onBehalfOfExtension = con.ActiveConnection.AttachedData["onbehlfof"].ToString();
                                QueueSummaryInfo queueLogSummary = new QueueSummaryInfo();
                                queueLogSummary.EventType = "QueueDelete";
                                queueLogSummary.PhoneNumber = ExternalPartyNumber;
                                queueLogSummary.Extension = onBehalfOfExtension;
                                queueLogSummary.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                                queueCallsQueue.Enqueue(queueLogSummary);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Method: UpdateConnectionEvent, ERROR: " + ex.Message);
            }
        }
        /// <summary>
        /// Handles a removed connection on an Extension-type DN. If other parties are listed, a
        /// DELETE is enqueued only when none of them is a connected leg of the same DN. If none are
        /// listed, a DELETE is always enqueued, plus a queue DELETE when requested-target-id is
        /// present. A connected Extension leg with CallConnectionID of at least 3 and a
        /// requested-target-id also enqueues a queue DELETE.
        /// </summary>
        public async void DeleteConnectionEvent_old(PrireDor.Models.Event.ConnectionEventArgs con)
        {
            bool IsOutboundCall = true;
            string ExternalPartyNumber = string.Empty;

            try
            {

                if (con.ActiveConnection.ExternalParty != "cm_barge_in")
                {

                    // MakeCall legs are recorded as not outbound; every other leg copies
                    // IsOutbound.
                    if (con.ActiveConnection.ExternalParty == "MakeCall")
                    {
                        IsOutboundCall = false;
                    }
                    else
                    {
                        IsOutboundCall = con.ActiveConnection.IsOutbound;
                    }

                    if ((con.ActiveConnection.DN != null && con.ActiveConnection.DN.ActualTypeName == "Extension"))
                    {
                        if (con.ActiveConnection.OtherCallParties != null)
                        {
                            var isAnyAgentCallMatch = con.ActiveConnection.OtherCallParties.Where(a => a.DN.Number == con.ActiveConnection.DN.Number).Where(a => a.Status == ConnectionStatus.Connected).ToList();
                            if (isAnyAgentCallMatch != null && isAnyAgentCallMatch.Count() == 0)
                            {

                                CallSummaryInfo updateCallLogSummary = new CallSummaryInfo();
                                updateCallLogSummary.Extension = con.ActiveConnection.DN.Number;
                                updateCallLogSummary.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                                updateCallLogSummary.EventType = "DELETE";
                                updateCallLogSummary.isOutboundCall = IsOutboundCall;
                                callQueue.Enqueue(updateCallLogSummary);

                            }
                        }
                        else
                        {
                            CallSummaryInfo updateCallLogSummary = new CallSummaryInfo();
                            updateCallLogSummary.Extension = con.ActiveConnection.DN.Number;
                            updateCallLogSummary.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                            updateCallLogSummary.isOutboundCall = IsOutboundCall;
                            updateCallLogSummary.EventType = "DELETE";
                            callQueue.Enqueue(updateCallLogSummary);

                            if (con.ActiveConnection.AttachedData.ContainsKey("requested-target-id"))
                            {

                                //DELETE queue SUMMARY during the queue call
                                var queueMemberInstanceBeingCalledID = con.ActiveConnection.AttachedData["requested-target-id"].ToString();
                                int _index = queueMemberInstanceBeingCalledID.IndexOf('.');
                                var queueScheduleNumber = queueMemberInstanceBeingCalledID.Substring(0, _index);

                                QueueSummaryInfo queueLogSummary = new QueueSummaryInfo();
                                queueLogSummary.EventType = "DELETE";                            
                                queueLogSummary.QueueNumber = queueScheduleNumber;
                                queueLogSummary.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                                queueCallsQueue.Enqueue(queueLogSummary);

                            }
                        }

                    }

                    if ((con.ActiveConnection.DN != null && con.ActiveConnection.DN.ActualTypeName == "Extension" && con.ActiveConnection.Status == ConnectionStatus.Connected && con.ActiveConnection.CallConnectionID >= 3 && con.ActiveConnection.AttachedData.ContainsKey("requested-target-id")))
                    {
                        var queueMemberInstanceBeingCalledID = con.ActiveConnection.AttachedData["requested-target-id"].ToString();
                        int _index = queueMemberInstanceBeingCalledID.IndexOf('.');
                        var queueScheduleNumber = queueMemberInstanceBeingCalledID.Substring(0, _index);
                        QueueSummaryInfo queueLogSummary = new QueueSummaryInfo();
                        queueLogSummary.EventType = "DELETE";
                        queueLogSummary.QueueNumber = queueScheduleNumber;
                        queueLogSummary.HistoryIDOfTheCall = con.ActiveConnection.HistoryIDOfTheCall;
                        queueCallsQueue.Enqueue(queueLogSummary);

                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Method: DeleteConnectionEvent, ERROR: " + ex.Message);
            }
        }
        /// <summary>
        /// Fills both version settings. The installed value is set before the network call, so it
        /// is there even when fetching the latest version fails.
        /// </summary>
        public async Task GetCPSVersions()
        {
            try
            {
                _mySettings.InstalledVersion = Get_InstalledVersion();



                _mySettings.AvailableVersion = await GetLatestVersionNumber();

            }
            catch (Exception ex)
            {
                _log.Error(String.Format($"InstalledRelayVersion: {_mySettings.InstalledVersion}, AvailableRelayVersion: {_mySettings.AvailableVersion}"));
                _log.Error("Method: GetRelayVersions, ERROR: " + ex.Message);
            }
        }
        /// <summary>
        /// Fetches the product-versions list and picks the first entry whose ProductCode equals the
        /// fixed code. It returns that entry's version and saves its download address in settings.
        /// A failed HTTP status leaves the body empty, so there is nothing to match; any exception
        /// from parsing or filtering is logged, and the result stays empty.
        /// </summary>
        protected async Task<string> GetLatestVersionNumber()
        {
            var result = String.Empty;
            try
            {
                // Sets TLS 1.2 process-wide through ServicePointManager before the request is
                // sent.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                var strContent = String.Empty;

                var response = await client.GetAsync(String.Format(ProductVersionsUrl));

                if (response.IsSuccessStatusCode)
                {
                    strContent = await response.Content.ReadAsStringAsync();
                }
                var json = JsonConvert.DeserializeObject<List<UpdaterProductVersions>>(strContent);

                var productDetails = json.Where(a => a.ProductCode == "3CXWBV20").ToList();
                
                if (productDetails.Count() > 0)
                {
                    result = productDetails[0].Version.ToString();
                    _mySettings.downloadURL = productDetails[0].DownloadURL.ToString();
                }
            }
            catch (Exception ex)
            {
                _log.Error("Method: GetLatestVersionNumber, ERROR: " + ex.Message);
            }
            return result;
        }
        /// <summary>
        /// Downloads text from the given path with the shared HttpClient. A non-success status is
        /// logged and an empty string returned; an exception is logged the same way and also yields
        /// an empty string.
        /// </summary>
        public async Task<string> GetContentForFile(string updaterPath)
        {
            var strContent = String.Empty;
            try
            {
                var response = await client.GetAsync(updaterPath);

                if (response.IsSuccessStatusCode)
                {
                    strContent = await response.Content.ReadAsStringAsync();
                }
                else
                {
                    _log.Error($"GetContentForFile Msg:{response.StatusCode}");
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetContentForFile Error " + ex.ToString());
            }
            return strContent;
        }
        public static string Get_InstalledVersion()
        {
            var result = String.Empty;
            try
            {
                result = "20.0.23.0";
                var resultBits = result.Split(".", StringSplitOptions.None);
                if (resultBits.Length >= 3)
                {
                    result = $"{resultBits[0]}.{resultBits[1]}.{resultBits[2]}";
                }
            }
            catch (Exception)
            {

            }
            return result;
        }
        /// <summary>
        /// Lists queues for selection, skipping any with an empty name or number, and labels each
        /// as its number in brackets followed by its name, such as "(800) Support". Errors are
        /// logged, and whatever was built up to that point is returned.
        /// </summary>
        public async Task<List<QueueDisplayInfo>> GetQueuesNamesAsync()
        {

            List<QueueDisplayInfo> queueDisplayList = new List<QueueDisplayInfo>();
            try
            {

                List<TcxClones.Queue> queues = await Task.Run(() => rsClient.GetQueuesMinimalInfo(3));

                foreach (var item in queues)
                {

                    if (item != null && !string.IsNullOrEmpty(item.Name) && !string.IsNullOrEmpty(item.Number))
                    {
                        queueDisplayList.Add(new QueueDisplayInfo
                        {
                            QueueNumber = item.Number,
                            QueueName = "(" + item.Number + ") " + item.Name,


                        });
                    }

                }


            }
            catch (Exception ex)
            {
                _log.Error("Page:RecordingManagerServiceLibrary.cs; Method: GetQueuesNamesAsync, ERROR: " + ex.Message);

            }

            return queueDisplayList;
        }


    }

}

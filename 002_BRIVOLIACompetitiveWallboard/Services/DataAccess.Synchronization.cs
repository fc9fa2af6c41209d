/*
 * Keeps the wallboard's SQL tables in step with the PBX and records the legs of queue calls. The
 * sync methods fetch lists through WallboardServiceLibrary.rsClient, read the matching table fully
 * into memory, then insert or delete the difference row by row. The queue-call methods open a leg
 * in QueueCalls_Day when a call rings and close it when the call leaves; a leg is identified by
 * queue number and call id, and EndTime IS NULL marks it as open. Most methods open their own
 * connection, but InsertQueueCallLogSummary and DeleteQueuesInQueueCallLogSummary use one the
 * caller has already opened and leave it open. Failures inside the try blocks are logged through
 * _log rather than rethrown; ReCalculateCallLogData also returns false for them.
 */
using _BRIVOLIA_Competitive_Wallboard.Data;
using Microsoft.Data.SqlClient;
using PrireDor.Models.TcxClones;
using System.Data;

namespace _BRIVOLIA_Competitive_Wallboard.Services
{
    public partial class DataAccess : IDataAccess
    {
        /// <summary>
        /// Gives every member of the PBX department an AgentStatus (quota) row and removes the rows of extensions that left it.
        /// </summary>
        public async Task AddORUpdateAgentStatus(string groupName)
        {
            // Any failure, including a PBX call that throws, is logged with the group name and
            // ends the sync for this group.
            try
            {
                var groupList = await WallboardServiceLibrary.rsClient.GetExtensionGroups(3);
                // Groups are matched by exact, case-sensitive name. When no group has that name,
                // nothing in AgentStatus is touched.
                Group? group = groupList?.FirstOrDefault(g => g.Name == groupName);
                if (group == null)
                {
                    _log.Information("Method: AddORUpdateAgentStatus, group not found in the PBX: " + groupName);
                    return;
                }

                // Members without a DN, or with an empty number, are dropped, so only extension
                // numbers reach the delete and insert steps.
                List<string> groupAgentList = (group.GroupMembers ?? new List<GroupMember>())
                    .Where(m => m.DN != null && !string.IsNullOrEmpty(m.DN.Number))
                    .Select(m => m.DN.Number)
                    .ToList();
                // The numbers are joined into one quoted, comma-separated string. Members 101 and
                // 102 give '101','102', and an empty member list gives ''.
                var groupAgent = string.Format("'{0}'", string.Join("','", groupAgentList.ToArray()));

                // The group id and the quoted list go to DeleteAgentStatusData before any insert.
                // After that, each current member gets InsertAgentStatus, awaited one at a time in
                // list order.
                await DeleteAgentStatusData(group.Id, groupAgent);
                foreach (var extension in groupAgentList)
                {
                    await InsertAgentStatus(extension, group.Name, group.Id);
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Method: AddORUpdateAgentStatus(), groupName = '{groupName}', ERROR: '{ex.Message}'");
            }
        }

        /// <summary>
        /// Makes sure every agent has a CallLogSummary row (the row the live phone status and counters are written to).
        /// </summary>
        public async Task AddAExtensionsToCallLogSummary()
        {
            // The outer catch covers failures outside the inner block, such as building the
            // connection. Both catches log the error and return without rethrowing.
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        await connection.OpenAsync();
                        // All agents are read into memory first. An open SqlDataReader keeps the
                        // connection busy, so InsertCallLogSummary could not run commands on it
                        // while the reader was still open, unless multiple active result sets are
                        // enabled.
                        var agents = new List<(string Extension, string Presence)>();
                        using (SqlCommand cmd = new SqlCommand("SELECT [Extension], [Presence] FROM [Agent] WITH (NOLOCK)", connection))
                        {
                            // A timeout of 0 lets the query run without a time limit.
                            cmd.CommandTimeout = 0;
                            using (SqlDataReader reader = await cmd.ExecuteReaderAsync())
                            {
                                while (await reader.ReadAsync())
                                {
                                    // A DBNull column turns into an empty string through ToString,
                                    // so an agent with no Presence is passed on with an empty
                                    // presence.
                                    agents.Add((reader["Extension"].ToString() ?? string.Empty, reader["Presence"].ToString() ?? string.Empty));
                                }
                            }
                        }

                        foreach (var agent in agents)
                        {
                            // Each agent's row is written through the same open connection, one
                            // await at a time. What happens to an agent that already has a row is
                            // decided inside InsertCallLogSummary.
                            await InsertCallLogSummary(connection, agent.Extension, agent.Presence);
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: AddAExtensionsToCallLogSummary, ERROR: " + ex.Message);
                    }
                    finally
                    {
                        // Disposing at the end of the using block would also close the connection;
                        // this explicit close simply runs first.
                        if (connection.State == ConnectionState.Open)
                            await connection.CloseAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Method: AddAExtensionsToCallLogSummary(), ERROR: '{ex.Message}'");
            }
        }

        /// <summary>
        /// Adds the PBX extensions that the Agent table does not hold yet (with their CallLogSummary row).
        /// </summary>
        public async Task GetMissingExtensions()
        {
            try
            {
                // A null or empty PBX list ends the run before any database work, so nothing is
                // added when the PBX returns no extensions.
                var extensionList = await WallboardServiceLibrary.rsClient.GetExtensions(3);
                if (extensionList == null || extensionList.Count == 0)
                    return;

                // The display names of the two custom profiles are fetched once for the whole run.
                // A null result falls back to the literal profile name in the switch below.
                Parameter custom1 = await WallboardServiceLibrary.rsClient.GetParameterByName("CUSTOM1NAME");
                Parameter custom2 = await WallboardServiceLibrary.rsClient.GetParameterByName("CUSTOM2NAME");

                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        await connection.OpenAsync();
                        // As in AddAExtensionsToCallLogSummary, the numbers are read in full
                        // before any insert, so the reader has released the connection by the time
                        // it is reused.
                        List<string> agentExtensions = new List<string>();
                        using (SqlCommand cmd = new SqlCommand("SELECT [Extension] FROM [Agent] WITH (NOLOCK)", connection))
                        {
                            cmd.CommandTimeout = 0;
                            using (SqlDataReader reader = await cmd.ExecuteReaderAsync())
                            {
                                while (await reader.ReadAsync())
                                {
                                    agentExtensions.Add(reader["Extension"].ToString() ?? string.Empty);
                                }
                            }
                        }

                        // An extension counts as missing when its number is non-empty, does not
                        // contain "HD" (a case-sensitive check) and is not already in Agent.
                        // List.Contains compares exactly, so 0101 and 101 are treated as different
                        // extensions.
                        var missingExtensions = extensionList
                            .Where(e => !string.IsNullOrEmpty(e.Number) && !e.Number.Contains("HD") && !agentExtensions.Contains(e.Number))
                            .ToList();
                        if (missingExtensions.Count > 0)
                        {
                            _log.Information("Method: GetMissingExtensions, missing extensions: " + missingExtensions.Count);
                        }

                        foreach (Extension extension in missingExtensions)
                        {
                            // A null first or last name concatenates as an empty string, so Ann
                            // with a null last name becomes "Ann " with a trailing space.
                            string agentName = extension.FirstName + " " + extension.LastName;
                            string presence;
                            // The PBX profile name becomes the stored presence. Both spellings of
                            // out of office become Do Not Disturb, the two custom profiles take
                            // the PBX's configured names, and any other profile name is stored
                            // unchanged, or as an empty string when the extension has no profile.
                            switch (extension.CurrentProfile?.Name)
                            {
                                case "Out+of+office":
                                case "Out of office":
                                    presence = "Do Not Disturb";
                                    break;
                                case "Custom 1":
                                    presence = custom1?.Value ?? "Custom 1";
                                    break;
                                case "Custom 2":
                                    presence = custom2?.Value ?? "Custom 2";
                                    break;
                                default:
                                    presence = extension.CurrentProfile?.Name ?? string.Empty;
                                    break;
                            }

                            // The Agent row is written before the CallLogSummary row, and both use
                            // the shared connection.
                            await InsertAgentSummaryInfo(extension.Number, agentName, presence, connection);
                            await InsertCallLogSummary(connection, extension.Number, presence);
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: GetMissingExtensions, ERROR: " + ex.Message);
                    }
                    finally
                    {
                        if (connection.State == ConnectionState.Open)
                            await connection.CloseAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Method: GetMissingExtensions(), ERROR: '{ex.Message}'");
            }
        }

        /// <summary>
        /// Removes the departments that were deleted in the PBX, with their AgentStatus (quota) rows.
        /// </summary>
        public async Task DeletedExtensionGroup()
        {
            try
            {
                var groupList = await WallboardServiceLibrary.rsClient.GetExtensionGroups(3);
                // A null list from the PBX ends the run, so nothing is deleted when the fetch
                // returns nothing.
                if (groupList == null)
                    return;
                // Names containing __DEFAULT__ or FAVORITES are left out of the PBX id list, so
                // ExtensionGroup rows with those ids are treated as deleted. For example, with
                // table ids 5, 7 and 9, and PBX groups 5 and 9 where 9 is named FAVORITES, rows 7
                // and 9 are removed.
                List<int> pbxGroupIds = groupList
                    .Where(g => !g.Name.Contains("__DEFAULT__") && !g.Name.Contains("FAVORITES"))
                    .Select(g => g.Id)
                    .ToList();

                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        await connection.OpenAsync();
                        // The ids are gathered before any delete, so the reader is closed by the
                        // time the DELETE commands run on the same connection.
                        List<int> deletedGroupIds = new List<int>();
                        using (SqlCommand cmd = new SqlCommand("SELECT DISTINCT [Id] FROM [ExtensionGroup] WITH (NOLOCK) WHERE [Id] IS NOT NULL", connection))
                        {
                            cmd.CommandTimeout = 0;
                            using (SqlDataReader reader = await cmd.ExecuteReaderAsync())
                            {
                                while (await reader.ReadAsync())
                                {
                                    // Ids are read as int. A value outside the int range makes
                                    // Convert.ToInt32 throw, and the catch below then ends the
                                    // whole run.
                                    int id = Convert.ToInt32(reader["Id"]);
                                    if (!pbxGroupIds.Contains(id))
                                        deletedGroupIds.Add(id);
                                }
                            }
                        }

                        foreach (int groupId in deletedGroupIds)
                        {
                            // A deleted group's ExtensionGroup row and its AgentStatus quota rows
                            // are removed in one batch, through two parameters that hold the same
                            // value. The log line is written only after the batch succeeds.
                            using (SqlCommand cmd = new SqlCommand("DELETE FROM [ExtensionGroup] WHERE [Id] = @Id; DELETE FROM [AgentStatus] WHERE [GroupId] = @GroupId;", connection))
                            {
                                cmd.Parameters.Add("@Id", SqlDbType.BigInt).Value = groupId;
                                cmd.Parameters.Add("@GroupId", SqlDbType.BigInt).Value = groupId;
                                cmd.CommandTimeout = 0;
                                await cmd.ExecuteNonQueryAsync();
                            }
                            _log.Information("Method: DeletedExtensionGroup, removed group Id: " + groupId);
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: DeletedExtensionGroup, ERROR: " + ex.Message);
                    }
                    finally
                    {
                        if (connection.State == ConnectionState.Open)
                            await connection.CloseAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Method: DeletedExtensionGroup(), ERROR: '{ex.Message}'");
            }
        }

        /// <summary>
        /// Removes an extension deleted in the PBX from the wallboard's tables.
        /// </summary>
        public async void DeleteAgentInfo(string extension)
        {
            // Because the method is async void, callers cannot await it or observe its exceptions.
            // It returns to the caller at its first incomplete await and the deletes finish later,
            // with any failure only logged here.
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        await connection.OpenAsync();
                        // One batch removes the extension from every listed table, Agent last;
                        // rows in tables not named here stay. No transaction wraps the statements,
                        // so if one fails, the statements that ran before it stay done.
                        string sql = "DELETE FROM [CallLog] WHERE [Extension] = @Extension; DELETE FROM [CallLog_Day] WHERE [Extension] = @Extension; "
                            + "DELETE FROM [AgentStatus] WHERE [Extension] = @Extension; DELETE FROM [AgentPresenceStatus] WHERE [Extension] = @Extension; "
                            + "DELETE FROM [QueueAgents] WHERE [Extension] = @Extension; DELETE FROM [CallLogSummary] WHERE [Extension] = @Extension; "
                            + "DELETE FROM [Agent] WHERE [Extension] = @Extension;";
                        using (SqlCommand cmd = new SqlCommand(sql, connection))
                        {
                            cmd.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            cmd.CommandTimeout = 0;
                            await cmd.ExecuteNonQueryAsync();
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: DeleteAgentInfo, ERROR: " + ex.Message);
                    }
                    finally
                    {
                        if (connection.State == ConnectionState.Open)
                            await connection.CloseAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Method: DeleteAgentInfo(), extension = '{extension}', ERROR: '{ex.Message}'");
            }
        }

        /// <summary>
        /// Starts a queue call leg in QueueCalls_Day when a caller reaches the queue (ringing).
        /// </summary>
        public async Task InsertQueueCallsInfo(string queueNumber, string phoneNumber, string historyIDOfTheCall, string extension)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        await connection.OpenAsync();
                        // A leg is inserted only when this queue and call id have no open leg
                        // (EndTime NULL), so a repeated ring event does not add a second row. Once
                        // the leg is closed, a new ring for the same call starts a new leg.
                        const string query = @"
IF NOT EXISTS (SELECT 1 FROM [QueueCalls_Day] WHERE [QueueNumber] = @QueueNumber AND [CallID] = @CallID AND [EndTime] IS NULL)
BEGIN
    INSERT INTO [QueueCalls_Day] ([QueueNumber], [CallID], [PhoneNumber], [Extension], [RingTime])
    VALUES (@QueueNumber, @CallID, @PhoneNumber, @Extension, @RingTime)
END";
                        using (SqlCommand cmd = new SqlCommand(query, connection))
                        {
                            cmd.Parameters.Add("@QueueNumber", SqlDbType.NVarChar).Value = queueNumber;
                            cmd.Parameters.Add("@CallID", SqlDbType.NVarChar).Value = historyIDOfTheCall;
                            // A null phone number or extension is stored as NULL.
                            cmd.Parameters.Add("@PhoneNumber", SqlDbType.NVarChar).Value = (object?)phoneNumber ?? DBNull.Value;
                            cmd.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = (object?)extension ?? DBNull.Value;
                            // RingTime comes from this application's clock in UTC at the moment of
                            // insertion; no event time is passed in.
                            cmd.Parameters.Add("@RingTime", SqlDbType.DateTimeOffset).Value = DateTimeOffset.UtcNow;
                            cmd.CommandTimeout = 0;
                            await cmd.ExecuteNonQueryAsync();
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: InsertQueueCallsInfo, ERROR: " + ex.Message);
                    }
                    finally
                    {
                        if (connection.State == ConnectionState.Open)
                            await connection.CloseAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Method: InsertQueueCallsInfo(), queueNumber = '{queueNumber}', callId = '{historyIDOfTheCall}', ERROR: '{ex.Message}'");
            }
        }

        /// <summary>
        /// Closes the open leg of a queue call when it leaves the queue: answered (Status 1) when an agent took it,
        /// otherwise abandoned (Status 0), with its waiting and servicing times.
        /// </summary>
        public async Task UpdateQueueCallsEndTime(string queueNumber, string historyIDOfTheCall)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        await connection.OpenAsync();
                        // Only the open leg of this queue and call is closed, so a second leave
                        // event finds nothing to change. A leg with StartTime set counts as
                        // answered (Status 1): WaitTime runs from ring to start and ServicingTime
                        // from start to end. A leg without StartTime counts as abandoned (Status
                        // 0): WaitTime runs from ring to end and ServicingTime is zero. The
                        // seconds are turned into hh:mm:ss by adding them to midnight and
                        // formatting with style 108.
                        const string query = @"UPDATE [QueueCalls_Day] SET [EndTime] = @EndTime,
    [ServicingTime] = CONVERT(VARCHAR(8), DATEADD(SECOND, CASE WHEN StartTime IS NULL THEN 0 ELSE DATEDIFF(SECOND, StartTime, @EndTime) END, '00:00:00'), 108),
    [WaitTime] = CONVERT(VARCHAR(8), DATEADD(SECOND, CASE WHEN StartTime IS NULL THEN DATEDIFF(SECOND, RingTime, @EndTime) ELSE DATEDIFF(SECOND, RingTime, StartTime) END, '00:00:00'), 108),
    [Status] = CASE WHEN StartTime IS NULL THEN 0 ELSE 1 END
WHERE [QueueNumber] = @QueueNumber AND [CallID] = @CallID AND [EndTime] IS NULL";
                        using (SqlCommand cmd = new SqlCommand(query, connection))
                        {
                            // For example, a call that rang at 10:00:00, started at 10:00:25 and
                            // ended at 10:03:05 gets WaitTime 00:00:25, ServicingTime 00:02:40 and
                            // Status 1. With no start and an end at 10:01:00, it gets 00:01:00,
                            // 00:00:00 and Status 0.
                            cmd.Parameters.Add("@EndTime", SqlDbType.DateTimeOffset).Value = DateTimeOffset.UtcNow;
                            cmd.Parameters.Add("@QueueNumber", SqlDbType.NVarChar).Value = queueNumber;
                            cmd.Parameters.Add("@CallID", SqlDbType.NVarChar).Value = historyIDOfTheCall;
                            cmd.CommandTimeout = 0;
                            await cmd.ExecuteNonQueryAsync();
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: UpdateQueueCallsEndTime, ERROR: " + ex.Message);
                    }
                    finally
                    {
                        if (connection.State == ConnectionState.Open)
                            await connection.CloseAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Method: UpdateQueueCallsEndTime(), queueNumber = '{queueNumber}', callId = '{historyIDOfTheCall}', ERROR: '{ex.Message}'");
            }
        }

        /// <summary>
        /// Writes a queue's new name and department to its QueueAgents rows.
        /// </summary>
        public async Task UpdateQueueDepartmentName(string queueNumber, int departmentId, string departmentName, string queueName)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        await connection.OpenAsync();
                        // Every QueueAgents row of the queue gets the new values. A queue with no
                        // agent rows is left as it is.
                        using (SqlCommand cmd = new SqlCommand("UPDATE [QueueAgents] SET [DepartmentId] = @DepartmentId, [DepartmentName] = @DepartmentName, [QueueName] = @QueueName WHERE [QueueNum] = @QueueNum", connection))
                        {
                            cmd.Parameters.Add("@DepartmentId", SqlDbType.Int).Value = departmentId;
                            // Null names are stored as empty strings, not NULL.
                            cmd.Parameters.Add("@DepartmentName", SqlDbType.NVarChar).Value = (object?)departmentName ?? string.Empty;
                            cmd.Parameters.Add("@QueueName", SqlDbType.NVarChar).Value = (object?)queueName ?? string.Empty;
                            cmd.Parameters.Add("@QueueNum", SqlDbType.NVarChar).Value = queueNumber;
                            cmd.CommandTimeout = 0;
                            await cmd.ExecuteNonQueryAsync();
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: UpdateQueueDepartmentName, ERROR: " + ex.Message);
                    }
                    finally
                    {
                        if (connection.State == ConnectionState.Open)
                            await connection.CloseAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Method: UpdateQueueDepartmentName(), queueNumber = '{queueNumber}', ERROR: '{ex.Message}'");
            }
        }

        /// <summary>
        /// Recalculates the CallLogSummary counters (procedure sp_Extension_Statistics_Report, with the counting settings).
        /// The procedure recalculates every extension, so the given department's are included.
        /// </summary>
        public async Task<bool> ReCalculateCallLogData(string extGroup)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    // Unlike the sync methods, this one lets the using block close the connection
                    // and turns any failure into a false result.
                    await connection.OpenAsync();
                    using (SqlCommand cmd = new SqlCommand("sp_Extension_Statistics_Report", connection))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        // The procedure gets up to 120 seconds; past that the command fails and
                        // the method returns false.
                        cmd.CommandTimeout = 120;
                        cmd.Parameters.Add("@TimeZone", SqlDbType.NVarChar).Value = SqlTimeZoneResolver.ForSqlServer(_mySettings.SelectedTimezone, _mySettings.ConnectionString);
                        // Only the text "true", in any letter case, turns ExcludePlayFile on; any
                        // other value, including null, sends 0.
                        cmd.Parameters.Add("@ExcludePlayFile", SqlDbType.Bit).Value = string.Equals(_mySettings.ExcludePlayFile, "true", StringComparison.OrdinalIgnoreCase);
                        cmd.Parameters.Add("@Shift", SqlDbType.Bit).Value = _mySettings.Shiftresult;
                        // The count start and end times are sent as SQL time values when they
                        // parse, so 08:30 becomes 08:30:00. An empty or unparsable setting is sent
                        // as NULL.
                        cmd.Parameters.Add("@StartTime", SqlDbType.Time).Value = TimeSpan.TryParse(_mySettings.CallCountStartTimeForSettings, out TimeSpan startTime) ? startTime : DBNull.Value;
                        cmd.Parameters.Add("@EndTime", SqlDbType.Time).Value = TimeSpan.TryParse(_mySettings.CallCountEndTimeForSettings, out TimeSpan endTime) ? endTime : DBNull.Value;
                        cmd.Parameters.Add("@call_area", SqlDbType.Int).Value = _mySettings.isInternalCall ? 0 : 2;
                        // An unparsable minimum call duration is sent as 0.
                        cmd.Parameters.Add("@MinCallDuration", SqlDbType.Int).Value = int.TryParse(_mySettings.MinCallDuration, out int minCallDuration) ? minCallDuration : 0;
                        await cmd.ExecuteNonQueryAsync();
                    }
                }
                // extGroup appears only in the log lines; it does not narrow what the procedure
                // recalculates.
                if (_mySettings.Mydebug)
                    _log.Information("Method: ReCalculateCallLogData, recalculated the counters, group: " + extGroup);
                return true;
            }
            catch (Exception ex)
            {
                _log.Error($"Method: ReCalculateCallLogData(), extGroup = '{extGroup}', ERROR: '{ex.Message}'");
                return false;
            }
        }

        /// <summary>
        /// Adds a queue to QueueCallLogSummary, or renames it when it is there.
        /// </summary>
        public async Task InsertQueueCallLogSummary(string queueNumber, string queueName, SqlConnection connection)
        {
            // The caller must pass a connection that is already open, and it is not closed here. A
            // failure is logged and the caller carries on.
            try
            {
                // This is an upsert on QueueNumber. An existing queue only has its name replaced
                // and keeps its statistics; a new queue starts with its number and name and NULL
                // statistics.
                const string query = @"
IF EXISTS (SELECT 1 FROM [QueueCallLogSummary] WHERE [QueueNumber] = @QueueNumber)
BEGIN
    UPDATE [QueueCallLogSummary] SET [QueueName] = @QueueName WHERE [QueueNumber] = @QueueNumber
END
ELSE
BEGIN
    INSERT INTO [QueueCallLogSummary] ([QueueNumber], [QueueName]) VALUES (@QueueNumber, @QueueName)
END";
                using (SqlCommand cmd = new SqlCommand(query, connection))
                {
                    cmd.Parameters.Add("@QueueNumber", SqlDbType.NVarChar).Value = queueNumber;
                    // A null name is stored as an empty string.
                    cmd.Parameters.Add("@QueueName", SqlDbType.NVarChar).Value = (object?)queueName ?? string.Empty;
                    cmd.CommandTimeout = 0;
                    await cmd.ExecuteNonQueryAsync();
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Method: InsertQueueCallLogSummary(), queueNumber = '{queueNumber}', ERROR: '{ex.Message}'");
            }
        }

        /// <summary>
        /// Removes from QueueCallLogSummary and QueueAgents the queues that the PBX no longer has.
        /// </summary>
        public async Task DeleteQueuesInQueueCallLogSummary(Dictionary<string, string> queueInfo, SqlConnection connection)
        {
            // The caller owns the connection and must have opened it. Only the keys of queueInfo,
            // the PBX's current queue numbers, are read; its values are not used.
            try
            {
                // The numbers are read in full first, so the reader is closed before the DELETE
                // commands use the connection.
                List<string> queueNumbersInSummary = new List<string>();
                using (SqlCommand cmd = new SqlCommand("SELECT [QueueNumber] FROM [QueueCallLogSummary]", connection))
                {
                    cmd.CommandTimeout = 0;
                    using (SqlDataReader reader = await cmd.ExecuteReaderAsync())
                    {
                        while (await reader.ReadAsync())
                        {
                            queueNumbersInSummary.Add(reader["QueueNumber"].ToString() ?? string.Empty);
                        }
                    }
                }

                // Queues that are in the table but not among the keys are removed, matched with
                // the dictionary's own comparer. With rows 800 and 801 and only 800 in queueInfo,
                // 801 is removed; an empty dictionary removes every queue.
                List<string> removeQueuesInSummary = queueNumbersInSummary.Where(q => !queueInfo.ContainsKey(q)).ToList();
                foreach (string queueNumber in removeQueuesInSummary)
                {
                    // Each removed queue loses its summary row and all its agent memberships in
                    // one batch.
                    using (SqlCommand cmd = new SqlCommand("DELETE FROM [QueueCallLogSummary] WHERE [QueueNumber] = @QueueNumber; DELETE FROM [QueueAgents] WHERE [QueueNum] = @QueueNumber;", connection))
                    {
                        cmd.Parameters.Add("@QueueNumber", SqlDbType.NVarChar).Value = queueNumber;
                        cmd.CommandTimeout = 0;
                        await cmd.ExecuteNonQueryAsync();
                    }
                }
                if (removeQueuesInSummary.Count > 0)
                    _log.Information($"Method: DeleteQueuesInQueueCallLogSummary, deleted {removeQueuesInSummary.Count} queue(s)");
            }
            catch (Exception ex)
            {
                _log.Error($"Method: DeleteQueuesInQueueCallLogSummary(), ERROR: '{ex.Message}'");
            }
        }

        /// <summary>
        /// Gives a new agent the AgentStatus (quota) row of its department.
        /// </summary>
        private async Task CreateAgentStatus(string extension, string agentName, int groupId, string groupName)
        {
            // agentName is used only in the debug log. InsertAgentStatus takes the group name
            // before the group id, the reverse of this method's parameter order.
            if (_mySettings.Mydebug)
                _log.Information($"Method: CreateAgentStatus, extension = '{extension}', agentName = '{agentName}', groupName = '{groupName}'");
            await InsertAgentStatus(extension, groupName, groupId);
        }

        /// <summary>
        /// A reader value as an int: 0 when it is null or DBNull.
        /// </summary>
        private int CheckIntNull1(object item)
        {
            // Any other value goes through Convert.ToInt32. It parses numeric strings, rounds
            // fractional numbers half to even (2.5 becomes 2), and throws on non-numeric text or
            // values outside the int range.
            if (item == null || item == DBNull.Value)
                return 0;
            return Convert.ToInt32(item);
        }
    }
}

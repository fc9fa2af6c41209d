/*
 * Records phone-system call and agent activity in SQL Server tables and stored procedures. Most
 * methods build their own connection from _mySettings.ConnectionString, while
 * UpdateAgentPhoneStatus and GetQueueName run on an already open connection passed in by the
 * caller. DeleteQueueAgentsInfo calls GetQueueName on its own connection, and InsertAgentInfo
 * passes its open connection to InsertCallLogSummary. Every method catches exceptions, writes them
 * to _log and returns normally, so callers never see a database failure except through
 * IsExtensionExists returning false.
 */
using _BRIVOLIA_Competitive_Wallboard.Settings;
using Microsoft.Data.SqlClient;
using PrireDor.Models.TcxClones;
using System.Data;
using System.Text;

namespace _BRIVOLIA_Competitive_Wallboard.Services
{
    public partial class DataAccess : IDataAccess
    {
        public async Task UpdateCallLogInfo(string extension, string callId, string queueNumber, string PhoneNumber, bool isOutboundCall, bool isInternalCall, int HCallId, bool isTransfer, int ConnectionId, string AgentName)
        {
            // The outer catch covers failures raised before the inner try, such as building a
            // SqlConnection from a malformed connection string.
            try
            {
                using (var connectionUpdate = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        connectionUpdate.Open();

                        using (SqlCommand cmd = new SqlCommand("dbo.UpdateCallLogInfo", connectionUpdate))
                        {
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            cmd.Parameters.Add("@CallId", SqlDbType.NVarChar).Value = callId;
                            cmd.Parameters.Add("@QueueNumber", SqlDbType.NVarChar).Value = queueNumber ?? (object)DBNull.Value;
                            cmd.Parameters.Add("@PhoneNumber", SqlDbType.NVarChar).Value = PhoneNumber;
                            cmd.Parameters.Add("@IsOutboundCall", SqlDbType.Bit).Value = isOutboundCall;
                            cmd.Parameters.Add("@IsInternalCall", SqlDbType.Bit).Value = isInternalCall;
                            cmd.Parameters.Add("@HCallId", SqlDbType.BigInt).Value = HCallId;
                            cmd.Parameters.Add("@IsTransfer", SqlDbType.Bit).Value = isTransfer;
                            cmd.Parameters.Add("@CurrentTime", SqlDbType.DateTime).Value = DateTime.UtcNow;
                            cmd.Parameters.Add("@ConnectionId", SqlDbType.BigInt).Value = ConnectionId;
                            cmd.Parameters.Add("@AgentName", SqlDbType.NVarChar).Value = AgentName;
                            await cmd.ExecuteNonQueryAsync();  // Asynchronously execute the command
                        }
                    }
                    catch (Exception exception)
                    {
                        _log.Error("Method: UpdateCallLogInfo, ERROR: " + exception.Message);
                    }
                    finally
                    {
                        // Closing in finally returns the connection to the pool even when the
                        // procedure throws. The State check skips Close when Open itself failed,
                        // and the using block disposes the connection afterwards.
                        if (connectionUpdate.State == ConnectionState.Open)
                        {
                            connectionUpdate.Close();
                        }

                    }
                }
            }
            catch (Exception exception)
            {
                _log.Error("Method: UpdateCallLogInfo, ERROR: " + exception.Message);
            }

        }

        /// <summary>
        /// Waits two seconds, then calls dbo.UpdatedAnsweredTime with a two-second window plus
        /// reporting settings read from _mySettings. Because the delay comes first, any caller that
        /// awaits this method is held for at least two seconds even when the database write fails.
        /// </summary>
        public async Task UpdatedAnsweredTime(string extension, string callId, string queueNumber, string PhoneNumber, bool isOutboundCall, bool isInternalCall, int HCallId, bool isTransfer, int ConnectionId)
        {
            try
            {
                // The delay runs before the connection is opened, so no pooled connection is held
                // while waiting.
                await Task.Delay(2000);

                using (var connectionUpdate = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        connectionUpdate.Open();

                        using (SqlCommand cmd = new SqlCommand("dbo.UpdatedAnsweredTime", connectionUpdate))
                        {
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            cmd.Parameters.Add("@CallId", SqlDbType.NVarChar).Value = callId;
                            cmd.Parameters.Add("@QueueNumber", SqlDbType.NVarChar).Value = queueNumber ?? (object)DBNull.Value;
                            cmd.Parameters.Add("@PhoneNumber", SqlDbType.NVarChar).Value = PhoneNumber;
                            cmd.Parameters.Add("@IsOutboundCall", SqlDbType.Bit).Value = isOutboundCall;
                            cmd.Parameters.Add("@IsInternalCall", SqlDbType.Bit).Value = isInternalCall;
                            cmd.Parameters.Add("@HCallId", SqlDbType.BigInt).Value = HCallId;
                            cmd.Parameters.Add("@IsTransfer", SqlDbType.Bit).Value = isTransfer;
                            // CallStart and CallEnd come from two separate UtcNow reads, so the
                            // window is two seconds plus a tiny gap. Example: if UtcNow is
                            // 10:00:05, CallStart is 10:00:03 and CallEnd is 10:00:05.
                            cmd.Parameters.Add("@CallStart", SqlDbType.DateTime).Value = DateTime.UtcNow.AddSeconds(-2);
                            cmd.Parameters.Add("@CallEnd", SqlDbType.DateTime).Value = DateTime.UtcNow;
                            cmd.Parameters.Add("@ConnectionId", SqlDbType.BigInt).Value = ConnectionId;
                            
                            // A null or empty setting sends SQL NULL. Otherwise the raw setting
                            // string is placed in a Time parameter, so it must be text that
                            // SqlClient can turn into a time of day. If that conversion throws,
                            // the inner catch logs it and nothing is written.
                            if (string.IsNullOrEmpty(_mySettings.CallCountStartTime))
                            {
                                cmd.Parameters.AddWithValue("@CallCountStartTime", DBNull.Value);
                            }
                            else
                            {
                                cmd.Parameters.Add("@CallCountStartTime", SqlDbType.Time).Value = _mySettings.CallCountStartTime;
                            }

                            // Uses the same rule as CallCountStartTime: empty or null becomes
                            // NULL, and any other text is bound as a Time value.
                            if (string.IsNullOrEmpty(_mySettings.CallCountEndTime))
                            {
                                cmd.Parameters.AddWithValue("@CallCountEndTime", DBNull.Value);
                            }
                            else
                            {
                                cmd.Parameters.Add("@CallCountEndTime", SqlDbType.Time).Value = _mySettings.CallCountEndTime;

                            }
                            // The procedure receives 0 or 1 in either case. The false branch
                            // infers the type from an int through AddWithValue, and the true
                            // branch declares Bit explicitly.
                            if (_mySettings.Shiftresult == false)
                            {
                                cmd.Parameters.AddWithValue("@ShiftResult", 0);
                            }
                            else
                            {
                                cmd.Parameters.Add("@ShiftResult", SqlDbType.Bit).Value = 1;
                            }

                            // @Duration gets the parsed integer only when MinCallDuration holds a
                            // valid int. Example: "30" gives 30, and "abc" gives NULL. A null
                            // setting passes the != "" test, but int.TryParse(null) returns false,
                            // so it also ends as NULL.
                            if (_mySettings.MinCallDuration != "")
                            {
                                int duration;

                                if (int.TryParse(_mySettings.MinCallDuration, out duration))
                                {
                                    cmd.Parameters.AddWithValue("@Duration", duration);
                                }
                                else
                                {
                                    cmd.Parameters.AddWithValue("@Duration", DBNull.Value);
                                }

                            }
                            else
                            {
                                cmd.Parameters.AddWithValue("@Duration", DBNull.Value);
                            }

                         
                            await cmd.ExecuteNonQueryAsync();  // Asynchronously execute the command

                        }
                    }
                    catch (Exception exception)
                    {
                        _log.Error("Method: UpdateCallLogInfo, ERROR: " + exception.Message);
                    }
                    finally
                    {
                        if (connectionUpdate.State == ConnectionState.Open)
                        {
                            connectionUpdate.Close();
                        }

                    }
                }
            }
            catch (Exception exception)
            {
                _log.Error("Method: UpdateCallLogInfo, ERROR: " + exception.Message);
            }

        }

        /// <summary>
        /// Resets live wallboard counters. The first statement zeroes every QueueCallLogSummary
        /// row, with no WHERE clause, and sets both wait times to '00:00:00'. The second clears
        /// AgentBusy and InQueueCall on every QueueAgents row. The two statements run on one
        /// connection without a transaction, so if the second fails the first stays applied.
        /// </summary>
        public async Task ModifyQueueCounters()
        {
            try
            {

                using (var connectionUpdate = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        await connectionUpdate.OpenAsync();
                        string sql;
                        using (SqlCommand cmd = new SqlCommand("", connectionUpdate))
                        {
                            sql = "UPDATE [QueueCallLogSummary] SET [TotalAgents]=0,[AvailableAgents]=0,[AgentInCall]=0,[WaitingCalls]=0, ";
                            sql += " [TotalCalls]=0,[AnsweredCalls]=0,[AbandonedCalls]=0,[AverageWaitTime]='00:00:00',[LongestWaitTime]='00:00:00'";
                            cmd.CommandText = sql;
                            // A CommandTimeout of 0 lets the summary reset run with no time limit.
                            // cmd1 keeps the default 30-second timeout.
                            cmd.CommandTimeout = 0;
                            // The command runs synchronously, so the thread is blocked until SQL
                            // Server finishes even though the connection was opened
                            // asynchronously.
                            cmd.ExecuteNonQuery();
                        }

                        using (SqlCommand cmd1 = new SqlCommand("UPDATE [QueueAgents] SET [AgentBusy]=0,[InQueueCall]=0", connectionUpdate))
                        {
                            cmd1.ExecuteNonQuery();
                        }

                    }
                    catch (Exception exception)
                    {
                        _log.Error("Method: ModifyQueueCounters, ERROR: " + exception.Message);
                    }
                    finally
                    {
                        if (connectionUpdate.State == ConnectionState.Open)
                        {
                            await connectionUpdate.CloseAsync();
                        }
                    }
                }

            }
            catch (Exception exception)
            {
                _log.Error($"Method: ModifyQueueCounters(). ERROR: '{exception.Message}'");
            }


        }

        /// <summary>
        /// Runs on the caller's connection, which must already be open; this method neither opens
        /// nor closes it. It first sets PhoneStatus in CallLogSummary for the extension, then
        /// adjusts QueueAgents for two statuses only. Example: "Available" sets IsProcessed to 1
        /// and clears AgentBusy and InQueueCall. "Ringing" sets IsProcessed to 0 and leaves
        /// QueueAgents unchanged.
        /// </summary>
        public async Task UpdateAgentPhoneStatus(string extension, string status, SqlConnection connection)
        {
            var result = string.Empty;

            try
            {
                // The IsProcessed clause is added to the SQL text only when status is not
                // "Connected", so that the parameter added below is present exactly when the text
                // refers to it. The status value itself travels as a parameter.
                using (SqlCommand cmd = new SqlCommand("UPDATE [CallLogSummary] SET [PhoneStatus] = @PhoneStatus"
                + (status != "Connected" ? ", [IsProcessed] = @IsProcessed" : "")                
                + " WHERE [Extension] = @Extension;", connection))
                {
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                    cmd.Parameters.Add("@PhoneStatus", SqlDbType.NVarChar).Value = status;
                    if (status != "Connected")
                    {                       
                        // "Ringing" and "Dialing" leave the row unprocessed (0). Every other
                        // status except "Connected" marks it processed (1). The comparisons are
                        // case-sensitive ordinal string matches.
                        cmd.Parameters.Add("@IsProcessed", SqlDbType.BigInt).Value = ((status == "Ringing" || status=="Dialing") ? 0 : 1);
                    }
                    cmd.CommandTimeout = 0;
                    var recordsAffected = cmd.ExecuteNonQuery();
                    result = "Success";
                }

                // Only "Connected" and "Available" touch QueueAgents. Other statuses, and
                // differently cased spellings of these two, fall through with only the
                // CallLogSummary update applied.
                switch (status)
                {
                 
                    case "Connected":               
                        using (SqlCommand cmd = new SqlCommand("UPDATE [QueueAgents] SET [AgentBusy] =1 WHERE  [Extension] = @Extension", connection))
                        {
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            cmd.CommandTimeout = 0;
                            var recordsAffected = cmd.ExecuteNonQuery();
                        }
                        break;


                    case "Available":
                        // Becoming available clears both the busy flag and the in-queue-call flag
                        // for every queue row of this extension.
                        using (SqlCommand cmd = new SqlCommand("UPDATE [QueueAgents] SET [AgentBusy] = 0,[InQueueCall]=0 WHERE [Extension] = @Extension;", connection))
                        {
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            cmd.CommandTimeout = 0;
                            var recordsAffected = cmd.ExecuteNonQuery();
                            result = "Success";
                        }
                        break;
                }

            }
            catch (Exception exception)
            {
                result = "Error";
                _log.Error("Method: UpdateAgentPhoneStatus, ERROR: " + exception.Message);

            }
        }


        /// <summary>
        /// Returns true when at least one Agent row has this extension. The read uses NOLOCK, so it
        /// can count rows from transactions that are not yet committed.
        /// </summary>
        public async Task<bool> IsExtensionExists(string extension)
        {
            try
            {
                // returnValue starts at 0 and stays 0 if the query fails in the inner catch. A
                // false result therefore means either "no such agent" or "lookup failed".
                var returnValue = 0;
                using (var connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        await connection.OpenAsync();
                        string sql = "SELECT count(*) FROM [Agent] WITH (NOLOCK) Where [Extension] = @Extension ";
                        using (var command = new SqlCommand(sql, connection))
                        {
                            // A null extension is sent as SQL NULL. Under standard ANSI NULL
                            // comparison, [Extension] = NULL matches no row, so the count is 0 and
                            // the method returns false.
                            command.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = (object)extension ?? DBNull.Value;
                            command.CommandTimeout = 0;
                            object scalarResult = command.ExecuteScalar();
                            returnValue = Convert.ToInt32(scalarResult);
                        }
                    }
                    catch (Exception exception)
                    {
                        _log.Error("Method: IsExtensionExists(), ERROR: " + exception.Message);
                    }
                    finally
                    {
                        if (connection.State == ConnectionState.Open)
                        {
                            await connection.CloseAsync();
                        }

                    }
                }

                if (returnValue == 0)
                {
                    return false;
                }

                return true;
            }
            catch (Exception exception)
            {
                _log.Error($"Method: IsExtensionExists(), extension = '{extension}', ERROR: '{exception.Message}'");
                return false;
            }

        }

        /// <summary>
        /// Syncs QueueAgents with the caller's queue membership in two phases on one connection.
        /// First it inserts any missing (extension, queue) row described by queueAgents. Then it
        /// deletes this extension's rows whose queue is not listed in joinQueues. Inserts use each
        /// QueueAgent's own DN.Number, while deletes use the extension argument. No transaction
        /// wraps the phases, so a failure part way through keeps the rows already inserted.
        /// </summary>
        public async Task DeleteQueueAgentsInfo(string extension, string joinQueues, List<QueueAgent> queueAgents, int departmentId, string departmentName)
        {
            try
            {
                using (var connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    await connection.OpenAsync();

                    // One existence-check command is prepared once and reused for every queue
                    // agent; only its parameter values change on each pass.
                    var cmdExist = new SqlCommand(
                        "SELECT COUNT(*) FROM [QueueAgents] WHERE [Extension] = @Extension AND [QueueNum] = @QueueNum", connection);
                    using (cmdExist)
                    {
                        cmdExist.Parameters.Add("@Extension", SqlDbType.NVarChar);                    
                        cmdExist.Parameters.Add("@QueueNum", SqlDbType.NVarChar);
                        
                        // A null queueAgents list is treated as empty, which skips straight to the
                        // delete phase.
                        foreach (var q in queueAgents ?? Enumerable.Empty<QueueAgent>())
                        {
                            var ext = q.DN.Number;
                            // The queue number is trimmed before both the existence check and the
                            // insert, so " 8001" and "8001" refer to the same row. The extension
                            // is used untrimmed.
                            var queueNum = q.Queue.Number.Trim();
                            ((SqlParameter)cmdExist.Parameters["@Extension"]).Value = ext;
                            ((SqlParameter)cmdExist.Parameters["@QueueNum"]).Value = queueNum;
                            cmdExist.CommandTimeout = 0;
                            object scalar = await cmdExist.ExecuteScalarAsync().ConfigureAwait(false);
                            int found = Convert.ToInt32(scalar);
                            if (found == 0)
                            {
                                // The queue name is looked up on this same open connection. When
                                // no summary row exists, the name becomes an empty string.
                                string? getQueueName = await GetQueueName(queueNum, connection).ConfigureAwait(false);
                                var queueName = getQueueName ?? string.Empty;
                                using var cmdInsert = new SqlCommand(
                                @"INSERT INTO [QueueAgents] 
                                    ([Extension],[QueueNum],[IsLoggedIn],[QueueName],[AgentBusy],[InQueueCall],[DepartmentId],[DepartmentName]) 
                                    VALUES (@Extension, @QueueNum, @IsLoggedIn, @QueueName,@AgentBusy,@InQueueCall,@DepartmentId,@DepartmentName)", connection);
                                cmdInsert.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = ext;
                                cmdInsert.Parameters.Add("@QueueNum", SqlDbType.NVarChar).Value = queueNum;
                                // New rows start logged in, not busy and not on a queue call.
                                cmdInsert.Parameters.Add("@IsLoggedIn", SqlDbType.Bit).Value = 1;
                                cmdInsert.Parameters.Add("@AgentBusy", SqlDbType.Bit).Value = 0;
                                cmdInsert.Parameters.Add("@InQueueCall", SqlDbType.Bit).Value = 0;
                                cmdInsert.Parameters.Add("@QueueName", SqlDbType.NVarChar).Value = queueName;
                                cmdInsert.Parameters.Add("@DepartmentId", SqlDbType.Int).Value = departmentId;
                                // A null departmentName is stored as an empty string.
                                cmdInsert.Parameters.Add("@DepartmentName", SqlDbType.NVarChar).Value = (object?)departmentName ?? string.Empty;
                                cmdInsert.CommandTimeout = 0;
                                await cmdInsert.ExecuteNonQueryAsync().ConfigureAwait(false);
                            }
                        }
                    }


                    // 3) Build the keep-list from joinQueues (optional)
                    var keep = new List<string>();
                    // Parsing happens in a fixed order: split on commas, trim whitespace, trim
                    // quotes, drop empties, then dedupe ignoring case. Example: " '8001',
                    // \"8002\",,8001 " becomes ["8001","8002"]. Whitespace inside quotes, as in "'
                    // 8001'", survives because whitespace is trimmed before quotes.
                    if (!string.IsNullOrWhiteSpace(joinQueues))
                    {
                        keep = joinQueues.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(s => s.Trim().Trim('\'', '"'))
                            .Where(s => !string.IsNullOrEmpty(s))
                            .Distinct(StringComparer.OrdinalIgnoreCase)
                            .ToList();
                    }

                    // 4) Delete rows
                    if (keep == null || keep.Count == 0)
                    {
                        // Agent no longer in any queue → delete all of their rows

                        cmdExist = new SqlCommand(
                        "DELETE FROM [QueueAgents] WHERE [Extension] = @Extension", connection);
                        // This branch must return before the NOT IN statement below, because an
                        // empty keep list would produce "NOT IN ()", which is invalid SQL.
                        using (cmdExist)
                        {
                            cmdExist.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            cmdExist.CommandTimeout = 0;
                            await cmdExist.ExecuteNonQueryAsync().ConfigureAwait(false);
                            return;
                        }
                    }

                    // Build parameterized IN list
                    var qParams = keep.Select((q, i) => $"@q{i}").ToArray();
                    // Each keep entry gets its own placeholder, and only these names enter the SQL
                    // text. Example: keep ["8001","8002"] yields "NOT IN (@q0,@q1)", and the loop
                    // below binds "8001" to @q0 and "8002" to @q1.
                    var sqlDel = $@"
                    DELETE FROM [QueueAgents]
                    WHERE [Extension] = @Extension
                      AND [QueueNum] NOT IN ({string.Join(",", qParams)})";
                    // Reassigning cmdExist is allowed because the earlier command was already
                    // disposed when its using block ended.
                    cmdExist = new SqlCommand(sqlDel, connection);
                    using (cmdExist)
                    {
                        cmdExist.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                        for (int i = 0; i < keep.Count; i++)
                            cmdExist.Parameters.Add(qParams[i], SqlDbType.NVarChar).Value = keep[i];

                        cmdExist.CommandTimeout = 0;
                        await cmdExist.ExecuteNonQueryAsync().ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Method: DeleteQueueAgentsInfo, ERROR: " + ex.Message);
            }
        }



        /// <summary>
        /// Inserts one Agent row with an empty photo and a UTC presence-change time, storing
        /// presence as both Presence and CustomStatus. It then calls CreateAgentStatus and
        /// InsertCallLogSummary in that order.
        /// </summary>
        public async Task InsertAgentInfo(string extension, string agentName, string presence, string color, int groupId, string groupName)
        {
            try
            {

                StringBuilder sb = new();
                sb.Append("INSERT INTO [Agent]([Extension],[Photo],[AgentName],[PresenceChangeTime],[Presence],[CustomStatus],[CustomColor]) VALUES");
                sb.Append(" (@Extension , @Photo, @AgentName, @PresenceChangeTime, @Presence,@CustomStatus,@CustomColor)");
                using (var connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        connection.Open();

                        using (SqlCommand cmd = new SqlCommand(sb.ToString(), connection))
                        {
                            cmd.CommandTimeout = 0;
                            cmd.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            cmd.Parameters.Add("@Active", SqlDbType.BigInt).Value = 0;
                            cmd.Parameters.Add("@Photo", SqlDbType.NVarChar).Value = string.Empty;
                            cmd.Parameters.Add("@QuotaDay", SqlDbType.BigInt).Value = 0;
                            cmd.Parameters.Add("@QuotaMonth", SqlDbType.BigInt).Value = 0;
                            cmd.Parameters.Add("@InBoundDayQuota", SqlDbType.BigInt).Value = 0;
                            cmd.Parameters.Add("@InBoundMonthQuota", SqlDbType.BigInt).Value = 0;
                            cmd.Parameters.Add("@QuotaWeek", SqlDbType.Int).Value = 0;
                            cmd.Parameters.Add("@InBoundWeekQuota", SqlDbType.Int).Value = 0;
                            cmd.Parameters.Add("@AgentName", SqlDbType.NVarChar).Value = agentName;
                            cmd.Parameters.Add("@PresenceChangeTime", SqlDbType.DateTime).Value = DateTime.UtcNow;
                            cmd.Parameters.Add("@Presence", SqlDbType.NVarChar).Value = presence;
                            cmd.Parameters.Add("@CustomStatus", SqlDbType.NVarChar).Value = presence;
                            cmd.Parameters.Add("@CustomColor", SqlDbType.NVarChar).Value = color;
                            cmd.ExecuteNonQuery();
                        }
                        // Both follow-up calls run only if the insert succeeded; an exception
                        // above skips them and jumps to the inner catch. InsertCallLogSummary
                        // receives this connection while it is still open, so it has to run before
                        // the finally block closes it.
                        await CreateAgentStatus(extension, agentName, groupId, groupName);
                        await InsertCallLogSummary(connection, extension, presence);
                    }
                    catch (Exception exception)
                    {
                        _log.Error("Method: InsertAgentInfo, ERROR: " + exception.Message);
                    }
                    finally
                    {
                        if (connection.State == ConnectionState.Open)
                        {
                            connection.Close();
                        }

                    }
                }
            }
            catch (Exception exception)
            {
                _log.Error("Method: InsertAgentInfo, ERROR: " + exception.Message);
            }
        }

        /// <summary>
        /// Runs on the caller's open connection. If several rows share the queue number, it returns
        /// the first row's QueueName. On error it logs and returns an empty string, so null is not
        /// returned even though the return type allows it.
        /// </summary>
        public async Task<string?> GetQueueName(string queueNumber, SqlConnection connection)
        {
            string queueName = string.Empty;
            try
            {
                using ( var command = new SqlCommand("SELECT [QueueName] FROM [QueueCallLogSummary] WHERE [QueueNumber] = @QueueNumber", connection))
                {
                    command.Parameters.Clear();
                    command.Parameters.Add("@QueueNumber", SqlDbType.NVarChar).Value = queueNumber;
                    // ExecuteScalar yields null when no row matches and DBNull when the column is
                    // NULL. Convert.ToString maps both to an empty string.
                    queueName = Convert.ToString(command.ExecuteScalar());                   
                }
            }
            catch (Exception exception)
            {
                _log.Error("Method: GetQueueName, ERROR: " + exception.Message);
            }

            return queueName;
        }

    }
}

/*
 * Reads and writes the wallboard's SQL Server tables for agent presence, agent status rows, queue
 * calls and extension groups. Every method except ClearStuckCalls opens its own SqlConnection from
 * _mySettings.ConnectionString; ClearStuckCalls runs on a connection the caller supplies. Every
 * method catches and logs its own exceptions through _log instead of letting them reach the
 * caller, so a database failure usually looks like an empty or default result. Presence changes go
 * through UpdateAgentPresenceDetails, which records how long the previous presence lasted, and
 * UpdateAgentStatus, which upserts the AgentStatus row and copies the status onto recently ended
 * CallLogSummary rows. The group methods keep ExtensionGroup, AgentStatus and QueueAgents aligned
 * by group id and name, and GetMissingExtensionGroups stores groups returned by
 * WallboardServiceLibrary.rsClient that are not yet in ExtensionGroup.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using _BRIVOLIA_Competitive_Wallboard.Settings;
using System.Threading.Tasks;
using static _BRIVOLIA_Competitive_Wallboard.Services.Enums;
using Serilog;
using PrireDor.Models.TcxClones;

namespace _BRIVOLIA_Competitive_Wallboard.Services
{
    /// <summary>
    /// Class DataAccess.
    /// </summary>
    public partial class DataAccess : IDataAccess
    {
        /// <summary>
        /// Updates the agent presence details.
        /// </summary>
        /// <param name="extension">The extension.</param>
        /// <param name="presence">The presence.</param>
        public async void UpdateAgentPresenceDetails(string extension, string presence, string CustomStatus)
        {
            DataTable dt1 = new DataTable();
            // Looks up the agent's last stored presence, appends one history row to
            // AgentPresenceStatus describing the presence being left, then stamps the new presence
            // on that extension's CallLogSummary rows. The order matters because the history row
            // needs the values read before anything is overwritten. Being async void with no
            // await, it runs to completion on the caller's thread, and the caller gets no task and
            // sees errors only in the log.
            try
            {
                // TOP 1 limits the read to at most one Agent row for the extension, so the loop
                // below runs zero or one time.
                string query = " SELECT TOP 1 [PresenceChangeTime],[Presence],[CustomStatus] FROM [Agent] WHERE [Extension] = @Extension ";

                string prevPresence = string.Empty;
                string prevCustomStatus = string.Empty;
                // Fallback used when no Agent row exists or its PresenceChangeTime is NULL: the
                // history row then spans only the last minute, e.g. a call at 10:05:00 UTC records
                // a start of 10:04:00.
                DateTimeOffset presenceChangeTime = DateTime.UtcNow.AddMinutes(-1);

                using (SqlConnection connUpdate = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        connUpdate.Open();
                        using (SqlCommand cmd = new SqlCommand(query, connUpdate))
                        {
                            cmd.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;

                            // A CommandTimeout of 0 means the command may wait without limit;
                            // commands in this file that do not set it use the provider default.
                            cmd.CommandTimeout = 0;
                            using (SqlDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    if (reader["PresenceChangeTime"] != DBNull.Value)
                                    {
                                        // The unboxing cast expects the column to come back as a
                                        // DateTimeOffset; any other stored type throws here and
                                        // lands in the inner catch, skipping the insert and
                                        // update.
                                        presenceChangeTime = (DateTimeOffset)reader["PresenceChangeTime"];
                                    }
                                    prevPresence = Convert.ToString(reader["Presence"]);
                                    // The CustomStatus setting decides where the previous custom
                                    // status comes from: text that parses as true reads
                                    // Agent.CustomStatus, while false or an empty setting reuses
                                    // the previous presence. Convert.ToBoolean throws on any other
                                    // text, which sends control to the inner catch and skips both
                                    // writes.
                                    if (!string.IsNullOrEmpty(_mySettings.CustomStatus))
                                    {
                                        if (Convert.ToBoolean(_mySettings.CustomStatus))
                                        {
                                            prevCustomStatus = Convert.ToString(reader["CustomStatus"]);
                                        }
                                        else
                                        {
                                            prevCustomStatus = prevPresence;
                                        }

                                    }
                                    else
                                    {
                                        prevCustomStatus = prevPresence;//this is to maintain backward compatibility.
                                    }
                                }
                            }
                        }

                        // The reader above has been disposed by this point, which SqlClient
                        // requires before another command runs on the same connection unless
                        // multiple active result sets are enabled.
                        query = " INSERT INTO [AgentPresenceStatus] ([Extension], [Status] , [PreviousStatus], [StartTime], [EndTime],[CustomStatus])  VALUES (@Extension, @Status, @PreviousStatus, @StartTime, @EndTime,@CustomStatus) ";

                        using (SqlCommand cmd = new SqlCommand(query, connUpdate))
                        {
                            cmd.Parameters.Clear();
                            cmd.CommandTimeout = 0;
                            cmd.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            cmd.Parameters.Add("@Status", SqlDbType.NVarChar).Value = presence.ToString();

                            // The incoming CustomStatus only acts as a switch here, and its own
                            // value is never written. When it is non-empty the row stores the
                            // previous custom status read above, otherwise the previous presence.
                            // With the setting off, both branches store the same value.
                            if (!string.IsNullOrEmpty(CustomStatus))
                            {
                                cmd.Parameters.Add("@CustomStatus", SqlDbType.NVarChar).Value = prevCustomStatus;
                            }
                            else
                            {
                                cmd.Parameters.Add("@CustomStatus", SqlDbType.NVarChar).Value = prevPresence;
                            }

                            // An extension with no Agent row, or with an empty Presence, is
                            // recorded with PreviousStatus "Not found".
                            if (!string.IsNullOrEmpty(prevPresence))
                            {
                                cmd.Parameters.Add("@PreviousStatus", SqlDbType.NVarChar).Value = prevPresence;
                            }
                            else
                            {
                                cmd.Parameters.Add("@PreviousStatus", SqlDbType.NVarChar).Value = "Not found";
                            }

                            // StartTime is when the previous presence began and EndTime is now,
                            // both in UTC, so the row spans how long the previous presence lasted,
                            // while Status already holds the new one.
                            cmd.Parameters.Add("@StartTime", SqlDbType.DateTime).Value = presenceChangeTime.UtcDateTime;
                            cmd.Parameters.Add("@EndTime", SqlDbType.DateTime).Value = DateTime.UtcNow;
                            cmd.ExecuteNonQuery();
                        }

                        // Every CallLogSummary row for the extension receives the new presence,
                        // with no time filter, unlike the three-second window used in
                        // UpdateAgentStatus.
                        query = " UPDATE CallLogSummary SET [PresenceStatus] = @PresenceStatus WHERE Extension= @Extension ";

                        using (SqlCommand cmd = new SqlCommand(query, connUpdate))
                        {
                            cmd.Parameters.Clear();
                            cmd.CommandTimeout = 0;
                            cmd.Parameters.Add("@PresenceStatus", SqlDbType.NVarChar).Value = presence;
                            cmd.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            cmd.ExecuteScalar();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure in opening the connection or in the three commands ends up
                        // here. Later steps are skipped, and earlier ones remain written because
                        // no transaction is used.
                        _log.Error("Method: UpdateAgentPresenceDetails, ERROR: " +ex.Message);
                    }
                    finally
                    {
                        if (connUpdate.State == ConnectionState.Open)
                        {
                            connUpdate.Close();
                        }
                    }
                }



            }
            catch (Exception ex)
            {
                // Reached only for exceptions outside the inner try, such as SqlConnection
                // rejecting a malformed connection string.
                _log.Error($"Method: UpdateAgentPresenceDetails(). extension = '{extension}', presence = '{presence}', ERROR = '{ex.Message}' ");
            }

        }

        /// <summary>
        /// Updates the agent status.
        /// </summary>
        /// <param name="extension">The extension.</param>
        /// <param name="presence">The presence.</param>
        /// <param name="CustomStatus">The custom status.</param>
        /// <param name="color">The color.</param>
        public async void UpdateAgentStatus(string extension, string presence, string CustomStatus, string color)
        {
            DataTable dt1 = new DataTable();
            // Upserts the extension's AgentStatus row keyed by Extension. Only when a row already
            // existed does it then copy the new custom status and presence onto that extension's
            // calls that ended within the last three seconds. Like UpdateAgentPresenceDetails, it
            // is async void with no await, so it finishes before returning and reports failures
            // only through the log.
            try
            {
                // The count chooses the branch: 0 means insert, and any other count means update.
                // The update then touches every row with that Extension.
                string query = " SELECT COUNT(*) FROM [AgentStatus] WHERE [Extension] = @Extension";


                int returnValue = 0;
                
                // Base statement for the follow-up update. It only matches calls where HUExtension
                // is the agent, both times are set, the end fell within three seconds of the
                // server's GETDATE(), and the stored value differs from the new one. For example,
                // a call ending at 10:00:00 is updated by a run at 10:00:02 but not by one at
                // 10:00:04. Rows whose BoardCustomStatus is NULL never pass the <> test.
                string query2 = " UPDATE CallLogSummary Set BoardCustomStatus = @ChangeBoardCustomStatus WHERE HUExtension= @Extension AND CallStartTime IS NOT NULL AND CallEndTime IS NOT NULL AND CallEndTime > DATEADD(SECOND,-3,GETDATE()) AND BoardCustomStatus <> @CurrentBoardCustomStatus "; 

                using (SqlConnection connUpdate = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {

                        connUpdate.Open();
                        using (SqlCommand cmd = new SqlCommand(query, connUpdate))
                        {
                            cmd.CommandTimeout = 0;
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            cmd.Parameters.Add("@GroupName", SqlDbType.NVarChar).Value = presence.ToString();
                            cmd.Parameters.Add("@IsAgent", SqlDbType.NVarChar).Value = false;

                            cmd.Parameters.Add("@LastUpdated", SqlDbType.DateTime).Value = DateTime.Now.ToUniversalTime();


                            object value = cmd.ExecuteScalar();
                            returnValue = Convert.ToInt32(value);

                            // A new row takes its GroupName from the presence value and records
                            // Color and IsAgent, but no OldStatus or custom status. An existing
                            // row gets the new Status, OldStatus "NA", the custom status and fresh
                            // timestamps, while its GroupName and Color are left as they were.
                            if (returnValue == 0)
                            {

                            query = "INSERT INTO [AgentStatus] ([Extension],[GroupName],[Status],[IsAgent],[Color],[LastUpdated]) VALUES (@Extension, @GroupName, @Status, @IsAgent, @Color,@LastUpdated)";

                        }
                            else
                            {
                                query = "UPDATE [AgentStatus] SET [Status] = @Status, [OldStatus] = @OldStatus, CustomStatus = @CustomStatus, CustomStatusLastUpdated = @CustomStatusLastUpdated, [LastUpdated] = @LastUpdated WHERE [Extension] = @Extension";

                            // The presence statement is appended to the same batch, so both
                            // CallLogSummary updates go in one round trip. It is built only in the
                            // update branch because query2 runs only then.
                            query2 = query2 +" UPDATE CallLogSummary Set PresenceStatus = @PresenceStatus WHERE HUExtension= @Extension AND CallStartTime IS NOT NULL AND CallEndTime IS NOT NULL AND CallEndTime > DATEADD(SECOND,-3,GETDATE()) AND PresenceStatus <> @CurrentPresenceStatus ";
                            }
                        }


                        // One parameter set serves both the INSERT and the UPDATE text; each
                        // statement reads only the names it contains.
                        using (SqlCommand cmd = new SqlCommand(query, connUpdate))
                        {
                            cmd.CommandTimeout = 0;
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            cmd.Parameters.Add("@GroupName", SqlDbType.NVarChar).Value = presence.ToString();
                            cmd.Parameters.Add("@Status", SqlDbType.NVarChar).Value = presence;
                            cmd.Parameters.Add("@OldStatus", SqlDbType.NVarChar).Value = "NA";
                            var _customStatus = CustomStatus;
                            cmd.Parameters.Add("@IsAgent", SqlDbType.NVarChar).Value = false;
                            // A null custom status is sent as DBNull so the column is set to NULL;
                            // SqlClient treats a parameter whose Value is null as not supplied.
                            cmd.Parameters.Add("@CustomStatus", SqlDbType.NVarChar).Value = _customStatus == null ? (object)DBNull.Value : _customStatus;
                            cmd.Parameters.Add("@Color", SqlDbType.NVarChar).Value = color;
                            // LastUpdated and CustomStatusLastUpdated are both UTC values
                            // converted from the local clock.
                            cmd.Parameters.Add("@LastUpdated", SqlDbType.DateTime).Value = DateTime.Now.ToUniversalTime();
                            cmd.Parameters.Add("@CustomStatusLastUpdated", SqlDbType.DateTime).Value = DateTime.Now.ToUniversalTime();
                            cmd.ExecuteNonQuery();

                        }

                        // The CallLogSummary sync runs only when the agent already had a status
                        // row; a first-time insert skips it.
                        if (returnValue != 0)
                        {
                            using (SqlCommand cmd = new SqlCommand(query2, connUpdate))
                            {
                                cmd.Parameters.Clear();
                                cmd.CommandTimeout = 0;
                                // The change and comparison parameters carry the same value, so
                                // the <> test skips rows that already hold it and only rows that
                                // would actually change are written.
                                cmd.Parameters.Add("@ChangeBoardCustomStatus", SqlDbType.NVarChar).Value = CustomStatus;
                                cmd.Parameters.Add("@CurrentBoardCustomStatus", SqlDbType.NVarChar).Value = CustomStatus;
                                cmd.Parameters.Add("@PresenceStatus", SqlDbType.NVarChar).Value = presence;
                                cmd.Parameters.Add("@CurrentPresenceStatus", SqlDbType.NVarChar).Value = presence;
                                cmd.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                                cmd.ExecuteScalar();
                            }
                        }
                        
                    }

                    catch (Exception ex)
                    {
                        _log.Error("Method: UpdateAgentStatus, ERROR: " + ex.Message);
                    }
                    finally
                    {
                        if (connUpdate.State == ConnectionState.Open)
                        {
                            connUpdate.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Covers failures outside the inner try, such as constructing the connection.
                _log.Error(string.Format("Method: UpdateAgentStatus(). extension = '{0}', presence = '{1}', ERROR = '{2}' ", extension, presence, ex.Message));
            }


        }

        /// <summary>
        /// Clears the stuck calls.
        /// </summary>
        public async Task ClearStuckCalls(SqlConnection connection, string HCallID)
        {
            // Works on the caller's connection, which must already be open because nothing here
            // opens or closes it. Two read-only queries list active call legs for the log. Then
            // one UPDATE per call type marks as Disconnected any leg not refreshed for longer than
            // that type's limit. A non-empty HCallID narrows every step to that call, while an
            // empty one covers the whole table.
            DateTime now = DateTime.Now.ToUniversalTime();
            DataTable dt1 = new DataTable();
            try
            {

                // Lists legs still Ringing, Connected or Hold whose LastUpdated is more than five
                // minutes before @now, for the four call types named. The IDs are only logged;
                // this query changes nothing.
                const string targetsWithoutClosure = @"SELECT a.CallID 
                FROM QueueCalls a WITH(NOLOCK) 
                WHERE 
                  a.CallStatus in ('Ringing', 'Connected', 'Hold') 
                  AND a.LastUpdated < DATEADD(mi, -5, @now) 
                  AND CallType in ('Inbound', 'Queue', 'Queue Holding', 'Internal') ";

                // Self-joins QueueCalls on CallID and keeps active legs where a joined row has a
                // NULL CallerIsOurs, so a CallID with several rows can be listed more than once.
                // Like the first query, it only feeds the log.
                const string legsWithoutOurObservation = @"SELECT a.CallID 
                FROM QueueCalls a WITH(NOLOCK) 
                LEFT JOIN QueueCalls q with(nolock)  on a.CallID = q.CallID 
                WHERE 
                  a.CallStatus in ('Ringing', 'Connected', 'Hold') 
                  AND a.CallType in ('Inbound', 'Queue', 'Queue Holding',  'Internal') 
                  AND q.CallerIsOurs IS NULL";

                using (SqlCommand cmd = new SqlCommand(targetsWithoutClosure, connection))
                {
                    cmd.Parameters.Add("@now", SqlDbType.DateTime).Value = now;
                    if (!string.IsNullOrEmpty(HCallID))
                    {
                        // The filter is appended after the existing WHERE conditions and narrows
                        // them with AND. This first query can use the bare column, while the
                        // second must qualify it with a. because its self-join makes HCallID
                        // ambiguous.
                        cmd.CommandText = cmd.CommandText + " AND HCallID= @HCallID";
                        cmd.Parameters.AddWithValue("@HCallID", HCallID);
                    }

                    cmd.CommandTimeout = 0;

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        List<string> callIDs = [];
                        // ExecuteReader is synchronous, but rows are read with ReadAsync; a NULL
                        // CallID is added as null because of the as-string conversion.
                        while (await reader.ReadAsync())
                        {
                            callIDs.Add(reader["CallID"] as string);
                        }

                        if (callIDs.Count > 0)
                        {
                            _log.Information("Method: ClearStuckCalls, Clearing {0} calls - missing final status, p1. callIDs: " + string.Join(", ", callIDs));
                        }
                    }
                }

                // This second query runs only after the first reader is disposed, because the
                // shared connection cannot hold two open readers unless multiple active result
                // sets are enabled.
                using (SqlCommand cmd = new SqlCommand(legsWithoutOurObservation, connection))
                {
                    if (!string.IsNullOrEmpty(HCallID))
                    {
                        cmd.CommandText = cmd.CommandText + " AND a.HCallID= @HCallID";
                        cmd.Parameters.AddWithValue("@HCallID", HCallID);
                    }
                    cmd.CommandTimeout = 0;

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        List<string> callIDs = [];
                        while (await reader.ReadAsync())
                        {
                            callIDs.Add(reader["CallID"] as string);
                        }

                        if (callIDs.Count > 0)
                        {
                            _log.Information("Method: ClearStuckCalls, Clearing {0} calls - missing final status, p2. callIDs: " + string.Join(", ", callIDs));
                        }
                    }
                }

                // Minutes of inactivity allowed per call type before a leg is forced to
                // Disconnected: 1540 for External_NonMeeting and 720 for the rest. The keys reach
                // SQL through ToString, so CallType values must equal the enum member names
                // exactly, e.g. Queue_Holding with its underscore.
                Dictionary<CallTypes, int> applicableCallsToTimeout = new()
                                                                    {
                                                                      { CallTypes.External, 720 },
                                                                      { CallTypes.Inbound, 720 },
                                                                      { CallTypes.Inbound2, 720 },
                                                                      { CallTypes.Queue, 720 },
                                                                      { CallTypes.Internal, 720 },

                                                                      { CallTypes.Queue_Holding, 720 },
                                                                      { CallTypes.External_NonMeeting, 1540 }
                                                                    };

                foreach (var item in applicableCallsToTimeout)
                {
                    // The seven entries produce seven UPDATE statements in turn; this branch only
                    // decides whether the HCallID condition is included.
                    if (string.IsNullOrEmpty(HCallID))
                    {
                        // DATEDIFF(mi, ...) counts minute boundaries crossed up to GETUTCDATE(),
                        // and the test is strictly greater. A Queue leg last updated 721 minutes
                        // ago is disconnected, while one at exactly 720 is not. LastUpdated is
                        // reset to @now, so a cleared leg records when it was cleared.
                        SqlCommand cmd = new SqlCommand("UPDATE QueueCalls  WITH(ROWLOCK) SET CallStatus = 'Disconnected', HungupBy = 'None',LastUpdated = @now WHERE CallStatus in ('Ringing', 'Connected', 'Hold') AND CallType = @CallType AND DATEDIFF(mi, LastUpdated, GETUTCDATE()) > @OurViewMaxCallAge", connection);

                        
                        cmd.Parameters.Clear();
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.Add("@now", SqlDbType.DateTime).Value = now.ToString("yyyy-MM-dd HH:mm:ss");
                        // The limit is passed as text and SQL Server converts it to int to compare
                        // with DATEDIFF's integer result, so it must stay a whole number.
                        cmd.Parameters.Add("@OurViewMaxCallAge", SqlDbType.NVarChar).Value = item.Value.ToString();
                        cmd.Parameters.Add("@CallType", SqlDbType.NVarChar).Value = item.Key.ToString();    
                        cmd.ExecuteNonQuery();

                    }
                    else
                    {
                        // Same update as the branch above, restricted to legs with the given
                        // HCallID.
                        SqlCommand cmd = new SqlCommand("UPDATE QueueCalls  WITH(ROWLOCK) SET CallStatus = 'Disconnected', HungupBy = 'None',LastUpdated = @now WHERE CallStatus in ('Ringing', 'Connected', 'Hold') AND CallType = @CallType AND DATEDIFF(mi, LastUpdated, GETUTCDATE()) > @OurViewMaxCallAge AND HCallID=@HCallID", connection);
                      
                        cmd.Parameters.Clear();
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.Add("@now", SqlDbType.DateTime).Value = now.ToString("yyyy-MM-dd HH:mm:ss");
                        cmd.Parameters.Add("@OurViewMaxCallAge", SqlDbType.NVarChar).Value = item.Value.ToString();
                        cmd.Parameters.Add("@CallType", SqlDbType.NVarChar).Value = item.Key.ToString();
                        cmd.Parameters.Add("@HCallID", SqlDbType.NVarChar).Value = HCallID;
                        cmd.ExecuteNonQuery();
                    }
                }

                _log.Information("Method: ClearStuckCalls, Cleared bad data at: " + DateTime.Now);


            }
            catch (Exception ex)
            {
                // Failures, including a connection that is not open, are logged and not rethrown,
                // so the caller's task completes normally.
                _log.Error("Method: ClearStuckCalls, ERROR: " +ex.Message);
            }
        }

        /// <summary>
        /// Updates the queue calls end time_ transfer extension.
        /// </summary>
        /// <param name="extension">The extension.</param>
        /// <param name="callId">The call identifier.</param>
        /// <returns>Task&lt;System.Boolean&gt;.</returns>
        /// update the queue call end time in [QueueCalls] for all the call legs for a given call Id
        public async Task<bool> UpdateQueueCallsEndTime_TransferExtension(string extension, string callId)
        {
            // Delegates to the dbo.UpdateQueueCallsEndTime_TransferExtension stored procedure with
            // the extension, the call ID and an end time, and reads back its @QueueNumber output.
            bool returnValue = false;
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {

                    try
                    {
                        await connection.OpenAsync();

                        string queueNumber = string.Empty;
                        using (SqlCommand cmd = new SqlCommand("dbo.UpdateQueueCallsEndTime_TransferExtension", connection))
                        {

                            cmd.CommandType = CommandType.StoredProcedure;

                            cmd.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            cmd.Parameters.Add("@CallID", SqlDbType.NVarChar).Value = callId;
                            // EndTime is local server time, unlike the UTC values written by the
                            // presence methods above.
                            cmd.Parameters.Add("@EndTime", SqlDbType.DateTime).Value = DateTime.Now;
                            cmd.Parameters.Add("@QueueNumber", SqlDbType.NVarChar, 50).Direction = ParameterDirection.Output;
                            cmd.CommandTimeout = 0;
                            await cmd.ExecuteNonQueryAsync();

                            // Output parameters are filled once ExecuteNonQueryAsync has finished.
                            // If the procedure leaves the value NULL, DBNull.ToString() gives an
                            // empty string. The value stays local to this block.
                            queueNumber = cmd.Parameters["@QueueNumber"].Value.ToString();
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: UpdateQueueCallsEndTime_TransferExtension, ERROR: " + ex.Message);
                    }
                    finally
                    {
                        if (connection.State == ConnectionState.Open)
                        {
                            await connection.CloseAsync();
                        }
                    }
                }
                // Reached whenever the using block exits, including after the inner catch has
                // logged a database error, so true means only that nothing escaped the inner
                // handler; false comes from the outer catch alone.
                returnValue = true;
            }
            catch (Exception ex)
            {
                returnValue = false;
                _log.Error("Method: UpdateQueueCallsEndTime_TransferExtension, ERROR: " + ex.Message);

            }
            return returnValue;
        }

        /// <summary>
        /// Disconnects the queue calls.
        /// </summary>
        /// <param name="queueNumber">The queue number.</param>
        /// <param name="callId">The call identifier.</param>
        /// <returns>Task&lt;System.Boolean&gt;.</returns>
        public async Task<bool> DisconnectQueueCalls(string queueNumber, string callId)
        {
            // Runs dbo.DisconnectQueueCalls for one call ID with a local end time and reports
            // whether any rows were affected; queueNumber appears only in the error log.
            bool result = false;


            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        await connection.OpenAsync();


                        using (SqlCommand cmd = new SqlCommand("dbo.DisconnectQueueCalls", connection))
                        {

                            cmd.CommandType = CommandType.StoredProcedure;

                            cmd.Parameters.Add("@CallID", SqlDbType.NVarChar).Value = callId;
                            cmd.Parameters.Add("@EndTime", SqlDbType.DateTime).Value = DateTime.Now;

                            cmd.CommandTimeout = 0;
                            // ExecuteNonQueryAsync returns the affected row count. A procedure
                            // that changes nothing, or that suppresses row counts so -1 comes
                            // back, yields false, as does any error caught below.
                            result = await cmd.ExecuteNonQueryAsync() > 0;
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error(string.Format("Page Name: DataAccess; Method: DisconnectQueueCalls(), queueNumber = '{0}', callId = '{1}', ERROR: '{2}'", queueNumber, callId, ex.Message));
                    }
                    finally
                    {
                        if (connection.State == ConnectionState.Open)
                        {
                            await connection.CloseAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Method: DisconnectQueueCalls, ERROR: " + ex.Message);
            }
            return result;
        }

        public async void DeleteGroupData(int groupId)
        {
            // Removes a group by deleting its ExtensionGroup row and every AgentStatus row with
            // the same GroupId in one batch. Being async void, it gives callers nothing to await,
            // and failures appear only in the log.
            try
            {
                using (SqlConnection connectionUpdate = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        await connectionUpdate.OpenAsync();
                        using (SqlCommand cmd = new SqlCommand("DELETE FROM [ExtensionGroup] WHERE [Id] = @Id; DELETE FROM [AgentStatus]  WHERE [GroupId] = @GroupId;", connectionUpdate))
                        {
                            cmd.Parameters.Clear();

                            cmd.Parameters.Add("@GroupId", SqlDbType.BigInt).Value = groupId;
                            // Both parameters carry the same groupId, since ExtensionGroup keys on
                            // Id while AgentStatus links through GroupId.
                            cmd.Parameters.Add("@Id", SqlDbType.BigInt).Value = groupId;

                            cmd.ExecuteNonQuery();
                        }

                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: DeleteGroupData, ERROR: " + ex.Message);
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
            catch (Exception ex)
            {
                _log.Error($"Method: DeleteGroupData(), groupId = '{groupId}', ERROR: '{ex.Message}' ");
            }
        }

        public async Task<bool> IsGroupExists(int Id)
        {
            // Counts ExtensionGroup rows with the given Id and reports true for any count above
            // zero.
            try
            {
                int returnValue = 0;



                using (SqlConnection connectionUpdate = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        await connectionUpdate.OpenAsync();

                        string query = "SELECT count(*) FROM [ExtensionGroup] WITH (NOLOCK) Where [Id] = @Id ";

                        using (SqlCommand cmd = new SqlCommand(query, connectionUpdate))
                        {
                            cmd.CommandTimeout = 0;
                            cmd.Parameters.Add("@Id", SqlDbType.BigInt).Value = Id;
                            object value = cmd.ExecuteScalar();
                            returnValue = Convert.ToInt32(value);
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: IsGroupExists, ERROR: " + ex.Message);

                    }
                    finally
                    {
                        if (connectionUpdate.State == ConnectionState.Open)
                        {
                            await connectionUpdate.CloseAsync();
                        }
                    }
                }
                // An error inside the inner try leaves returnValue at 0, so a failed lookup reads
                // as an absent group rather than an exception.
                if (returnValue == 0)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                _log.Error($"Method: IsGroupExists(), extension = '{Id}', ERROR: '{ex.Message}'");
                return false;
            }
        }

        public async Task InsertGroupData(string groupName, int Id)
        {
            // Inserts an ExtensionGroup row with a caller-supplied Id. Nothing here checks for an
            // existing Id first, which IsGroupExists can do beforehand, and a failing insert is
            // only logged.
            try
            {
                using (SqlConnection connectionUpdate = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        await connectionUpdate.OpenAsync();


                        using (SqlCommand cmd = new SqlCommand("INSERT INTO [ExtensionGroup]([GroupName],[Id])VALUES (@GroupName,@Id)", connectionUpdate))
                        {

                            cmd.Parameters.Clear();
                            cmd.Parameters.Add("@GroupName", SqlDbType.NVarChar).Value = groupName;
                            cmd.Parameters.Add("@Id", SqlDbType.BigInt).Value = Id;
                            cmd.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: InsertGroupData, ERROR: " + ex.Message);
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
            catch (Exception ex)
            {
                _log.Error($"Method: InsertGroupData(), groupName = '{groupName}', Id = '{Id}', ERROR: '{ex.Message}'");
            }
        }

        public async Task InsertAgentStatus(string extension, string groupName, int groupId)
        {
            // Adds an active AgentStatus row with all quotas at 0 for an extension and group,
            // unless the extension already has a row whose group name matches an ExtensionGroup
            // name.
            try
            {
                using (SqlConnection connectionUpdate = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        await connectionUpdate.OpenAsync();


                        // COLLATE Latin1_General_CS_AS makes the comparison with @GroupName case-
                        // and accent-sensitive, so "Sales" and "sales" count as different groups.
                        // Because the count goes through the join, a groupName with no
                        // ExtensionGroup row always counts 0, and a row is inserted even if the
                        // extension already has one with that name.
                        string strQuery = @"SELECT count(*) as existcount FROM AgentStatus INNER JOIN ExtensionGroup ON AgentStatus.GroupName  = ExtensionGroup.GroupName WHERE AgentStatus.Extension = @Extension and ExtensionGroup.GroupName COLLATE Latin1_General_CS_AS= @GroupName";
                        using (SqlCommand command = new SqlCommand(strQuery, connectionUpdate))
                        {
                            command.Parameters.Clear();
                            command.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            command.Parameters.Add("@GroupName", SqlDbType.NVarChar).Value = groupName;
                            // COUNT(*) returns an int, which the direct unboxing cast relies on.
                            int returnValue = (int)command.ExecuteScalar();

                            using (SqlCommand cmd = new SqlCommand("", connectionUpdate))
                            {
                                if (returnValue == 0)
                                {
                                    using (SqlCommand cmd1 = new SqlCommand("INSERT INTO [AgentStatus] ([Extension], [Active], [GroupName], [QuotaDay], [QuotaWeek], [QuotaMonth], [InBoundDayQuota], [InBoundWeekQuota], [InBoundMonthQuota],[GroupId]) VALUES(@Extension, 1, @GroupName, 0, 0, 0, 0, 0, 0,@GroupId)", connectionUpdate))
                                    {
                                        cmd1.Parameters.Clear();
                                        cmd1.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                                        cmd1.Parameters.Add("@GroupName", SqlDbType.NVarChar).Value = groupName;
                                        // GroupId stores the caller's groupId as given; it is not
                                        // checked against groupName.
                                        cmd1.Parameters.Add("@GroupId", SqlDbType.BigInt).Value = groupId;

                                        cmd1.ExecuteNonQuery();
                                    }

                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: InsertAgentStatus, ERROR: " + ex.Message);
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
            catch (Exception ex)
            {
                _log.Error($"Method: InsertAgentStatus(), extension = '{extension}', groupName = '{groupName}', groupId = '{groupId}', ERROR: '{ex.Message}'");
            }

        }

        public async Task DeleteAgentStatusData(int Id, string extList)
        {
            // Removes from a group's AgentStatus rows every extension not listed in extList,
            // leaving only the listed members.
            try
            {
                using (SqlConnection connectionUpdate = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        await connectionUpdate.OpenAsync();

                        // Splits on commas, trims spaces and single quotes, and drops empty
                        // pieces; for example, the text '101', '102',, becomes 101 and 102.
                        List<string> extensions = (extList ?? string.Empty).Split(',')
                            .Select(x => x.Trim().Trim('\''))
                            .Where(x => x.Length > 0)
                            .ToList();
                        // Each extension gets its own parameter, so the example above yields
                        // @Ext0, @Ext1. An empty list yields NOT IN (NULL), which matches no row
                        // under SQL's NULL rules, so nothing is deleted.
                        string extensionParameters = extensions.Count > 0
                            ? string.Join(", ", extensions.Select((x, i) => "@Ext" + i))
                            : "NULL";

                        using (SqlCommand cmd = new SqlCommand("DELETE FROM [AgentStatus] WHERE [GroupId]=@Id AND Extension NOT IN (" + extensionParameters + ")", connectionUpdate))
                        {

                            cmd.Parameters.Clear();
                            cmd.Parameters.Add("@Id", SqlDbType.BigInt).Value = Id;
                            for (int i = 0; i < extensions.Count; i++)
                            {
                                cmd.Parameters.Add("@Ext" + i, SqlDbType.NVarChar).Value = extensions[i];
                            }
                            cmd.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: DeleteAgentStatusData, ERROR: " + ex.Message);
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
            catch (Exception ex)
            {
                _log.Error($"Method: DeleteAgentStatusData(), Id = '{Id}', extList = '{extList}', ERROR: '{ex.Message}'");
            }
        }

        public async Task UpdateAgentStatusData(string groupName, int Id)
        {
            // Renames a group in every place the name is copied: AgentStatus rows by GroupId, the
            // ExtensionGroup row by Id and QueueAgents rows by DepartmentId. The three statements
            // go as one batch with no explicit transaction, so each commits on its own.
            try
            {
                using (SqlConnection connectionUpdate = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        await connectionUpdate.OpenAsync();

                        using (SqlCommand cmd = new SqlCommand("UPDATE  [AgentStatus] SET [GroupName]=@GroupName WHERE [GroupId]=@GroupId; UPDATE  [ExtensionGroup] SET [GroupName]=@GroupName1 WHERE [Id]=@Id;UPDATE  [QueueAgents] SET [DepartmentName]=@GroupName WHERE [DepartmentId]=@GroupId;", connectionUpdate))
                        {

                            cmd.Parameters.Clear();
                            cmd.Parameters.Add("@GroupName", SqlDbType.NVarChar).Value = groupName;
                            // The same Id is bound twice with different SQL types: Int for the
                            // GroupId and DepartmentId matches, and BigInt for ExtensionGroup.Id.
                            // The name is likewise bound twice, as @GroupName and @GroupName1.
                            cmd.Parameters.Add("@GroupId", SqlDbType.Int).Value = Id;
                            cmd.Parameters.Add("@GroupName1", SqlDbType.NVarChar).Value = groupName;
                            cmd.Parameters.Add("@Id", SqlDbType.BigInt).Value = Id;
                           
                            cmd.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: UpdateAgentStatusData, ERROR: " + ex.Message);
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
            catch (Exception ex)
            {
                _log.Error($"Method: UpdateAgentStatusData(), groupName = '{groupName}', Id = '{Id}', ERROR: '{ex.Message}'");
            }
        }       
        
        public async Task<List<string>> GetWallboardExtensionGroupList(int groupId = 0)
        {
            // Returns the extensions whose AgentStatus rows carry the group name of the
            // ExtensionGroup row with the given Id, matching by name rather than by
            // AgentStatus.GroupId. With the default 0, an Id that has no group row, or any error,
            // the list comes back empty.
            List<string> extensionList = new List<string>();
            try
            {
                string sql = "SELECT [Extension] FROM [ExtensionGroup] WITH(NOLOCK) INNER JOIN [AgentStatus] WITH(NOLOCK) ON [ExtensionGroup].[GroupName] = [AgentStatus].[GroupName] WHERE [ExtensionGroup].[Id] = @groupId";

                using (SqlConnection connectionUpdate = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        await connectionUpdate.OpenAsync();

                        using (SqlCommand cmd = new SqlCommand(sql, connectionUpdate))
                        {
                            cmd.Parameters.Clear();
                            cmd.CommandTimeout = 0;
                            // groupId is sent as NVarChar, and SQL Server converts it in order to
                            // compare it with the Id column.
                            cmd.Parameters.Add("@groupId", SqlDbType.NVarChar).Value = groupId;
                            using (SqlDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // ToString on a NULL Extension gives an empty string rather
                                    // than null.
                                    extensionList.Add(reader["Extension"].ToString());
                                }
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: UpdateAgentStatusData, ERROR: " + ex.Message);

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
            catch (Exception ex)
            {
                _log.Error("Method: GetWallboardExtensionGroupList, ERROR: " + ex.Message);
            }

            return extensionList;
        }

        private async Task<List<string>> GetExtensionGroupIdList()
        {
            // Reads every ExtensionGroup Id as a string for GetMissingExtensionGroups to compare
            // against. On error it returns whatever Ids were read before the failure, possibly
            // none.
            List<string> idList = new List<string>();
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    await connection.OpenAsync();
                    using (SqlCommand cmd = new SqlCommand("SELECT [Id] FROM [ExtensionGroup] WITH(NOLOCK)", connection))
                    {
                        cmd.CommandTimeout = 0;
                        using (SqlDataReader reader = await cmd.ExecuteReaderAsync())
                        {
                            while (await reader.ReadAsync())
                            {
                                idList.Add(reader["Id"].ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Method: GetExtensionGroupIdList, ERROR: " + ex.Message);
            }
            return idList;
        }

        public async Task GetMissingExtensionGroups()
        {
            // Copies into ExtensionGroup each group returned by
            // WallboardServiceLibrary.rsClient.GetExtensionGroups(3) whose Id is not stored yet
            // and whose name does not contain FAVORITES.
            List<Group> availableExtension = new List<Group>();

            try
            {
                List<string> agentExtensionNumbersList = await GetExtensionGroupIdList();

                // Task.Run(...).Result blocks this thread until the call finishes. A failure
                // surfaces as an AggregateException handled by the outer catch, in which case no
                // groups are inserted.
                var groupLst = Task.Run(() => WallboardServiceLibrary.rsClient.GetExtensionGroups(3)).Result;

                // string.Contains is ordinal and case-sensitive, so a name containing favorites in
                // lowercase passes this filter.
                var filteredGroupList = groupLst.Where(x => !x.Name.Contains("FAVORITES")).ToList();

                // Ids are compared as strings. For example, stored Ids 1 and 2 with returned
                // groups 1, 2 and 5 leave only group 5 to insert. If the Id lookup failed and
                // returned an empty list, every returned group is treated as new.
                availableExtension = filteredGroupList.Where(groupMember => !agentExtensionNumbersList.Contains(groupMember.Id.ToString())).ToList();                

                if (availableExtension != null && availableExtension.Count > 0)
                {
                    _log.Information("Method: AddorUpdateAgent, Page:AgentStatus.razor.cs, availableExtension List Count: " + availableExtension.Count.ToString());

                    foreach (var groupMember in availableExtension)
                    {
                        if (!groupMember.Name.Contains("FAVORITES"))
                        {
                            // Each insert uses its own connection and its own try/catch, so a
                            // failed insert is logged and the loop moves on to the next group.
                            using (SqlConnection connectionUpdate = new SqlConnection(_mySettings.ConnectionString))
                            {
                                try
                                {
                                    await connectionUpdate.OpenAsync();

                                    using (SqlCommand cmd = new SqlCommand("INSERT INTO [ExtensionGroup]([GroupName],[Id])VALUES (@GroupName,@Id)", connectionUpdate))
                                    {
                                        cmd.CommandTimeout = 0;
                                        cmd.Parameters.Clear();
                                        cmd.Parameters.Add("@GroupName", SqlDbType.NVarChar).Value = groupMember.Name;
                                        cmd.Parameters.Add("@Id", SqlDbType.BigInt).Value = groupMember.Id;
                                        await cmd.ExecuteNonQueryAsync();
                                    }

                                }
                                catch (Exception ex)
                                {
                                    _log.Error("Method: UpdateAgentStatusData, ERROR: " + ex.Message);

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

                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error("Method: GetMissingExtensionGroups, ERROR: " + ex.Message);
            }
        }
    }
}

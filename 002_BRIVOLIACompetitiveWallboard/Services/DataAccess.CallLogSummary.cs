/*
 * Keeps the wallboard's SQL Server tables for queues, call logs and agents up to date, and turns
 * the full list of chosen grid columns into grouped column names. Four methods open their own
 * SqlConnection from a configured connection string, run parameterized commands synchronously and
 * close it again. InsertCallLogSummary and UpdateQueueInfo instead use a connection the caller has
 * already opened and leave it open. SaveGridColumnSettings touches no database and only rewrites
 * settings. Every method catches its exceptions and writes them to _log instead of throwing, and
 * all of them read their connection strings and options from the shared _mySettings object.
 */
using _BRIVOLIA_Competitive_Wallboard.Models;
using Blazored.SessionStorage;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Data.ResponseModel;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using MudBlazor;
using PrireDor.Models.TcxClones;
using Serilog;
namespace _BRIVOLIA_Competitive_Wallboard.Services
{
    public partial class DataAccess : IDataAccess
    {
        /// <summary>
        /// Removes every row tied to one queue number from four tables, in this order:
        /// QueueCalls_Day, CallLog_Day, QueueAgents and QueueCallLogSummary. The deletes are
        /// separate statements with no transaction. If one fails, the catch logs it, the later
        /// deletes are skipped, and the earlier ones stay committed. The key column is QueueNumber
        /// in the first and last tables but QueueNum in the middle two, so the SQL must keep that
        /// spelling per table.
        /// </summary>
        public async void DeleteQueueInfo(string queueNumber)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        connection.Open();
                        using (var command = new SqlCommand("DELETE FROM [QueueCalls_Day] WHERE [QueueNumber] = @queueNumber;", connection))
                        {
                            command.Parameters.Clear();
                            command.Parameters.Add("@queueNumber", System.Data.SqlDbType.NVarChar).Value = queueNumber;
                            command.ExecuteNonQuery();
                        }
                        using (var delCalllogCmd = new SqlCommand("DELETE FROM [CallLog_Day] WHERE [QueueNum] = @queueNumber;", connection))
                        {
                            delCalllogCmd.Parameters.Clear();
                            delCalllogCmd.Parameters.Add("@queueNumber", System.Data.SqlDbType.NVarChar).Value = queueNumber;
                            delCalllogCmd.ExecuteNonQuery();

                        }        
                        using (var delQueueAgents = new SqlCommand("DELETE FROM [QueueAgents] WHERE [QueueNum] = @queueNumber", connection))
                        {
                            delQueueAgents.Parameters.Clear();
                            delQueueAgents.Parameters.Add("@queueNumber", System.Data.SqlDbType.NVarChar).Value = queueNumber;
                            delQueueAgents.ExecuteNonQuery();
                        }

                        using (var delqueuelogsummary = new SqlCommand("DELETE FROM [QueueCallLogSummary] WHERE [QueueNumber] = @queueNumber", connection))
                        {
                            delqueuelogsummary.Parameters.Clear();
                            delqueuelogsummary.Parameters.Add("@queueNumber", System.Data.SqlDbType.NVarChar).Value = queueNumber;
                            delqueuelogsummary.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        // The inner catch handles failures while opening or running the deletes.
                        // The outer catch below handles errors from building the connection
                        // itself, such as a malformed connection string.
                        _log.Error($"Method: DeleteQueueInfo, ERROR: {ex.Message}");

                    }
                    finally
                    {
                        // Closes the connection even after a failed delete. The using block then
                        // disposes it.
                        if (connection.State == System.Data.ConnectionState.Open) { connection.Close(); }
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error($"Method: DeleteQueueInfo, ERROR: {ex.Message}");
            }
        }
        /// <summary>
        /// Hands call-end processing to the stored procedure EndCallLogInfo. Besides the call's
        /// identity, it passes settings that shape the counting: the internal-call flag, a count
        /// window start and end, the shift-result flag and a minimum duration. All the counting
        /// happens inside the procedure. This method only maps settings to parameters, sending
        /// DBNull where a setting is unset so that the procedure receives SQL NULL.
        /// </summary>
        public async Task EndCallLogInfo(string extension, string callId, DateTime callEnd, bool IsOutBound)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        connection.Open();
                        // Parameters are matched to the ten placeholders by name, so the order in
                        // which they are added below does not matter. Every branch must still add
                        // each of the ten; a placeholder with no parameter makes SQL Server reject
                        // the batch for an undeclared variable.
                        var query = @"EXEC EndCallLogInfo @Extension,@CallId,@CallEnd,@IsOutBound,@CurrentDate,@CallCountStartTime,@CallCountEndTime,@ShiftResult,@ISInternalCall,@Duration";
                        using (var command = new SqlCommand(query, connection))
                        {
                            command.Parameters.AddWithValue("@Extension", extension);
                            command.Parameters.AddWithValue("@CallId", callId);
                            command.Parameters.Add("@CallEnd", System.Data.SqlDbType.DateTime).Value = callEnd;
                            command.Parameters.Add("@IsOutBound", System.Data.SqlDbType.Bit).Value = IsOutBound;
                            command.Parameters.Add("@ISInternalCall", System.Data.SqlDbType.Bit).Value = _mySettings.isInternalCall;
                            // CurrentDate is the UTC time at which this method runs. It is
                            // separate from the callEnd value supplied by the caller.
                            command.Parameters.Add("@CurrentDate", System.Data.SqlDbType.DateTime).Value = DateTime.UtcNow;
                            // An empty or null window start is sent as NULL. Otherwise the
                            // setting's string is handed to a Time-typed parameter.
                            if (string.IsNullOrEmpty(_mySettings.CallCountStartTime))
                            {
                                command.Parameters.AddWithValue("@CallCountStartTime", DBNull.Value);
                            }
                            else
                            {
                                command.Parameters.Add("@CallCountStartTime", System.Data.SqlDbType.Time).Value = _mySettings.CallCountStartTime;
                            }
                            // The window end follows the same rule as the start: an empty or null
                            // setting is sent as NULL, and anything else goes in as a Time-typed
                            // parameter.
                            if (string.IsNullOrEmpty(_mySettings.CallCountEndTime))
                            {
                                command.Parameters.AddWithValue("@CallCountEndTime", DBNull.Value);
                            }
                            else
                            {
                                command.Parameters.Add("@CallCountEndTime", System.Data.SqlDbType.Time).Value = _mySettings.CallCountEndTime;
                            }
                            // Both branches deliver 0 or 1. The false branch uses AddWithValue, so
                            // its type is inferred as an integer rather than set as Bit.
                            if (_mySettings.Shiftresult == false)
                            {
                                command.Parameters.AddWithValue("@ShiftResult", 0);
                            }
                            else
                            {
                                command.Parameters.Add("@ShiftResult", System.Data.SqlDbType.Bit).Value = 1;
                            }
                            // The minimum duration is parsed from text. For example, "30" sends
                            // 30, while "abc" or "" sends NULL. A null setting also ends up as
                            // NULL, because null differs from "" and TryParse then fails.
                            if (_mySettings.MinCallDuration != "")
                            {
                                if (int.TryParse(_mySettings.MinCallDuration, out int minDuration))
                                {
                                    command.Parameters.AddWithValue("@Duration", minDuration);
                                }
                                else
                                {
                                    command.Parameters.AddWithValue("@Duration", DBNull.Value);
                                }
                            }
                            else
                            {
                                command.Parameters.AddWithValue("@Duration", DBNull.Value);
                            }
                            // A timeout of 0 removes the default 30-second limit, so this call
                            // waits for the procedure however long it runs.
                            command.CommandTimeout = 0;
                            command.ExecuteNonQuery();
                        }

                    }
                    catch (Exception ex)
                    {
                        _log.Error($"Method: EndCallLogInfo, ERROR: {ex.Message}");
                    }
                    finally
                    {
                        if (connection.State == System.Data.ConnectionState.Open) connection.Close();
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error($"Method: EndCallLogInfo, ERROR: {ex.Message}");
            }
        }
        /// <summary>
        /// Adds a CallLogSummary row for an extension only when none exists yet; an existing row is
        /// left untouched. The caller must pass an open connection, and this method does not close
        /// it. A new row starts with PhoneStatus "Available", the given presence, and a LastCallEnd
        /// two hours before the current UTC time.
        /// </summary>
        public async Task InsertCallLogSummary(SqlConnection connection, string extension, string PresenceStatus)
        {
            try
            {
                var query = @"
IF NOT EXISTS (SELECT 1 FROM CallLogSummary WHERE Extension = @Extension)
BEGIN
    INSERT INTO CallLogSummary 
    (Extension, PhoneStatus, PresenceStatus, LastCallEnd)
    VALUES (@Extension, @PhoneStatus, @PresenceStatus, @LastCallEnd)
END";
                using (var cmd = new SqlCommand(query, connection))
                {
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add("@Extension", System.Data.SqlDbType.NVarChar).Value = extension;
                    cmd.Parameters.Add("@PhoneStatus", System.Data.SqlDbType.NVarChar).Value = "Available";
                    cmd.Parameters.Add("@PresenceStatus", System.Data.SqlDbType.NVarChar).Value = PresenceStatus;
                    // The stored time is back-dated by two hours. For example, a call at 14:00 UTC
                    // stores 12:00 UTC.
                    cmd.Parameters.Add("@LastCallEnd", System.Data.SqlDbType.DateTime).Value = DateTime.UtcNow.AddHours(-2);
                    cmd.ExecuteNonQuery();
                }

            }
            catch (Exception ex)
            {
                _log.Error($"Method: InsertCallLogSummary(),  ERROR: '{ex.Message}' ");
            }
        }
        /// <summary>
        /// Collapses the detailed column choices in the comma-separated AllVisibleItemsSub into
        /// group names stored in VisibleItems, then copies the detailed list into VisibleItemsSub.
        /// For example, "Extension,Inbound Calls - Day,Inbound Calls - Week,Talk Time - Total"
        /// becomes "Extension,Inbound Calls,Talk Time". Groups keep the order of their first
        /// occurrence. If AllVisibleItemsSub is null, Split throws, the error is logged, and
        /// neither setting changes.
        /// </summary>
        public async Task SaveGridColumnSettings()
        {
            try
            {
                List<string> visibleCols = new List<string>();
                // The split does not trim entries, so "Extension, Photo" yields " Photo". That
                // entry matches no case and is dropped.
                var columnNames = _mySettings.AllVisibleItemsSub.Split(",");
                foreach (var item in columnNames)
                {
                    switch (item)
                    {
                        // The first five names map to themselves with no Contains check, so a
                        // repeated "Photo" in the input appears twice in the output.
                        case "Photo": visibleCols.Add("Photo"); break;
                        case "Extension": visibleCols.Add("Extension"); break;
                        case "Agent Name": visibleCols.Add("Agent Name"); break;
                        case "Outbound Attempts": visibleCols.Add("Outbound Attempts"); break;
                        case "Missed Calls": visibleCols.Add("Missed Calls"); break;
                        // The Day, Week and Month variants (and the Inbound/Outbound/Total
                        // variants further down) all map to one group name. The Contains check
                        // keeps each group in the list only once.
                        case "Outbound Calls - Day": if (!visibleCols.Contains("Outbound Calls")) { visibleCols.Add("Outbound Calls"); } break;
                        case "Outbound Calls - Week": if (!visibleCols.Contains("Outbound Calls")) { visibleCols.Add("Outbound Calls"); } break;
                        case "Outbound Calls - Month": if (!visibleCols.Contains("Outbound Calls")) { visibleCols.Add("Outbound Calls"); } break;
                        case "Outbound Quota - Day": if (!visibleCols.Contains("Outbound Quota")) { visibleCols.Add("Outbound Quota"); } break;
                        case "Outbound Quota - Week": if (!visibleCols.Contains("Outbound Quota")) { visibleCols.Add("Outbound Quota"); } break;
                        case "Outbound Quota - Month": if (!visibleCols.Contains("Outbound Quota")) { visibleCols.Add("Outbound Quota"); } break;
                        case "Inbound Calls - Day": if (!visibleCols.Contains("Inbound Calls")) { visibleCols.Add("Inbound Calls"); } break;
                        case "Inbound Calls - Week": if (!visibleCols.Contains("Inbound Calls")) { visibleCols.Add("Inbound Calls"); } break;
                        case "Inbound Calls - Month": if (!visibleCols.Contains("Inbound Calls")) { visibleCols.Add("Inbound Calls"); } break;
                        case "Inbound Quota - Day": if (!visibleCols.Contains("Inbound Quota")) { visibleCols.Add("Inbound Quota"); } break;
                        case "Inbound Quota - Week": if (!visibleCols.Contains("Inbound Quota")) { visibleCols.Add("Inbound Quota"); } break;
                        case "Inbound Quota - Month": if (!visibleCols.Contains("Inbound Quota")) { visibleCols.Add("Inbound Quota"); } break;
                        case "Outbound Minutes - Day": if (!visibleCols.Contains("Outbound Minutes")) { visibleCols.Add("Outbound Minutes"); } break;
                        case "Outbound Minutes - Week": if (!visibleCols.Contains("Outbound Minutes")) { visibleCols.Add("Outbound Minutes"); } break;
                        case "Outbound Minutes - Month": if (!visibleCols.Contains("Outbound Minutes")) { visibleCols.Add("Outbound Minutes"); } break;
                        case "Outbound Minutes Quota - Day": if (!visibleCols.Contains("Outbound Minutes Quota")) { visibleCols.Add("Outbound Minutes Quota"); } break;
                        case "Outbound Minutes Quota - Week": if (!visibleCols.Contains("Outbound Minutes Quota")) { visibleCols.Add("Outbound Minutes Quota"); } break;
                        case "Outbound Minutes Quota - Month": if (!visibleCols.Contains("Outbound Minutes Quota")) { visibleCols.Add("Outbound Minutes Quota"); } break;
                        case "Inbound Minutes - Day": if (!visibleCols.Contains("Inbound Minutes")) { visibleCols.Add("Inbound Minutes"); } break;
                        case "Inbound Minutes - Week": if (!visibleCols.Contains("Inbound Minutes")) { visibleCols.Add("Inbound Minutes"); } break;
                        case "Inbound Minutes - Month": if (!visibleCols.Contains("Inbound Minutes")) { visibleCols.Add("Inbound Minutes"); } break;
                        case "Inbound Minutes Quota - Day": if (!visibleCols.Contains("Inbound Minutes Quota")) { visibleCols.Add("Inbound Minutes Quota"); } break;
                        case "Inbound Minutes Quota - Week": if (!visibleCols.Contains("Inbound Minutes Quota")) { visibleCols.Add("Inbound Minutes Quota"); } break;
                        case "Inbound Minutes Quota - Month": if (!visibleCols.Contains("Inbound Minutes Quota")) { visibleCols.Add("Inbound Minutes Quota"); } break;
                        case "Average Length - Inbound": if (!visibleCols.Contains("Average Length")) { visibleCols.Add("Average Length"); } break;
                        case "Average Length - Outbound": if (!visibleCols.Contains("Average Length")) { visibleCols.Add("Average Length"); } break;
                        case "Talk Time - Inbound": if (!visibleCols.Contains("Talk Time")) { visibleCols.Add("Talk Time"); } break;
                        case "Talk Time - Outbound": if (!visibleCols.Contains("Talk Time")) { visibleCols.Add("Talk Time"); } break;
                        case "Talk Time - Total": if (!visibleCols.Contains("Talk Time")) { visibleCols.Add("Talk Time"); } break;
                        case "Percentage - Inbound": if (!visibleCols.Contains("Percentage")) { visibleCols.Add("Percentage"); } break;
                        case "Percentage - Outbound": if (!visibleCols.Contains("Percentage")) { visibleCols.Add("Percentage"); } break;
                        case "Total Calls - Inbound": if (!visibleCols.Contains("Total Calls")) { visibleCols.Add("Total Calls"); } break;
                        case "Total Calls - Outbound": if (!visibleCols.Contains("Total Calls")) { visibleCols.Add("Total Calls"); } break;
                        // Unlike the first five names, Phone Status is checked with Contains, so
                        // repeats collapse to a single entry.
                        case "Phone Status": if (!visibleCols.Contains("Phone Status")) { visibleCols.Add("Phone Status"); } break;
                        case "Presence - Status": if (!visibleCols.Contains("Presence")) { visibleCols.Add("Presence"); } break;
                        case "Presence - Time": if (!visibleCols.Contains("Presence")) { visibleCols.Add("Presence"); } break;
                        case "Presence - Custom Status": if (!visibleCols.Contains("Presence")) { visibleCols.Add("Presence"); } break;
                        case "Idle Time - Today": if (!visibleCols.Contains("Idle Time")) { visibleCols.Add("Idle Time"); } break;
                        case "Idle Time - Current": if (!visibleCols.Contains("Idle Time")) { visibleCols.Add("Idle Time"); } break;
                        // Any unrecognised name, including an empty one, is dropped silently.
                        default: break;
                    }
                }
                // An empty AllVisibleItemsSub splits into a single "" entry, which matches
                // nothing, so VisibleItems becomes "".
                _mySettings.VisibleItems = $"{string.Join(",", visibleCols.ToArray())}";
                _mySettings.VisibleItemsSub = _mySettings.AllVisibleItemsSub;
            }
            catch (Exception ex)
            {
                _log.Error("Method Name: SaveGridColumnSettings(),  Error: " + ex.Message);
            }
        }
        /// <summary>
        /// Copies each agent's custom status and color into the Agent table reached through
        /// ConnectionString. It reads them with a join over the CustomStatus and Agent tables
        /// reached through CPSConnectionString. Two connections are open at once: the open reader
        /// keeps the first connection busy, so the updates must go over updateConnection. Rows are
        /// updated one at a time as the reader advances.
        /// </summary>
        public async void UpdateAgentCustomStatus()
        {
            try
            {
                // Trace messages like this one are written only when Mydebug is on.
                if (_mySettings.Mydebug) _log.Information("Method:UpdateAgentCustomStatus;Start");
                using (SqlConnection connection = new SqlConnection(_mySettings.CPSConnectionString))
                {
                    if (_mySettings.Mydebug) _log.Information("Method:UpdateAgentCustomStatus;_dbConnection not equal null");
                    connection.Open();
                    if (_mySettings.Mydebug) _log.Information("Method:UpdateAgentCustomStatus;_dbConnection  open");
                    // The RIGHT JOIN keeps every Agent row. When an agent's status has no
                    // CustomStatus match, both CustomStatus and DxColor come back NULL.
                    var query = $"select a.CustomStatus,DxColor,Extension from [CustomStatus] a RIGHT JOIN Agent ON Agent.CustomStatus=a.CustomStatus;";
                    var command = new SqlCommand(query, connection);
                    if (_mySettings.Mydebug) _log.Information("Method:UpdateAgentCustomStatus;command created");
                    var reader = command.ExecuteReader();
                    using (var updateConnection = new SqlConnection(_mySettings.ConnectionString))
                    {
                        updateConnection.Open();
                        while (reader.Read())
                        {
                            // A NULL or empty value turns into "" through ToString and is then
                            // replaced by a single space. So an unmatched agent gets " " for both
                            // its status and its color.
                            var CustomStatus = string.IsNullOrEmpty(reader["CustomStatus"].ToString()) ? " " : reader["CustomStatus"].ToString();
                            var DxColor = string.IsNullOrEmpty(reader["DxColor"].ToString()) ? " " : reader["DxColor"].ToString();
                            var Extension = string.IsNullOrEmpty(reader["Extension"].ToString()) ? " " : reader["Extension"].ToString();
                            // The single-space placeholder also marks a missing extension. Agents
                            // with a null or empty Extension, or one that is literally " ", are
                            // never updated.
                            if (!string.IsNullOrEmpty(Extension) && Extension != " ")
                            {
                                using (var cmd = new SqlCommand("UPDATE [Agent] SET CustomStatus=@CustomStatus,CustomColor=@DxColor WHERE [Extension] = @Extension", updateConnection))
                                {
                                    cmd.Parameters.Add("@CustomStatus", System.Data.SqlDbType.NVarChar).Value = CustomStatus;
                                    cmd.Parameters.Add("@DxColor", System.Data.SqlDbType.NVarChar).Value = DxColor;
                                    cmd.Parameters.Add("@Extension", System.Data.SqlDbType.NVarChar).Value = Extension;
                                    cmd.ExecuteNonQuery();
                                }
                            }
                        }
                        updateConnection.Close();
                    }
                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                _log.Error("Method:UpdateAgentCustomStatus;Error " + ex.Message);
            }
        }
        /// <summary>
        /// Writes presence, custom status and color for one extension to the Agent table. Every
        /// call stamps PresenceChangeTime with the current UTC time, even when the presence value
        /// itself has not changed. An extension that matches no row updates zero rows, and nothing
        /// reports it.
        /// </summary>
        public async void UpdateAgentStatus(string extension, string presence, int phoneStatus, string CustomStatus, string color)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        connection.Open();
                        using (var cmd = new SqlCommand("UPDATE [Agent] SET [PresenceChangeTime] = @presencechangetime,[Presence] = @presence,[CustomStatus]=@CustomStatus,[CustomColor]=@DxColor WHERE [Extension] = @Extension", connection))
                        {
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add("@presencechangetime", System.Data.SqlDbType.DateTime).Value = DateTime.UtcNow;
                            cmd.Parameters.Add("@presence", System.Data.SqlDbType.NVarChar).Value = presence;
                            cmd.Parameters.Add("@CustomStatus", System.Data.SqlDbType.NVarChar).Value = CustomStatus;
                            cmd.Parameters.Add("@DxColor", System.Data.SqlDbType.NVarChar).Value = color;
                            cmd.Parameters.Add("@Extension", System.Data.SqlDbType.NVarChar).Value = extension;
                            cmd.ExecuteNonQuery();
                        }

                    }
                    catch (Exception ex) { _log.Error($"Method: UpdateAgentStatus, ERROR: {ex.Message}"); }
                    finally { if (connection.State == System.Data.ConnectionState.Open) connection.Close(); }
                }
            }
            catch (Exception ex)
            {
                // The outer catch logs the extension, presence and color, so a failure can be
                // traced to a specific agent.
                _log.Error($"Method: UpdateAgentPresenceStatus(), extension = '{extension}', presence = '{presence}', color = '{color}', ERROR: '{ex.Message}'");
            }
        }
        /// <summary>
        /// Recomputes one queue's day and hour counters and percentages with the query from
        /// QueueCallLogSummary.GetCountSql, then writes them to that queue's QueueCallLogSummary
        /// row. It uses the caller's open connection and leaves it open. If the query returns no
        /// row, the counters keep whatever the newly constructed object holds and are still
        /// written. If no summary row exists for the queue number, the UPDATE changes nothing.
        /// </summary>
        public async Task UpdateQueueInfo(Queue queueInfo, SqlConnection connection)
        {
            try
            {
                var contextQueue = new QueueCallLogSummary();
                using (SqlCommand command = new SqlCommand(QueueCallLogSummary.GetCountSql(queueInfo.Number), connection))
                {
                    // The reader must be disposed before the UPDATE runs on the same connection,
                    // because a connection with an open reader cannot run another command. Ending
                    // this using block is what guarantees that.
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // The direct casts need each column to be a non-null int. A NULL or
                            // another numeric type such as bigint or decimal throws, the error is
                            // caught below, and the UPDATE is skipped.
                            contextQueue.MissDayCount = (int)reader["MissDayCount"];
                            contextQueue.AnsDayCount = (int)reader["AnsDayCount"];
                            contextQueue.AbnDayCount = (int)reader["AbnDayCount"];
                            contextQueue.TotalDayCount = (int)reader["TotalDayCount"];
                            contextQueue.MissHourCount = (int)reader["MissHourCount"];
                            contextQueue.AnsHourCount = (int)reader["AnsHourCount"];
                            contextQueue.AbnHourCount = (int)reader["AbnHourCount"];
                            contextQueue.TotalHourCount = (int)reader["TotalHourCount"];
                            // The percentages are cast to int as well, so the query must already
                            // return whole numbers.
                            contextQueue.AnsDayPercentage = (int)reader["AnsDayPercentage"];
                            contextQueue.AbnDayPercentage = (int)reader["AbnDayPercentage"];
                            contextQueue.AnsHourPercentage = (int)reader["AnsHourPercentage"];
                            contextQueue.AbnHourPercentage = (int)reader["AbnHourPercentage"];
                        }
                    }
                }

                using (var cmd = new SqlCommand("UPDATE dbo.[QueueCallLogSummary] SET Name=@Name,Extension=@Extension,MissDayCount=@MissDayCount,AnsDayCount=@AnsDayCount,AbnDayCount=@AbnDayCount,TotalDayCount=@TotalDayCount,MissHourCount=@MissHourCount,AnsHourCount=@AnsHourCount,AbnHourCount=@AbnHourCount,TotalHourCount=@TotalHourCount,AnsDayPercentage=@AnsDayPercentage,AbnDayPercentage=@AbnDayPercentage,AnsHourPercentage=@AnsHourPercentage,AbnHourPercentage=@AbnHourPercentage WHERE QueueNumber=@QueueNumber", connection))
                {
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add("@QueueNumber", System.Data.SqlDbType.NVarChar).Value = queueInfo.Number;
                    cmd.Parameters.Add("@Name", System.Data.SqlDbType.NVarChar).Value = queueInfo.Name;
                    // The Extension column receives the queue number, the same value that selects
                    // the row through @QueueNumber.
                    cmd.Parameters.Add("@Extension", System.Data.SqlDbType.NVarChar).Value = queueInfo.Number;
                    cmd.Parameters.Add("@MissDayCount", System.Data.SqlDbType.Int).Value = contextQueue.MissDayCount;
                    cmd.Parameters.Add("@AnsDayCount", System.Data.SqlDbType.Int).Value = contextQueue.AnsDayCount;
                    cmd.Parameters.Add("@AbnDayCount", System.Data.SqlDbType.Int).Value = contextQueue.AbnDayCount;
                    cmd.Parameters.Add("@TotalDayCount", System.Data.SqlDbType.Int).Value = contextQueue.TotalDayCount;
                    cmd.Parameters.Add("@MissHourCount", System.Data.SqlDbType.Int).Value = contextQueue.MissHourCount;
                    cmd.Parameters.Add("@AnsHourCount", System.Data.SqlDbType.Int).Value = contextQueue.AnsHourCount;
                    cmd.Parameters.Add("@AbnHourCount", System.Data.SqlDbType.Int).Value = contextQueue.AbnHourCount;
                    cmd.Parameters.Add("@TotalHourCount", System.Data.SqlDbType.Int).Value = contextQueue.TotalHourCount;
                    cmd.Parameters.Add("@AnsDayPercentage", System.Data.SqlDbType.Int).Value = contextQueue.AnsDayPercentage;
                    cmd.Parameters.Add("@AbnDayPercentage", System.Data.SqlDbType.Int).Value = contextQueue.AbnDayPercentage;
                    cmd.Parameters.Add("@AnsHourPercentage", System.Data.SqlDbType.Int).Value = contextQueue.AnsHourPercentage;
                    cmd.Parameters.Add("@AbnHourPercentage", System.Data.SqlDbType.Int).Value = contextQueue.AbnHourPercentage;
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Method:UpdateQueueInfo ERROR: {ex.Message}");
            }
        }
    }
}

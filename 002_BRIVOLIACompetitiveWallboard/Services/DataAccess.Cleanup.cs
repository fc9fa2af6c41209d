/*
 * Database maintenance routines for the wallboard. They record an agent's queue membership and
 * login state, delete an agent's user_status rows, read and save which changelog version each
 * extension has acknowledged, and close calls left open in CallLog_Day and QueueCalls_Day. Most
 * methods open their own connection from _mySettings.ConnectionString. ClearBadData and
 * PurgeCallFromQueueAndSetAgentAvailable instead run many commands in turn on a connection the
 * caller has already opened. Every method catches exceptions and logs them through _log instead of
 * rethrowing. The changelog methods report failure as null, false or a possibly partial list.
 */
using _BRIVOLIA_Competitive_Wallboard.Models;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Threading.Tasks;

namespace _BRIVOLIA_Competitive_Wallboard.Services
{
    public partial class DataAccess : IDataAccess
    {
        /// <summary>
        /// Keys agents on the pair (Extension, QueueNum): it counts matching rows, inserts when
        /// there are none and otherwise updates in place. Declared async void with no await, so it
        /// runs synchronously on the caller's thread and gives the caller nothing to await.
        /// </summary>
        public async void AddORUpdateQueueAgentInfo(string extension, string queueNumber, bool isLoggedIN, string queueName, int departmentId, string departmentName)
        {
            try
            {

                // If _mySettings is null, the connection string is null and Open below throws; the
                // inner catch logs that. A malformed connection string throws here in the
                // constructor instead, and only the outer catch reports it.
                using (SqlConnection? connection = new(_mySettings?.ConnectionString))
                {
                    try
                    {
                        connection.Open();
                        if (true)
                        {
                            // A count of 0 means this extension has never been recorded for this
                            // queue. Any positive count, including duplicates, takes the update
                            // path, which changes every matching row.
                            using (var command = new SqlCommand("SELECT count(*) FROM [QueueAgents] WHERE [Extension] = @Extension AND [QueueNum] = @QueueNum", connection))
                            {
                                command.Parameters.Clear(); // Clear previous parameters to avoid conflicts
                                command.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                                command.Parameters.Add("@QueueNum", SqlDbType.NVarChar).Value = queueNumber;
                                int rowCount = Convert.ToInt32(command.ExecuteScalar());

                                if (rowCount == 0)
                                {
                                    // A new row always starts with AgentBusy and InQueueCall at 0.
                                    // The queue name and department are stored only here, at first
                                    // insert.
                                    using (var InsertCommand = new SqlCommand("INSERT INTO [QueueAgents] ([Extension],[QueueNum],[IsLoggedIn],[QueueName],[AgentBusy],[InQueueCall],[DepartmentId],[DepartmentName]) VALUES (@Extension, @QueueNum, @IsLoggedIn, @QueueName,@AgentBusy,@InQueueCall,@DepartmentId,@DepartmentName)", connection))
                                    {
                                        InsertCommand.Parameters.Clear(); // Clear previous parameters to avoid conflicts
                                        InsertCommand.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                                        InsertCommand.Parameters.Add("@QueueNum", SqlDbType.NVarChar).Value = queueNumber;
                                        InsertCommand.Parameters.Add("@IsLoggedIn", SqlDbType.Bit).Value = isLoggedIN;
                                        InsertCommand.Parameters.Add("@QueueName", SqlDbType.NVarChar).Value = queueName;
                                        InsertCommand.Parameters.Add("@AgentBusy", SqlDbType.Bit).Value = 0;
                                        InsertCommand.Parameters.Add("@InQueueCall", SqlDbType.Bit).Value = 0;
                                        InsertCommand.Parameters.Add("@DepartmentId", SqlDbType.Int).Value = departmentId;
                                        InsertCommand.Parameters.Add("@DepartmentName", SqlDbType.NVarChar).Value = departmentName;

                                        InsertCommand.ExecuteNonQuery();
                                    }
                                }
                                else
                                {
                                    // An existing row has only IsLoggedIn changed; QueueName,
                                    // DepartmentId, DepartmentName and the busy flags keep their
                                    // stored values.
                                    using (var UpdateCommand = new SqlCommand("UPDATE [QueueAgents] SET [IsLoggedIn] = @IsLoggedIn WHERE [Extension] = @Extension AND [QueueNum] = @QueueNum", connection))
                                    {
                                        UpdateCommand.Parameters.Clear(); // Clear previous parameters to avoid conflicts
                                        UpdateCommand.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                                        UpdateCommand.Parameters.Add("@QueueNum", SqlDbType.NVarChar).Value = queueNumber;
                                        UpdateCommand.Parameters.Add("@IsLoggedIn", SqlDbType.Bit).Value = isLoggedIN;

                                        UpdateCommand.ExecuteNonQuery();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Handle exceptions
                        _log.Error("Method: AddORUpdateQueueAgentInfo, ERROR: " + ex.Message);
                    }
                    finally
                    {
                        if (connection.State == System.Data.ConnectionState.Open)
                            connection.Close();
                    }
                }


            }
            catch (Exception ex)
            {
                // Reached only for exceptions outside the inner try, such as a failing
                // SqlConnection constructor. This log line, unlike the inner one, includes the
                // extension, queue number and login flag.
                _log.Error(string.Format("Method: AddORUpdateQueueAgentInfo(), extension = '{0}', queueNumber = '{1}', isLoggedIN = '{2}', ERROR: '{3}'", extension, queueNumber, isLoggedIN, ex.Message));
            }
        }
        /// <summary>
        /// Removes every user_status row for the extension, whatever queue it belongs to;
        /// queueNumber plays no part in the statement.
        /// </summary>
        async void DeleteAgentInfo(string extension, string queueNumber)
        {
            try
            {

                using (SqlConnection? connection = new(_mySettings?.ConnectionString))
                {
                    try
                    {
                        connection.Open();
                        string sql = "DELETE FROM [user_status] WHERE [extension] = @extension"; // Clear queue user_status
                        using (var command = new SqlCommand(sql, connection))
                        {
                            command.Parameters.Clear(); // Clear previous parameters to avoid conflicts
                            command.Parameters.Add("@extension", SqlDbType.NVarChar).Value = extension;
                            // Zero matching rows is not an error; the statement simply affects
                            // nothing.
                            command.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Handle exceptions
                        _log.Error("Method: DeleteAgentInfo, ERROR: " + ex.Message);
                    }
                    finally
                    {
                        if (connection.State == System.Data.ConnectionState.Open)
                            connection.Close();
                    }
                }


            }
            catch (Exception ex)
            {
                _log.Error("Method: DeleteAgentInfo, ERROR: " + ex.Message);
            }
        }
        /// <summary>
        /// Get the last version the user acknowledged for changelog notifications.
        /// </summary>
        /// <param name="userExtension">User's extension</param>
        /// <returns>Last seen version string, or null if not found</returns>
        public async Task<string?> GetUserLastSeenChangelogVersionAsync(string userExtension)
        {
            try
            {
                // A null, empty or whitespace-only extension returns null without touching the
                // database.
                if (string.IsNullOrWhiteSpace(userExtension))
                {
                    _log.Warning("GetUserLastSeenChangelogVersionAsync: User extension is empty");
                    return null;
                }

                // The null-forgiving operator means a missing _mySettings surfaces as a
                // NullReferenceException, which the catch turns into a null result.
                using (SqlConnection conn = new SqlConnection(_mySettings!.ConnectionString))
                {
                    await conn.OpenAsync();

                    // TOP 1 without ORDER BY means that, if several rows share the extension,
                    // which row's version is returned is not defined.
                    string query = "SELECT TOP 1 LastSeenVersion FROM UserChangelogPreferences WHERE UserExtension = @UserExtension";

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        cmd.Parameters.AddWithValue("@UserExtension", userExtension);

                        object? result = await cmd.ExecuteScalarAsync();
                        // A missing row and a NULL LastSeenVersion both yield null, as does any
                        // exception, so callers cannot tell these cases apart.
                        if (result != null && result != DBNull.Value)
                        {
                            _log.Information("User {Extension} last seen version: {Version}", userExtension, result.ToString());
                            return result.ToString();
                        }

                        _log.Information("User {Extension} has no changelog preference record", userExtension);
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Error getting changelog preference for user {Extension}: {Message}", userExtension, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Save user's changelog preference to database.
        /// </summary>
        /// <param name="userExtension">User's extension</param>
        /// <param name="version">Version to mark as acknowledged</param>
        /// <param name="userDisplayName">User's display name (optional)</param>
        /// <returns>True if save successful</returns>
        public async Task<bool> SaveUserChangelogPreferenceAsync(string userExtension, string version, string? userDisplayName = null)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(_mySettings!.ConnectionString))
                {
                    await conn.OpenAsync();

                    // First, check if we have a record
                    string selectQuery = "SELECT Id FROM UserChangelogPreferences WHERE UserExtension = @UserExtension";
                    // Stays null when no row exists for the extension. That choice between update
                    // and insert is the only branch below.
                    int? id = null;

                    using (SqlCommand selectCmd = new SqlCommand(selectQuery, conn))
                    {
                        selectCmd.Parameters.AddWithValue("@UserExtension", userExtension);
                        // ExecuteScalar returns the Id from the first row only, so with duplicate
                        // rows for one extension just that one row is updated.
                        object? result = await selectCmd.ExecuteScalarAsync();
                        if (result != null && result != DBNull.Value)
                        {
                            id = Convert.ToInt32(result);
                        }
                    }

                    if (id.HasValue)
                    {
                        // UPDATE existing record
                        string updateQuery = "UPDATE UserChangelogPreferences SET LastSeenVersion = @LastSeenVersion, AcknowledgedAt = @AcknowledgedAt, UserDisplayName = @UserDisplayName WHERE Id = @Id";

                        using (SqlCommand updateCmd = new SqlCommand(updateQuery, conn))
                        {
                            updateCmd.Parameters.AddWithValue("@LastSeenVersion", version);
                            updateCmd.Parameters.AddWithValue("@AcknowledgedAt", DateTime.Now);
                            // A null display name is sent as DBNull, so an update with no name
                            // overwrites any stored name with NULL.
                            updateCmd.Parameters.AddWithValue("@UserDisplayName", userDisplayName ?? (object)DBNull.Value);
                            updateCmd.Parameters.AddWithValue("@Id", id.Value);
                            await updateCmd.ExecuteNonQueryAsync();
                        }
                    }
                    else
                    {
                        // INSERT new record
                        string insertQuery = "INSERT INTO UserChangelogPreferences (UserExtension, LastSeenVersion, AcknowledgedAt, UserDisplayName) VALUES (@UserExtension, @LastSeenVersion, @AcknowledgedAt, @UserDisplayName)";

                        using (SqlCommand insertCmd = new SqlCommand(insertQuery, conn))
                        {
                            insertCmd.Parameters.AddWithValue("@UserExtension", userExtension);
                            insertCmd.Parameters.AddWithValue("@LastSeenVersion", version);
                            insertCmd.Parameters.AddWithValue("@AcknowledgedAt", DateTime.Now);
                            insertCmd.Parameters.AddWithValue("@UserDisplayName", userDisplayName ?? (object)DBNull.Value);
                            await insertCmd.ExecuteNonQueryAsync();
                        }
                    }

                    // True means the statement ran without error. An update that matched no rows
                    // still returns true.
                    return true;
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Error saving changelog preference");
                return false;
            }
        }
        /// <summary>
        /// Works on a caller-supplied connection that must already be open, and leaves it open.
        /// Each call still lacking an end time is closed and its agent reset. Two sweeps then close
        /// any QueueCalls_Day and CallLog_Day rows still open.
        /// </summary>
        public async Task ClearBadData(SqlConnection connection)
        {
            try
            {
                // Buffering matters because SqlClient allows one open reader per connection unless
                // multiple active result sets are enabled. Issuing the updates while the reader
                // was still open would throw.
                DataTable openCalls = new DataTable();
                using (SqlCommand command = new SqlCommand(@"SELECT [Extension], [CallId], [RingTime], [CallEnd], [CallStart] FROM CallLog_Day WHERE [CallEnd] IS NULL", connection))
                using (SqlDataReader openCallReader = command.ExecuteReader())
                    openCalls.Load(openCallReader); // read first: the updates below run on the same connection
                using (DataTableReader reader = openCalls.CreateDataReader())
                {
                    while (reader.Read())
                    {
                        // A NULL Extension or CallId becomes an empty string here, and the updates
                        // then match on that empty value.
                        string extension = reader["Extension"].ToString();
                        string callID = reader["CallId"].ToString();
                        StringBuilder clearAgentSql = new StringBuilder();
                        // The four statements go in one batch that shares @CallEnd, @Extension and
                        // @CallId. That batch frees the agent, ends the call log row, ends the
                        // queue call with the same id and marks the phone Available.
                        clearAgentSql.AppendLine(@"UPDATE [QueueAgents] SET [AgentBusy] = 0, [InQueueCall] = 0 WHERE [Extension] = @Extension;");
                        // Duration is measured from CallStart when the call was answered and from
                        // RingTime otherwise. For example, RingTime 10:00:00, no CallStart and
                        // @CallEnd 10:01:30 gives 90.
                        clearAgentSql.AppendLine(@"UPDATE [CallLog_Day] SET [Duration] = CASE WHEN CallStart IS NULL THEN DATEDIFF(SECOND, RingTime, @CallEnd) ELSE DATEDIFF(SECOND, CallStart,  @CallEnd) END, [CallEnd] = @CallEnd WHERE [Extension] = @Extension AND [CallEnd] IS NULL AND [CallId] = @CallId;");
                        // WaitTime is the elapsed seconds added to midnight and formatted with
                        // style 108 as hh:mm:ss, so 125 seconds becomes '00:02:05'. Only the time
                        // of day is kept, so 90000 seconds shows as '01:00:00'.
                        clearAgentSql.AppendLine(@"UPDATE [QueueCalls_Day] SET [EndTime] = @CallEnd,[WaitTime] =CONVERT(VARCHAR(8), DATEADD(SECOND, CASE WHEN StartTime IS NULL THEN DATEDIFF(SECOND, RingTime, @CallEnd) ELSE DATEDIFF(SECOND, StartTime, @CallEnd) END, '00:00:00'), 108)  WHERE [EndTime] IS NULL AND [CallID] = @CallId;");
                        clearAgentSql.AppendLine(@"UPDATE [CallLogSummary] SET [PhoneStatus] = 'Available' WHERE [Extension] = @Extension and [PhoneStatus] != 'Available';");

                        int rowsAffected = 0;
                        using (SqlCommand clearAgentSqlCmd = new SqlCommand(clearAgentSql.ToString(), connection))
                        {
                            // The end time is taken in UTC at each row, so calls closed in the
                            // same run can get slightly different end times.
                            clearAgentSqlCmd.Parameters.AddWithValue("@CallEnd", DateTime.UtcNow);
                            clearAgentSqlCmd.Parameters.AddWithValue("@Extension", extension);
                            clearAgentSqlCmd.Parameters.AddWithValue("@CallId", callID);
                            rowsAffected = clearAgentSqlCmd.ExecuteNonQuery();
                        }


                    }
                }

                // This sweep closes every queue call still lacking EndTime, whatever its CallID.
                // It also reaches queue calls that had no open CallLog_Day row in the loop above.
                using (SqlCommand updateQueueCallCommand = new SqlCommand("", connection))
                {
                    updateQueueCallCommand.Parameters.Clear();
                    updateQueueCallCommand.CommandText = @"UPDATE [QueueCalls_Day] SET [EndTime] = @CallEnd,[WaitTime]=CONVERT(VARCHAR(8), DATEADD(SECOND, CASE WHEN StartTime IS NULL THEN DATEDIFF(SECOND, RingTime, @CallEnd) ELSE DATEDIFF(SECOND, StartTime, @CallEnd) END, '00:00:00'), 108)  WHERE [EndTime] IS NULL ";
                    // The sweeps stamp end times two seconds before the current UTC time, unlike
                    // the per-call batch, which uses the current time.
                    updateQueueCallCommand.Parameters.Add("@CallEnd", SqlDbType.DateTime).Value = DateTime.UtcNow.AddSeconds(-2);
                    updateQueueCallCommand.ExecuteNonQuery();
                }



                // The second sweep closes any CallLog_Day row still open, such as one inserted
                // after the buffered read above.
                using (SqlCommand updateLostCallCmd = new SqlCommand("", connection))
                {
                    updateLostCallCmd.Parameters.Clear();
                    updateLostCallCmd.CommandText = @"UPDATE [CallLog_Day] SET [CallEnd] = @CallEnd,[Duration] = CASE WHEN CallStart IS NULL THEN DATEDIFF(SECOND, RingTime, @CallEnd) ELSE DATEDIFF(SECOND, CallStart,  @CallEnd) END WHERE [CallEnd] IS NULL ";
                    updateLostCallCmd.Parameters.Add("@CallEnd", SqlDbType.DateTime).Value = DateTime.UtcNow.AddSeconds(-2);
                    updateLostCallCmd.ExecuteNonQuery();
                }

            }
            catch (Exception ex)
            {
                _log.Error("Page Name: DataAccess; Method: ClearBadData(), ERROR: '" + ex.Message + "'");
                _log.Error(ex.StackTrace);
            }
        }
        /// <summary>
        /// Closes every open call whose CallId is not listed in HCallID, on a caller-supplied open
        /// connection. Calls named in the list are left untouched. Like ClearBadData, it frees each
        /// affected agent first and then runs a bulk close.
        /// </summary>
        public async Task PurgeCallFromQueueAndSetAgentAvailable(SqlConnection connection, string HCallID)
        {
            try
            {
                string extension;
                string callID;

                // The list is split on commas with empty pieces dropped. For example "'A1', 'B2'"
                // yields "'A1'" and " 'B2'", which are cleaned to A1 and B2 later. A null HCallID
                // is treated as empty.
                string[] callIds = (HCallID ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries);
                List<string> callIdParameterNames = new List<string>();
                for (int index = 0; index < callIds.Length; index++)
                {
                    // Only parameter names such as @HCallId0 and @HCallId1 are put into the SQL
                    // text; the ids themselves always travel as parameter values.
                    callIdParameterNames.Add("@HCallId" + index);
                }
                // With no ids the list becomes an empty subquery. NOT IN over an empty set is true
                // for every row, so every open call is then closed.
                string callIdList = callIdParameterNames.Count > 0 ? string.Join(",", callIdParameterNames) : "SELECT NULL WHERE 1 = 0";

                // Each command needs its own parameters, so this adds a fresh set to whichever
                // command it is given. Both commands that use callIdList call it.
                void AddCallIdParameters(SqlCommand target)
                {
                    for (int index = 0; index < callIds.Length; index++)
                    {
                        // Outer whitespace is trimmed first and single quotes second. So " 'B2'"
                        // becomes B2, but "' B2'" keeps its inner space as " B2".
                        target.Parameters.AddWithValue(callIdParameterNames[index], callIds[index].Trim().Trim('\''));
                    }
                }

                // A row whose CallId is NULL never passes NOT IN, so it is neither reset here nor
                // closed by the bulk update below.
                string query = $"SELECT [Extension], [CallId], [RingTime], [CallEnd], [CallStart] FROM CallLog_Day WHERE [CallEnd] IS NULL and  [CallId] not in({callIdList})";

                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    AddCallIdParameters(command);
                    DataTable openCalls = new DataTable();
                    using (SqlDataReader openCallReader = command.ExecuteReader())
                        openCalls.Load(openCallReader); // read first: the updates below run on the same connection
                    using (DataTableReader reader = openCalls.CreateDataReader())
                    {
                        while (reader.Read())
                        {
                            // The method-level extension and callID variables are overwritten for
                            // each buffered row; they carry nothing between iterations.
                            extension = reader["Extension"].ToString();
                            callID = reader["CallId"].ToString();

                            // Clear agent and update call log for each non-HCallID call
                            StringBuilder clearAgentSql = new StringBuilder();
                            clearAgentSql.AppendLine(@"UPDATE [QueueAgents] SET [AgentBusy] = 0, [InQueueCall] = 0 WHERE [Extension] = @Extension;");
                            clearAgentSql.AppendLine(@"UPDATE [CallLog_Day] SET [Duration] = CASE WHEN CallStart IS NULL THEN DATEDIFF(SECOND, RingTime, @CallEnd) ELSE DATEDIFF(SECOND, CallStart,  @CallEnd) END , [CallEnd] = @CallEnd WHERE [Extension] = @Extension AND [CallEnd] IS NULL AND [CallId] = @CallId;");
                            clearAgentSql.AppendLine(@"UPDATE [QueueCalls_Day] SET [EndTime] = @CallEnd ,[WaitTime]=CONVERT(VARCHAR(8), DATEADD(SECOND, CASE WHEN StartTime IS NULL THEN DATEDIFF(SECOND, RingTime, @CallEnd) ELSE DATEDIFF(SECOND, StartTime, @CallEnd) END, '00:00:00'), 108)  WHERE [EndTime] IS NULL AND [CallID] = @CallId;");
                            clearAgentSql.AppendLine(@"UPDATE [CallLogSummary] SET [PhoneStatus] = 'Available' WHERE [Extension] = @Extension AND [PhoneStatus] != 'Available';");

                            int rowsAffected = 0;
                            using (SqlCommand clearAgentSqlCmd = new SqlCommand(clearAgentSql.ToString(), connection))
                            {
                                // As in ClearBadData, Duration and WaitTime come from CallStart or
                                // StartTime when set, and from RingTime otherwise. They are
                                // measured to this row's UTC timestamp.
                                clearAgentSqlCmd.Parameters.AddWithValue("@CallEnd", DateTime.UtcNow);
                                clearAgentSqlCmd.Parameters.AddWithValue("@Extension", extension);
                                clearAgentSqlCmd.Parameters.AddWithValue("@CallId", callID);
                                rowsAffected = clearAgentSqlCmd.ExecuteNonQuery();
                            }


                        }
                    }
                }

                // Step 2: Close all remaining calls with [CallEnd] = NULL that are NOT in the HCallID list
                StringBuilder purgeUnDialedCall = new StringBuilder();
                // This batch closes, on both tables, the open rows the loop did not reach.
                // Examples are queue calls with no open CallLog_Day row, and rows that became open
                // after the buffered read.
                purgeUnDialedCall.AppendLine($@"
UPDATE [QueueCalls_Day]
SET 
    [EndTime] = @CallEnd,
    [WaitTime] = CONVERT(VARCHAR(8), DATEADD(SECOND, 
        CASE 
            WHEN StartTime IS NULL THEN DATEDIFF(SECOND, RingTime, @CallEnd)
            ELSE DATEDIFF(SECOND, StartTime, @CallEnd)
        END, '00:00:00'), 108)
WHERE [EndTime] IS NULL  
  AND [CallID] NOT IN ({callIdList});

UPDATE [CallLog_Day]
SET 
    [CallEnd] = @CallEnd,
    [Duration] = CASE 
        WHEN CallStart IS NULL THEN DATEDIFF(SECOND, RingTime, @CallEnd)
        ELSE DATEDIFF(SECOND, CallStart, @CallEnd)
    END
WHERE [CallEnd] IS NULL  
  AND [CallId] NOT IN ({callIdList});");

                // This catch logs under the name ClearBadData, so failures from either method show
                // the same method name in the log.
                using (SqlCommand purgeUnDialedCallCmd = new SqlCommand(purgeUnDialedCall.ToString(), connection))
                {
                    // Unlike ClearBadData's sweeps, this bulk close uses the current UTC time with
                    // no two-second offset.
                    purgeUnDialedCallCmd.Parameters.Add("@CallEnd", SqlDbType.DateTime).Value = DateTime.UtcNow;
                    AddCallIdParameters(purgeUnDialedCallCmd);
                    purgeUnDialedCallCmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page Name: DataAccess; Method: ClearBadData(), ERROR: '" + ex.Message + "'");
                _log.Error(ex.StackTrace);
            }
        }
        /// <summary>
        /// Get all user changelog preferences for reset functionality.
        /// </summary>
        /// <returns>List of UserChangelogPreference records</returns>
        public async Task<List<Models.UserChangelogPreference>> GetAllChangelogPreferencesAsync()
        {
            // Created before the try so that a failure part way through returns the records read
            // so far, not an empty list.
            var preferences = new List<Models.UserChangelogPreference>();
            try
            {
                using (SqlConnection conn = new SqlConnection(_mySettings!.ConnectionString))
                {
                    await conn.OpenAsync();

                    // Rows come back newest acknowledgement first; SELECT * relies on the columns
                    // being read below by name.
                    string query = "SELECT * FROM UserChangelogPreferences ORDER BY AcknowledgedAt DESC";

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    using (var reader = await cmd.ExecuteReaderAsync())
                    {
                        while (await reader.ReadAsync())
                        {
                            // GetString and GetDateTime throw on NULL, so a NULL UserExtension,
                            // LastSeenVersion or AcknowledgedAt stops reading at that row.
                            // UserDisplayName instead maps NULL to null through the as cast.
                            preferences.Add(new Models.UserChangelogPreference
                            {
                                Id = reader.GetInt32(reader.GetOrdinal("Id")),
                                UserExtension = reader.GetString(reader.GetOrdinal("UserExtension")),
                                LastSeenVersion = reader.GetString(reader.GetOrdinal("LastSeenVersion")),
                                AcknowledgedAt = reader.GetDateTime(reader.GetOrdinal("AcknowledgedAt")),
                                UserDisplayName = reader["UserDisplayName"] as string
                            });
                        }
                    }
                }
                // Logged only when reading completes; after a failure only the error is logged.
                _log.Information("Retrieved {Count} changelog preference records from database", preferences.Count);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Error retrieving all changelog preferences: {Message}", ex.Message);
            }
            // Returns an empty list when the table is empty or when opening the connection fails.
            return preferences;
        }
    }
}

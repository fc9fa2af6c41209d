/*
 * Reads and writes wallboard data in SQL Server. It sets per-agent quotas in AgentStatus, reads
 * queue summaries through a stored procedure, and lists groups and group messages. It also counts
 * stored preferences, zeroes call counters in CallLogSummary, checks whether today's shift start
 * has passed, and reads agent presence history. Every method except the two week-date helpers
 * builds its own SqlConnection from _mySettings.ConnectionString, runs one command and closes the
 * connection, so calls need no particular order and share only the settings and the _log logger.
 * Database errors are caught and written to _log. The method then returns a fallback (an empty or
 * partly filled list, an empty string, 0 or false) instead of throwing.
 */
using _BRIVOLIA_Competitive_Wallboard.Data;
using _BRIVOLIA_Competitive_Wallboard.Models;
using _BRIVOLIA_Competitive_Wallboard.Settings;
using Microsoft.Data.SqlClient;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace _BRIVOLIA_Competitive_Wallboard.Services
{
    public partial class DataAccess : IDataAccess
    {
        #region Outbound and Inbound Quotas Update



        /// <summary>
        /// Sets the weekly outbound minutes quota on every AgentStatus row matching both the
        /// extension and the group name. The quota is stored as the NVarChar text passed in and is
        /// never converted to a number. Because the method returns void, callers get neither a row
        /// count nor an exception: a missing row silently updates nothing, and a failure shows up
        /// only in the log.
        /// </summary>
        public async void UpdateOutboundMinutesWeekQuota(string extension, string outboundMinutesWeekQuota, string groupName)
        {
            try
            {
                // The outer try catches failures in building the connection itself, such as a
                // malformed connection string, which the inner try does not enclose.
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        // The connection opens synchronously; only the close in the finally block
                        // is awaited.
                        connection.Open();
                        string updtstmt = "UPDATE [AgentStatus] SET [OutboundMinutesWeekQuota] =@OutboundMinutesWeekQuota";
                        // Both Extension and GroupName must match, so an agent who belongs to
                        // several groups keeps a separate quota per group.
                        updtstmt += " WHERE [Extension] = @Extension AND [GroupName] = @GroupName";

                        using (SqlCommand command = new SqlCommand(updtstmt, connection))
                        {
                            command.Parameters.Add("@OutboundMinutesWeekQuota", SqlDbType.NVarChar).Value = outboundMinutesWeekQuota;
                            command.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            command.Parameters.Add("@GroupName", SqlDbType.NVarChar).Value = groupName;
                            var ret = command.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: UpdateOutboundMinutesWeekQuota, ERROR: " + ex.Message);
                    }
                    finally
                    {
                        // The close runs only when the connection reached Open; the using block
                        // disposes the connection in every case.
                        if (connection.State == ConnectionState.Open)
                        {
                            await connection.CloseAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Method: UpdateOutboundMinutesWeekQuota(), ERROR: '{ex.Message}'");
            }
        }

        /// <summary>
        /// Same open, update and close sequence as the weekly outbound setter, writing
        /// OutboundMinutesMonthQuota for the row with this extension and group name.
        /// </summary>
        public async void UpdateOutboundMinutesMonthQuota(string extension, string outboundMinutesMonthQuota, string groupName)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        connection.Open();
                        string updtstmt = "UPDATE [AgentStatus] SET [OutboundMinutesMonthQuota] =@OutboundMinutesMonthQuota";
                        updtstmt += " WHERE [Extension] = @Extension AND [GroupName] = @GroupName ";

                        using (SqlCommand command = new SqlCommand(updtstmt, connection))
                        {

                            command.Parameters.Add("@OutboundMinutesMonthQuota", SqlDbType.NVarChar).Value = outboundMinutesMonthQuota;
                            command.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            command.Parameters.Add("@GroupName", SqlDbType.NVarChar).Value = groupName;
                            var ret = command.ExecuteNonQuery();
                        }

                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: UpdateOutboundMinutesMonthQuota, ERROR: " + ex.Message);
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
                _log.Error($"Method: UpdateOutboundMinutesMonthQuota(), ERROR: '{ex.Message}'");
            }
        }

        /// <summary>
        /// Writes the daily inbound minutes quota text for the extension within the given group;
        /// errors are logged and never raised to the caller.
        /// </summary>
        public async void UpdateInboundMinutesDayQuota(string extension, string inboundMinutesDayQuota, string groupName)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        connection.Open();
                        string updtstmt = "UPDATE [AgentStatus] SET [InboundMinutesDayQuota] =@InboundMinutesDayQuota ";
                        updtstmt += " WHERE [Extension] = @Extension AND [GroupName] = @GroupName ";


                        using (SqlCommand command = new SqlCommand(updtstmt, connection))
                        {
                            command.Parameters.Add("@InboundMinutesDayQuota", SqlDbType.NVarChar).Value = inboundMinutesDayQuota;
                            command.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            command.Parameters.Add("@GroupName", SqlDbType.NVarChar).Value = groupName;
                            var ret = command.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: UpdateInboundMinutesDayQuota, ERROR: " + ex.Message);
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
                _log.Error($"Method: UpdateInboundMinutesDayQuota(), ERROR: '{ex.Message}'");
            }
        }

        /// <summary>
        /// Writes InboundMinutesWeekQuota, matching rows by extension and group name exactly as the
        /// other quota setters do.
        /// </summary>
        public async void UpdateInboundMinutesWeekQuota(string extension, string inboundMinutesWeekQuota, string groupName)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        connection.Open();
                        string updtstmt = "UPDATE [AgentStatus] SET [InboundMinutesWeekQuota] =@InboundMinutesWeekQuota ";
                        updtstmt += " WHERE [Extension] = @Extension AND [GroupName] = @GroupName ";

                        using (SqlCommand command = new SqlCommand(updtstmt, connection))
                        {
                            command.Parameters.Add("@InboundMinutesWeekQuota", SqlDbType.NVarChar).Value = inboundMinutesWeekQuota;
                            command.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            command.Parameters.Add("@GroupName", SqlDbType.NVarChar).Value = groupName;
                            var ret = command.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: UpdateInboundMinutesWeekQuota, ERROR: " + ex.Message);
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
                _log.Error($"Method: UpdateInboundMinutesWeekQuota(), ERROR: '{ex.Message}'");
            }
        }


        /// <summary>
        /// Writes InboundMinutesMonthQuota for the extension and group; like its sibling setters it
        /// opens, updates and closes its own connection.
        /// </summary>
        public async void UpdateInboundMinutesMonthQuota(string extension, string inboundMinutesMonthQuota, string groupName)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        connection.Open();
                        string updtstmt = "UPDATE [AgentStatus] SET [InboundMinutesMonthQuota] =@InboundMinutesMonthQuota ";
                        updtstmt += " WHERE [Extension] = @Extension AND [GroupName] = @GroupName ";

                        using (SqlCommand command = new SqlCommand(updtstmt, connection))
                        {

                            command.Parameters.Add("@InboundMinutesMonthQuota", SqlDbType.NVarChar).Value = inboundMinutesMonthQuota;
                            command.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            command.Parameters.Add("@GroupName", SqlDbType.NVarChar).Value = groupName;

                            var ret = command.ExecuteNonQuery();
                        }

                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: UpdateInboundMinutesMonthQuota, ERROR: " + ex.Message);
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
                _log.Error($"Method: UpdateInboundMinutesWeekQuota(), ERROR: '{ex.Message}'");
            }
        }



        #endregion






        #region Queues     

        //Get Queue Data according to Queue Number
        public async Task<List<QueueData>> GetAllQueueData_Info(IEnumerable<QueueDisplayInfo> SelectedQueuesItems)
        {
            // Rows are appended as they are read, so an error partway through returns the queues
            // already mapped rather than an empty list.
            List<QueueData> activeQueue = new List<QueueData>();

            using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
            {
                try
                {
                    // The selected queue numbers reach the stored procedure as one comma-separated
                    // string; for example, queues 800 and 801 become "800,801". A null selection
                    // throws here inside the try, so the error is logged and an empty list is
                    // returned.
                    var queueNumbers = string.Join(",", SelectedQueuesItems.Select(q => q.QueueNumber));

                    await connection.OpenAsync();
                    using (SqlCommand cmd = new SqlCommand("GetQueueLogSummary", connection))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add("@QueueNumbers", SqlDbType.NVarChar).Value = queueNumbers;

                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Reader columns map to differently named properties: HandledCalls
                                // feeds AnsweredCalls, LostCalls feeds AbandonedCalls,
                                // AgentTalking feeds AgentsBusy and DayTotalCalls feeds
                                // TotalCallsToday. AverageWaitTime falls back to "00:00:00" when
                                // the column is null or blank, because Convert.ToString turns
                                // DBNull into an empty string. SLA_Percentage is passed through as
                                // text with no fallback.
                                QueueData qd = new QueueData()
                                {
                                    QueueNumber = Convert.ToString(reader["QueueNumber"]),
                                    QueueName = Convert.ToString(reader["QueueName"]),
                                    CallsWaiting = CheckIntNull1((reader["WaitingCalls"])),
                                    AnsweredCalls = CheckIntNull1((reader["HandledCalls"])),
                                    AbandonedCalls = CheckIntNull1((reader["LostCalls"])),
                                    AgentsAvailable = CheckIntNull1((reader["AvailableAgents"])),
                                    AgentsBusy = CheckIntNull1((reader["AgentTalking"])),
                                    TotalCallsToday = CheckIntNull1((reader["DayTotalCalls"])),
                                    AverageWaitTime = string.IsNullOrWhiteSpace(Convert.ToString((reader["AverageWaitTime"])))
                                    ? "00:00:00" : Convert.ToString((reader["AverageWaitTime"])),

                                    AnsweredCallsSLA = CheckIntNull1((reader["AnsweredWithinSLA"])),
                                    SLApercentage = Convert.ToString((reader["SLA_Percentage"])),

                                };
                                activeQueue.Add(qd);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    _log.Error("Method: GetAllQueueData_Info, ERROR: " + ex.Message);
                }
                finally
                {
                    if (connection.State == ConnectionState.Open)
                    {
                        // This method closes synchronously, whereas most others await CloseAsync;
                        // either way the using block disposes the connection afterwards.
                        connection.Close();
                    }
                }
            }

            return activeQueue;
        }

        #endregion Queues

        #region Group Message

        /// <summary>
        /// Returns the trimmed GroupMessage of the named ExtensionGroup. It returns an empty string
        /// when the name is null or empty (no query runs), when no row matches, when the stored
        /// value is null or empty, or when the query fails.
        /// </summary>
        public async Task<string> GetGroupMessage(string groupName)
        {
            string GroupMessage = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(groupName))
                {

                    using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                    {
                        try
                        {
                            await connection.OpenAsync();
                            // NOLOCK reads without taking shared locks, so the text may reflect
                            // uncommitted changes. If several rows share the group name,
                            // ExecuteScalar returns only the first column of the first row.
                            string selstmt = "Select [GroupMessage] from [ExtensionGroup] WITH(NOLOCK)  WHERE [GroupName] = @GroupName";
                            SqlCommand selcmd = new SqlCommand(selstmt, connection);
                            try
                            {
                                selcmd.Parameters.Clear();
                                selcmd.Parameters.Add("@GroupName", SqlDbType.NVarChar).Value = groupName;
                                // ExecuteScalar yields null when no row matches and DBNull when
                                // the column is null; after Convert.ToString, both fail the
                                // IsNullOrEmpty check below and leave the message empty.
                                string? result = Convert.ToString(selcmd.ExecuteScalar());

                                if (!string.IsNullOrEmpty(result))
                                {
                                    // Trim removes surrounding whitespace, so a stored message
                                    // made only of spaces comes back as an empty string.
                                    GroupMessage = result.ToString().Trim();
                                }
                                else
                                {
                                    GroupMessage = string.Empty;
                                }
                            }
                            finally
                            {
                                // The command is disposed in its own finally, so it is released
                                // even when ExecuteScalar throws, before the surrounding catch
                                // logs the error.
                                if (selcmd != null)
                                {
                                    selcmd.Dispose();
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            _log.Error("Method: GetGroupMessage(), ERROR: " + ex.Message);
                        }
                        finally
                        {
                            if (connection.State == ConnectionState.Open)
                            {
                                await connection.CloseAsync();
                            }
                        }
                    }  //using
                }

            }
            catch (Exception ex)
            {
                _log.Error($"Page: Wallboard.razor.cs; Method:GetGroupMessage() : {ex.Message}");
            }
            return GroupMessage;
        }

        #endregion Group Message

        #region User Preferences 

        /// <summary>
        /// Lists the names of all extension groups except the reserved "__DEFAULT__" one. There is
        /// no ORDER BY, so the order is whatever the server returns. On failure, the names read so
        /// far are returned after logging.
        /// </summary>
        public async Task<List<string>> GetGroupsList()
        {
            List<string> lstGroups = new();

            try
            {
                string strQuery = string.Format("SELECT [GroupName] FROM [ExtensionGroup] " + "WITH(NOLOCK) WHERE GroupName !='__DEFAULT__'");

                using (SqlConnection conn = new SqlConnection(_mySettings.ConnectionString))
                {
                    conn.Open();

                    using (SqlCommand comand = new SqlCommand(strQuery, conn))
                    {
                        var readerEnterprise = comand.ExecuteReader();
                        while (readerEnterprise.Read())
                        {
                            // A null GroupName becomes an empty string here, because
                            // DBNull.ToString returns an empty string.
                            lstGroups.Add(readerEnterprise["GroupName"].ToString());
                        }
                    }
                }

                return lstGroups;
            }
            catch (Exception ex)
            {
                _log.Error("Method:GetGroupsList(); Error Message:" + ex.Message);
                return lstGroups;
            }
        }

        /// <summary>
        /// Builds the group list used for queue filtering from ExtensionGroup, sorted by name and
        /// again skipping "__DEFAULT__". Each entry carries the table's Id as DepartmentId and
        /// GroupName as DepartmentName, with 0 and an empty string used when those columns are
        /// null.
        /// </summary>
        public async Task<List<QueueDisplayInfo>> GetGroupsListForQueues()
        {
            List<QueueDisplayInfo> lstGroups = new();

            try
            {
                string strQuery = string.Format("SELECT [GroupId],[GroupName],[GroupMessage],[Id] FROM [ExtensionGroup] WITH(NOLOCK) WHERE GroupName !='__DEFAULT__' ORDER BY [GroupName] ASC");

                using (SqlConnection conn = new SqlConnection(_mySettings.ConnectionString))
                {
                    conn.Open();

                    using (SqlCommand comand = new SqlCommand(strQuery, conn))
                    {
                        var readerEnterprise = comand.ExecuteReader();
                        while (readerEnterprise.Read())
                        {
                            QueueDisplayInfo queDispInfo = new()
                            {
                                DepartmentId = readerEnterprise["Id"] != DBNull.Value ? Convert.ToInt32(readerEnterprise["Id"]) : 0,
                                DepartmentName = readerEnterprise["GroupName"] != DBNull.Value ? readerEnterprise["GroupName"].ToString() : string.Empty,

                            };
                            lstGroups.Add(queDispInfo);
                        }
                    }
                }

                return lstGroups;
            }
            catch (Exception ex)
            {
                _log.Error("Method:GetGroupsListForQueues(); Error Message:" + ex.Message);
                // On any error, a new empty list replaces whatever was already read, so this
                // method never returns a partial list, unlike GetGroupsList.
                lstGroups = new List<QueueDisplayInfo>();
                return lstGroups;
            }
        }

        //Get groups based on logged in extensions
        public async Task<List<string>> GetExtensionGroupsList(string extension)
        {
            // Returns group names from the AgentStatus rows of the given extension, excluding
            // "__DEFAULT__". There is one name per matching row, so an extension in two groups
            // yields two names. A failure returns whatever was read before it.
            List<string> lstExtensionGroups = new List<string>();

            try
            {
                string strQuery = string.Format("SELECT [GroupName] FROM [AgentStatus] WITH(NOLOCK) " +
                   "   WHERE  [Extension]=@Extension AND GroupName !='__DEFAULT__'");

                using (SqlConnection conn = new SqlConnection(_mySettings.ConnectionString))
                {
                    conn.Open();

                    using (SqlCommand comand = new SqlCommand(strQuery, conn))
                    {
                        // AddWithValue infers the parameter type from the .NET string, so the
                        // extension is sent as NVarChar, the same type the quota setters declare
                        // explicitly.
                        comand.Parameters.AddWithValue("@Extension", extension);
                        var readerEnterprise = comand.ExecuteReader();
                        while (readerEnterprise.Read())
                        {
                            lstExtensionGroups.Add(readerEnterprise["GroupName"].ToString());
                        }
                    }
                }

                return lstExtensionGroups;
            }
            catch (Exception ex)
            {
                _log.Error("Method:GetGroupsList(); Error Message:" + ex.Message);
                return lstExtensionGroups;
            }
        }

        //Get groups based on logged in extensions
        public async Task<List<QueueDisplayInfo>> GetExtensionGroupsListforQueues(string extension)
        {
            // Per-extension variant of the queue group list: it reads the same AgentStatus rows,
            // sorted by group name. DepartmentId comes from AgentStatus.GroupId, whereas
            // GetGroupsListForQueues uses ExtensionGroup.Id, so entries from the two lists match
            // only where those columns hold the same values.
            List<QueueDisplayInfo> lstExtensionGroups = new List<QueueDisplayInfo>();
            try
            {

                string strQuery = string.Format("SELECT [GroupName],[GroupId] FROM [AgentStatus] WITH(NOLOCK) " +
                   "   WHERE  [Extension]=@Extension AND GroupName !='__DEFAULT__' ORDER BY GroupName ASC");

                using (SqlConnection conn = new SqlConnection(_mySettings.ConnectionString))
                {
                    conn.Open();

                    using (SqlCommand comand = new SqlCommand(strQuery, conn))
                    {
                        comand.Parameters.AddWithValue("@Extension", extension);
                        var readerEnterprise = comand.ExecuteReader();
                        while (readerEnterprise.Read())
                        {
                            QueueDisplayInfo queDispInfo = new()
                            {
                                DepartmentId = readerEnterprise["GroupId"] != DBNull.Value ? Convert.ToInt32(readerEnterprise["GroupId"]) : 0,
                                DepartmentName = readerEnterprise["GroupName"] != DBNull.Value ? readerEnterprise["GroupName"].ToString() : string.Empty,

                            };
                            lstExtensionGroups.Add(queDispInfo);
                        }
                    }
                }

                return lstExtensionGroups;
            }
            catch (Exception ex)
            {
                _log.Error("Method:GetGroupsList(); Error Message:" + ex.Message);
                // Unlike GetGroupsListForQueues, an error here returns the entries already read
                // rather than an empty list.
                return lstExtensionGroups;
            }
        }

        #endregion User Preferences 

        #region User Preferences Count
        public async Task<int> GetExtensionPreferencesCount(string extension)
        {
            // Counts extensionpreferences rows for the extension. The result is 0 both when none
            // are stored and when the query fails, so callers cannot tell those cases apart from
            // the value alone.
            int result = 0;
            try
            {
                string strQuery = string.Format("SELECT COUNT(*) FROM [extensionpreferences] WITH(NOLOCK) " +
                   "   WHERE  [Extension]=@Extension ");

                using (SqlConnection conn = new SqlConnection(_mySettings.ConnectionString))
                {
                    conn.Open();

                    using (SqlCommand comand = new SqlCommand(strQuery, conn))
                    {
                        comand.Parameters.AddWithValue("@Extension", extension);
                        // COUNT(*) produces a SQL int, which ExecuteScalar returns as a boxed
                        // Int32, so the direct cast succeeds; a query returning a bigint would
                        // make this cast throw.
                        result = (int)comand.ExecuteScalar();
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                _log.Error("Method:GetExtensionPreferencesCount(); Error Message:" + ex.Message);
                return result;
            }
        }

        #endregion User Preferences Count 

        #region Reset Counters Daily/Weekly/Monthly Job
        /// <summary>
        /// Zeroes counter columns in every CallLogSummary row, since the UPDATE has no WHERE
        /// clause. Daily columns are always reset; "Weekly" adds the four week columns, and
        /// "Monthly" adds both the week columns and the four month columns. Any other value,
        /// including null, resets only the daily set. The method returns true after the statement
        /// runs and false when anything throws.
        /// </summary>
        public async Task<bool> ModifyCounters(string type)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {


                    try
                    {
                        await connection.OpenAsync();

                        using (var sqlCommand = new SqlCommand("", connection))
                        {
                            string strquery = "";

                            //Daily Modifications
                            strquery = "UPDATE [CallLogSummary] SET [OutboundCallsDay] = 0, [MissedCalls] = 0, ";
                            strquery += " [InboundCallsDay] = 0, [OutboundCallAttempts] = 0, [TotalCallsInbound] = 0, ";
                            strquery += " [InboundCallsAverageLength] = 0, [OutboundCallsAverageLength] = 0, ";
                            strquery += " [TotalCallsOutbound] = 0, [TalkTimeInbound] = 0, [TalkTimeOutbound] = 0, [TalkTimeTotal] = 0, [InboundPercentage] = 0, [OutboundPercentage] = 0, ";
                            strquery += " [OutboundMinutesDay] = 0, [InboundMinutesDay] = 0 ";
                            // The comparison is exact and case-sensitive, so "weekly" falls
                            // through to a daily-only reset. Each added fragment starts with a
                            // comma because the daily text ends without one. For example,
                            // "Monthly" produces 15 daily, 4 week and 4 month assignments in a
                            // single statement.
                            if (type == "Weekly")
                            {
                                //Weekly Modifications
                                strquery += " ,[OutboundCallsWeek] = 0, [InboundCallsWeek] = 0, [OutboundMinutesWeek] = 0, [InboundMinutesWeek] = 0 ";
                            }//if
                            else if (type == "Monthly")
                            {
                                //Monthly Modifications
                                strquery += " ,[OutboundCallsWeek] = 0, [InboundCallsWeek] = 0, [OutboundMinutesWeek] = 0, [InboundMinutesWeek] = 0, [OutboundCallsMonth] = 0, [InboundCallsMonth] = 0, [OutboundMinutesMonth] = 0, [InboundMinutesMonth] = 0 ";
                            }

                            sqlCommand.CommandText = strquery;
                            sqlCommand.ExecuteNonQuery();
                            // Returning from inside the using still runs the finally block, so the
                            // connection is closed before true reaches the caller.
                            return true;
                        }

                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: ModifyCounters(), ERROR: " + ex.Message);
                    }
                    finally
                    {
                        if (connection.State == ConnectionState.Open)
                        {
                            await connection.CloseAsync();
                        }
                    }
                }  //using

            }
            catch (Exception ex)
            {
                _log.Error(ex.Message);
            }
            return false;
        }
        #endregion Reset Counters Daily/Weekly/Monthly Job


        #region Date Functions
        /// <summary>
        /// Uses the current thread culture to decide which weekday starts the week, so the result
        /// depends on the culture the code runs under. The work is synchronous despite the Task
        /// return type.
        /// </summary>
        public async Task<DateTime> GetFirstDayOfWeek(DateTime dayInWeek)
        {
            CultureInfo ci = CultureInfo.CurrentCulture;
            return GetFirstDateOfWeek(dayInWeek, ci);
        }
        public DateTime GetFirstDateOfWeek(DateTime dayInWeek, CultureInfo cultureInfo)
        {
            // Starting from the date with its time dropped, the loop steps back one day at a time
            // until it reaches the culture's first weekday, which takes at most six steps. For
            // example, with Monday as the first day, a Thursday input moves back three days to
            // Monday at midnight, and a Monday input is returned at midnight unchanged.
            DayOfWeek firstDay = cultureInfo.DateTimeFormat.FirstDayOfWeek;
            DateTime firstDayInWeek = dayInWeek.Date;
            while (firstDayInWeek.DayOfWeek != firstDay)
                firstDayInWeek = firstDayInWeek.AddDays(-1);

            return firstDayInWeek;
        }
        #endregion Date Functions

        #region Shift Window
        /// <summary>
        /// Asks SQL Server whether today's shift start time has already passed. It judges this by
        /// the database server's clock rather than the application's, and returns false on any
        /// error.
        /// </summary>
        public async Task<bool> Shiftenable(string shiftstart)
        {
            bool status = false;
            try
            {


                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {


                    try
                    {
                        await connection.OpenAsync();

                        // DATEDIFF(DAY, 0, GETDATE()) counts whole days since the base date, and
                        // converting that count back gives today at midnight. Adding @ShiftStart,
                        // a time string such as "08:30" that SQL converts to a datetime on the
                        // base date, gives today at 08:30. The result is 'True' only if that
                        // moment is strictly earlier than now.
                        string SqlQuery = @" select case WHEN CONVERT(DateTime, DATEDIFF(DAY,0, GETDATE())) + @ShiftStart  < GETDATE() then 'True' else 'False' end as shiftresult";

                        using (SqlCommand sqlCommand = new SqlCommand(SqlQuery, connection))
                        {
                            // A CommandTimeout of 0 lets this query wait without any time limit.
                            sqlCommand.CommandTimeout = 0;
                            // A null shift start is sent as DBNull; the sum is then NULL, so the
                            // comparison is not true and the query returns 'False'.
                            sqlCommand.Parameters.Add("@ShiftStart", SqlDbType.VarChar).Value = (object)shiftstart ?? DBNull.Value;
                            object result = sqlCommand.ExecuteScalar();

                            if (result != null)
                            {
                                // Convert.ToBoolean parses the 'True' or 'False' text. A shift
                                // string SQL cannot convert raises an error that the catch logs,
                                // leaving status false.
                                status = Convert.ToBoolean(result.ToString());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error($"Method: Shiftenable(). ERROR: '{ex.Message}'");
                    }
                    finally
                    {
                        if (connection.State == ConnectionState.Open)
                        {
                            await connection.CloseAsync();
                        }
                    }
                }   //using

            }
            catch (Exception ex)
            {
                _log.Error($"Method: Shiftenable(). ERROR: '{ex.Message}'");
            }
            return status;


        }


        #endregion Shift Window

        #region Get Agent Presence Status


        /// <summary>
        /// Returns presence history rows whose StartTime falls between the configured StartTime and
        /// EndTime settings, inclusive at both ends, newest Id first, optionally narrowed to one
        /// extension. Each AgentStatusData receives only Extension, AgentName, PreviousStatus,
        /// Duration and CustomStatus.
        /// </summary>
        public async Task<List<AgentStatusData>> GetAgentPresenceStatusData1(string extension)
        {
            string culture = _mySettings.SelectedCulture;
            CultureInfo cInf = new CultureInfo(culture);
            List<AgentStatusData> agentStatusList = new();
            // These conversions and the CultureInfo construction run before the try block. An
            // invalid culture name or an unparseable time setting therefore throws to the caller
            // instead of being logged.
            DateTime starttime = Convert.ToDateTime(_mySettings.StartTime);
            DateTime endtime = Convert.ToDateTime(_mySettings.EndTime);

            try
            {
                string strValue = string.Empty;
                if (!string.IsNullOrEmpty(extension))
                {
                    // This filter text and the @Extension parameter added later use the same
                    // emptiness check. The two checks must stay in step, or the query would
                    // reference an undeclared parameter.
                    strValue = " And AgentPresenceStatus.[Extension]=@Extension ";
                }

                var query = new StringBuilder();

                query.Append(" SELECT  [Id], AgentPresenceStatus.[Extension],AgentPresenceStatus.[CustomStatus], AgentName, [Status], [PreviousStatus], [StartTime], [EndTime],");
                // Duration is built as whole days, from the seconds divided by 86400, followed by
                // "d " and the remaining time. The remaining time comes from adding the seconds to
                // the base date and formatting with style 108 as hh:mi:ss. For example, 90061
                // seconds gives "1d 01:01:01". COALESCE turns a null difference into zero seconds
                // for the time part.
                query.Append(" [Duration]=CONVERT(VARCHAR(20),Datediff(ss,[StartTime],[EndTime])/(60*60*24)) + 'd ' + (CONVERT(varchar, ");
                query.Append(" DATEADD(second, COALESCE(DATEDIFF(second, [StartTime], [EndTime]),0), 0), 108)) ");

                // The inner join keeps only presence rows whose extension exists in Agent, which
                // is where AgentName comes from.
                query.Append("  FROM [AgentPresenceStatus]   INNER JOIN Agent on Agent.Extension = AgentPresenceStatus.Extension  ");

                // Both bounds are written day-first and read back with style 103, which also
                // expects the day before the month, so the format string and the style must change
                // together.
                query.Append(" WHERE  AgentPresenceStatus.[StartTime] >= CONVERT(datetime, '" + starttime.ToString("dd-MM-yyyy HH:mm:ss.fff") + "', 103) AND AgentPresenceStatus.[StartTime] <= CONVERT(datetime, '" + endtime.ToString("dd-MM-yyyy HH:mm:ss.fff") + "', 103)");
                query.Append(strValue);
                // Descending Id puts the most recently inserted presence rows first.
                query.Append(" ORDER BY [Id] DESC ");

                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        await connection.OpenAsync();
                        using (SqlCommand cmd = new SqlCommand(query.ToString(), connection))
                        {
                            if (!string.IsNullOrEmpty(extension))
                            {
                                cmd.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            }
                            var reader = cmd.ExecuteReader();
                            while (reader.Read())
                            {
                                AgentStatusData status = new();

                                // ToString on a null column yields an empty string, so missing
                                // values appear as blank text rather than null.
                                status.Extension = reader["Extension"].ToString();
                                status.AgentName = reader["AgentName"].ToString();
                                status.PreviousStatus = reader["PreviousStatus"].ToString();
                                status.Duration = reader["Duration"].ToString();
                                status.CustomStatus = reader["CustomStatus"].ToString();
                                agentStatusList.Add(status);
                            }
                        }
                    }

                    catch (Exception ex)
                    {

                        _log.Error($"Page Name: Queues.razor.cs; Method: GetAgentPresenceStatusData(), ERROR: '{ex.Message}'");
                    }
                    finally
                    {
                        if (connection.State == ConnectionState.Open)
                        {
                            await connection.CloseAsync();
                        }
                    }

                }   //using
            }
            catch (Exception ex)
            {
                _log.Error($"Page Name: Queues.razor.cs; Method: GetAgentPresenceStatusData(), ERROR: '{ex.Message}'");

            }
            return agentStatusList;
        }
        #endregion Get Agent Presence Status
    }
}

/*
 * Reads and maintains the wallboard's call, agent-presence, queue and extension-preference data in
 * SQL Server, opening and closing one connection inside each method from the connection string in
 * _mySettings. Reading methods run a hand-built SQL query, map each reader row into a model, and
 * turn raw values into display text such as "Answered"/"Not Answered", "Inbound"/"Outbound" and
 * hh:mm:ss durations. Most time columns are shifted into the caller's zone by passing an offset
 * string to SWITCHOFFSET, while the settings-window report filters raw times between StartTime and
 * EndTime from _mySettings. Writing methods fill in missing ring times, mark internal calls by
 * phone-number length, and insert or update a per-extension preference row that
 * GetExtensionPreferenceData reads back. Most errors are logged through _log and swallowed, so
 * callers get an empty or partial list, or null in some methods, instead of an exception.
 */
using _BRIVOLIA_Competitive_Wallboard.Data;
using _BRIVOLIA_Competitive_Wallboard.Models;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;


namespace _BRIVOLIA_Competitive_Wallboard.Services
{
    public partial class DataAccess : IDataAccess
    {
        /// <summary>
        /// Builds the agent picker list: one blank entry followed by one entry per distinct
        /// extension and name pair in Agent. Any failure is logged and whatever rows were read
        /// before it are still returned.
        /// </summary>
        public async Task<List<AgentStatusData>> extensionLists()
        {
            List<AgentStatusData> agentList = new List<AgentStatusData>();
            using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
            {
                try
                {
                    await connection.OpenAsync();

                    // UNION removes duplicate rows, so the blank row appears once even though the
                    // first SELECT yields it once per Agent row; if Agent is empty, the blank row
                    // is absent too. There is no ORDER BY, so row order is left to the server.
                    SqlCommand cmd = new SqlCommand("SELECT '' as Extension ,'' as AgentName FROM [Agent] " +
                        " union " +
                        " SELECT [Extension] as Extension,AgentName FROM [Agent];", connection);
                    SqlDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        AgentStatusData agentData = new AgentStatusData();
                        agentData.Extension = rdr["Extension"].ToString();
                        // Display text is the extension, a space, then the name, so extension 201
                        // with name Desk gives "201 Desk", and the blank row becomes a single
                        // space.
                        agentData.AgentName = rdr["Extension"].ToString()+" "+ rdr["AgentName"].ToString();
                        agentList.Add(agentData);
                    }

                }
                catch (Exception ex)
                {
                    _log.Error(string.Format("Page Name: Queues.razor.cs; Method: GetAgentPresenceStatusData(), ERROR: '{0}'", ex.Message));
                }
                finally
                {
                    // Ensure the connection is closed
                    if (connection.State == System.Data.ConnectionState.Open)
                    {
                        await connection.CloseAsync();
                    }
                }
            }

            return agentList;
        }
        /// <summary>
        /// Returns every call from CallLog_Day and CallLog together, newest ring time first, with
        /// times moved to the zone given by offset. Every step runs synchronously, so the returned
        /// task is already complete and the caller's thread waits for the whole read. The result is
        /// an IQueryable over an in-memory list, so any further filtering by the caller runs in
        /// memory, not in SQL.
        /// </summary>
        public async Task<IQueryable<ICallLogData>> GeCallLogData(string offset)
        {
            List<ICallLogData> callLogList = new List<ICallLogData>();
            // This outer try catches failures raised before the inner one runs, such as a
            // malformed connection string rejected by the SqlConnection constructor; open and
            // query errors are handled by the inner catch.
            try

            {
                StringBuilder sb = new StringBuilder();
                // CAST to DATETIME and then SWITCHOFFSET treats each stored value as +00:00 and
                // moves it to @offset; casting back to DATETIME2 drops the offset and keeps the
                // shifted clock time, so 10:00 with '+05:30' becomes 15:30. RowId numbers the
                // combined rows by ring time, so 1 is the latest call. LEFT JOIN keeps calls whose
                // extension has no Agent row; their AgentName is DBNull and reaches the model as
                // an empty string.
                sb.Append(@"
SELECT 
    ROW_NUMBER() OVER (ORDER BY Combined.RingTime DESC) AS RowId,
    Combined.Extension,
    Combined.AgentName,
    Combined.Phone,
    Combined.Status,
    Combined.IsOutboundCall,
    Combined.CallStart,
    Combined.CallEnd,
    Combined.Duration,
    Combined.RingTime
FROM (
    SELECT 
        a.[Extension],
        Agent.[AgentName],
        a.[Phone],
        a.[Status],
        a.[IsOutboundCall],
         CAST(SWITCHOFFSET(CAST(a.CallStart AS DATETIME), @offset) AS DATETIME2) AS [CallStart] ,     
         CAST(SWITCHOFFSET(CAST(a.CallEnd AS DATETIME), @offset) AS DATETIME2) AS [CallEnd] ,
        a.[Duration],
        CAST(SWITCHOFFSET(CAST(a.RingTime AS DATETIME), @offset) AS DATETIME2) AS [RingTime] 
    FROM [CallLog_Day] a
    LEFT JOIN Agent ON Agent.Extension = a.Extension

    UNION ALL

    SELECT 
        a.[Extension],
        Agent.[AgentName],
        a.[Phone],
        a.[Status],
        a.[IsOutboundCall],
          CAST(SWITCHOFFSET(CAST(a.CallStart AS DATETIME), @offset) AS DATETIME2) AS [CallStart] ,     
         CAST(SWITCHOFFSET(CAST(a.CallEnd AS DATETIME), @offset) AS DATETIME2) AS [CallEnd] ,
        a.[Duration],
        CAST(SWITCHOFFSET(CAST(a.RingTime AS DATETIME), @offset) AS DATETIME2) AS [RingTime] 
    FROM [CallLog] a
    LEFT JOIN Agent ON Agent.Extension = a.Extension
) AS Combined
ORDER BY Combined.RingTime DESC
");

                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        connection.Open();
                        using (var cmd = new SqlCommand(sb.ToString(), connection))
                        {

                            // A timeout of 0 lets the command run without limit, as it reads both
                            // tables in full with no WHERE clause.
                            cmd.CommandTimeout = 0;
                            cmd.Parameters.AddWithValue("@offset", offset);

                            using (SqlDataReader rdr = cmd.ExecuteReader())
                            {
                                while (rdr.Read())
                                {
                                    CallLogData callLog = new CallLogData();
                                    callLog.RowId = Convert.ToInt32(rdr["RowId"]);
                                    callLog.Extension = rdr["Extension"].ToString();
                                    callLog.AgentName = rdr["AgentName"].ToString();
                                    callLog.Phone = rdr["Phone"].ToString();

                                    // Status "1" counts as answered, keeping CallStart and
                                    // formatting Duration; any other value, including DBNull,
                                    // which reads as empty text, gives "Not Answered", a null
                                    // CallStart and 00:00:00.
                                    if (rdr["Status"].ToString() == "1")
                                    {
                                        callLog.Status = "Answered";
                                        callLog.CallStart = rdr["CallStart"] == DBNull.Value ? (DateTime?)null : (DateTime?)rdr["CallStart"];

                                        if (!string.IsNullOrEmpty(rdr["Duration"].ToString()))
                                        {
                                            // Duration holds seconds: 3725 becomes 01:02:05. The
                                            // hh part only covers hours within a day, so 90000
                                            // seconds (one day and one hour) shows as 01:00:00.
                                            // Text that isn't a number throws here, which ends the
                                            // loop through the catch below.
                                            TimeSpan timeSpan = TimeSpan.FromSeconds(Convert.ToDouble(rdr["Duration"].ToString()));
                                            string result = timeSpan.ToString(@"hh\:mm\:ss");
                                            callLog.Duration = result;

                                        }
                                        else
                                        {
                                            TimeSpan timeSpan = TimeSpan.FromSeconds(Convert.ToDouble(0));
                                            string result = timeSpan.ToString(@"hh\:mm\:ss");
                                            callLog.Duration = result;
                                        }
                                    }
                                    else
                                    {
                                        callLog.Status = "Not Answered";
                                        callLog.CallStart = null;
                                        TimeSpan timeSpan = TimeSpan.FromSeconds(Convert.ToDouble(0));
                                        string result = timeSpan.ToString(@"hh\:mm\:ss");
                                        callLog.Duration = result;

                                    }

                                    // A bit column reads as "True" or "False"; DBNull reads as an
                                    // empty string, which Convert.ToBoolean rejects, so that row
                                    // stops the read and only rows collected before it are
                                    // returned.
                                    if (Convert.ToBoolean(rdr["IsOutboundCall"].ToString()))
                                    {
                                        callLog.IsOutboundCall = "Outbound";
                                    }
                                    else
                                    {
                                        callLog.IsOutboundCall = "Inbound";
                                    }

                                    // CallEnd and RingTime are copied for every status, unlike
                                    // CallStart, and stay null when the column is NULL.
                                    callLog.CallEnd = rdr["CallEnd"] == DBNull.Value ? (DateTime?)null : (DateTime?)rdr["CallEnd"];
                                    callLog.RingTime = rdr["RingTime"] == DBNull.Value ? (DateTime?)null : (DateTime?)rdr["RingTime"];

                                    callLogList.Add(callLog);
                                }
                            }


                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Page Name:DataAccess.cs ,Method: UpdateEscalationData; Error Message: " + ex.Message);
                    }
                    finally
                    {
                        // Ensure the connection is closed
                        if (connection.State == System.Data.ConnectionState.Open)
                        {
                            connection.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page Name:DataAccess.cs,Method: GetVoicemailsGriddata(), Error occurred while fetching log data: " + ex.Message);
            }


            // Reached after any error too, so a failed query yields an empty or partially filled
            // result rather than an exception.
            return callLogList.AsQueryable();

        }
        /// <summary>
        /// Returns each presence-status record, newest Id first, for extensions that have an Agent
        /// row; the INNER JOIN drops all others. Start and end times are shifted by offset in the
        /// same way as in GeCallLogData. The method is not async and runs entirely on the caller's
        /// thread.
        /// </summary>
        public IQueryable<IAgentStatusData> GetAgentPresenceStatusData(string offset)
        {
            List<IAgentStatusData> agentStatus = new List<IAgentStatusData>();
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(" SELECT ROW_NUMBER() OVER (ORDER BY a.[Id] DESC) AS RowId, a.[Id], a.[Extension], a.[CustomStatus], Agent.AgentName, a.[Status], a.[PreviousStatus], ");
                sb.Append(" CAST(SWITCHOFFSET(CAST(a.StartTime AS DATETIME), @offset) AS DATETIME2) AS [StartTime], ");
                sb.Append(" CAST(SWITCHOFFSET(CAST(a.EndTime AS DATETIME), @offset) AS DATETIME2) AS [EndTime], ");
                // Days are whole seconds divided by 86400; the time part adds the same seconds to
                // day 0 and formats it with style 108 (hh:mi:ss), which drops days. For example,
                // 90061 seconds gives '1d 01:01:01'. With an open status whose EndTime is NULL,
                // DATEDIFF is NULL, and under SQL Server's default null concatenation the whole
                // Duration is NULL, reaching the model as an empty string.
                sb.Append(" [Duration] = CONVERT(VARCHAR(20), DATEDIFF(SECOND, a.StartTime, a.EndTime)/(60*60*24)) + 'd ' + ");
                sb.Append(" CONVERT(VARCHAR, DATEADD(SECOND, COALESCE(DATEDIFF(SECOND, a.StartTime, a.EndTime), 0), 0), 108) ");
                sb.Append(" FROM [AgentPresenceStatus] a ");
                sb.Append(" INNER JOIN Agent ON Agent.Extension = a.Extension ");



                // Sorting by Id descending matches the ROW_NUMBER order, so rows arrive with RowId
                // 1, 2, 3 and so on.
                sb.Append(" ORDER BY a.[Id] DESC");

                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        connection.Open();
                        using (var cmd = new SqlCommand(sb.ToString(), connection))
                        {

                            cmd.CommandTimeout = 0;
                            cmd.Parameters.AddWithValue("@offset", offset);
                            SqlDataReader rdr = cmd.ExecuteReader();
                            while (rdr.Read())
                            {
                                AgentStatusData agentStatusData = new AgentStatusData();
                                agentStatusData.RowId = Convert.ToInt32(rdr["RowId"]);
                                agentStatusData.Extension = rdr["Extension"].ToString();
                                agentStatusData.AgentName = rdr["AgentName"].ToString();

                                agentStatusData.PreviousStatus = rdr["PreviousStatus"].ToString();
                                // NULL start or end times stay null in the model rather than
                                // throwing on the cast.
                                agentStatusData.StartTime = rdr["StartTime"] == DBNull.Value ? (DateTime?)null : (DateTime?)rdr["StartTime"];
                                agentStatusData.EndTime = rdr["EndTime"] == DBNull.Value ? (DateTime?)null : ((DateTime?)rdr["EndTime"]);
                                agentStatusData.Duration = rdr["Duration"].ToString();

                                agentStatusData.CustomStatus = rdr["CustomStatus"].ToString();

                                agentStatus.Add(agentStatusData);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Page Name:DataAccess.cs ,Method: UpdateEscalationData; Error Message: " + ex.Message);
                    }
                    finally
                    {
                        // Ensure the connection is closed
                        if (connection.State == System.Data.ConnectionState.Open)
                        {
                            connection.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page Name:DataAccess.cs,Method: GetVoicemailsGriddata(), Error occurred while fetching log data: " + ex.Message);
            }

            return agentStatus.AsQueryable();
        }
        /// <summary>
        /// Lists every culture .NET reports for CultureTypes.AllCultures, including neutral,
        /// specific and the invariant culture, whose Name is empty, as name and display-name pairs.
        /// On failure it returns null, not an empty list, so callers must check for null.
        /// </summary>
        public List<CultureModel> GetAvailableCultures()
        {
            try
            {
                List<CultureModel> cultures = new List<CultureModel>();
                var allCultures = CultureInfo.GetCultures(CultureTypes.AllCultures);
                foreach (var culture in allCultures)
                {
                    cultures.Add(new CultureModel
                    {
                        cultureName = culture.Name,
                        DisplayName = culture.DisplayName
                    });
                }
                return cultures;
            }
            catch (Exception ex)
            {
                _log.Error("Page Name: DataAccess.cs; Method: GetAvailableCultures(), ERROR: " + ex.Message);
                return null;
            }
        }


        /// <summary>
        /// Builds the call report for the window set by StartTime and EndTime in _mySettings,
        /// optionally limited to one extension. Both settings are parsed with the current culture
        /// before the try, so a value that isn't a date throws to the caller instead of being
        /// logged. Times are compared as stored, with no offset shift, and only extension, agent,
        /// phone, status, duration and direction are mapped.
        /// </summary>
        public async Task<List<CallLogData>> GeCallLogData1(string extension)
        {
            DateTime ReportStartTime = Convert.ToDateTime(_mySettings.StartTime);
            DateTime ReportEndTime = Convert.ToDateTime(_mySettings.EndTime);
            List<CallLogData> callLogList = new List<CallLogData>();
            string _extension = string.Empty;
            // The filter text is appended to both halves of the union, and @Extension is added to
            // the command under the same condition further down; the two must change together,
            // since the query text and its parameter each need the other.
            if (!string.IsNullOrEmpty(extension))
            {
                _extension = " And a.[Extension]=@Extension ";
            }
            try
            {
                _log.Information(string.Format("CallLog report. Report StartTime : '{0}', ReportEndTime : '{1}' ", ReportStartTime, ReportEndTime));
                StringBuilder sb = new StringBuilder();
                sb.Append(" SELECT a.[Extension], Agent.[AgentName], a.[Phone], a.[Status], a.[IsOutboundCall], a.[CallStart], a.[CallEnd], ");
                sb.Append(" a.[Duration],a.RingTime FROM [CallLog_Day] a ");
                sb.Append(" LEFT JOIN Agent ON Agent.Extension = a.Extension ");
                // Bounds are written day first as dd-MM-yyyy and read back by CONVERT style 103,
                // which also expects day first, so the format string and the style must change
                // together. Both bounds are inclusive. Rows whose RingTime is NULL never match,
                // which is why UpdateRingTime fills that column.
                sb.Append(" WHERE a.[RingTime] >= CONVERT(datetime, '");
                sb.Append(ReportStartTime.ToString("dd-MM-yyyy HH:mm:ss.fff"));
                sb.Append("', 103) AND a.[RingTime] <= CONVERT(datetime, '");
                sb.Append(ReportEndTime.ToString("dd-MM-yyyy HH:mm:ss.fff"));
                sb.Append("', 103) ");
                sb.Append(_extension);
                sb.Append(" UNION ALL ");
                sb.Append(" SELECT a.[Extension], Agent.[AgentName], a.[Phone], a.[Status], a.[IsOutboundCall], a.[CallStart], a.[CallEnd], ");
                sb.Append(" a.[Duration],a.RingTime FROM [CallLog] a ");
                sb.Append(" LEFT JOIN Agent ON Agent.Extension = a.Extension ");
                sb.Append(" WHERE a.[RingTime] >= CONVERT(datetime, '");
                sb.Append(ReportStartTime.ToString("dd-MM-yyyy HH:mm:ss.fff"));
                sb.Append("', 103) AND a.[RingTime] <= CONVERT(datetime, '");
                sb.Append(ReportEndTime.ToString("dd-MM-yyyy HH:mm:ss.fff"));
                sb.Append("', 103) ");
                sb.Append(_extension);
                // ORDER BY after UNION ALL sorts the whole combined result, putting the latest
                // ring time from either table first.
                sb.Append(" ORDER BY a.[RingTime] DESC ");



                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        await connection.OpenAsync();
                        using (var cmd = new SqlCommand(sb.ToString(), connection))
                        {
                            if (!string.IsNullOrEmpty(extension))
                            {
                                cmd.Parameters.AddWithValue("@Extension", extension);
                            }

                            using (SqlDataReader rdr = cmd.ExecuteReader())
                            {
                                while (rdr.Read())
                                {
                                    CallLogData callLog = new CallLogData();
                                    callLog.Extension = rdr["Extension"].ToString();
                                    callLog.AgentName = rdr["AgentName"].ToString();
                                    callLog.Phone = rdr["Phone"].ToString();

                                    // Same status and duration rules as GeCallLogData, except
                                    // CallStart is not kept.
                                    if (rdr["Status"].ToString() == "1")
                                    {
                                        callLog.Status = "Answered";
                                        if (!string.IsNullOrEmpty(rdr["Duration"].ToString()))
                                        {
                                            TimeSpan timeSpan = TimeSpan.FromSeconds(Convert.ToDouble(rdr["Duration"].ToString()));
                                            string result = timeSpan.ToString(@"hh\:mm\:ss");
                                            callLog.Duration = result;

                                        }
                                        else
                                        {
                                            TimeSpan timeSpan = TimeSpan.FromSeconds(Convert.ToDouble(0));
                                            string result = timeSpan.ToString(@"hh\:mm\:ss");
                                            callLog.Duration = result;
                                        }
                                    }
                                    else
                                    {
                                        callLog.Status = "Not Answered";
                                        TimeSpan timeSpan = TimeSpan.FromSeconds(Convert.ToDouble(0));
                                        string result = timeSpan.ToString(@"hh\:mm\:ss");
                                        callLog.Duration = result;

                                    }

                                    // Same direction rule as GeCallLogData: a DBNull value throws
                                    // and ends the read, leaving the rows collected so far.
                                    if (Convert.ToBoolean(rdr["IsOutboundCall"].ToString()))
                                    {
                                        callLog.IsOutboundCall = "Outbound";
                                    }
                                    else
                                    {
                                        callLog.IsOutboundCall = "Inbound";
                                    }

                                    callLogList.Add(callLog);
                                }


                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error(string.Format("Page:DataAccess; Method:GeCallLogData() : ReportStartTime : '{0}', ReportEndTime: '{1}', ERROR: '{2}'",
                           ReportStartTime, ReportEndTime, ex.Message));
                    }
                    finally
                    {
                        // Ensure the connection is closed
                        if (connection.State == System.Data.ConnectionState.Open)
                        {
                            await connection.CloseAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Page:DataAccess; Method:GeCallLogData() : ReportStartTime : '{0}', ReportEndTime: '{1}', ERROR: '{2}'",
                   ReportStartTime, ReportEndTime, ex.Message));

            }



            return callLogList;
        }
        /// <summary>
        /// Copies CallStart into RingTime for CallLog rows that lack a ring time, so time-range
        /// filters and ring-time sorting include those calls; CallLog_Day is not touched. Because
        /// the method returns void, callers cannot await it or learn when the update has finished,
        /// and control returns to them at the first await. Errors are caught and logged here.
        /// </summary>
        public async void UpdateRingTime()
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(this._mySettings.ConnectionString))
                {
                    try
                    {
                        await connection.OpenAsync();
                        using (SqlCommand cmd = new SqlCommand("UPDATE CallLog SET [RingTime] = [CallStart] WHERE [RingTime] IS NULL AND [CallStart] IS NOT NULL", connection))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error(string.Format("Method: UpdateRingTime(), ERROR: '{0}'", ex.Message));
                    }
                    finally
                    {
                        // Ensure the connection is closed
                        if (connection.State == System.Data.ConnectionState.Open)
                        {
                            await connection.CloseAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Method: UpdateRingTime(), ERROR: '{0}'", ex.Message));
            }
        }

        /// <summary>
        /// Recomputes IsInternalCall for every row of CallLog_Day and CallLog on each call. A phone
        /// longer than five characters marks the call external (0); anything shorter, including
        /// NULL or empty, marks it internal (1), so '2045' gives 1 and '5551234567' gives 0. LEN
        /// ignores trailing spaces. Both updates run in one batch with no timeout, as they touch
        /// every row. Errors are logged and not rethrown.
        /// </summary>
        public async Task UpdateCallLogDayTableInternalCalls()
        {
            using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
            {
                try
                {
                    await connection.OpenAsync();
                    string query = @"UPDATE [dbo].[CallLog_Day] SET IsInternalCall = CASE WHEN LEN(ISNULL(Phone, '')) > 5 THEN 0 ELSE 1 END; 
                      UPDATE [dbo].[CallLog]     SET IsInternalCall = CASE WHEN LEN(ISNULL(Phone, '')) > 5 THEN 0 ELSE 1 END;";


                    using (SqlCommand cmd = new SqlCommand(query, connection))
                    {
                        cmd.CommandTimeout =0;
                        await cmd.ExecuteNonQueryAsync();
                    }
                }
                catch (Exception ex)
                {
                    _log.Error("Page:DataAccess ;Method: UpdateCallLogDayTableInternalCalls(), ERROR: " + ex.Message);
                }
                finally
                {
                    if (connection.State == System.Data.ConnectionState.Open)
                    {
                        await connection.CloseAsync();
                    }
                }
            }
        }


        /// <summary>
        /// Returns one entry per QueueAgents row. QueueName holds the combined display text, so
        /// QueueNum 300 with name Support becomes "300 - Support", and the plain name is not kept.
        /// A NULL DepartmentId becomes 0 and a NULL department name becomes empty. Errors are
        /// logged and the entries read so far are returned.
        /// </summary>
        public async Task<List<QueueDisplayInfo>> GetQueuesNamesAsync()
        {
            List<QueueDisplayInfo> queueNames = new List<QueueDisplayInfo>();
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    await connection.OpenAsync();
                    // NOLOCK reads without taking shared locks, so results can include uncommitted
                    // changes.
                    string query = @"SELECT [QueueNum], [QueueName],[DepartmentId],[DepartmentName], CONCAT(QueueNum, ' - ', QueueName) AS QueueDisplayName FROM [QueueAgents] WITH(NOLOCK)";
                    using (SqlCommand cmd = new SqlCommand(query, connection))
                    {
                        SqlDataReader rdr = await cmd.ExecuteReaderAsync();
                        while (await rdr.ReadAsync())
                        {
                            QueueDisplayInfo queue = new QueueDisplayInfo
                            {
                                QueueNumber = rdr["QueueNum"].ToString(),
                                QueueName = rdr["QueueDisplayName"].ToString(),
                                DepartmentId = (rdr["DepartmentId"] != DBNull.Value) ? Convert.ToInt32(rdr["DepartmentId"]) : 0,
                                DepartmentName = (rdr["DepartmentName"] != DBNull.Value) ? rdr["DepartmentName"].ToString() : string.Empty
                            };

                            queueNames.Add(queue);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page:DataAccess ;Method: GetQueuesNamesAsync(), ERROR: " + ex.Message);
            }
            return queueNames;
        }


        /// <summary>
        /// Inserts or updates the preference row for one extension. ChangedValue must equal "Dept"
        /// exactly for the first query; any other value uses the second. Both update branches write
        /// queues and department alike; they differ only on insert, where the "Dept" branch leaves
        /// queues out, so it takes the column default and GetExtensionPreferenceData reports a NULL
        /// there as an empty string. Existence is checked first, then one UPDATE or INSERT runs, so
        /// each extension has at most one row written through this path.
        /// </summary>
        public async Task UpdateExtensioPreferenceData(string extension, string queueslist, string department, string ChangedValue)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        string queryUpdate = string.Empty;
                        await connection.OpenAsync();
                        // Check if the extension exists, then update, otherwise insert
                        if(ChangedValue== "Dept")
                        {
                            queryUpdate = @"
                    IF EXISTS (SELECT 1 FROM extensionpreferences WHERE [extension] = @Extension)
                    BEGIN
                        UPDATE extensionpreferences
                        SET [department] = @Department,[queues] = @QueuesList
                        WHERE [extension] = @Extension;
                    END
                    ELSE
                    BEGIN
                        INSERT INTO extensionpreferences ([extension], [department])
                        VALUES (@Extension, @Department);
                    END";
                        }
                        else
                        {
                            queryUpdate = @"
                    IF EXISTS (SELECT 1 FROM extensionpreferences WHERE [extension] = @Extension)
                    BEGIN
                        UPDATE extensionpreferences
                        SET [queues] = @QueuesList, [department] = @Department
                        WHERE [extension] = @Extension;
                    END
                    ELSE
                    BEGIN
                        INSERT INTO extensionpreferences ([extension], [queues], [department])
                        VALUES (@Extension, @QueuesList, @Department);
                    END";
                        }

                        using (SqlCommand cmd = new SqlCommand(queryUpdate, connection))
                        {
                            // Add parameters to the command
                            cmd.Parameters.AddWithValue("@Extension", extension);
                            cmd.Parameters.AddWithValue("@QueuesList", queueslist);
                            cmd.Parameters.AddWithValue("@Department", department);

                            await cmd.ExecuteNonQueryAsync();
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Page:DataAccess ;Method: UpdateExtensioPreferenceData(), ERROR: " + ex.Message);
                    }
                    finally
                    {
                        // Ensure the connection is closed
                        if (connection.State == System.Data.ConnectionState.Open)
                        {
                            await connection.CloseAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page:DataAccess ;Method: UpdateExtensioPreferenceData(), ERROR: " + ex.Message);
            }
        }
        /// <summary>
        /// Reads the saved queues and department for one extension; the query filters on extension
        /// alone. On success the list always holds exactly one item: the first matching row's
        /// values, or empty strings when no row exists. On failure it returns null, so callers must
        /// tell null (error) apart from an item with empty strings (no saved preferences).
        /// </summary>
        public async Task<List<QueueDisplayInfo>> GetExtensionPreferenceData(string extension,string department)
        {
            try
            {
                List<QueueDisplayInfo> queues = new List<QueueDisplayInfo>();

                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        await connection.OpenAsync();
                        string query = "SELECT [queues],[department] FROM extensionpreferences WHERE [extension] = @Extension";


                        using (SqlCommand cmd = new SqlCommand(query, connection))
                        {
                            cmd.Parameters.AddWithValue("@Extension", extension);
                            cmd.Parameters.AddWithValue("@Department", department);

                            SqlDataReader rdr = await cmd.ExecuteReaderAsync();
                            if (await rdr.ReadAsync())
                            {
                                QueueDisplayInfo queue = new QueueDisplayInfo();
                                // A NULL queues column reads as DBNull, whose text is an empty
                                // string.
                                queue.Queueslist = rdr["queues"].ToString();
                                queue.Departmentlist = (rdr["department"] != DBNull.Value) ? rdr["department"].ToString() : string.Empty;
                                queues.Add(queue);
                            }
                            else
                            {
                                queues.Add(new QueueDisplayInfo { Queueslist = string.Empty,Departmentlist =string.Empty });
                            }

                            // Returning inside the using still runs the finally block and disposes
                            // the connection before the caller receives the list.
                            return queues;
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Page:DataAccess ;Method: GetExtensionPreferenceData(), ERROR: " + ex.Message);
                        return null;
                    }
                    finally
                    {
                        // Ensure the connection is closed
                        if (connection.State == System.Data.ConnectionState.Open)
                        {
                            await connection.CloseAsync();
                        }
                    }

                }
            }

            catch (Exception ex)
            {
                _log.Error("Page:DataAccess ;Method: GetExtensionPreferenceData(), ERROR: " + ex.Message);
                return null;
            }
        }
    }
    
}

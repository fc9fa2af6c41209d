/*
 * Reads and writes agent records for the wallboard in SQL Server: one query loads every agent of
 * an extension group with its quotas, and each remaining method pushes one edit back into the
 * Agent, AgentStatus or ExtensionGroup table. Every method opens its own SqlConnection from
 * _mySettings.ConnectionString, so calls share no connection or transaction, and no method needs
 * another to run first. Each wraps its work in two try blocks: the inner one logs database errors
 * and closes the connection in its finally, and the outer one logs anything thrown around it, such
 * as building the connection. No method rethrows, so callers see a failure only as an empty or
 * partial result or as an entry written through _log. UpdateAgentStatusDetails also forwards a
 * name change to WallboardServiceLibrary.rsClient.
 */
using _BRIVOLIA_Competitive_Wallboard.Models;
using _BRIVOLIA_Competitive_Wallboard.Settings;
using Microsoft.Data.SqlClient;
using System.Data;
using System.Text;
using System.Threading.Tasks;

namespace _BRIVOLIA_Competitive_Wallboard.Services
{
    public partial class DataAccess : IDataAccess
    {
        /// <summary>
        /// Returns the agents whose AgentStatus row belongs to the given extension group, ordered
        /// by extension. Both joins are inner joins, so an agent with no AgentStatus row, or whose
        /// status row names a group missing from ExtensionGroup, is left out. The list is never
        /// null. It is empty when the group has no agents or when opening or querying fails. If a
        /// failure happens partway through reading, it keeps the rows already read.
        /// </summary>
        public async Task<List<AgentData>> GetAllAgentData(string extGroup)
        {
            // Created before any database work so that every error path can still return it.
            List<AgentData> activeAgent = new List<AgentData>();
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    // The inner try covers opening, querying and reading, and its finally closes
                    // the connection before the using block disposes it.
                    try
                    {
                        // Opening inside the inner try means a bad server name or bad credentials
                        // are logged by the inner catch. The finally then skips CloseAsync because
                        // the state never became Open.
                        await connection.OpenAsync();

                        StringBuilder createActiveAgentData = new StringBuilder();

                        // Photo is selected twice, once under its own name and once aliased as
                        // Picture, so every AgentData gets the same value in both Photo and
                        // Picture.
                        createActiveAgentData.Append(" SELECT AgentStatusId, [Photo], [Agent].[Extension], AgentStatus.[Active], [AgentStatus].[QuotaDay],");
                        createActiveAgentData.Append(" [AgentStatus].[QuotaMonth], [AgentStatus].[InBoundDayQuota], [AgentStatus].[InBoundMonthQuota], [AgentStatus].[QuotaWeek], ");
                        createActiveAgentData.Append(" [AgentStatus].[InBoundWeekQuota], [AgentName], [Photo] as Picture, AgentStatus.OutboundMinutesDayQuota,AgentStatus.OutboundMinutesWeekQuota, ");
                        createActiveAgentData.Append(" AgentStatus.OutboundMinutesMonthQuota,AgentStatus.InboundMinutesDayQuota,AgentStatus.InboundMinutesWeekQuota,AgentStatus.InboundMinutesMonthQuota ");
                        createActiveAgentData.Append("  FROM [Agent] INNER JOIN [AgentStatus] ON AgentStatus.Extension = [Agent].Extension INNER JOIN ExtensionGroup ON AgentStatus.GroupName = ExtensionGroup.GroupName ");
                        // The group name goes in as the @group parameter rather than being joined
                        // into the SQL text. An unknown group simply returns no rows.
                        createActiveAgentData.Append("WHERE ExtensionGroup.GroupName = @group ORDER BY[Agent].[Extension] ASC ");

                        SqlCommand command = new SqlCommand(createActiveAgentData.ToString(), connection);
                        command.Parameters.Add("@group", SqlDbType.NVarChar).Value = extGroup;
                        // Rows are read synchronously one by one, and each becomes one AgentData
                        // appended in the query's extension order.
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            AgentData ad = new AgentData();
                            // The text fields (AgentStatusId, Photo, Extension, AgentName,
                            // Picture) use ToString, so a NULL column becomes an empty string
                            // rather than null.
                            ad.AgentStatusId = reader["AgentStatusId"].ToString();
                            ad.Photo = reader["Photo"].ToString();
                            ad.Extension = reader["Extension"].ToString();
                            // A NULL Active reads as false. Any other value must be a bit, since
                            // the cast to bool throws for other types; that ends the reading loop
                            // through the inner catch.
                            ad.Active = reader["Active"] != DBNull.Value && (bool)reader["Active"];
                            // Every quota column follows the same rule: NULL maps to 0, and
                            // anything else goes through Convert.ToInt32. For example, a stored 25
                            // becomes 25, and a daily quota that was never set shows as 0 rather
                            // than failing the row.
                            ad.QuotaDay = reader["QuotaDay"] != DBNull.Value ? Convert.ToInt32(reader["QuotaDay"]) : 0;
                            ad.QuotaWeek = reader["QuotaWeek"] != DBNull.Value ? Convert.ToInt32(reader["QuotaWeek"]) : 0;
                            ad.QuotaMonth = reader["QuotaMonth"] != DBNull.Value ? Convert.ToInt32(reader["QuotaMonth"]) : 0;
                            ad.InBoundDayQuota = reader["InBoundDayQuota"] != DBNull.Value ? Convert.ToInt32(reader["InBoundDayQuota"]) : 0;
                            ad.InBoundMonthQuota = reader["InBoundMonthQuota"] != DBNull.Value ? Convert.ToInt32(reader["InBoundMonthQuota"]) : 0;
                            ad.InBoundWeekQuota = reader["InBoundWeekQuota"] != DBNull.Value ? Convert.ToInt32(reader["InBoundWeekQuota"]) : 0;
                            ad.OutboundMinutesDayQuota = reader["OutboundMinutesDayQuota"] != DBNull.Value ? Convert.ToInt32(reader["OutboundMinutesDayQuota"]) : 0;
                            ad.OutboundMinutesWeekQuota = reader["OutboundMinutesWeekQuota"] != DBNull.Value ? Convert.ToInt32(reader["OutboundMinutesWeekQuota"]) : 0;
                            ad.OutboundMinutesMonthQuota = reader["OutboundMinutesMonthQuota"] != DBNull.Value ? Convert.ToInt32(reader["OutboundMinutesMonthQuota"]) : 0;
                            ad.InboundMinutesDayQuota = reader["InboundMinutesDayQuota"] != DBNull.Value ? Convert.ToInt32(reader["InboundMinutesDayQuota"]) : 0;
                            ad.InboundMinutesWeekQuota = reader["InboundMinutesWeekQuota"] != DBNull.Value ? Convert.ToInt32(reader["InboundMinutesWeekQuota"]) : 0;
                            ad.InboundMinutesMonthQuota = reader["InboundMinutesMonthQuota"] != DBNull.Value ? Convert.ToInt32(reader["InboundMinutesMonthQuota"]) : 0;
                            ad.AgentName = reader["AgentName"].ToString();
                            ad.Picture = reader["Picture"].ToString();
                            activeAgent.Add(ad);
                        }
                    }
                    catch (Exception e)
                    {
                        // Logged without rethrow, so the caller still receives whatever agents
                        // were added before the failure.
                        _log.Error("Method: GetAllAgentData, ERROR: " + e.Message);
                    }
                    finally
                    {
                        // Close the connection
                        if (connection.State == ConnectionState.Open)
                        {
                            // The State check keeps the close from running when opening failed and
                            // the connection never reached Open.
                            await connection.CloseAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only for failures outside the inner try, such as constructing the
                // SqlConnection from an invalid connection string. Its message carries a page-name
                // label rather than just the method name.
                _log.Error(string.Format("Page Name: Agent.razor.cs; Method: GetAllAgentData(), ERROR: '{0}'", ex.Message));
            }
            // Reached on every path, so this list is the only result the caller ever gets, whether
            // or not an error was logged.
            return activeAgent;
        }
        /// <summary>
        /// Overwrites GroupMessage on every ExtensionGroup row whose GroupName equals groupName. It
        /// returns a Task, but errors are logged rather than surfaced, so awaiting it only tells
        /// the caller the attempt has finished, not that a row changed.
        /// </summary>
        public async Task UpdateGroupMessage(string groupMessage, string groupName)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        await connection.OpenAsync();
                        using (SqlCommand sqlCommand = new SqlCommand("UPDATE [ExtensionGroup] SET [GroupMessage] = @GroupMessage WHERE [GroupName] = @GroupName", connection))
                        {

                            sqlCommand.Parameters.Clear();
                            sqlCommand.Parameters.Add("@GroupMessage", SqlDbType.NVarChar).Value = groupMessage;
                            sqlCommand.Parameters.Add("@GroupName", SqlDbType.NVarChar).Value = groupName;
                            // An unknown group name updates zero rows, which ExecuteNonQuery does
                            // not treat as an error, so that case leaves no log entry.
                            sqlCommand.ExecuteNonQuery();
                        }
                    }
                    catch (Exception e)
                    {
                        _log.Error("Method: UpdateGroupMessage, ERROR: " + e.Message);
                    }
                    finally
                    {
                        // Close the connection
                        if (connection.State == ConnectionState.Open)
                        {
                            await connection.CloseAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Method: UpdateGroupMessage(), ERROR: '{0}'", ex.Message));
            }
        }

        /// <summary>
        /// Sets both Photo and AgentName on the Agent row for the extension. A caller that only
        /// wants a new photo must pass the current name, or the name is overwritten. The row is
        /// matched by extension alone, so the change shows in every group. Being async void, it
        /// gives the caller no task: control returns at the first await, and the update and any
        /// logging finish later.
        /// </summary>
        public async void UpdateAgentImage(string photo, string extension, string AgentName)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        await connection.OpenAsync();
                        string CreateAgentQuota = @"UPDATE [Agent] SET [Photo] =@Photo,[AgentName] =@AgentName  WHERE [Extension] = @Extension ";
                        using (SqlCommand createAgentQuota = new SqlCommand(CreateAgentQuota, connection))
                        {

                            // Parameters are bound by name, so their order here does not need to
                            // follow their order in the SQL text.
                            createAgentQuota.Parameters.Add("@Photo", SqlDbType.NVarChar).Value = photo;
                            createAgentQuota.Parameters.Add("@AgentName", SqlDbType.NVarChar).Value = AgentName;
                            createAgentQuota.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            int rowsAffected = createAgentQuota.ExecuteNonQuery();
                        }
                    }
                    catch (Exception e)
                    {
                        _log.Error("Method: UpdateAgentImage, ERROR: " + e.Message);
                    }
                    finally
                    {
                        // Close the connection
                        if (connection.State == ConnectionState.Open)
                        {
                            await connection.CloseAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Method: UpdateAgentImage(), ERROR: '{0}'", ex.Message));
            }
        }
        /// <summary>
        /// Sets Active on every AgentStatus row for the extension, across all groups, because the
        /// WHERE clause has no GroupName. The status text is parsed with Convert.ToBoolean, which
        /// accepts true or false in any letter case, and null gives false. Any other text throws a
        /// FormatException that the inner catch logs before anything is written. It is async void,
        /// so the caller gets no task to await.
        /// </summary>
        public async void UpdateAgentActiveStatus(string extension, string status)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        // Opened synchronously, so the calling thread waits here, and the update
                        // runs before the method first yields at CloseAsync.
                        connection.Open();
                        string updateActiveStatus = @"UPDATE [AgentStatus] SET [Active] =@Active  WHERE [Extension] = @Extension ";
                        using (SqlCommand updateActiveStatusCommand = new SqlCommand(updateActiveStatus, connection))
                        {
                            // The string is converted to a bool before the command runs. A status
                            // such as "yes" therefore stops the method with no database change.
                            updateActiveStatusCommand.Parameters.Add("@Active", SqlDbType.BigInt).Value = Convert.ToBoolean(status);
                            updateActiveStatusCommand.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            int rowsAffected = updateActiveStatusCommand.ExecuteNonQuery();
                        }
                    }
                    catch (Exception e)
                    {
                        _log.Error("Method: UpdateAgentActiveStatus, ERROR: " + e.Message);
                    }
                    finally
                    {
                        // Close the connection
                        if (connection.State == ConnectionState.Open)
                        {
                            await connection.CloseAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Method: UpdateAgentActiveStatus(), ERROR: '{0}'", ex.Message));
            }
        }
        /// <summary>
        /// Renames the Agent row for the extension. It changes nothing in AgentStatus and does not
        /// forward the name to rsClient, unlike UpdateAgentStatusDetails.
        /// </summary>
        public async Task UpdateAgentName(string extension, string agentName)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        connection.Open();
                        string CreateAgentQuota = @"UPDATE [Agent] SET [AgentName] =@AgentName  WHERE [Extension] = @Extension ";
                        using (SqlCommand createAgentQuota = new SqlCommand(CreateAgentQuota, connection))
                        {

                            createAgentQuota.Parameters.Add("@AgentName", SqlDbType.NVarChar).Value = agentName;
                            createAgentQuota.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            int rowsAffected = createAgentQuota.ExecuteNonQuery();
                        }
                    }
                    catch (SqlException e)
                    {
                        // Only SqlException is caught at this level. Any other exception from the
                        // block passes to the outer catch after the finally has closed the
                        // connection, so it is logged under the outer message.
                        _log.Error("Method: UpdateAgentName, ERROR: " + e.Message);
                    }
                    finally
                    {
                        // Close the connection
                        if (connection.State == ConnectionState.Open)
                        {
                            await connection.CloseAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Method: UpdateAgentName(), ERROR: '{0}'", ex.Message));
            }
        }
        /// <summary>
        /// Saves an edited AgentData in two steps on one connection. First, the AgentStatus row for
        /// the extension within groupName gets all twelve quotas plus Active; then the Agent row
        /// gets the name. The steps are not in a transaction, so if the second fails the first
        /// stays applied, and if the first throws the second is skipped. Errors from this method
        /// are logged under the UpdateQuotaDay label, which matters when searching the logs.
        /// </summary>
        public async Task UpdateAgentStatusDetails(AgentData DataItems, string groupName)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        await connection.OpenAsync();
                        // Matching on both Extension and GroupName confines the change to the
                        // agent's status in this group. The same extension in another group keeps
                        // its quotas.
                        string updateAgentStatus = @"UPDATE [AgentStatus] SET [QuotaDay] =@QuotaDay,[QuotaWeek]=@QuotaWeek,[QuotaMonth]=@QuotaMonth,[InBoundDayQuota]=@InBoundDayQuota,[InBoundWeekQuota]=@InBoundWeekQuota,[InBoundMonthQuota]=@InBoundMonthQuota,[InboundMinutesDayQuota]=@InboundMinutesDayQuota,[InboundMinutesWeekQuota]=@InboundMinutesWeekQuota,[InboundMinutesMonthQuota]=@InboundMinutesMonthQuota,[OutboundMinutesDayQuota]=@OutboundMinutesDayQuota,[OutboundMinutesWeekQuota]=@OutboundMinutesWeekQuota,[OutboundMinutesMonthQuota]=@OutboundMinutesMonthQuota,[Active] =@Active  WHERE [Extension] = @Extension AND [GroupName] = @GroupName ";

                        using (SqlCommand createAgentQuota = new SqlCommand(updateAgentStatus, connection))
                        {
                            // Every value comes from DataItems, so the caller must send a fully
                            // populated object; any quota left at 0 in it is written as 0.
                            createAgentQuota.Parameters.Add("@QuotaDay", SqlDbType.NVarChar).Value = DataItems.QuotaDay;
                            createAgentQuota.Parameters.Add("@QuotaWeek", SqlDbType.NVarChar).Value = DataItems.QuotaWeek;
                            createAgentQuota.Parameters.Add("@QuotaMonth", SqlDbType.NVarChar).Value = DataItems.QuotaMonth;
                            createAgentQuota.Parameters.Add("@InBoundDayQuota", SqlDbType.NVarChar).Value = DataItems.InBoundDayQuota;
                            createAgentQuota.Parameters.Add("@InBoundWeekQuota", SqlDbType.NVarChar).Value = DataItems.InBoundWeekQuota;
                            createAgentQuota.Parameters.Add("@InBoundMonthQuota", SqlDbType.NVarChar).Value = DataItems.InBoundMonthQuota;
                            createAgentQuota.Parameters.Add("@OutboundMinutesDayQuota", SqlDbType.NVarChar).Value = DataItems.OutboundMinutesDayQuota;
                            createAgentQuota.Parameters.Add("@OutboundMinutesWeekQuota", SqlDbType.NVarChar).Value = DataItems.OutboundMinutesWeekQuota;
                            createAgentQuota.Parameters.Add("@OutboundMinutesMonthQuota", SqlDbType.NVarChar).Value = DataItems.OutboundMinutesMonthQuota;
                            createAgentQuota.Parameters.Add("@InboundMinutesDayQuota", SqlDbType.NVarChar).Value = DataItems.InboundMinutesDayQuota;
                            createAgentQuota.Parameters.Add("@InboundMinutesWeekQuota", SqlDbType.NVarChar).Value = DataItems.InboundMinutesWeekQuota;
                            createAgentQuota.Parameters.Add("@InboundMinutesMonthQuota", SqlDbType.NVarChar).Value = DataItems.InboundMinutesMonthQuota;
                            createAgentQuota.Parameters.Add("@Active", SqlDbType.NVarChar).Value = DataItems.Active;
                            createAgentQuota.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = DataItems.Extension;
                            createAgentQuota.Parameters.Add("@GroupName", SqlDbType.NVarChar).Value = groupName;
                            // This runs to completion before the name update starts, and both
                            // commands use the same open connection.
                            int rowsAffected = createAgentQuota.ExecuteNonQuery();
                        }

                        // The Agent row is matched by extension only, so the new name applies in
                        // every group the agent belongs to.
                        string updateAgentName =
                            @"UPDATE [Agent] 
                                SET [AgentName] = @AgentName  
                                WHERE [Extension] = @Extension";
                        using (SqlCommand cmd = new SqlCommand(updateAgentName, connection))
                        {
                            cmd.Parameters.Add("@AgentName", SqlDbType.NVarChar).Value = DataItems.AgentName;
                            cmd.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = DataItems.Extension;
                            // The affected-row count gates the external rename below, so an
                            // extension with no Agent row is never sent to rsClient.
                            int rowsAffected = await cmd.ExecuteNonQueryAsync();

                            if (rowsAffected > 0)
                            {
                                string firstName = string.Empty;
                                string lastName = string.Empty;
                                // The name is split on single spaces into first and last parts.
                                // "Ann Marie Lee" gives first "Ann" and last "Marie Lee", and
                                // "Ann" alone gives an empty last name. Repeated spaces leave
                                // empty pieces, so "Ann  Lee" gives last name " Lee". A null name
                                // makes Split throw; the inner catch logs it after both database
                                // updates have already run.
                                string[] splitName = DataItems.AgentName.Split(' ');

                                if (splitName.Length > 0)
                                {
                                    firstName = splitName[0];
                                }
                                // Skip(1) drops the first piece, and Join puts single spaces back
                                // between the rest, so a middle name stays part of the last name.
                                if (splitName.Length > 1)
                                {
                                    // Combine the rest as the last name
                                    lastName = string.Join(" ", splitName.Skip(1));
                                }

                                // Await the async method call directly
                                bool isUpdated = await WallboardServiceLibrary.rsClient.UpdateExtName(
                                DataItems.Extension,
                                firstName,
                                lastName);

                                // The bool result only selects the log level. A false result is
                                // logged as a warning, and the database changes above stay in
                                // place.
                                if (isUpdated)
                                {
                                    _log.Information("Method: UpdateAgentStatusDetails, Agent info updated successfully for Extension: " + DataItems.Extension);
                                }
                                else
                                {
                                    _log.Warning("Method: UpdateAgentStatusDetails, Failed to update agent info for Extension: " + DataItems.Extension);
                                }
                            }

                        }

                    }
                    catch (Exception e)
                    {
                        // Any failure in either update, in the name split or in the rsClient call
                        // lands here, and nothing already written is rolled back.
                        _log.Error("Method: UpdateQuotaDay, ERROR: " + e.Message);
                    }
                    finally
                    {
                        // Close the connection
                        if (connection.State == ConnectionState.Open)
                        {
                            await connection.CloseAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Method: UpdateQuotaDay(), ERROR: '{0}'", ex.Message));
            }
        }
        /// <summary>
        /// Sets QuotaDay for the extension within groupName only. The value arrives as text and is
        /// sent as given. quotaDay.ToString() returns the same string, and a null quotaDay throws
        /// there; the inner catch logs it before anything is written.
        /// </summary>
        public async Task UpdateQuotaDay(string extension, string quotaDay, string groupName)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        await connection.OpenAsync();
                        string CreateAgentQuota = @"UPDATE [AgentStatus] SET [QuotaDay] =@QuotaDay  WHERE [Extension] = @Extension AND [GroupName] = @GroupName ";
                        using (SqlCommand createAgentQuota = new SqlCommand(CreateAgentQuota, connection))
                        {
                            createAgentQuota.Parameters.Add("@QuotaDay", SqlDbType.NVarChar).Value = quotaDay.ToString();
                            createAgentQuota.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            createAgentQuota.Parameters.Add("@GroupName", SqlDbType.NVarChar).Value = groupName;
                            int rowsAffected = createAgentQuota.ExecuteNonQuery();
                        }
                    }
                    catch (Exception e)
                    {
                        _log.Error("Method: UpdateQuotaDay, ERROR: " + e.Message);
                    }
                    finally
                    {
                        // Close the connection
                        if (connection.State == ConnectionState.Open)
                        {
                            await connection.CloseAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Method: UpdateQuotaDay(), ERROR: '{0}'", ex.Message));
            }
        }
        /// <summary>
        /// Sets QuotaMonth for the extension within groupName. Open and ExecuteNonQuery are
        /// synchronous, so the only await is the CloseAsync in the finally, and the update itself
        /// has run before the method first yields.
        /// </summary>
        public async Task UpdateQuotaMonth(string extension, string quotaMonth, string groupName)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        connection.Open();
                        string CreateAgentQuota = @"UPDATE [AgentStatus] SET [QuotaMonth] =@QuotaMonth WHERE [Extension] = @Extension AND [GroupName] = @GroupName ";
                        using (SqlCommand createAgentQuota = new SqlCommand(CreateAgentQuota, connection))
                        {
                            createAgentQuota.Parameters.Add("@QuotaMonth", SqlDbType.NVarChar).Value = quotaMonth;
                            createAgentQuota.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            createAgentQuota.Parameters.Add("@GroupName", SqlDbType.NVarChar).Value = groupName;
                            int rowsAffected = createAgentQuota.ExecuteNonQuery();
                        }
                    }
                    catch (Exception e)
                    {
                        _log.Error("Method: UpdateQuotaMonth, ERROR: " + e.Message);
                    }
                    finally
                    {
                        // Close the connection
                        if (connection.State == ConnectionState.Open)
                        {
                            await connection.CloseAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Method: UpdateQuotaMonth(), ERROR: '{0}'", ex.Message));
            }
        }
        /// <summary>
        /// Sets InBoundDayQuota on the AgentStatus row that matches both extension and groupName.
        /// When no row matches both, nothing changes and nothing is logged.
        /// </summary>
        public async Task UpdateInboundDayQuota(string extension, string inboundDayQuota, string groupName)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        connection.Open();
                        string CreateAgentQuota = @"UPDATE [AgentStatus] SET [InBoundDayQuota] =@InBoundDayQuota  WHERE [Extension] = @Extension AND [GroupName] = @GroupName ";
                        using (SqlCommand createAgentQuota = new SqlCommand(CreateAgentQuota, connection))
                        {
                            createAgentQuota.Parameters.Add("@InBoundDayQuota", SqlDbType.NVarChar).Value = inboundDayQuota;
                            createAgentQuota.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            createAgentQuota.Parameters.Add("@GroupName", SqlDbType.NVarChar).Value = groupName;
                            int rowsAffected = createAgentQuota.ExecuteNonQuery();
                        }
                    }
                    catch (Exception e)
                    {
                        _log.Error("Method: UpdateInboundDayQuota, ERROR: " + e.Message);
                    }
                    finally
                    {
                        // Close the connection
                        if (connection.State == ConnectionState.Open)
                        {
                            await connection.CloseAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Method: UpdateInboundDayQuota(), ERROR: '{0}'", ex.Message));
            }
        }
        /// <summary>
        /// Sets InBoundWeekQuota for the extension within groupName. It opens with OpenAsync, so it
        /// may yield to the caller before the update is sent.
        /// </summary>
        public async Task UpdateInboundWeekQuota(string extension, string inboundWeekQuota, string groupName)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        await connection.OpenAsync();
                        string CreateAgentQuota = @"UPDATE [AgentStatus] SET [InBoundWeekQuota] =@InBoundWeekQuota  WHERE [Extension] = @Extension AND [GroupName] = @GroupName ";
                        using (SqlCommand createAgentQuota = new SqlCommand(CreateAgentQuota, connection))
                        {
                            createAgentQuota.Parameters.Add("@InBoundWeekQuota", SqlDbType.NVarChar).Value = inboundWeekQuota;
                            createAgentQuota.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            createAgentQuota.Parameters.Add("@GroupName", SqlDbType.NVarChar).Value = groupName;
                            int rowsAffected = createAgentQuota.ExecuteNonQuery();
                        }
                    }
                    catch (Exception e)
                    {
                        _log.Error("Method: UpdateInboundWeekQuota, ERROR: " + e.Message);
                    }
                    finally
                    {
                        // Close the connection
                        if (connection.State == ConnectionState.Open)
                        {
                            await connection.CloseAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Method: UpdateInboundWeekQuota(), ERROR: '{0}'", ex.Message));
            }
        }
        /// <summary>
        /// Sets InBoundMonthQuota for the extension within groupName. As an async void method it
        /// returns no task. Because Open and ExecuteNonQuery are synchronous, the update has run by
        /// the time the call returns, but the caller still learns the outcome only through the log.
        /// </summary>
        public async void UpdateInboundMonthQuota(string extension, string inboundMonthQuota, string groupName)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        connection.Open();
                        string CreateAgentQuota = @"UPDATE [AgentStatus] SET  [InBoundMonthQuota] =@InBoundMonthQuota   WHERE [Extension] = @Extension AND [GroupName] = @GroupName ";
                        using (SqlCommand createAgentQuota = new SqlCommand(CreateAgentQuota, connection))
                        {
                            createAgentQuota.Parameters.Add("@InBoundMonthQuota", SqlDbType.NVarChar).Value = inboundMonthQuota;
                            createAgentQuota.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            createAgentQuota.Parameters.Add("@GroupName", SqlDbType.NVarChar).Value = groupName;
                            int rowsAffected = createAgentQuota.ExecuteNonQuery();
                        }
                    }
                    catch (Exception e)
                    {
                        _log.Error("Method: UpdateInboundMonthQuota, ERROR: " + e.Message);
                    }
                    finally
                    {
                        // Close the connection
                        if (connection.State == ConnectionState.Open)
                        {
                            await connection.CloseAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Method: UpdateInboundMonthQuota(), ERROR: '{0}'", ex.Message));
            }
        }
        /// <summary>
        /// Sets OutboundMinutesDayQuota for the extension within groupName. It has the same async
        /// void shape as UpdateInboundMonthQuota: the update runs before the call returns, and
        /// errors reach only the log.
        /// </summary>
        public async void UpdateOutboundMinutesDayQuota(string extension, string outboundMinutesDayQuota, string groupName)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        connection.Open();
                        string CreateAgentQuota = @"UPDATE [AgentStatus] SET [OutboundMinutesDayQuota] =@OutboundMinutesDayQuota  WHERE [Extension] = @Extension AND [GroupName] = @GroupName ";
                        using (SqlCommand createAgentQuota = new SqlCommand(CreateAgentQuota, connection))
                        {
                            createAgentQuota.Parameters.Add("@OutboundMinutesDayQuota", SqlDbType.NVarChar).Value = outboundMinutesDayQuota;
                            createAgentQuota.Parameters.Add("@Extension", SqlDbType.NVarChar).Value = extension;
                            createAgentQuota.Parameters.Add("@GroupName", SqlDbType.NVarChar).Value = groupName;
                            int rowsAffected = createAgentQuota.ExecuteNonQuery();
                        }
                    }
                    catch (Exception e)
                    {
                        _log.Error("Method: UpdateOutboundMinutesDayQuota, ERROR: " + e.Message);
                    }
                    finally
                    {
                        // Close the connection
                        if (connection.State == ConnectionState.Open)
                        {
                            await connection.CloseAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Method: UpdateOutboundMinutesDayQuota(), ERROR: '{0}'", ex.Message));
            }
        }
    }
}

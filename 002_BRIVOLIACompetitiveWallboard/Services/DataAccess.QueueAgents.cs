/*
 * Mirrors a phone-system queue's agent list into the QueueAgents table and records weekly quota
 * values in AgentStatus. UpdateQueueAgents works on a connection the caller owns and must already
 * have opened. For each agent in the queue it counts matching rows, then updates or inserts one
 * row, and finally deletes that queue's rows whose extension is no longer listed. UpdateQuotaWeek
 * opens and closes its own connection for a single update. Both methods run their commands
 * synchronously and log errors instead of throwing, so callers get no failure signal.
 */
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using PrireDor.Models.TcxClones;
using Serilog;
using System.Data;
using System.Net.Http;

#nullable disable

namespace _BRIVOLIA_Competitive_Wallboard.Services
{
    public partial class DataAccess : IDataAccess
    {
        /// <summary>
        /// Upserts one row per (Extension, QueueNum) pair. A null queue or an empty agent list does
        /// nothing, so in the empty case the queue's existing rows are kept. Any exception stops
        /// the loop midway, and rows written before it stay because no transaction is used here.
        /// </summary>
        public async Task UpdateQueueAgents(Queue queueInfo, SqlConnection connection)
        {
            // Collects the parameter names @Ext0, @Ext1, ... for the later NOT IN list, one per
            // agent in loop order.
            var extensions = string.Empty;
            try
            {
                if (queueInfo is not null)
                {
                    if (queueInfo.QueueAgents.Count > 0)
                    {
                        var groupName = string.Empty;
                        var departmentId = 0;

                        // Only the first group is used; with no groups the rows get an empty
                        // department name and id 0.
                        if (queueInfo.Groups is not null && queueInfo.Groups.Count > 0)
                        {
                            groupName = queueInfo.Groups[0].Name is not null ? queueInfo.Groups[0].Name : string.Empty;
                            departmentId = queueInfo.Groups[0].Id;
                        }

                        for (var i = 0; i <= queueInfo.QueueAgents.Count - 1; i++)
                        {
                            var haveValue = 0;
                            var _ns = queueInfo.QueueAgents[i].QueueStatus;
                            var queueExtension = queueInfo.QueueAgents[i].DN.Number;
                            // Adds the agent's placeholder name, not its number; the values are
                            // bound later under the same index.
                            extensions += "@Ext" + i + ",";

                            var result = string.Empty;
                            var querry = "SELECT count(*) FROM [QueueAgents] WHERE [Extension] = @Extension AND [QueueNum] = @QueueNum";
                            using (var cmdCount = new SqlCommand(querry, connection))
                            {
                                cmdCount.Parameters.Clear();
                                cmdCount.Parameters.Add("@Extension", System.Data.SqlDbType.NVarChar).Value = queueExtension;
                                cmdCount.Parameters.Add("@QueueNum", System.Data.SqlDbType.NVarChar).Value = queueInfo.Number;
                                // count(*) comes back as an integer, so the string is "0" when no
                                // row exists and the insert branch is taken.
                                result = Convert.ToString(cmdCount.ExecuteScalar());
                            }
                            // Only the status text "LoggedIn" maps to 1; every other status is
                            // stored as not logged in.
                            switch (_ns.ToString())
                            {
                                case "LoggedIn":
                                    haveValue = 1;
                                    break;

                                default:
                                    haveValue = 0;
                                    break;
                            }

                            // The command starts with the count text, but both branches below
                            // replace CommandText before it runs.
                            using var cmd = new SqlCommand(querry, connection);
                            cmd.Parameters.Clear();
                            // The update leaves AgentBusy and InQueueCall as they are, while a new
                            // row starts with both at 0.
                            if (!string.IsNullOrEmpty(result) && result != "0")
                            {
                                querry = "UPDATE [QueueAgents] SET [IsLoggedIn]=@IsLoggedIn, [QueueName]=@QueueName,[DepartmentId]=@DepartmentId,[DepartmentName]=@DepartmentName WHERE [Extension]=@Extension and [QueueNum]=@QueueNum";
                                cmd.CommandText = querry;
                            }
                            else
                            {
                                querry = "INSERT INTO [QueueAgents] ([Extension],[QueueNum],[IsLoggedIn],[QueueName],[AgentBusy],[InQueueCall],[DepartmentId],[DepartmentName]) VALUES (@Extension, @QueueNum, @IsLoggedIn, @QueueName,@AgentBusy,@InQueueCall,@DepartmentId,@DepartmentName)";
                                cmd.CommandText = querry;
                                cmd.Parameters.Add("@AgentBusy", System.Data.SqlDbType.Bit).Value = 0;
                                cmd.Parameters.Add("@InQueueCall", System.Data.SqlDbType.Bit).Value = 0;
                            }
                            cmd.Parameters.Add("@Extension", System.Data.SqlDbType.NVarChar).Value = queueExtension;
                            cmd.Parameters.Add("@QueueNum", System.Data.SqlDbType.NVarChar).Value = queueInfo.Number;
                            cmd.Parameters.Add("@IsLoggedIn", System.Data.SqlDbType.Bit).Value = haveValue;
                            cmd.Parameters.Add("@QueueName", System.Data.SqlDbType.NVarChar).Value = queueInfo.Name;
                            cmd.Parameters.Add("@DepartmentId", System.Data.SqlDbType.Int).Value = departmentId;
                            cmd.Parameters.Add("@DepartmentName", System.Data.SqlDbType.NVarChar).Value = groupName;

                            var rows = cmd.ExecuteNonQuery();
                        }

                        if (!string.IsNullOrEmpty(extensions))
                        {
                            // Drops the trailing comma, e.g. "@Ext0,@Ext1,@Ext2," becomes
                            // "@Ext0,@Ext1,@Ext2" for three agents.
                            extensions = extensions.Remove(extensions.Length - 1);
                            using var cmdDelete = new SqlCommand("DELETE FROM QueueAgents WHERE [Extension] NOT IN (" + extensions + ") AND [QueueNum] = @QueueNum", connection);
                            cmdDelete.Parameters.Add("@QueueNum", System.Data.SqlDbType.NVarChar).Value = queueInfo.Number;
                            // Binds each @Extj to the same agent's DN number the loop above used,
                            // so the values line up with the names already in the SQL text.
                            for (var j = 0; j <= queueInfo.QueueAgents.Count - 1; j++)
                            {
                                cmdDelete.Parameters.Add("@Ext" + j, System.Data.SqlDbType.NVarChar).Value = queueInfo.QueueAgents[j].DN.Number;
                            }

                            // Deletion is limited to this queue's number, so rows of other queues
                            // are untouched.
                            var rows = cmdDelete.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Method Name: UpdateQueueAgents(),  Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Sets QuotaWeek on existing AgentStatus rows that match both extension and group name;
        /// when none match, nothing is inserted and no error is raised.
        /// </summary>
        public async Task UpdateQuotaWeek(string extension, string quotaWeek, string groupName)
        {
            try
            {
                using (var connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    // The inner handler covers opening and executing; the outer one catches
                    // anything thrown while creating or disposing the connection.
                    try
                    {
                        connection.Open();
                        var querry = "UPDATE [AgentStatus] SET [QuotaWeek] =@QuotaWeek WHERE [Extension] = @Extension AND [GroupName] = @GroupName";
                        using var cmd = new SqlCommand(querry, connection);
                        cmd.Parameters.Add("@QuotaWeek", System.Data.SqlDbType.NVarChar).Value = quotaWeek;
                        cmd.Parameters.Add("@GroupName", System.Data.SqlDbType.NVarChar).Value = groupName;
                        cmd.Parameters.Add("@Extension", System.Data.SqlDbType.NVarChar).Value = extension;
                        var rows = cmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: UpdateQuotaWeek, ERROR: " + ex.Message);
                    }
                    finally
                    {
                        // Closes explicitly before the using block disposes the connection.
                        if (connection.State == ConnectionState.Open)
                        {
                            connection.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Method: UpdateQuotaWeek(), ERROR: '{ex.Message}'");
            }
        }
    }
}

/*
 * Reads and writes SQL Server tables for a wallboard: role permission rows, a lookup that finds
 * the presence-status database, and per-extension agent, call-log and group records. The role and
 * group methods each open their own connection from ConnectionString. GetCustomStatus reads
 * through CPSConnectionString, which CheckDatabaseExists fills in, so it depends on that check
 * having run first. AddorUpdateAgentSummaryInfo works on a connection the caller passes in and has
 * already opened. For each listed extension it inserts or renames the Agent row, seeds the day's
 * call-log rows, and then deletes rows for extensions no longer in the list. Every method except
 * ResetRoleToDefaultPermissions, whose connection open sits outside its try, catches its
 * exceptions and logs the message through Serilog, then returns an empty result, a status string
 * or nothing instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using PrireDor.Models.TcxClones;
using Serilog;
using _BRIVOLIA_Competitive_Wallboard.Data;
using _BRIVOLIA_Competitive_Wallboard.Settings;
using ILogger = Serilog.ILogger;

namespace _BRIVOLIA_Competitive_Wallboard.Services
{
    /// <summary>
    ///Represents the data access layer for retrieving and manipulating data.
    ///Provides methods to get and update role preferences, check the database exists, get custom status,
    ///add or update agent summary info, update agent custom status and update group ids.
    ///</summary>
    public partial class DataAccess : IDataAccess
    {
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Settings object shared with the rest of the application. It supplies ConnectionString
        /// and Mydebug, and CheckDatabaseExists writes CPSConnectionString and
        /// FirstimeCPSSQLConnectionInit back into it, so every later caller holding the same
        /// settings object sees those values.
        /// </summary>
        private readonly IUserSettings _mySettings;
        /// <summary>
        /// Serilog logger tagged with this class as its source context. Every catch block in the
        /// class writes only ex.Message to it, so stack traces are not recorded.
        /// </summary>
        ILogger _log = Log.ForContext<DataAccess>();
        /// <summary>
        /// Name of the presence-status database. CheckDatabaseExists matches it as a substring of
        /// the server's database names and then uses it unchanged as the Initial Catalog of
        /// CPSConnectionString.
        /// </summary>
        private readonly string dataBaseName = "BRIVOLIA Custom Presence Status";

        /// <summary>
        /// Initializes a new instance of the DataAccess class.
        /// </summary>
        /// <param name="configuration">The configuration object.</param>
        /// <param name="mysettings">The user settings object.</param>
        public DataAccess(IConfiguration configuration, IUserSettings mysettings)
        {
            _configuration = configuration;
            _mySettings = mysettings;
        }

        /// <summary>
        /// Returns the role preferences, filtered by role name when one is given
        /// </summary>
        public async Task<List<Role_Preferences>> GetRolePreference(String role)
        {
            // Created before any database work so the method always returns a list. If an
            // exception happens partway through reading, the rows already mapped stay in it.
            List<Role_Preferences> role_Preferences = new List<Role_Preferences>();
            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    await connection.OpenAsync();
                    try
                    {
                        // Base query returns all six columns of every role; the WHERE clause is
                        // appended only when a role name is given, so null or an empty string
                        // returns every role.
                        string sqlCmd = "SELECT [rolename],[wallboard],[queues],[reports],[settings],[logs] FROM [role_preferences]";
                        if (!string.IsNullOrEmpty(role))
                        {
                            sqlCmd = sqlCmd + " WHERE rolename=@rolename";
                        }
                        using (SqlCommand cmd = new SqlCommand(sqlCmd, connection))
                        {
                            // The parameter is added under the same condition as the WHERE clause,
                            // keeping SQL text and parameters in step; a WHERE clause without a
                            // supplied @rolename value would fail on the server.
                            if (!string.IsNullOrEmpty(role))
                            {
                                cmd.Parameters.Add("@rolename", System.Data.SqlDbType.NVarChar).Value = role;
                            }

                            var rdr = await cmd.ExecuteReaderAsync();
                            // Each row becomes one Role_Preferences object. Convert.ToBoolean
                            // turns the bit columns into bool, but a NULL column comes back as
                            // DBNull and throws InvalidCastException, which the catch below logs
                            // while the list keeps the rows read before it.
                            while (await rdr.ReadAsync())
                            {
                                Role_Preferences role_preferences = new Role_Preferences();
                                role_preferences.roleName = rdr["rolename"].ToString();
                                role_preferences.wallboard = Convert.ToBoolean(rdr["wallboard"]);
                                role_preferences.queues = Convert.ToBoolean(rdr["queues"]);
                                role_preferences.reports = Convert.ToBoolean(rdr["reports"]);
                                role_preferences.settings = Convert.ToBoolean(rdr["settings"]);
                                role_preferences.logs = Convert.ToBoolean(rdr["logs"]);
                                role_Preferences.Add(role_preferences);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Inner catch handles failures of the query and the reader. The outer
                        // catch at the end handles failures of the connection constructor or
                        // OpenAsync. Both write the same log text.
                        _log.Error("Page Name: DataAccess.cs; Method: GetRolePreference(), Error: " + ex.Message);
                    }
                    finally
                    {
                        // Closes only when the connection is open; the using block disposes it in
                        // any case when it ends.
                        if (connection.State == ConnectionState.Open)
                            await connection.CloseAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page Name: DataAccess.cs; Method: GetRolePreference(), Error: " + ex.Message);
            }
            // An empty list can mean either that no role matched or that a failure occurred; the
            // difference shows only in the log.
            return role_Preferences;
        }

        /// <summary>
        /// Inserts a role_preferences row with the built-in default flags only when no row with
        /// that name exists, so a row that is already there, including any customised flags, is
        /// left unchanged.
        /// </summary>
        public async Task InsertRoleIfNotExist(string roleName)
        {
            try
            {
                // All five flags start false; the switch below replaces them according to the role
                // name.
                bool wallboard = false;
                bool queues = false;
                bool settings = false;
                bool reports = false;
                bool logs = false;
                // ToLower makes the match case-insensitive, so "Supervisors" and "SUPERVISORS"
                // both reach the supervisors case, while the name is still stored exactly as
                // passed. A null roleName throws NullReferenceException here, which the outer
                // catch logs, and nothing is inserted.
                switch (roleName.ToLower())
                {
                    // users and receptionists get wallboard and queues only; reports, settings and
                    // logs stay false.
                    case "users":
                        wallboard = true;
                        queues = true;
                        reports = false;
                        settings = false;
                        logs = false;
                        break;
                    case "receptionists":
                        wallboard = true;
                        queues = true;
                        reports = false;
                        settings = false;
                        logs = false;
                        break;
                    // supervisors, group_admins, managers, group_owners, system_admins and
                    // system_owners all receive every one of the five flags.
                    case "supervisors":
                        wallboard = true;
                        queues = true;
                        reports = true;
                        settings = true;
                        logs = true;
                        break;
                    case "group_admins":
                        wallboard = true;
                        queues = true;
                        reports = true;
                        settings = true;
                        logs = true;
                        break;
                    case "managers":
                        wallboard = true;
                        queues = true;
                        reports = true;
                        settings = true;
                        logs = true;
                        break;
                    case "group_owners":
                        wallboard = true;
                        queues = true;
                        reports = true;
                        settings = true;
                        logs = true;
                        break;
                    case "system_admins":
                        wallboard = true;
                        queues = true;
                        reports = true;
                        settings = true;
                        logs = true;
                        break;
                    case "system_owners":
                        wallboard = true;
                        queues = true;
                        reports = true;
                        settings = true;
                        logs = true;
                        break;
                    // Any other role name is seeded with every flag false.
                    // ResetRoleToDefaultPermissions uses a different default (wallboard and queues
                    // true), so for a role named "agents" an insert followed by a reset changes
                    // two flags from false to true.
                    default:
                        wallboard = false;
                        queues = false;
                        reports = false;
                        settings = false;
                        logs = false;
                        break;
                }
                // Uses ConnectionString rather than CPSConnectionString, so the role table is read
                // from whichever catalog that string names.
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    await connection.OpenAsync();
                    try
                    {
                        // Existence is tested by counting rows with this exact name under the
                        // column's collation; the insert happens only when the count is zero.
                        string query = "SELECT COUNT(*) FROM [role_preferences] WHERE rolename=@rolename";
                        using (SqlCommand cmdCheckRoleExist = new SqlCommand(query, connection))
                        {
                            
                            cmdCheckRoleExist.Parameters.Add("@rolename", System.Data.SqlDbType.NVarChar).Value = roleName;
                            // COUNT(*) returns a SQL int, so the scalar can be cast straight to
                            // int; any count above zero skips the insert.
                            int count = (int)await cmdCheckRoleExist.ExecuteScalarAsync();
                            if(count == 0)
                            {
                                // Column names are listed explicitly, and parameters are matched
                                // by name, so the order in which they are added below does not
                                // have to follow the VALUES list.
                                string insertQuery = @"INSERT INTO [dbo].[role_preferences] 
                             ([rolename], [wallboard], [queues], [reports], [settings], [logs]) 
                             VALUES (@rolename, @wallboard, @queues, @reports , @settings,@logs)";
                                using (SqlCommand cmdInsertRole = new SqlCommand(insertQuery, connection))
                                {
                                    cmdInsertRole.Parameters.Add("@rolename", System.Data.SqlDbType.NVarChar).Value = roleName;
                                    cmdInsertRole.Parameters.Add("@wallboard", System.Data.SqlDbType.Bit).Value = wallboard;
                                    cmdInsertRole.Parameters.Add("@queues", System.Data.SqlDbType.Bit).Value = queues;
                                    cmdInsertRole.Parameters.Add("@reports", System.Data.SqlDbType.Bit).Value = reports;
                                    cmdInsertRole.Parameters.Add("@settings", System.Data.SqlDbType.Bit).Value = settings;
                                    cmdInsertRole.Parameters.Add("@logs", System.Data.SqlDbType.Bit).Value = logs;
                                    await cmdInsertRole.ExecuteNonQueryAsync();
                                }           

                             }

                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Page Name: DataAccess.cs; Method: InsertRoleIfNotExist(), Error: " + ex.Message);
                    }
                    finally
                    {
                        // Closing a connection that is already closed does nothing in
                        // SqlConnection, so this finally needs no state check.
                        await connection.CloseAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when the connection cannot be created or opened, or when roleName is
                // null; nothing is inserted in those cases.
                _log.Error("Page Name: DataAccess.cs; Method: InsertRoleIfNotExist(), Error: " + ex.Message);
            }
        }


        /// <summary>
        /// Overwrites an existing role row with the built-in defaults. Returns "Success" when at
        /// least one row changed, "Failed" when no row has that name (no row is inserted), or
        /// "Error: " followed by the exception message.
        /// </summary>
        public async Task<string> ResetRoleToDefaultPermissions(string roleName)
        {
            string result = string.Empty;
            // There is no outer try here, so an invalid connection string or a failed OpenAsync
            // reaches the caller as an exception instead of an "Error:" string.
            using (SqlConnection dbConnection = new SqlConnection(_mySettings.ConnectionString))
            {
                //Open a connection to database
                await dbConnection.OpenAsync();
                try
                {
                    bool wallboard = false;
                    bool queues = false;
                    bool settings = false;
                    bool reports = false;
                    bool logs = false;
                    // Matches role names case-insensitively, as InsertRoleIfNotExist does. For
                    // example "Managers" lowers to "managers" and gets all five flags. A null
                    // roleName throws inside the try and comes back as "Error: ...".
                    switch (roleName.ToLower())
                    {
                        case "users":
                            wallboard = true;
                            queues = true;
                            reports = false;
                            settings = false;
                            logs = false;
                            break;
                        case "receptionists":
                            wallboard = true;
                            queues = true;
                            reports = false;
                            settings = false;
                            logs = false;
                            break;
                        case "supervisors":
                            wallboard = true;
                            queues = true;
                            reports = true;
                            settings = true;
                            logs = true;
                            break;
                        case "group_admins":
                            wallboard = true;
                            queues = true;
                            reports = true;
                            settings = true;
                            logs = true;
                            break;
                        case "managers":
                            wallboard = true;
                            queues = true;
                            reports = true;
                            settings = true;
                            logs = true;
                            break;
                        case "group_owners":
                            wallboard = true;
                            queues = true;
                            reports = true;
                            settings = true;
                            logs = true;
                            break;
                        case "system_admins":
                            wallboard = true;
                            queues = true;
                            reports = true;
                            settings = true;
                            logs = true;
                            break;
                        case "system_owners":
                            wallboard = true;
                            queues = true;
                            reports = true;
                            settings = true;
                            logs = true;
                            break;
                        // Unknown role names are reset to wallboard and queues only, which is more
                        // than the all-false row InsertRoleIfNotExist seeds for the same name.
                        default:
                            wallboard = true;
                            queues = true;
                            reports = false;
                            settings = false;
                            logs = false;
                            break;
                    }


                    // The SET list updates every permission column, so any custom flags on the row
                    // are replaced. The column order differs from the INSERT, but parameters bind
                    // by name.
                    string query = @"
            UPDATE [role_preferences]
            SET 
                [wallboard] = @wallboard,
                [queues] = @queues,                  
                [reports] = @reports,
                [logs] = @logs,
                [settings] = @settings
            WHERE [rolename] = @rolename";

                    using (SqlCommand cmd = new SqlCommand(query, dbConnection))
                    {
                        cmd.Parameters.Add("@rolename", System.Data.SqlDbType.NVarChar).Value = roleName;
                        cmd.Parameters.Add("@wallboard", System.Data.SqlDbType.Bit).Value = wallboard;
                        cmd.Parameters.Add("@queues", System.Data.SqlDbType.Bit).Value = queues;
                        cmd.Parameters.Add("@reports", System.Data.SqlDbType.Bit).Value = reports;
                        cmd.Parameters.Add("@settings", System.Data.SqlDbType.Bit).Value = settings;
                        cmd.Parameters.Add("@logs", System.Data.SqlDbType.Bit).Value = logs;

                        // ExecuteNonQuery returns the number of rows affected. One matching row
                        // gives 1 and "Success"; a name with no row gives 0 and "Failed"; several
                        // rows sharing the name also give "Success".
                        if (await cmd.ExecuteNonQueryAsync() > 0)
                        {
                            result = "Success";
                        }
                        else
                        {
                            result = "Failed";
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception text is returned to the caller as part of the result as well
                    // as being logged.
                    result = "Error: " + ex.Message;
                    _log.Error("Page Name: DataAccess.cs; Method: ResetRoleToDefaultPermissions(), Error: " + ex.Message);
                }
                finally
                {
                    // Closes only an open connection; the using block then disposes it.
                    if (dbConnection.State == ConnectionState.Open)
                        await dbConnection.CloseAsync();
                }
            }
            return result;
        }
        /// <summary>
        /// Update role preferences
        /// </summary>
        /// <param name="role_Preferences"></param>
        /// <returns></returns>
        public async Task<string> UpdateRolePreference(Role_Preferences role_Preferences)
        {
            // Writes all five flags from the passed object onto the row whose rolename matches.
            // The role name is used only as the key and is never changed. Results are "Success",
            // "Failed" when no row matches (for example a role never seeded by
            // InsertRoleIfNotExist), or "Error: " plus the message.
            string result = string.Empty;
            try
            {
                using (SqlConnection dbConnection = new SqlConnection(_mySettings.ConnectionString))
                {
                    //Open a connection to database
                    await dbConnection.OpenAsync();
                    // A null role_Preferences throws NullReferenceException while the parameters
                    // are being built, which this inner try turns into an "Error:" result.
                    try
                    {
                        string query = @"
                     UPDATE [role_preferences]
                     SET 
                         [wallboard] = @wallboard,
                         [queues] = @queues,                        
                         [reports] = @reports,
                         [settings] = @settings,
                         [logs] = @logs                         
                     WHERE [rolename] = @rolename";
                        using (SqlCommand cmd = new SqlCommand(query, dbConnection))
                        {
                            cmd.Parameters.Add("@rolename", System.Data.SqlDbType.NVarChar).Value = role_Preferences.roleName;
                            cmd.Parameters.Add("@wallboard", System.Data.SqlDbType.Bit).Value = role_Preferences.wallboard;
                            cmd.Parameters.Add("@queues", System.Data.SqlDbType.Bit).Value = role_Preferences.queues;
                            cmd.Parameters.Add("@reports", System.Data.SqlDbType.Bit).Value = role_Preferences.reports;
                            cmd.Parameters.Add("@settings", System.Data.SqlDbType.Bit).Value = role_Preferences.settings;
                            cmd.Parameters.Add("@logs", System.Data.SqlDbType.Bit).Value = role_Preferences.logs;

                            // Any positive count of affected rows counts as success; rows whose
                            // flags already equal the new values still count as affected.
                            if (await cmd.ExecuteNonQueryAsync() > 0)
                            {
                                result = "Success";
                            }
                            else
                            {
                                result = "Failed";
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        result = "Error: " + ex.Message;
                        _log.Error("Page Name: DataAccess.cs; Method: UpdateRolePreference(), Error: " + ex.Message);
                    }
                    finally
                    {
                        if (dbConnection.State == ConnectionState.Open)
                            await dbConnection.CloseAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                // Outer catch for failures to create or open the connection; it produces the same
                // "Error:" format as the inner catch.
                result = "Error: " + ex.Message;
                _log.Error("Page Name: DataAccess.cs; Method: UpdateRolePreference(), Error: " + ex.Message);
            }
            return result;
        }
        /// <summary>
        /// Check The database exists
        /// </summary>
        /// <returns></returns>
        public bool CheckDatabaseExists()
        {
            // Trace logging throughout this method is written only when Mydebug is set.
            if (_mySettings.Mydebug)
            {
                _log.Information("Method:CheckDatabaseExists;Start ");
            }
            bool res = false;
            List<string> databaseNames = new List<string>();
            try
            {
                // Connects with ConnectionString, the server-level string, because the target
                // catalog is not known yet. Unlike the role methods, this method runs
                // synchronously.
                using (var connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    if (connection.State != System.Data.ConnectionState.Open)
                    {
                        connection.Open();
                    }
                    // sys.databases lists the databases visible to the login. All names are
                    // collected first and searched afterwards.
                    using (SqlCommand cmd = new SqlCommand("SELECT name from sys.databases", connection))
                    using (var data = cmd.ExecuteReader())
                        while (data.Read())
                            databaseNames.Add(data[0].ToString());

                    // string.Contains is an ordinal, case-sensitive substring test. A database
                    // named "BRIVOLIA Custom Presence Status Archive" would also make this true,
                    // but the catalog set below is always the exact dataBaseName.
                    var exists = databaseNames.Any(str =>str.Contains(dataBaseName));
                    if (exists)
                    {                   
                        // The builder keeps the server, credentials and other settings from
                        // ConnectionString and replaces only the Initial Catalog, producing the
                        // string that GetCustomStatus uses.
                        _mySettings.CPSConnectionString = new SqlConnectionStringBuilder(_mySettings.ConnectionString) { InitialCatalog = dataBaseName}.ConnectionString;
                        res = true;
                        // On the first successful check the flag is empty, so it is set to "True"
                        // and the method runs once more. The nested call finds the flag set and
                        // therefore does not recurse again; it rebuilds the same
                        // CPSConnectionString, and its return value is discarded, so the outer res
                        // stays true.
                        if (string.IsNullOrEmpty(_mySettings.FirstimeCPSSQLConnectionInit))
                        {
                            if (_mySettings.Mydebug)
                            {
                                _log.Information("Method:CheckDatabaseExists;CPSConnectionString FirstimeCPSSQLConnectionInit start");
                            }
                            _mySettings.FirstimeCPSSQLConnectionInit = "True";
                            CheckDatabaseExists();
                                 if (_mySettings.Mydebug)
                                 {
                                 _log.Information("Method:CheckDatabaseExists;CPSConnectionString FirstimeCPSSQLConnectionInit End");
                                 }
                        }
                        if (_mySettings.Mydebug)
                        {
                            _log.Information("Method:CheckDatabaseExists;CPSConnectionString " + _mySettings.CPSConnectionString);
                        }
                    }
                    else
                    {
                        // When the database is absent, CPSConnectionString keeps whatever value it
                        // had before; it is not cleared.
                        res = false;
                        if (_mySettings.Mydebug) {
                            _log.Information("Method:CheckDatabaseExists;CPSConnectionString  status" + res.ToString());
                        }
                        
                    }
                    // Explicit close before the using block disposes the connection.
                    connection.Close();
                }
            }
            catch (Exception Ex)
            {
                // Any exception, such as a failed open or denied access to sys.databases, makes
                // the result false.
                res = false;
                _log.Error("Page:DataAccess;MethodName:CheckDatabaseExists; Error='{0}'" + Ex.Message);
            }
            if (_mySettings.Mydebug)
            {
                _log.Information("Page:CheckDatabaseExists;End result" + res.ToString());
            }
            return res;
        }

        public async Task<Dictionary<string, string>> GetCustomStatus(string extension)
        {
            // Holds at most the two keys "CustomStatus" and "DxColor"; it is empty when nothing
            // matched or when an error occurred.
            Dictionary<string, string> StatusDictionary = new Dictionary<string, string>();
            try
            {
                // Depends on CPSConnectionString having been set by CheckDatabaseExists. If it is
                // null or empty, Open throws InvalidOperationException, which is logged, and an
                // empty dictionary is returned.
                using (var connection = new SqlConnection(_mySettings.CPSConnectionString))
                {
                    if (connection.State != System.Data.ConnectionState.Open)
                    {
                        connection.Open();
                    }
                    // The RIGHT JOIN keeps the Agent row even when its CustomStatus has no
                    // matching row in CustomStatus. In that case both selected columns are NULL,
                    // and Convert.ToString turns DBNull into an empty string.
                    string sqlCmd = "select a.CustomStatus,DxColor from [CustomStatus] a RIGHT JOIN Agent ON Agent.CustomStatus=a.CustomStatus WHERE  [Extension]=@Extension";
                    using (SqlCommand cmd = new SqlCommand(sqlCmd, connection))
                    {

                        cmd.Parameters.Add("@Extension", System.Data.SqlDbType.NVarChar).Value = extension;

                        SqlDataReader rdr = cmd.ExecuteReader();
                        // One row per extension is expected. A second row makes Add throw
                        // ArgumentException on the duplicate key; the exception is logged and the
                        // dictionary keeps the first row's two values. No matching row leaves it
                        // empty.
                        while (rdr.Read())
                        {
                            StatusDictionary.Add("CustomStatus", Convert.ToString(rdr["CustomStatus"]));
                            StatusDictionary.Add("DxColor", Convert.ToString(rdr["DxColor"]));
                        }

                    }
                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                _log.Error("Error GetCustomStatus()" + ex.Message);
            }
            return StatusDictionary;
        }

        /// <summary>
        /// Add/Update participated queue,queue related info of ongoing call
        /// </summary>
        /// <returns></returns>
        public async Task<string> AddorUpdateAgentSummaryInfo(List<Extension> extensionList, SqlConnection connection)
        {
            // Result is "Success" or "Error". The caller owns the connection and must open it
            // before the call, because it is never opened or closed here.
            string result = string.Empty;
            try
            {
                // Both parameters are fetched once, before the loop. Their values replace the
                // "Custom 1" and "Custom 2" profile names. If either fetch fails, the method
                // returns "Error" before touching the database.
                Parameter custom1 = await WallboardServiceLibrary.rsClient.GetParameterByName("CUSTOM1NAME");
                Parameter custom2 = await WallboardServiceLibrary.rsClient.GetParameterByName("CUSTOM2NAME");
                // A null list skips all work, and the method still reports "Success".
                if (extensionList != null)
                {
                    string extensionListString = string.Empty;

                    foreach (Extension extension in extensionList)
                    {
                        // The test is case-sensitive. Extensions containing "HD" are neither
                        // upserted nor added to the keep-list, so the cleanup below deletes their
                        // rows whenever at least one other extension is listed.
                        if (!extension.Number.Contains("HD"))
                        {
                            // Each number is wrapped in quotes with embedded quotes doubled, then
                            // followed by a comma. For example 101 and O'Neil build
                            // "'101','O''Neil',". The list feeds the NOT IN deletes below.
                            extensionListString = extensionListString + "'" + extension.Number.Replace("'", "''") + "',";

                            using (SqlCommand cmd = new SqlCommand("SELECT count(*) FROM [Agent] WHERE [Extension] = @Extension", connection))
                            {
                                cmd.Parameters.Add("@Extension", System.Data.SqlDbType.NVarChar).Value = extension.Number;
                                // A CommandTimeout of 0 removes the time limit, so this count
                                // waits as long as the server takes.
                                cmd.CommandTimeout = 0;
                                int total = Convert.ToInt32(cmd.ExecuteScalar());
                                string presence = string.Empty;
                                string AgentName = string.Empty;
                                // First and last name joined with one space; two empty names give
                                // a single space.
                                AgentName = extension.FirstName + " " + extension.LastName;
                                // This if/else is followed by a switch that assigns presence in
                                // every branch, so the switch result is the value used below.
                                if (extension.CurrentProfile.Name == "Out+of+office" || extension.CurrentProfile.Name == "Out of office")
                                {
                                    presence = "Do Not Disturb";
                                }
                                else
                                {
                                    presence = extension.CurrentProfile.Name;
                                }
                                // Mapping examples: "Out+of+office" and "Out of office" become "Do
                                // Not Disturb"; "Custom 1" becomes custom1.Value; "Available" and
                                // other names pass through unchanged.
                                switch (extension.CurrentProfile.Name)
                                {
                                    case "Out+of+office":
                                        presence = "Do Not Disturb";
                                        break;

                                    case "Out of office":
                                        presence = "Do Not Disturb";
                                        break;

                                    case "Custom 1":
                                        presence = custom1.Value;
                                        break;

                                    case "Custom 2":
                                        presence = custom2.Value;
                                        break;

                                    default:
                                        presence = extension.CurrentProfile.Name;
                                        break;
                                }

                                // A new extension gets a full Agent row. An existing row has only
                                // AgentName refreshed, so its Presence, CustomStatus and
                                // CustomColor columns are not changed here.
                                if (total == 0)
                                {
                                    // Task.Run with an async lambda returns a task that completes
                                    // when the insert finishes, so awaiting it keeps the shared
                                    // connection free before the next command. Insert errors are
                                    // logged inside InsertAgentSummaryInfo, and the loop
                                    // continues.
                                    await Task.Run(() => InsertAgentSummaryInfo(extension.Number, AgentName, presence, connection));
                                }
                                else
                                {
                                    using (SqlCommand cmdUpdate = new SqlCommand("UPDATE Agent SET [AgentName] = @AgentName WHERE Extension = @Extension", connection))
                                    {
                                        cmdUpdate.Parameters.Add("@AgentName", System.Data.SqlDbType.NVarChar).Value = AgentName;
                                        cmdUpdate.Parameters.Add("@Extension", System.Data.SqlDbType.NVarChar).Value = extension.Number;
                                        cmdUpdate.ExecuteNonQuery();
                                    }
                                }
                                // Seeds the day's call-log rows for this extension on the same
                                // connection, passing the mapped presence rather than the raw
                                // profile name.
                                await InsertCallLogSummary(connection, extension.Number, presence);
                            }
                        }
                    }
                    // The string is empty when the list is null, empty or made up only of "HD"
                    // numbers. In that case no rows are deleted, so an empty roster never clears
                    // the tables.
                    if (!string.IsNullOrEmpty(extensionListString))
                    {
                        // Drops the trailing comma, for example "'101','102'," becomes
                        // "'101','102'", so the IN list is valid SQL.
                        extensionListString = extensionListString.Remove(extensionListString.Length - 1);
                        // One batch removes rows for unlisted extensions from both the running
                        // call log and the per-day call log.
                        string SQLQuery = "DELETE FROM CallLog WHERE [Extension] NOT IN (" + extensionListString + ");" +
                                            "DELETE FROM CallLog_Day WHERE [Extension] NOT IN (" + extensionListString + ");";
                        using (SqlCommand cmd2 = new SqlCommand(SQLQuery, connection))
                        {
                            cmd2.ExecuteNonQuery();
                        }

                        using (SqlCommand cmd4 = new SqlCommand("DELETE FROM QueueCalls WHERE [Extension] NOT IN (" + extensionListString + ");", connection))
                        {
                            cmd4.ExecuteNonQuery();
                        }

                        // Agent status and presence-status rows for unlisted extensions are
                        // removed together in one batch.
                        using (SqlCommand cmd5 = new SqlCommand("DELETE FROM AgentStatus WHERE [Extension] NOT IN (" + extensionListString + ");DELETE FROM [AgentPresenceStatus] WHERE [Extension] NOT IN (" + extensionListString + "); ", connection))
                        {
                            cmd5.ExecuteNonQuery();
                        }

                        using (SqlCommand cmd6 = new SqlCommand("DELETE FROM [QueueAgents] WHERE [Extension] NOT IN (" + extensionListString + "); ", connection))
                        {
                            cmd6.ExecuteNonQuery();
                        }

                        // Agent rows are deleted last, after every other per-extension table has
                        // been cleared.
                        using (SqlCommand cmd7 = new SqlCommand("DELETE FROM Agent WHERE [Extension] NOT IN (" + extensionListString + ");", connection))
                        {
                            cmd7.ExecuteNonQuery();
                        }

                    }
                }
                
                // Set only when nothing threw. Without a transaction, the upserts and deletes
                // already run stay in place even when a later step fails and "Error" is returned.
                result = "Success";
            }
            catch (Exception ex)
            {
                result = "Error";
                _log.Error("Method: AddorUpdateAgentSummaryInfo, ERROR: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Inserts one Agent row for a new extension: an empty photo, presence and custom status
        /// both set to the passed presence, a colour chosen from that presence, and a change time
        /// two minutes before now in UTC. Errors are logged and not rethrown.
        /// </summary>
        public async Task InsertAgentSummaryInfo(string extension, string AgentName, string presence, SqlConnection connection)
        {
            try
            {
                using (SqlCommand cmd2 = new SqlCommand("INSERT INTO [Agent]([Extension],[Photo],[AgentName],[PresenceChangeTime],[Presence],[CustomStatus],[CustomColor])" +
               "VALUES (@Extension,@Photo,@AgentName,@PresenceChangeTime,@Presence,@CustomStatus,@CustomColor)", connection))
                {
                    // The command was just created, so Clear has nothing to remove here.
                    cmd2.Parameters.Clear();
                    cmd2.Parameters.Add("@Extension", System.Data.SqlDbType.NVarChar).Value = extension;
                    cmd2.Parameters.Add("@Photo", System.Data.SqlDbType.NVarChar).Value = string.Empty;
                    cmd2.Parameters.Add("@AgentName", System.Data.SqlDbType.NVarChar).Value = AgentName;
                    cmd2.Parameters.Add("@Presence", System.Data.SqlDbType.NVarChar).Value = presence;
                    // Example: an insert at 10:00:00 UTC stores 09:58:00 as the presence change
                    // time.
                    cmd2.Parameters.Add("@PresenceChangeTime", System.Data.SqlDbType.DateTime).Value = DateTime.UtcNow.AddMinutes(-2);
                    // The custom status starts equal to the presence, so a fresh agent shows its
                    // phone presence until something else changes it.
                    cmd2.Parameters.Add("@CustomStatus", System.Data.SqlDbType.NVarChar).Value = presence;
                    var customColor = "#00FF00";
                    // The colour is chosen from the caller's already-mapped presence. Names that
                    // match no case, such as the values that replace "Custom 1" and "Custom 2",
                    // fall to the default string.
                    switch (presence)
                    {
                        case "Available":
                            customColor = "#00FF00";
                            break;
                        case "Away":
                            customColor = "#ffff00";
                            break;
                        case "Do Not Disturb":
                            customColor = "#953734";
                            break;
                        case "Custom 1":
                            customColor = "#00FF00";
                            break;
                        case "Custom 2":
                            customColor = "#953734";
                            break;
                        default:
                            customColor = "#00FF00";
                            break;
                    }
                    cmd2.Parameters.Add("@CustomColor", System.Data.SqlDbType.NVarChar).Value = customColor;
                    await cmd2.ExecuteNonQueryAsync();
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged; the caller's loop carries on with the next
                // extension.
                _log.Error(string.Format("Method: InsertAgentSummaryInfo(),  ERROR: '{0}' ", ex.Message));
            }
        }
        /// <summary>
        /// Insert callloginfo if missing in database,if it is available then update
        /// for the ongoing call
        /// </summary>
        public async Task InsertCallLogSummary(string extension, string AgentName, string PresenceStatus, SqlConnection connection)
        {
            // Creates the current day's rows for one extension in CallLogHistory,
            // CallLogHistoryDay and CallLog_Day, inserting into each only when that table has no
            // row for the extension and date. A failure stops the remaining tables for this call;
            // for example, a failed CallLogHistoryDay insert skips CallLog_Day, while rows already
            // inserted stay.
            try
            {
                // The date comes from UTC in year-month-day form with hyphens, so a new set of day
                // rows starts at UTC midnight. The same string is the key for all three tables and
                // is passed as NVarChar.
                string startDate = DateTime.UtcNow.ToString("yyyy-MM-dd");
                using (SqlCommand cmd3 = new SqlCommand("SELECT * FROM [CallLogHistory] WHERE [Extension] = @Extension AND Date = @Date;", connection))
                {
                    cmd3.Parameters.Clear();
                    cmd3.Parameters.Add("@Extension", System.Data.SqlDbType.NVarChar).Value = extension;
                    cmd3.Parameters.Add("@Date", System.Data.SqlDbType.NVarChar).Value = startDate;
                    cmd3.CommandTimeout = 0;
                    // Every matching row is read only to count them; all that matters afterwards
                    // is whether the count is zero.
                    var dataReader = await cmd3.ExecuteReaderAsync();
                    int totalCallLogrows = 0;
                    while (await dataReader.ReadAsync())
                    {
                        totalCallLogrows++;
                    }
                    // The reader is closed before the next command runs on this connection. A
                    // SqlConnection cannot execute another command while a reader is open unless
                    // MARS is enabled.
                    await dataReader.CloseAsync();

                    // At most one CallLogHistory row is added per extension per UTC day through
                    // this method.
                    if (totalCallLogrows == 0)
                    {

                        using (SqlCommand cmd4 = new SqlCommand("INSERT INTO [CallLogHistory]([Extension],[AgentName],[AgentCustomStatus],LoginTime, [Date])VALUES (@Extension,@AgentName,@AgentCustomStatus,@LoginTime, @Date)", connection))
                        {
                            cmd4.Parameters.Clear();
                            cmd4.Parameters.Add("@Extension", System.Data.SqlDbType.NVarChar).Value = extension;
                            cmd4.Parameters.Add("@AgentName", System.Data.SqlDbType.NVarChar).Value = AgentName;
                            cmd4.Parameters.Add("@AgentCustomStatus", System.Data.SqlDbType.NVarChar).Value = PresenceStatus;
                            // CallLogHistory stores a real DateTime login time two minutes in the
                            // past, whereas the two day tables below store the text "N/A".
                            cmd4.Parameters.Add("@LoginTime", System.Data.SqlDbType.DateTime).Value = DateTime.UtcNow.AddMinutes(-2);
                            cmd4.Parameters.Add("@Date", System.Data.SqlDbType.NVarChar).Value = startDate;
                            await cmd4.ExecuteNonQueryAsync();
                        }
                    }
                }

                using (SqlCommand cmd5 = new SqlCommand("SELECT * FROM [CallLogHistoryDay] WHERE [Extension] = @Extension AND Date = @Date;", connection))
                {
                    cmd5.Parameters.Clear();
                    cmd5.Parameters.Add("@Extension", System.Data.SqlDbType.NVarChar).Value = extension;
                    cmd5.Parameters.Add("@Date", System.Data.SqlDbType.NVarChar).Value = startDate;
                    cmd5.CommandTimeout = 0;
                    var dataReader1 = await cmd5.ExecuteReaderAsync();
                    // HasRows reports whether the result set has any rows, whichever value Read
                    // returned, so it works as the existence test.
                    dataReader1.Read();
                    bool dayRowExists = dataReader1.HasRows;
                    await dataReader1.CloseAsync();

                    if (!dayRowExists)
                    {
                        using (SqlCommand cmd6 = new SqlCommand("INSERT INTO [CallLogHistoryDay]([Extension],[AgentName],[AgentCustomStatus],[Date]," +
                    "[CallsHoldCount],[CallsInternalCount],[CallsTotalCount],[CallsAnsweredCount],[CallsMissedCount],[CallsInboundCount]," +
                    "[CallsInboundAnsweredCount],[CallsInboundMissedCount],[CallsInboundToAgentCount],[CallsInboundToAgentAnsweredCount]," +
                    "[CallsInboundToAgentMissedCount],[CallsInboundToQueueCount],[CallsInboundToQueueAnsweredCount]," +
                    "[CallsInboundToQueueMissedCount],[CallsInboundIVR],[CallsInboundIVRAbandoned],[CallsOutboundCount]," +
                    "[CallsOutAnsweredCount],[CallsOutMissedCount],[AverageTalkDuration],[TotalAgentOnCallDuration],[TotalAgentActiveDuration]," +
                    "[AverageAgentActiveDuration],[TotalAgentInDNDDuration],[AverageAgentInDNDDuration],[TotalAgentInOfflineDuration]," +
                    "[AverageAgentInOfflineDuration],[TotalAgentInOnlineDuration],[AverageAgentInOnlineDuration],[TotalAgentInRingingDuration]," +
                    "[AverageAgentInRingingDuration],[TotalAgentInDialingDuration],[AverageAgentInDialingDuration],[LoginTime])" +
                    "VALUES (@Extension,@AgentName,@AgentCustomStatus,@Date,@CallsHoldCount,@CallsInternalCount,@CallsTotalCount,@CallsAnsweredCount," +
                    "@CallsMissedCount,@CallsInboundCount,@CallsInboundAnsweredCount,@CallsInboundMissedCount,@CallsInboundToAgentCount," +
                    "@CallsInboundToAgentAnsweredCount,@CallsInboundToAgentMissedCount,@CallsInboundToQueueCount,@CallsInboundToQueueAnsweredCount," +
                    "@CallsInboundToQueueMissedCount,@CallsInboundIVR,@CallsInboundIVRAbandoned,@CallsOutboundCount,@CallsOutAnsweredCount," +
                    "@CallsOutMissedCount,@AverageTalkDuration,@TotalAgentOnCallDuration,@TotalAgentActiveDuration,@AverageAgentActiveDuration," +
                    "@TotalAgentInDNDDuration,@AverageAgentInDNDDuration,@TotalAgentInOfflineDuration,@AverageAgentInOfflineDuration," +
                    "@TotalAgentInOnlineDuration,@AverageAgentInOnlineDuration,@TotalAgentInRingingDuration,@AverageAgentInRingingDuration," +
                    "@TotalAgentInDialingDuration,@AverageAgentInDialingDuration,@LoginTime)", connection))
                        {
                            // Every counter starts at 0 and every duration at "00:00:00", giving
                            // the day's statistics a zeroed starting row.
                            cmd6.Parameters.Clear();
                            cmd6.Parameters.Add("@Extension", System.Data.SqlDbType.NVarChar).Value = extension;
                            cmd6.Parameters.Add("@AgentName", System.Data.SqlDbType.NVarChar).Value = AgentName;
                            cmd6.Parameters.Add("@AgentCustomStatus", System.Data.SqlDbType.NVarChar).Value = PresenceStatus;
                            cmd6.Parameters.Add("@Date", System.Data.SqlDbType.NVarChar).Value = startDate;
                            cmd6.Parameters.Add("@CallsHoldCount", System.Data.SqlDbType.Int).Value = 0;
                            cmd6.Parameters.Add("@CallsInternalCount", System.Data.SqlDbType.Int).Value = 0;
                            cmd6.Parameters.Add("@CallsTotalCount", System.Data.SqlDbType.Int).Value = 0;
                            cmd6.Parameters.Add("@CallsAnsweredCount", System.Data.SqlDbType.Int).Value = 0;
                            cmd6.Parameters.Add("@CallsMissedCount", System.Data.SqlDbType.Int).Value = 0;
                            cmd6.Parameters.Add("@CallsInboundCount", System.Data.SqlDbType.Int).Value = 0;

                            cmd6.Parameters.Add("@CallsInboundAnsweredCount", System.Data.SqlDbType.Int).Value = 0;
                            cmd6.Parameters.Add("@CallsInboundMissedCount", System.Data.SqlDbType.Int).Value = 0;
                            cmd6.Parameters.Add("@CallsInboundToAgentCount", System.Data.SqlDbType.Int).Value = 0;
                            cmd6.Parameters.Add("@CallsInboundToAgentAnsweredCount", System.Data.SqlDbType.Int).Value = 0;
                            cmd6.Parameters.Add("@CallsInboundToAgentMissedCount", System.Data.SqlDbType.Int).Value = 0;
                            cmd6.Parameters.Add("@CallsInboundToQueueCount", System.Data.SqlDbType.Int).Value = 0;
                            cmd6.Parameters.Add("@CallsInboundToQueueAnsweredCount", System.Data.SqlDbType.Int).Value = 0;
                            cmd6.Parameters.Add("@CallsInboundToQueueMissedCount", System.Data.SqlDbType.Int).Value = 0;

                            cmd6.Parameters.Add("@CallsInboundIVR", System.Data.SqlDbType.Int).Value = 0;
                            cmd6.Parameters.Add("@CallsInboundIVRAbandoned", System.Data.SqlDbType.Int).Value = 0;
                            cmd6.Parameters.Add("@CallsOutboundCount", System.Data.SqlDbType.Int).Value = 0;
                            cmd6.Parameters.Add("@CallsOutAnsweredCount", System.Data.SqlDbType.Int).Value = 0;
                            cmd6.Parameters.Add("@CallsOutMissedCount", System.Data.SqlDbType.Int).Value = 0;

                            // The d2 format pads each zero to two digits, so every duration
                            // parameter becomes "00:00:00".
                            cmd6.Parameters.Add("@AverageTalkDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);
                            cmd6.Parameters.Add("@TotalAgentOnCallDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);
                            cmd6.Parameters.Add("@TotalAgentActiveDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);
                            cmd6.Parameters.Add("@AverageAgentActiveDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);

                            cmd6.Parameters.Add("@TotalAgentInDNDDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);
                            cmd6.Parameters.Add("@AverageAgentInDNDDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);

                            cmd6.Parameters.Add("@TotalAgentInOfflineDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);
                            cmd6.Parameters.Add("@AverageAgentInOfflineDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);

                            cmd6.Parameters.Add("@TotalAgentInOnlineDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);
                            cmd6.Parameters.Add("@AverageAgentInOnlineDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);
                            cmd6.Parameters.Add("@TotalAgentInRingingDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);

                            cmd6.Parameters.Add("@AverageAgentInRingingDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);
                            cmd6.Parameters.Add("@TotalAgentInDialingDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);
                            cmd6.Parameters.Add("@AverageAgentInDialingDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);

                            // LoginTime is sent as the text "N/A" rather than a time.
                            cmd6.Parameters.Add("@LoginTime", System.Data.SqlDbType.NVarChar).Value = "N/A";
                            await cmd6.ExecuteNonQueryAsync();
                        }
                    }


                    // This check sits inside cmd5's using block but runs whether or not the
                    // CallLogHistoryDay row already existed.
                    using (SqlCommand cmd7 = new SqlCommand("SELECT * FROM [CallLog_Day] WHERE [Extension] = @Extension AND Date = @Date;", connection))
                    {
                        cmd7.Parameters.Clear();
                        cmd7.Parameters.Add("@Extension", System.Data.SqlDbType.NVarChar).Value = extension;
                        cmd7.Parameters.Add("@Date", System.Data.SqlDbType.NVarChar).Value = startDate;
                        cmd7.CommandTimeout = 0;
                        var dataReader2 = await cmd7.ExecuteReaderAsync();
                        dataReader2.Read();
                        bool callLogDayRowExists = dataReader2.HasRows;
                        // Closed before cmd8 runs, for the same single-open-reader reason as
                        // above.
                        await dataReader2.CloseAsync();

                        if (!callLogDayRowExists)
                        {
                            // Same column list and zeroed values as the CallLogHistoryDay insert,
                            // written to CallLog_Day, the table AddorUpdateAgentSummaryInfo prunes
                            // for unlisted extensions.
                            using (SqlCommand cmd8 = new SqlCommand("INSERT INTO [CallLog_Day]([Extension],[AgentName],[AgentCustomStatus],[Date]," +
                        "[CallsHoldCount],[CallsInternalCount],[CallsTotalCount],[CallsAnsweredCount],[CallsMissedCount],[CallsInboundCount]," +
                        "[CallsInboundAnsweredCount],[CallsInboundMissedCount],[CallsInboundToAgentCount],[CallsInboundToAgentAnsweredCount]," +
                        "[CallsInboundToAgentMissedCount],[CallsInboundToQueueCount],[CallsInboundToQueueAnsweredCount]," +
                        "[CallsInboundToQueueMissedCount],[CallsInboundIVR],[CallsInboundIVRAbandoned],[CallsOutboundCount]," +
                        "[CallsOutAnsweredCount],[CallsOutMissedCount],[AverageTalkDuration],[TotalAgentOnCallDuration],[TotalAgentActiveDuration]," +
                        "[AverageAgentActiveDuration],[TotalAgentInDNDDuration],[AverageAgentInDNDDuration],[TotalAgentInOfflineDuration]," +
                        "[AverageAgentInOfflineDuration],[TotalAgentInOnlineDuration],[AverageAgentInOnlineDuration],[TotalAgentInRingingDuration]," +
                        "[AverageAgentInRingingDuration],[TotalAgentInDialingDuration],[AverageAgentInDialingDuration],[LoginTime])" +
                        "VALUES (@Extension,@AgentName,@AgentCustomStatus,@Date,@CallsHoldCount,@CallsInternalCount,@CallsTotalCount,@CallsAnsweredCount," +
                        "@CallsMissedCount,@CallsInboundCount,@CallsInboundAnsweredCount,@CallsInboundMissedCount,@CallsInboundToAgentCount," +
                        "@CallsInboundToAgentAnsweredCount,@CallsInboundToAgentMissedCount,@CallsInboundToQueueCount,@CallsInboundToQueueAnsweredCount," +
                        "@CallsInboundToQueueMissedCount,@CallsInboundIVR,@CallsInboundIVRAbandoned,@CallsOutboundCount,@CallsOutAnsweredCount," +
                        "@CallsOutMissedCount,@AverageTalkDuration,@TotalAgentOnCallDuration,@TotalAgentActiveDuration,@AverageAgentActiveDuration," +
                        "@TotalAgentInDNDDuration,@AverageAgentInDNDDuration,@TotalAgentInOfflineDuration,@AverageAgentInOfflineDuration," +
                        "@TotalAgentInOnlineDuration,@AverageAgentInOnlineDuration,@TotalAgentInRingingDuration,@AverageAgentInRingingDuration," +
                        "@TotalAgentInDialingDuration,@AverageAgentInDialingDuration,@LoginTime)", connection))
                            {
                                cmd8.Parameters.Clear();
                                cmd8.Parameters.Add("@Extension", System.Data.SqlDbType.NVarChar).Value = extension;
                                cmd8.Parameters.Add("@AgentName", System.Data.SqlDbType.NVarChar).Value = AgentName;
                                cmd8.Parameters.Add("@AgentCustomStatus", System.Data.SqlDbType.NVarChar).Value = PresenceStatus;
                                cmd8.Parameters.Add("@Date", System.Data.SqlDbType.NVarChar).Value = startDate;
                                cmd8.Parameters.Add("@CallsHoldCount", System.Data.SqlDbType.Int).Value = 0;
                                cmd8.Parameters.Add("@CallsInternalCount", System.Data.SqlDbType.Int).Value = 0;
                                cmd8.Parameters.Add("@CallsTotalCount", System.Data.SqlDbType.Int).Value = 0;
                                cmd8.Parameters.Add("@CallsAnsweredCount", System.Data.SqlDbType.Int).Value = 0;
                                cmd8.Parameters.Add("@CallsMissedCount", System.Data.SqlDbType.Int).Value = 0;
                                cmd8.Parameters.Add("@CallsInboundCount", System.Data.SqlDbType.Int).Value = 0;

                                cmd8.Parameters.Add("@CallsInboundAnsweredCount", System.Data.SqlDbType.Int).Value = 0;
                                cmd8.Parameters.Add("@CallsInboundMissedCount", System.Data.SqlDbType.Int).Value = 0;
                                cmd8.Parameters.Add("@CallsInboundToAgentCount", System.Data.SqlDbType.Int).Value = 0;
                                cmd8.Parameters.Add("@CallsInboundToAgentAnsweredCount", System.Data.SqlDbType.Int).Value = 0;
                                cmd8.Parameters.Add("@CallsInboundToAgentMissedCount", System.Data.SqlDbType.Int).Value = 0;
                                cmd8.Parameters.Add("@CallsInboundToQueueCount", System.Data.SqlDbType.Int).Value = 0;
                                cmd8.Parameters.Add("@CallsInboundToQueueAnsweredCount", System.Data.SqlDbType.Int).Value = 0;
                                cmd8.Parameters.Add("@CallsInboundToQueueMissedCount", System.Data.SqlDbType.Int).Value = 0;

                                cmd8.Parameters.Add("@CallsInboundIVR", System.Data.SqlDbType.Int).Value = 0;
                                cmd8.Parameters.Add("@CallsInboundIVRAbandoned", System.Data.SqlDbType.Int).Value = 0;
                                cmd8.Parameters.Add("@CallsOutboundCount", System.Data.SqlDbType.Int).Value = 0;
                                cmd8.Parameters.Add("@CallsOutAnsweredCount", System.Data.SqlDbType.Int).Value = 0;
                                cmd8.Parameters.Add("@CallsOutMissedCount", System.Data.SqlDbType.Int).Value = 0;

                                cmd8.Parameters.Add("@AverageTalkDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);
                                cmd8.Parameters.Add("@TotalAgentOnCallDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);
                                cmd8.Parameters.Add("@TotalAgentActiveDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);
                                cmd8.Parameters.Add("@AverageAgentActiveDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);

                                cmd8.Parameters.Add("@TotalAgentInDNDDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);
                                cmd8.Parameters.Add("@AverageAgentInDNDDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);

                                cmd8.Parameters.Add("@TotalAgentInOfflineDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);
                                cmd8.Parameters.Add("@AverageAgentInOfflineDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);

                                cmd8.Parameters.Add("@TotalAgentInOnlineDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);
                                cmd8.Parameters.Add("@AverageAgentInOnlineDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);
                                cmd8.Parameters.Add("@TotalAgentInRingingDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);

                                cmd8.Parameters.Add("@AverageAgentInRingingDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);
                                cmd8.Parameters.Add("@TotalAgentInDialingDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);
                                cmd8.Parameters.Add("@AverageAgentInDialingDuration", System.Data.SqlDbType.NVarChar).Value = String.Format("{0:d2}:{1:d2}:{2:d2}", 0, 0, 0);

                                cmd8.Parameters.Add("@LoginTime", System.Data.SqlDbType.NVarChar).Value = "N/A";
                                await cmd8.ExecuteNonQueryAsync();
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Only the message is logged; nothing is returned to signal the failure.
                _log.Error(string.Format("Method: InsertCallLogSummary(),  ERROR: '{0}' ", ex.Message));
            }
        }

        /// <summary>
        /// Stores a group's numeric id in both ExtensionGroup and AgentStatus, matching rows by
        /// group name.
        /// </summary>
        public async Task UpdateGroupId(int groupId, string groupName)
        {
            try
            {
                // Each of the two updates runs on its own connection inside its own try, so a
                // failure in the first is logged and the second still runs.
                SqlConnection connection = new SqlConnection(_mySettings.ConnectionString);
                using (connection)
                {
                    try
                    {
                        await connection.OpenAsync();
                        // COLLATE Latin1_General_CS_AS makes this comparison case- and
                        // accent-sensitive: "Sales" does not match a row named "sales". The
                        // AgentStatus update below uses the column's own collation.
                        using (SqlCommand cmd = new SqlCommand("UPDATE [ExtensionGroup] SET [Id]=@Id WHERE GroupName COLLATE Latin1_General_CS_AS = @GroupName", connection))
                        {
                            cmd.Parameters.Clear();
                            // The int id is sent as BigInt, which holds every int value.
                            cmd.Parameters.Add("@Id", System.Data.SqlDbType.BigInt).Value = groupId;
                            cmd.Parameters.Add("@GroupName", System.Data.SqlDbType.NVarChar).Value = groupName;
                            cmd.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: UpdateGroupId, ERROR: " + ex.Message);
                    }
                    finally
                    {
                        if (connection.State == ConnectionState.Open)
                            await connection.CloseAsync();
                    }
                }


                // A fresh connection object for the second update; the first was disposed when its
                // using block ended.
                connection = new SqlConnection(_mySettings.ConnectionString);
                using (connection)
                {
                    try
                    {
                        await connection.OpenAsync();
                        // Matches GroupName without an explicit collation, unlike the
                        // ExtensionGroup update above.
                        using (SqlCommand cmd = new SqlCommand("UPDATE [AgentStatus] SET [GroupId]=@Id WHERE GroupName=@GroupName", connection))
                        {
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add("@Id", System.Data.SqlDbType.BigInt).Value = groupId;
                            cmd.Parameters.Add("@GroupName", System.Data.SqlDbType.NVarChar).Value = groupName;
                            cmd.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: UpdateGroupId, ERROR: " + ex.Message);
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
                // Reached when a SqlConnection cannot be constructed, for example because the
                // connection string is malformed; such a failure skips any update that has not run
                // yet.
                _log.Error(string.Format("Method: UpdateGroupId(),  ERROR: '{0}' ", ex.Message));
            }
        }


    }
}

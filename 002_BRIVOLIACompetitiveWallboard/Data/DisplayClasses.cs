/*
 * Supports login and database reads for the wallboard. UserService posts a User as JSON to an HTTP
 * endpoint and reads the User returned. WallBoardDataProvider runs raw SQL either on a connection
 * the caller supplies, or on a new connection built from the configured connection string. Its
 * single-value helpers all go through RunScalar, which turns the first cell into a string.
 */
using System.Data;
using LanvoLix.Common;

namespace _BRIVOLIA_Competitive_Wallboard.Data
{
    //FOR USER SERVICE PAGE

    public class User
    {
        public string UserId { get; set; }
        /// <summary>
        /// Static, so one value is shared by every User instance and every request in the process.
        /// </summary>
        public static string LoginExtension { get; set; }
        public string Token { set; get; }
    }

    internal interface IUserService
    {
        Task<User> LoginAsync(User user);
    }

    public class UserService : IUserService
    {
        public HttpClient _httpClient { get; }

        public UserService(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<User> LoginAsync(User user)
        {
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(user);
            // "Index" is relative, so it is resolved against the HttpClient's BaseAddress.
            var request = new HttpRequestMessage(HttpMethod.Post, "Index")
            {
                Content = new StringContent(json)
            };
            request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
            var response = await _httpClient.SendAsync(request);
            var status = response.StatusCode;
            var userResponse = await response.Content.ReadAsStringAsync();
            // The body is deserialized whatever the status code. An empty body gives null.
            User? deserializedUser = Newtonsoft.Json.JsonConvert.DeserializeObject<User>(userResponse);
            return await Task.FromResult(deserializedUser);
        }
    }

    public class WallBoardDataProvider
    {
        public readonly _BRIVOLIA_Competitive_Wallboard.Settings.IUserSettings _mySettings;

        public WallBoardDataProvider(_BRIVOLIA_Competitive_Wallboard.Settings.IUserSettings mySettings)
        {
            _mySettings = mySettings;
        }

        /// <summary>
        /// Opens the caller's connection if needed and leaves it open. The caller owns and disposes
        /// it. CommandTimeout 0 removes the time limit. Fill adds one DataTable per result set the
        /// SQL returns.
        /// </summary>
        public static DataSet GetDataset(Microsoft.Data.SqlClient.SqlConnection sqlConn, string sql)
        {
            Microsoft.Data.SqlClient.SqlDataAdapter adapter;
            DataSet lDataSet;
            try
            {
                if (sqlConn.State != ConnectionState.Open) sqlConn.Open();
                using (Microsoft.Data.SqlClient.SqlCommand cmd = new Microsoft.Data.SqlClient.SqlCommand(sql, sqlConn))
                {
                    cmd.CommandTimeout = 0;
                    adapter = new Microsoft.Data.SqlClient.SqlDataAdapter(cmd);
                    lDataSet = new DataSet();
                    adapter.Fill(lDataSet);
                    return (lDataSet);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static object? GetValue(Microsoft.Data.SqlClient.SqlConnection sqlConn, string sql)
        {
            try
            {
                if (sqlConn.State != ConnectionState.Open) sqlConn.Open();
                using (Microsoft.Data.SqlClient.SqlCommand cmd = new Microsoft.Data.SqlClient.SqlCommand(sql, sqlConn))
                {
                    cmd.CommandTimeout = 0;
                    var rval = RunScalar(sqlConn, cmd);
                    return rval;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Creates and disposes its own connection from the settings, unlike the static overloads.
        /// RunScalar sets CommandTimeout to 0 here as well.
        /// </summary>
        public object? GetValue(string sql)
        {
            try
            {
                using (Microsoft.Data.SqlClient.SqlConnection conn = new Microsoft.Data.SqlClient.SqlConnection(_mySettings.ConnectionString))
                {
                    if (conn.State != ConnectionState.Open) conn.Open();

                    using (Microsoft.Data.SqlClient.SqlCommand cmd = new Microsoft.Data.SqlClient.SqlCommand(sql, conn))
                    {
                        var rval = RunScalar(conn, cmd);
                        return rval;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// ExecuteScalar returns the first column of the first row. No rows gives null, which
        /// becomes an empty string, and DBNull.ToString() also yields an empty string, so the
        /// caller cannot tell the two apart.
        /// </summary>
        private static string RunScalar(Microsoft.Data.SqlClient.SqlConnection sqlConn, Microsoft.Data.SqlClient.SqlCommand cmd)
        {
            var rval = string.Empty;
            try
            {
                if (sqlConn.State != ConnectionState.Open) sqlConn.Open();
                cmd.CommandTimeout = 0;
                cmd.Connection = sqlConn;

                object? v = cmd.ExecuteScalar();
                if (v != null)
                {
                    rval = v.ToString();
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return rval;
        }
    }
}

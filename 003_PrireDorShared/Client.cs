/*
 * Wraps a relay service's REST endpoints as async methods that return plain values, lists of table
 * rows, or a fixed default when a call fails. The constructor loads appsettings.json from the
 * application directory and replaces the process-wide Serilog logger. It then fills RelaySettings
 * either from configuration or from its arguments and builds the shared restClient base address
 * from them, so it runs before any request. Every method that talks to the relay first awaits
 * RefreshToken and skips the call when the reply is "unauthorized" in any letter case. Otherwise
 * it sends a relative GET or POST, deserializes the JSON body on a success status, and logs and
 * swallows exceptions raised in its try, so the caller sees that method's default. Dispose
 * releases restClient at the end of the instance's use.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PrireDor.Models.TcxClones;
using Serilog;

namespace PrireDor.Shared
{
    public partial class Client
    {
        #region Private Members

        /// <summary>
        /// Held in a static field, so every Client shares one configuration root; each new instance
        /// rebuilds it from its own base directory and replaces whatever an earlier instance
        /// loaded.
        /// </summary>
        private static IConfigurationRoot configuration;
        /// <summary>
        /// Per-instance logger tagged with the Client source context; it stays null until the
        /// constructor reaches the ForContext call, which is why the constructor's catch falls back
        /// to the global logger.
        /// </summary>
        private ILogger _log;

        #endregion

        #region .ctr
        /// <summary>
        /// Chooses where relay settings come from by relayDnsName alone. When it is null, empty or
        /// whitespace, every other argument is ignored and all values come from appsettings.json.
        /// Otherwise the arguments are used as given, including relayPort's default of 0 and a null
        /// apiVersion. Any failure is logged and rethrown, so construction either ends with a base
        /// address set or throws to the caller.
        /// </summary>
        public Client(string relayProtocol = null, string relayDnsName = null, int relayPort = 0, string apiVersion = null, bool jwtEnable = false, string PublicKey = null, string PrivateKey = null)
        {
            try
            {
                //  This is where we look for the 'global' appsettings.json file
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                    commonAppSettingsGlobalPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "system32\\drivers\\etc\\LanvoLix");
                else
                    commonAppSettingsGlobalPath = "/etc/lanvolix";

                //  This is where we look for the 'local' appsettings.json file
                string currDir = AppContext.BaseDirectory;
                string appSettingsFile = System.IO.Path.Combine(currDir, "appsettings.json");

                // optional: false makes Build throw when appsettings.json is absent from
                // AppContext.BaseDirectory, and the catch logs and rethrows that; the values read
                // further down are taken once, at construction time.
                configuration = new ConfigurationBuilder()
                                    .SetBasePath(currDir)
                                    .AddJsonFile("appsettings.json", optional: false, reloadOnChange: true)
                                    .Build();

                // Assigning Serilog.Log.Logger replaces the logger for the whole process, not just
                // this instance, with sinks and levels read from the same configuration;
                // constructing a second Client repeats the replacement.
                Serilog.Log.Logger = new LoggerConfiguration()
                                            .ReadFrom.Configuration(configuration)
                                            .Enrich.FromLogContext()
                                            .CreateLogger();

                // Derived from the logger built just above, so it writes to the same sinks and
                // adds a SourceContext naming Client to each event.
                _log = Serilog.Log.Logger.ForContext<Client>();

                // Reset before the settings are chosen, so the null check below rebuilds the
                // address from the RelaySettings values written in this constructor.
                restClient.BaseAddress = null;
                // Only the DNS name decides the branch: new Client() or a relayDnsName of " "
                // reads configuration, while new Client("https", "relayhost") uses the arguments
                // and so gets port 0 and a null API version.
                if (string.IsNullOrWhiteSpace(relayDnsName) == true)
                {
                    // GetSection(...).Value gives null for a missing key, and string.Format below
                    // renders such a null as empty text inside the URI.
                    RelaySettings.RelayDnsName = configuration.GetSection("AppSettings:PrireDorDnsName").Value;
                    // int.Parse throws when PrireDorPort is missing or not a whole number, which
                    // aborts construction through the catch.
                    RelaySettings.RelayPort = int.Parse(configuration.GetSection("AppSettings:PrireDorPort").Value);
                    RelaySettings.RelayProtocol = configuration.GetSection("AppSettings:PrireDorProtocol").Value;
                    RelaySettings.ApiVersion = configuration.GetSection("AppSettings:ApiVersion").Value;
                    // GetValue<bool> yields false when Jwt:JwtEnable is absent and throws when it
                    // holds text that does not convert to a boolean.
                    RelaySettings.JwtEnable = configuration.GetValue<bool>("Jwt:JwtEnable");
                    RelaySettings.PublicKey = configuration.GetSection("Jwt:PublicKey").Value;
                }
                else
                {
                    // Arguments are copied as given; nothing here checks that protocol, port or
                    // version were supplied.
                    RelaySettings.RelayDnsName = relayDnsName;
                    RelaySettings.RelayPort = relayPort;
                    RelaySettings.RelayProtocol = relayProtocol;
                    RelaySettings.ApiVersion = apiVersion;
                    RelaySettings.JwtEnable = jwtEnable;
                    RelaySettings.PublicKey = PublicKey;
                }

                if (restClient.BaseAddress == null)
                {
                    restClient.BaseAddress = new Uri(string.Format("{0}://{1}:{2}/{3}/",
                                                                   RelaySettings.RelayProtocol,
                                                                   RelaySettings.RelayDnsName,
                                                                   RelaySettings.RelayPort,
                                                                   RelaySettings.ApiVersion));

                    // Clearing before adding leaves exactly one Accept entry, application/json, on
                    // the default headers, and every later GET and POST sends it.
                    restClient.DefaultRequestHeaders.Accept.Clear();
                    restClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                }
            }
            catch (Exception er)
            {
                (_log ?? Serilog.Log.Logger).Error("Client: {err}", er.Message);
                // throw; rethrows the original exception with its stack, so the caller sees
                // construction fail. When the failure came before _log was set, for example from a
                // missing appsettings.json, the log line above goes through the global logger
                // instead.
                throw;
            }
        }

        /// <summary>
        /// Clears the default Accept header and disposes restClient, which every request method
        /// uses, so this belongs at the end of the instance's use.
        /// </summary>
        public void Dispose()
        {
            restClient.DefaultRequestHeaders.Accept.Clear();
            restClient.Dispose();
        }
        #endregion

        #region Package Visible Methods

        /// <summary>
        /// Sets folder permissions based on the folder path and permissions string provided.
        /// Permissions must be a max of 3 digit string os 0-7 values
        /// </summary>
        /// <param name="folderPath">Full folder path including folder name</param>
        /// <param name="permissions">3 digit numeric string of 0-7</param>
        /// <returns>True if successfull</returns>
        public async Task<bool> SetLinuxFolderPermissions(string folderPath, string permissions)
        {
            // Stays false on every failure path, so a false result does not tell an unauthorized
            // reply, an error status, an exception and a server answer of false apart.
            bool isSuccessful = false;
            try
            {
                // The reply is lowercased before comparing, so "Unauthorized" and "UNAUTHORIZED"
                // also skip the request and leave the result false.
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string encodedFolderPath = EncodeBase64UTF8(folderPath);
                    string encodedPermissions = EncodeBase64UTF8(permissions);

                    // BuildJsonParameterList receives alternating names and values (folderPath,
                    // its encoded value, permissions, its encoded value), and the text it returns
                    // becomes part of the GET path rather than a request body.
                    string json = BuildJsonParameterList(new List<string> { "folderPath", encodedFolderPath, "permissions", encodedPermissions });

                    string path = "SetLinuxFolderPermissions/" + json;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode == true)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // The body is read as a JSON boolean; content that cannot convert to bool
                        // throws, and the catch then reports false.
                        isSuccessful = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("SetLinuxFolderPermissions:" + ex.ToString());
            }
            return isSuccessful;
        }

        /// <summary>
        /// Get parameter of specified name from brivolia database
        /// </summary>
        /// <param name="name">Name of parameter to retrieve</param>
        /// <returns>Parameter class object</returns>
        public async Task<Parameter> GetParameterByName(string name)
        {
            // Starts as an empty Parameter, so callers get a non-null object when the call is
            // skipped, fails or throws; a body of JSON null would still replace it with null.
            Parameter param = new Parameter();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // name is appended to the path as is, without escaping, so it should hold only
                    // characters valid in a URL path segment; name "Timeout" requests
                    // GetParameterByName/Timeout.
                    string path = "GetParameterByName/" + name;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode == true)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        param = JsonConvert.DeserializeObject<Parameter>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetParameterByName:" + ex.ToString());
            }
            return param;
        }

        /// <summary>
        /// Updates brivolia database entries with parameter name and value if such a parameter exists
        /// Parameter is added if it does not exist.
        /// </summary>
        /// <param name="name">parameter name</param>
        /// <param name="value">parameter value</param>
        /// <returns>True if successfully updated</returns>
        public async Task<bool> SetParameterByName(string name, string value)
        {
            // Stays false on a skipped request, an error status or an exception, and also when the
            // server answers false.
            bool isSuccessful = false;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // Builds a body of the form {"name":...,"value":...}; a null value is written
                    // as JSON null rather than being dropped from the object.
                    JObject data = new JObject();
                    data["name"] = name;
                    data["value"] = value;
                    string json = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None);

                    // This is the only method here that POSTs. The Content-Type of the UTF-8 JSON
                    // body comes from StringContent, while the Accept header comes from the
                    // constructor's defaults.
                    string path = "Parameters";
                    var content = new StringContent(json, Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await restClient.PostAsync(path, content);
                    if (response.IsSuccessStatusCode == true)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        isSuccessful = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged as a structured event with name, value and the exception text as separate
                // properties, so the failing parameter shows up in the log event itself.
                _log.Error("SetParameterByName: name={pname}, value={pvalue}, error={err}", name, value, ex.ToString());
            }
            return isSuccessful;
        }

        /// <summary>
        /// Simple ping by the Relay client to the service. No data results.
        /// </summary>
        /// <returns>True if connected</returns>
        public async Task<bool> TestConnection()
        {
            // Ends true only when the token check passes, the relay answers with a success status
            // and the body deserializes to true; every other outcome leaves false.
            bool connected = false;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "TestConnection/";
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode == true)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        connected = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                    // This method disposes its response, releasing the content and connection; the
                    // call is not reached when an exception is thrown before it.
                    response.Dispose();
                }
            }
            catch (Exception ex)
            {
                _log.Error("TestConnection:" + ex.ToString());
            }
            return connected;
        }

        /// <summary>
        /// Get the maximum allowable simultaneous calls configured for a BRIVOLIA installation 
        /// </summary>
        /// <returns>Simultaneous calls as an integer</returns>
        public async Task<int> Get3CXSimultaneousCalls()
        {
            // Kept as a string because the relay's body is deserialized as a JSON string, and it
            // is converted to an int only after the try.
            string sc = String.Empty;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "Get3CXSimultaneousCalls/";
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode == true)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        sc = JsonConvert.DeserializeObject<string>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get3CXSimultaneousCalls:" + ex.ToString());
            }

            // Null or empty text, which covers every failure path, gives 0; otherwise
            // Convert.ToInt32 parses it, so "8" gives 8. This line sits outside the try, so text
            // that is not a whole number, such as "8.5", throws FormatException to the caller
            // instead of being logged.
            return string.IsNullOrEmpty(sc) ? 0 : Convert.ToInt32(sc);
        }

        /// <summary>
        /// Get the version of the BRIVOLIA installation
        /// 'major.minor' eg. '18.0' 
        /// </summary>
        /// <returns>String containing the major and minor version of BRIVOLIA as 'major.minor' eg. '18.0'</returns>
        public async Task<string> Get3CXVersion()
        {
            // Empty string, not null, is the result when nothing was read; a successful body such
            // as "18.0" deserializes to that text.
            string version = String.Empty;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "Get3CXVersion/";
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode == true)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        version = JsonConvert.DeserializeObject<string>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get3CXVersion:" + ex.ToString());
            }
            return version;
        }

        /// <summary>
        /// Get the full BRIVOLIA version of the BRIVOLIA installation
        /// 'major.minor.patch' or 'major.minor.patch.build' eg. '18.0.10.467'
        /// </summary>
        /// <returns>String containing the version of BRIVOLIA as 'major.minor.patch' or 'major.minor.patch.build' eg. '18.0.10.467'</returns>
        public async Task<string> Get3CXFullVersion()
        {
            // Same empty-string default as Get3CXVersion, so callers test both methods the same
            // way.
            string version = String.Empty;
            try
            {
                string jwtResponse = await RefreshToken();
                // A null reply from RefreshToken is filtered out before ToLower is called, so it
                // leaves the empty default without an exception being logged.
                if (jwtResponse != null)
                {
                    if (jwtResponse.ToLower() != "unauthorized")
                    {
                        string path = "Get3CXFullVersion/";
                        HttpResponseMessage response = await restClient.GetAsync(path);
                        if (response.IsSuccessStatusCode == true)
                        {
                            string jsonResult = await response.Content.ReadAsStringAsync();
                            version = JsonConvert.DeserializeObject<string>(jsonResult);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get3CXFullVersion:" + ex.ToString());
            }
            return version;
        }

        /// <summary>
        /// Ping the Relay to see if Relay client is authenticated or not.
        /// No results are returned
        /// Checks if Relay client is authenticated. When JWT is not enabled in the Relay
        /// installation the response is always 'authorized'.
        /// When JWT is enabled the client will receive 'unauthorized' when the client has not
        /// been authenticated or 'authorized' if authenticated.
        /// NOTE: only authenticated clients will be able to participate.
        /// </summary>
        /// <returns>'unauthorized' or 'authorized'</returns>
        public async Task<string> IsAuthorised()
        {
            // Stays empty only when RefreshToken throws, which a caller can tell apart from both
            // "authorized" and "unauthorized".
            string jwtResponse = String.Empty;

            try
            {
                // No relay endpoint is called beyond RefreshToken itself. Its reply is returned
                // unchanged, keeping its letter case, so comparing it case-insensitively matches
                // how the other methods read it.
                jwtResponse = await RefreshToken();
            }
            catch (Exception ex)
            {
                _log.Error("IsAuthorised:" + ex.ToString());
            }

            return jwtResponse;
        }

        /// <summary>
        /// This is the version of the Relay server
        /// </summary>
        public async Task<string> GetRelayVersion()
        {
            // Empty string on any failure, matching the version methods above.
            string version = String.Empty;

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "GetRelayVersion/";
                    HttpResponseMessage response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode == true)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        version = JsonConvert.DeserializeObject<string>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetRelayVersion:" + ex.ToString());
            }
            return version;
        }

        /// <summary>
        /// Get the time zone information for the default time zone for the 
        /// installed OS that the BRIVOLIA Relay service is running on
        /// </summary>
        public async Task<TimeZoneInfo> GetServerTimeZoneInfo()
        {
            // Null is the result of any failure, so callers check it before using the time zone.
            TimeZoneInfo timeZoneInfo = null;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "GetServerTimeZoneInfo/";
                    HttpResponseMessage response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode == true)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // Json.NET builds the TimeZoneInfo directly from the body, so the body has
                        // to match a shape it can populate for that type; a mismatch throws, is
                        // logged, and leaves null.
                        timeZoneInfo = JsonConvert.DeserializeObject<TimeZoneInfo>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetServerTimeZoneInfo:" + ex.ToString());
            }
            return timeZoneInfo;
        }

        /// <summary>
        /// Get the U.T.C. time string of the host operating system that BRIVOLIA is installed on
        /// </summary>
        /// <returns>String containing the UTC time of the operating system. eg. '-13:00'</returns>
        public async Task<string> GetServerUtcOffset()
        {
            // Unlike the version methods, failure here yields null rather than an empty string; on
            // success the JSON string body holds the offset text, such as "-13:00".
            string offset = null;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "GetServerUtcOffset/";
                    HttpResponseMessage response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode == true)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        offset = JsonConvert.DeserializeObject<string>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetServerUtcOffset:" + ex.ToString());
            }

            return offset;
        }

        /// <summary>
        /// Get the system date format 
        /// </summary>
        public async Task<string> GetServerDatePattern()
        {
            // Holds the date pattern text despite its name, and stays null on any failure.
            string offset = null;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "GetServerDatePattern/";
                    HttpResponseMessage response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode == true)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // The pattern arrives as a JSON string, and the decoded text without
                        // quotes is returned.
                        offset = JsonConvert.DeserializeObject<string>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetServerDatePattern:" + ex.ToString());
            }
            return offset;
        }

        /// <summary>
        /// Get the operating system type of the BRIVOLIA server.
        /// </summary>
        public async Task<string> GetServerOperatingSystem()
        {
            // "Unknown" is returned on every path that does not reach a success status.
            string os = "Unknown";
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "GetServerOperatingSystem/";
                    HttpResponseMessage response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode == true)
                    {
                        // The raw body is returned without JSON decoding, so if the relay sends a
                        // JSON string its surrounding quotes stay in the result; the ToString call
                        // on the next line returns the same text.
                        os = await response.Content.ReadAsStringAsync();
                        os = os.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetServerOperatingSystem:" + ex.ToString());
            }
            return os;
        }

        #endregion

        #region BRIVOLIA REST api Calls

        /// <summary>
        /// Get a batch of calls from the given table
        /// </summary>
        /// <param name="currentMaxId">Current PK Id</param>
        /// <returns>List of calls</returns>
        public async Task<List<Models.Table.cl_calls>> Get_cl_calls(int currentMaxId = 0, int limitGet = 500)
        {
            // An empty list comes back when the request is skipped, fails or throws, which a
            // caller sees the same way as a batch with no rows.
            List<Models.Table.cl_calls> cl_calls = new List<Models.Table.cl_calls>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // Both numbers become path segments: currentMaxId 1200 and limitGet 500
                    // request tables/cl_calls/1200/500, and the defaults request
                    // tables/cl_calls/0/500; how they select rows is left to the relay.
                    string path = $"tables/cl_calls/{currentMaxId}/{limitGet}";
                    HttpResponseMessage response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode == true)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // A JSON array body replaces the empty list; a body of JSON null would set
                        // the result to null instead.
                        cl_calls = JsonConvert.DeserializeObject<List<Models.Table.cl_calls>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_cl_calls:" + ex.ToString());
            }
            return cl_calls;
        }

        /// <summary>
        /// Get a batch of calls from the given table
        /// </summary>
        /// <param name="currentMaxId">Current PK Id</param>
        /// <returns>List of calls</returns>
        public async Task<List<Models.Table.cl_participants>> Get_cl_participants(int currentMaxId = 0, int limitGet = 500)
        {
            // Same batch contract as Get_cl_calls: the two numbers go into the path, and any
            // failure gives an empty list.
            List<Models.Table.cl_participants> cl_participants = new List<Models.Table.cl_participants>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // A zero or negative limitGet is sent unchanged, since nothing here checks the
                    // range of either number.
                    string path = $"tables/cl_participants/{currentMaxId}/{limitGet}";
                    HttpResponseMessage response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode == true)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        cl_participants = JsonConvert.DeserializeObject<List<Models.Table.cl_participants>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_cl_participants:" + ex.ToString());
            }
            return cl_participants;
        }

        /// <summary>
        /// Get a batch of calls from the given table
        /// </summary>
        /// <param name="currentMaxId">Current PK Id</param>
        /// <returns>List of calls</returns>
        public async Task<List<Models.Table.cl_party_info>> Get_cl_party_info(int currentMaxId = 0, int limitGet = 500)
        {
            // Empty until a success status with a JSON array arrives; a skipped or failed call
            // returns it as is.
            List<Models.Table.cl_party_info> cl_party_info = new List<Models.Table.cl_party_info>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // With the defaults this requests tables/cl_party_info/0/500.
                    string path = $"tables/cl_party_info/{currentMaxId}/{limitGet}";
                    HttpResponseMessage response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode == true)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        cl_party_info = JsonConvert.DeserializeObject<List<Models.Table.cl_party_info>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_cl_party_info:" + ex.ToString());
            }
            return cl_party_info;
        }

        /// <summary>
        /// Get a batch of calls from the given table
        /// </summary>
        /// <param name="currentMaxId">Current PK Id</param>
        /// <returns>List of calls</returns>
        public async Task<List<Models.Table.cl_segments>> Get_cl_segments(int currentMaxId = 0, int limitGet = 500)
        {
            // A non-success status returns this empty list without any log entry; only exceptions
            // reach the catch and get logged.
            List<Models.Table.cl_segments> cl_segments = new List<Models.Table.cl_segments>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // currentMaxId 42 with limitGet 100 requests tables/cl_segments/42/100.
                    string path = $"tables/cl_segments/{currentMaxId}/{limitGet}";
                    HttpResponseMessage response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode == true)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        cl_segments = JsonConvert.DeserializeObject<List<Models.Table.cl_segments>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_cl_segments:" + ex.ToString());
            }
            return cl_segments;
        }

        /// <summary>
        /// Get a batch of calls from the given table
        /// </summary>
        /// <param name="currentMaxId">Current PK Id</param>
        /// <returns>List of calls</returns>
        public async Task<List<Models.Table.callhistory3>> Get_callhistory3(int currentMaxId = 0, int limitGet = 500)
        {
            // Empty list on skip, error status or exception, as in the other table methods.
            List<Models.Table.callhistory3> callhistory3 = new List<Models.Table.callhistory3>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // The table name is fixed in the path, and only the two numbers vary between
                    // calls.
                    string path = $"tables/callhistory3/{currentMaxId}/{limitGet}";
                    HttpResponseMessage response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode == true)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        callhistory3 = JsonConvert.DeserializeObject<List<Models.Table.callhistory3>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_callhistory3:" + ex.ToString());
            }
            return callhistory3;
        }

        /// <summary>
        /// Get a batch of calls from the given table
        /// </summary>
        /// <param name="currentMaxId">Current PK Id</param>
        /// <returns>List of calls</returns>
        public async Task<List<Models.Table.calldetails>> Get_calldetails(int currentMaxId = 0, int limitGet = 500)
        {
            // Empty until the body of a successful response is deserialized into calldetails rows.
            List<Models.Table.calldetails> calldetails = new List<Models.Table.calldetails>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = $"tables/calldetails/{currentMaxId}/{limitGet}";
                    HttpResponseMessage response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode == true)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // Each array element is mapped by Json.NET onto a calldetails object; an
                        // element that cannot be mapped throws, and the method returns the empty
                        // list.
                        calldetails = JsonConvert.DeserializeObject<List<Models.Table.calldetails>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_calldetails:" + ex.ToString());
            }
            return calldetails;
        }
        /// <summary>
        /// Get a batch of calls from the given table
        /// </summary>
        /// <param name="currentMaxId">Current PK Id</param>
        /// <returns>List of calls</returns>
        public async Task<List<Models.Table.callcent_ag_dropped_calls>> Get_callcent_ag_dropped_calls(int currentMaxId = 0, int limitGet = 500)
        {
            // Empty list on skip, error status or exception.
            List<Models.Table.callcent_ag_dropped_calls> callcent_ag_dropped_calls = new List<Models.Table.callcent_ag_dropped_calls>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // The defaults request tables/callcent_ag_dropped_calls/0/500.
                    string path = $"tables/callcent_ag_dropped_calls/{currentMaxId}/{limitGet}";
                    HttpResponseMessage response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode == true)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        callcent_ag_dropped_calls = JsonConvert.DeserializeObject<List<Models.Table.callcent_ag_dropped_calls>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_callcent_ag_dropped_calls:" + ex.ToString());
            }
            return callcent_ag_dropped_calls;
        }

        /// <summary>
        /// Get a batch of calls from the given table
        /// </summary>
        /// <param name="currentMaxId">Current PK Id</param>
        /// <returns>List of calls</returns>
        public async Task<List<Models.Table.callcent_queuecalls>> Get_callcent_queuecalls(int currentMaxId = 0, int limitGet = 500)
        {
            // Returned empty when the token check fails, so an unauthorized client sees no rows
            // instead of an error.
            List<Models.Table.callcent_queuecalls> callcent_queuecalls = new List<Models.Table.callcent_queuecalls>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // currentMaxId 7 with the default limit requests
                    // tables/callcent_queuecalls/7/500.
                    string path = $"tables/callcent_queuecalls/{currentMaxId}/{limitGet}";
                    HttpResponseMessage response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode == true)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        callcent_queuecalls = JsonConvert.DeserializeObject<List<Models.Table.callcent_queuecalls>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_callcent_queuecalls:" + ex.ToString());
            }
            return callcent_queuecalls;
        }

        /// <summary>
        /// Get a batch of calls from the given table
        /// </summary>
        /// <param name="currentMaxId">Current PK Id</param>
        /// <returns>List of calls</returns>
        public async Task<List<Models.Table.callcent_ag_queuestatus>> Get_callcent_ag_queuestatus(int currentMaxId = 0, int limitGet = 500)
        {
            // Same empty-list default as the other table methods; only exceptions are logged.
            List<Models.Table.callcent_ag_queuestatus> callcent_ag_queuestatus = new List<Models.Table.callcent_ag_queuestatus>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // The two numbers are written into the path in decimal as given, without
                    // escaping or checks.
                    string path = $"tables/callcent_ag_queuestatus/{currentMaxId}/{limitGet}";
                    HttpResponseMessage response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode == true)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        callcent_ag_queuestatus = JsonConvert.DeserializeObject<List<Models.Table.callcent_ag_queuestatus>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_callcent_ag_queuestatus:" + ex.ToString());
            }
            return callcent_ag_queuestatus;
        }

        //  Chat
        /// <summary>
        /// Get a batch of chat from the given table
        /// </summary>
        /// <param name="currentMaxId">Current PK Id</param>
        /// <returns>List of chat</returns>
        public async Task<List<Models.Table.chat_conversation>> Get_chat_conversation(int currentMaxId = 0, int limitGet = 500)
        {
            // Chat tables follow the same batch pattern as the call tables: empty list on skip or
            // failure, deserialized rows on success.
            List<Models.Table.chat_conversation> chat_conversation_list = new List<Models.Table.chat_conversation>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // With the defaults this requests tables/chat_conversation/0/500.
                    string path = $"tables/chat_conversation/{currentMaxId}/{limitGet}";
                    HttpResponseMessage response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode == true)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        chat_conversation_list = JsonConvert.DeserializeObject<List<Models.Table.chat_conversation>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_chat_conversation:" + ex.ToString());
            }
            return chat_conversation_list;
        }

        /// <summary>
        /// Get a batch of chat from the given table
        /// </summary>
        /// <param name="currentMaxId">Current PK Id</param>
        /// <returns>List of chat</returns>
        public async Task<List<Models.Table.chat_conversation_member>> Get_chat_conversation_member(int currentMaxId = 0, int limitGet = 500)
        {
            // Empty list when nothing was read; JSON null in a success body would make the result
            // null.
            List<Models.Table.chat_conversation_member> chat_conversation_member_list = new List<Models.Table.chat_conversation_member>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = $"tables/chat_conversation_member/{currentMaxId}/{limitGet}";
                    HttpResponseMessage response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode == true)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        chat_conversation_member_list = JsonConvert.DeserializeObject<List<Models.Table.chat_conversation_member>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_chat_conversation_member:" + ex.ToString());
            }
            return chat_conversation_member_list;
        }

        /// <summary>
        /// Get a batch of chat from the given table
        /// </summary>
        /// <param name="currentMaxId">Current PK Id</param>
        /// <returns>List of chat</returns>
        public async Task<List<Models.Table.chat_dest2chat_mess>> Get_chat_dest2chat_mess(int currentMaxId = 0, int limitGet = 500)
        {
            // Empty list on skip, error status or exception.
            List<Models.Table.chat_dest2chat_mess> chat_dest2chat_mess_list = new List<Models.Table.chat_dest2chat_mess>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // currentMaxId 300 and limitGet 50 request tables/chat_dest2chat_mess/300/50.
                    string path = $"tables/chat_dest2chat_mess/{currentMaxId}/{limitGet}";
                    HttpResponseMessage response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode == true)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        chat_dest2chat_mess_list = JsonConvert.DeserializeObject<List<Models.Table.chat_dest2chat_mess>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_chat_dest2chat_mess:" + ex.ToString());
            }
            return chat_dest2chat_mess_list;
        }

        /// <summary>
        /// Get a batch of chat from the given table
        /// </summary>
        /// <param name="currentMaxId">Current PK Id</param>
        /// <returns>List of chat</returns>
        public async Task<List<Models.Table.chat_history_mess>> Get_chat_history_mess(int currentMaxId = 0, int limitGet = 500)
        {
            // Returned empty whenever the request is skipped or fails, and on an error status
            // nothing is logged.
            List<Models.Table.chat_history_mess> chat_history_mess_list = new List<Models.Table.chat_history_mess>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = $"tables/chat_history_mess/{currentMaxId}/{limitGet}";
                    HttpResponseMessage response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode == true)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        chat_history_mess_list = JsonConvert.DeserializeObject<List<Models.Table.chat_history_mess>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_chat_history_mess:" + ex.ToString());
            }
            return chat_history_mess_list;
        }

        /// <summary>
        /// Get a batch of chat from the given table
        /// </summary>
        /// <param name="currentMaxId">Current PK Id</param>
        /// <returns>List of chat</returns>
        public async Task<List<Models.Table.chat_message>> Get_chat_message(int currentMaxId = 0, int limitGet = 500)
        {
            // Empty until a success status delivers a JSON array of chat_message rows.
            List<Models.Table.chat_message> chat_message_list = new List<Models.Table.chat_message>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = $"tables/chat_message/{currentMaxId}/{limitGet}";
                    HttpResponseMessage response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode == true)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // A body that is not an array of objects Json.NET can map throws here; the
                        // exception is logged and the empty list is returned.
                        chat_message_list = JsonConvert.DeserializeObject<List<Models.Table.chat_message>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_chat_message:" + ex.ToString());
            }
            return chat_message_list;
        }

        /// <summary>
        /// Get a batch of chat from the given table
        /// </summary>
        /// <param name="currentMaxId">Current PK Id</param>
        /// <returns>List of chat</returns>
        public async Task<List<Models.Table.chat_participant>> Get_chat_participant(int currentMaxId = 0, int limitGet = 500)
        {
            // Empty list on skip, error status or exception, like every other table method here.
            List<Models.Table.chat_participant> chat_participant_list = new List<Models.Table.chat_participant>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // With the defaults this requests tables/chat_participant/0/500.
                    string path = $"tables/chat_participant/{currentMaxId}/{limitGet}";
                    HttpResponseMessage response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode == true)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        chat_participant_list = JsonConvert.DeserializeObject<List<Models.Table.chat_participant>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_chat_participant:" + ex.ToString());
            }
            return chat_participant_list;
        }

        #endregion
    }
}

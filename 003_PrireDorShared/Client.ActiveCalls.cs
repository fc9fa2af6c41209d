/*
 * Wraps a remote call-control REST service as async methods on the partial Client class: reading
 * active connections, counts and server paths, and placing, answering, dropping, replacing and
 * transferring calls. Every method follows one sequence: await RefreshToken(), stop if its result
 * reads "unauthorized", build a relative path, send an HTTP GET through the shared restClient, and
 * deserialize the body with Json.NET only when the status code signals success. The path is either
 * an endpoint name plus a raw segment or the output of BuildJsonParameterList. Exceptions raised
 * inside each try block are caught, logged through _log under the method's name, and not rethrown.
 * A failed, unauthorized or rejected request therefore looks the same to the caller as an empty
 * list, a zero, an empty string or false, or null in the IVR lookup. Even actions that change call
 * state, such as dropping or transferring a call, go out as GET requests.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using PrireDor.Models.TcxClones;
using Serilog;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace PrireDor.Shared
{
    public partial class Client
    {
        /// <summary>
        /// Returns ActiveConnection by ringgroup number.
        /// </summary>
        /// <param name="cloneDepth">(int) Defines how many recursive levels the search is done</param>
        /// <returns>List of ActiveConnection<ActiveConnection></returns>
        public async Task<List<ActiveConnection>> GetActiveConnectionsByRingGroup(int cloneDepth)
        {
            // The empty list is returned unchanged unless a successful response is deserialized.
            // That covers a failed token check, a non-success status code and a caught exception
            // alike.
            List<ActiveConnection> activeCon = new List<ActiveConnection>();
            try
            {
                // RefreshToken is awaited before every request. Its string result is lowercased
                // and compared with "unauthorized", so any casing of that word skips the request
                // and any other value lets it go ahead. A null result makes ToLower throw, and the
                // catch below logs that.
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // Only cloneDepth goes into the path, as a single segment. With cloneDepth 2
                    // the request is GetActiveConnectionsByRingGroup/2.
                    string path = string.Format("GetActiveConnectionsByRingGroup/{0}", cloneDepth);
                    // The relative path is handed to restClient unchanged. A non-success status is
                    // neither logged nor thrown; it just leaves the default in place.
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // Json.NET turns a body of JSON null into null, so this can return null
                        // even though it started with an empty list. Malformed JSON throws and is
                        // logged below, and the empty list is returned.
                        activeCon = JsonConvert.DeserializeObject<List<ActiveConnection>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, is logged with the method
                // name as prefix, and execution falls through to return the default.
                _log.Error("GetActiveConnectionsByRingGroup:" + ex.ToString());
            }

            return activeCon;
        }

        /// <summary>
        /// Looks up the connections that match both a caller ID and an agent extension. It has the
        /// same flow and the same empty-list result on any failure as the ring group lookup.
        /// </summary>
        public async Task<List<ActiveConnection>> GetAgentActiveConnection(string callerId, string agentExtension)
        {
            List<ActiveConnection> activeCon = new List<ActiveConnection>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // Arguments go to BuildJsonParameterList as one flat list in name, value,
                    // name, value order, the layout every caller in this file uses. Adding a
                    // parameter means appending both its name and its value.
                    string para = BuildJsonParameterList(new List<string> { "callerId", callerId, "agentExtension", agentExtension });

                    // The built parameter string is appended directly after the endpoint name and
                    // slash, with no further escaping here.
                    string path = "GetAgentActiveConnection/" + para;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        activeCon = JsonConvert.DeserializeObject<List<ActiveConnection>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetAgentActiveConnection:" + ex.ToString());
            }

            return activeCon;
        }

        /// <summary>
        /// Returns the TCX Call Control's ActiveConnection(s) object
        /// </summary>
        /// <param name="cloneDepth">(int) Defines how many recursive levels the search is done</param>
        /// <returns>List of ActiveConnection<ActiveConnection></returns>
        public async Task<List<ActiveConnection>> GetActiveConnection(int cloneDepth)
        {
            List<ActiveConnection> activeCon = new List<ActiveConnection>();

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // This endpoint also takes the depth as its only segment: cloneDepth 3 gives
                    // GetActiveConnection/3.
                    string path = string.Format("GetActiveConnection/{0}", cloneDepth);
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // The result is replaced wholesale by the deserialized list. Nothing is
                        // merged with the initial empty list.
                        activeCon = JsonConvert.DeserializeObject<List<ActiveConnection>>(jsonResult);
                    }

                }

            }
            catch (Exception ex)
            {
                _log.Error("GetActiveConnection:" + ex.ToString());
            }

            return activeCon;
        }

        /// <summary>
        /// Returns the TCX Call Control's ActiveConnection(s) object(s)
        /// </summary>
        /// <param name="extNumber">The phone number you want to search for the connection</param>
        /// <param name="filterByStatus">How to filter the result by status</param>
        /// <param name="cloneDepth">(int) Defines how many recursive levels the search is done</param>
        /// <returns>List of ActiveConnection<ActiveConnection></returns>
        public async Task<List<ActiveConnection>> GetActiveConnectionsByNumber(string extNumber, ConnectionStatus filterByStatus, int cloneDepth)
        {
            List<ActiveConnection> activeCon = new List<ActiveConnection>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // The enum is sent by its member name through ToString, not as its number, and
                    // cloneDepth is sent as decimal text. Extension "101" at depth 2 becomes three
                    // name/value pairs, with "2" as the last value.
                    string para = BuildJsonParameterList(new List<string> { "extNumber", extNumber, "filterByStatus", filterByStatus.ToString(), "cloneDepth", cloneDepth.ToString() });

                    string path = "GetActiveConnectionsByNumber/" + para;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        activeCon = JsonConvert.DeserializeObject<List<ActiveConnection>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetActiveConnectionsByNumber:" + ex.ToString());
            }

            return activeCon;
        }

        /// <summary>
        /// Returns the TCX Call Control's ActiveConnection(s) object(s)
        /// </summary>
        /// <param name="IVRNumber"> IVR Number you want to search for the connection</param>
        /// <param name="ExternalParty"> External Number you want to search for the connection</param>
        /// <returns>List of ActiveConnection<ActiveConnection></returns>
        public async Task<List<ActiveConnection>> GetActiveConnectionsByIVR(string IVRNumber, string ExternalParty)
        {
            // Unlike the other list methods, this one starts from null rather than an empty list.
            // Any failure, unauthorized check or non-success status returns null, so callers must
            // check before iterating.
            List<ActiveConnection> activeCon = null;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // The keys IVRNumber and ExternalParty are sent exactly as written, capitals
                    // included.
                    string para = BuildJsonParameterList(new List<string> { "IVRNumber", IVRNumber, "ExternalParty", ExternalParty });

                    string path = "GetActiveConnectionsByIVR/" + para;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        activeCon = JsonConvert.DeserializeObject<List<ActiveConnection>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetActiveConnectionsByIVR:" + ex.ToString());
            }

            return activeCon;
        }

        /// <summary>
        /// Gets total active connections (all PBXes)
        /// </summary>
        /// <returns>(int) number of active connections</returns>
        public async Task<int> GetAllActiveConnectionsCount()
        {
            // Every failure path leaves this at 0, so 0 means either no active connections or a
            // request that never completed.
            int acCount = 0;

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // No parameters, and no trailing slash, unlike several other parameterless
                    // endpoints below.
                    string path = "GetAllActiveConnectionsCount";
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // Json.NET expects the body to be a JSON number that fits in an int.
                        // Anything else throws, is logged, and leaves 0.
                        acCount = JsonConvert.DeserializeObject<int>(jsonResult);
                    }

                }

            }
            catch (Exception ex)
            {
                _log.Error("GetAllActiveConnectionsCount:" + ex.ToString());
            }

            return acCount;
        }

        /// <summary>
        /// Returns all of the current active connections 
        /// </summary>
        /// <param name="cloneDepth">(int) Defines how many recursive levels the search is done</param>
        /// <returns>List<ActiveConnection></returns>
        public async Task<List<ActiveConnection>> GetAllActiveConnectionsEverywhere(int cloneDepth)
        {
            List<ActiveConnection> activeCon = new List<ActiveConnection>();

            try
            {
                // default(ConnectionStatus) is the enum member whose underlying value is zero,
                // whichever that is. It is not necessarily ConnectionStatus.Everywhere, which the
                // optional parameters below use. The overload catches and logs its own exceptions,
                // so the catch here sees only errors outside that call.
                activeCon = await GetAllActiveConnectionsEverywhere(default(ConnectionStatus), cloneDepth);
            }
            catch (Exception ex)
            {
                _log.Error("GetAllActiveConnectionsEverywhere:" + ex.ToString());
            }


            return activeCon;
        }

        /// <summary>
        /// Returns the all active connections with filter.
        /// </summary>
        /// <param name="filterByStatus">How to filter the result by status</param>
        /// <param name="cloneDepth">(int) Defines how many recursive levels the search is done</param>
        /// <returns>List<ActiveConnection></returns>
        public async Task<List<ActiveConnection>> GetAllActiveConnectionsEverywhere(ConnectionStatus filterByStatus, int cloneDepth)
        {
            // As in the other list methods, the empty list is the fallback when no successful
            // response arrives.
            List<ActiveConnection> activeCon = new List<ActiveConnection>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // Status and depth are both sent as text; cloneDepth 3 becomes "3" and the
                    // status becomes its member name.
                    string para = BuildJsonParameterList(new List<string> { "filterByStatus", filterByStatus.ToString(), "cloneDepth", cloneDepth.ToString() });

                    string path = "GetAllActiveConnectionsEverywhere/" + para;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        activeCon = JsonConvert.DeserializeObject<List<ActiveConnection>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetAllActiveConnectionsEverywhere:" + ex.ToString());
            }

            return activeCon;
        }

        /// <summary>
        /// Returns all active connections per PBX instance
        /// Note: if you use the Config from the BRIVOLIA Server (Options->Edit) CallFlow will contain the connections within the Egress rules also.
        /// </summary>
        /// <param name="filterByStatus">How to filter the result by status</param>
        /// <param name="cloneDepth">(int) Defines how many recursive levels the search is done</param>
        /// <returns>Dictionary<int, List<ActiveConnection>></returns>
        public async Task<Dictionary<int, List<ActiveConnection>>> GetPbxActiveConnections(ConnectionStatus filterByStatus, int cloneDepth)
        {
            // Json.NET converts the JSON object's property names to int keys while deserializing.
            // A key that is not a valid integer throws and is logged, and the empty dictionary is
            // returned.
            Dictionary<int, List<ActiveConnection>> activeCon = new Dictionary<int, List<ActiveConnection>>();

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // The parameter pair is the same as in GetAllActiveConnectionsEverywhere; only
                    // the endpoint name differs.
                    string para = BuildJsonParameterList(new List<string> { "filterByStatus", filterByStatus.ToString(), "cloneDepth", cloneDepth.ToString() });

                    string path = "GetPbxActiveConnections/" + para;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        activeCon = JsonConvert.DeserializeObject<Dictionary<int, List<ActiveConnection>>>(jsonResult);
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error("GetPbxActiveConnections:" + ex.ToString());
            }

            return activeCon;
        }

        /// <summary>
        /// Returns the TCX Call Control's ActiveConnection object(s).
        /// </summary>
        /// <param name="externalNumber">The external phone number</param>
        /// <param name="cloneDepth">(int) Defines how many recursive levels the search is done</param>
        /// <param name="filterByStatus">How to filter the result by status</param>
        /// <returns>List<ActiveConnection></returns>
        public async Task<List<ActiveConnection>> GetActiveConnectionsByExternalNumber(string externalNumber, int cloneDepth, ConnectionStatus filterByStatus = ConnectionStatus.Everywhere)
        {
            // The result is an empty list on any failure, as with the other lookups.
            List<ActiveConnection> activeCon = new List<ActiveConnection>();

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // The external number is sent under the key "number", not "externalNumber".
                    // The order differs from the signature: number, cloneDepth, then
                    // filterByStatus.
                    string para = BuildJsonParameterList(new List<string> { "number", externalNumber, "cloneDepth", cloneDepth.ToString(), "filterByStatus", filterByStatus.ToString() });

                    string path = "GetActiveConnectionsByExternalNumber/" + para;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        activeCon = JsonConvert.DeserializeObject<List<ActiveConnection>>(jsonResult);
                    }

                }

            }
            catch (Exception ex)
            {
                _log.Error("GetActiveConnectionsByExternalNumber:" + ex.ToString());
            }


            return activeCon;
        }

        /// <summary>
        /// Gets the latest connected Call ID by it's extension number.
        /// </summary>
        /// <param name="ext"> Extension number</param>
        /// <param name="filterByStatus"> How to filter the result by status</param>
        /// <param name="cloneDepth">(int) Defines how many recursive levels the search is done</param>
        /// <returns>Connected Call ID</returns>
        public async Task<int> GetConnectedCallId(string ext, ConnectionStatus filterByStatus = ConnectionStatus.Everywhere, int cloneDepth = 3)
        {
            // 0 comes back both for a failed request and for a server answer of 0.
            int callId = 0;

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // Omitted arguments take their defaults before the call.
                    // GetConnectedCallId("101") sends ext 101, the Everywhere member name and a
                    // depth of "3".
                    string para = BuildJsonParameterList(new List<string> { "ext", ext, "filterByStatus", filterByStatus.ToString(), "cloneDepth", cloneDepth.ToString() });

                    string path = "GetConnectedCallId/" + para;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // The body must be a JSON integer. A non-numeric body throws inside the
                        // try, and 0 is returned.
                        callId = JsonConvert.DeserializeObject<int>(jsonResult);
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error("GetConnectedCallId:" + ex.ToString());
            }


            return callId;
        }

        /// <summary>
        /// Gets the latest connected Call ID by it's extension number.
        /// </summary>
        /// <param name="ext"> Extension number</param>
        /// <param name="filterByStatus"> How to filter the result by status</param>
        /// <returns>Connected ID (legId)</returns>
        public async Task<int> GetConnectedId(string ext, ConnectionStatus filterByStatus = ConnectionStatus.Everywhere)
        {
            // As with GetConnectedCallId, 0 also stands for a failed request.
            int id = 0;

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // No cloneDepth is sent here, only the extension and status pair.
                    string para = BuildJsonParameterList(new List<string> { "ext", ext, "filterByStatus", filterByStatus.ToString() });

                    string path = "GetConnectedId/" + para;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        id = JsonConvert.DeserializeObject<int>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetConnectedId:" + ex.ToString());
            }

            return id;
        }

        /// <summary>
        /// Returns the Queue's ActiveConnection object(s).
        /// </summary>
        /// <returns>List<ActiveConnection></returns>
        public async Task<List<ActiveConnection>> GetActiveConnectionsByQueue()
        {
            // The empty list is returned unless a successful body is deserialized.
            List<ActiveConnection> activeCon = new List<ActiveConnection>();

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // No filter, depth or queue number is sent; the path is only the endpoint name
                    // with a trailing slash.
                    string path = "GetActiveConnectionsByQueue/";
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        activeCon = JsonConvert.DeserializeObject<List<ActiveConnection>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetActiveConnectionsByQueue:" + ex.ToString());
            }

            return activeCon;
        }

        /// <summary>
        /// Gets questue active connections count
        /// </summary>
        /// <param name="queueNumber"></param>
        /// <returns>(int) number of active connections</returns>
        public async Task<int> GetQueueActiveConnectionsCount(string queueNumber)
        {
            // A count of 0 is returned for an empty queue as well as for any failure.
            int queueCallsCount = 0;

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // The queue number is appended as a raw path segment, not through
                    // BuildJsonParameterList. Queue "800" gives
                    // GetQueueActiveConnectionsCount/800, and a null queueNumber concatenates as
                    // empty, leaving only the endpoint name and slash.
                    string path = "GetQueueActiveConnectionsCount/" + queueNumber;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        queueCallsCount = JsonConvert.DeserializeObject<int>(jsonResult);
                    }

                }

            }
            catch (Exception ex)
            {
                // Errors here are logged under the GetActiveConnectionsByQueue label rather than
                // this method's own name, so search the log for that label.
                _log.Error("GetActiveConnectionsByQueue:" + ex.ToString());
            }


            return queueCallsCount;
        }

        /// <summary>
        /// Fetches a path from the server with no parameters. The body is parsed as a JSON string,
        /// which removes its surrounding quotes and escape sequences, and string.Empty is the
        /// fallback.
        /// </summary>
        public async Task<string> GetRecordingRootPath()
        {
            string success = string.Empty;

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "GetRecordingRootPath/";
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // A JSON null body yields null here rather than the empty string.
                        success = JsonConvert.DeserializeObject<string>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetRecordingRootPath:" + ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// Fetches the voicemail path with the same JSON-string parsing and empty-string fallback
        /// as GetRecordingRootPath.
        /// </summary>
        public async Task<string> GetVoicemailRootPath()
        {
            string success = string.Empty;

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "GetVoicemailRootPath/";
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        success = JsonConvert.DeserializeObject<string>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetVoicemailRootPath:" + ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// Fetches another server path in the same way: parameterless GET, JSON-string parsing, and
        /// string.Empty on any failure.
        /// </summary>
        public async Task<string> GetSelfIdRootPath()
        {
            string success = string.Empty;

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "GetSelfIdRootPath/";
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        success = JsonConvert.DeserializeObject<string>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetSelfIdRootPath:" + ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// Returns the response body as raw text without JSON parsing, unlike the three path
        /// getters above. If the server sends a JSON string, its quotes and escape sequences stay
        /// in the result.
        /// </summary>
        public async Task<string> GetCFDVoiceAppRootPath()
        {
            string success = string.Empty;

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "GetCFDVoiceAppRootPath/";
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        success = await response.Content.ReadAsStringAsync();
                        // Calling ToString on a string returns that same string, so this line
                        // leaves the value exactly as read.
                        success = success.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetCFDVoiceAppRootPath:" + ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// Gets prompts path accesable from the relay machine.
        /// </summary>
        /// <returns>prompts path as string</returns>
        public async Task<string> GetPromptsPath()
        {
            // On any failure the empty string is returned, which a caller cannot tell apart from
            // an empty path sent by the server.
            string success = string.Empty;

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "GetPromptsPath/";
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        // The raw body is used again, as in GetCFDVoiceAppRootPath, so any JSON
                        // quoting the server adds stays in the returned path.
                        success = await response.Content.ReadAsStringAsync();
                        success = success.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetPromptsPath:" + ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// Get the cdr path from TCX Server
        /// </summary>
        /// <returns>path to cdr files as string</returns>
        public async Task<string> GetCdrPath()
        {
            // A successful response replaces this with the decoded body; otherwise it stays empty.
            string success = string.Empty; ;

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "GetCdrPath/";
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // Decoded as a JSON string, unlike GetPromptsPath, so quotes and escapes
                        // are removed.
                        success = JsonConvert.DeserializeObject<string>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetCdrPath:" + ex.ToString());
            }


            return success;
        }

        /// <summary>
        /// Set the cdr path to TCX Server
        /// </summary>
        /// <returns>Success</returns>
        public async Task<bool> SetCdrSettings()
        {
            // false covers both a server answer of false and every failure path.
            bool status = false;

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // Although the method changes server settings, it sends a parameterless GET.
                    // Nothing is passed from the client, so what gets applied is decided entirely
                    // by the server.
                    string path = "SetCdrSettings/";
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // The body must be JSON true or false; other content throws, is logged,
                        // and the method returns false.
                        status = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("SetCdrSettings:" + ex.ToString());
            }

            return status;
        }

        /// <summary>
        /// Get the BRIVOLIA bin path to TCX Call Control/Tools
        /// </summary>
        /// <returns>string</returns>
        public async Task<string> Get3cxBinPath()
        {
            // The empty string is the fallback when the token check, status code or parsing fails.
            string success = string.Empty;

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // The body is parsed as a JSON string, as with GetRecordingRootPath.
                    string path = "Get3cxBinPath/";
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        success = JsonConvert.DeserializeObject<string>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get3cxBinPath:" + ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// Answers ringing call for the extension
        /// </summary>
        /// <param name="agentExtension">Agent extension number</param>
        /// <returns>bool</returns>
        public async Task<bool> AnswerCall(string agentExtension)
        {
            // A false result covers both an answer the server declined and any failed request.
            bool success = false;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // The extension goes in as a raw path segment without escaping; "101" gives
                    // AnswerCall/101.
                    string path = "AnswerCall/" + agentExtension;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        success = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("AnswerCall:" + ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// Get the current user status. This include Users forwarding status and DND status.
        /// </summary>
        /// <param name="agentExtension">Agent extension number</param>
        /// <returns>User status as string</returns>
        public async Task<string> GetCurrentUserStatus(string agentExtension)
        {
            // The empty string is returned when the status could not be fetched.
            string success = string.Empty;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "GetCurrentUserStatus/" + agentExtension;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // Whatever status text the server sends is returned after JSON string
                        // decoding. Its forwarding and DND content is left for callers to
                        // interpret.
                        success = JsonConvert.DeserializeObject<string>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetCurrentUserStatus:" + ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// Makes an call with agents extension number
        /// </summary>
        /// <param name="dn_from">Extension number (if listening agents extension number)</param>
        /// <param name="number_to">Outbound extension / number</param>
        /// <returns>bool</returns>
        public async Task<bool> MakeCall(string dn_from, string number_to)
        {
            // false is returned if the call could not be requested as well as when the server
            // reports failure.
            bool success = false;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // MakeCall, MakeCall2 and MakeCall3 build the same dn_from and number_to pairs
                    // in the same order. MakeCall3 adds a third pair.
                    string para = BuildJsonParameterList(new List<string> { "dn_from", dn_from, "number_to", number_to });

                    string path = "MakeCall/" + para;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        success = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("MakeCall:" + ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// MakeCall() but uses System preparation timeout to match the dned request.
        /// </summary>
        /// <param name="dn_from">Extension number (if listening agents extension number)</param>
        /// <param name="number_to">Outbound extension / number</param>
        /// <returns></returns>
        public async Task<bool> MakeCall2(string dn_from, string number_to)
        {
            bool success = false;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string para = BuildJsonParameterList(new List<string> { "dn_from", dn_from, "number_to", number_to });

                    // The parameters are identical to MakeCall; only the endpoint name differs, so
                    // any difference in timing behavior lies in the server endpoint.
                    string path = "MakeCall2/" + para;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        success = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("MakeCall2:" + ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// A third call variant that also sends a phone value after dn_from and number_to. It
        /// returns the server's bool, or false on any failure.
        /// </summary>
        public async Task<bool> MakeCall3(string dn_from, string number_to, string phone)
        {
            bool success = false;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string para = BuildJsonParameterList(new List<string> { "dn_from", dn_from, "number_to", number_to, "phone", phone });

                    string path = "MakeCall3/" + para;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        success = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("MakeCall3:" + ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// Make a call and playfile to receiving end
        /// </summary>
        /// <param name="phoneNumber">Receiving phone number</param>
        /// <param name="wavFile">Prompt (wav|wave) with full path</param>
        /// <returns>bool</returns>
        public async Task<bool> MakeCallPlayFile(string phoneNumber, string wavFile)
        {
            // Stays false unless the server answers with JSON true.
            bool success = false;

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // Only wavFile goes through EncodeBase64UTF8; phoneNumber is sent as given.
                    // The parameter is reassigned, so after this line wavFile holds the encoded
                    // form, not the original path.
                    wavFile = EncodeBase64UTF8(wavFile);

                    string para = BuildJsonParameterList(new List<string> { "phoneNumber", phoneNumber, "wavFile", wavFile });

                    string path = "MakeCallPlayFile/" + para;

                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // The server's bool is the only signal of whether the call and playback
                        // request was accepted.
                        success = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }

                }
            }
            catch (Exception ex)
            {
                _log.Error("MakeCallPlayFile: " + ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// Drops the call using the callId
        /// </summary>
        /// <param name="callId">Call id of the connection</param>
        /// <param name="extNumber">Extension number (to check for valid access)</param>
        /// <returns>bool</returns>
        public async Task<bool> DropCall(int callId, string extNumber)
        {
            // false also results from a failed token check or a non-success status.
            bool success = false;

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // callId is sent as decimal text together with the extension; callId 42 and
                    // extension "101" become the pairs callId/42 and extNumber/101.
                    string para = BuildJsonParameterList(new List<string> { "callId", callId.ToString(), "extNumber", extNumber });

                    string path = "DropCall/" + para;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        success = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("DropCall" + ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// Drops the call using the extension number as associated to GetConnectedCallId()
        /// </summary>
        /// <param name="extNumber">Extension number</param>
        /// <param name="filterStatus">Filters call by connection status</param>
        /// <returns>bool</returns>
        public async Task<bool> DropCall2(string extNumber, ConnectionStatus filterStatus)
        {
            // false is the fallback for every failure path.
            bool success = false;

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // The status goes under the key filterStatus, not the filterByStatus key used
                    // by the lookup methods.
                    string para = BuildJsonParameterList(new List<string> { "extNumber", extNumber, "filterStatus", filterStatus.ToString() });

                    string path = "DropCall2/" + para;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        success = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("DropCall2" + ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// Drop a connection using the full ActiveConnection.
        /// WARNING: IF YOU USE SHARK SUBSCRIPTION RESTART THE SHARK SERVICE AFTER USING THIS API
        /// </summary>
        /// <param name="ac">BRIVOLIA ActiveConnection object</param>
        /// <returns></returns>
        public async Task<bool> DropCall3(ActiveConnection ac)
        {
            // false is returned unless the server answers true.
            bool success = false;

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {

                    // Json.NET serializes the whole ActiveConnection with default settings, and
                    // the JSON text is passed through EncodeBase64UTF8. It is sent as one value
                    // under "ac", so the entire object travels in the GET path and a large
                    // connection makes a long URL.
                    string acString = JsonConvert.SerializeObject(ac);
                    acString = EncodeBase64UTF8(acString);

                    string para = BuildJsonParameterList(new List<string> { "ac", acString });

                    string path = "DropCall3/" + para;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        success = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("DropCall3" + ex.ToString());
            }

            return success;
        }


        /// <summary>
        /// Drops the call using the extension number
        /// </summary>
        /// <param name="extNumber">Extension number</param>
        /// <param name="toNumber">if number is set, the call will be replaced with a connection to this number</param>
        /// <returns>bool</returns>
        public async Task<bool> DropCallWithExtension(string extNumber, string toNumber = null)
        {
            // false is returned on any failure.
            bool success = false;

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path;
                    // A null or empty toNumber only drops the call. Extension "101" alone gives
                    // DropCallWithExtension/101, while target "200" gives
                    // DropCallWithExtension/101/200, and both values are raw, unescaped segments.
                    if (string.IsNullOrEmpty(toNumber))
                        path = "DropCallWithExtension/" + extNumber;
                    else
                        path = "DropCallWithExtension/" + extNumber + "/" + toNumber;

                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        success = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("DropCallWithExtension " + ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// Replace an external calls setup
        /// </summary>
        /// <param name="externalNumber">external phone number</param>
        /// <param name="toNumber">Replaces the external party with this number </param>
        /// <param name="dnNumber">Extension number (for acces purpose)</param>
        /// <returns>bool</returns>
        public async Task<bool> ReplaceExternalParty(string externalNumber, string toNumber, string dnNumber)
        {
            // false covers a refusal from the server and any failed request.
            bool success = false;

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // Three pairs are sent in the order externalNumber, toNumber, dnNumber.
                    // dnNumber is the extension the server checks for access.
                    string para = BuildJsonParameterList(new List<string> { "externalNumber", externalNumber, "toNumber", toNumber, "dnNumber", dnNumber });

                    string path = "ReplaceExternalParty/" + para;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        success = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("ReplaceExternalParty" + ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// Transfers the extension with remaining calls of the specific extension number to a target extension number.
        /// </summary>
        /// <param name="ext">Extension number whos calls will be transferred</param>
        /// <param name="toNumber">Transfer target number</param>
        /// <param name="filterStatus">Filters call by connection status</param>
        /// <returns>bool</returns>
        public async Task<bool> TransferCall(string ext, string toNumber, ConnectionStatus filterStatus)
        {
            // false is returned unless the server confirms the transfer.
            bool success = false;

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // The extension, target and status are sent as pairs, using the filterStatus
                    // key as in DropCall2, with the status as its member name.
                    string para = BuildJsonParameterList(new List<string> { "ext", ext, "toNumber", toNumber, "filterStatus", filterStatus.ToString() });

                    string path = "TransferCall/" + para;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // The server's bool is returned as is; no check is made here that the
                        // extension's calls actually moved.
                        success = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("TransferCall" + ex.ToString());
            }

            return success;
        }
    }
}

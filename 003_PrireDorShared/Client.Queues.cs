/*
 * Wraps a remote telephony REST service for call control (transfer, barge-in, listen, whisper),
 * queue and skill-group administration, IVR setup and transcription, with one async method per
 * remote action. Every method first awaits RefreshToken and skips its request when the returned
 * text equals "unauthorized" in any letter case. Most then build a relative route from the action
 * name plus either one raw value or the string BuildJsonParameterList makes from alternating names
 * and values, and send it through the shared restClient. Methods that return data deserialize the
 * body only on a success status; otherwise, and whenever an exception is caught and written to
 * _log, they return the default they started with. So a refused token, an HTTP failure and a
 * genuine false or empty answer all look the same to a caller.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using PrireDor.Models;
using PrireDor.Models.Table;
using PrireDor.Models.TcxClones;
using PrireDor.Shared;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace PrireDor.Shared
{
    public partial class Client
    {
        #region PBX.TransferCall2 - Single Step

        #region Transfer Call 2

        /// <summary>
        /// Asks the service to transfer the call at extNumber to toNumber. It returns true only
        /// when the request succeeds and the body reads as true, so false covers a refused token,
        /// an HTTP error and an exception alike.
        /// </summary>
        public async Task<bool> TransferCall2(string extNumber, string toNumber)
        {
            // Stays false unless a success response is read, which makes it the result of every
            // early exit.
            bool success = false;

            try
            {
                var jwtResponse = await RefreshToken(); //JWT expires after a set period.  Else we'd get 401 Unauthorized    
                // RefreshToken's result is compared as text after lowercasing, so "UNAUTHORIZED"
                // or "Unauthorized" also skips the request and returns false; any other value lets
                // the call proceed.
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // Names and values alternate in this list, so each name must sit directly
                    // before its value; here the pairs are extNumber and toNumber.
                    var json = BuildJsonParameterList(new List<string> { "extNumber", extNumber, "toNumber", toNumber });

                    // The parameter string is appended to the route itself rather than sent as a
                    // body, so the whole request travels in the URL of a GET.
                    var path = "TransferCall2/" + json;
                    // The relative route resolves against restClient's base address; restClient is
                    // the same instance every method in this class uses.
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    // Any non-success status leaves success false, and nothing is logged for it.
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // Newtonsoft reads the body as a JSON boolean, so a body of true gives
                        // true; a body that cannot be read as a boolean throws into the catch
                        // below and leaves success false.
                        success = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                // The method name prefix is the only part of this log entry that identifies the
                // failing call; the exception is swallowed, so callers only see false.
                _log.Error("TransferCall2" + ex.ToString());
            }



            return success;
        }
        #endregion

        #region Transfer Call 3
        // Transfer the caller from one extension to another by calling the Service 
        public async Task<bool> TransferCall3(string extNumber, string toNumber)
        {
            // The client side is identical to TransferCall2 apart from the route name
            // TransferCall3 and the log prefix, so any difference in behaviour comes from the
            // service endpoint.
            bool success = false;

            try
            {
                var jwtResponse = await RefreshToken(); //JWT expires after a set period.  Else we'd get 401 Unauthorized    
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var json = BuildJsonParameterList(new List<string> { "extNumber", extNumber, "toNumber", toNumber });

                    var path = "TransferCall3/" + json;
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
                _log.Error("TransferCall3" + ex.ToString());
            }

            return success;
        }
        #endregion
        #endregion


        #region Transfer Call By Call ID

        // Transfer a specific call based on ConnectionStatus filter and callID
        public async Task<bool> TransferCallByCallID(string ext, string toNumber, ConnectionStatus filterStatus, int callID)
        {
            // Same false-on-any-failure rule as the other transfer methods; the extra filterStatus
            // and callID let the service pick one specific call.
            bool success = false;

            try
            {
                var jwtResponse = await RefreshToken(); //JWT expires after a set period.  Else we'd get 401 Unauthorized    
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // filterStatus is sent as its enum member name through ToString, and callID as
                    // its decimal text, so 42 becomes "42". When editing these four pairs, keep
                    // each value directly after its name.
                    var json = BuildJsonParameterList(new List<string> { "ext", ext, "toNumber", toNumber, "filterStatus", filterStatus.ToString(), "callID", Convert.ToString(callID) });

                    var path = "TransferCallByCallID/" + json;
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
                _log.Error("TransferCallByCallID" + ex.ToString());
            }

            return success;
        }
        #endregion

        #region Barge In

        // BargeIn Call 
        public async Task<bool> BargeInCall(string bargeInWithExt, string activeCallExt)
        {
            // Like the transfer calls, this is a GET that carries both extensions in the route;
            // the result is true only for a success status with a true body.
            bool success = false;

            try
            {
                var jwtResponse = await RefreshToken(); //JWT expires after a set period.  Else we'd get 401 Unauthorized    
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var json = BuildJsonParameterList(new List<string> { "bargeInWithExt", bargeInWithExt, "activeCallExt", activeCallExt });

                    var path = "BargeInCall/" + json;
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
                _log.Error("BargeInCall" + ex.ToString());
            }

            return success;
        }
        #endregion

        #region AudioBargeIn + GetLanvoLixAIVoiceExtension
        /// <summary>
        /// Unlike the route-parameter methods, this one POSTs a JSON body, so the four values are
        /// not placed in the URL and the route is the fixed name AudioBargeIn.
        /// </summary>
        public async Task<bool> AudioBargeIn(string bargeInWithExt, string activeCallExt, string historyId, string audioFilePath)
        {
            bool success = false;

            try
            {
                // The token gate still applies, so a refused token means no post and a false
                // result.
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // The anonymous object's property names become the JSON field names sent to
                    // the service, so renaming them changes the request the service receives.
                    var req = new
                    {
                        bargeInWithExt = bargeInWithExt,
                        activeCallExt = activeCallExt,
                        historyId = historyId,
                        audioFilePath = audioFilePath
                    };

                    var path = "AudioBargeIn";
                    // PostAsJsonAsync serializes with System.Text.Json, while the reply is read
                    // below with Newtonsoft, so the two directions use different serializers.
                    var response = await restClient.PostAsJsonAsync(path, req);

                    if (response.IsSuccessStatusCode)
                    {
                        var json = await response.Content.ReadAsStringAsync();
                        var result = Newtonsoft.Json.JsonConvert.DeserializeObject<BargeInResponse>(json);

                        // Success means the reply's Message equals "Queued" ignoring case, so
                        // "queued" gives true and "Started" gives false. A null result or a null
                        // Message makes the comparison null, and == true turns that into false.
                        success = result?.Message?.Equals("Queued", StringComparison.OrdinalIgnoreCase) == true;
                    }
                    else
                    {
                        // Non-success responses are logged with their status code and body here,
                        // unlike most methods in this class, which drop them silently.
                        var body = await response.Content.ReadAsStringAsync();
                        _log.Error($"AudioBargeIn failed: {response.StatusCode} - {body}");
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error($"AudioBargeIn error: {ex}");
            }

            return success;
        }


        /// <summary>
        /// Returns the extension text the service reports, or an empty string when the token is
        /// refused, the status is not a success or an exception occurs.
        /// </summary>
        public async Task<string> GetLanvoLixAIVoiceExtension()
        {
            string extension = string.Empty;

            try
            {
                var jwtResponse = await RefreshToken(); //JWT expires after a set period.  Else we'd get 401 Unauthorized    
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var path = "GetLanvoLixAIVoiceExtension";
                    var response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode)
                    {
                        var json = await response.Content.ReadAsStringAsync();
                        // The reply is read as ApiResponse<object>, and only its Echo member is
                        // used. If the body is the JSON literal null, voipResult is null, the next
                        // line throws into the catch, and the empty string is returned.
                        var voipResult = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<object>>(json);
                        // Convert.ToString renders whatever Echo holds as text; a JSON number 1234
                        // read by Newtonsoft becomes "1234", and a null Echo becomes an empty
                        // string.
                        extension = System.Convert.ToString(voipResult.Echo);
                    }
                    else
                    {
                        var body = await response.Content.ReadAsStringAsync();
                        // A failed status is logged as a warning, while a thrown exception below
                        // is logged as an error.
                        _log.Warning($"GetLanvoLixAIVoiceExtension failed: {response.StatusCode} - {body}");
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error($"GetLanvoLixAIVoiceExtension error: {ex}");
            }

            // An empty string is the single signal for a refused token, a failed status, a null
            // Echo or an exception.
            return extension;
        }
        #endregion

        #region Listen
        // Listen to caller 
        public async Task<bool> Listen2(int callId, string extNumber)
        {
            bool success = false;

            try
            {
                var jwtResponse = await RefreshToken(); //JWT expires after a set period.  Else we'd get 401 Unauthorized    
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // callId is converted to its decimal text because the name/value list holds
                    // only strings.
                    var json = BuildJsonParameterList(new List<string> { "callId", callId.ToString(), "extNumber", extNumber });

                    var path = "Listen2/" + json;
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
                // No method name is prefixed here, unlike the transfer methods, so the log shows
                // only the exception text.
                _log.Error(ex.ToString());
            }

            return success;
        }
        #endregion

        #region Whisper

        public async Task<bool> WhisperTo2(string extNumber, string whisperTo)
        {
            bool success = false;

            try
            {
                var jwtResponse = await RefreshToken(); //JWT expires after a set period.  Else we'd get 401 Unauthorized    
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // The pairs are extNumber then whisperTo. As with the other call-control
                    // methods, the result is true only when the service answers with a success
                    // status and a true body.
                    var json = BuildJsonParameterList(new List<string> { "extNumber", extNumber, "whisperTo", whisperTo });

                    var path = "WhisperTo2/" + json;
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
                _log.Error(ex.ToString());
            }

            return success;
        }
        #endregion


        #region Queue Related Stuff

        #region GetAgent LoggedIntoQueue

        public async Task<bool> IsExtensionLoggedIntoQueue(string extNumber, string queueNumber)
        {
            // False is also the result of every failure path, so false does not by itself mean the
            // extension is outside the queue.
            bool result = false;

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var json = BuildJsonParameterList(new List<string> { "extNumber", extNumber, "queueNumber", queueNumber });
                    var path = "IsExtensionLoggedIntoQueue/" + json;

                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // Convert.ToBoolean parses the raw body text without regard to case and
                        // ignores surrounding whitespace, so true and True both give true. A
                        // quoted JSON string such as "true" keeps its quotes, fails to parse,
                        // throws FormatException and leaves the result false.
                        result = Convert.ToBoolean(jsonResult);
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
            }

            return result;
        }

        #endregion

        #region GetQueueMembers


        // Get a list of members of queues
        public async Task<List<DN>> GetQueueMembers(string extensionNumber)
        {
            // Starts as an empty list, so a refused token or a failed request returns an empty
            // list rather than null.
            var dnList = new List<DN>();

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // Only one value is needed, so it is appended raw to the route instead of
                    // going through BuildJsonParameterList.
                    var path = "GetQueueMembers/" + extensionNumber;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // If the body is the JSON literal null, Newtonsoft returns null and that
                        // replaces the empty list, so callers can still receive null.
                        dnList = JsonConvert.DeserializeObject<List<DN>>(jsonResult);
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
            }

            return dnList;

        }
        #endregion

        #region GetQueues


        // Get a list of all queues
        public async Task<List<Queue>> GetQueues(int cloneDepth)
        {
            var queueList = new List<Queue>();

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // cloneDepth is formatted straight into the route, so cloneDepth 2 requests
                    // GetQueues/2.
                    var path = string.Format("GetQueues/{0}", cloneDepth);
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        queueList = JsonConvert.DeserializeObject<List<Queue>>(jsonResult);
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
            }

            return queueList;

        }


        // Get a list of all queues
        public async Task<List<Queue>> GetQueues2(int cloneDepth)
        {
            // Identical to GetQueues except for the GetQueues2 route and its own empty-list
            // fallback.
            var queueList = new List<Queue>();

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var path = string.Format("GetQueues2/{0}", cloneDepth);
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        queueList = JsonConvert.DeserializeObject<List<Queue>>(jsonResult);
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
            }

            return queueList;

        }
        #endregion


        #region GetQueuesMinimalInfo
        public async Task<List<Queue>> GetQueuesMinimalInfo(int cloneDepth)
        {
            var queueList = new List<Queue>();

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // The reply is still deserialized into full Queue objects, so any members the
                    // service leaves out keep their default values.
                    var path = string.Format("GetQueuesMinimalInfo/{0}", cloneDepth);
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        queueList = JsonConvert.DeserializeObject<List<Queue>>(jsonResult);
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
            }

            return queueList;

        }
        #endregion


        #region GetQueuesLoggedInto
        // Get a list of the Queues the Extension is logged into
        public async Task<string> GetQueuesLoggedInto(string extension)
        {
            // The result is a single string rather than a list, and an empty string doubles as the
            // failure value.
            var loggedInQueueList = String.Empty;

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var path = "GetQueuesLoggedInto/" + extension;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // The reply is read as one JSON string, and how several queues are laid
                        // out inside it is decided by the service.
                        loggedInQueueList = JsonConvert.DeserializeObject<string>(jsonResult);
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
            }

            return loggedInQueueList;

        }


        // Get a list of the Queues for the agent's extension
        public async Task<List<queuedetails>> GetQueuesByAgentDN(string extension)
        {
            var loggedInQueueList = new List<queuedetails>();

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // Unlike GetQueuesLoggedInto, this route returns structured queuedetails
                    // entries. On success their list replaces the empty default.
                    var path = "GetQueuesByAgentDN/" + extension;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        loggedInQueueList = JsonConvert.DeserializeObject<List<queuedetails>>(jsonResult);
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
            }

            return loggedInQueueList;
        }
        #endregion

        #region SkillGroups
        public async Task<string> GetSkillGroupByQueueAgent(string queueNumber, string extNumber)
        {
            string queuesList = String.Empty;

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // The pairs are queueNumber then extNumber, the same two keys
                    // SetSkillGroupByQueueAgent sends, so one agent's skill group is read and
                    // written with matching parameters.
                    var json = BuildJsonParameterList(new List<string> { "queueNumber", queueNumber, "extNumber", extNumber });
                    var path = "GetSkillGroupByQueueAgent/" + json;

                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        queuesList = JsonConvert.DeserializeObject<string>(jsonResult);
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
            }

            return queuesList;

        }
        /// <summary>
        /// When skillGroup is omitted, the agent is set to skill group "1".
        /// </summary>
        public async Task SetSkillGroupByQueueAgent(string queueNumber, string extNumber, string skillGroup = "1")
        {
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var json = BuildJsonParameterList(new List<string> { "queueNumber", queueNumber, "extNumber", extNumber, "skillGroup", skillGroup });
                    var path = "SetSkillGroupByQueueAgent/" + json;

                    // The parameter string is sent twice, in the route and as a plain-text PATCH
                    // body. The response is discarded, so failures reach no one except through the
                    // exception log.
                    HttpResponseMessage response = await restClient.PatchAsync(path, new StringContent(json));
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
            }

        }
        #endregion

        public async Task<Queue> GetQueueExtension(string queueNumber, int cloneDepth)
        {
            // A fresh Queue is the fallback, so failure returns an object with default members
            // rather than null, except when the body itself is the JSON literal null.
            var queue = new Queue();

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // cloneDepth goes into the list as text, so 3 becomes "3", after queueNumber.
                    var json = BuildJsonParameterList(new List<string> { "queueNumber", queueNumber, "cloneDepth", cloneDepth.ToString() });
                    var path = "GetQueueExtension/" + json;

                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        queue = JsonConvert.DeserializeObject<Queue>(jsonResult); ;
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
            }

            return queue;

        }

        /// <summary>
        /// When skillGroup is omitted, null is placed in the name/value list as its value.
        /// </summary>
        public async Task AddMemberToQueue2(string queueNumber, string extension, string skillGroup = null)
        {
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var json = BuildJsonParameterList(new List<string> { "queueNumber", queueNumber, "extension", extension, "skillGroup", skillGroup });

                    var path = "AddMemberToQueue2/" + json;
                    // The membership change is issued as a GET, and the response is not inspected,
                    // so the method returns normally whether or not the service accepted it.
                    HttpResponseMessage response = await restClient.GetAsync(path);
                }

            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
            }

            return;

        }

        public async Task<bool> AddAgentToQueue(string queueNumber, string agentDN, string skillGroup)
        {
            bool success = false;

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // Unlike AddMemberToQueue2, the member is sent under the name agentDN and the
                    // boolean reply is read, so this variant reports a result to the caller.
                    var json = BuildJsonParameterList(new List<string> { "queueNumber", queueNumber, "agentDN", agentDN, "skillGroup", skillGroup });

                    var path = "AddAgentToQueue/" + json;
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
                _log.Error(ex.ToString());
            }

            return success;
        }

        public async Task RemoveMemberFromQueue2(string queueNumber, string extension)
        {
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // The extension argument is sent under the name agentDN, while
                    // RemoveMemberFromQueue sends it as extension, so the two routes receive
                    // different parameter names.
                    var json = BuildJsonParameterList(new List<string> { "queueNumber", queueNumber, "agentDN", extension});

                    var path = "RemoveMemberFromQueue2/" + json;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                }

            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
            }

            return;

        }


        // Get a list of the Available Agents in a Queue
        public async Task<List<QueueAgent>> GetAvailableAgentsByQueue(string queueNumber, int cloneDepth)
        {
            // Empty-list fallback; as with the other list methods, a JSON null body replaces it
            // with null.
            var queueAgents = new List<QueueAgent>();

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // queueNumber and cloneDepth travel as text pairs, with cloneDepth converted
                    // by ToString, so 1 becomes "1".
                    var json = BuildJsonParameterList(new List<string> { "queueNumber", queueNumber, "cloneDepth", cloneDepth.ToString() });

                    var path = "GetAvailableAgentsByQueue/" + json;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        queueAgents = JsonConvert.DeserializeObject<List<QueueAgent>>(jsonResult);
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
            }

            return queueAgents;

        }


        public async Task<bool> LogIntoQueue(string extension, string logIntoTheseQueue)
        {
            bool success = false;

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // logIntoTheseQueue is passed through as one string, so several queues must
                    // already be packed into it in whatever form the service reads.
                    var json = BuildJsonParameterList(new List<string> { "extension", extension, "logIntoTheseQueue", logIntoTheseQueue });

                    var path = "LogIntoQueue/" + json;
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
                _log.Error(ex.ToString());
            }

            return success;
        }

        public async Task<bool> LogOutOfQueue(string extension, string logOutTheseQueue)
        {
            bool success = false;

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // This mirrors LogIntoQueue under the name logOutTheseQueue, and the result is
                    // true only for a success status with a true body.
                    var json = BuildJsonParameterList(new List<string> { "extension", extension, "logOutTheseQueue", logOutTheseQueue });

                    var path = "LogOutOfQueue/" + json;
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
                _log.Error(ex.ToString());
            }

            return success;
        }

        public async Task AddMemberToQueue(string queueNumber, string extension)
        {
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var json = BuildJsonParameterList(new List<string> { "queueNumber", queueNumber, "extension", extension });

                    // Counterpart of AddMemberToQueue2 without a skill group; like it, the
                    // response is ignored and only exceptions are logged.
                    var path = "AddMemberToQueue/" + json;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                }

            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
            }

            return;

        }

        public async Task RemoveMemberFromQueue(string queueNumber, string extension)
        {
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var json = BuildJsonParameterList(new List<string> { "queueNumber", queueNumber, "extension", extension });

                    // This sends the member under the name extension, and the GET response is
                    // discarded as in AddMemberToQueue.
                    var path = "RemoveMemberFromQueue/" + json;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                }

            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
            }

            return;

        }


        public async Task<bool> SetQueueStatus(string action, string agent, string queue)
        {
            bool success = false;

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // The list order differs from the argument order: action, then queue under the
                    // name queueNumber, then agent. Keep each value directly after its name when
                    // editing.
                    var json = BuildJsonParameterList(new List<string> { "action", action, "queueNumber", queue, "agent", agent });
                    var path = "SetQueueStatus/" + json;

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
                _log.Error("SetQueueStatus" + ex.ToString());
            }

            return success;
        }

        // Create queue
        public async Task<string> CreateQueue(string queueName, string queueNumber = "")
        {
            // Holds the queue number the service returns. It stays empty on any failure, so an
            // empty result means no number came back.
            string queueNum = string.Empty;

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // The free-text queue name goes through EncodeBase64UTF8 before joining the
                    // list, while queueNumber is sent as is; the empty default queueNumber is
                    // still sent as a pair.
                    string encodedString = EncodeBase64UTF8(queueName);
                    var json = BuildJsonParameterList(new List<string> { "queueName", encodedString, "queueNumber", queueNumber });

                    var path = "CreateQueue/" + json;
                    // This is a POST with the parameter string in both the route and the body, and
                    // the reply is read as a single JSON string holding the queue number.
                    HttpResponseMessage response = await restClient.PostAsync(path, new StringContent(json));
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        queueNum = JsonConvert.DeserializeObject<string>(jsonResult);
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
            }

            return queueNum;
        }

        public async Task<bool> SetQueueIntro(string queueNumber, string audioFilePrompt)
        {
            // isUpdated stays false unless the service answers with a success status and a true
            // body.
            bool isUpdated = false;

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // Only the prompt file is encoded, in the same way as the queue name in
                    // CreateQueue, and queueNumber goes raw.
                    string encodedString = EncodeBase64UTF8(audioFilePrompt);
                    var json = BuildJsonParameterList(new List<string> { "queueNumber", queueNumber, "audioFilePrompt", encodedString });

                    var path = "SetQueueIntro/" + json;
                    // Like SetSkillGroupByQueueAgent, this PATCH repeats the parameter string as a
                    // plain-text body, but here the boolean reply is read.
                    HttpResponseMessage response = await restClient.PatchAsync(path, new StringContent(json));

                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        isUpdated = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
            }

            return isUpdated;
        }

        public async Task<bool> SetQueueFallbackDestination(string queueNumber, string fallbackExtension)
        {
            bool isUpdated = false;

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // Neither value is encoded; the fallback extension is sent raw next to
                    // queueNumber, and the same PATCH-and-boolean pattern as SetQueueIntro
                    // follows.
                    var json = BuildJsonParameterList(new List<string> { "queueNumber", queueNumber, "fallbackExtension", fallbackExtension });

                    var path = "SetQueueFallbackDestination/" + json;
                    HttpResponseMessage response = await restClient.PatchAsync(path, new StringContent(json));

                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        isUpdated = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
            }

            return isUpdated;
        }

        // Delete queue
        public async Task DeleteQueue(string queueNumber)
        {
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // Deletion is a GET on DeleteQueue/ plus the raw queue number. The response is
                    // ignored, so the caller gets no indication of whether the queue was removed.
                    var path = "DeleteQueue/" + queueNumber;

                    HttpResponseMessage response = await restClient.GetAsync(path);
                }

            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
            }
        }
        #endregion

        public async Task<IVR> CreateIVR(string ivrName, string ivrNumber = "", string ivrPromptFile = "", 
            string ivrForwardType = "", string ivrTimeoutForwardDn = "", string ivrTimeout = "")
        {
            // The default IVR is returned on any failure, so callers get a non-null object unless
            // the body is the JSON literal null.
            IVR ivr = new IVR();

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // The name and prompt file are encoded with EncodeBase64UTF8, while the
                    // number, forward type, timeout destination and timeout stay raw; each
                    // optional value defaults to an empty string that is still sent as a pair.
                    string encodedIvrName = EncodeBase64UTF8(ivrName);
                    string encodedIvrPromptFile = EncodeBase64UTF8(ivrPromptFile);
                    var json = BuildJsonParameterList(new List<string> {
                        "ivrName", encodedIvrName, "ivrNumber", ivrNumber, "ivrPromptFile", encodedIvrPromptFile,
                        "ivrForwardType",ivrForwardType, "ivrTimeoutForwardDn", ivrTimeoutForwardDn, "ivrTimeout",ivrTimeout });

                    // GetIVR uses the same IVR/ route, and the verb separates creation here (POST)
                    // from lookup (GET).
                    var path = "IVR/" + json;
                    HttpResponseMessage response = await restClient.PostAsync(path, new StringContent(json));
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        ivr = JsonConvert.DeserializeObject<IVR>(jsonResult);
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
            }

            return ivr;
        }


        public async Task<IVR> GetIVR(string ivrNumber)
        {
            IVR ivr = new IVR();

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // The IVR number is appended raw to the IVR/ route without a parameter list,
                    // and the default IVR is returned if the lookup fails.
                    var path = "IVR/" + ivrNumber;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        ivr = JsonConvert.DeserializeObject<IVR>(jsonResult);
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
            }

            return ivr;
        }

        #region Transcription

        public async Task<bool> EnableTranscriptionProduct()
        {
            bool success = false;

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // No parameters are sent; the route ends in a slash, and the answer is a
                    // boolean.
                    var path = "EnableTranscriptionProduct/";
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
                _log.Error(ex.ToString());
            }

            return success;
        }


        public async Task<bool> ProcessWavFileTranscription(string wavFilePath, string locale, bool filterBadWords)
        {
            bool success = false;

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // filterBadWords.ToString() yields "True" or "False" with a capital first
                    // letter. wavFilePath and locale go raw, unlike the prompt path in
                    // SetQueueIntro, which is encoded.
                    var json = BuildJsonParameterList(new List<string> { "wavFilePath", wavFilePath, "locale", locale, "filterBadWords", filterBadWords.ToString() });

                    var path = "ProcessWavFileTranscription/" + json;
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
                // The catch logs without a method name and leaves success false for the caller.
                _log.Error(ex.ToString());
            }

            return success;
        }
        #endregion
    }
}

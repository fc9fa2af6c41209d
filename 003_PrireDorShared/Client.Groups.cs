/*
 * Wraps remote endpoints for extensions, office hours and holidays, groups and ring groups, and
 * call lookups as async methods of the Client partial class, each sending one request through the
 * shared restClient. Every method follows the same sequence: await RefreshToken, continue only if
 * its lowercased result is not "unauthorized", build a relative path and sometimes a body, send
 * it, and on a success status deserialize the body with Newtonsoft's JsonConvert into the return
 * type. Parameters travel as raw path segments, as the output of BuildJsonParameterList fed a flat
 * list of alternating names and values, or after passing through EncodeBase64UTF8. Failures never
 * reach the caller as exceptions: a refused token or a non-success status leaves the preset
 * default in place, and exceptions are written to _log and swallowed.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using PrireDor.Models.TcxClones;
using System.Text;
using PrireDor.Models;

namespace PrireDor.Shared
{
    public partial class Client
    {
        #region Extensions

        /// <summary>
        /// Asks whether extNumber is a queue manager with GET IsQueueManager/{extNumber}, the
        /// number inserted raw, so extension 101 gives the path IsQueueManager/101. The result is
        /// the body parsed as a JSON boolean. False covers a server false, a refused token, a
        /// non-success status and any exception, so callers can't tell "not a manager" from a
        /// failed call.
        /// </summary>
        public async Task<bool> IsQueueManager(string extNumber)
        {
            bool isQueueManager = false;
            try
            {
                // RefreshToken runs before every request in this class. Only the text
                // "unauthorized", compared case-insensitively through ToLower, stops the call, so
                // any other reply, including an empty string, lets it proceed. A null reply makes
                // ToLower throw, which lands in the catch and leaves the default.
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "IsQueueManager/" + extNumber;
                    // restClient is given a relative path, so HttpClient resolves it against its
                    // BaseAddress. The same field serves every method in this class.
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // DeserializeObject<bool> expects a JSON boolean body such as true. A body
                        // that is not valid JSON throws, is caught below and leaves the result
                        // false.
                        isQueueManager = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }               
            }
            catch (Exception ex)
            {
                // The exception is logged with the method name as prefix and then swallowed. The
                // caller only sees the default false.
                _log.Error("IsQueueManager:" + ex.ToString());
            }
            return isQueueManager;
        }
        /// <summary>
        /// Deletes an extension with HTTP DELETE Extensions/{extNumber}, the number placed in the
        /// path without encoding. The result is true only when the server answers with a success
        /// status and its body parses as JSON true.
        /// </summary>
        public async Task<bool> DeleteExtension(string extNumber)
        {
            bool isDeleted = false;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "Extensions/" + extNumber;
                    HttpResponseMessage response = await restClient.DeleteAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        isDeleted = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("DeleteExtension:" + ex.ToString());
            }
            return isDeleted;
        }
        /// <summary>
        /// Sends a new first name, last name, caller ID, mobile number and email for extNumber as
        /// one PATCH through PrireDorClientHelpers.PatchAsync. The three free-text fields pass
        /// through EncodeBase64UTF8 before packing. extNumber, outboundCallerID and mobileNumber
        /// are sent as given.
        /// </summary>
        public async Task<bool> UpdateExtension(string extNumber, string newFirstName, string newLastName, string outboundCallerID, string mobileNumber, string emailAddress)
        {
            bool isUpdated = false;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // Encoding reassigns the parameters themselves, so from here on they hold the
                    // encoded text rather than what the caller passed in.
                    newFirstName = EncodeBase64UTF8(newFirstName);
                    newLastName = EncodeBase64UTF8(newLastName);
                    emailAddress = EncodeBase64UTF8(emailAddress); 
                    // The list alternates name and value, giving six pairs. BuildJsonParameterList
                    // is handed that pairing, so adding a field means adding both its name and its
                    // value, in that order.
                    var paramList = new List<string> { "extNumber", extNumber, "newFirstName", newFirstName, "newLastName", newLastName, "outboundCallerID", outboundCallerID, "mobileNumber", mobileNumber, "emailAddress", emailAddress };
                    var json = BuildJsonParameterList(paramList);
                    var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
                    // The same json string is appended to the path and also sent as the PATCH
                    // body, wrapped in a plain StringContent.
                    string path = "Extensions/" + json;
                    HttpResponseMessage response = await PrireDorClientHelpers.PatchAsync(restClient, path, new StringContent(json));
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        isUpdated = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("UpdateExtension:" + ex.ToString());
            }
            return isUpdated;
        }
        /// <summary>
        /// Sets an extension's presence status, with optional custom text, through a GET whose path
        /// ends in the packed parameters. It returns the server's boolean, or false on any failure.
        /// </summary>
        public async Task<bool> UpdateExtPresenceStatus(string extNumber, string status, string customMessage = "")
        {
            bool success = false;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // Only a non-empty message is encoded. The default "" is sent unchanged, and a
                    // null message stays null in the parameter list.
                    if (!string.IsNullOrEmpty(customMessage))
                        customMessage = EncodeBase64UTF8(customMessage);
                    var paramList = new List<string> { "extNumber", extNumber, "status", status, "customMessage", customMessage };
                    var json = BuildJsonParameterList(paramList);
                    string path = "UpdateExtPresenceStatus/" + json;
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
                _log.Error("UpdateExtPresenceStatus:" + ex.ToString());
            }
            return success;
        }

        /// <summary>
        /// Returns the RegistrarRecord list for extNumber from GET
        /// GetRegisteredDevices/{extNumber}. An empty list stands for a refused, failed or throwing
        /// call as well as for no devices. A body of JSON null makes JsonConvert return null, which
        /// then replaces the empty list.
        /// </summary>
        public async Task<List<RegistrarRecord>> GetRegisteredDevices(string extNumber)
        {
            List<RegistrarRecord> success = new List<RegistrarRecord>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "GetRegisteredDevices/" + extNumber;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        success = JsonConvert.DeserializeObject<List<RegistrarRecord>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetRegisteredDevices:" + ex.ToString());
            }
            return success;
        }


        #endregion

        #region Office Hours and Holidays

        /// <summary>
        /// Fetches the office-wide Schedule from GET GetGlobalOfficeHours/. On any failure, the
        /// freshly constructed Schedule is returned with whatever values its constructor sets,
        /// rather than null.
        /// </summary>
        public async Task<Schedule> GetGlobalOfficeHours()
        {
            Schedule schedule = new Schedule();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "GetGlobalOfficeHours/";
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // On success the deserialized Schedule replaces the default object
                        // outright. Nothing from the preset instance is merged into it.
                        schedule = JsonConvert.DeserializeObject<Schedule>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetGlobalOfficeHours:" + ex.ToString());
            }
            return schedule;
        }
        
        /// <summary>
        /// Issues DELETE DeleteMyHolidays/ and returns nothing. The response is awaited, but
        /// neither its status nor its body is read, so callers get no indication of the outcome and
        /// exceptions are only logged.
        /// </summary>
        public async Task DeleteMyHolidays()
        {
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "DeleteMyHolidays/";
                    HttpResponseMessage response = await restClient.DeleteAsync(path);                    
                }
            }
            catch (Exception ex)
            {
                _log.Error("DeleteMyHolidays:" + ex.ToString());
            }            
        }

        /// <summary>
        /// Creates a holiday with a POST that carries the holiday in both the path and the body,
        /// after two layers of encoding. It returns the server's boolean, or false on any failure.
        /// </summary>
        public async Task<bool> CreateOfficeHoliday(OfficeHoliday newHoliday)
        {
            bool isCreated = false;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // Writes the encoded name back into the caller's OfficeHoliday. After the
                    // call, newHoliday.Name no longer holds the original text. Passing the same
                    // object in again would encode the already encoded name a second time.
                    newHoliday.Name = EncodeBase64UTF8(newHoliday.Name);                    
                    // Order of packing: the holiday, already holding its encoded name, is
                    // serialized to JSON. That JSON becomes the value of a single "newHoliday"
                    // pair, and the whole packed request is encoded again. The receiver must
                    // therefore undo the outer encoding before it can parse anything.
                    string json = JsonConvert.SerializeObject(newHoliday);
                    var request = BuildJsonParameterList(new List<string> { "newHoliday", json });
                    string encodedString = EncodeBase64UTF8(request);
                    string path = "CreateOfficeHoliday/" + encodedString;
                    // The outer encoded string is appended to the path and also posted as the
                    // body.
                    HttpResponseMessage response = await restClient.PostAsync(path, new StringContent(encodedString));
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        isCreated = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("CreateOfficeHoliday:" + ex.ToString());
            }
            return isCreated;
        }

        /// <summary>
        /// Unlike CreateOfficeHoliday, this posts the holiday as plain serialized JSON with an
        /// application/json UTF-8 body to the fixed path CreateGroupOfficeHoliday. It uses no path
        /// parameters and does not encode Name, so the caller's object is left unchanged.
        /// </summary>
        public async Task<bool> CreateGroupOfficeHoliday(OfficeHoliday newHoliday)
        {
            bool isSuccessful = false;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string json = JsonConvert.SerializeObject(newHoliday);                    
                    string path = "CreateGroupOfficeHoliday";
                    var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
                    HttpResponseMessage response = await restClient.PostAsync(path, content);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        isSuccessful = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs through a message template with named placeholders, passing the holiday
                // object and only the exception message, not its stack trace.
                _log.Error("Error: OfficeHoliday {newHoliday}, error={err}", newHoliday, ex.Message);
            }
            return isSuccessful;
        }

        /// <summary>
        /// Reads the current override office state as a string through GET GetOverrideOfficeState/.
        /// There are three distinguishable outcomes: the server's string on success, an empty
        /// string when the token is refused or the status is not success, and the literal "Error"
        /// when an exception is caught.
        /// </summary>
        public async Task<string> OverrideOfficeState()
        {
            string result = string.Empty;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "GetOverrideOfficeState/";
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        result = JsonConvert.DeserializeObject<string>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("OverrideOfficeState:" + ex.ToString());
                result = "Error";
            }
            return result;
        }

        /// <summary>
        /// Overload that changes the override state. newstate is packed as a single "state" pair
        /// and sent as the PUT body to PutOverrideOfficeState/, not in the path. The return follows
        /// the same three-way rule as the read overload: the server's string, an empty string, or
        /// "Error".
        /// </summary>
        public async Task<string> OverrideOfficeState(string newstate)
        {
            string result = string.Empty;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string json = BuildJsonParameterList(new List<string> { "state", newstate });
                    string path = "PutOverrideOfficeState/";                    
                    // This StringContent is built from the text alone, so it carries
                    // StringContent's default text/plain media type. CreateGroupOfficeHoliday, by
                    // contrast, sets application/json explicitly.
                    HttpResponseMessage response = await restClient.PutAsync(path, new StringContent(json));
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        result = JsonConvert.DeserializeObject<string>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("OverrideOfficeState:" + ex.ToString());
                result = "Error";
            }
            return result;
        }        
        
        /// <summary>
        /// Returns all office holidays from GET GetOfficeHolidays/. An empty list stands for no
        /// holidays as well as for a refused token, a failed status or an exception.
        /// </summary>
        public async Task<List<OfficeHoliday>> GetOfficeHolidays()
        {
            List<OfficeHoliday> officeHolidays = new List<OfficeHoliday>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "GetOfficeHolidays/";
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        officeHolidays = JsonConvert.DeserializeObject<List<OfficeHoliday>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetOfficeHolidays:" + ex.ToString());
            }
            return officeHolidays;
        }
        
        /// <summary>
        /// Deletes one holiday identified by its whole serialized form. The OfficeHoliday is
        /// serialized to JSON, passed through EncodeBase64UTF8 and appended to DeleteOfficeHoliday/
        /// in a DELETE request, so every field of the object is sent, not a single key.
        /// </summary>
        public async Task<bool> DeleteOfficeHoliday(OfficeHoliday holiday)
        {            
            try
            {
                // The result variable is declared inside the try. Because of that, the catch
                // returns false directly instead of falling through to a shared return after the
                // block.
                bool isDeleted = false;
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string json = JsonConvert.SerializeObject(holiday);
                    string encodedJson = EncodeBase64UTF8(json);
                    string path = "DeleteOfficeHoliday/" + encodedJson;
                    HttpResponseMessage response = await restClient.DeleteAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        isDeleted = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
                return isDeleted;
            }
            catch (Exception ex)
            {
                // Unlike most methods here, the log line carries only the exception message, with
                // no method name prefix and no stack trace.
                _log.Error("Error: {err}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Asks whether a given moment is a holiday, sending the date as encoded round-trip text in
        /// the path of a GET. It returns false on any failure.
        /// </summary>
        public async Task<bool> IsHoliday(DateTime holidayDate)
        {
            bool isHoliday = false;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // Rebuilding from Ticks with DateTimeKind.Utc relabels the value without
                    // shifting it. A Local 09:00 stays 09:00 and is then marked as UTC, so the
                    // server receives the caller's wall-clock time flagged as UTC, not its UTC
                    // equivalent.
                    DateTime utcDate = new DateTime(holidayDate.Ticks, DateTimeKind.Utc);
                    // The "o" round-trip format of a Utc value has seven fractional digits and a
                    // trailing Z, so a time of 09:00 renders its time part as T09:00:00.0000000Z.
                    string dateText = utcDate.ToString("o");
                    string encodedDateString = EncodeBase64UTF8(dateText);                    
                    string path = "IsHoliday/" + encodedDateString;                    
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        isHoliday = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("IsHoliday:" + ex.ToString());
            }
            return isHoliday;
        }

        #endregion

        #region Groups

        /// <summary>
        /// Creates an extension group by POST to ExtensionGroups/{encoded name}, with the same
        /// encoded name also sent as the body. groupName itself is not reassigned; the encoded
        /// value lives in a new local.
        /// </summary>
        public async Task<bool> CreateExtensionGroup(string groupName)
        {
            bool isCreated = false;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string encodedGroupName = EncodeBase64UTF8(groupName);
                    string path = "ExtensionGroups/" + encodedGroupName;
                    HttpResponseMessage response = await restClient.PostAsync(path, new StringContent(encodedGroupName));
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        isCreated = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("CreateExtensionGroup:" + ex.ToString());
            }
            return isCreated;
        }

        /// <summary>
        /// Adds an extension to a named group through a GET. The group name is encoded before
        /// packing, but the extension is not. RemoveMemberFromGroup builds the identical parameter
        /// list and differs only in its path prefix.
        /// </summary>
        public async Task<bool> AddMemberToGroup(string groupName, string extension)
        {
            bool success = false;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // Reassigning the parameter means groupName holds the encoded form from this
                    // point on.
                    groupName = EncodeBase64UTF8(groupName);
                    var paramList = new List<string> { "groupName", groupName, "extension", extension };
                    var json = BuildJsonParameterList(paramList);                    
                    string path = "AddMemberToGroup/" + json;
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
                _log.Error("AddMemberToGroup:" + ex.ToString());
            }
            return success;
        }

        /// <summary>
        /// Counterpart of AddMemberToGroup, built the same way: an encoded group name plus a raw
        /// extension, packed and appended to RemoveMemberFromGroup/ in a GET. False covers both a
        /// server false and any failure.
        /// </summary>
        public async Task<bool> RemoveMemberFromGroup(string groupName, string extension)
        {
            bool success = false;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    groupName = EncodeBase64UTF8(groupName);
                    var paramList = new List<string> { "groupName", groupName, "extension", extension };
                    var json = BuildJsonParameterList(paramList);
                    string path = "RemoveMemberFromGroup/" + json;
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
                _log.Error("RemoveMemberFromGroup:" + ex.ToString());
            }
            return success;
        }

        /// <summary>
        /// Ring groups are addressed by number, so unlike the named-group methods nothing is
        /// encoded. ringGroupNumber and extension go into the packed list as given and travel in a
        /// GET path.
        /// </summary>
        public async Task<bool> AddMemberToRingGroup(string ringGroupNumber, string extension)
        {
            bool success = false;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var paramList = new List<string> { "ringGroupNumber", ringGroupNumber, "extension", extension };
                    var json = BuildJsonParameterList(paramList);
                    string path = "AddMemberToRingGroup/" + json;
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
                _log.Error("AddMemberToRingGroup:" + ex.ToString());
            }
            return success;
        }
        
        /// <summary>
        /// Mirror of AddMemberToRingGroup under the path prefix RemoveMemberFromRingGroup/, with
        /// the same raw parameters and the same false-on-failure result.
        /// </summary>
        public async Task<bool> RemoveMemberFromRingGroup(string ringGroupNumber, string extension)
        {
            bool success = false;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var paramList = new List<string> { "ringGroupNumber", ringGroupNumber, "extension", extension };
                    var json = BuildJsonParameterList(paramList);
                    string path = "RemoveMemberFromRingGroup/" + json;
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
                _log.Error("RemoveMemberFromRingGroup:" + ex.ToString());
            }
            return success;
        }

        /// <summary>
        /// Returns the outbound rule list from GET GetOutboundRules/, or an empty list on refusal,
        /// failure or exception.
        /// </summary>
        public async Task<List<OutboundRule>> GetOutboundRules()
        {
            List<OutboundRule> outboundRuleList = new List<OutboundRule>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "GetOutboundRules/";
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        outboundRuleList = JsonConvert.DeserializeObject<List<OutboundRule>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetOutboundRules:" + ex.ToString());
            }
            return outboundRuleList;
        }

        /// <summary>
        /// Lists extension groups, interpolating cloneDepth straight into the path as a number, so
        /// a depth of 2 gives GetExtensionGroups/2. The client attaches no meaning to the value and
        /// only forwards it.
        /// </summary>
        public async Task<List<Group>> GetExtensionGroups(int cloneDepth)
        {
            List<Group> extGroups = new List<Group>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = $"GetExtensionGroups/{cloneDepth}";
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        extGroups = JsonConvert.DeserializeObject<List<Group>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetExtensionGroups:" + ex.ToString());
            }
            return extGroups;
        }

        /// <summary>
        /// Returns every ring group from GET GetRingGroups/. It takes no depth parameter, unlike
        /// GetRingGroup and GetRingGroupsByExtNumber.
        /// </summary>
        public async Task<List<RingGroup>> GetRingGroups()
        {
            List<RingGroup> extGroups = new List<RingGroup>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "GetRingGroups/";
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        extGroups = JsonConvert.DeserializeObject<List<RingGroup>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetRingGroups:" + ex.ToString());
            }
            return extGroups;
        }

        /// <summary>
        /// Fetches one ring group by number. cloneDepth defaults to 1 and is packed with the
        /// number, giving the pairs ringGroupNumber and cloneDepth="1". On failure a new RingGroup
        /// is returned rather than null, so callers can't detect a missing group with a null check.
        /// </summary>
        public async Task<RingGroup> GetRingGroup(string ringGroupNumber, int cloneDepth = 1)
        {
            RingGroup ringGroup = new RingGroup();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var paramList = new List<string> { "ringGroupNumber", ringGroupNumber, "cloneDepth", cloneDepth.ToString() };
                    var json = BuildJsonParameterList(paramList);
                    // The packed parameters are followed by a trailing slash here, whereas several
                    // other packed paths in this class end right after the json.
                    string path = "GetRingGroup/" + json + "/";
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        ringGroup = JsonConvert.DeserializeObject<RingGroup>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetRingGroup:" + ex.ToString());
            }
            return ringGroup;
        }

        /// <summary>
        /// Lists the ring groups tied to an extension with a GET whose packed path ends in a slash.
        /// Extension 101 with the default depth packs the pairs extension="101" and cloneDepth="1".
        /// </summary>
        public async Task<List<RingGroup>> GetRingGroupsByExtNumber(string extension, int cloneDepth = 1)
        {
            List<RingGroup> extGroups = new List<RingGroup>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var paramList = new List<string> { "extension", extension, "cloneDepth", cloneDepth.ToString() };
                    var json = BuildJsonParameterList(paramList);
                    string path = "GetRingGroupsByExtNumber/" + json + "/";
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        extGroups = JsonConvert.DeserializeObject<List<RingGroup>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetRingGroupsByExtNumber:" + ex.ToString());
            }
            return extGroups;
        }

        /// <summary>
        /// Reads the extension role map from GET ExtensionRoles/ into a string-to-string
        /// dictionary. An empty dictionary comes back on refusal, failure or exception.
        /// </summary>
        public async Task<Dictionary<string, string>> GetDefaultExtensionRoles()
        {
            Dictionary<string, string> extensionRoles = new Dictionary<string, string>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "ExtensionRoles/";
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        extensionRoles = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetDefaultExtensionRoles:" + ex.ToString());
            }
            return extensionRoles;
        }

        /// <summary>
        /// Returns group membership as plain strings. The encoded group name goes directly into the
        /// path, followed by a trailing slash, with no packed parameter list. Compare
        /// GetGroupMembers, which returns GroupMemberExtension objects and also takes a depth.
        /// </summary>
        public async Task<List<string>> GetGroupMembership(string groupName)
        {
            List<string> groupMembership = new List<string>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    groupName = EncodeBase64UTF8(groupName);
                    string path = "GetGroupMembership/" + groupName + "/";
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        groupMembership = JsonConvert.DeserializeObject<List<string>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetGroupMembership:" + ex.ToString());
            }
            return groupMembership;
        }

        /// <summary>
        /// Returns GroupMemberExtension entries for a group. The encoded group name and cloneDepth
        /// are packed together, for example depth 1 becomes the pair cloneDepth="1", and appended
        /// without a trailing slash.
        /// </summary>
        public async Task<List<GroupMemberExtension>> GetGroupMembers(string groupName, int cloneDepth)
        {
            List<GroupMemberExtension> groupMembers = new List<GroupMemberExtension>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    groupName = EncodeBase64UTF8(groupName);
                    var paramList = new List<string> { "groupName", groupName, "cloneDepth", cloneDepth.ToString() };
                    var json = BuildJsonParameterList(paramList);
                    string path = "GetGroupMembers/" + json;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        groupMembers = JsonConvert.DeserializeObject<List<GroupMemberExtension>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetGroupMembers:" + ex.ToString());
            }
            return groupMembers;
        }

        /// <summary>
        /// Returns group members as Extension objects. The encoded group name is used as a bare
        /// path segment, with no trailing slash and no depth.
        /// </summary>
        public async Task<List<Extension>> GetGroupMembersExtension(string groupName)
        {
            List<Extension> groupMembersExtension = new List<Extension>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    groupName = EncodeBase64UTF8(groupName);
                    string path = "GetGroupMembersExtension/" + groupName;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        groupMembersExtension = JsonConvert.DeserializeObject<List<Extension>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetGroupMembersExtension:" + ex.ToString());
            }
            return groupMembersExtension;
        }
        
        /// <summary>
        /// Lists groups related to extNumber. The bool is packed through ToString, which in .NET
        /// yields "True" or "False" with a capital letter, and cloneDepth as its decimal text.
        /// Extension 101, managerOnly true and depth 1 therefore pack as extNumber="101",
        /// managerOnly="True", cloneDepth="1".
        /// </summary>
        public async Task<List<Group>> GetMyGroups(string extNumber, bool managerOnly, int cloneDepth)
        {
            List<Group> myGroups = new List<Group>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var paramList = new List<string> { "extNumber", extNumber, "managerOnly", managerOnly.ToString(), "cloneDepth", cloneDepth.ToString() };
                    var json = BuildJsonParameterList(paramList);
                    string path = "GetMyGroups/" + json;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        myGroups = JsonConvert.DeserializeObject<List<Group>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetMyGroups:" + ex.ToString());
            }
            return myGroups;
        }

        #endregion

        #region CallControl
        /// <summary>
        /// Looks up a string for a call id. The uint is interpolated into the path, so 42 becomes
        /// GetOriginalDestinationByCallID/42. An empty string comes back when the call is refused,
        /// fails or throws, and also when the server itself returns an empty string.
        /// </summary>
        public async Task<string> GetOriginalDestinationByCallID(uint mainCallID)
        {
            string success = string.Empty;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = $"GetOriginalDestinationByCallID/{mainCallID}";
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
                _log.Error("GetOriginalDestinationByCallID:" + ex.ToString());
            }
            return success;
        }
        
        /// <summary>
        /// Finds an active connection pairing an internal extension with an external number, both
        /// packed raw into a GET path. When the call fails, the result is the new ActiveConnection
        /// with default values rather than null; a JSON null body would still yield null.
        /// </summary>
        public async Task<ActiveConnection> GetMatchingCall(string internalExtension, string externalNumber)
        {
            ActiveConnection ac = new ActiveConnection();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var paramList = new List<string> { "internalExtension", internalExtension, "externalNumber", externalNumber };
                    var json = BuildJsonParameterList(paramList);
                    string path = "GetMatchingCall/" + json;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        ac = JsonConvert.DeserializeObject<ActiveConnection>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetMatchingCall:" + ex.ToString());
            }
            return ac;
        }
        #endregion
    }
}

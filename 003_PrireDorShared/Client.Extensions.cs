/*
 * Wraps server operations on extensions, recordings, voicemails, IVRs, groups and DNs as async
 * calls over the shared restClient. Each method first awaits RefreshToken and skips the request if
 * that string is "unauthorized" in any letter case. Otherwise it builds a relative path from an
 * action name plus either plain segments or the string returned by BuildJsonParameterList. It then
 * sends the request, mostly as GET, and deserializes the body only on a success status. Every
 * method catches all exceptions, writes them to _log and returns a preset fallback, so failures
 * show up to callers only as default results.
 */
using Newtonsoft.Json;
using PrireDor.Models.TcxClones;
using PrireDor.Models.Table;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using LanvoLix.Common.Utils;

namespace PrireDor.Shared
{
    public partial class Client
    {
        /// <summary>
        /// Sends the flag as its bool.ToString form, so extNumber "101" with state true gives the
        /// path "UpdateExtRecordCalls/101/True"; extNumber is inserted unescaped and must not
        /// contain path characters.
        /// </summary>
        public async Task<bool> UpdateExtRecordCalls(string extNumber, bool state)
        {
            // Stays false when the token check fails, the status is not a success, or anything
            // throws, so false alone does not tell the caller which of these happened.
            var success = false;
            try
            {
                // RefreshToken must run before every request here; its string result is only
                // compared against "unauthorized", and any other value, including an empty one,
                // lets the request go ahead.
                var jwtResponse = await RefreshToken();
                // Lower-casing makes "Unauthorized" and "UNAUTHORIZED" both stop the call without
                // logging; a null result would throw on ToLower and end up in the catch instead.
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var path = $"UpdateExtRecordCalls/{extNumber}/{state}";
                    var response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        // The body must deserialize as a boolean; a body that Json.NET cannot read
                        // that way throws into the catch, and the method then returns false.
                        success = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch(Exception ex)
            {
                // ex.ToString() carries the exception type, message and stack trace, and the
                // prefix names the method so log lines can be traced back.
                _log.Error("UpdateExtRecordCalls:" + ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// recordingAction is sent as its decimal text, for example 2 becomes "2"; the meaning of
        /// each value is not checked or mapped on this side.
        /// </summary>
        public async Task<bool> ChangeRecordingState(string extNumber, int recordingAction)
        {
            var success = false;
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // BuildJsonParameterList receives a flat list of alternating names and values,
                    // so each name must come directly before its value; swapping or dropping one
                    // entry shifts every pair after it.
                    var json = BuildJsonParameterList(new List<string>
                    {
                        "extNumber", extNumber,
                        "recordingAction", recordingAction.ToString()
                    });

                    // The built string becomes the single path segment after the action name; the
                    // $ prefix has no placeholders here, so this is plain concatenation.
                    var path = $"ChangeRecordingState/" + json;
                    var response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        success = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("ChangeRecordingState:" + ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// Same request shape as ChangeRecordingState but with two extension numbers; true only
        /// when the server's body deserializes to true.
        /// </summary>
        public async Task<bool> MoveAllRecordings(string sourceExt, string destExt)
        {
            var isMoved = false;
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var json = BuildJsonParameterList(new List<string>
                    {
                        "sourceExt", sourceExt,
                        "destExt", destExt
                    });

                    var path = $"MoveAllRecordings/" + json;
                    var response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        isMoved = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("MoveAllRecordings:" + ex.ToString());
            }

            return isMoved;
        }

        /// <summary>
        /// filePath is the only input, and it goes through EncodeBase64UTF8 before being paired
        /// with the name "filePath", so the sent value is the encoded form, not the raw path.
        /// </summary>
        public async Task<List<string>> GetAllRecordingsPathByExtension(string filePath)
        {
            var listRecordings = new List<string>();
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var encodedString = EncodeBase64UTF8(filePath);
                    var json = BuildJsonParameterList(new List<string>
                    {
                        "filePath", encodedString
                    });

                    var path = $"GetAllRecordingsPathByExtension/"+ json;

                    var response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        // A body of JSON null makes Json.NET return null, replacing the empty
                        // default list, so callers should check for null as well as for an empty
                        // list.
                        listRecordings = JsonConvert.DeserializeObject<List<string>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {        
                _log.Error("GetAllRecordingsPathByExtension:" + ex.ToString());
            }

            return listRecordings;
        }

        /// <summary>
        /// Mirrors MoveAllRecordings, with the same parameter names and pairs, and differs only in
        /// the action name in the path.
        /// </summary>
        public async Task<bool> MoveAllVoicemails(string sourceExt, string destExt)
        {
            var isMoved = false;
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var json = BuildJsonParameterList(new List<string>
                    {
                        "sourceExt", sourceExt,
                        "destExt", destExt
                    });

                    var path = $"MoveAllVoicemails/" + json;
                    
                    var response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        isMoved = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("MoveAllVoicemails:" + ex.ToString());
            }

            return isMoved;
        }
        /// <summary>
        /// Unlike the other object-returning methods in this class, the fallback here is null
        /// rather than a new instance, so every failure path yields null.
        /// </summary>
        public async Task<VoicemailXml> GetVoicemailXml(string extension, string voicemailFileName)
        {
            VoicemailXml voiceMail = null;
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // The parameter is overwritten with its EncodeBase64UTF8 form, while extension
                    // is sent unchanged.
                    voicemailFileName = EncodeBase64UTF8(voicemailFileName);

                    var json = BuildJsonParameterList(new List<string>
                    {
                        "extension", extension,
                        "voicemailFileName", voicemailFileName
                    });

                    var path = $"GetVoicemailXml/"+ json;

                    var response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        voiceMail = JsonConvert.DeserializeObject<VoicemailXml>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetVoicemailXml:" + ex.ToString());
            }

            return voiceMail;
        }

        /// <summary>
        /// Takes no arguments and uses a fixed path; returns an empty list on any failure, or null
        /// if the body is JSON null.
        /// </summary>
        public async Task<List<string>> GetVoicemails()
        {
            var voicemailsList = new List<string>();
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var path = $"GetVoicemails";

                    var response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        voicemailsList = JsonConvert.DeserializeObject<List<string>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetVoicemails: " + ex.ToString());
            }

            return voicemailsList;
        }

        /// <summary>
        /// Same fixed-path pattern as GetVoicemails, but the body is deserialized into s_voicemail
        /// objects instead of strings.
        /// </summary>
        public async Task<List<s_voicemail>>GetVoicemailInfo()
        {
            var s_Voicemails = new List<s_voicemail>();
            try
            {
                var jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var path = $"GetVoicemailInfo";

                    var response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        s_Voicemails = JsonConvert.DeserializeObject<List<s_voicemail>>(jsonResult);
                    }
                }
            }

            catch (Exception ex)
            {
                _log.Error("GetVoicemailInfo: " + ex.ToString());
            }

            return s_Voicemails;
        }

        /// <summary>
        /// passwordType defaults to "web" and is inserted without escaping, so it must be a simple
        /// path-safe token.
        /// </summary>
        public async Task<bool> ValidatePassword(string userName, string password, string passwordType = "web")
        {
            var isValid = false;
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // Uri.EscapeDataString percent-encodes reserved characters so that a password
                    // such as "a/b?c" becomes "a%2Fb%3Fc" and stays one path segment instead of
                    // splitting the route or starting a query string.
                    var uRIEncodedPassword = Uri.EscapeDataString(password);
                    var path = $"ValidatePassword/{Uri.EscapeDataString(userName)}/{uRIEncodedPassword}/{passwordType}";

                    var response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        isValid = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                // This handler passes the exception text as an argument to the {err} message
                // template rather than concatenating it like the other handlers do.
                _log.Error("ValidatePassword: {err}", ex.ToString());
            }

            return isValid;
        }
        /// <summary>
        /// Only the caller ID goes through EncodeBase64UTF8; extNumber is sent as given.
        /// </summary>
        public async Task<bool> UpdateExtOutboundCallerID(string extNumber, string newCallerId)
        {
            var result = false;
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var encodedCallerID = EncodeBase64UTF8(newCallerId);
                    var json = BuildJsonParameterList(new List<string>
                    {
                        "extNumber", extNumber,
                        "newCallerId", encodedCallerID
                    });

                    var path = $"UpdateExtOutboundCallerID/" + json;

                    var response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        // Convert.ToBoolean on a string accepts only "true" or "false" in any
                        // case, with surrounding whitespace allowed; a JSON-quoted value or any
                        // other text throws FormatException into the catch, and the result stays
                        // false.
                        result = Convert.ToBoolean(jsonResult);
                    }               
                }
            }
            catch(Exception ex)
            {
                _log.Error("UpdateExtOutboundCallerID:" + ex.ToString());
            }

            return result;
        }

        /// <summary>
        /// The new names are sent without EncodeBase64UTF8, unlike the name parameters of
        /// CreateExtension and CreateExtensionByTemplateExtension's sibling calls that encode them.
        /// </summary>
        public async Task<bool> UpdateExtName(string extNumber, string newFirstName, string newLastName)
        {
            var result = false;
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var json = BuildJsonParameterList(new List<string>
                    {
                        "extNumber", extNumber,
                        "newFirstName", newFirstName,
                        "newLastName", newLastName
                    });

                    var path = $"UpdateExtName/" + json;

                    var response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        result = Convert.ToBoolean(jsonResult);
                    }
                }
            }
            catch(Exception ex)
            {
                _log.Error("UpdateExtName:" + ex.ToString());
            }

            return result;
        }

        /// <summary>
        /// enable is forwarded as text exactly as given, with no parsing or validation here.
        /// </summary>
        public async Task<bool> UpdateExtEnableOrDisable(string extNumber, string enable)
        {
            var result = false;
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var json = BuildJsonParameterList(new List<string>
                    {
                        "extNumber", extNumber,
                        "enable", enable
                    });

                    var path = $"UpdateExtEnableOrDisable/" + json;

                    var response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        // Parsed with Convert.ToBoolean, so only bare "true" or "false" text
                        // counts; anything else ends in the catch and returns false.
                        result = Convert.ToBoolean(jsonResult);
                    }
                }
            }
            catch(Exception ex)
            {
                _log.Error("UpdateExtEnableOrDisable:" + ex.ToString());
            }

            return result;
        }

        /// <summary>
        /// cloneDepth goes into the path as its decimal text, for example 2 gives
        /// "GetParkExtensions/2"; it is not range-checked here.
        /// </summary>
        public async Task<List<ParkExtension>> GetParkExtensions(int cloneDepth)
        {
            var parkExtension = new List<ParkExtension>();
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var path = $"GetParkExtensions/{cloneDepth}";

                    var response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        parkExtension = JsonConvert.DeserializeObject<List<ParkExtension>>(jsonResult);
                    }
                }
            }
            catch(Exception ex)
            {
                _log.Error("GetParkExtensions:" + ex.ToString());
            }

            return parkExtension;
        }

        /// <summary>
        /// Falls back to a new empty DN rather than null, so on failure callers get a
        /// default-valued object and cannot detect the failure with a null check; only a JSON null
        /// body yields null.
        /// </summary>
        public async Task<DN> GetDNByNumber(string extNumber, int cloneDepth)
        {
            var dn = new DN();
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var json = BuildJsonParameterList(new List<string>
                    {
                        "extNumber", extNumber,
                        "cloneDepth", cloneDepth.ToString()
                    });

                    var path = $"GetDNByNumber/" + json;

                    var response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        dn = JsonConvert.DeserializeObject<DN>(jsonResult);

                    }
                }
            }
            catch(Exception ex)
            {
                _log.Error("GetDNByNumber:" + ex.ToString());
            }

            return dn;
        }

        /// <summary>
        /// Same pattern as GetDNByNumber, with a property name in place of cloneDepth and a new
        /// DNProperty as the fallback.
        /// </summary>
        public async Task<DNProperty> GetDNProperty(string dnNumber, string prop)
        {
            var dn = new DNProperty();
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var json = BuildJsonParameterList(new List<string>
                    {
                        "dnNumber", dnNumber,
                        "prop", prop
                    });

                    var path = $"GetDNProperty/"+json;

                    var response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        dn = JsonConvert.DeserializeObject<DNProperty>(jsonResult);

                    }
                }
            }
            catch(Exception ex)
            {
                _log.Error("GetDNProperty:" + ex.ToString());
            }

            return dn;
        }
        /// <summary>
        /// The group name goes through EncodeBase64UTF8 before pairing, while cloneDepth goes as
        /// decimal text; the fallback is a new empty Group.
        /// </summary>
        public async Task<Group> GetExtensionGroupByName(string groupName, int cloneDepth)
        {
            var group = new Group();
            try
            {
                var jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {
                    groupName = EncodeBase64UTF8(groupName);

                    var json = BuildJsonParameterList(new List<string>
                    {
                        "groupName", groupName,
                        "cloneDepth", cloneDepth.ToString()
                    });

                    var path = $"GetExtensionGroupByName/"+ json;

                    var response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        group = JsonConvert.DeserializeObject<Group>(jsonResult);

                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetExtensionGroupByName:" + ex.ToString());
            }

            return group;
        }

        /// <summary>
        /// The pairs are listed as groupName, extension, role, which differs from the parameter
        /// order; the list order is what gets sent, and only the group name is encoded.
        /// </summary>
        public async Task<Group> AddExtensionToGroup(string extension, string groupName, string role)
        {
            var group = new Group();
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    groupName = EncodeBase64UTF8(groupName);
                    var json = BuildJsonParameterList(new List<string>
                    {
                        "groupName", groupName,
                        "extension", extension,
                        "role", role
                    });

                    var path = $"AddExtensionToGroup/"+json;
                    var response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        group = JsonConvert.DeserializeObject<Group>(jsonResult);

                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("AddExtensionToGroup:" + ex.ToString());
            }

            return group;
        }

        /// <summary>
        /// Besides fetching the extension, this method rewrites the VMPIN and AuthPassword fields
        /// before returning them.
        /// </summary>
        public async Task<Extension> GetExtensionByNumber(string extNumber)
        {
            var extension = new Extension();
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // extNumber is percent-escaped here, so a value containing "/" or "?" stays
                    // one path segment, unlike the unescaped extension numbers in several other
                    // methods.
                    var path = $"GetExtensionByNumber/" + Uri.EscapeDataString(extNumber);

                    var response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        extension = JsonConvert.DeserializeObject<Extension>(jsonResult);
                        // Needed because a body of JSON null deserializes to null, which would
                        // make the field accesses below throw.
                        if (extension != null)
                        {
                            if (!string.IsNullOrWhiteSpace(extension.VMPIN))
                            {
                                var vmPin = extension.VMPIN;
                                vmPin = vmPin.Substring(0, vmPin.Length - 6);
                                vmPin = vmPin.DeObfuscate();
                                if (!string.IsNullOrWhiteSpace(vmPin))
                                    extension.VMPIN = vmPin;
                            }
                            if (!string.IsNullOrWhiteSpace(extension.AuthPassword))
                            {
                                // Handled the same way as VMPIN but on its own, except that an
                                // exception in the VMPIN block skips this block entirely.
                                var authPwd = extension.AuthPassword;
                                authPwd = authPwd.Substring(0, authPwd.Length - 6);
                                authPwd = authPwd.DeObfuscate();
                                if (!string.IsNullOrWhiteSpace(authPwd))
                                    extension.AuthPassword = authPwd;
                            }
                        }                 
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetExtensionByNumber:" + ex.ToString());
            }

            return extension;
        }

        /// <summary>
        /// extNumber is appended unescaped to "Extension/Role/". The fallback is string.Empty,
        /// while a body of JSON null returns null.
        /// </summary>
        public async Task<string> GetExtensionRole(string extNumber)
        {
            string extRole = string.Empty;
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var path = $"Extension/Role/"+ extNumber;

                    var response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        extRole = JsonConvert.DeserializeObject<string>(jsonResult);
                    }
                }
            }
            catch(Exception ex)
            {
                _log.Error("GetExtensionByNumber:" + ex.ToString());
            }

            return extRole;
        }

        /// <summary>
        /// Sends a POST, with the BuildJsonParameterList string used both as the last path segment
        /// and as the request body.
        /// </summary>
        public async Task<bool> UpdateExtVMPromptFileAsync(string extNumber, string promptFileName, string statusType)
        {
            bool updatedStatus = false;
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var json = BuildJsonParameterList(new List<string>
                    {
                        "extNumber", extNumber,
                        "promptFileName", promptFileName,
                        "statusType", statusType
                    });

                    var path = $"Extension/VMPromptFile/" + json;

                    // StringContent built from a string alone is sent as text/plain with UTF-8
                    // encoding, not as application/json.
                    var response = await restClient.PostAsync(path, new StringContent(json));

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        updatedStatus = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch(Exception ex)
            {
                _log.Error("UpdateExtVMPromptFileAsync:" + ex.ToString());
            }

            return updatedStatus;
        }

        /// <summary>
        /// Despite the variable name, the result is the property's value as a string; it is
        /// string.Empty on failure and null if the body is JSON null.
        /// </summary>
        public async Task<string> GetExtensionProperty(string extNumber, string prop)
        {
            var success = string.Empty;
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var json = BuildJsonParameterList(new List<string>
                    {
                        "extNumber", extNumber,
                        "prop", prop
                    });

                    var path = $"GetExtensionProperty/"+ json;

                    var response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        success = JsonConvert.DeserializeObject<string>(jsonResult);
                    }
                }
            }
            catch(Exception ex)
            {
                _log.Error("GetExtensionProperty:" + ex.ToString());
            }

            return success;
        }
        /// <summary>
        /// Returns every extension the server sends for this cloneDepth. Unlike
        /// GetExtensionByNumber, it does not rewrite VMPIN or AuthPassword.
        /// </summary>
        public async Task<List<Extension>> GetExtensions(int cloneDepth)
        {
            var extensions = new List<Extension>();
            try
            {
                var jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var path = $"GetExtensions/{cloneDepth}";

                    var response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        extensions = JsonConvert.DeserializeObject<List<Extension>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetExtensions:" + ex.ToString());
            }

            return extensions;
        }

        /// <summary>
        /// Same list-fetch pattern as GetExtensions, deserializing into IVR objects.
        /// </summary>
        public async Task<List<IVR>> GetIVRs(int cloneDepth)
        {
            var ivrs = new List<IVR>();
            try
            {
                var jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var path = $"GetIVRs/{cloneDepth}";

                    var response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        ivrs = JsonConvert.DeserializeObject<List<IVR>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetIVRs:" + ex.ToString());
            }

            return ivrs;
        }

        /// <summary>
        /// Returns no result, so callers cannot learn whether the delete happened. ivrNumber goes
        /// into the path unescaped.
        /// </summary>
        public async Task DeleteIVR(string ivrNumber)
        {
            try
            {
                var jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var path = $"DeleteIVR/{ivrNumber}";

                    // The response is not read, so the task completes the same way for any status
                    // code; only thrown exceptions reach the log.
                    var response = await restClient.GetAsync(path);
                }
            }
            catch(Exception ex)
            {
                _log.Error("DeleteIVR:" + ex.ToString());
            }
        }

        /// <summary>
        /// Encodes the prompt file path with EncodeBase64UTF8, while ivrNumber is sent as given.
        /// </summary>
        public async Task<bool> UpdateIVRPrompt(string ivrNumber ,string ivrPromptFilePath)
        {
            var isUpdated = false;

            try
            {
                var jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var encodedString = EncodeBase64UTF8(ivrPromptFilePath);
                    var json = BuildJsonParameterList(new List<string>
                    {
                        "ivrNumber", ivrNumber,
                        "ivrPromptFilePath", encodedString
                    });

                    var path = $"UpdateIVRPrompt/" + json;

                    // Sent through PrireDorClientHelpers.PatchAsync with restClient, the path, and
                    // the same parameter string as a text/plain body.
                    var response = await PrireDorClientHelpers.PatchAsync(restClient, path, new StringContent(json));

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        isUpdated = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch(Exception ex)
            {
                _log.Error(ex.ToString());
            }

            return isUpdated;
        }


        /// <summary>
        /// This overload sends names encoded under the keys "encodedFirstName" and
        /// "encodedLastName", while extNumber defaults to an empty string and is still included as
        /// a pair.
        /// </summary>
        public async Task<Extension> CreateExtension(string firstName, string lastName, string extNumber = "")
        {
            var newExtensionObject = new Extension();
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var encodedFirstName = EncodeBase64UTF8(firstName);
                    var encodedLastName = EncodeBase64UTF8(lastName);
                    var json = BuildJsonParameterList(new List<string>
                    {
                        "encodedFirstName", encodedFirstName,
                        "encodedLastName", encodedLastName,
                        "extNumber", extNumber
                    });

                    var path = $"Extensions/" + json;

                    // Posts to "Extensions/" plus the parameter string, and repeats that string as
                    // a text/plain body.
                    var response = await restClient.PostAsync(path, new StringContent(json));

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        newExtensionObject = JsonConvert.DeserializeObject<Extension>(jsonResult);

                    }
                }
            }
            catch(Exception ex)
            {
                _log.Error("CreateExtension:" + ex.ToString());
            }

            return newExtensionObject;
        }

        /// <summary>
        /// Any call that passes email, mobile, vmPin, department or templateExtension can bind only
        /// to this overload. It posts a JSON object body to the bare "Extensions" path instead of
        /// putting parameters in the URL.
        /// </summary>
        public async Task<Extension> CreateExtension(string firstName, string lastName, string extNumber = "", 
            string email = "", string mobile = "", string vmPin = "", string department ="", string templateExtension = "")
        {
            var newExtensionObject = new Extension();
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // Only non-blank inputs become keys, so null, empty or whitespace values are
                    // left out of the request entirely rather than sent as empty strings.
                    var parameters = new Dictionary<string, string>();
                    if (!string.IsNullOrWhiteSpace(firstName))
                        parameters["encodedFirstName"] = EncodeBase64UTF8(firstName);
                    if (!string.IsNullOrWhiteSpace(lastName))
                        parameters["encodedLastName"] = EncodeBase64UTF8(lastName);
                    if (!string.IsNullOrWhiteSpace(extNumber))
                        parameters["extNumber"] = extNumber;
                    // Email goes through EncodeBase64UTF8 like the names; mobile, vmPin,
                    // department and templateExtension are sent as given.
                    if (!string.IsNullOrWhiteSpace(email))
                        parameters["encodedEmail"] = EncodeBase64UTF8(email);
                    if (!string.IsNullOrWhiteSpace(mobile))
                        parameters["mobile"] = mobile;
                    if (!string.IsNullOrWhiteSpace(vmPin))
                        parameters["vmPin"] = vmPin;
                    if (!string.IsNullOrWhiteSpace(department))
                        parameters["department"] = department;
                    if (!string.IsNullOrWhiteSpace(templateExtension))
                        parameters["templateExtension"] = templateExtension;

                    // For example, firstName "Ann", lastName " " and extNumber "105" produce an
                    // object with just "encodedFirstName" (the encoded "Ann") and "extNumber":
                    // "105".
                    var json = JsonConvert.SerializeObject(parameters);

                    // Here the content is explicitly UTF-8 with the application/json media type,
                    // unlike the text/plain bodies used elsewhere in this class.
                    var response = await restClient.PostAsync("Extensions", new StringContent(json, Encoding.UTF8, "application/json"));

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        newExtensionObject = JsonConvert.DeserializeObject<Extension>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("CreateExtension:" + ex.ToString());
            }

            return newExtensionObject;
        }

        /// <summary>
        /// Creates the extension with a GET request, putting every value in the path without
        /// encoding. addExtIntoDepts is sent as bool.ToString, so the default gives "True".
        /// </summary>
        public async Task<Extension> CreateExtensionByTemplateExtension(string extNumber, string templateExtNumber, string newFirstName, 
            string newLastName, string outboundCallerID, string mobileNumber, string emailAddress
       ,bool addExtIntoDepts = true)
        {
            var newExtensionObject = new Extension();
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var json = BuildJsonParameterList(new List<string>
                    {
                        "extNumber", extNumber,
                        "templateExtNumber", templateExtNumber, 
                        "newFirstName", newFirstName,
                        "newLastName", newLastName,
                        "outboundCallerID", outboundCallerID,
                        "mobileNumber", mobileNumber,
                        "emailAddress", emailAddress,
                        "addExtIntoDepts", addExtIntoDepts.ToString()
                    });

                    var path = $"CreateExtensionByTemplateExtension/" + json;

                    var response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        // The fallback is a new empty Extension, so a failed creation returns a
                        // default-valued object rather than null.
                        newExtensionObject = JsonConvert.DeserializeObject<Extension>(jsonResult);

                    }
                }
            }
            catch(Exception ex)
            {
                _log.Error("CreateExtensionByTemplateExtension:" + ex.ToString());
            }

            return newExtensionObject;
        }

        /// <summary>
        /// The result variable holds a Group despite its name. The group name is encoded, then sent
        /// both in the path and as a text/plain POST body.
        /// </summary>
        public async Task<Group> CreateGroup(string groupName)
        {
            var newExtensionObject = new Group();
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var encodedgroupName = EncodeBase64UTF8(groupName);
                    var json = BuildJsonParameterList(new List<string>
                    {
                        "groupName", encodedgroupName
                    });

                    var path = $"CreateGroup/" + json;

                    var response = await restClient.PostAsync(path, new StringContent(json));

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        newExtensionObject = JsonConvert.DeserializeObject<Group>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("CreateGroup:" + ex.ToString());
            }

            return newExtensionObject;
        }
        /// <summary>
        /// extNumber is appended unescaped to "IsSysAdmin/". The result is false on any failure, so
        /// false does not distinguish "not an admin" from "could not check".
        /// </summary>
        public async Task<bool> IsSysAdmin(string extNumber)
        {
            var isSysAdmin = false;
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var path = $"IsSysAdmin/" + extNumber;

                    var response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = await response.Content.ReadAsStringAsync();
                        isSysAdmin = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch(Exception ex)
            {
                _log.Error("IsSysAdmin:" + ex.ToString());
            }

            return isSysAdmin;
        }
    }
}

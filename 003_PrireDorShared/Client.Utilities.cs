/*
 * Wraps calls to a relay web service behind async methods of the partial Client class, with token
 * state kept in static fields shared by every instance. Each call first goes through RefreshToken,
 * which under a semaphore fetches a JWT from the Authenticate endpoint when none is held or the
 * current one is within 30 seconds of expiry. It then records the token's expiry and installs it
 * as the Bearer header on the static HttpClient. Command methods build a relative path from a
 * command name plus a raw value, a Base64Url-encoded value or quoted key/value text from
 * BuildJsonParameterList, send it and deserialize the body. Failures are logged and become a
 * default result: false, an empty string or -1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Net.Http.Json;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using Serilog.Core;
using Models = PrireDor.Models;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Cryptography;
using PrireDor.Models.TcxClones;
using LanvoLix.Common;
using LanvoLix.Licensing;
using Task = System.Threading.Tasks.Task;

namespace PrireDor.Shared
{
    public partial class Client
    {
        /// <summary>
        /// Static, so every Client instance shares this one client, its default headers and the
        /// Bearer token GetToken places there; commands send relative paths, which HttpClient
        /// resolves against its BaseAddress.
        /// </summary>
        public static HttpClient restClient = new HttpClient();

        /// <summary>
        /// UTC expiry of the current token, taken from its exp claim; DateTime.MinValue means no
        /// token has been obtained yet and forces a fetch in RefreshToken.
        /// </summary>
        private static DateTime tokenExpiration = DateTime.MinValue;
        private static DateTimeOffset tokenExpirationUtc = DateTimeOffset.MinValue;
        /// <summary>
        /// One permit, so at most one caller at a time runs the check-and-fetch section of
        /// RefreshToken; WaitAsync lets waiting callers yield instead of blocking a thread.
        /// </summary>
        private static readonly SemaphoreSlim tokenSemaphore = new SemaphoreSlim(1, 1);
        private static TimeSpan _serverClockSkew = TimeSpan.Zero;
        /// <summary>
        /// Raw JWT from the last successful Authenticate response, the same value placed in the
        /// Authorization header.
        /// </summary>
        private static string tokenString = string.Empty;
        private static bool AuthRequired = false;
        /// <summary>
        /// Directory prefix that ReadJSONValues joins with /appsettings.json to find the PublicKey
        /// setting.
        /// </summary>
        private static string commonAppSettingsGlobalPath = string.Empty;

        #region RelayService Calls

        // PrireDor Calls Only

        /// <summary>
        /// Get current transcription Price
        /// </summary>
        /// <returns></returns>
        public async Task<decimal> GetCurrentTrascriptionPrice()
        {
            // -1 is returned when the token check fails, the status is not a success or an
            // exception is caught, which keeps it apart from a real price of zero.
            decimal success = decimal.MinusOne;
            try
            {
                // RefreshToken returns the status name of a fresh Authenticate call, or OK when
                // the held token is still good; only Unauthorized, compared in any case, stops the
                // request, so other failed statuses still send it with whatever header is set.
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != Models.Cloud.Commands.Unauthorized.ToString().ToLower())
                {
                    // Path is the command name plus a trailing slash, with no parameters.
                    string path = Models.Cloud.Commands.ProcessWavFileTranscription.ToString() + "/";
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // The body is expected to be a bare JSON number.
                        success = JsonConvert.DeserializeObject<decimal>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// Update External Rule
        /// </summary>
        /// <param name="extNumber"></param>
        /// <param name="did"></param>
        /// <param name="forwardToNumber"></param>
        /// <param name="forwardType"></param>
        /// <returns></returns>
        public async Task<bool> UpdateExternalLineForwardRule(string extNumber, string did, string forwardToNumber, DestinationType forwardType)
        {
            bool isUpdated = false;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != Models.Cloud.Commands.Unauthorized.ToString().ToLower())
                {
                    // Flat list read in pairs by BuildJsonParameterList: each odd position is a
                    // key and the next one its value; the enum goes in by its member name.
                    var parameters = new List<string>
                    {
                        "extNumber", extNumber,
                        "did", did,
                        "forwardToNumber", forwardToNumber,
                        "forwardType", forwardType.ToString()
                    };

                    // With extNumber 101 and did 200 the text begins { 'extNumber': '101', 'did':
                    // '200', and it travels as the last path segment of a GET, not as a body.
                    string json = BuildJsonParameterList(parameters);

                    string path = nameof(Models.Cloud.Commands.UpdateExternalLineForwardRule) + "/" + json;
                    HttpResponseMessage response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // The body is read as a JSON boolean; a non-success status leaves false.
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

        /// <summary>
        /// Reboot Phones
        /// </summary>
        /// <param name="extension"></param>
        /// <returns></returns>
        public async Task<bool> RebootPhonesForExtensionSip(string extension)
        {
            bool isUpdated = false;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != Models.Cloud.Commands.Unauthorized.ToString().ToLower())
                {
                    // The extension is appended as is, as the final path segment.
                    string path = nameof(Models.Cloud.Commands.RebootPhonesForExtensionSip) + "/" + extension;
                    HttpResponseMessage response = await restClient.GetAsync(path);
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

        /// <summary>
        /// Auto Provision Phones
        /// </summary>
        /// <param name="extension"></param>
        /// <returns></returns>
        public async Task<bool> AutoProvisionPhonesForExtensionSip(string extension)
        {
            bool isUpdated = false;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != Models.Cloud.Commands.Unauthorized.ToString().ToLower())
                {
                    // Same shape as the reboot call, only the command name in the path differs.
                    string path = nameof(Models.Cloud.Commands.AutoProvisionPhonesForExtensionSip) + "/" + extension;
                    HttpResponseMessage response = await restClient.GetAsync(path);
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

        /// <summary>
        /// Move Phone From "X" to "Y"
        /// </summary>
        /// <param name="fromExtension"></param>
        /// <param name="toExtension"></param>
        /// <param name="autoProv"></param>
        /// <param name="reboot"></param>
        /// <param name="firstName"></param>
        /// <param name="lastName"></param>
        /// <returns></returns>
        public async Task<bool> MoveAllPhoneDevices(string fromExtension, string toExtension, bool autoProv, bool reboot, string firstName, string lastName)
        {
            bool isUpdated = false;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != Models.Cloud.Commands.Unauthorized.ToString().ToLower())
                {
                    // bool.ToString() yields True or False, so the server receives those
                    // capitalized words as quoted strings.
                    var parameters = new List<string>
                    {
                        "fromExtension", fromExtension,
                        "toExtension", toExtension,
                        "autoProv", autoProv.ToString(),
                        "reboot", reboot.ToString(),
                        "firstName", firstName,
                        "lastName", lastName
                    };

                    string json = BuildJsonParameterList(parameters);

                    string path = nameof(Models.Cloud.Commands.MoveAllPhoneDevices) + "/" + json;
                    HttpResponseMessage response = await restClient.GetAsync(path);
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

        /// <summary>
        /// Delete all voicemails for selected Extension
        /// </summary>
        /// <param name="extNumber"></param>
        /// <returns></returns>
        public async Task<bool> ExtensionDeleteAllVoicemails(string extNumber, bool delGreeting)
        {
            bool success = false;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != Models.Cloud.Commands.Unauthorized.ToString().ToLower())
                {
                    var parameters = new List<string>
                    {
                        "extNumber", extNumber,
                        "delGreeting", delGreeting.ToString()
                    };

                    string json = BuildJsonParameterList(parameters);


                    // Path is ExtensionDeleteAllVoicemails/ followed by the two-pair parameter
                    // text.
                    string path = nameof(Models.Cloud.Commands.ExtensionDeleteAllVoicemails) + "/" + json;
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


        /// <summary>
        /// Log Note
        /// </summary>
        /// <param name="logType"></param>
        /// <param name="msg"></param>
        void TextLog(string logType, string msg)
        {
            try
            {
                // Fixed absolute path; File.AppendText creates the file when missing but not its
                // folder, so a missing folder ends in the general catch below.
                string folderPath = "/etc/lanvolix/ClientLog.txt";
                using (StreamWriter sw = File.AppendText(folderPath))
                {
                    DateTime now = DateTime.Now;
                    // Format is short date, a colon, short time, then type and message each
                    // preceded by two spaces; only the message is echoed to the console.
                    sw.WriteLine(now.ToShortDateString() + ":" + now.ToShortTimeString() + "  " + logType + "  " + msg);
                    System.Console.WriteLine(msg);
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                Console.WriteLine("Permission denied. Try running the application with elevated privileges (sudo).");
                Console.WriteLine(ex.Message);
            }
            catch (Exception ex)
            {
                Console.WriteLine("An error occurred while creating the file.");
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Build String of Parameters for web command
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        static string BuildJsonParameterList(List<string> parameters)
        {
            // Turns a flat key/value list into single-quoted, JSON-like text, escaping each item
            // with EscapeParam.
            string json = string.Empty;
            StringBuilder paramList = new StringBuilder();
            paramList.Append("{ ");

            // cnt starts at 1, so odd counts are keys followed by ': ' and even counts are values
            // followed by ', '.
            int cnt = 1;
            foreach (string param in parameters)
            {
                if (cnt % 2 != 0)
                    paramList.Append("'" + EscapeParam(param) + "': ");
                else
                    paramList.Append("'" + EscapeParam(param) + "', ");
                cnt++;
            }
            paramList.Append("}");
            json = paramList.ToString();

            // Remove last comma from last parameter
            int indexLastComma = json.LastIndexOf(",", System.StringComparison.Ordinal);
            // With an even count, the trailing ', ' after the final value is the last comma even
            // when values contain commas, so { 'a': '1', 'b': '2', } becomes { 'a': '1', 'b': '2'
            // }; an empty list yields { } with no comma, LastIndexOf gives -1 and Remove throws.
            json = json.Remove(indexLastComma, 1).Insert(indexLastComma, string.Empty);

            return json;
        }

        /// <summary>
        /// Null becomes empty; backslashes are doubled before quotes get a backslash, since the
        /// reverse order would double the backslash just added, e.g. it's becomes it\'s.
        /// </summary>
        private static string EscapeParam(string value)
        {
            return (value ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
        }

        #endregion


        public async Task<string> TestSqlConnection(string sqlConnectionString)
        {
            string result = string.Empty;

            try
            {
                // The RefreshToken result is not checked here, so the request is sent whatever
                // status came back.
                await RefreshToken();

                // Passed through Helpers.Base64UrlEncode before becoming a single path segment.
                sqlConnectionString = Helpers.Base64UrlEncode(sqlConnectionString);
                string path = Models.Cloud.Commands.TestSqlConnection.ToString() + "/" + sqlConnectionString;
                HttpResponseMessage response = await restClient.GetAsync(path);

                if (response.IsSuccessStatusCode)
                {
                    result = await response.Content.ReadAsStringAsync();
                    // The body is a JSON string, so deserializing strips its quotes and unescapes
                    // it.
                    result = JsonConvert.DeserializeObject<string>(result);
                }
                response.Dispose();
            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
                // On an exception the caller gets the exception text in place of the server's
                // answer.
                result = ex.ToString();
            }

            // Replaces literal backslash-r-backslash-n text with real line breaks; an empty result
            // from a non-success status stays empty.
            result = result.Replace("\\r\\n", Environment.NewLine);

            return result;
        }

        public async Task<bool> TestLanvoLixServerConnection(string uri)
        {
            // False covers a non-success status, an exception, or a body that reads false.
            bool result = false;

            try
            {
                await RefreshToken();

                // Encoded the same way as the SQL connection string above before becoming a path
                // segment.
                uri = Helpers.Base64UrlEncode(uri);
                string path = Models.Cloud.Commands.TestLanvoLixServerConnection.ToString() + "/" + uri;
                HttpResponseMessage response = await restClient.GetAsync(path);

                if (response.IsSuccessStatusCode)
                {
                    string responsresult = await response.Content.ReadAsStringAsync();
                    result = JsonConvert.DeserializeObject<bool>(responsresult);
                }
                response.Dispose();
            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
                result = false;
            }

            return result;
        }

        public async Task<bool> CheckTranscriptionSupport()
        {
            bool result = false;

            try
            {
                await RefreshToken();

                // Path is Transcription/Support/; here only the exception message, not the full
                // exception, is logged.
                string path = Models.Cloud.Commands.Transcription.ToString() + "/Support/";
                HttpResponseMessage response = await restClient.GetAsync(path);
                if (response.IsSuccessStatusCode)
                {
                    string responsresult = await response.Content.ReadAsStringAsync();
                    result = JsonConvert.DeserializeObject<bool>(responsresult);
                }
                response.Dispose();
            }
            catch (Exception ex)
            {
                _log.Error("CheckTranscriptionSupport(): Error: " + ex.Message.ToString());
                result = false;
            }

            return result;
        }

        #region Request and Response Responder Methods

        /// <summary>
        /// Replaces the values under FirstName, LastName, Email, Company and Other with Base64 of
        /// their UTF-8 bytes and returns the same dictionary; the switch matches keys exactly,
        /// other keys are untouched, and a null value under a listed key makes EncodeBase64UTF8
        /// throw.
        /// </summary>
        public Dictionary<string, string> Base64UTF8EncodeContact(Dictionary<string, string> properties)
        {
            foreach (var prop in properties)
            {
                switch (prop.Key)
                {
                    case "FirstName":
                        properties["FirstName"] = EncodeBase64UTF8(prop.Value);
                        break;
                    case "LastName":
                        properties["LastName"] = EncodeBase64UTF8(prop.Value);
                        break;
                    case "Email":
                        properties["Email"] = EncodeBase64UTF8(prop.Value);
                        break;
                    case "Company":
                        properties["Company"] = EncodeBase64UTF8(prop.Value);
                        break;
                    case "Other":
                        properties["Other"] = EncodeBase64UTF8(prop.Value);
                        break;
                }
            }

            return properties;
        }

        /// <summary>
        /// Standard Base64 of the UTF-8 bytes, e.g. Ann (41 6E 6E) becomes QW5u; GetBytes throws
        /// ArgumentNullException on null input.
        /// </summary>
        public static string EncodeBase64UTF8(string unencodedString)
        {
            string encoded = string.Empty;
            byte[] encbuff = System.Text.Encoding.UTF8.GetBytes(unencodedString);
            encoded = Convert.ToBase64String(encbuff);
            return encoded;
        }

        async Task<string> GetToken_old()
        {
            // Stays null if an exception occurs before a response arrives; otherwise it holds the
            // status name, such as OK or Unauthorized, whether or not the call succeeded.
            string responseStatus = null;
            try
            {
                await ReadJSONValues();

                Models.Cloud.AuthModel creds = new Models.Cloud.AuthModel();
                creds.PublicKey = RelaySettings.PublicKey;

                var response = await restClient.PostAsJsonAsync<Models.Cloud.AuthModel>(nameof(Models.Cloud.Commands.Authenticate), creds);
                responseStatus = response.StatusCode.ToString();
                if (response.IsSuccessStatusCode)
                {
                    string token = await response.Content.ReadAsStringAsync();

                    // The body must be a JSON object with a token property; its value is read
                    // through dynamic access and assigned as a string.
                    dynamic json = JToken.Parse(token);
                    tokenString = json.token;
                    GetTokenExpiration(tokenString);
                    try
                    {
                        // Logging failures are swallowed so they cannot skip setting the header
                        // below.
                        _log?.Information(
                            "Token received. SystemTime={sys}, UtcTime={utc}, ExpirationUtc={exp}",
                            DateTime.Now, DateTime.UtcNow, tokenExpiration);
                    }
                    catch { }
                    // Set on the static client, so every later request from any Client instance
                    // carries this token.
                    restClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tokenString);
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetToken ERR: ", ex);
            }

            return responseStatus;
        }


        async Task<string> RefreshToken()
        {
            // OK is returned when no fetch is needed, so callers only see another status when
            // GetToken actually runs.
            string responseStatus = "OK";

            try
            {
                // Refresh starts 30 seconds before expiry: with an expiry of 12:00:00 UTC, a call
                // at 11:59:31 fetches a new token while one at 11:59:29 reuses the held one.
                bool needsRefresh =
                    tokenExpiration == DateTime.MinValue ||
                    DateTime.UtcNow > tokenExpiration.AddSeconds(-30);

                if (needsRefresh)
                {
                    await tokenSemaphore.WaitAsync();
                    try
                    {
                        // Checked again after entering the semaphore because another caller may
                        // have fetched a token while this one waited; without it each queued
                        // caller would request its own token.
                        needsRefresh =
                            tokenExpiration == DateTime.MinValue ||
                            DateTime.UtcNow > tokenExpiration.AddSeconds(-30);

                        if (needsRefresh)
                        {
                            // If the fetch fails, tokenExpiration keeps its earlier value, so the
                            // next call tries again.
                            responseStatus = await GetToken();
                        }
                    }
                    finally
                    {
                        // Released in finally so an exception inside the fetch cannot leave the
                        // gate closed for every later caller.
                        tokenSemaphore.Release();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetTokenExpiration ERR: ", ex.ToString());
            }

            return responseStatus;
        }

        async Task<string> GetToken()
        {
            string responseStatus = null;
            try
            {
                // Reloads PublicKey from appsettings.json on every fetch, so a changed key is used
                // at the next refresh.
                await ReadJSONValues();

                Models.Cloud.AuthModel creds = new Models.Cloud.AuthModel();
                creds.PublicKey = RelaySettings.PublicKey;

                // Posts the AuthModel as a JSON body to the relative Authenticate path.
                var response = await restClient.PostAsJsonAsync<Models.Cloud.AuthModel>(
                    nameof(Models.Cloud.Commands.Authenticate),
                    creds
                );
                responseStatus = response.StatusCode.ToString();
                if (response.IsSuccessStatusCode)
                {
                    string token = await response.Content.ReadAsStringAsync();
                    dynamic json = JToken.Parse(token);
                    tokenString = json.token;

                    // Expiry is recorded before the header is replaced; if the token cannot be
                    // decoded, GetTokenExpiration only logs and tokenExpiration stays unchanged.
                    GetTokenExpiration(tokenString);
                    restClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tokenString);
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetToken ERR: ", ex.Message + " ex.InnerException: " + (ex.InnerException != null ? ex.InnerException.Message : string.Empty));
            }

            return responseStatus;
        }

        async Task ReadJSONValues()
        {
            try
            {
                // Newtonsoft parses the file into a dynamic object whose top-level PublicKey is
                // copied; a read or parse failure is logged and leaves RelaySettings.PublicKey as
                // it was.
                string json = File.ReadAllText(commonAppSettingsGlobalPath + "/appsettings.json");
                dynamic jsonObj = JsonConvert.DeserializeObject(json);
                RelaySettings.PublicKey = jsonObj["PublicKey"];
            }
            catch (Exception ex)
            {
                _log.Error("ReadJSONValues ERR: ", ex.Message);
            }
        }

        void GetTokenExpiration(string tokenString)
        {
            try
            {
                // This constructor only decodes the header and payload; nothing is validated.
                var token = new JwtSecurityToken(tokenString);
                long expURLsec = Convert.ToInt64(token.Payload.Exp);
                // exp counts seconds since the Unix epoch; it becomes a UTC DateTime so
                // RefreshToken can compare it with DateTime.UtcNow.
                tokenExpiration = DateTimeOffset.FromUnixTimeSeconds(expURLsec).UtcDateTime;
                try
                {
                    _log.Information(
                        "Token received. SystemTime={sys}, UtcTime={utc}, ExpirationUtc={exp}",
                        DateTime.Now, DateTime.UtcNow, tokenExpiration);
                }
                catch (Exception ex)
                {
                    _log.Error("GetTokenExpiration ERR: ", ex.Message.ToString());
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetTokenExpiration ERR: ", ex.Message.ToString());
            }
        }
        private static string TokenFingerprint(string token)
        {
            if (string.IsNullOrEmpty(token)) return "<none>";
            try
            {
                using (var sha = SHA256.Create())
                {
                    var bytes = Encoding.UTF8.GetBytes(token);
                    var hash = sha.ComputeHash(bytes);
                    // Print first 4 bytes of the hash as hex
                    return BitConverter.ToString(hash, 0, 4).Replace("-", "").ToLowerInvariant();
                }
            }
            catch { return "<err>"; }
        }

        #endregion

        #region ltc2 protect functions

        public async Task<string> ProductLicenseVerification(string vtProduct)
        {
            string result = string.Empty;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != Models.Cloud.Commands.Unauthorized.ToString().ToLower())
                {
                    // The request comes from LanvoLixLicenseManager and is sent as a JSON POST
                    // body, unlike the relay commands above that carry data in the path.
                    ProductLicenseRequest request = LanvoLixLicenseManager.GetProductLicenseRequest(vtProduct);
                    string json = JsonConvert.SerializeObject(request);
                    string path = nameof(Models.Cloud.Commands.ProductLicense);
                    HttpContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    HttpResponseMessage response = await restClient.PostAsync(path, content);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // The body is a JSON string; on any failure the result stays empty.
                        result = JsonConvert.DeserializeObject<string>(jsonResult);
                    }

                }
            }
            catch (Exception ex)
            {
                _log.Error(ex.Message.ToString());
            }

            return result;
        }

        #endregion
    }
}

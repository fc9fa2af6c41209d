/*
 * Wraps server endpoints for prompts, text-to-speech, call flow (CFD) files, company contacts,
 * voicemail and call recordings as async methods on the partial Client class. Each method follows
 * the same path: await RefreshToken, skip the request when its lowercased result is
 * "unauthorized", build a relative path or body, send it through restClient, and on a 2xx status
 * turn the response text into the return value with Json.NET. Most parameters travel inside the
 * URL path, either as raw segments or as one segment built by BuildJsonParameterList from an
 * alternating name/value list, with some values first passed through EncodeBase64UTF8. Exceptions
 * never reach the caller: they are written to _log and the method returns its starting default,
 * such as false, an empty list, a new Contact or "Error", while a non-2xx status returns that
 * default without logging.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using PrireDor.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace PrireDor.Shared
{
    public partial class Client
    {
        /// <summary>
        /// Asks the server to turn ttsText into speech stored under fileNameWithOutExtension. Every
        /// argument, including the AWS key pair, goes into one path segment built by
        /// BuildJsonParameterList, and none of them is passed through EncodeBase64UTF8. isSSML
        /// travels as bool.ToString(), so as "True" or "False". The result is the server's JSON
        /// boolean; false also covers an unauthorized token, a non-2xx status and any exception.
        /// </summary>
        public async Task<bool> AmazonPollyTTS(string ttsText, string voiceId, string languageCode, string region, string awsAccessKeyId, string awsSecretAccessKey, string fileNameWithOutExtension, string engine = "Standard", bool isSSML = false)
        {
            bool status = false;

            try
            {
                // RefreshToken runs before each request in these methods; a null result makes
                // ToLower throw, which lands in the catch and leaves the default result in place.
                string jwtResponse = await RefreshToken();

                // The check is case-insensitive through ToLower, so "Unauthorized" and
                // "UNAUTHORIZED" both stop the call before any request is sent; every other string
                // lets it proceed.
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // The list must alternate name then value; the pairs reach
                    // BuildJsonParameterList in exactly this order.
                    string json = BuildJsonParameterList(new List<string>() { "ttsText", ttsText,
                        "voiceId", voiceId, "languageCode", languageCode, "region", region, "awsAccessKeyId", awsAccessKeyId, "awsSecretAccessKey", awsSecretAccessKey,
                        "fileNameWithOutExtension", fileNameWithOutExtension, "engine", engine, "isSSML", isSSML.ToString() });

                    // The built parameter text becomes the single segment after "AmazonPollyTTS/",
                    // so the whole call is a GET with no body.
                    string path = "AmazonPollyTTS/" + json;

                    // A relative path like this only works when restClient has a base address;
                    // without one HttpClient throws, and the catch turns that into false.
                    var response = await restClient.GetAsync(path);

                    // Only a 2xx status reads the body; any other status returns false with no log
                    // entry.
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // The body must be a JSON boolean such as true; text that Json.NET cannot
                        // read as a bool throws, is caught and leaves status false.
                        status = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("UploadPromptFile:" + ex.ToString());
            }

            return status;
        }


        /// <summary>
        /// Asks the server to generate speech from TTSInput with the given model, voice, speed and
        /// format, and save it as fileNameWithOutExtension under destinationPath. The text travels
        /// under the parameter name "input", not "TTSInput". Returns the server's JSON boolean, or
        /// false on an unauthorized token, non-2xx status or exception.
        /// </summary>
        public async Task<bool> OpenAITTS(string openAIBaseAddress, string openAIAPIKey, string model, string voice, string speed, string format, string TTSInput, string destinationPath, string fileNameWithOutExtension)
        {
            bool status = false;

            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // Only these five free-text values are encoded, by reassigning the parameters
                    // so the later BuildJsonParameterList call sees the encoded forms; model,
                    // voice, speed and format go exactly as given, so the server must decode
                    // precisely this set.
                    openAIBaseAddress = EncodeBase64UTF8(openAIBaseAddress);
                    openAIAPIKey = EncodeBase64UTF8(openAIAPIKey);
                    TTSInput = EncodeBase64UTF8(TTSInput);
                    destinationPath = EncodeBase64UTF8(destinationPath);
                    fileNameWithOutExtension = EncodeBase64UTF8(fileNameWithOutExtension);

                    string json = BuildJsonParameterList(new List<string>() { "openAIBaseAddress", openAIBaseAddress,
                        "openAIAPIKey", openAIAPIKey, "model", model, "voice", voice,
                        "speed", speed, "format", format, "input", TTSInput, "destinationPath", destinationPath,
                        "fileNameWithOutExtension", fileNameWithOutExtension});

                    string path = "OpenAITTS/" + json;

                    var response = await restClient.GetAsync(path);

                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        status = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("OpenAITTS: Error: " + ex.ToString());
            }

            return status;
        }

        /// <summary>
        /// Uploads a local file as a multipart form POST to "UploadPromptFile", with the
        /// overwriteFile and backupExisting flags as text fields. The result comes from a text
        /// check on the response body rather than a JSON parse.
        /// </summary>
        public async Task<bool> UploadPromptFile(string sourcePath, bool overwriteFile, bool backupExisting)
        {
            bool status = false;

            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // A missing file is not treated as an error: no request is made, nothing is
                    // logged and false is returned.
                    if (File.Exists(sourcePath))
                    {
                        MultipartFormDataContent multipart = new MultipartFormDataContent();
                        // Flags go as bool.ToString(), so as "True" or "False", in fields named
                        // after the parameters.
                        multipart.Add(new StringContent(overwriteFile.ToString()), "overwriteFile");
                        multipart.Add(new StringContent(backupExisting.ToString()), "backupExisting");
                        // The whole file is read into memory at once and sent in a part named
                        // "files"; the part's file name is only the last segment of sourcePath,
                        // e.g. C:\prompts\greeting.wav is sent as greeting.wav.
                        multipart.Add(new ByteArrayContent(File.ReadAllBytes(sourcePath)), "files", Path.GetFileName(sourcePath));
                        var path = "UploadPromptFile";

                        var response = await restClient.PostAsync(path, multipart);
                        if (response.IsSuccessStatusCode)
                        {
                            string jsonResult = await response.Content.ReadAsStringAsync();
                            // Success is an ordinal substring test: a body of true, "true" or any
                            // text holding the lowercase word true counts, while True or an empty
                            // body leaves status false.
                            if (jsonResult.Contains("true")) status = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("UploadPromptFile:" + ex.ToString());
            }

            return status;
        }

        /// <summary>
        /// Convenience overload that passes true for both flags, so an existing prompt is
        /// overwritten and the old one backed up.
        /// </summary>
        public async Task<bool> UploadPromptFile(string sourcePath)
        {
            return await UploadPromptFile(sourcePath, true, true);
        }

        /// <summary>
        /// Fetches prompt file names, expecting the body to be a plain JSON array of strings.
        /// </summary>
        public async Task<List<string>> GetPromptFiles()
        {
            List<string> success = new List<string>();

            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "PromptFiles/";


                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // A JSON null body makes DeserializeObject return null, so callers can get
                        // null here instead of the empty list returned on other failures.
                        success = JsonConvert.DeserializeObject<List<string>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetPromptFiles:" + ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// Lists audio files in a named CFD folder. cfdFolderName is appended unencoded as a raw
        /// path segment, and the names arrive as a JSON string that is parsed by hand below.
        /// </summary>
        public async Task<List<string>> ListAudioFilesInCFDFolder(string cfdFolderName)
        {
            List<string> audioFiles = new List<string>();
            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "ListAudioFilesInCFDFolder/" + cfdFolderName;

                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // The body is a JSON string whose content is itself an array literal, so
                        // it is first read as a string and then taken apart with string
                        // operations.
                        string commaSeparatedList = JsonConvert.DeserializeObject<string>(jsonResult);
                        // Dropping the first and last characters removes the brackets, then every
                        // double quote is removed. For example ["a.wav","b.wav"] becomes
                        // "a.wav","b.wav" and then a.wav,b.wav. A string shorter than two
                        // characters makes Substring throw, and the method returns an empty list.
                        commaSeparatedList = commaSeparatedList.Substring(1, commaSeparatedList.Length - 2).Replace("\"", "");
                        // Splitting on commas yields one entry per name; an empty array [] leaves
                        // an empty string, which splits into a list holding one empty entry rather
                        // than an empty list.
                        audioFiles = commaSeparatedList.Split(',').ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("ListAudioFilesInCFDFolder:" + ex.ToString());
            }

            return audioFiles;
        }

        /// <summary>
        /// Same request shape and hand parsing as ListAudioFilesInCFDFolder but against the
        /// ListAudioFilesInCFDFolder2 endpoint, so the same bracket trimming, quote removal and
        /// one-empty-entry result for [] apply.
        /// </summary>
        public async Task<List<string>> ListAudioFilesInCFDFolder2(string cfdFolderName)
        {
            List<string> audioFiles = new List<string>();
            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "ListAudioFilesInCFDFolder2/" + cfdFolderName;

                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        string commaSeparatedList = JsonConvert.DeserializeObject<string>(jsonResult);
                        commaSeparatedList = commaSeparatedList.Substring(1, commaSeparatedList.Length - 2).Replace("\"", "");
                        audioFiles = commaSeparatedList.Split(',').ToList();
                    }
                }
            }

            catch (Exception ex)
            {
                _log.Error("ListAudioFilesInCFDFolder2:" + ex.ToString());
            }

            return audioFiles;
        }

        /// <summary>
        /// Asks the server to copy an existing prompt for a VAD destination, naming it by
        /// promptFileName and vadFolderPrefix packed into one path segment. Both values go
        /// unencoded, unlike DeleteTempFile, which encodes its path. Returns the server's boolean,
        /// or false on any failure.
        /// </summary>
        public async Task<bool> CopyExistingPromptFileForVADDestination(string promptFileName, string vadFolderPrefix)
        {
            bool isCopied = false;
            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {


                    string json = BuildJsonParameterList(new List<string>() { "promptFileName", promptFileName, "vadFolderPrefix", vadFolderPrefix });

                    string path = "CopyExistingPromptFileForVADDestination/" + json;

                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        isCopied = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("CopyExistingPromptFileForVADDestination:" + ex.ToString());
            }
            return isCopied;
        }

        /// <summary>
        /// Asks the server to delete a temporary audio file identified by promptFileName and
        /// cfdFolderPrefix, both sent unencoded in one BuildJsonParameterList segment. Returns the
        /// server's boolean, or false on any failure.
        /// </summary>
        public async Task<bool> DeleteTempAudioFileInCFDFolder(string promptFileName, string cfdFolderPrefix)
        {
            bool isDeleted = false;
            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {


                    string json = BuildJsonParameterList(new List<string>() { "promptFileName", promptFileName, "cfdFolderPrefix", cfdFolderPrefix });

                    string path = "DeleteTempAudioFileInCFDFolder/" + json;

                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        isDeleted = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("DeleteTempAudioFileInCFDFolder:" + ex.ToString());
            }
            return isDeleted;
        }

        /// <summary>
        /// Asks the server to delete the file at a full path. The path is passed through
        /// EncodeBase64UTF8 and sent under the name FileNameWithPath, so the server receives only
        /// the encoded form.
        /// </summary>
        public async Task<bool> DeleteTempFile(string FileNameWithPath)
        {
            bool isDeleted = false;
            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {

                    var encodedString = EncodeBase64UTF8(FileNameWithPath);

                    string json = BuildJsonParameterList(new List<string>() { "FileNameWithPath", encodedString });

                    string path = "DeleteTempFile/" + json;

                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        isDeleted = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("DeleteTempFile:" + ex.ToString());
            }
            return isDeleted;
        }

        /// <summary>
        /// Counterpart of DeleteTempAudioFileInCFDFolder with vadFolderPrefix in place of
        /// cfdFolderPrefix; both values go unencoded and the result is the server's boolean or
        /// false.
        /// </summary>
        public async Task<bool> DeleteTempAudioFileInVADFolder(string promptFileName, string vadFolderPrefix)
        {
            bool isDeleted = false;
            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {


                    string json = BuildJsonParameterList(new List<string>() { "promptFileName", promptFileName, "vadFolderPrefix", vadFolderPrefix });

                    string path = "DeleteTempAudioFileInVADFolder/" + json;

                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        isDeleted = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("DeleteTempAudioFileInVADFolder:" + ex.ToString());
            }
            return isDeleted;
        }

        /// <summary>
        /// Returns the parsed response as an untyped object. With Json.NET a JSON object or array
        /// comes back as a JObject or JArray and a scalar as its primitive value, so callers must
        /// inspect or cast it. null means the request was skipped or failed, or the body was JSON
        /// null.
        /// </summary>
        public async Task<object> GetRoutePoints(string callflowName)
        {
            object Success = null;

            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "GetRoutePoints/" + callflowName;

                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        Success = JsonConvert.DeserializeObject<object>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetRoutePoints:" + ex.ToString());
            }

            return Success;
        }

        /// <summary>
        /// Publishes the call flow named callflowName through a GET to CFDPublish/ followed by the
        /// name, appended unencoded. Returns the body's JSON boolean, or false on any failure.
        /// </summary>
        public async Task<bool> CFDPublish(string callflowName)
        {
            bool Success = false;

            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "CFDPublish/" + callflowName;

                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        Success = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("CFDPublish:" + ex.ToString());
            }

            return Success;
        }

        /// <summary>
        /// Same request and result handling as CFDPublish, but sent to the GUIInstallerCFDPublish
        /// endpoint.
        /// </summary>
        public async Task<bool> GUIInstallerCFDPublish(string callflowName)
        {
            bool Success = false;

            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "GUIInstallerCFDPublish/" + callflowName;

                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        Success = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GUIInstallerCFDPublish:" + ex.ToString());
            }

            return Success;
        }

        /// <summary>
        /// Fetches call flow names as a plain JSON string array, unlike the recording and audio
        /// listings, which arrive as a string needing hand parsing. A JSON null body returns null
        /// instead of the empty list.
        /// </summary>
        public async Task<List<string>> GetAllCFDs()
        {
            List<string> cfds = new List<string>();
            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "GetAllCFDs/";


                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        cfds = JsonConvert.DeserializeObject<List<string>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetAllCFDs:" + ex.ToString());
            }

            return cfds;
        }

        /// <summary>
        /// Deletes a call flow through a GET to DeleteCFD/ plus the raw name, not through an HTTP
        /// DELETE; the result is the body's JSON boolean.
        /// </summary>
        public async Task<bool> DeleteCFD(string callflowname)
        {
            bool Success = false;

            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "DeleteCFD/" + callflowname;

                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        String jsonResult = await response.Content.ReadAsStringAsync();
                        Success = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("DeleteCFD:" + ex.ToString());
            }

            return Success;
        }

        /// <summary>
        /// actionType is appended raw after "CallFlowService/", so which values are accepted is
        /// decided by the server; the result is its JSON boolean, or false on a non-2xx status or
        /// exception.
        /// </summary>
        public async Task<bool> StartAndStopCallFlowService(string actionType)
        {
            bool success = false;

            try
            {
               string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "CallFlowService/" + actionType;

                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        success = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("StartAndStopCallFlowService:" + ex.ToString());
            }
            return success;
        }

        /// <summary>
        /// Fetches a JSON object whose values are strings and returns it as a name-to-path
        /// dictionary. A JSON null body returns null instead of the empty dictionary.
        /// </summary>
        public async Task<Dictionary<string, string>> GetPathsInfo()
        {
            Dictionary<string, string> pathsInfo = new Dictionary<string, string>();
            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "GetPathsInfo/";


                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        pathsInfo = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetPathsInfo:" + ex.ToString());
            }
            return pathsInfo;
        }

        /// <summary>
        /// Builds the path from three raw segments, e.g. requestor 101, row 7 and creator 200 give
        /// AutoVoicemail/101/7/200. Returns the server's string, or "Error" when the token is
        /// unauthorized, the status is not 2xx or an exception occurs.
        /// </summary>
        public async Task<string> AutoVoicemail(string requestorExtNumber, string dbRowId, string creatorExtNumber)
        {
            string status = "Error";
            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "AutoVoicemail/" + requestorExtNumber + "/" + dbRowId + "/" + creatorExtNumber + "";

                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        status = JsonConvert.DeserializeObject<string>(jsonResult);
                    }
                }
            }
            catch (Exception)
            {
                // The catch does not bind the exception, so the log entry holds only the method
                // name.
                _log.Error("AutoVoicemail");
            }

            return status;
        }

        /// <summary>
        /// Returns a string status like AutoVoicemail, starting from "Error", but packs extension,
        /// id and voicemailExtension into one BuildJsonParameterList segment instead of separate
        /// path segments.
        /// </summary>
        public async Task<string> AutoVoiceMailTransfer(string extension, string id, string voicemailExtension)
        {
            string status = "Error";

            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {

                    string json = BuildJsonParameterList(new List<string>() { "extension", extension, "id", id, "voicemailExtension", voicemailExtension });

                    string path = "AutoVoiceMailTransfer/" + json;

                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        status = JsonConvert.DeserializeObject<string>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                // Passes ex.Message as a separate argument for the {err} placeholder, so only the
                // message is supplied rather than the full ex.ToString() text used elsewhere.
                _log.Error("AutoVoiceMailTransfer: {err}", ex.Message);
            }
            return status;
        }

        /// <summary>
        /// Reads the version string of the CFD file at filePath. The encoded path is used directly
        /// as the segment after "CFDVersion/", without BuildJsonParameterList. string.Empty means
        /// no version was obtained.
        /// </summary>
        public async Task<string> GetCFDVersion(string filePath)
        {
            string cfdVersion = string.Empty;

            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {

                    string encodedFilePath = EncodeBase64UTF8(filePath);

                    string path = "CFDVersion/" + encodedFilePath;

                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        cfdVersion = JsonConvert.DeserializeObject<string>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetCFDVersion:" + ex.ToString());
            }
            return cfdVersion;
        }

        /// <summary>
        /// Fetches company contacts, optionally filtered by a property and value that travel as two
        /// raw path segments.
        /// </summary>
        public async Task<List<Contact>> GetCompanyContacts(string searchProperty = "", string searchValue = "")
        {
            List<Contact> contacts = new List<Contact>();

            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "";
                    // A filter is used only when both parts are non-blank: ("Department", "") or
                    // (null, "Sales") fall back to the unfiltered CompanyContacts/, while
                    // ("Department", "Sales") gives CompanyContacts/Department/Sales.
                    if (string.IsNullOrWhiteSpace(searchProperty) || string.IsNullOrWhiteSpace(searchValue))
                        path = "CompanyContacts/";
                    else
                        path = "CompanyContacts/" + searchProperty + "/" + searchValue;

                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // Json.NET maps each array element onto a Contact; a JSON null body
                        // returns null instead of the empty list.
                        contacts = JsonConvert.DeserializeObject<List<Contact>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetCompanyContacts: {err}", ex.ToString());
            }
            return contacts;
        }

        /// <summary>
        /// Uses HTTP DELETE on CompanyContacts/ plus the id, e.g. id 42 gives CompanyContacts/42.
        /// Success comes only from the status code; the response body is never read.
        /// </summary>
        public async Task<bool> DeleteCompanyContact(int id)
        {
            bool success = false;

            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = String.Format("CompanyContacts/{0}", id);

                    var response = await restClient.DeleteAsync(path);
                    if (response.IsSuccessStatusCode)
                        success = true;
                }
            }
            catch (Exception ex)
            {
                _log.Error("Delete Company Contact: " + ex.ToString());
            }
            return success;
        }

        /// <summary>
        /// POSTs the property dictionary as a JSON object body to CompanyContacts and returns the
        /// contact the server sends back.
        /// </summary>
        public async Task<Contact> CreateCompanyContact(Dictionary<string, string> properties)
        {
            // A freshly constructed Contact is returned on every failure, so a null check cannot
            // tell failure from success; callers must look at the returned contact's contents.
            Contact contact = new Contact();

            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // The dictionary serializes to a flat JSON object, e.g. one entry Name = Sales
                    // desk gives {"Name":"Sales desk"}; keys are unique because the dictionary
                    // forbids duplicates.
                    string json = JsonConvert.SerializeObject(properties);

                    string path = "CompanyContacts";

                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");



                    var response = await restClient.PostAsync(path, content);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        contact = JsonConvert.DeserializeObject<Contact>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("CreateCompanyContact: " + ex.ToString());
            }

            return contact;
        }

        /// <summary>
        /// Sends the same serialized property dictionary as CreateCompanyContact to the same
        /// CompanyContacts path, but through PrireDorClientHelpers.PatchAsync with restClient
        /// instead of PostAsync. Returns the server's contact, or a new Contact on any failure.
        /// </summary>
        public async Task<Contact> UpdateCompanyContact(Dictionary<string, string> properties)
        {
            Contact contact = new Contact();

            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string json = JsonConvert.SerializeObject(properties);

                    string path = "CompanyContacts";

                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                    var response = await PrireDorClientHelpers.PatchAsync(restClient, path, content);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        contact = JsonConvert.DeserializeObject<Contact>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("CreateCompanyContact: " + ex.ToString());
            }

            return contact;
        }

        /// <summary>
        /// Deletes a recording for an extension through a GET whose single path segment holds
        /// extension and the encoded recordingFileName. Returns the server's boolean, or false on
        /// any failure.
        /// </summary>
        public async Task<bool> DeleteRecordingFile(string extension, string recordingFileName)
        {
            bool isDeleted = false;
            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {

                    // Only the file name is encoded; extension goes as given.
                    recordingFileName = EncodeBase64UTF8(recordingFileName);

                    string json = BuildJsonParameterList(new List<string>() { "extension", extension, "recordingFileName", recordingFileName });

                    string path = "DeleteRecordingFile/" + json;

                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        isDeleted = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("DeleteRecordingFile:" + ex.ToString());
            }
            return isDeleted;
        }

        /// <summary>
        /// Carries the same name/value text as DeleteRecordingFile, with the file name encoded the
        /// same way, but sends it as a UTF-8 application/json POST body to
        /// DeleteRecordingFileBodyParams instead of in the URL path.
        /// </summary>
        public async Task<bool> DeleteRecordingFileBodyParams(string extension, string recordingFileName)
        {
            bool isDeleted = false;
            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {

                    recordingFileName = EncodeBase64UTF8(recordingFileName);

                    string json = BuildJsonParameterList(new List<string>() { "extension", extension, "recordingFileName", recordingFileName });

                    var jsonContentToPost = new StringContent(json, Encoding.UTF8, "application/json");

                    var response = await restClient.PostAsync("DeleteRecordingFileBodyParams", jsonContentToPost);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        isDeleted = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("DeleteRecordingFileBodyParams:" + ex.ToString());
            }
            return isDeleted;
        }

        /// <summary>
        /// Deletes a voicemail file for an extension; only voicemailFileName is encoded, and both
        /// values travel in one BuildJsonParameterList path segment. Returns the server's boolean,
        /// or false on any failure.
        /// </summary>
        public async Task<bool> DeleteVoiceMailFile(string extension, string voicemailFileName)
        {
            bool isDeleted = false;
            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {
                    voicemailFileName = EncodeBase64UTF8(voicemailFileName);

                    string json = BuildJsonParameterList(new List<string>() { "extension", extension, "voicemailFileName", voicemailFileName });

                    string path = "DeleteVoiceMailFile/" + json;

                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        isDeleted = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("DeleteVoiceMailFile:" + ex.ToString());
            }
            return isDeleted;
        }

        /// <summary>
        /// Asks the server to transfer wavFileName from sourceExt to destExt; only the file name is
        /// encoded, the two extensions go plain. Returns the server's boolean, or false on any
        /// failure.
        /// </summary>
        public async Task<bool> TransferVoicemail(string sourceExt, string destExt, string wavFileName)
        {
            bool isTransfered = false;

            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {
                    wavFileName = EncodeBase64UTF8(wavFileName);
                    string json = BuildJsonParameterList(new List<string>() { "sourceExt", sourceExt, "destExt", destExt, "wavFileName", wavFileName });

                    string path = "TransferVoicemail/" + json;

                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        isTransfered = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("TransferVoicemail:" + ex.ToString());
            }
            return isTransfered;
        }

        /// <summary>
        /// Downloads a recording and writes it under fileName at the root of drive C; the overload
        /// below does the same with a caller-chosen folder. Nothing is returned, so a caller learns
        /// of success only by checking for the file.
        /// </summary>
        public async Task GetRecording(string extNumber, string fileName)
        {
            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {

                    // The encoded name is used only in the request; the local file below is named
                    // with the plain fileName.
                    string encodedFileName = EncodeBase64UTF8(fileName);

                    string json = BuildJsonParameterList(new List<string>() { "extNumber", extNumber, "fileName", encodedFileName });

                    var path = "GetRecording/" + json;

                    // ResponseHeadersRead returns once headers arrive, so the body is streamed to
                    // disk rather than buffered in memory; the using disposes the response after
                    // the copy.
                    using (var response = await restClient.GetAsync(path, HttpCompletionOption.ResponseHeadersRead))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            using (var streamToReadFrom = await response.Content.ReadAsStreamAsync())
                            {
                                var fileToWriteTo = Path.Combine(@"c:\", fileName);
                                // FileMode.Create replaces an existing file of the same name or
                                // creates a new one. The file is opened only after a 2xx status,
                                // so a failed request leaves any existing local copy untouched.
                                using (Stream streamToWriteTo = File.Open(fileToWriteTo, FileMode.Create))
                                {
                                    // An exception during the copy is caught below and leaves the
                                    // file holding only the bytes written so far.
                                    await streamToReadFrom.CopyToAsync(streamToWriteTo);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetRecording:" + ex.ToString());
            }
        }


        /// <summary>
        /// Same download as the overload above, but the file goes to destinationPath combined with
        /// fileName, e.g. D:\rec and call1.wav give D:\rec\call1.wav. Returns no status, so callers
        /// check for the file.
        /// </summary>
        public async Task GetRecording(string extNumber, string fileName, string destinationPath)
        {
            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {

                    string encodedFileName = EncodeBase64UTF8(fileName);

                    string json = BuildJsonParameterList(new List<string>() { "extNumber", extNumber, "fileName", encodedFileName });

                    var path = "GetRecording/" + json;

                    using (var response = await restClient.GetAsync(path, HttpCompletionOption.ResponseHeadersRead))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            using (var streamToReadFrom = await response.Content.ReadAsStreamAsync())
                            {
                                var fileToWriteTo = Path.Combine(destinationPath, fileName);
                                using (Stream streamToWriteTo = File.Open(fileToWriteTo, FileMode.Create))
                                {
                                    await streamToReadFrom.CopyToAsync(streamToWriteTo);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetRecording:" + ex.ToString());
            }
        }

        /// <summary>
        /// Lists recordings with the same hand parsing as ListAudioFilesInCFDFolder: the JSON
        /// string's outer brackets are dropped, quotes removed and the rest split on commas, so []
        /// yields one empty entry.
        /// </summary>
        public async Task<List<string>> GetAllRecordings()
        {
            List<string> recordings = new List<string>();
            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string path = "Recordings/";


                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        string commaSeparatedList = JsonConvert.DeserializeObject<string>(jsonResult);
                        commaSeparatedList = commaSeparatedList.Substring(1, commaSeparatedList.Length - 2).Replace("\"", "");
                        recordings = commaSeparatedList.Split(',').ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetAllRecordings:" + ex.ToString());
            }
            return recordings;
        }

        /// <summary>
        /// Sends callId, extNumber and yesNo as one parameter segment; callId 15 and yesNo true
        /// become "15" and "True". Returns the server's string, or string.Empty on failure, unlike
        /// AutoVoicemail's "Error".
        /// </summary>
        public async Task<string> RecordCall(int callId, string extNumber, bool yesNo)
        {
            string success = string.Empty;
            try
            {
                string jwtResponse = await RefreshToken();

                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string json = BuildJsonParameterList(new List<string>() { "callId", callId.ToString(), "extNumber", extNumber, "yesNo", yesNo.ToString() });

                    string path = "RecordCall/" + json;

                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        success = JsonConvert.DeserializeObject<string>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("RecordCall:" + ex.ToString());
            }
            return success;
        }
    }
}

/*
 * Wraps remote calendar, billing-code, file-system and event-setting operations on a server as
 * async methods of the partial Client class, all sent through the shared restClient. Every method
 * first awaits RefreshToken and goes on only when the reply is not "unauthorized" (compared
 * case-insensitively). Most file methods pass paths through EncodeBase64UTF8 and pack arguments
 * with BuildJsonParameterList, then put the result either in the URL path or in a JSON body. Each
 * method catches its exceptions, writes them to _log and returns a default (empty list, false, "0"
 * or empty string), so callers cannot tell a failed call from a genuinely negative or empty
 * answer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using PrireDor.Models;
using PrireDor.Models.DTO;
using PrireDor.Models.Table;
using Serilog;

namespace PrireDor.Shared
{
    public partial class Client
    {
        /// <summary>
        /// Pages calendar-hour rows through the path. With the defaults the request is
        /// "tables/calendarhours/0/500". On an unauthorized token, a non-success status or an
        /// exception, the caller gets the empty list created here.
        /// </summary>
        public async Task<List<calendarhoursDto>> Get_calendar_hours(int currentMaxId = 0, int limitGet = 500)
        {
            List<calendarhoursDto> calendar_hours_list = new List<calendarhoursDto>();

            try
            {

                // A null token reply makes ToLower throw inside the try, so the call ends in the
                // catch and returns the empty default instead of propagating.
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var path = string.Format("tables/calendarhours/{0}/{1}", currentMaxId, limitGet);
                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // The whole list is replaced by the deserialized body. A failed status
                        // leaves the empty default in place.
                        calendar_hours_list = JsonConvert.DeserializeObject<List<calendarhoursDto>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_calendar_hours:" + ex.ToString());
            }
            return calendar_hours_list;
        }

        /// <summary>
        /// Follows the same paging pattern as Get_calendar_hours against
        /// "tables/calendar/{currentMaxId}/{limitGet}", but deserializes into the calendar table
        /// model instead of a DTO.
        /// </summary>
        public async Task<List<calendar>> Get_calendar(int currentMaxId = 0, int limitGet = 500)
        {
            List<calendar> calendar_list = new List<calendar>();

            try
            {

                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var path = string.Format("tables/calendar/{0}/{1}", currentMaxId, limitGet);
                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        calendar_list = JsonConvert.DeserializeObject<List<calendar>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_calendar:" + ex.ToString());
            }
            return calendar_list;
        }

        /// <summary>
        /// The prefix is appended to the path unencoded, so whatever it contains becomes part of
        /// the URL as given. The result is the deserialized list, or an empty list when the call
        /// fails.
        /// </summary>
        public async Task<List<BillingCodeInfo>> GetBillingCodes(string prefix)
        {
            List<BillingCodeInfo> billingCodes = new List<BillingCodeInfo>();

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var path = "BillingCodes/" + prefix;
                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        billingCodes = JsonConvert.DeserializeObject<List<BillingCodeInfo>>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetBillingCodes:" + ex.ToString());
            }
            return billingCodes;
        }

        /// <summary>
        /// The response body is parsed as a JSON string holding comma-separated values, not as a
        /// JSON array, and is then split on the client.
        /// </summary>
        public async Task<List<string>> EmergencyNumbers()
        {
            List<string> EmergencyNumbers = new List<string>();

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    var path = "EmergencyNumbers/" ;
                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        string EmergencyNumbers_csvFormat = JsonConvert.DeserializeObject<string>(jsonResult);

                        // Splitting has no trimming or empty-entry removal: "911,112" gives
                        // ["911","112"], while "911, 112" gives ["911"," 112"].
                        EmergencyNumbers = EmergencyNumbers_csvFormat.Split(',').ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetBillingCodes:" + ex.ToString());
            }
            return EmergencyNumbers;
        }

        /// <summary>
        /// Asks the server whether a directory exists, passing createIfNotExists so the same call
        /// can also create it. The answer is the deserialized boolean, and false on any failure.
        /// </summary>
        public async Task<bool> DirectoryExists(string directoryPath, bool createIfNotExists)
        {
            bool result = false;

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // The path is Base64 encoded before being placed in the URL, so separators and
                    // other characters in it do not split or alter the route.
                    directoryPath = EncodeBase64UTF8(directoryPath);

                    // The list alternates name and value. bool.ToString yields "True" or "False",
                    // so the flag travels as that text inside the parameter JSON.
                    string json = BuildJsonParameterList(new List<string> { "directoryPath", directoryPath, "createIfNotExists", createIfNotExists.ToString() });

                    var path = "DirectoryExists/" + json;
                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        result = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("DirectoryExists:" + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Creates a remote directory with a POST. The same parameter JSON goes in both the URL
        /// path and the request body, and the body uses StringContent's default text/plain type.
        /// The result is the boolean parsed from the reply.
        /// </summary>
        public async Task<bool> DirectoryCreate(string directoryPath)
        {
            bool result = false;

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    directoryPath = EncodeBase64UTF8(directoryPath);

                    string json = BuildJsonParameterList(new List<string> { "directoryPath", directoryPath });

                    var path = "Directory/" + json;
                    var response = await restClient.PostAsync(path, new StringContent(json));
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        result = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("DirectoryCreate:" + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Checks for a remote file by putting the encoded path, wrapped by BuildJsonParameterList,
        /// in the GET URL. It returns the parsed boolean, or false when the token, status or
        /// parsing fails.
        /// </summary>
        public async Task<bool> FileExists(string filePath)
        {
            bool result = false;

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string encodedString = EncodeBase64UTF8(filePath);

                    string json = BuildJsonParameterList(new List<string> { "filePath", encodedString });

                    var path = "FileExists/" + json;
                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        result = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("FileExists:" + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Does the same check as FileExists but sends the parameter JSON as an application/json
        /// POST body on a fixed route, so the path text no longer becomes part of the URL.
        /// </summary>
        public async Task<bool> FileExistsBodyParams(string filePath)
        {
            bool result = false;

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string encodedString = EncodeBase64UTF8(filePath);

                    string json = BuildJsonParameterList(new List<string> { "filePath", encodedString });
                    var jsonContentToPost = new StringContent(json, Encoding.UTF8, "application/json");

                    var path = "FileExistsBodyParams";
                    var response = await restClient.PostAsync(path, jsonContentToPost);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        result = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("FileExistsBodyParams:" + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Moves or renames one remote file via a GET whose URL carries both encoded paths in one
        /// parameter JSON. It returns the server's parsed boolean.
        /// </summary>
        public async Task<bool> FileMove(string oldFullPath, string newFullPath)
        {
            bool result = false;

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string encodedOldFullPath = EncodeBase64UTF8(oldFullPath);
                    string encodedNewFullPath = EncodeBase64UTF8(newFullPath);

                    string json = BuildJsonParameterList(new List<string> { "oldFullPath", encodedOldFullPath, "newFullPath", encodedNewFullPath });

                    var path = "FileMove/" + json;
                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        result = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("FileMove:" + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Copies one source file to several destinations in one request. The destination array is
        /// first serialized to JSON, for example ["D:\\a","E:\\b"], then that JSON text is Base64
        /// encoded as a whole. The two encoded values form separate URL segments.
        /// </summary>
        public async Task<bool> FileCopy(string sourceFilePath, string[] destinationPathList)
        {
            bool result = false;

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    sourceFilePath = EncodeBase64UTF8(sourceFilePath);

                    string destinationPathsList = Newtonsoft.Json.JsonConvert.SerializeObject(destinationPathList);
                    destinationPathsList = EncodeBase64UTF8(destinationPathsList);

                    var path = "FileCopy/" + sourceFilePath + "/" + destinationPathsList;

                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        result = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("FileCopy:" + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Moves the contents of one remote directory to another. Both encoded directories go as
        /// plain path segments ("MoveFiles/{src}/{dst}") without the parameter JSON wrapper used by
        /// most other calls.
        /// </summary>
        public async Task<bool> MoveFiles(string sourceDirectory, string destinationDirectory)
        {
            bool result = false;

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    sourceDirectory = EncodeBase64UTF8(sourceDirectory);
                    destinationDirectory = EncodeBase64UTF8(destinationDirectory);

                    var path = "MoveFiles/" + sourceDirectory + "/" + destinationDirectory;
                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        result = JsonConvert.DeserializeObject<bool>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("MoveFiles:" + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Sends a local file as multipart form data with destinationPath, createPath and
        /// overwriteFile fields plus a "files" part. It returns false without any request when the
        /// local source is missing.
        /// </summary>
        public async Task<bool> UploadFile_old(string sourcePath, string destinationPath, bool createPath, bool overwriteFile)
        {
            bool status = false;

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    if (File.Exists(sourcePath))
                    {
                        MultipartFormDataContent multipart = new MultipartFormDataContent();

                        // The default MultipartFormDataContent type is replaced through its
                        // MediaType only, so the generated boundary parameter stays on the header.
                        multipart.Headers.ContentType.MediaType = "multipart/form-data";

                        multipart.Add(new StringContent(destinationPath), "destinationPath");
                        multipart.Add(new StringContent(createPath.ToString()), "createPath");
                        multipart.Add(new StringContent(overwriteFile.ToString()), "overwriteFile");
                        // The whole file is read into memory before sending, so memory use grows
                        // with file size.
                        multipart.Add(new ByteArrayContent(System.IO.File.ReadAllBytes(sourcePath)), "files", Path.GetFileName(sourcePath));

                        var path = "UploadFile";
                        var response = await restClient.PostAsync(path, multipart);
                        if (response.IsSuccessStatusCode)
                        {
                            string jsonResult = await response.Content.ReadAsStringAsync();

                            // Success here is decided by a case-sensitive substring test on the
                            // raw body, so any body containing "true" counts as success.
                            if (jsonResult.Contains("true"))
                                status = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, together with the source path as a
                // structured argument.
                _log.Error("UploadFile: Source file: {0} and Error: {1}", sourcePath, ex.Message);
            }
            return status;
        }

        /// <summary>
        /// Uploads a local file as multipart form data and records every step in a StringBuilder,
        /// which is written as one Information entry when the method ends. The order is token,
        /// local-file check, form building, POST, then interpreting the body. Each failing step
        /// returns false at once.
        /// </summary>
        public async Task<bool> UploadFile(string sourcePath, string destinationPath, bool createPath, bool overwriteFile)
        {
            bool status = false;
            var sw = System.Diagnostics.Stopwatch.StartNew();
            var logBuilder = new System.Text.StringBuilder();
            // The UTC start time and all parameters open the summary, so one log entry shows the
            // whole call.
            logBuilder.AppendLine($"UploadFile START: {DateTime.UtcNow:o}");
            logBuilder.AppendLine($"Parameters: sourcePath=\"{sourcePath}\", destinationPath=\"{destinationPath}\", createPath={createPath}, overwriteFile={overwriteFile}");

            try
            {
                var jwtResponse = await RefreshToken().ConfigureAwait(false);
                logBuilder.AppendLine($"RefreshToken: {(string.IsNullOrWhiteSpace(jwtResponse) ? "<empty>" : "<received>")} (elapsed={sw.ElapsedMilliseconds}ms)");

                // Checking for a null or blank reply first keeps a null reply from reaching
                // ToLower, which is where the other methods fall into their catch.
                if (string.IsNullOrWhiteSpace(jwtResponse))
                {
                    logBuilder.AppendLine("Result: Aborting because RefreshToken returned empty string");
                    return false;
                }

                if (jwtResponse.ToLower() == "unauthorized")
                {
                    logBuilder.AppendLine("Result: Aborting because JWT unauthorized");
                    return false;
                }

                // A missing local file ends the call before any form data is built or any request
                // is sent.
                if (!File.Exists(sourcePath))
                {
                    logBuilder.AppendLine($"Result: Source file does not exist - {sourcePath}");
                    return false;
                }

                FileInfo fileInfo = new FileInfo(sourcePath);
                logBuilder.AppendLine($"Preparing multipart for file \"{fileInfo.Name}\" size={fileInfo.Length} bytes");

                // The using disposes the multipart content and the parts added to it, including
                // the file bytes, once the exchange is handled.
                using (MultipartFormDataContent multipart = new MultipartFormDataContent())
                {
                    // Setting the media type can throw when the header is missing, so a failure is
                    // logged as a warning and the upload continues with the default type.
                    try { multipart.Headers.ContentType.MediaType = "multipart/form-data"; }
                    catch (Exception ex) { logBuilder.AppendLine($"Warning: setting multipart content type failed: {ex.Message}"); }

                    // A null destinationPath is sent as an empty field, because StringContent does
                    // not accept null.
                    multipart.Add(new StringContent(destinationPath ?? string.Empty), "destinationPath");
                    multipart.Add(new StringContent(createPath.ToString()), "createPath");
                    multipart.Add(new StringContent(overwriteFile.ToString()), "overwriteFile");

                    byte[] fileBytes;
                    try
                    {
                        // A read failure, such as a locked file, returns false. The finally block
                        // still logs the summary with the error.
                        fileBytes = File.ReadAllBytes(sourcePath);
                        logBuilder.AppendLine($"Read file bytes: {fileBytes.Length} bytes");
                    }
                    catch (Exception readEx)
                    {
                        logBuilder.AppendLine($"Error: Failed to read source file: {readEx}");
                        return false;
                    }

                    var fileContent = new ByteArrayContent(fileBytes);
                    // Failing to set the part type is ignored, and the bytes are sent with
                    // whatever type the content already has.
                    try { fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream"); } catch { /* best effort */ }

                    // The server expects parameter 'files'
                    multipart.Add(fileContent, "files", Path.GetFileName(sourcePath));

                    var path = "UploadFile";
                    // Count here is the LINQ count of form parts. After the three text fields and
                    // the file it is four.
                    logBuilder.AppendLine($"Posting to path: {path} multipartParts={multipart.Count()}");

                    string jsonResult = null;
                    HttpResponseMessage response;
                    try
                    {
                        // POST failures such as timeouts or connection errors are caught here so
                        // they are logged as HTTP failures rather than by the outer catch.
                        response = await restClient.PostAsync(path, multipart).ConfigureAwait(false);
                    }
                    catch (Exception postEx)
                    {
                        logBuilder.AppendLine($"HTTP POST failed: {postEx}");
                        return false;
                    }

                    if (response == null)
                    {
                        logBuilder.AppendLine("Error: null response returned from PostAsync");
                        return false;
                    }

                    logBuilder.AppendLine($"HTTP response status: {(int)response.StatusCode} {response.StatusCode} (elapsed={sw.ElapsedMilliseconds}ms)");

                    try
                    {
                        // If reading the body fails, jsonResult becomes null, and a success status
                        // then falls into the empty-body branch and yields false.
                        jsonResult = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        logBuilder.AppendLine("Response body: " + (string.IsNullOrWhiteSpace(jsonResult) ? "<empty>" : jsonResult));
                    }
                    catch (Exception readRespEx)
                    {
                        logBuilder.AppendLine($"Warning: failed to read response body: {readRespEx}");
                        jsonResult = null;
                    }

                    if (response.IsSuccessStatusCode)
                    {
                        if (!string.IsNullOrWhiteSpace(jsonResult))
                        {
                            bool parsedBool;
                            // Quotes and whitespace are stripped before parsing, so a body of
                            // "true" (a JSON string) or true (a bare literal) both parse as true,
                            // and "False" parses as false.
                            if (bool.TryParse(jsonResult.Trim().Trim('"'), out parsedBool))
                            {
                                status = parsedBool;
                                logBuilder.AppendLine($"Parsed boolean result: {status}");
                            }
                            else if (jsonResult.IndexOf("true", StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                // When the body is not a plain boolean, any case-insensitive
                                // "true" inside it counts as success. For example, {"ok":true}
                                // yields status true.
                                status = true;
                                logBuilder.AppendLine("Detected 'true' substring in response -> status = true");
                            }
                            else
                            {
                                status = false;
                                logBuilder.AppendLine("Response did not indicate true -> status = false");
                            }
                        }
                        else
                        {
                            status = false;
                            logBuilder.AppendLine("Success HTTP status but empty response body -> status = false");
                        }
                    }
                    else
                    {
                        status = false;
                        logBuilder.AppendLine($"Upload failed. StatusCode={(int)response.StatusCode} {response.StatusCode}");
                    }

                    // The response is disposed here only on this normal path. The early returns
                    // above exit before reaching it.
                    response.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Catches anything not handled locally, such as the token call throwing, and
                // records it in the summary rather than logging a separate error.
                logBuilder.AppendLine($"Exception: {ex}");
                status = false;
            }
            finally
            {
                // The finally block runs on every return, early ones included, so each call
                // produces exactly one summary entry with its elapsed time.
                sw.Stop();
                logBuilder.AppendLine($"UploadFile END: result={status} elapsed={sw.ElapsedMilliseconds}ms");
                _log.Information("UploadFileSummary: {Summary}", logBuilder.ToString());
            }

            return status;
        }

        /// <summary>
        /// Streams a remote file to a local path using a GET with encoded parameters in the URL. It
        /// returns true once any success-status body has been copied to disk.
        /// </summary>
        public async Task<bool> FileDownload(string sourcePath, string destinationPath, string contentType)
        {
            bool isDownloaded = false;

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // A destination without an extension is treated as a folder. For example,
                    // "C:\out" with source "/data/rep.pdf" becomes "C:\out\rep.pdf", while
                    // "C:\out\a.txt" is used as given.
                    string filename = Path.GetExtension(destinationPath);

                    if (string.IsNullOrWhiteSpace(filename))
                        destinationPath = Path.Combine(destinationPath, Path.GetFileName(sourcePath));

                    string encodedSourcePath = EncodeBase64UTF8(sourcePath);
                    string encodedContentType = EncodeBase64UTF8(contentType);

                    string json = BuildJsonParameterList(new List<string> { "sourcePath", encodedSourcePath, "contentType", encodedContentType });

                    var path = "FileDownload/" + json;
                    // ResponseHeadersRead returns as soon as headers arrive, so the body is
                    // streamed to disk instead of being buffered in memory first.
                    using (var response = await restClient.GetAsync(path, HttpCompletionOption.ResponseHeadersRead))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            // The local target folder is created when missing so that File.Open
                            // below can create the file.
                            string destinationFolder = Path.GetDirectoryName(destinationPath);
                            if (!Directory.Exists(destinationFolder))
                                Directory.CreateDirectory(Path.GetDirectoryName(destinationPath));

                            using (Stream streamToReadFrom = await response.Content.ReadAsStreamAsync())
                            {
                                string fileToWriteTo = destinationPath;

                                // FileMode.Create overwrites an existing local file or creates a
                                // new one.
                                using (Stream streamToWriteTo = File.Open(fileToWriteTo, FileMode.Create))
                                {
                                    await streamToReadFrom.CopyToAsync(streamToWriteTo);
                                }
                            }
                            // The download counts as done after the copy finishes. Any success
                            // code, including 204, writes whatever body arrived.
                            isDownloaded = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("FileDownload:" + ex.ToString());
            }
            return isDownloaded;
        }

        /// <summary>
        /// Downloads a file like FileDownload, but sends its parameters as a JSON POST body. It
        /// also separates the success codes: only 200 writes a file and returns true.
        /// </summary>
        public async Task<bool> DownloadFile(string sourcePath, string destinationPath, string contentType)
        {
            bool isDownloaded = false;

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string filename = Path.GetExtension(destinationPath);

                    if (string.IsNullOrWhiteSpace(filename))
                        destinationPath = Path.Combine(destinationPath, Path.GetFileName(sourcePath));

                    string encodedSourcePath = EncodeBase64UTF8(sourcePath);
                    string encodedContentType = EncodeBase64UTF8(contentType);

                    string json = BuildJsonParameterList(new List<string> { "sourcePath", encodedSourcePath, "contentType", encodedContentType });

                    // The encoded source path and content type go in the request body, so the path
                    // text stays out of the URL.
                    var jsonContentToPost = new StringContent(json, Encoding.UTF8, "application/json");

                    var path = "DownloadFile";
                    using (var response = await restClient.PostAsync(path, jsonContentToPost))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            // A 204 No Content reply means nothing is written and false is
                            // returned. A success code other than 200 or 204 is also treated as
                            // not downloaded.
                            if (response.StatusCode == System.Net.HttpStatusCode.NoContent)
                            {
                                isDownloaded = false;
                            }
                            else if (response.StatusCode == System.Net.HttpStatusCode.OK)
                            {
                                string destinationFolder = Path.GetDirectoryName(destinationPath);
                                if (!Directory.Exists(destinationFolder))
                                    Directory.CreateDirectory(Path.GetDirectoryName(destinationPath));

                                using (Stream streamToReadFrom = await response.Content.ReadAsStreamAsync())
                                {
                                    string fileToWriteTo = destinationPath;

                                    using (Stream streamToWriteTo = File.Open(fileToWriteTo, FileMode.Create))
                                    {
                                        await streamToReadFrom.CopyToAsync(streamToWriteTo);
                                    }
                                }
                                isDownloaded = true;
                            }
                            else
                                isDownloaded = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("DownloadFile:" + ex.ToString());
            }
            return isDownloaded;
        }

        /// <summary>
        /// Lists remote files under rootPath, optionally filtered by pattern, by subfolder
        /// recursion and by a date filter with an operator. It decodes a string-wrapped list from
        /// the reply, then asks the server's operating system to decide how to normalize
        /// backslashes.
        /// </summary>
        public async Task<List<string>> FileList(string rootPath, string searchPattern = "", bool searchSubdirectories = false, string searchDateFilter = "", string dateFilterOperator = "")
        {
            List<string> fileList = new List<string>();

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string encodedRootPath = EncodeBase64UTF8(rootPath);

                    // Only rootPath is Base64 encoded. The pattern, date filter and operator go
                    // into the parameter JSON as raw text.
                    string json = BuildJsonParameterList(new List<string> { "rootPath", encodedRootPath, "searchPattern", searchPattern, "searchSubdirectories", searchSubdirectories.ToString(), "searchDateFilter", searchDateFilter, "dateFilterOperator", dateFilterOperator });

                    var path = "FileList/" + json;
                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // The body is first read as a JSON string whose text is itself a bracketed
                        // list of quoted names, so the list is taken apart by hand below.
                        string commaSeparatedList = JsonConvert.DeserializeObject<string>(jsonResult);
                        // Drops the first and last characters, the brackets: ["a","b"] becomes
                        // "a","b". This needs at least two characters, and a shorter string throws
                        // and is caught.
                        commaSeparatedList = commaSeparatedList.Substring(1, commaSeparatedList.Length - 2);

                        // Trimming the outer quotes and splitting on "," turns "a","b" into [a,
                        // b]. Quotes inside names are not unescaped.
                        var tempList = commaSeparatedList.Trim('\"').Split(new string[] { "\",\"" }, StringSplitOptions.None).ToList();
                        // An empty "[]" reduces to "", which splits into one empty entry, and that
                        // entry is removed so the result is an empty list.
                        if (tempList.Count == 1 && string.IsNullOrEmpty(tempList[0]))
                            tempList.RemoveAt(0);

                        // Each FileList call makes a second server request here. The OS string
                        // must equal "WINDOWS" exactly for the backslash handling to apply.
                        string os = await GetServerOperatingSystem();
                        if (os == "WINDOWS")
                        {
                            // Escaped backslashes are collapsed for Windows servers. For example,
                            // C:\\logs\\a.wav becomes C:\logs\a.wav, while other servers' paths
                            // are returned untouched.
                            foreach (var fullPath in tempList)
                                fileList.Add(fullPath.Replace(@"\\", @"\"));
                        }
                        else
                            fileList = tempList;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("FileList:" + ex.ToString());
            }
            return fileList;
        }

        /// <summary>
        /// Returns the server's duration text for a WAV file without parsing it. The default "0" is
        /// returned when the token, the request or deserialization fails.
        /// </summary>
        public async Task<string> FileWavDuration(string filePath)
        {
            string duration = "0";
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string encodedString = EncodeBase64UTF8(filePath);

                    string json = BuildJsonParameterList(new List<string> { "filePath", encodedString});

                    var path = "FileWavDuration/" + json;
                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        duration = JsonConvert.DeserializeObject<string>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("FileWavDuration:" + ex.ToString());
            }
            return duration;
        }

        /// <summary>
        /// Returns the server's file information as one deserialized string, with no further
        /// parsing. An empty string means the call failed or the server returned nothing.
        /// </summary>
        public async Task<string> GetFileInfo(string filePath)
        {
            string result = string.Empty;

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string encodedString = EncodeBase64UTF8(filePath);

                    string json = BuildJsonParameterList(new List<string> { "filePath", encodedString });

                    var path = "GetFileInfo/" + json;
                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        result = JsonConvert.DeserializeObject<string>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetFileInfo:" + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Gets a file's date and time as a string through a GET with the encoded path in the URL.
        /// The text is returned unparsed, and an empty string means the call did not succeed.
        /// </summary>
        public async Task<string> GetFileDateTime(string filePath)
        {
            string result = string.Empty;

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string encodedString = EncodeBase64UTF8(filePath);

                    string json = BuildJsonParameterList(new List<string> { "filePath", encodedString });

                    var path = "GetFileDateTime/" + json;
                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        String jsonResult = await response.Content.ReadAsStringAsync();
                        result = JsonConvert.DeserializeObject<string>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetFileInfo:" + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Does the same lookup as GetFileDateTime but posts the parameter JSON as an
        /// application/json body to a fixed route.
        /// </summary>
        public async Task<string> GetFileDateTimeBodyParams(string filePath)
        {
            string result = string.Empty;

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string encodedString = EncodeBase64UTF8(filePath);

                    string json = BuildJsonParameterList(new List<string> { "filePath", encodedString});
                    var jsonContentToPost = new StringContent(json, Encoding.UTF8, "application/json");

                    var path = "GetFileDateTimeBodyParams";
                    var response = await restClient.PostAsync(path, jsonContentToPost);
                    if (response.IsSuccessStatusCode)
                    {
                        String jsonResult = await response.Content.ReadAsStringAsync();
                        result = JsonConvert.DeserializeObject<string>(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetFileInfo:" + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Turns on a named setting in a section. Neither value is encoded, and the parameter JSON
        /// is sent in both the URL path and a text/plain body. It returns the server's parsed
        /// boolean.
        /// </summary>
        public async Task<bool> EnableEventSetting(string section, string settingName)
        {
            bool isUpdated = false;

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string json = BuildJsonParameterList(new List<string> { "section", section, "settingName", settingName });

                    var path = "EnableEventSetting/" + json;
                    var response = await restClient.PostAsync(path, new StringContent(json));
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
        /// Mirrors EnableEventSetting on the disable route with the same parameters, encoding and
        /// boolean result.
        /// </summary>
        public async Task<bool> DisableEventSetting(string section, string settingName)
        {
            bool isUpdated = false;

            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string json = BuildJsonParameterList(new List<string> { "section", section, "settingName", settingName });

                    var path = "DisableEventSetting/" + json;
                    var response = await restClient.PostAsync(path, new StringContent(json));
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
        /// Sets an event type's state with a PUT to a path built from the two enum values, sending
        /// an empty JSON body.
        /// </summary>
        public async Task<bool> UpdateRelayEventSettings(EventType eventType, EventStateRequest state)
        {
            bool result = false;
            try
            {
                var jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // Interpolating enums uses their member names, so the route reads
                    // "events/{EventTypeName}/{StateName}" rather than numeric values.
                    var path = $"events/{eventType}/{state}";
                    var response = await restClient.PutAsync(path,
                        new StringContent("", Encoding.UTF8, "application/json"));

                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // The result depends only on the status code. The body is read, but true
                        // is set for any success status whatever it contains.
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex.ToString());
            }
            return result;
        }

    }
}

/*
 * Fetches pages of rows from remote tables over HTTP and turns each JSON reply into a list of
 * model objects; one method instead streams a file to disk. Every method first awaits RefreshToken
 * and sends its GET through the shared restClient only when that reply, lowercased, is not
 * "unauthorized". Most list methods put currentMaxId and limitGet into the path as segments, while
 * the cdr methods and the two transcription queries send an escaped timestamp in the query string.
 * Errors raised inside a method's try block are caught and logged through _log, so callers get an
 * empty list (or false for the download) instead of an exception, and an empty result alone does
 * not tell a failure from a page with no rows.
 */
using Newtonsoft.Json;
using PrireDor.Models;
using PrireDor.Models.Table;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace PrireDor.Shared
{
    public partial class Client
   {
        /// <summary>
        /// Fetches one page of chat_results rows. Both arguments go into the path unchanged, so
        /// Get_chat_result(1200, 100) requests tables/chat_results/1200/100 and a call with no
        /// arguments requests tables/chat_results/0/500. Which rows come back for those values is
        /// decided by the server.
        /// </summary>
        public async Task<List<chat_results>> Get_chat_result(int currentMaxId = 0, int limitGet = 500)
        {
            // Starts as an empty list so that every exit that skips the parse (token rejected,
            // non-success status, exception) returns an empty list rather than null.
            List<chat_results> chat_result_list = new List<chat_results>();
           

            try
            {
                // The reply is only compared with "unauthorized" after ToLower, so "Unauthorized"
                // and "UNAUTHORIZED" also stop the request; any other text lets it go ahead. A
                // null reply makes ToLower throw, and the catch below logs that.
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {                    
                    string path = $"tables/chat_results/{currentMaxId}/{limitGet}";

                    // A non-success status code does not throw here; it only skips the parse, so
                    // the caller sees the same empty list as for a page with no rows.
                    var response = await restClient.GetAsync(path);                   

                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // A reply body that is the JSON literal null deserializes to null, and
                        // that null replaces the empty list and is returned. Malformed JSON
                        // throws, is logged, and leaves the empty list in place.
                        chat_result_list = JsonConvert.DeserializeObject<List<chat_results>>(jsonResult);
                    }                                       
                }
            }
            catch (Exception ex)
            {
                // ex.ToString() includes the exception type and stack trace; after logging,
                // control falls through to return whatever the list held, which is the empty list
                // because the assignment above never completed.
                _log.Error("Get_chat_result:" + ex.ToString());
            }

            return chat_result_list;
        }
        /// <summary>
        /// Same token check, GET and parse as Get_chat_result, against tables/queue; for example
        /// Get_queue(0, 50) requests tables/queue/0/50.
        /// </summary>
        public async Task<List<queue>> Get_queue(int currentMaxId = 0, int limitGet = 500)
        {
            List<queue> queue = new List<queue>();  

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {                    
                    string path = $"tables/queue/{currentMaxId}/{limitGet}";

                    var response = await restClient.GetAsync(path);                    

                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // The local list shares its name with the queue type; the generic argument
                        // still refers to the type, so this deserializes into List of queue.
                        queue = JsonConvert.DeserializeObject<List<queue>>(jsonResult);
                    }                                       
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_queue:" + ex.ToString());
            }

            return queue;
        }
        /// <summary>
        /// Reads one page of queue2dn rows from tables/queue2dn/{currentMaxId}/{limitGet},
        /// returning an empty list on a rejected token, a failed status or any exception.
        /// </summary>
        public async Task<List<queue2dn>> Get_queue2dn(int currentMaxId = 0, int limitGet = 500)
        {
            List<queue2dn> queue2dn = new List<queue2dn>();   

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {                    
                    
                    string path = $"tables/queue2dn/{currentMaxId}/{limitGet}";

                    var response = await restClient.GetAsync(path);                    

                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        queue2dn = JsonConvert.DeserializeObject<List<queue2dn>>(jsonResult);
                    }                               
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_queue2dn:" + ex.ToString());
            }

            return queue2dn;
        }
        /// <summary>
        /// Reads one page of extension rows; with the defaults the request path is
        /// tables/extension/0/500.
        /// </summary>
        public async Task<List<extension>> Get_extension(int currentMaxId = 0, int limitGet = 500)
        {
            List<extension> extension = new List<extension>();            

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    
                    string path = $"tables/extension/{currentMaxId}/{limitGet}";

                    var response = await restClient.GetAsync(path);                    

                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        extension = JsonConvert.DeserializeObject<List<extension>>(jsonResult);
                    }                  
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_extension:" + ex.ToString());
            }

            return extension;
        }
        /// <summary>
        /// Reads one page of users rows from tables/users/{currentMaxId}/{limitGet}, following the
        /// same failure rules as the other page readers.
        /// </summary>
        public async Task<List<users>> Get_users(int currentMaxId = 0, int limitGet = 500)
        {
            List<users> users = new List<users>();       

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {                   
                    string path = $"tables/users/{currentMaxId}/{limitGet}";

                    var response = await restClient.GetAsync(path);                    

                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        users = JsonConvert.DeserializeObject<List<users>>(jsonResult);
                    }                                       
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_users:" + ex.ToString());
            }

            return users;
        }
        /// <summary>
        /// Reads one page of voicemail rows; the id and limit are placed in the path exactly as
        /// passed, with no range checks on this side.
        /// </summary>
        public async Task<List<voicemail>> Get_voicemail(int currentMaxId = 0, int limitGet = 500)
        {
            List<voicemail> voicemail = new List<voicemail>();          

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {                   
                    string path = $"tables/voicemail/{currentMaxId}/{limitGet}";

                    var response = await restClient.GetAsync(path);                    

                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        voicemail = JsonConvert.DeserializeObject<List<voicemail>>(jsonResult);
                    }                                       
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_voicemail:" + ex.ToString());
            }

            return voicemail;
        }
        /// <summary>
        /// Reads one page of s_voicemail rows from tables/s_voicemail; the local variable is named
        /// voicemail but holds s_voicemail items.
        /// </summary>
        public async Task<List<s_voicemail>> Get_s_voicemail(int currentMaxId = 0, int limitGet = 500)
        {
            List<s_voicemail> voicemail = new List<s_voicemail>();         

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {                   
                    string path = $"tables/s_voicemail/{currentMaxId}/{limitGet}";

                    var response = await restClient.GetAsync(path);                    

                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        voicemail = JsonConvert.DeserializeObject<List<s_voicemail>>(jsonResult);
                    }                                       
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_s_voicemail:" + ex.ToString());
            }

            return voicemail;
        }
        /// <summary>
        /// Queries s_voicemail rows for transcription using a timestamp plus an id and limit, all
        /// sent as query-string parameters rather than path segments. currentMaxId has no default
        /// here, so callers must pass it. The timestamp is formatted with the round-trip "O"
        /// pattern, which keeps seven fractional-second digits and the offset, for example a suffix
        /// such as +02:00.
        /// </summary>
        public async Task<List<s_voicemail>> Get_s_voicemail_transcription(DateTimeOffset transcription_started_at, int currentMaxId, int limitGet = 500)
        {
            List<s_voicemail> recordingsList = new List<s_voicemail>();  

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {                  
                    // Append parameters to the URL
                    string path = $"tables/s_voicemail_transcription?transcription_started_at={Uri.EscapeDataString(transcription_started_at.ToString("O"))}&currentMaxId={currentMaxId}&limitGet={limitGet}";

                    // Before this call the timestamp was escaped with Uri.EscapeDataString, so ':'
                    // becomes %3A and the '+' of a positive offset becomes %2B; an unescaped '+'
                    // in a query string is commonly read back as a space.
                    var response = await restClient.GetAsync(path);                   

                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // The reply is parsed with default settings, so date fields follow
                        // Json.NET's default time-zone handling rather than the forced UTC used by
                        // the cdr methods below.
                        recordingsList = JsonConvert.DeserializeObject<List<s_voicemail>>(jsonResult);
                    }                                      
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_s_voicemail_transcription:" + ex.ToString());
            }

            return recordingsList;
        }
        /// <summary>
        /// Reads one page of grp rows from tables/grp/{currentMaxId}/{limitGet}.
        /// </summary>
        public async Task<List<grp>> Get_grp(int currentMaxId = 0, int limitGet = 500)
        {
            List<grp> grp = new List<grp>();         

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {                   
                    string path = $"tables/grp/{currentMaxId}/{limitGet}";

                    var response = await restClient.GetAsync(path);                    

                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        grp = JsonConvert.DeserializeObject<List<grp>>(jsonResult);
                    }                                       
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_grp:" + ex.ToString());
            }

            return grp;
        }
        /// <summary>
        /// Reads one page of dngrp rows; Get_dngrp(10, 5) requests tables/dngrp/10/5.
        /// </summary>
        public async Task<List<dngrp>> Get_dngrp(int currentMaxId = 0, int limitGet = 500)
        {
            List<dngrp> dngrp = new List<dngrp>();      

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {                    
                    string path = $"tables/dngrp/{currentMaxId}/{limitGet}";

                    var response = await restClient.GetAsync(path);                    

                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        dngrp = JsonConvert.DeserializeObject<List<dngrp>>(jsonResult);
                    }                                       
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_dngrp:" + ex.ToString());
            }

            return dngrp;
        }
        /// <summary>
        /// Reads one page of dn rows with the same token check, status check and catch-all logging
        /// as the other page readers.
        /// </summary>
        public async Task<List<dn>> Get_dn(int currentMaxId = 0, int limitGet = 500)
        {
            List<dn> dn = new List<dn>();          

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {                   
                    string path = $"tables/dn/{currentMaxId}/{limitGet}";

                    var response = await restClient.GetAsync(path);                    

                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        dn = JsonConvert.DeserializeObject<List<dn>>(jsonResult);
                    }                                      
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_dn:" + ex.ToString());
            }

            return dn;
        }
        /// <summary>
        /// Reads one page of myphone_callhistory_v14 rows; the table name in the path matches the
        /// model type name.
        /// </summary>
        public async Task<List<myphone_callhistory_v14>> Get_myphone_callhistory_v14(int currentMaxId = 0, int limitGet = 500)
        {
            List<myphone_callhistory_v14> myphone_callhistory_v14 = new List<myphone_callhistory_v14>();          
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {                   
                    
                    string path = $"tables/myphone_callhistory_v14/{currentMaxId}/{limitGet}";

                    var response = await restClient.GetAsync(path);                    

                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        myphone_callhistory_v14 = JsonConvert.DeserializeObject<List<myphone_callhistory_v14>>(jsonResult);
                    }                                      
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_myphone_callhistory_v14:" + ex.ToString());
            }

            return myphone_callhistory_v14;
        }
        /// <summary>
        /// Reads one page of recordings rows from tables/recordings/{currentMaxId}/{limitGet}.
        /// </summary>
        public async Task<List<recordings>> Get_recordings(int currentMaxId = 0, int limitGet = 500)
        {
            List<recordings> recordingsList = new List<recordings>();  

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {                    
                    string path = $"tables/recordings/{currentMaxId}/{limitGet}";

                    var response = await restClient.GetAsync(path);                   

                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        recordingsList = JsonConvert.DeserializeObject<List<recordings>>(jsonResult);
                    }                                       
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_recordings:" + ex.ToString());
            }

            return recordingsList;
        }
        /// <summary>
        /// Queries recordings for transcription by timestamp, id and limit in the query string.
        /// Unlike Get_s_voicemail_transcription, the timestamp uses the fixed pattern "yyyy-MM-dd
        /// HH:mm:ss K" with the invariant culture, so fractional seconds are dropped, and two times
        /// within the same second produce the same parameter. For a DateTimeOffset, K writes the
        /// offset (for example +00:00).
        /// </summary>
        public async Task<List<recordings>> Get_recordings_transcription(DateTimeOffset transcription_started_at, int currentMaxId, int limitGet = 500)
        {
            List<recordings> recordingsList = new List<recordings>();  

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // Encoding the DateTimeOffset to the custom format
                    string encodedCurrentMaxEndTime = Uri.EscapeDataString(transcription_started_at.ToString("yyyy-MM-dd HH:mm:ss K", System.Globalization.CultureInfo.InvariantCulture));

                    // After escaping, the space between date and time is %20 and the offset's sign
                    // and colon are %2B or %2D and %3A, so the server receives the literal text
                    // produced by the pattern above.
                    string path = $"tables/recordings_transcription?transcription_started_at={encodedCurrentMaxEndTime}&currentMaxId={currentMaxId}&limitGet={limitGet}";
                    var response = await restClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        recordingsList = JsonConvert.DeserializeObject<List<recordings>>(jsonResult);
                    }                                       
                }
            }
            catch (Exception ex)
            {
                // Errors from this method are logged under the Get_recordings label, so log lines
                // from both recordings readers share that prefix.
                _log.Error("Get_recordings:" + ex.ToString());
            }

            return recordingsList;
        }
        /// <summary>
        /// Reads one page of recording_participant rows from
        /// tables/recording_participant/{currentMaxId}/{limitGet}.
        /// </summary>
        public async Task<List<recording_participant>> Get_recording_participant(int currentMaxId = 0, int limitGet = 500)
        {

            List<recording_participant> recordingParticipantList = new List<recording_participant>();         

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {                    
                    string path = $"tables/recording_participant/{currentMaxId}/{limitGet}";

                    var response = await restClient.GetAsync(path);                   

                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        recordingParticipantList = JsonConvert.DeserializeObject<List<recording_participant>>(jsonResult);
                    }                                     
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_recording_participant:" + ex.ToString());
            }
            return recordingParticipantList;
        }
        /// <summary>
        /// Reads one page of fwdprofile rows; any failure is logged and yields an empty list.
        /// </summary>
        public async Task<List<fwdprofile>> Get_fwdprofile(int currentMaxId = 0, int limitGet = 500)
        {

            List<fwdprofile> fwdprofileList = new List<fwdprofile>();     

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {                    
                    string path = $"tables/fwdprofile/{currentMaxId}/{limitGet}";

                    var response = await restClient.GetAsync(path);                    

                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        fwdprofileList = JsonConvert.DeserializeObject<List<fwdprofile>>(jsonResult);
                    }                                     
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_fwdprofile:" + ex.ToString());
            }
            return fwdprofileList;
        }
        /// <summary>
        /// Reads one page of parameter rows from tables/parameter/{currentMaxId}/{limitGet}.
        /// </summary>
        public async Task<List<parameter>> Get_parameter(int currentMaxId = 0, int limitGet = 500)
        {

            List<parameter> parameterList = new List<parameter>();     

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {                    
                    string path = $"tables/parameter/{currentMaxId}/{limitGet}";

                    var response = await restClient.GetAsync(path);                  

                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        parameterList = JsonConvert.DeserializeObject<List<parameter>>(jsonResult);
                    }                                    
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_parameter:" + ex.ToString());
            }
            return parameterList;
        }
        /// <summary>
        /// Reads cdrbilling rows by id from the cdrbilling_byid endpoint, not tables/cdrbilling,
        /// which the timestamp overload below uses. Overload resolution picks this version when the
        /// first argument is an int, for example Get_cdrbilling(42) requests
        /// tables/cdrbilling_byid/42/500.
        /// </summary>
        public async Task<List<cdrbilling>> Get_cdrbilling(int currentMaxId = 0, int limitGet = 500)
        {

            List<cdrbilling> cdrbillingList = new List<cdrbilling>();          

            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {                    
                
                    string path = $"tables/cdrbilling_byid/{currentMaxId}/{limitGet}";

                    var response = await restClient.GetAsync(path);                    

                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // DateTimeZoneHandling.Utc makes Json.NET convert parsed DateTime values
                        // to UTC, so a value sent with an offset of +02:00 arrives two hours
                        // earlier in UTC terms.
                        cdrbillingList = JsonConvert.DeserializeObject<List<cdrbilling>>(jsonResult, new JsonSerializerSettings
                        {
                            DateFormatHandling = DateFormatHandling.IsoDateFormat,
                            DateTimeZoneHandling = DateTimeZoneHandling.Utc
                        });
                    }                                      
                }
            }
            catch (Exception ex)
            {
             // Only ex.Message is logged here, so the stack trace is not kept, unlike most sibling
             // methods, which log ex.ToString().
             _log.Error("Get_cdrbilling with currentMaxId:" + ex.Message.ToString());
            }
            return cdrbillingList;
        }
        /// <summary>
        /// Reads cdrbillingdto rows by end time: CurrentMaxEndTime is formatted to whole seconds
        /// with its offset, escaped, and sent with limitGet as query parameters. The default value
        /// is DateTimeOffset.MinValue at offset zero, so calling with no timestamp sends the
        /// earliest time the type can hold.
        /// </summary>
        public async Task<List<cdrbillingdto>> Get_cdrbilling(DateTimeOffset CurrentMaxEndTime = default, int limitGet = 500)
        {
            List<cdrbillingdto> cdrbillingdto = new List<cdrbillingdto>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // The invariant culture keeps the digits and separators fixed whatever the
                    // thread culture is, so the server always sees the same pattern.
                    string encodedCurrentMaxEndTime = Uri.EscapeDataString(CurrentMaxEndTime.ToString("yyyy-MM-dd HH:mm:ss K", System.Globalization.CultureInfo.InvariantCulture));
                    string path = $"tables/cdrbilling?CurrentMaxEndTime={encodedCurrentMaxEndTime}&limitGet={limitGet}";

                    var response = await restClient.GetAsync(path);                   

                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // The same UTC date handling as the id-based overload, so both overloads
                        // produce DateTime values of the same kind.
                        cdrbillingdto = JsonConvert.DeserializeObject<List<cdrbillingdto>>(jsonResult, new Newtonsoft.Json.JsonSerializerSettings
                        {
                            DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat,
                            DateTimeZoneHandling = Newtonsoft.Json.DateTimeZoneHandling.Utc
                        });

                    }                                        
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_cdrbilling:" + ex.ToString());
            }

            return cdrbillingdto;
        }
        /// <summary>
        /// Reads cdrcrmcontactdto rows from tables/cdrcrmcontact by end time, with the same
        /// timestamp encoding and UTC date parsing as Get_cdrbilling(DateTimeOffset).
        /// </summary>
        public async Task<List<cdrcrmcontactdto>> Get_cdrcrmcontact(DateTimeOffset CurrentMaxEndTime = default, int limitGet = 500)
        {
            List<cdrcrmcontactdto> cdrcrmcontactdto = new List<cdrcrmcontactdto>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // Formatting drops fractional seconds; a caller that passes the largest end
                    // time it has seen as the next cursor sends only its whole-second part.
                    string encodedCurrentMaxEndTime = Uri.EscapeDataString(CurrentMaxEndTime.ToString("yyyy-MM-dd HH:mm:ss K", System.Globalization.CultureInfo.InvariantCulture));
                    string path = $"tables/cdrcrmcontact?CurrentMaxEndTime={encodedCurrentMaxEndTime}&limitGet={limitGet}";

                    var response = await restClient.GetAsync(path);                   

                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        cdrcrmcontactdto = JsonConvert.DeserializeObject<List<cdrcrmcontactdto>>(jsonResult, new Newtonsoft.Json.JsonSerializerSettings
                        {
                            DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat,
                            DateTimeZoneHandling = Newtonsoft.Json.DateTimeZoneHandling.Utc
                        });
                    }                                       
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_cdrcrmcontact:" + ex.ToString());
            }

            return cdrcrmcontactdto;
        }
        /// <summary>
        /// Downloads one file from tables/cdroutputFile/{isEntireDay} and writes it to
        /// destinationPath, returning true only after the whole body has been copied. Unlike the
        /// list readers, a non-success status is turned into an exception so its body reaches the
        /// log, and every failure ends in false.
        /// </summary>
        public async Task<bool> Get_cdroutputFile(string destinationPath, bool isEntireDay = true)
        {
            bool isDownloaded = false;
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    // A bool interpolates as "True" or "False" with a capital letter, so the
                    // default request is tables/cdroutputFile/True.
                    string path = $"tables/cdroutputFile/{isEntireDay}";

                    // ResponseHeadersRead returns once the headers arrive, so the body is streamed
                    // to disk below instead of being buffered in memory first; the using disposes
                    // the response after the copy.
                    using (var response = await restClient.GetAsync(path, System.Net.Http.HttpCompletionOption.ResponseHeadersRead))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                       // destinationPath needs a directory part: a bare file name gives an empty
                       // folder name, CreateDirectory throws on it, and the method returns false
                       // without writing anything.
                       string destinationFolder = System.IO.Path.GetDirectoryName(destinationPath);
                       if (!System.IO.Directory.Exists(destinationFolder))
                       System.IO.Directory.CreateDirectory(destinationFolder);

                   // FileMode.Create truncates an existing file, and FileShare.None keeps other
                   // handles from opening it while the copy runs.
                   using (var streamToReadFrom = await response.Content.ReadAsStreamAsync())
                   using (var streamToWriteTo = System.IO.File.Open(destinationPath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
                    {
                       // If the copy fails midway, the partly written file stays on disk while the
                       // method still returns false.
                       await streamToReadFrom.CopyToAsync(streamToWriteTo);
                    }

                   // Set only after the copy completes, so true means the entire response body
                   // reached the file.
                   isDownloaded = true;
                        }
                        else
                        {
                            // The error body is read in full before throwing so its text becomes
                            // part of the exception message.
                            string errorMsg = await response.Content.ReadAsStringAsync();
                            // Thrown inside the try so the catch below logs it; the caller never
                            // sees this exception, only the false result.
                            throw new HttpRequestException($"Download failed: {response.StatusCode} - {errorMsg}");
                        }
                    }                    
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged here, which for the case above includes the status
                // code and the server's error text.
                _log.Error("Get_cdroutputFile:" + ex.Message.ToString());
            }
            return isDownloaded;
        }
        /// <summary>
        /// Reads cdroutput rows by end time from tables/cdroutput, with the same whole-second
        /// timestamp encoding and UTC date parsing as the other cdr readers.
        /// </summary>
        public async Task<List<cdroutput>> Get_cdroutput(DateTimeOffset CurrentMaxEndTime = default, int limitGet = 500)
        {
            List<cdroutput> cdroutput = new List<cdroutput>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {
                    string encodedCurrentMaxEndTime = Uri.EscapeDataString(CurrentMaxEndTime.ToString("yyyy-MM-dd HH:mm:ss K", System.Globalization.CultureInfo.InvariantCulture));
                    string path = $"tables/cdroutput?CurrentMaxEndTime={encodedCurrentMaxEndTime}&limitGet={limitGet}";

                    var response = await restClient.GetAsync(path);                   

                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        cdroutput = JsonConvert.DeserializeObject<List<cdroutput>>(jsonResult, new Newtonsoft.Json.JsonSerializerSettings
                        {
                            DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat,
                            DateTimeZoneHandling = Newtonsoft.Json.DateTimeZoneHandling.Utc
                        });
                    }                                       
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_cdroutput:" + ex.ToString());
            }


            return cdroutput;
        }
        /// <summary>
        /// Reads cdrrecordings rows by end time; like the other timestamp readers, a default
        /// timestamp sends the minimum DateTimeOffset value.
        /// </summary>
        public async Task<List<cdrrecordings>> Get_cdrrecordings(DateTimeOffset CurrentMaxEndTime = default, int limitGet = 500)
        {
            List<cdrrecordings> cdrrecordings = new List<cdrrecordings>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {                  
                    string encodedCurrentMaxEndTime = Uri.EscapeDataString(CurrentMaxEndTime.ToString("yyyy-MM-dd HH:mm:ss K", System.Globalization.CultureInfo.InvariantCulture));
                    string path = $"tables/cdrrecordings?CurrentMaxEndTime={encodedCurrentMaxEndTime}&limitGet={limitGet}";

                    var response = await restClient.GetAsync(path);                   

                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        // Date fields are normalized to UTC, so comparing them with local times
                        // requires converting those local times first.
                        cdrrecordings = JsonConvert.DeserializeObject<List<cdrrecordings>>(jsonResult, new Newtonsoft.Json.JsonSerializerSettings
                        {
                            DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat,
                            DateTimeZoneHandling = Newtonsoft.Json.DateTimeZoneHandling.Utc
                        });
                    }                                       
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_cdrrecordings:" + ex.ToString());
            }

            return cdrrecordings;
        }
        /// <summary>
        /// Reads one page of aidata rows keyed by a Guid rather than an int; the Guid goes into the
        /// path as a segment, as the int ids do elsewhere.
        /// </summary>
        public async Task<List<aidata>> Get_aidata(Guid? currentMaxId = default, int limitGet = 500)
        {
            List<aidata> aidata = new List<aidata>();
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {                  
                  
                    // A null currentMaxId is replaced with Guid.Empty so the path always has a
                    // Guid segment instead of an empty one; a Guid interpolates in its hyphenated
                    // form.
                    string path = $"tables/aidata/{currentMaxId ?? Guid.Empty}/{limitGet}";

                    var response = await restClient.GetAsync(path);                    

                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        aidata = JsonConvert.DeserializeObject<List<aidata>>(jsonResult);
                    }                                    
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_aidata:" + ex.ToString());
            }


            return aidata;
        }
        /// <summary>
        /// Reads one page of holiday rows from tables/holiday/{currentMaxId}/{limitGet}; on a
        /// rejected token, a failed status or an exception, the empty list created here is
        /// returned.
        /// </summary>
        public async Task<List<holiday>> Get_holiday(int currentMaxId = 0, int limitGet = 500)
        {
            List<holiday> holiday_list = new List<holiday>();            
            try
            {
                string jwtResponse = await RefreshToken();
                if (jwtResponse.ToLower() != "unauthorized")
                {                    
                    string path = $"tables/holiday/{currentMaxId}/{limitGet}";

                    var response = await restClient.GetAsync(path);                    

                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        holiday_list = JsonConvert.DeserializeObject<List<holiday>>(jsonResult);
                    }                                      
                }
            }
            catch (Exception ex)
            {
                _log.Error("Get_holiday:" + ex.ToString());
            }


            return holiday_list;
        }

    }
}

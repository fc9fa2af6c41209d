/*
 * Sends encrypted license registration requests to a key manager web API through one static
 * HttpClient that every call shares. Init sets the base address and the JSON Accept header and
 * must run before RegisterLicense; Dispose ends the shared client for the rest of the process.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using LanvoLix.Licensing;

namespace LanvoLix.Licensing
{
    public class RestClient
    {
        private static HttpClient restClient = new HttpClient();

        /// <summary>
        /// Errors are swallowed, so a bad URL leaves the client unchanged, and HttpClient refuses a
        /// new BaseAddress after its first request. The URL should end with '/', or the relative
        /// path in RegisterLicense replaces its last segment.
        /// </summary>
        public static void Init(string keyMgrURL = "http://keymanager.example:82/api/")
        {
            try
            {
                restClient.BaseAddress = new Uri(keyMgrURL);
                restClient.DefaultRequestHeaders.Accept.Clear();
                restClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            }
            catch (Exception)
            { 
            }
        }

        public static void Dispose()
        {
            restClient.Dispose();
        }

        #region LicensingAPI
        /// <summary>
        /// Appends the caller's already URL-encoded request to "registerlicense/" under the base
        /// address and reads a JSON string body. A non-success status returns an empty string. Any
        /// exception, including a null BaseAddress when Init never ran, becomes an encrypted
        /// response that DecryptLicenseResponse reads back with the message in Err and empty
        /// strings in the other fields.
        /// </summary>
        public static async System.Threading.Tasks.Task<string> RegisterLicense(string urlEncodedEncryptedLicenseRequest)
        {

            string encryptedLicenseResponse = string.Empty;
            try
            {

                string urlPath =restClient.BaseAddress.ToString();
                string action = "registerlicense/" + urlEncodedEncryptedLicenseRequest;

                HttpResponseMessage response = await restClient.GetAsync(action);

                if (response.IsSuccessStatusCode)
                {
                    encryptedLicenseResponse = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                LicenseRegisterResponse licResponse = new LicenseRegisterResponse { Err = ex.Message };
                encryptedLicenseResponse = LanvoLixLicenseManager.EncryptLicenseResponse(licResponse, "REPLACE_WITH_KEY");
            }
            return encryptedLicenseResponse;
        }
        #endregion

    }
}

/*
 * Plain data shapes for activating, deactivating and logging in to a cloud service, and for the
 * replies. The request types give every string an empty value and create their nested ServerInfo
 * and PbxInfo objects in their constructors, so a freshly built request has no null members;
 * CommPort starts at 0.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace PrireDor.Models.Cloud
{
    public class vtActivationRequest
    {
        /// <summary>
        /// Seeds every string with empty text and creates the nested Server and Pbx objects, so
        /// code that fills sub-fields right after construction does not hit a null.
        /// </summary>
        public vtActivationRequest()
        {
            CommFqdn = string.Empty;
            LanvoLixKey = string.Empty;
            PublicKey = string.Empty;
            PrivateKey = string.Empty;
            RelayVersion = string.Empty;
            Server = new ServerInfo();
            Pbx = new PbxInfo();
        }
        public string CommFqdn { get; set; }
        public int CommPort { get; set; }
        public PbxInfo Pbx { get; set; }
        public string RelayVersion { get; set; }
        public string PrivateKey { get; set; }
        public string PublicKey { get; set; }
        public ServerInfo Server { get; set; }
        public string LanvoLixKey { get; set; }
    }

    /// <summary>
    /// Has no constructor, so CloudInstance and CommMethod stay null until assigned.
    /// </summary>
    public class vtActivationResponse
    {
        public string CloudInstance { get; set; }
        public string CommMethod { get; set; }
    }
    public class vtDeactivateRequest
    {        
        public vtDeactivateRequest()
        {
            Server = new ServerInfo();
            LanvoLixKey = string.Empty;
        }

        public ServerInfo Server { get; set; }
        public string LanvoLixKey { get; set; }        
    }

    public class AuthModel
    {
        /// <summary>
        /// JsonProperty gives the Newtonsoft.Json key for each field explicitly; AuthModel has no
        /// constructor, so both values start null.
        /// </summary>
        [JsonProperty("PublicKey")]
        public string PublicKey { get; set; }

        [JsonProperty("PrivateKey")]
        public string PrivateKey { get; set; }
    }

    public class vtLoginRequest
    {
        

        public vtLoginRequest()
        {
            Server = new ServerInfo();
            PublicKey = string.Empty;
            PrivateKey = string.Empty;
        }
        
        public string PublicKey { get; set; }
        public string PrivateKey { get; set; }
        public ServerInfo Server { get; set; }
    }

    public class vtLoginResult
    {
        /// <summary>
        /// Starts with an empty Token and SessionId 0, so an unfilled result reads as those values
        /// rather than null.
        /// </summary>
        public vtLoginResult()
        {
            Token = string.Empty;
            SessionId = 0;
        }
        
        public string Token { get; set; }
        public int SessionId { get; set; }
    }
}

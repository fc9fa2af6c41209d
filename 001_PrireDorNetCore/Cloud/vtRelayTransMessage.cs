using System.Collections.Generic;

namespace PrireDor.Models.Cloud
{
    public class vtRelayTransMessage
    {
        /// <summary>
        ///  cloud token value in the web.config, which is designated for cloud web service;
        /// </summary>
        public string CloudToken { get; set; }
        public int SessionId { get; set; }
        public int Sequence { get; set; }        
        /// <summary>
        /// TransList is null until assigned, so callers must set it before iterating.
        /// </summary>
        public List<Tran> TransList { get; set; }
    }
}

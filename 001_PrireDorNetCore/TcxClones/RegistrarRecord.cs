/*
 * One registration of a DN: contact, source address, user agent and the DateTime it expires.
 */
using System;

namespace PrireDor.Models.TcxClones
{
    public class RegistrarRecord
    {        
        public string Contact { get; set; }        
        public DN DN { get; set; }        
        public DateTime Expires { get; set; }        
        public string SourceAddress { get; set; }        
        public string UserAgent { get; set; }
    }
}

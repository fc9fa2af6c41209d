/*
 * A gateway description. Lines, the line count, is the only public property; the host, port, name,
 * caller ID and option flags below are private, so they can be reached only from inside this
 * class.
 */
using System;
using System.Collections.Generic;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public class Gateway
    {
        public int Lines { get; set; }
        private string TemplateFilename { get; set; }
        private bool SupportReplaces { get; set; }
        private bool SupportReinvite { get; set; }
        private int Port { get; set; }
        private string OutboundCallerID { get; set; }
        private string Name { get; set; }
        private bool UseIPInContact { get; set; }
        private Dictionary<string, string> VariableChoices { get; set; }
        private string Host { get; set; }
        private bool EnableSRTP { get; set; }
        private bool DestNumberInTo { get; set; }
        private bool DestNumberInRequestLineURI { get; set; }
        private bool DestNumberInRemotePartyIDCalled { get; set; }
        private bool DeliverAudio { get; set; }
        private bool Internal { get; set; }
    }
}

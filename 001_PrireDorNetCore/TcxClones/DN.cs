/*
 * Serializable description of a numbered entity: its Number, a type-name string, nine
 * AddressNumberOrData slots numbered 0 to 8, group and queue membership lists, a registration flag
 * and a voicemail box. Extension derives from it, and Destination and ActiveConnection refer to
 * it. The empty constructor lets serializers and subclasses create it without arguments, and the
 * lists start null because nothing initializes them.
 */
using System;
using System.Collections.Generic;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public class DN
    {
        public DN()
        {

        }

        public string ActualTypeName { get; set; }
        public string Number { get; set; }
        public string AddressNumberOrData0 { get; set; }
        public string AddressNumberOrData1 { get; set; }
        public string AddressNumberOrData2 { get; set; }
        public string AddressNumberOrData3 { get; set; }
        public string AddressNumberOrData4 { get; set; }
        public string AddressNumberOrData5 { get; set; }
        public string AddressNumberOrData6 { get; set; }
        public string AddressNumberOrData7 { get; set; }
        public string AddressNumberOrData8 { get; set; }
        public List<GroupMember> GroupMembers { get; set; }
        public List<Group> Groups { get; set; }
        public List<QueueAgent> QueueMembership { get; set; }
        public bool IsRegistered { get; set; }
        public VMBInformation VoiceMailBox { get; set; }
    }
}

/*
 * Fixed uppercase entity names, one for each TranType member from Blacklist through SipServer, in
 * the same order; the first three TranType members have no name here.
 */
namespace PrireDor.Models.Event
{
    public static class TcxEntityName
    {
        public const string Blacklist = "BLACKLIST";
        /// <summary>
        /// This value is abbreviated rather than the upper-cased member name, as are DeviceInfo and
        /// Group.
        /// </summary>
        public const string ConfigServer = "CFGSERVER";
        public const string Connection = "CONNECTION";
        public const string DeviceInfo = "DEVINFO";
        public const string DN = "DN";
        public const string FwdProfile = "FWDPROFILE";
        public const string Gateway = "GATEWAY";
        public const string Group = "GRP";
        public const string OutboundRule = "OUTBOUNDRULE";
        public const string Parameter = "PARAMETER";
        public const string PhoneBook = "PHONEBOOK";
        public const string Registration = "REGISTRATION";
        public const string Statistics = "STATISTICS";
        public const string Tenant = "TENANT";
        public const string VmBoxInfo = "VMBOXINFO";
        public const string Registrar = "REGISTRAR";
        public const string Transaction = "TRANSACTION";
        public const string TrunkRegTimes = "TRUNKREGTIMES";
        /// <summary>
        /// Only whole-string equality tells this apart from DN, because a prefix test on "DN" also
        /// matches "DNGRP".
        /// </summary>
        public const string DNGrp = "DNGRP";
        public const string SBCRunTimeData = "SBCRUNTIMEDATA";
        public const string SipServer = "SIPSERVER";
    }
}

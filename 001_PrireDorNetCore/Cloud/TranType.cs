/*
 * Enumerations naming the kind of a cloud transaction and the insert, update or delete action
 * applied to it.
 */
namespace PrireDor.Models.Cloud
{
    public enum TranType
    {
        /// <summary>
        /// Values are implicit from 0, and Blacklist onward mirror TcxEntityName in order, so
        /// inserting a member shifts every later number.
        /// </summary>
        Recording,
        Voicemail,
        Cdr,
        Blacklist,
        ConfigServer,
        Connection,
        DeviceInfo,
        DN,
        FwdProfile,
        Gateway,
        Group,
        OutboundRule,
        Parameter,
        PhoneBook,
        Registration,
        Statistics,
        Tenant,
        VmBoxInfo,
        Registrar,
        Transaction,
        TrunkRegTimes,
        DNGrp,
        SBCRunTimeData,
        SipServer
    }

    public enum TranAction
    {
        INSERT,
        UPDATE,
        DELETE
    }
}

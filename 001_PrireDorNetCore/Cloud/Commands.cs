/*
 * Enumerates the command kinds; with no explicit values the members count from 0 in order, so
 * Unauthorized is 0 and reordering shifts every later value.
 */
namespace PrireDor.Models.Cloud
{
    public enum Commands
    {
        Unauthorized,
        Authenticate,
        ProductLicense,
        ProcessWavFileTranscription,
        Transcription,
        UpdateExternalLineForwardRule,
        RebootPhonesForExtensionSip,
        AutoProvisionPhonesForExtensionSip,
        MoveAllPhoneDevices,
        ExtensionDeleteAllVoicemails,
        TestSqlConnection,
        TestLanvoLixServerConnection
    }
}

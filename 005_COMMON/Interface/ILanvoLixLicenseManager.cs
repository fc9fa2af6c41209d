/*
 * Declares what a license manager offers: reading the CPU, disk, MAC and machine name, building a
 * product license request, encrypting and decrypting license requests, responses and plain strings
 * with a caller-given key, matching a key to a machine, checking auth keys, and deciding at
 * start-up whether a product may run.
 */
namespace LanvoLix.Licensing
{
    public interface ILanvoLixLicenseManager
    {
        string GetCPU();
        string GetHardDisk();
        string GetMAC();
        string GetPCName();
        ProductLicenseRequest GetProductLicenseRequest(string vtProductCode, string vtProductVersion);
        string EncryptLicenseRequest(LicenseRegisterRequest licenseKeyRequest, string key);
        string EncryptLicenseResponse(LicenseRegisterResponse licenseKeyResponse, string key);
        LicenseRegisterRequest DecryptLicenseRequest(string encryptedRequest, string key);
        LicenseRegisterResponse DecryptLicenseResponse(string encryptedResponse, string key);
        string DecryptString(string input, string key);
        string EncryptString(string input, string key);
        bool KeyMatchesMachine(string CPU, string HD, string MAC, string PC);
        string GetAuthKey();
        bool IsValidAuthKey(string testAuthKey);

        /// <summary>
        /// The overloads add an out message and then a shared config file path.
        /// </summary>
        bool AuthorizeStart(string productid, string productver);
        bool AuthorizeStart(string productid, string productver, out string message);
        bool AuthorizeStart(string productid, string productver, string sharedConfigFile, out string message);

    }
}

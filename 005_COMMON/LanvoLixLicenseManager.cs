/*
 * Gathers machine details, packs license requests and responses into pipe-separated text, and
 * turns that text into Base64 TripleDES ciphertext and back. GetProductLicenseRequest combines the
 * hardware queries with the IPv4 address that GetLocalNicProperties finds by routing a UDP socket.
 * Each Encrypt method joins fields in a fixed order, and the matching Decrypt method splits on '|'
 * and reads them back by index, so writer and reader must keep the same field order and count. The
 * class is static, and RouteProbeAddress is the only state its methods share.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;


namespace LanvoLix.Licensing
{
    //Synchronous
    public static class LanvoLixLicenseManager
    {

        #region OS Platform and Processor Details
        /// <summary>
        /// Checks Windows, then Linux, then OSX, and returns the first match; any other OS yields
        /// the OSPlatform created from the name "Other Platform".
        /// </summary>
        public static OSPlatform GetOSPlatform()
        {
            OSPlatform platFormName = OSPlatform.Create("Other Platform");

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                platFormName = OSPlatform.Windows;


            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                platFormName = OSPlatform.Linux;


            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                platFormName = OSPlatform.OSX;

            return platFormName;
        }
        #endregion

        #region hardware queries
        public static string GetCPU()
        {
            return string.Empty;
        }

        public static string GetHardDisk()
        {
            string diskSerialNumber = "";

            return diskSerialNumber;
        }
 
        public static string GetMAC()
        {
            return string.Empty;
        }

        public static string GetPCName()
        {
            return System.Environment.MachineName;
        }
        #endregion

        /// <summary>
        /// Address that the primary interface is found by (a UDP connect sends nothing); a setting may point it elsewhere.
        /// </summary>
        public static string RouteProbeAddress { get; set; } = "8.8.8.8";

        /// <summary>
        /// Finds the local IPv4 address the OS would use for outbound traffic, then searches the
        /// non-loopback interfaces for the one that owns that address and copies its IP, mask, MAC,
        /// first DNS server and first gateway. If no interface matches, every field stays null; a
        /// SocketException is caught and its message stored in error, while other exceptions reach
        /// the caller.
        /// </summary>
        public static LocalNicProperties GetLocalNicProperties()
        {
            string ipAddress = string.Empty;
            IPAddress myIP = IPAddress.None;
            LocalNicProperties localNicProperties = new LocalNicProperties();

            try
            {
                using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.IP))
                {
                    // Connecting a datagram socket makes the OS choose a route and bind a local
                    // address, so LocalEndPoint then holds the address of the interface that would
                    // reach RouteProbeAddress.
                    socket.Connect(RouteProbeAddress, 65530);
                    IPEndPoint endPoint = socket.LocalEndPoint as IPEndPoint;
                    if (endPoint == null)
                        throw new InvalidOperationException(string.Format("Error occurred casting {0} to IPEndPoint", socket.LocalEndPoint));
                    myIP = endPoint.Address;
                }
                if (myIP == IPAddress.None)
                    return localNicProperties;

                NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

                foreach (NetworkInterface n in networkInterfaces)
                {
                    if (n.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                        continue;

                    foreach (var address in n.GetIPProperties().UnicastAddresses)
                    {
                        if (address.Address.ToString() != myIP.ToString()) continue;



                        IPAddressCollection dnsAddresses = n.GetIPProperties().DnsAddresses;
                        GatewayIPAddressInformationCollection gateways = n.GetIPProperties().GatewayAddresses;

                        localNicProperties.IpAddress = address.Address.ToString(); //get IP Address
                        // IPv4Mask gives the dotted mask for this IPv4 address, such as
                        // 255.255.255.0.
                        localNicProperties.Subnet = address.IPv4Mask.ToString();  //get Subnet
                        // PhysicalAddress.ToString gives bare hex digits with no separators, e.g.
                        // 001A2B3C4D5E.
                        localNicProperties.MacAddress = n.GetPhysicalAddress().ToString(); //get MAC Address
                        // Index 0 expects the interface to have at least one DNS server and one
                        // gateway; if either list is empty the indexer throws, and because that is
                        // not a SocketException it propagates out of this method.
                        localNicProperties.DnsServer = dnsAddresses[0].ToString();  //get Dns Server address
                        localNicProperties.Gateway = gateways[0].Address.ToString(); //get gateway
                        break;

                    }

                    // The first interface that owns the address wins; later interfaces are not
                    // examined.
                    if (!string.IsNullOrWhiteSpace(localNicProperties.IpAddress))
                        break;
                }
            }

            catch (SocketException se)
            {
                localNicProperties.error = se.Message;
            }

            return localNicProperties;
        }


        #region Registration request
        /// <summary>
        /// Builds the request from the hardware queries, the machine name and the IP found by
        /// GetLocalNicProperties. Any exception thrown while doing so is swallowed and the method
        /// returns null, so callers must check for null.
        /// </summary>
        public static ProductLicenseRequest GetProductLicenseRequest(string vtProductCode)
        {
            ProductLicenseRequest productLicenseRequest = null;
            try
            {
                LocalNicProperties localNicProperties = GetLocalNicProperties();
                productLicenseRequest = new ProductLicenseRequest
                {
                    VTProduct = vtProductCode,
                    CPU = LanvoLixLicenseManager.GetCPU(),
                    HD = LanvoLixLicenseManager.GetHardDisk(),
                    MAC = LanvoLixLicenseManager.GetMAC(),
                    PC = LanvoLixLicenseManager.GetPCName(),
                    IP = localNicProperties.IpAddress
                };
            }
            catch (Exception ex){}

            return productLicenseRequest;
        }
        #endregion

        #region  Encrypt LicenseRegisterRequest
        /// <summary>
        /// Joins 23 fields with '|' in a fixed order, Key at index 0 through IP at index 22, which
        /// is exactly the order DecryptLicenseRequest reads back. A null field adds nothing before
        /// its separator, so it comes back as an empty string; a '|' inside any value would shift
        /// every later field by one on decryption.
        /// </summary>
        public static string EncryptLicenseRequest(LicenseRegisterRequest licenseKeyRequest, string key)
        {
            StringBuilder strData = new StringBuilder();
            strData.Append(licenseKeyRequest.Key + '|');
            strData.Append(licenseKeyRequest.CustomerName + '|');
            strData.Append(licenseKeyRequest.ContactName + '|');
            strData.Append(licenseKeyRequest.Address1 + '|');

            strData.Append(licenseKeyRequest.Address2 + '|');
            strData.Append(licenseKeyRequest.Address3 + '|');
            strData.Append(licenseKeyRequest.City + '|');
            strData.Append(licenseKeyRequest.State + '|');

            strData.Append(licenseKeyRequest.Zip + '|');
            strData.Append(licenseKeyRequest.Country + '|');
            strData.Append(licenseKeyRequest.Phone + '|');
            strData.Append(licenseKeyRequest.Email + '|');

            strData.Append(licenseKeyRequest.Reseller + '|');
            strData.Append(licenseKeyRequest.VTProduct + '|');
            strData.Append(licenseKeyRequest.VTVersion + '|');
            strData.Append(licenseKeyRequest.PBXProduct + '|');

            strData.Append(licenseKeyRequest.PBXVersion + '|');
            strData.Append(licenseKeyRequest.PBXSimCalls + '|');
            strData.Append(licenseKeyRequest.CPU + '|');
            strData.Append(licenseKeyRequest.HD + '|');

            strData.Append(licenseKeyRequest.MAC + '|');
            strData.Append(licenseKeyRequest.PC + '|');
            strData.Append(licenseKeyRequest.IP);

            return LanvoLixLicenseManager.EncryptString(strData.ToString(), key);

        }
        #endregion

        #region  Encrypt LicenseRegisterResponse
        /// <summary>
        /// Joins 12 fields, Key at index 0 through Err at index 11, in the order
        /// DecryptLicenseResponse reads them; DecryptWinLicenseResponse expects a different
        /// 14-field layout.
        /// </summary>
        public static string EncryptLicenseResponse(LicenseRegisterResponse licenseKeyResponse, string key)
        {
            StringBuilder strData = new StringBuilder();
            strData.Append(licenseKeyResponse.Key + '|');
            strData.Append(licenseKeyResponse.VTProduct + '|');
            strData.Append(licenseKeyResponse.VTVersion + '|');
            strData.Append(licenseKeyResponse.PBXProduct + '|');

            strData.Append(licenseKeyResponse.PBXVersion + '|');
            strData.Append(licenseKeyResponse.PBXSimCalls + '|');
            strData.Append(licenseKeyResponse.LicQTY + '|');
            strData.Append(licenseKeyResponse.LicAct + '|');

            strData.Append(licenseKeyResponse.LicExp + '|');
            strData.Append(licenseKeyResponse.LicDis + '|');
            strData.Append(licenseKeyResponse.LicNextCheckin + '|');
            strData.Append(licenseKeyResponse.Err);


            return LanvoLixLicenseManager.EncryptString(strData.ToString(), key);
        }
        #endregion

        #region Encrypt General
        /// <summary>
        /// Encrypts the UTF-8 bytes of input with TripleDES in ECB mode with PKCS7 padding, uses
        /// the UTF-8 bytes of key as the key, and returns Base64. The key must come to 16 or 24
        /// bytes, or setting Key throws. Padding rounds up to the 8-byte block: a 20-byte input
        /// becomes 24 bytes of ciphertext and 32 Base64 characters, and an exact 16-byte input
        /// gains a full extra block, also giving 24 bytes.
        /// </summary>
        public static string EncryptString(string input, string key)
        {
            string result = string.Empty;
            byte[] inputArray = UTF8Encoding.UTF8.GetBytes(input);
            TripleDESCryptoServiceProvider tripleDES = new TripleDESCryptoServiceProvider();
            tripleDES.Key = UTF8Encoding.UTF8.GetBytes(key);
            tripleDES.Mode = CipherMode.ECB;
            tripleDES.Padding = PaddingMode.PKCS7;
            ICryptoTransform cTransform = tripleDES.CreateEncryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(inputArray, 0, inputArray.Length);
            tripleDES.Clear();
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }
        #endregion

        #region Decrypt License Key Request
        /// <summary>
        /// Reverses EncryptLicenseRequest by splitting the decrypted text on '|' and mapping index
        /// 0 to Key through index 22 to IP. Bad Base64, a wrong key or fewer than 23 parts throws
        /// inside the try, and the method returns null; parts beyond index 22 are ignored.
        /// </summary>
        public static LicenseRegisterRequest DecryptLicenseRequest(string encryptedLicenseKeyRequest, string key)
        {
            try
            {
                string deString = DecryptString(encryptedLicenseKeyRequest, key);
                string[] parms = deString.Split('|');

                return new LicenseRegisterRequest
                {
                    Key = parms[0],
                    CustomerName = parms[1],
                    ContactName = parms[2],
                    Address1 = parms[3],
                    Address2 = parms[4],
                    Address3 = parms[5],
                    City = parms[6],
                    State = parms[7],
                    Zip = parms[8],
                    Country = parms[9],
                    Phone = parms[10],
                    Email = parms[11],
                    Reseller = parms[12],
                    VTProduct = parms[13],
                    VTVersion = parms[14],
                    PBXProduct = parms[15],
                    PBXVersion = parms[16],
                    PBXSimCalls = parms[17],
                    CPU = parms[18],
                    HD = parms[19],
                    MAC = parms[20],
                    PC = parms[21],
                    IP = parms[22]

                };
            }
            catch (Exception ex)
            {
                return null;
            }

        }
        #endregion

        #region Windows Decrypt License Key Response
        /// <summary>
        /// Reads a 14-field layout: product and PBX names and versions after Key at 0 to 4, CPU,
        /// HD, MAC and PC at 5 to 8, then the license fields at 9 to 13. Any failure is swallowed
        /// and the partly filled object is returned, never null. With 10 parts, for example, fields
        /// through LicQTY at index 9 are set, parms[10] throws, and the later fields keep their
        /// initial values.
        /// </summary>
        public static LicInfo DecryptWinLicenseResponse(string encryptedLicenseKeyResponse, string key)
        {
            LicInfo licInfo = new LicInfo();
            try
            {
                string deString = DecryptString(encryptedLicenseKeyResponse, key);
                string[] parms = deString.Split('|');

                licInfo.Key = parms[0];
                licInfo.VTProduct = parms[1];
                licInfo.VTVersion = parms[2];
                licInfo.PBXProduct = parms[3];
                licInfo.PBXVersion = parms[4];
                licInfo.CPU = parms[5];
                licInfo.HD = parms[6];
                licInfo.MAC = parms[7];
                licInfo.PC = parms[8];
                licInfo.LicQTY = parms[9];
                licInfo.LicAct = parms[10];
                licInfo.LicExp = parms[11];
                licInfo.LicDis = parms[12];
                licInfo.LicNextCheckin = parms[13];

            }
            catch (Exception ex)
            {

            }
            return licInfo;

        }
        #endregion

        #region Decrypt License Key Response
        /// <summary>
        /// Reverses EncryptLicenseResponse, reading index 0 as Key through index 11 as Err. Errors
        /// are swallowed and the object is returned as filled so far, so a wrong key or bad input
        /// gives an object whose fields keep their initial values rather than a null.
        /// </summary>
        public static LicenseRegisterResponse DecryptLicenseResponse(string encryptedLicenseKeyResponse, string key)
        {
            LicenseRegisterResponse logRes = new LicenseRegisterResponse();

            try
            {
                string deString = DecryptString(encryptedLicenseKeyResponse, key);
                string[] parms = deString.Split('|');

                logRes.Key = parms[0];
                logRes.VTProduct = parms[1];
                logRes.VTVersion = parms[2];
                logRes.PBXProduct = parms[3];
                logRes.PBXVersion = parms[4];
                logRes.PBXSimCalls = parms[5];
                logRes.LicQTY = parms[6];
                logRes.LicAct = parms[7];
                logRes.LicExp = parms[8];
                logRes.LicDis = parms[9];
                logRes.LicNextCheckin = parms[10];
                logRes.Err = parms[11];

            }
            catch (Exception ex)
            {

            }
            return logRes;
        }
        #endregion

        #region Decrypting function

        /// <summary>
        /// Mirrors EncryptString with the same mode, padding and key bytes. Input that is not
        /// Base64 throws FormatException, a key that is not 16 or 24 bytes throws when it is set,
        /// and a wrong key usually fails the PKCS7 padding check and throws CryptographicException;
        /// the decrypt methods above catch these.
        /// </summary>
        public static string DecryptString(string input, string key)
        {
            byte[] inputArray = Convert.FromBase64String(input);
            TripleDESCryptoServiceProvider tripleDES = new TripleDESCryptoServiceProvider();
            tripleDES.Key = UTF8Encoding.UTF8.GetBytes(key);
            tripleDES.Mode = CipherMode.ECB;
            tripleDES.Padding = PaddingMode.PKCS7;
            ICryptoTransform cTransform = tripleDES.CreateDecryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(inputArray, 0, inputArray.Length);
            tripleDES.Clear();
            return UTF8Encoding.UTF8.GetString(resultArray);
        }
        #endregion


    }

    /// <summary>
    /// Carries the product code, the hardware and machine identifiers and the IP that
    /// GetProductLicenseRequest fills in.
    /// </summary>
    public class ProductLicenseRequest
    {
        public string VTProduct { get; set; }
        public string CPU { get; set; }
        public string HD { get; set; }
        public string MAC { get; set; }
        public string PC { get; set; }
        public string IP { get; set; }
    }
}

/*
 * Holds a registration reply as strings. It has LicInfo's key, product and Lic* fields but none of
 * its machine values, and adds PBXSimCalls and an Err string.
 */
namespace LanvoLix.Licensing
{
    public class LicenseRegisterResponse
    {
        public string Key { get; set; }
        public string VTProduct { get; set; }
        public string VTVersion { get; set; }
        public string PBXProduct { get; set; }
        public string PBXVersion { get; set; }
        public string PBXSimCalls { get; set; }
        public string LicQTY { get; set; }
        public string LicAct { get; set; }
        public string LicExp { get; set; }
        public string LicDis { get; set; }
        public string LicNextCheckin { get; set; }
        public string Err { get; set; }
    }
}

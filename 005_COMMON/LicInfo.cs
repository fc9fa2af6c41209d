/*
 * Holds license data as settable strings: Key, the VT and PBX product and version, the machine
 * values CPU, HD, MAC and PC, and the Lic* values. Nothing is parsed or checked, so counts and
 * dates stay text.
 */
namespace LanvoLix.Licensing
{
    public class LicInfo
    {
        public string Key { get; set; }
        public string VTProduct { get; set; }
        public string VTVersion { get; set; }
        public string PBXProduct { get; set; }
        public string PBXVersion { get; set; }
        public string CPU { get; set; }
        public string HD { get; set; }
        public string MAC { get; set; }
        public string PC { get; set; }
        public string LicQTY { get; set; }
        public string LicAct { get; set; }
        public string LicExp { get; set; }
        public string LicDis { get; set; }
        public string LicNextCheckin { get; set; }
    }
}

/*
 * Carries the data for a license registration. It holds Key, the customer and contact names, three
 * address lines, City, State, Zip, Country, Phone, Email and Reseller. It also has the product,
 * PBX and machine fields of LicInfo, plus PBXSimCalls and IP. Every property is a settable string
 * with no default or validation.
 */
namespace LanvoLix.Licensing
{
    public class LicenseRegisterRequest
    {
        public string Key { get; set; }
        public string CustomerName { get; set; }
        public string ContactName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string Reseller { get; set; }
        public string VTProduct { get; set; }
        public string VTVersion { get; set; }
        public string PBXProduct { get; set; }
        public string PBXVersion { get; set; }
        public string PBXSimCalls { get; set; }
        public string CPU { get; set; }
        public string HD { get; set; }
        public string MAC { get; set; }
        public string PC { get; set; }
        public string IP { get; set; }
    }
}

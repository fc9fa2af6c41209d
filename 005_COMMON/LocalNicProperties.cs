/*
 * Carries the address, subnet mask, gateway, DNS server and MAC of one network interface, plus an
 * error message when the lookup failed with a socket error.
 */
namespace LanvoLix.Licensing
{
    public class LocalNicProperties
    {
        public string IpAddress { get; set; }
        public string Subnet { get; set; }
        public string Gateway { get; set; }
        public string DnsServer { get; set; }
        public string MacAddress { get; set; }
        public string error { get; set; }
    }
}

/*
 * Plain data holders for cloud records: machine identity strings, PBX edition, version and
 * simultaneous-call count, and a Tran pairing a numeric id and TranType tag with a JSON payload
 * string.
 */
namespace PrireDor.Models.Cloud
{
    public class ServerInfo
    {
        public string CPU { get; set; }
        public string HD { get; set; }
        public string IP { get; set; }
        public string MAC { get; set; }
        public string PC { get; set; }
    }

    public class PbxInfo
    {
        public string PbxEdition { get; set; }
        public int PbxSimCalls { get; set; }
        public string PbxVersion { get; set; }
    }

    public class Tran
    {
        public int Id { get; set; }
        public TranType TranType { get; set; }
        public string Json { get; set; }
    }
}

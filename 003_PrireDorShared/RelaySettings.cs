namespace PrireDor.Shared
{
    /// <summary>
    /// Where the relay is, as the Client read it from its settings; the hubs connect to the same place.
    /// </summary>
    public static class RelaySettings
    {
        /// <summary>
        /// These are static and unset by default. They are read whenever a hub connection is built,
        /// so they must be assigned first.
        /// </summary>
        public static string RelayDnsName { get; set; }
        public static int RelayPort { get; set; }
        public static string RelayProtocol { get; set; }
        public static string ApiVersion { get; set; }
        public static bool JwtEnable { get; set; }
        public static string PublicKey { get; set; }
    }
}

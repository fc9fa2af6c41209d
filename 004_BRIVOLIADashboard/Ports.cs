/*
 * Holds compile-time constants: hub ports, product code strings grouped by PBX version, and web
 * ports for each product. Nothing here runs; callers read the values directly. Because every
 * member is const, its value is copied into each assembly that uses it, so changing one means
 * rebuilding those callers. No two port numbers across Ports and HubPorts are equal.
 */
namespace LanvoLix.Common
{
    /// <summary>
    /// Five of these hub ports sit 10 above the matching base web port in Ports: 5610 over 5600,
    /// 7260 over 7250, 7360 over 7350, 7310 over 7300 and 7510 over 7500. PowerDialerHubPort is 2
    /// above RoboDialerBaseWebPort.
    /// </summary>
    public static class HubPorts
    {
        public const int TCX911NotifierHubPort = 5610;
        public const int CompetitiveWallboardHubPort = 7260;
        public const int CallCounterHubPort = 7360;
        public const int PrisonIntegrationHubPort = 7310;
        public const int ReceptionConsoleHubPort = 7510;
        /// <summary>
        /// Check a new hub port against Ports as well as this class, since both sets of numbers lie
        /// in the same span of values.
        /// </summary>
        public const int PowerDialerHubPort = 5452;
    }

    /// <summary>
    /// Product code strings, compared as written. The four at top level sit outside any version
    /// class, and each nested class holds one PBX version's set under largely the same member
    /// names.
    /// </summary>
    public static class PRODUCTS
    {
        /// <summary>
        /// Relay codes carry their own version inside the string, separate from the version classes
        /// below.
        /// </summary>
        public const string Relay = "3CXRELAYWINV16.7";
        /// <summary>
        /// Unlike the other codes this one is lowercase, so any case-sensitive comparison needs the
        /// exact lowercase text.
        /// </summary>
        public const string RelayBeta = "3cxrelaybeta";
        public const string RelayLinux = "3CXRELAYLINUXV16.7";
        /// <summary>
        /// The same value appears as CloudBackup in every version class and carries no version
        /// suffix, so all these constants compare equal.
        /// </summary>
        public const string CloudBackup = "3CXCB";

        /// <summary>
        /// Both constants hold 1; they are separate names, so changing one does not change the
        /// other.
        /// </summary>
        public static class Cloud
        {
            public const int LANVOLIX_CLOUD_APP_GLOBAL_PRODUCT = 1;
            public const int LANVOLIX_CLOUD_APP_GLOBAL_ORG = 1;


        }

        /// <summary>
        /// Each code here contains the version suffix V15.5, matching VersionString; most are a
        /// short product tag followed by that suffix.
        /// </summary>
        public static class V15_5
        {
            // This is the PBX version number
            public const string PBX = "15.5";
            /// <summary>
            /// VersionString is the suffix used inside the product codes, while PBX holds the
            /// dotted version number: V15.5 against 15.5.
            /// </summary>
            public const string VersionString = "V15.5";
            public const string VoicemailManager = "3CXVMV15.5";
            public const string Monitor = "3CXMONV15.5";
            public const string OnCallManager = "3CXOCMV15.5";
            /// <summary>
            /// Enterprise editions add an E after the version suffix rather than before it.
            /// </summary>
            public const string OnCallManagerEnterprise = "3CXOCMV15.5E";
            public const string ClickToCall = "3CXC2CV15.5";
            public const string RecordingManager = "3CXRMV15.5";
            public const string RecordingManagerEnterprise = "3CXRMV15.5E";
            public const string RoboDialer = "3CXROBOV15.5";
            public const string NineElevenNotifier = "BRIVOLIA911V15.5";
            public const string UnifiedDirectory = "3CXUDV15.5";
            public const string EnhancedBillingCodes = "3CXEBCV15.5";
            public const string CloudBackup = "3CXCB";
            public const string Exporter = "3CXEXPV15.5";
            public const string HolidayImporter = "3CXHIV15.5";
            public const string CallCounter = "3CXCCV15.5";
            public const string ConnectWiseIntegrationPluginClient = "3CXCWV15.5";
            public const string ConnectWiseIntegrationServer = "3CXCWServerV15.5";
            public const string ZenDeskIntegrationPluginClient = "3CXZDV15.5";
            /// <summary>
            /// This server code puts Server after the version suffix, while the server code two
            /// lines above puts it before. Codes therefore cannot be built by joining a tag and a
            /// suffix in one fixed way, so use the constants.
            /// </summary>
            public const string ZenDeskIntegrationServer = "3CXZDV15.5Server";
            public const string FenriTiaHttpAPI = "3CXHAPIV15.5";
            public const string AutoTaskIntegrationPluginClient = "3CXATV15.5";
            public const string AutoTaskIntegrationServer = "3CXATServerV15.5";
            public const string HighAvailability = "3CXHAV15.5";
            public const string AudioScheduler = "3CXASV15.5";
            /// <summary>
            /// The client and server codes differ only by the trailing word Client.
            /// </summary>
            public const string SurveyorClient = "3CXSURV15.5Client";
            public const string SurveyorServer = "3CXSURV15.5";
            public const string PostCallSurveyor = "3CXPCSV15.5";
            public const string BullHornIntegrationPluginClient = "3CXBHV15.5";
            public const string QueueNotifier = "3CXQNV15.5";
            public const string PromptScheduler = "3CXPSV15.5";
            public const string CompetitiveWallboard = "3CXWBV15.5";
            public const string FloristIntegration = "3CXFIV15.5";
            public const string PrisonIntegration = "3CXPIV15.5";
            public const string AutoVoicemail = "3CXAVV15.5";
            public const string CallerID = "3CXCIDV15.5";
            public const string ReceptionConsole = "3CXRCV15.5";
            public const string SelfID = "3CXSIDV15.5";
            public const string DoNotCall = "3CXDNCV15.5";
            public const string AutoLogout = "3CXALV15.5";
            public const string RecordingBeep = "3CXRBV15.5";
            public const string ADSync = "3CXADSV15.5";
            public const string RelayCore = "3CXRELAYCV15.5";
            public const string HubSpotIntegrationPluginClient = "3CXHSV15.5";
            public const string CallRouter = "3CXCRV15.5";
        }

        /// <summary>
        /// Has the same members as V15_5 with suffix V16, plus six more from HostedBillingPlatform
        /// on.
        /// </summary>
        public static class V16
        {
            // This is the PBX version number
            public const string PBX = "16.0";
            public const string VersionString = "V16";
            public const string VoicemailManager = "3CXVMV16";
            public const string Monitor = "3CXMONV16";
            public const string OnCallManager = "3CXOCMV16";
            public const string OnCallManagerEnterprise = "3CXOCMV16E";
            public const string ClickToCall = "3CXC2CV16";
            public const string RecordingManager = "3CXRMV16";
            public const string RecordingManagerEnterprise = "3CXRMV16E";
            public const string RoboDialer = "3CXROBOV16";
            /// <summary>
            /// The notifier code uses its own prefix rather than the one shared by most codes here,
            /// and it does so in every version class.
            /// </summary>
            public const string NineElevenNotifier = "BRIVOLIA911V16";
            public const string UnifiedDirectory = "3CXUDV16";
            public const string EnhancedBillingCodes = "3CXEBCV16";
            public const string CloudBackup = "3CXCB";
            public const string Exporter = "3CXEXPV16";
            public const string HolidayImporter = "3CXHIV16";
            public const string CallCounter = "3CXCCV16";
            public const string ConnectWiseIntegrationPluginClient = "3CXCWV16";
            public const string ConnectWiseIntegrationServer = "3CXCWServerV16";
            public const string ZenDeskIntegrationPluginClient = "3CXZDV16";
            public const string ZenDeskIntegrationServer = "3CXZDV16Server";
            public const string FenriTiaHttpAPI = "3CXHAPIV16";
            public const string AutoTaskIntegrationPluginClient = "3CXATV16";
            public const string AutoTaskIntegrationServer = "3CXATServerV16";
            public const string HighAvailability = "3CXHAV16";
            public const string AudioScheduler = "3CXASV16";
            public const string SurveyorClient = "3CXSURV16Client";
            public const string SurveyorServer = "3CXSURV16";
            public const string PostCallSurveyor = "3CXPCSV16";
            public const string BullHornIntegrationPluginClient = "3CXBHV16";
            public const string QueueNotifier = "3CXQNV16";
            public const string PromptScheduler = "3CXPSV16";
            public const string CompetitiveWallboard = "3CXWBV16";
            public const string FloristIntegration = "3CXFIV16";
            public const string PrisonIntegration = "3CXPIV16";
            public const string AutoVoicemail = "3CXAVV16";
            public const string CallerID = "3CXCIDV16";
            public const string ReceptionConsole = "3CXRCV16";
            public const string SelfID = "3CXSIDV16";
            public const string DoNotCall = "3CXDNCV16";
            public const string AutoLogout = "3CXALV16";
            public const string RecordingBeep = "3CXRBV16";
            public const string ADSync = "3CXADSV16";
            public const string RelayCore = "3CXRELAYCV16";
            public const string HubSpotIntegrationPluginClient = "3CXHSV16";
            public const string CallRouter = "3CXCRV16";

            /// <summary>
            /// These six codes have no V15_5 counterpart, so referring to them through V15_5 does
            /// not compile.
            /// </summary>
            public const string HostedBillingPlatform = "3CXHBPV16";
            public const string WrapupCodes = "3CXWUCV16";
            public const string AgentGreetings = "3CXAGV16";
            public const string AutoCallback = "3CXACBV16";
            public const string CustomPresenceStatus = "3CXCPSV16";
            public const string QueuesWallboard = "3CXQWBV16";
        }

        /// <summary>
        /// Has the V16 members with suffix V18, plus ProfileManager, ContactsSync and
        /// BargeMessages.
        /// </summary>
        public static class V18
        {
            // This is the PBX version number
            public const string PBX = "18.0";
            public const string VersionString = "V18";
            public const string VoicemailManager = "3CXVMV18";
            public const string Monitor = "3CXMONV18";
            public const string OnCallManager = "3CXOCMV18";
            public const string OnCallManagerEnterprise = "3CXOCMV18E";
            public const string ClickToCall = "3CXC2CV18";
            public const string RecordingManager = "3CXRMV18";
            public const string RecordingManagerEnterprise = "3CXRMV18E";
            public const string RoboDialer = "3CXROBOV18";
            public const string NineElevenNotifier = "BRIVOLIA911V18";
            public const string UnifiedDirectory = "3CXUDV18";
            public const string EnhancedBillingCodes = "3CXEBCV18";
            public const string CloudBackup = "3CXCB";
            public const string Exporter = "3CXEXPV18";
            public const string HolidayImporter = "3CXHIV18";
            public const string CallCounter = "3CXCCV18";
            public const string ConnectWiseIntegrationPluginClient = "3CXCWV18";
            public const string ConnectWiseIntegrationServer = "3CXCWServerV18";
            public const string ZenDeskIntegrationPluginClient = "3CXZDV18";
            public const string ZenDeskIntegrationServer = "3CXZDV18Server";
            public const string FenriTiaHttpAPI = "3CXHAPIV18";
            public const string AutoTaskIntegrationPluginClient = "3CXATV18";
            public const string AutoTaskIntegrationServer = "3CXATServerV18";
            public const string HighAvailability = "3CXHAV18";
            public const string AudioScheduler = "3CXASV18";
            public const string SurveyorClient = "3CXSURV18Client";
            public const string SurveyorServer = "3CXSURV18";
            public const string PostCallSurveyor = "3CXPCSV18";
            public const string BullHornIntegrationPluginClient = "3CXBHV18";
            public const string QueueNotifier = "3CXQNV18";
            public const string PromptScheduler = "3CXPSV18";
            public const string CompetitiveWallboard = "3CXWBV18";
            public const string FloristIntegration = "3CXFIV18";
            public const string PrisonIntegration = "3CXPIV18";
            public const string AutoVoicemail = "3CXAVV18";
            public const string CallerID = "3CXCIDV18";
            public const string ReceptionConsole = "3CXRCV18";
            public const string SelfID = "3CXSIDV18";
            public const string DoNotCall = "3CXDNCV18";
            public const string AutoLogout = "3CXALV18";
            public const string RecordingBeep = "3CXRBV18";
            public const string ADSync = "3CXADSV18";
            public const string RelayCore = "3CXRELAYCV18";
            public const string HubSpotIntegrationPluginClient = "3CXHSV18";
            public const string CallRouter = "3CXCRV18";

            public const string HostedBillingPlatform = "3CXHBPV18";
            public const string WrapupCodes = "3CXWUCV18";
            public const string AgentGreetings = "3CXAGV18";
            public const string AutoCallback = "3CXACBV18";
            public const string CustomPresenceStatus = "3CXCPSV18";
            public const string QueuesWallboard = "3CXQWBV18";
            public const string ProfileManager = "3CXPMV18";
            public const string ContactsSync = "3CXCSV18";
            public const string BargeMessages = "3CXBMV18";
        }

        /// <summary>
        /// Has the V18 members with suffix V20, except OnCallManagerEnterprise, which is absent. It
        /// adds NineElevenNotifierClient, QueueNotifierClient, WrapupCodesClient and
        /// AudioAnnouncer, so code written against V18 names may need changes here.
        /// </summary>
        public static class V20
        {
            // This is the PBX version number
            public const string PBX = "20.0";
            public const string VersionString = "V20";
            public const string VoicemailManager = "3CXVMV20";
            public const string Monitor = "3CXMONV20";
            /// <summary>
            /// Only the standard edition code exists in this version; there is no enterprise
            /// constant beside it.
            /// </summary>
            public const string OnCallManager = "3CXOCMV20";
            public const string ClickToCall = "3CXC2CV20";
            public const string RecordingManager = "3CXRMV20";
            public const string RecordingManagerEnterprise = "3CXRMV20E";
            public const string RoboDialer = "3CXROBOV20";
            public const string NineElevenNotifier = "BRIVOLIA911V20";
            /// <summary>
            /// Client codes new in this version add the letter C to the tag before the version
            /// suffix, unlike SurveyorClient, which ends in Client.
            /// </summary>
            public const string NineElevenNotifierClient = "BRIVOLIA911NCV20";
            public const string UnifiedDirectory = "3CXUDV20";
            public const string EnhancedBillingCodes = "3CXEBCV20";
            public const string CloudBackup = "3CXCB";
            public const string Exporter = "3CXEXPV20";
            public const string HolidayImporter = "3CXHIV20";
            public const string CallCounter = "3CXCCV20";
            public const string ConnectWiseIntegrationPluginClient = "3CXCWV20";
            public const string ConnectWiseIntegrationServer = "3CXCWServerV20";
            public const string ZenDeskIntegrationPluginClient = "3CXZDV20";
            public const string ZenDeskIntegrationServer = "3CXZDV20Server";
            public const string FenriTiaHttpAPI = "3CXHAPIV20";
            public const string AutoTaskIntegrationPluginClient = "3CXATV20";
            public const string AutoTaskIntegrationServer = "3CXATServerV20";
            public const string HighAvailability = "3CXHAV20";
            public const string AudioScheduler = "3CXASV20";
            public const string SurveyorClient = "3CXSURV20Client";
            public const string SurveyorServer = "3CXSURV20";
            public const string PostCallSurveyor = "3CXPCSV20";
            public const string BullHornIntegrationPluginClient = "3CXBHV20";
            public const string QueueNotifier = "3CXQNV20";
            public const string QueueNotifierClient = "3CXQNCV20";
            public const string PromptScheduler = "3CXPSV20";
            public const string CompetitiveWallboard = "3CXWBV20";
            public const string FloristIntegration = "3CXFIV20";
            public const string PrisonIntegration = "3CXPIV20";
            public const string AutoVoicemail = "3CXAVV20";
            public const string CallerID = "3CXCIDV20";
            public const string ReceptionConsole = "3CXRCV20";
            public const string SelfID = "3CXSIDV20";
            public const string DoNotCall = "3CXDNCV20";
            public const string AutoLogout = "3CXALV20";
            public const string RecordingBeep = "3CXRBV20";
            public const string ADSync = "3CXADSV20";
            public const string RelayCore = "3CXRELAYCV20";
            public const string HubSpotIntegrationPluginClient = "3CXHSV20";
            public const string CallRouter = "3CXCRV20";

            public const string HostedBillingPlatform = "3CXHBPV20";
            public const string WrapupCodes = "3CXWUCV20";
            public const string WrapupCodesClient = "3CXWUCCV20";
            public const string AgentGreetings = "3CXAGV20";
            public const string AutoCallback = "3CXACBV20";
            public const string CustomPresenceStatus = "3CXCPSV20";
            public const string QueuesWallboard = "3CXQWBV20";
            public const string ProfileManager = "3CXPMV20";
            public const string ContactsSync = "3CXCSV20";
            public const string BargeMessages = "3CXBMV20";
            /// <summary>
            /// Has no counterpart in the earlier version classes.
            /// </summary>
            public const string AudioAnnouncer = "3CXAAV20";
        }
    }


    /// <summary>
    /// Centralised Ports
    /// BRIVOLIA 12.0u1 blocked ports: 6200,6300,6400,6500,6600,6700,7100,7200,7300,7400,7450,7500,7600,7700,7800,7900,8000,8100,8200,8300
    /// </summary>
    public static class Ports
    {
        /// <summary>
        /// Most products are spaced 50 apart starting here, so a product deriving ports from this
        /// base has 5450 to 5499 before it reaches RecordingManagerBaseWebPort at 5500.
        /// </summary>
        public const int RoboDialerBaseWebPort = 5450;
        public const int RecordingManagerBaseWebPort = 5500;
        public const int OnCallManagerBaseWebPort = 5550;
        public const int TCX911NotifierBaseWebPort = 5600;
        public const int VoicemailManagerBaseWebPort = 5650;
        public const int PostCallSurveyorBasePort = 5700;
        public const int FloristIntegrationPort = 5750;
        public const int SurveyorBaseWebPort = 5800;
        public const int MonitorBaseWebPort = 5850;
        public const int UnifiedDirectoryBasePort = 5900;
        //5950-5999 Reserved for Audio Scheduler
        public const int AudioSchedulerPort = 5950;
        /// <summary>
        /// No constant falls between 5950 and 6100, nor between 6900 and 7100.
        /// </summary>
        public const int EnhancedBillingCodesBasePort = 6100;
        public const int AutoLogoutPort = 6150;
        /// <summary>
        /// Every value marked blocked in this class appears in the list in the class summary.
        /// </summary>
        public const int ConnectWiseIntegrationBasePort = 6200; //blocked
        public const int AutoSelfIDPort = 6250;
        /// <summary>
        /// Each licensing port sits 100 above its integration port: 6300 over 6200, 6700 over 6600
        /// and 7200 over 7100.
        /// </summary>
        public const int ConnectWiseLicensingBasePort = 6300;   //blocked    
        public const int ExporterPort = 6350;
        public const int ClickToCallBaseWebPort = 6400; //blocked
        public const int HolidayImporterPort = 6450;
        //6500-???? Reserve for HTTP API
        public const int HttpAPIBasePort = 6500;  //blocked
        /// <summary>
        /// This is a port number, not a product code, though it shares its name with
        /// V18.ContactsSync and V20.ContactsSync.
        /// </summary>
        public const int ContactsSync = 6550;
        public const int AutoTaskIntegrationBasePort = 6600; //blocked
        public const int AutoTaskLicensingBasePort = 6700; //blocked
        public const int HighAvailabilityBaseWebPort = 6800;
        public const int QueueNotifierBaseWebPort = 6900;
        public const int ZenDeskIntegrationBasePort = 7100; //blocked
        public const int ZenDeskLicensingBasePort = 7200; //blocked
        /// <summary>
        /// Declaration order is not numeric order here: 7150 sits between 7100 and 7200, so check
        /// values, not positions, when picking a free port.
        /// </summary>
        public const int RecordingBeepPort = 7150;
        public const int CompetitiveWallboardBaseWebPort = 7250;
        public const int PrisonIntegrationBaseWebPort = 7300; //blocked
        public const int CallCounterBaseWebPort = 7350;
        //7400-7449 VoicemailManager (automatic voicemail callback)
        public const int AutoVoicemailBaseWebPort = 7400; //blocked
        public const int CallerIDBaseWebPort = 7450; //blocked
        public const int ReceptionConsoleBaseWebPort = 7500; //blocked
        public const int ADSyncBaseWebPort = 7550;
        public const int DoNotCallBaseWebPort = 7600; //blocked
        public const int CallRouterBaseWebPort = 7650;
        //7700-7749 Hosting
        public const int HostedBillingPlatformPort = 7700; //blocked
        /// <summary>
        /// Ports from 7700 on keep the 50-port spacing up to QueuesWallboardPort at 7950.
        /// </summary>
        public const int WrapupCodesPort = 7750;
        public const int AgentGreetingsPort = 7800; //blocked
        public const int AutoCallbackPort = 7850;
        public const int CustomPresenceStatusPort = 7900; //blocked
        public const int QueuesWallboardPort = 7950;
        /// <summary>
        /// This port is only 5 above QueuesWallboardPort, so any offset of 5 or more added to 7950
        /// lands on it.
        /// </summary>
        public const int ProfileManagerPort = 7955;

        // Other
        public const int BargeMessagesPort = 8000;
        /// <summary>
        /// Stands well apart at 8700, the highest value in this class.
        /// </summary>
        public const int FenriTiaServiceBusBasePort = 8700;
    }
}

/*
 * Holds the application's shared settings as static members of one class, in two kinds. Plain
 * static fields and auto-properties keep their values in memory only, for the life of the process.
 * The other string properties each forward every get and set to GetSetting or UpdateSetting. Those
 * helpers take the calling property's name as the setting key and build a fresh SqlConnection from
 * ConnectionString on each call, so ConnectionString must be assigned before any of those
 * properties is touched. Nothing is cached, so reading one property twice makes two calls to the
 * extension method.
 */
using Microsoft.Data.SqlClient;
using System.ComponentModel.Design;
using VoIPToys.Common.Extensions;

namespace _BRIVOLIA_Competitive_Wallboard.Settings
{
    /// <summary>
    /// Every member is static, so one set of values is shared by all callers in the process.
    /// </summary>
    public class MySettings
    {

        /// <summary>
        /// These per-metric counters start at zero and live only in memory; nothing in this class
        /// persists or resets them.
        /// </summary>
        public static int OutboundCallsCount = 0;
        public static int OutboundQuotaCount = 0;
        public static int InboundCallsCount = 0;
        public static int InboundQuotaCount = 0;
        public static int OutboundMinutesCount = 0;
        public static int OutboundMinutesQuotaCount = 0;
        public static int InboundMinutesCount = 0;
        public static int InboundMinutesQuotaCount = 0;
        public static int AverageLengthCount = 0;
        public static int TalkTimeCount = 0;
        public static int PercentageCount = 0;
        public static int TotalCallsCount = 0;
        public static int PresenceCount = 0;
        public static int IdleCount = 0;

        /// <summary>
        /// Both arrays stay null until a caller assigns them, so code that reads them earlier gets
        /// a null reference, not an empty array.
        /// </summary>
        public static string[] VisibleColumns;
        public static string[] VisibleSubColumns;


        /// <summary>
        /// Entries are separated by commas with no space after each comma, so splitting on ','
        /// alone gives clean names: 43 entries, from "Photo" to "Idle Time - Current". The " - "
        /// inside an entry is part of the name, not a separator.
        /// </summary>
        public static string AllVisibleItemsSub = "Photo,Extension,Agent Name,Outbound Calls - Day,Outbound Calls - Week,Outbound Calls - Month," +
            "Outbound Quota - Day,Outbound Quota - Week,Outbound Quota - Month,Inbound Calls - Day,Inbound Calls - Week,Inbound Calls - Month," +
            "Inbound Quota - Day,Inbound Quota - Week,Inbound Quota - Month,Outbound Minutes - Day,Outbound Minutes - Week,Outbound Minutes - Month," +
            "Outbound Minutes Quota - Day,Outbound Minutes Quota - Week,Outbound Minutes Quota - Month,Inbound Minutes - Day,Inbound Minutes - Week," +
            "Inbound Minutes - Month,Inbound Minutes Quota - Day,Inbound Minutes Quota - Week,Inbound Minutes Quota - Month,Average Length - Inbound," +
            "Average Length - Outbound,Phone Status,Outbound Attempts,Missed Calls,Talk Time - Inbound,Talk Time - Outbound,Talk Time - Total,Percentage - Inbound," +
            "Percentage - Outbound,Total Calls - Inbound,Total Calls - Outbound,Presence - Status,Presence - Time,Idle Time - Today,Idle Time - Current";

        /// <summary>
        /// From here down to LoginException the values are plain in-memory auto-properties. They
        /// start as null, 0, false or DateTime.MinValue and are lost when the process ends.
        /// </summary>
        public static string InstalledVersion { get; set; }

        public static string FileLocationPath { get; set; }
       
        public static string PrireDorDnsName { get; set; }
        public static int PrireDorPort { get; set; }
        public static string PrireDorProtocol { get; set; }
        public static string ApiVersion { get; set; }
        public static string AvailableVersion { get; set; }
        public static string downloadURL { get; set; }
        public static bool IsLicensed { get; set; }
        public static bool IsSettings { get; set; }
        public static string FullName { get; set; }

        public static DateTime shiftStartlastUpdateDate { get; set; }
        public static DateTime shiftEndlastUpdateDate { get; set; }


        public static string Extension { get; set; }
        /// <summary>
        /// GetSqlConnection reads this value on every access to a database-backed property, so it
        /// must be set before any of those properties is used.
        /// </summary>
        public static string ConnectionString { get; set; }

        public static string QueueryStringExtGroupName { get; set; }
        public static bool WallboardRefresh { get; set; }
        public static bool QueuesRefresh { get; set; }
        public static bool Shiftresult { get; set; }
        public static bool IsLoggedOut { get; set; }

        public static string Ext { get; set; }
        public static string Pin { get; set; }
        public static bool RememberChk { get; set; }

        public static int UserLevel { get; set; }

        public static string LoginException { get; set; }

        /// <summary>
        /// The getter and setter pass no key, so CallerMemberName fills in "RememberMeEnable" and
        /// the setting is keyed by the property name. The same holds for every property written in
        /// this pattern, so renaming one changes which stored setting it reads and writes.
        /// </summary>
        public static string RememberMeEnable
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string Prod3CX
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string  TCXScString {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string VTScString
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string VTProduct
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string ExpireColor
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string PillColor
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string TCXProduct
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string ExpireDate
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string ActiveDate
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string Licenses
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string ProdVT
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string Key
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string AuthKey
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string CustomerName
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string ContactName
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string Address1
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string Address2
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string Address3
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string City
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string State
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string ZipCode
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string Country
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string Phone
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string Email
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string Reseller
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        
        public static string VisibleItems
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }
        /// <summary>
        /// FirstTimeUpdateGridColumns, like FirstTimeUpdate and FirstTimeUpdateGroupInfo, is a
        /// string, not a bool, so any flag meaning depends on how callers compare the stored text.
        /// </summary>
        public static string FirstTimeUpdateGridColumns
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }
        

        /// <summary>
        /// The list is kept as a single string. This class never checks it against
        /// AllVisibleItemsSub, so callers decide its format.
        /// </summary>
        public static string VisibleItemsSub
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string VisibleExtensionGroupList
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }







        /// <summary>
        /// Builds a new SqlConnection from ConnectionString on every call and leaves it closed; it
        /// neither opens nor disposes it, so the receiver owns its lifetime. The catch only
        /// rethrows, so a constructor exception, such as ArgumentException for a malformed
        /// connection string, reaches the caller.
        /// </summary>
        public static SqlConnection GetSqlConnection()
        {
            SqlConnection sqlConnection = null;
            try
            {

                sqlConnection = new SqlConnection( MySettings.ConnectionString);
                return sqlConnection;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Debug and the layout, timing and sorting settings below are also database-backed
        /// strings. Numeric or time values such as FontSize or CallCountStartTime are stored and
        /// returned as text, so callers must parse them.
        /// </summary>
        public static string Debug
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }
        public static string ExtensionGroup
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }
        public static string FontSize
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }
        public static string PictureHeight
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }
        public static string PictureWidth
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }
        public static string ShowCallTypeColumn
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }
        public static string WorkHourType
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }
        public static string TotalAttempts
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }
        public static string MinCallDuration
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string CallCountStartTime
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string CallCountEndTime
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }
        public static string ReportsStartTime
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }
        public static string ReportsEndTime
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        /// <summary>
        /// This class does not validate order, sort or interval values, so whatever string a caller
        /// sets is passed through unchanged.
        /// </summary>
        public static string GridColumnsOrder
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string SortOrder
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string SortBy
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string SortByRange
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string ExtGroupsOrder
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string GroupRefreshInterval
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string Bold
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string Culture
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        /// <summary>
        /// Called with no argument from a property getter, SettingID becomes that property's name,
        /// e.g. "FontSize" when FontSize is read. Called directly without a key, it uses the
        /// calling method's own name instead. Each call creates its own connection and returns the
        /// extension method's string as is.
        /// </summary>
        public static string GetSetting([System.Runtime.CompilerServices.CallerMemberName] string SettingID = "")
        {
            return MySettings.GetSqlConnection().GetLanvoLixApplicationSetting(SettingID);   
        }

        /// <summary>
        /// SettingValue comes first so a setter's implicit value fills it while CallerMemberName
        /// supplies the key. For example, SortBy = "x" passes ("SortBy", "x") to the update
        /// extension method on a fresh connection.
        /// </summary>
        public static void UpdateSetting(string SettingValue, [System.Runtime.CompilerServices.CallerMemberName] string SettingID = "")
        {
           MySettings.GetSqlConnection().UpdateLanvoLixApplicationSetting(SettingID, SettingValue); 
        }

        public static string FirstTimeUpdate
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string FirstTimeUpdateGroupInfo
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }
        /// <summary>
        /// GridColor through EndTime are plain in-memory auto-properties, unlike the
        /// database-backed properties around them, so this class does not persist values set here.
        /// </summary>
        public static string GridColor { get; set; }
        public static string MenuCss { get; set; }
        public static string Top { get; set; }
        public static string Bottom { get; set; }
        public static string Grid { get; set; }
        public static string PrefixHeader { get; set; }
        public static string MenuLogo { get; set; }
        public static string StartTime { get; set; }
        public static string EndTime { get; set; }
        /// <summary>
        /// GradientTopColor through HeaderName are database-backed again, each keyed by its own
        /// property name.
        /// </summary>
        public static string GradientTopColor
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }
        public static string GradientBottomColor
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }
        public static string GridBackgroundColor
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string DropdownLogo
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

        public static string HeaderName
        {
            get => MySettings.GetSetting(); set => MySettings.UpdateSetting(value);
        }

    }
}

/*
 * Defines a settings contract in which most string and integer properties are not kept on the
 * implementing object but are read from and written to a SQL Server settings table on every
 * access. Each such property's default getter and setter call GetSetting or UpdateSetting, which
 * use the calling member's name as the setting key and go through a fresh SqlConnection built from
 * ConnectionString by GetSqlConnection. ConnectionString must therefore be set before any
 * table-backed property is touched. The remaining bare get/set declarations are abstract, so
 * implementing classes hold that state themselves, and a few getter-only members return fixed
 * text.
 */
using _BRIVOLIA_Competitive_Wallboard.Data;
using Microsoft.AspNetCore.Mvc;
using System.Net.Http;
using VoIPToys.Common.Extensions;

namespace _BRIVOLIA_Competitive_Wallboard.Settings
{
	/// <summary>
	/// Implementers must supply every property declared with a bare get and set; members with
	/// bodies are default implementations that can be reached only through an IUserSettings
	/// reference unless a class declares its own member of the same name.
	/// </summary>
	public interface IUserSettings

	{
        
        /// <summary>
        /// Abstract like every bare get/set member here, so its storage and lifetime depend
        /// entirely on the implementing class; nothing in this interface reads or writes the
        /// database for it.
        /// </summary>
        Dictionary<string, string> GetDefaultExtensionRoles { get; set; }
        string BargeinExtension { get; set; }
        string SelectedRole { get; set; }
        bool Mydebug { get; set; }
        string InstalledVersion { get; set; }

        string FileLocationPath { get; set; }

        string PrireDorDnsName { get; set; }
        int PrireDorPort { get; set; }
        string PrireDorProtocol { get; set; }
        string ApiVersion { get; set; }
      
        /// <summary>
        /// The database key is the property name itself, supplied by CallerMemberName, so reading
        /// CustomStatus looks up the setting "CustomStatus"; renaming any of these properties
        /// switches it to a different key.
        /// </summary>
        string CustomStatus
        {
            // Nothing here caches the value: each read goes through GetSqlConnection and the
            // lookup anew, so two reads can differ if the setting was updated in between.
            get { return GetSetting(); }
            // The value is handed to UpdateSetting unchanged under the same property-name key; no
            // validation happens here, so null or empty strings are passed straight on.
            set { UpdateSetting(value); }
        }
        string ExporterConnectionString
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }

        string ExporterDatabaseName
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string PortalPassword
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        
        string RestrictDpEnable
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string internalEnable
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string Prod3CX
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string TCXScString
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string VTScString
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string VTProduct
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }

        string ExpireColor
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
       
        string PillColor
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string TCXProduct
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string ExpireDate
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string ActiveDate
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string Licenses
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string ProdVT
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string Key
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string AuthKey
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
       
        string CustomerName
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string ContactName
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string Address1
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string FirstTimeNewService
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        
        string FirstTimeUpdateInternalCalls
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        /// <summary>
        /// Unlike the neighbouring CustomStatus, AgentPresenceCustomStatus1 and 2 are abstract, so
        /// the default members here never persist them.
        /// </summary>
        string AgentPresenceCustomStatus1
        {
            get; set;
        }
        string AgentPresenceCustomStatus2
        {
            get; set;
        }
        string Address2
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string Address3
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string City
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string State
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string ZipCode
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string Country
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string Phone
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string Email
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string Reseller
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
       
        string VisibleItems
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string FirstTimeUpdateGridColumns
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string FTGroupPreference
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string FirstimeCPSSQLConnectionInit
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string VisibleItemsSub
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string VisibleExtensionGroupList
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }

        }
       
        string SelectedQueues
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string AvailableVersion { get; set; }
        string downloadURL { get; set; }
        /// <summary>
        /// The counters from here down are abstract members held by the implementer rather than
        /// fetched per access.
        /// </summary>
        int OutboundCallsCount { get; set; }
        int OutboundQuotaCount { get; set; }
        int InboundCallsCount { get; set; }
        int InboundQuotaCount { get; set; }
        int OutboundMinutesCount { get; set; }
        int OutboundMinutesQuotaCount { get; set; }
        int InboundMinutesCount { get; set; }
        int InboundMinutesQuotaCount { get; set; }
        int AverageLengthCount { get; set; }
        int TalkTimeCount { get; set; }
        int PercentageCount { get; set; }
        int TotalCallsCount { get; set; }
        int PresenceCount { get; set; }
        int IdleCount { get; set; }
        bool IsLicensed { get; set; }

        string FullName { get; set; }

        DateTime shiftStartlastUpdateDate { get; set; }
        DateTime shiftEndlastUpdateDate { get; set; }
        string Extension { get; set; }

        string ConnectionString { get; set; }

        string CPSConnectionString { get; set; }
        string QueueryStringExtGroupName { get; set; }
        bool WallboardRefresh { get; set; }
        bool QueuesRefresh { get; set; }
        bool Shiftresult { get; set; }
        bool IsLoggedOut { get; set; }
        string Ext { get; set; }
        string Pin { get; set; }
        bool RememberChk { get; set; }

        int UserLevel { get; set; }

        string LoginException { get; set; }
        string AllVisibleItemsSub { get; set; }

		/// <summary>
		/// Nullable arrays, so callers must handle null when the implementer has not filled them.
		/// </summary>
		string[]? VisibleColumns { get; set; }

		string[]? VisibleSubColumns { get; set; }
		/// <summary>
		/// Returns a new, unopened SqlConnection built from the current ConnectionString; the
		/// object is not stored, so GetSetting and UpdateSetting each work on their own instance.
		/// </summary>
		public Microsoft.Data.SqlClient.SqlConnection? GetSqlConnection()
        {
            Microsoft.Data.SqlClient.SqlConnection ?conn = null;
            try
            {
                // The constructor parses the connection string, so a malformed ConnectionString
                // surfaces here as an exception, which the catch passes straight up to the caller.
                conn = new Microsoft.Data.SqlClient.SqlConnection(this.ConnectionString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // Declared nullable, but the only path that reaches this return carries a constructed
            // connection.
            return conn;

        }
		/// <summary>
		/// A real int held by the implementer, unlike AnsweredSLA and Frequency, which are parsed
		/// from stored text on every read.
		/// </summary>
		int ExporterTimerIntervalSeconds { get; set; }
        bool isInternalCall { get; set; }
        string GridColor { get; set; }
        string TextHeaderColor { get; set; }
        string TextColor { get; set; }
		string Debug
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string ExtensionGroup
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string FontSize
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }

        string PictureHeight
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string PictureWidth
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }

        }
        string ShowCallTypeColumn
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string WorkHourType
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        /// <summary>
        /// Stored as text but exposed as an int: the getter parses and the setter formats. For a
        /// stored value of "20", AnsweredSLA returns 20; assigning 45 writes "45".
        /// </summary>
        int AnsweredSLA
        {
            // Int32.Parse throws when the stored text is null, empty or non-numeric; for example
            // "20s" raises a FormatException, so reading this property can fail instead of
            // yielding a default.
            get { return Int32.Parse(GetSetting()); }
            set { UpdateSetting($"{value}"); }
        }
        /// <summary>
        /// Same text-to-int round trip as AnsweredSLA, keyed as "Frequency", and it throws on a
        /// read under the same conditions.
        /// </summary>
        int Frequency
        {
            get { return Int32.Parse(GetSetting()); }
            set { UpdateSetting($"{value}"); }
        }
        string MinCallDuration
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string CallCountStartTime
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string CallCountStartTimeForSettings
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string CallCountEndTime
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string CallCountEndTimeForSettings
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string ReportsStartTime
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string ReportsEndTime
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
       
        string GridColumnsOrder
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string SortOrder
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string SortBy
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string SortByRange
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string SortByAgent
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string SortOrderType
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string ExtGroupsOrder
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        
        string GroupRefreshInterval
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
       
        string Bold
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }

        string Culture
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        /// <summary>
        /// this grabs a setting from the settings pool in SQL server
        /// </summary>
        string GetSetting([System.Runtime.CompilerServices.CallerMemberName] string SettingID = "")
        {
            // The initial empty string is always overwritten; the result is whatever the lookup
            // returns for SettingID, passed through unchanged.
            var settingValue = "";
            // Called from a property accessor without a second argument, SettingID becomes the
            // property name; called from an ordinary method it becomes that method's name, and
            // passing SettingID explicitly reads any key.
            settingValue = this.GetSqlConnection().GetLanvoLixApplicationSetting(SettingID);

            return settingValue;
        }
        /// <summary>
        /// Mirrors GetSetting: the value comes first and the key last, so property setters pass
        /// only the value and the compiler fills in the property name. It builds its own
        /// connection, so a read followed by a write never shares one.
        /// </summary>
        void UpdateSetting(string SettingValue, [System.Runtime.CompilerServices.CallerMemberName] string SettingID = "")
        {
            this.GetSqlConnection().UpdateLanvoLixApplicationSetting(SettingID, SettingValue);
        }
        /// <summary>
        /// The explicit public modifier changes nothing, since interface members are public by
        /// default; this behaves exactly like the other table-backed properties.
        /// </summary>
        public string FirstTimeUpdate
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        public string FirstTimeUpdateGroupInfo
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string GradientTopColor
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        
        string GradientBottomColor
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string GridBackgroundColor
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string GridTextColor
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string PopupColor
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string DropdownLogo
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
    
        string HeaderName
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string SelectedTimezone
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string CalllogTimezone
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string AgentStatusReportTimezone
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string QueueCallLogReportTimezone
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
       
        string ExcludePlayFile
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string SelectedCulture
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        /// <summary>
        /// StartTime and EndTime are abstract and separate from the database-backed
        /// CallCountStartTime, ReportsStartTime and similar settings above.
        /// </summary>
        string StartTime
        {
            get;set;
            
        }
        string EndTime
        {
            get;set;
        }
        
        bool IsClientLogo
        { get; set; }
        string MenuCss
        {
            get;set;
        }
        string Top
        {
            get;set;
        }
        string Bottom
        {
            get;set;
        }
        string Grid
        {
            get;set;
        }
        string PrefixHeader
        {
            get;set;
        }
        string MenuLogo
        {
            get; set;
        }
        /// <summary>
        /// Database-backed under the key "ClintLogo" exactly as spelled; the abstract MenuLogo and
        /// IsClientLogo next to it are held by the implementer instead.
        /// </summary>
        string ClintLogo
        {
            get { return GetSetting(); }
            set { UpdateSetting(value); }
        }
        string GradientTop { get; set; }
        string GradientBottom { get; set; }

        string HeaderClientText
        {
            get; set;
        }

        string ConverFirstTimeUTC { get; set; }
        string ResetTimeZone { get; set; }
        /// <summary>
        /// Getter-only with a default body, so each call returns the same fixed list and there is
        /// no setter to persist changes; an implementing class can still supply its own.
        /// </summary>
        string AllVisibleItems
        {
            get
            {
                // Every segment but the last ends with a comma, so the concatenation forms one
                // list of 44 comma-separated names with no empty entries; a new segment must end
                // the previous one with a comma.
                var allItems = "Photo,Extension,Agent Name,Outbound Calls - Day,Outbound Calls - Week,Outbound Calls - Month,Outbound Quota - Day,Outbound Quota - Week,Outbound Quota - Month,"
                   + "Inbound Calls - Day,Inbound Calls - Week,Inbound Calls - Month,Inbound Quota - Day,Inbound Quota - Week,Inbound Quota - Month,"
                   + "Outbound Minutes - Day,Outbound Minutes - Week,Outbound Minutes - Month,Outbound Minutes Quota - Day,Outbound Minutes Quota - Week,Outbound Minutes Quota - Month,"
                   + "Inbound Minutes - Day,Inbound Minutes - Week,Inbound Minutes - Month,Inbound Minutes Quota - Day,Inbound Minutes Quota - Week,Inbound Minutes Quota - Month,"
                   + "Average Length - Inbound,Average Length - Outbound,Phone Status,Outbound Attempts,Missed Calls,"
                   + "Talk Time - Inbound,Talk Time - Outbound,Talk Time - Total,Percentage - Inbound,Percentage - Outbound,Total Calls - Inbound,Total Calls - Outbound,"
                   + "Presence - Status,Presence - Custom Status,Presence - Time,Idle Time - Today,Idle Time - Current";
                return allItems;
            }
        }
        /// <summary>
        /// Returns a fixed path with no setter; choosing between this and WindowsFileLocationPath
        /// is left to callers, and FileLocationPath above is a separate abstract member.
        /// </summary>
        string LinuxFileLocationPath
        {
            get
            {
                return  "/opt/lanvolix/lanvolix_resources/brivolia_competitive_wallboard";
            }
        }
        /// <summary>
        /// Uses forward slashes, which Windows file APIs accept as separators, so the string needs
        /// no backslash escaping.
        /// </summary>
        string WindowsFileLocationPath
        {
            get
            {
                return  "C:/Program Files/LanvoLix/LanvoLix Resources/BRIVOLIA Competitive Wallboard";
            }
        }
    }
}

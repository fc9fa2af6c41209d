/*
 * Exposes wallboard settings as properties, split between values stored in the database and values
 * kept only on the instance. Most stored properties route their getter and setter through
 * GetSetting and UpdateSetting. Those use CallerMemberName, so each property's own name becomes
 * the setting ID sent to the SqlConnection extension methods against the Main settings table.
 * Every stored read or write builds a fresh SqlConnection from ConnectionString, so
 * ConnectionString must be assigned before any stored property is touched. Plain auto-properties
 * hold session state that is lost with the instance, and a few getters replace empty or unparsable
 * stored text with a default.
 */
using System.Resources;
using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Data.SqlClient;
using PrireDor.Shared;
using static VoIPToys.Common.Extensions.SqlConnectionExtensions;

namespace _BRIVOLIA_Competitive_Wallboard.Settings;

public class UserSettings : IUserSettings
{
    #region Properties   
    #region secret keys
    /// <summary>
    /// The setting ID is the property name exactly as written, so renaming any stored property here
    /// makes it read and write a different row, and existing values appear empty.
    /// </summary>
    public string ExporterConnectionString
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string ExporterDatabaseName
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    /// <summary>
    /// Unlike its neighbours, this interval is an auto-property, so it is never loaded from or
    /// written to the settings table and starts at 0 on each new instance.
    /// </summary>
    public int ExporterTimerIntervalSeconds { get; set; }
    public string CustomStatus
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string PortalPassword
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    /// <summary>
    /// Being private does not change the key: CallerMemberName still supplies "RestrictDpEnable",
    /// so this reads the same table as the public settings but is reachable only from inside the
    /// class.
    /// </summary>
    private string RestrictDpEnable
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    /// <summary>
    /// Kept in memory only and starts false; nothing in this class links it to the stored
    /// internalEnable value below.
    /// </summary>
    public bool isInternalCall { get; set; } = false;
    /// <summary>
    /// Stored under the ID "internalEnable" with its lowercase first letter, because the key is
    /// taken verbatim from the property name.
    /// </summary>
    public string internalEnable {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string Prod3CX
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string TCXScString
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string VTScString
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string VTProduct
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string ExpireColor
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string PillColor
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string TCXProduct
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string ExpireDate
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string ActiveDate
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string Licenses
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string ProdVT
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string Key
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string AuthKey
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string CustomerName
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string ContactName
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string Address1
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string Address2
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string Address3
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string City
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string State
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string ZipCode
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string Country
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string Phone
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string Email
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string Reseller
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    #endregion
    public string VisibleItems
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string FirstTimeUpdateGridColumns
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string FTGroupPreference
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string FirstimeCPSSQLConnectionInit
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string VisibleItemsSub
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string VisibleExtensionGroupList
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    /// <summary>
    /// Despite the name this is a plain auto-property, not a database lookup; it stays null until
    /// some caller assigns a dictionary.
    /// </summary>
    public Dictionary<string, string> GetDefaultExtensionRoles { get; set; }
    public string SelectedQueues
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    /// <summary>
    /// Not persisted, so the barge-in extension lasts only for the life of this instance.
    /// </summary>
    public string BargeinExtension { get; set; }

    public string SelectedRole
    {
        get
        {
            // A null or empty stored value falls back to "users". The default is returned but
            // never written back, so the row stays empty until the setter runs.
            var retval = GetSetting();
            if (string.IsNullOrEmpty(retval)) retval = "users";
            return retval;
        }
        set => UpdateSetting(value);
    }

    /// <summary>
    /// Each call returns a new SqlConnection built from the current ConnectionString. Constructing
    /// it does not open it, and every stored property access goes through here. A malformed
    /// connection string makes the constructor throw, and that exception is passed on to the
    /// property's caller.
    /// </summary>
    public SqlConnection GetSqlConnection()
    {
        SqlConnection sqlConnection = null;
        try
        {
            sqlConnection = new SqlConnection(ConnectionString);
        }
        catch (Exception ex)
        {
            throw ex;
        }
        return sqlConnection;
    }

    public string Debug
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }

    /// <summary>
    /// In-memory flag, separate from the stored Debug string above; setting one does not change the
    /// other.
    /// </summary>
    public bool Mydebug { get; set; }
    public string ExtensionGroup
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string FontSize
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string PictureHeight
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string PictureWidth
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string ShowCallTypeColumn
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string WorkHourType
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public int AnsweredSLA
    {
        get
        {
            // Stored text that is missing or not an integer yields 0. For example, "30" gives 30,
            // while "" or "30s" gives 0.
            var val = GetSetting();
            var retVal = 0;
            if (int.TryParse(val, out retVal))
                return retVal;
            return 0;
        }
        // Written back as the integer's string form so the getter's int.TryParse can read it
        // again.
        set => UpdateSetting(value.ToString());
    }

    public int Frequency
    {
        get
        {
            // int.TryParse sets retVal to 0 when parsing fails, so the explicit return of 60 below
            // supplies the default. For example, "abc" gives 60 and "15" gives 15. A stored "0"
            // still returns 0, because it parses.
            var retVal = 60;
            var val = GetSetting();
            if (int.TryParse(val, out retVal))
                return retVal;
            return 60;

        }
        set => UpdateSetting(value.ToString());
    }

    public string MinCallDuration
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }

    public string CallCountStartTime
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }

    public string CallCountStartTimeForSettings
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }

    public string CallCountEndTime
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }

    public string CallCountEndTimeForSettings
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }

    public string ReportsStartTime
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }

    public string ReportsEndTime
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }

    public string GridColumnsOrder
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string SortOrder
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string SortBy
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string SortByRange
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string SortByAgent
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string SortOrderType
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string ExtGroupsOrder
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string GroupRefreshInterval
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string Bold
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string Culture
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string FirstTimeNewService
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string FirstTimeUpdateInternalCalls
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    /// <summary>
    /// When called from a property getter, SettingID is filled with that property's name. A direct
    /// call from a method would pass the method's name unless an ID is given explicitly.
    /// </summary>
    public string GetSetting([CallerMemberName] string SettingID = "")
    {
        return GetSqlConnection().GetLanvoLixApplicationSetting(SettingID, WhichSettingsTable.Main, false);
    }

    /// <summary>
    /// SettingValue comes first so the optional SettingID can default through CallerMemberName.
    /// Inside a property setter that name is the property's name, not "set_…".
    /// </summary>
    public void UpdateSetting(string SettingValue, [CallerMemberName] string SettingID = "")
    {
        GetSqlConnection().UpdateLanvoLixApplicationSetting(SettingID, SettingValue, WhichSettingsTable.Main, false);
    }
    public string FirstTimeUpdate
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string FirstTimeUpdateGroupInfo
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    /// <summary>
    /// GridColor and the plain string properties around it are session-only and are not stored,
    /// unlike TextHeaderColor and the gradient colours, which are.
    /// </summary>
    public string GridColor { get; set; }
    public string TextHeaderColor
    {
        get => GetSetting();
        // Calling ToString on the string value means a null assignment throws
        // NullReferenceException before anything is written.
        set => UpdateSetting(value.ToString());
    }

    public string TextColor { get; set; }
    public string MenuCss { get; set; }
    public string Top { get; set; }
    public string Bottom { get; set; }
    public string Grid { get; set; }
    public string PrefixHeader { get; set; }
    public string MenuLogo { get; set; }
    public string StartTime { get; set; } 
    public string EndTime { get; set; }
    public string GradientTopColor
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string GradientBottomColor
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string ClintLogo
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string GridBackgroundColor
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string GridTextColor
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string PopupColor
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string DropdownLogo
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string HeaderName
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string SelectedCulture
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string SelectedTimezone
    {
        get
        {
            // A null or empty stored zone falls back to the ID of the server's local time zone.
            // That fallback is not saved, so it follows the machine's zone until a value is
            // stored.
            var retVal = GetSetting();
            if (string.IsNullOrEmpty(retVal))
            {
                retVal = TimeZoneInfo.Local.Id;
            }
            return retVal;

        }
        set => UpdateSetting(value);
    }
    public string CalllogTimezone
    {
        get
        {
            // Same fallback as SelectedTimezone; each timezone setting is stored under its own ID,
            // so setting one does not fill the others.
            var retVal = GetSetting();
            if (string.IsNullOrEmpty(retVal))
            {
                retVal = TimeZoneInfo.Local.Id;
            }
            return retVal;

        }
        set => UpdateSetting(value);
    }
    public string AgentStatusReportTimezone
    {
        get
        {
            var retVal = GetSetting();
            if (string.IsNullOrEmpty(retVal))
            {
                retVal = TimeZoneInfo.Local.Id;
            }
            return retVal;

        }
        set => UpdateSetting(value);
    }
    public string QueueCallLogReportTimezone
    {
        get
        {
            var retVal = GetSetting();
            if (string.IsNullOrEmpty(retVal))
            {
                retVal = TimeZoneInfo.Local.Id;
            }
            return retVal;

        }
        set => UpdateSetting(value);
    }
    public bool IsClientLogo { get; set; }
    public string GradientTop { get; set; }
    public string GradientBottom { get; set; }
    public string HeaderClientText { get; set; }
    public bool IsLicensed { get; set; }
    public string FullName { get; set; }
    
    /// <summary>
    /// Not stored; until assigned this holds DateTime.MinValue, which callers can use to tell that
    /// no shift update has been recorded yet.
    /// </summary>
    public DateTime shiftStartlastUpdateDate
    {
        get;  set; }
    public DateTime shiftEndlastUpdateDate
    {
        get;  set; }

    /// <summary>
    /// Initialised to empty rather than null, so version text can be compared or shown without a
    /// null check. AvailableVersion is treated the same way.
    /// </summary>
    public string InstalledVersion { get; set; } = string.Empty;

    public string AvailableVersion { get; set; } = string.Empty;
    public string AgentPresenceCustomStatus1 { get; set; }
    public string AgentPresenceCustomStatus2 { get; set; }
    public string FileLocationPath { get; set; }
    public string PrireDorDnsName { get; set; }
    public int PrireDorPort { get; set; }
    public string PrireDorProtocol { get; set; }
    public string ApiVersion { get; set; }
    public string downloadURL { get; set; }
    /// <summary>
    /// The call and quota counters are in-memory integers that start at 0 on each instance and are
    /// never read from the settings table here.
    /// </summary>
    public int OutboundCallsCount { get; set; }
    public int OutboundQuotaCount { get; set; }
    public int InboundCallsCount { get; set; }
    public int InboundQuotaCount { get; set; }
    public int OutboundMinutesCount { get; set; }
    public int OutboundMinutesQuotaCount { get; set; }
    public int InboundMinutesCount { get; set; }
    public int InboundMinutesQuotaCount { get; set; }
    public int AverageLengthCount { get; set; }
    public int TalkTimeCount { get; set; }
    public int PercentageCount { get; set; }
    public int TotalCallsCount { get; set; }
    public int PresenceCount { get; set; }
    public int IdleCount { get; set; }
    public string Extension { get; set; }
    /// <summary>
    /// Source for every connection made by GetSqlConnection, so it must be set before any stored
    /// property is read or written; CPSConnectionString below is not used by this class.
    /// </summary>
    public string ConnectionString { get; set; }
    public string CPSConnectionString { get; set; }
    public string QueueryStringExtGroupName { get; set; }
    /// <summary>
    /// Both refresh flags start false and are kept only on this instance.
    /// </summary>
    public bool WallboardRefresh { get; set; } = false;
    public bool QueuesRefresh { get; set; } = false;
    public bool Shiftresult { get; set; }
    public bool IsLoggedOut { get; set; }
    /// <summary>
    /// Stored like the other first-time markers, under the ID "ConverFirstTimeUTC" exactly as
    /// spelled.
    /// </summary>
    public string ConverFirstTimeUTC
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    public string ResetTimeZone
    {
        get => GetSetting();
        set => UpdateSetting(value);
    }
    #region user login
    /// <summary>
    /// Login fields are held only in memory and are never written to the settings table by this
    /// class.
    /// </summary>
    public string Ext { get; set; }
    public string Pin { get; set; }
    public bool RememberChk { get; set; }
    public int UserLevel { get; set; }
    #endregion
    public string LoginException { get; set; }
    /// <summary>
    /// Copied from MySettings.AllVisibleItemsSub once, when the instance is created. A later
    /// reassignment of that static value does not reach instances already created.
    /// </summary>
    public string AllVisibleItemsSub { get; set; } = MySettings.AllVisibleItemsSub;
    /// <summary>
    /// Both column arrays are null until assigned.
    /// </summary>
    public string[] VisibleColumns { get; set; }
    public string[] VisibleSubColumns { get; set; }
    #endregion
}

/*
 * Declares the data contract that wallboard code calls for roles, agents and custom status,
 * quotas, groups, queues, call counters, reports, preferences and dates, grouped in regions. Most
 * members return a Task and are awaited, but a number are plain void or bool methods that block
 * the caller until they finish. Several members take a SqlConnection from the caller, so the
 * caller creates and disposes that connection and can share it across a run of calls. Quota values
 * travel as strings, and groups are passed as integer ids, names or both.
 */
using _BRIVOLIA_Competitive_Wallboard.Data;
using _BRIVOLIA_Competitive_Wallboard.Models;
using Microsoft.Data.SqlClient;
using PrireDor.Models.TcxClones;

namespace _BRIVOLIA_Competitive_Wallboard.Services
{
    /// <summary>
    /// The raw ADO.NET data layer of the wallboard (implemented by the partial class DataAccess).
    /// </summary>
    public interface IDataAccess
    {
        #region Roles
        Task<List<Role_Preferences>> GetRolePreference(string role);
        Task InsertRoleIfNotExist(string roleName);
        /// <summary>
        /// Both reset and update report back through a returned string, so callers must read that
        /// value to learn the outcome rather than relying on completion alone.
        /// </summary>
        Task<string> ResetRoleToDefaultPermissions(string roleName);
        Task<string> UpdateRolePreference(Role_Preferences role_Preferences);
        #endregion Roles

        #region Agents and custom status
        /// <summary>
        /// Synchronous, unlike most members here: it blocks the calling thread until it returns its
        /// bool.
        /// </summary>
        bool CheckDatabaseExists();
        Task<Dictionary<string, string>> GetCustomStatus(string extension);
        void UpdateAgentCustomStatus();
        /// <summary>
        /// Works on the connection the caller supplies instead of opening its own, so the caller
        /// owns its lifetime.
        /// </summary>
        Task<string> AddorUpdateAgentSummaryInfo(List<Extension> extensionList, SqlConnection connection);
        Task<bool> IsExtensionExists(string extension);
        /// <summary>
        /// The group is passed both as an integer id and as a name, so callers must keep the two
        /// consistent.
        /// </summary>
        Task InsertAgentInfo(string extension, string agentName, string presence, string color, int groupId, string groupName);
        void UpdateAgentPresenceDetails(string extension, string presence, string CustomStatus);
        void UpdateAgentStatus(string extension, string presence, int phoneStatus, string CustomStatus, string color);
        void DeleteAgentInfo(string extension);
        Task GetMissingExtensions();
        Task AddAExtensionsToCallLogSummary();
        Task<List<AgentData>> GetAllAgentData(string extGroup);
        void UpdateAgentImage(string photo, string extension, string AgentName);
        void UpdateAgentActiveStatus(string extension, string status);
        Task UpdateAgentName(string extension, string agentName);
        #endregion Agents and custom status

        #region Quotas
        Task AddORUpdateAgentStatus(string groupName);
        Task InsertAgentStatus(string extension, string groupName, int groupId);
        /// <summary>
        /// The extensions arrive as one string, not a collection, so the list format is agreed
        /// between caller and implementation.
        /// </summary>
        Task DeleteAgentStatusData(int Id, string extList);
        Task UpdateAgentStatusData(string groupName, int Id);
        /// <summary>
        /// Day, week and month quota values are passed as strings, so the interface itself enforces
        /// no numeric range.
        /// </summary>
        Task UpdateQuotaDay(string extension, string quotaDay, string groupName);
        Task UpdateQuotaWeek(string extension, string quotaWeek, string groupName);
        Task UpdateQuotaMonth(string extension, string quotaMonth, string groupName);
        Task UpdateInboundDayQuota(string extension, string inboundDayQuota, string groupName);
        Task UpdateInboundWeekQuota(string extension, string inboundWeekQuota, string groupName);
        /// <summary>
        /// From the inbound month quota on, the quota setters are void and synchronous while the
        /// earlier ones return a Task, so these cannot be awaited.
        /// </summary>
        void UpdateInboundMonthQuota(string extension, string inboundMonthQuota, string groupName);
        void UpdateOutboundMinutesDayQuota(string extension, string outboundMinutesDayQuota, string groupName);
        void UpdateOutboundMinutesWeekQuota(string extension, string outboundMinutesWeekQuota, string groupName);
        void UpdateOutboundMinutesMonthQuota(string extension, string outboundMinutesMonthQuota, string groupName);
        void UpdateInboundMinutesDayQuota(string extension, string inboundMinutesDayQuota, string groupName);
        void UpdateInboundMinutesWeekQuota(string extension, string inboundMinutesWeekQuota, string groupName);
        void UpdateInboundMinutesMonthQuota(string extension, string inboundMinutesMonthQuota, string groupName);
        #endregion Quotas

        #region Groups
        Task UpdateGroupId(int groupId, string groupName);
        void DeleteGroupData(int groupId);
        Task<bool> IsGroupExists(int Id);
        Task InsertGroupData(string groupName, int Id);
        /// <summary>
        /// groupId defaults to 0 when omitted; what 0 selects is decided by the implementation.
        /// </summary>
        Task<List<string>> GetWallboardExtensionGroupList(int groupId = 0);
        Task GetMissingExtensionGroups();
        Task DeletedExtensionGroup();
        Task UpdateGroupMessage(string groupMessage, string groupName);
        Task<string> GetGroupMessage(string groupName);
        Task<List<string>> GetGroupsList();
        Task<List<QueueDisplayInfo>> GetGroupsListForQueues();
        Task<List<string>> GetExtensionGroupsList(string extension);
        Task<List<QueueDisplayInfo>> GetExtensionGroupsListforQueues(string extension);
        #endregion Groups

        #region Queues
        Task ModifyQueueCounters();
        /// <summary>
        /// The agent's queue memberships come in twice, as a joinQueues string and as a QueueAgent
        /// list, with the department id and name.
        /// </summary>
        Task DeleteQueueAgentsInfo(string extension, string joinQueues, List<QueueAgent> queueAgents, int departmentId, string departmentName);
        Task UpdateQueueAgents(Queue queueInfo, SqlConnection connection);
        void AddORUpdateQueueAgentInfo(string extension, string queueNumber, bool isLoggedIN, string queueName, int departmentId, string departmentName);
        void DeleteQueueInfo(string queueNumber);
        Task InsertQueueCallsInfo(string queueNumber, string phoneNumber, string historyIDOfTheCall, string extension);
        Task UpdateQueueCallsEndTime(string queueNumber, string historyIDOfTheCall);
        Task UpdateQueueDepartmentName(string queueNumber, int departmentId, string departmentName, string queueName);
        /// <summary>
        /// IDbAccess has InsertQueueCallLogSummary and DeleteQueuesInQueueCallLogSummary without a
        /// SqlConnection; these overloads run on the caller's connection instead.
        /// </summary>
        Task InsertQueueCallLogSummary(string queueNumber, string queueName, SqlConnection connection);
        /// <summary>
        /// Queues are passed as a string-to-string dictionary, so each key appears at most once.
        /// </summary>
        Task DeleteQueuesInQueueCallLogSummary(Dictionary<string, string> queueInfo, SqlConnection connection);
        Task<List<QueueData>> GetAllQueueData_Info(IEnumerable<QueueDisplayInfo> SelectedQueuesItems);
        Task<List<QueueDisplayInfo>> GetQueuesNamesAsync();
        #endregion Queues

        #region Calls and counters
        Task ClearBadData(SqlConnection connection);
        /// <summary>
        /// Like ClearBadData, it runs on the caller's connection; HCallID names the call to act on.
        /// </summary>
        Task PurgeCallFromQueueAndSetAgentAvailable(SqlConnection connection, string HCallID);
        Task<bool> ModifyCounters(string type);
        Task<bool> ReCalculateCallLogData(string extGroup);
        void UpdateRingTime();
        Task UpdateCallLogDayTableInternalCalls();
        #endregion Calls and counters

        #region Reports
        Task<List<AgentStatusData>> extensionLists();
        Task<List<AgentStatusData>> GetAgentPresenceStatusData1(string extension);
        Task<List<CallLogData>> GeCallLogData1(string extension);
        /// <summary>
        /// The only synchronous member among the reports, returning its list directly rather than
        /// through a Task.
        /// </summary>
        List<CultureModel> GetAvailableCultures();
        #endregion Reports

        #region Preferences and settings
        Task SaveGridColumnSettings();
        Task UpdateExtensioPreferenceData(string extension, string queueslist, string department, string ChangedValue);
        Task<List<QueueDisplayInfo>> GetExtensionPreferenceData(string extension, string department);
        /// <summary>
        /// The result type allows null, so callers must handle a null version.
        /// </summary>
        Task<string?> GetUserLastSeenChangelogVersionAsync(string userExtension);
        /// <summary>
        /// userDisplayName may be left out and then is null; the bool reports whether the save
        /// succeeded.
        /// </summary>
        Task<bool> SaveUserChangelogPreferenceAsync(string userExtension, string version, string? userDisplayName = null);
        #endregion Preferences and settings

        #region Dates and shifts
        /// <summary>
        /// Returns a Task, so callers must await it even though the input is a plain DateTime.
        /// </summary>
        Task<DateTime> GetFirstDayOfWeek(DateTime dayInWeek);
        Task<bool> Shiftenable(string shiftstart);
        #endregion Dates and shifts
    }
}

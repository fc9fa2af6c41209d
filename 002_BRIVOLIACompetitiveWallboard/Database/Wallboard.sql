-- BRIVOLIA Competitive Wallboard: the wallboard database (tables, seed rows, the view, and the procedures the
-- program executes but does not create). Written from the program's callers (SQL text in src/, the EF Core model
-- in src/_BRIVOLIA_Competitive_Wallboard/Data/WallboardDbContext.cs and Models/).
--
-- Run it inside the database that ConnectionStrings:DefaultConnection / the ConnectionString setting names; the
-- script neither creates nor selects a database. It can be run again: tables and seed rows are only added when
-- missing, the view and procedures are CREATE OR ALTER. Batches are separated by GO lines.
--
-- Not here, because the program creates them itself (DbAccess.Create*SP, run with the Exporter database name):
-- sp_Extension_Statistics_Report, sp_UpdateQueueCallLogSummary, sp_Extension_CallLog_Report,
-- sp_GetQueueCallLog_Report, and the function cl_is_internal in the Exporter database.
--
-- Times: the program writes UTC. Columns the readers cast to DateTimeOffset are datetimeoffset; the call-log and
-- presence-log times are datetime (UTC).

------------------------------------------------------------------------------------------------------------------
-- Settings
------------------------------------------------------------------------------------------------------------------

-- The application settings (VoIPToys.Common.Extensions.SqlConnectionExtensions: one row per IUserSettings
-- property, SettingID = the property name, values are strings).
IF OBJECT_ID(N'dbo.settings', N'U') IS NULL
CREATE TABLE dbo.settings
(
    SettingID    NVARCHAR(100) NOT NULL CONSTRAINT PK_settings PRIMARY KEY,
    SettingValue NVARCHAR(MAX) NULL
);
GO

-- Global options read through EF (WallboardDbContext.settingsoptions), e.g. NAME = 'DBLogger'.
IF OBJECT_ID(N'dbo.settingsoptions', N'U') IS NULL
CREATE TABLE dbo.settingsoptions
(
    NAME  NVARCHAR(100) NOT NULL CONSTRAINT PK_settingsoptions PRIMARY KEY,
    Value NVARCHAR(MAX) NULL
);
GO

-- The Serilog MSSqlServer sink's table (TableName = "Logging", default columns; the sink does not create it).
IF OBJECT_ID(N'dbo.Logging', N'U') IS NULL
CREATE TABLE dbo.Logging
(
    Id              INT IDENTITY(1,1) NOT NULL CONSTRAINT PK_Logging PRIMARY KEY,
    Message         NVARCHAR(MAX) NULL,
    MessageTemplate NVARCHAR(MAX) NULL,
    Level           NVARCHAR(128) NULL,
    TimeStamp       DATETIME NULL,
    Exception       NVARCHAR(MAX) NULL,
    Properties      NVARCHAR(MAX) NULL
);
GO

-- Page permissions per 3CX role (DataAccess.GetRolePreference / InsertRoleIfNotExist / ResetRoleToDefaultPermissions).
IF OBJECT_ID(N'dbo.role_preferences', N'U') IS NULL
CREATE TABLE dbo.role_preferences
(
    rolename  NVARCHAR(100) NOT NULL CONSTRAINT PK_role_preferences PRIMARY KEY,
    wallboard BIT NOT NULL CONSTRAINT DF_role_preferences_wallboard DEFAULT (0),
    queues    BIT NOT NULL CONSTRAINT DF_role_preferences_queues DEFAULT (0),
    reports   BIT NOT NULL CONSTRAINT DF_role_preferences_reports DEFAULT (0),
    settings  BIT NOT NULL CONSTRAINT DF_role_preferences_settings DEFAULT (0),
    logs      BIT NOT NULL CONSTRAINT DF_role_preferences_logs DEFAULT (0)
);
GO

------------------------------------------------------------------------------------------------------------------
-- Agents, departments, quotas
------------------------------------------------------------------------------------------------------------------

-- One row per extension. The quota columns are read only by the old AgentGrid page; the quotas live in AgentStatus.
IF OBJECT_ID(N'dbo.Agent', N'U') IS NULL
CREATE TABLE dbo.Agent
(
    Extension          NVARCHAR(50)  NOT NULL CONSTRAINT PK_Agent PRIMARY KEY,
    AgentName          NVARCHAR(255) NULL,
    Photo              NVARCHAR(MAX) NULL,
    PresenceChangeTime DATETIMEOFFSET NULL,
    Presence           NVARCHAR(100) NULL,
    CustomStatus       NVARCHAR(100) NULL,
    CustomColor        NVARCHAR(50)  NULL,
    QuotaDay           INT NOT NULL CONSTRAINT DF_Agent_QuotaDay DEFAULT (0),
    QuotaWeek          INT NOT NULL CONSTRAINT DF_Agent_QuotaWeek DEFAULT (0),
    QuotaMonth         INT NOT NULL CONSTRAINT DF_Agent_QuotaMonth DEFAULT (0),
    InBoundDayQuota    INT NOT NULL CONSTRAINT DF_Agent_InBoundDayQuota DEFAULT (0),
    InBoundWeekQuota   INT NOT NULL CONSTRAINT DF_Agent_InBoundWeekQuota DEFAULT (0),
    InBoundMonthQuota  INT NOT NULL CONSTRAINT DF_Agent_InBoundMonthQuota DEFAULT (0)
);
GO

-- One row per 3CX department (GroupId is ours, Id is the 3CX group id). '__DEFAULT__' is the PBX's default group.
IF OBJECT_ID(N'dbo.ExtensionGroup', N'U') IS NULL
CREATE TABLE dbo.ExtensionGroup
(
    GroupId      INT IDENTITY(1,1) NOT NULL CONSTRAINT PK_ExtensionGroup PRIMARY KEY,
    Id           BIGINT NULL,
    GroupName    NVARCHAR(255) NULL,
    GroupMessage NVARCHAR(MAX) NULL
);
GO

-- One row per (extension, department): the department's quotas for that agent and whether it is shown.
-- The quotas are written with nvarchar parameters and converted to int by the server.
IF OBJECT_ID(N'dbo.AgentStatus', N'U') IS NULL
CREATE TABLE dbo.AgentStatus
(
    AgentStatusId             INT IDENTITY(1,1) NOT NULL CONSTRAINT PK_AgentStatus PRIMARY KEY,
    Extension                 NVARCHAR(50)  NOT NULL,
    GroupName                 NVARCHAR(255) NULL,
    GroupId                   BIGINT NULL,
    Active                    BIT NOT NULL CONSTRAINT DF_AgentStatus_Active DEFAULT (1),
    QuotaDay                  INT NOT NULL CONSTRAINT DF_AgentStatus_QuotaDay DEFAULT (0),
    QuotaWeek                 INT NOT NULL CONSTRAINT DF_AgentStatus_QuotaWeek DEFAULT (0),
    QuotaMonth                INT NOT NULL CONSTRAINT DF_AgentStatus_QuotaMonth DEFAULT (0),
    InBoundDayQuota           INT NOT NULL CONSTRAINT DF_AgentStatus_InBoundDayQuota DEFAULT (0),
    InBoundWeekQuota          INT NOT NULL CONSTRAINT DF_AgentStatus_InBoundWeekQuota DEFAULT (0),
    InBoundMonthQuota         INT NOT NULL CONSTRAINT DF_AgentStatus_InBoundMonthQuota DEFAULT (0),
    OutboundMinutesDayQuota   INT NOT NULL CONSTRAINT DF_AgentStatus_OutboundMinutesDayQuota DEFAULT (0),
    OutboundMinutesWeekQuota  INT NOT NULL CONSTRAINT DF_AgentStatus_OutboundMinutesWeekQuota DEFAULT (0),
    OutboundMinutesMonthQuota INT NOT NULL CONSTRAINT DF_AgentStatus_OutboundMinutesMonthQuota DEFAULT (0),
    InboundMinutesDayQuota    INT NOT NULL CONSTRAINT DF_AgentStatus_InboundMinutesDayQuota DEFAULT (0),
    InboundMinutesWeekQuota   INT NOT NULL CONSTRAINT DF_AgentStatus_InboundMinutesWeekQuota DEFAULT (0),
    InboundMinutesMonthQuota  INT NOT NULL CONSTRAINT DF_AgentStatus_InboundMinutesMonthQuota DEFAULT (0),
    Status                    NVARCHAR(100) NULL,
    OldStatus                 NVARCHAR(100) NULL,
    CustomStatus              NVARCHAR(100) NULL,
    Color                     NVARCHAR(50)  NULL,
    IsAgent                   BIT NULL,
    LastUpdated               DATETIME NULL,
    CustomStatusLastUpdated   DATETIME NULL
);
GO

-- Live counters and phone status per extension (EF entity CallLogSummary, key Extension). The counters are
-- written by sp_Extension_Statistics_Report and reset by DataAccess.ModifyCounters; they are never NULL.
-- HUExtension .. IsProcessed are only used by older statements that are still in the code.
IF OBJECT_ID(N'dbo.CallLogSummary', N'U') IS NULL
CREATE TABLE dbo.CallLogSummary
(
    Extension                  NVARCHAR(50) NOT NULL CONSTRAINT PK_CallLogSummary PRIMARY KEY,
    PhoneStatus                NVARCHAR(50)  NULL,
    PresenceStatus             NVARCHAR(100) NULL,
    LastCallEnd                DATETIMEOFFSET NULL,
    OutboundCallsDay           INT NOT NULL CONSTRAINT DF_CLS_OutboundCallsDay DEFAULT (0),
    OutboundCallsWeek          INT NOT NULL CONSTRAINT DF_CLS_OutboundCallsWeek DEFAULT (0),
    OutboundCallsMonth         INT NOT NULL CONSTRAINT DF_CLS_OutboundCallsMonth DEFAULT (0),
    InboundCallsDay            INT NOT NULL CONSTRAINT DF_CLS_InboundCallsDay DEFAULT (0),
    InboundCallsWeek           INT NOT NULL CONSTRAINT DF_CLS_InboundCallsWeek DEFAULT (0),
    InboundCallsMonth          INT NOT NULL CONSTRAINT DF_CLS_InboundCallsMonth DEFAULT (0),
    OutboundMinutesDay         INT NOT NULL CONSTRAINT DF_CLS_OutboundMinutesDay DEFAULT (0),
    OutboundMinutesWeek        INT NOT NULL CONSTRAINT DF_CLS_OutboundMinutesWeek DEFAULT (0),
    OutboundMinutesMonth       INT NOT NULL CONSTRAINT DF_CLS_OutboundMinutesMonth DEFAULT (0),
    InboundMinutesDay          INT NOT NULL CONSTRAINT DF_CLS_InboundMinutesDay DEFAULT (0),
    InboundMinutesWeek         INT NOT NULL CONSTRAINT DF_CLS_InboundMinutesWeek DEFAULT (0),
    InboundMinutesMonth        INT NOT NULL CONSTRAINT DF_CLS_InboundMinutesMonth DEFAULT (0),
    OutboundCallAttempts       INT NOT NULL CONSTRAINT DF_CLS_OutboundCallAttempts DEFAULT (0),
    MissedCalls                INT NOT NULL CONSTRAINT DF_CLS_MissedCalls DEFAULT (0),
    TotalCallsInbound          INT NOT NULL CONSTRAINT DF_CLS_TotalCallsInbound DEFAULT (0),
    TotalCallsOutbound         INT NOT NULL CONSTRAINT DF_CLS_TotalCallsOutbound DEFAULT (0),
    TalkTimeInbound            INT NOT NULL CONSTRAINT DF_CLS_TalkTimeInbound DEFAULT (0),
    TalkTimeOutbound           INT NOT NULL CONSTRAINT DF_CLS_TalkTimeOutbound DEFAULT (0),
    TalkTimeTotal              INT NOT NULL CONSTRAINT DF_CLS_TalkTimeTotal DEFAULT (0),
    InboundCallsAverageLength  INT NOT NULL CONSTRAINT DF_CLS_InboundCallsAverageLength DEFAULT (0),
    OutboundCallsAverageLength INT NOT NULL CONSTRAINT DF_CLS_OutboundCallsAverageLength DEFAULT (0),
    InboundPercentage          INT NOT NULL CONSTRAINT DF_CLS_InboundPercentage DEFAULT (0),
    OutboundPercentage         INT NOT NULL CONSTRAINT DF_CLS_OutboundPercentage DEFAULT (0),
    idleTimetoday              DECIMAL(18,2) NOT NULL CONSTRAINT DF_CLS_idleTimetoday DEFAULT (0),
    idleTimeCurrent            DECIMAL(18,2) NOT NULL CONSTRAINT DF_CLS_idleTimeCurrent DEFAULT (0),
    HUExtension                NVARCHAR(50)  NULL,
    CallStartTime              DATETIME NULL,
    CallEndTime                DATETIME NULL,
    BoardCustomStatus          NVARCHAR(100) NULL,
    IsProcessed                INT NULL
);
GO

-- Presence periods per extension (raw INSERT in DataAccess.UpdateAgentPresenceDetails, EF entity AgentPresenceStatus).
IF OBJECT_ID(N'dbo.AgentPresenceStatus', N'U') IS NULL
CREATE TABLE dbo.AgentPresenceStatus
(
    Id             INT IDENTITY(1,1) NOT NULL CONSTRAINT PK_AgentPresenceStatus PRIMARY KEY,
    Extension      NVARCHAR(50)  NULL,
    Status         NVARCHAR(100) NULL,
    PreviousStatus NVARCHAR(100) NULL,
    CustomStatus   NVARCHAR(100) NULL,
    StartTime      DATETIME NULL,
    EndTime        DATETIME NULL
);
GO

------------------------------------------------------------------------------------------------------------------
-- Queues
------------------------------------------------------------------------------------------------------------------

-- Agent-to-queue membership and live state (EF entity QueueAgents, key Extension + QueueNum).
IF OBJECT_ID(N'dbo.QueueAgents', N'U') IS NULL
CREATE TABLE dbo.QueueAgents
(
    Extension      NVARCHAR(50)  NOT NULL,
    QueueNum       NVARCHAR(50)  NOT NULL,
    IsLoggedIn     BIT NOT NULL CONSTRAINT DF_QueueAgents_IsLoggedIn DEFAULT (0),
    QueueName      NVARCHAR(255) NULL,
    AgentBusy      BIT NOT NULL CONSTRAINT DF_QueueAgents_AgentBusy DEFAULT (0),
    InQueueCall    BIT NOT NULL CONSTRAINT DF_QueueAgents_InQueueCall DEFAULT (0),
    DepartmentId   INT NULL,
    DepartmentName NVARCHAR(255) NULL,
    CONSTRAINT PK_QueueAgents PRIMARY KEY (Extension, QueueNum)
);
GO

-- Statistics per queue (EF entity QueueCallLogSummary, key QueueNumber). Name .. AbnHourPercentage are the day and
-- hour counts of the older queue page (DataAccess.UpdateQueueInfo); EF does not map them.
IF OBJECT_ID(N'dbo.QueueCallLogSummary', N'U') IS NULL
CREATE TABLE dbo.QueueCallLogSummary
(
    QueueNumber         NVARCHAR(50) NOT NULL CONSTRAINT PK_QueueCallLogSummary PRIMARY KEY,
    QueueName           NVARCHAR(255) NULL,
    TotalAgents         INT NULL,
    LoggedInAgents      INT NULL,
    LoggedOutAgents     INT NULL,
    AvailableAgents     INT NULL,
    AgentInCall         INT NULL,
    AgentTalking        INT NULL,
    WaitingCalls        INT NULL,
    TotalCalls          INT NULL,
    AnsweredCalls       INT NULL,
    AbandonedCalls      INT NULL,
    ServiceCallBack     INT NULL,
    AnsweredSLACalls    INT NULL,
    SLAPercentage       DECIMAL(5,2) NULL,
    AnswredPercentage   DECIMAL(5,2) NULL,
    AbandonedPercentage DECIMAL(5,2) NULL,
    MeanTalktime        TIME(7) NULL,
    TalkTime            TIME(7) NULL,
    AverageWaitTime     TIME(7) NULL,
    LongestWaitTime     TIME(7) NULL,
    Name                NVARCHAR(255) NULL,
    Extension           NVARCHAR(50) NULL,
    MissDayCount        INT NULL,
    AnsDayCount         INT NULL,
    AbnDayCount         INT NULL,
    TotalDayCount       INT NULL,
    MissHourCount       INT NULL,
    AnsHourCount        INT NULL,
    AbnHourCount        INT NULL,
    TotalHourCount      INT NULL,
    AnsDayPercentage    INT NULL,
    AbnDayPercentage    INT NULL,
    AnsHourPercentage   INT NULL,
    AbnHourPercentage   INT NULL
);
GO

-- The queue list of the old queue page (Queuesold.razor.cs).
IF OBJECT_ID(N'dbo.QueueCallLogSummaryInfo', N'U') IS NULL
CREATE TABLE dbo.QueueCallLogSummaryInfo
(
    QueueNumber NVARCHAR(50) NOT NULL CONSTRAINT PK_QueueCallLogSummaryInfo PRIMARY KEY,
    QueueName   NVARCHAR(255) NULL
);
GO

-- Today's queue call legs (EF entity QueueCallsDay -> QueueCalls_Day, key Id; rows added by
-- DataAccess.InsertQueueCallsInfo, closed by UpdateQueueCallsEndTime / DbAccess / ClearBadData).
-- Status: 1 = answered, 0 = abandoned.
IF OBJECT_ID(N'dbo.QueueCalls_Day', N'U') IS NULL
CREATE TABLE dbo.QueueCalls_Day
(
    Id            INT IDENTITY(1,1) NOT NULL CONSTRAINT PK_QueueCalls_Day PRIMARY KEY,
    CallID        NVARCHAR(100) NULL,
    QueueNumber   NVARCHAR(50)  NULL,
    PhoneNumber   NVARCHAR(100) NULL,
    Extension     NVARCHAR(50)  NULL,
    RingTime      DATETIMEOFFSET NULL,
    StartTime     DATETIMEOFFSET NULL,
    EndTime       DATETIMEOFFSET NULL,
    ServicingTime TIME(7) NULL,
    WaitTime      TIME(7) NULL,
    Status        INT NULL
);
GO

-- Queue call history (MoveDataAndTruncate moves the finished QueueCalls_Day rows here) and, in the same table,
-- the older live-call rows that ClearStuckCalls reads and closes (CallID, HCallID, CallStatus, CallType,
-- CallerIsOurs, HungupBy, LastUpdated).
IF OBJECT_ID(N'dbo.QueueCalls', N'U') IS NULL
CREATE TABLE dbo.QueueCalls
(
    Id            INT IDENTITY(1,1) NOT NULL CONSTRAINT PK_QueueCalls PRIMARY KEY,
    CallID        NVARCHAR(100) NULL,
    QueueNumber   NVARCHAR(50)  NULL,
    PhoneNumber   NVARCHAR(100) NULL,
    Extension     NVARCHAR(50)  NULL,
    RingTime      DATETIMEOFFSET NULL,
    StartTime     DATETIMEOFFSET NULL,
    EndTime       DATETIMEOFFSET NULL,
    ServicingTime TIME(7) NULL,
    WaitTime      TIME(7) NULL,
    Status        INT NULL,
    HCallID       NVARCHAR(100) NULL,
    CallStatus    NVARCHAR(50)  NULL,
    CallType      NVARCHAR(50)  NULL,
    CallerIsOurs  BIT NULL,
    HungupBy      NVARCHAR(50)  NULL,
    LastUpdated   DATETIME NULL
);
GO

------------------------------------------------------------------------------------------------------------------
-- Call log
------------------------------------------------------------------------------------------------------------------

-- Today's calls per agent: one row per call leg (Extension, CallId, Phone, Status 1 = answered, IsOutboundCall,
-- IsInternalCall, RingTime/CallStart/CallEnd in UTC, Duration in seconds, QueueNum), plus one per-login summary row
-- per agent and day (DataAccess.InsertCallLogSummary: AgentName, AgentCustomStatus, Date 'yyyy-MM-dd', the
-- Calls* counters, the *Duration texts 'hh:mm:ss', LoginTime). The readers call Convert.ToBoolean on
-- IsOutboundCall, so the flags are never NULL.
IF OBJECT_ID(N'dbo.CallLog_Day', N'U') IS NULL
CREATE TABLE dbo.CallLog_Day
(
    Id                               INT IDENTITY(1,1) NOT NULL CONSTRAINT PK_CallLog_Day PRIMARY KEY,
    Extension                        NVARCHAR(50)  NULL,
    CallId                           NVARCHAR(100) NULL,
    Phone                            NVARCHAR(100) NULL,
    QueueNum                         NVARCHAR(50)  NULL,
    Status                           INT NULL,
    IsOutboundCall                   BIT NOT NULL CONSTRAINT DF_CallLog_Day_IsOutboundCall DEFAULT (0),
    IsInternalCall                   BIT NOT NULL CONSTRAINT DF_CallLog_Day_IsInternalCall DEFAULT (0),
    RingTime                         DATETIME NULL,
    CallStart                        DATETIME NULL,
    CallEnd                          DATETIME NULL,
    Duration                         INT NULL,
    AgentName                        NVARCHAR(255) NULL,
    AgentCustomStatus                NVARCHAR(100) NULL,
    Date                             NVARCHAR(10)  NULL,
    CallsHoldCount                   INT NULL,
    CallsInternalCount               INT NULL,
    CallsTotalCount                  INT NULL,
    CallsAnsweredCount               INT NULL,
    CallsMissedCount                 INT NULL,
    CallsInboundCount                INT NULL,
    CallsInboundAnsweredCount        INT NULL,
    CallsInboundMissedCount          INT NULL,
    CallsInboundToAgentCount         INT NULL,
    CallsInboundToAgentAnsweredCount INT NULL,
    CallsInboundToAgentMissedCount   INT NULL,
    CallsInboundToQueueCount         INT NULL,
    CallsInboundToQueueAnsweredCount INT NULL,
    CallsInboundToQueueMissedCount   INT NULL,
    CallsInboundIVR                  INT NULL,
    CallsInboundIVRAbandoned         INT NULL,
    CallsOutboundCount               INT NULL,
    CallsOutAnsweredCount            INT NULL,
    CallsOutMissedCount              INT NULL,
    AverageTalkDuration              NVARCHAR(20) NULL,
    TotalAgentOnCallDuration         NVARCHAR(20) NULL,
    TotalAgentActiveDuration         NVARCHAR(20) NULL,
    AverageAgentActiveDuration       NVARCHAR(20) NULL,
    TotalAgentInDNDDuration          NVARCHAR(20) NULL,
    AverageAgentInDNDDuration        NVARCHAR(20) NULL,
    TotalAgentInOfflineDuration      NVARCHAR(20) NULL,
    AverageAgentInOfflineDuration    NVARCHAR(20) NULL,
    TotalAgentInOnlineDuration       NVARCHAR(20) NULL,
    AverageAgentInOnlineDuration     NVARCHAR(20) NULL,
    TotalAgentInRingingDuration      NVARCHAR(20) NULL,
    AverageAgentInRingingDuration    NVARCHAR(20) NULL,
    TotalAgentInDialingDuration      NVARCHAR(20) NULL,
    AverageAgentInDialingDuration    NVARCHAR(20) NULL,
    LoginTime                        NVARCHAR(50)  NULL
);
GO

-- Call history: the call rows of past days (MoveDataAndTruncate). The same call columns as CallLog_Day.
IF OBJECT_ID(N'dbo.CallLog', N'U') IS NULL
CREATE TABLE dbo.CallLog
(
    Id                INT IDENTITY(1,1) NOT NULL CONSTRAINT PK_CallLog PRIMARY KEY,
    Extension         NVARCHAR(50)  NULL,
    CallId            NVARCHAR(100) NULL,
    Phone             NVARCHAR(100) NULL,
    QueueNum          NVARCHAR(50)  NULL,
    Status            INT NULL,
    IsOutboundCall    BIT NOT NULL CONSTRAINT DF_CallLog_IsOutboundCall DEFAULT (0),
    IsInternalCall    BIT NOT NULL CONSTRAINT DF_CallLog_IsInternalCall DEFAULT (0),
    RingTime          DATETIME NULL,
    CallStart         DATETIME NULL,
    CallEnd           DATETIME NULL,
    Duration          INT NULL,
    AgentName         NVARCHAR(255) NULL,
    AgentCustomStatus NVARCHAR(100) NULL
);
GO

-- First log-in of an agent per day (DataAccess.InsertCallLogSummary).
IF OBJECT_ID(N'dbo.CallLogHistory', N'U') IS NULL
CREATE TABLE dbo.CallLogHistory
(
    Id                INT IDENTITY(1,1) NOT NULL CONSTRAINT PK_CallLogHistory PRIMARY KEY,
    Extension         NVARCHAR(50)  NULL,
    AgentName         NVARCHAR(255) NULL,
    AgentCustomStatus NVARCHAR(100) NULL,
    LoginTime         DATETIME NULL,
    Date              NVARCHAR(10)  NULL
);
GO

-- Per-agent day summary (the same row DataAccess.InsertCallLogSummary writes into CallLog_Day).
IF OBJECT_ID(N'dbo.CallLogHistoryDay', N'U') IS NULL
CREATE TABLE dbo.CallLogHistoryDay
(
    Id                               INT IDENTITY(1,1) NOT NULL CONSTRAINT PK_CallLogHistoryDay PRIMARY KEY,
    Extension                        NVARCHAR(50)  NULL,
    AgentName                        NVARCHAR(255) NULL,
    AgentCustomStatus                NVARCHAR(100) NULL,
    Date                             NVARCHAR(10)  NULL,
    CallsHoldCount                   INT NULL,
    CallsInternalCount               INT NULL,
    CallsTotalCount                  INT NULL,
    CallsAnsweredCount               INT NULL,
    CallsMissedCount                 INT NULL,
    CallsInboundCount                INT NULL,
    CallsInboundAnsweredCount        INT NULL,
    CallsInboundMissedCount          INT NULL,
    CallsInboundToAgentCount         INT NULL,
    CallsInboundToAgentAnsweredCount INT NULL,
    CallsInboundToAgentMissedCount   INT NULL,
    CallsInboundToQueueCount         INT NULL,
    CallsInboundToQueueAnsweredCount INT NULL,
    CallsInboundToQueueMissedCount   INT NULL,
    CallsInboundIVR                  INT NULL,
    CallsInboundIVRAbandoned         INT NULL,
    CallsOutboundCount               INT NULL,
    CallsOutAnsweredCount            INT NULL,
    CallsOutMissedCount              INT NULL,
    AverageTalkDuration              NVARCHAR(20) NULL,
    TotalAgentOnCallDuration         NVARCHAR(20) NULL,
    TotalAgentActiveDuration         NVARCHAR(20) NULL,
    AverageAgentActiveDuration       NVARCHAR(20) NULL,
    TotalAgentInDNDDuration          NVARCHAR(20) NULL,
    AverageAgentInDNDDuration        NVARCHAR(20) NULL,
    TotalAgentInOfflineDuration      NVARCHAR(20) NULL,
    AverageAgentInOfflineDuration    NVARCHAR(20) NULL,
    TotalAgentInOnlineDuration       NVARCHAR(20) NULL,
    AverageAgentInOnlineDuration     NVARCHAR(20) NULL,
    TotalAgentInRingingDuration      NVARCHAR(20) NULL,
    AverageAgentInRingingDuration    NVARCHAR(20) NULL,
    TotalAgentInDialingDuration      NVARCHAR(20) NULL,
    AverageAgentInDialingDuration    NVARCHAR(20) NULL,
    LoginTime                        NVARCHAR(50)  NULL
);
GO

------------------------------------------------------------------------------------------------------------------
-- User preferences
------------------------------------------------------------------------------------------------------------------

-- Visible grid columns, per logged-in extension or per department (ExtGroup); comma lists.
IF OBJECT_ID(N'dbo.UserPreference', N'U') IS NULL
CREATE TABLE dbo.UserPreference
(
    Id              INT IDENTITY(1,1) NOT NULL CONSTRAINT PK_UserPreference PRIMARY KEY,
    Extension       NVARCHAR(50)  NULL,
    ExtGroup        NVARCHAR(255) NULL,
    VisibleItems    NVARCHAR(MAX) NULL,
    VisibleItemsSub NVARCHAR(MAX) NULL
);
GO

-- Queues and departments an extension may see (comma lists).
IF OBJECT_ID(N'dbo.extensionpreferences', N'U') IS NULL
CREATE TABLE dbo.extensionpreferences
(
    extension  NVARCHAR(50) NOT NULL CONSTRAINT PK_extensionpreferences PRIMARY KEY,
    queues     NVARCHAR(MAX) NULL,
    department NVARCHAR(MAX) NULL
);
GO

-- The changelog version each user acknowledged.
IF OBJECT_ID(N'dbo.UserChangelogPreferences', N'U') IS NULL
CREATE TABLE dbo.UserChangelogPreferences
(
    Id              INT IDENTITY(1,1) NOT NULL CONSTRAINT PK_UserChangelogPreferences PRIMARY KEY,
    UserExtension   NVARCHAR(50)  NOT NULL,
    LastSeenVersion NVARCHAR(50)  NOT NULL,
    AcknowledgedAt  DATETIME NOT NULL,
    UserDisplayName NVARCHAR(255) NULL
);
GO

-- Only deleted from (DataAccess.DeleteAgentInfo); kept so that statement finds its table.
IF OBJECT_ID(N'dbo.user_status', N'U') IS NULL
CREATE TABLE dbo.user_status
(
    extension NVARCHAR(50) NOT NULL CONSTRAINT PK_user_status PRIMARY KEY
);
GO

------------------------------------------------------------------------------------------------------------------
-- Seed rows
------------------------------------------------------------------------------------------------------------------

-- Settings whose absence breaks a start path:
--   WorkHourType   anything but 'Regular' makes the service count in shift mode (ServiceLibrary: Shiftresult)
--   Frequency, AnsweredSLA   Int32.Parse in the IUserSettings default getters
--   SelectedTimezone (+ the report zones)   TimeZoneLookup.FindOrThrow on the live wallboard; any Windows or IANA id
--   SelectedRole   role whose permissions a new login gets
--   MinCallDuration   Convert.ToInt32 before sp_Extension_Statistics_Report is run
--   ExcludePlayFile   .ToLower() before sp_Extension_Statistics_Report is run
--   CallCountStartTime/EndTime (+ ...ForSettings)   shift window, read with Convert.ToDateTime/TimeSpan.TryParse
--   Culture, SelectedCulture   new CultureInfo(...) on the layout and report pages
--   ExporterDatabaseName   the start (re)creates the statistics and report procedures with [<this name>].dbo...;
--                          'Exporter' is the database name the start script gives the Exporter stand-in
--   ClintLogo, ExtGroupsOrder, VisibleExtensionGroupList   read with Path.Combine/Split; empty until chosen in Settings
IF NOT EXISTS (SELECT 1 FROM dbo.settings WHERE SettingID = N'ClintLogo')
    INSERT INTO dbo.settings (SettingID, SettingValue) VALUES (N'ClintLogo', N'');
IF NOT EXISTS (SELECT 1 FROM dbo.settings WHERE SettingID = N'ExtGroupsOrder')
    INSERT INTO dbo.settings (SettingID, SettingValue) VALUES (N'ExtGroupsOrder', N'');
IF NOT EXISTS (SELECT 1 FROM dbo.settings WHERE SettingID = N'VisibleExtensionGroupList')
    INSERT INTO dbo.settings (SettingID, SettingValue) VALUES (N'VisibleExtensionGroupList', N'');
IF NOT EXISTS (SELECT 1 FROM dbo.settings WHERE SettingID = N'WorkHourType')
    INSERT INTO dbo.settings (SettingID, SettingValue) VALUES (N'WorkHourType', N'Regular');
IF NOT EXISTS (SELECT 1 FROM dbo.settings WHERE SettingID = N'Frequency')
    INSERT INTO dbo.settings (SettingID, SettingValue) VALUES (N'Frequency', N'60');
IF NOT EXISTS (SELECT 1 FROM dbo.settings WHERE SettingID = N'AnsweredSLA')
    INSERT INTO dbo.settings (SettingID, SettingValue) VALUES (N'AnsweredSLA', N'20');
IF NOT EXISTS (SELECT 1 FROM dbo.settings WHERE SettingID = N'SelectedTimezone')
    INSERT INTO dbo.settings (SettingID, SettingValue) VALUES (N'SelectedTimezone', N'UTC');
IF NOT EXISTS (SELECT 1 FROM dbo.settings WHERE SettingID = N'CalllogTimezone')
    INSERT INTO dbo.settings (SettingID, SettingValue) VALUES (N'CalllogTimezone', N'UTC');
IF NOT EXISTS (SELECT 1 FROM dbo.settings WHERE SettingID = N'QueueCallLogReportTimezone')
    INSERT INTO dbo.settings (SettingID, SettingValue) VALUES (N'QueueCallLogReportTimezone', N'UTC');
IF NOT EXISTS (SELECT 1 FROM dbo.settings WHERE SettingID = N'AgentStatusReportTimezone')
    INSERT INTO dbo.settings (SettingID, SettingValue) VALUES (N'AgentStatusReportTimezone', N'UTC');
IF NOT EXISTS (SELECT 1 FROM dbo.settings WHERE SettingID = N'SelectedRole')
    INSERT INTO dbo.settings (SettingID, SettingValue) VALUES (N'SelectedRole', N'users');
IF NOT EXISTS (SELECT 1 FROM dbo.settings WHERE SettingID = N'MinCallDuration')
    INSERT INTO dbo.settings (SettingID, SettingValue) VALUES (N'MinCallDuration', N'0');
IF NOT EXISTS (SELECT 1 FROM dbo.settings WHERE SettingID = N'ExcludePlayFile')
    INSERT INTO dbo.settings (SettingID, SettingValue) VALUES (N'ExcludePlayFile', N'False');
IF NOT EXISTS (SELECT 1 FROM dbo.settings WHERE SettingID = N'CallCountStartTime')
    INSERT INTO dbo.settings (SettingID, SettingValue) VALUES (N'CallCountStartTime', N'00:00:00');
IF NOT EXISTS (SELECT 1 FROM dbo.settings WHERE SettingID = N'CallCountEndTime')
    INSERT INTO dbo.settings (SettingID, SettingValue) VALUES (N'CallCountEndTime', N'23:59:59');
IF NOT EXISTS (SELECT 1 FROM dbo.settings WHERE SettingID = N'CallCountStartTimeForSettings')
    INSERT INTO dbo.settings (SettingID, SettingValue) VALUES (N'CallCountStartTimeForSettings', N'00:00:00');
IF NOT EXISTS (SELECT 1 FROM dbo.settings WHERE SettingID = N'CallCountEndTimeForSettings')
    INSERT INTO dbo.settings (SettingID, SettingValue) VALUES (N'CallCountEndTimeForSettings', N'23:59:59');
IF NOT EXISTS (SELECT 1 FROM dbo.settings WHERE SettingID = N'Culture')
    INSERT INTO dbo.settings (SettingID, SettingValue) VALUES (N'Culture', N'en-US');
IF NOT EXISTS (SELECT 1 FROM dbo.settings WHERE SettingID = N'SelectedCulture')
    INSERT INTO dbo.settings (SettingID, SettingValue) VALUES (N'SelectedCulture', N'en-US');
IF NOT EXISTS (SELECT 1 FROM dbo.settings WHERE SettingID = N'ExporterDatabaseName')
    INSERT INTO dbo.settings (SettingID, SettingValue) VALUES (N'ExporterDatabaseName', N'Exporter');
GO

-- The 3CX roles and their default permissions (the switch in InsertRoleIfNotExist / ResetRoleToDefaultPermissions).
IF NOT EXISTS (SELECT 1 FROM dbo.role_preferences WHERE rolename = N'users')
    INSERT INTO dbo.role_preferences (rolename, wallboard, queues, reports, settings, logs) VALUES (N'users', 1, 1, 0, 0, 0);
IF NOT EXISTS (SELECT 1 FROM dbo.role_preferences WHERE rolename = N'receptionists')
    INSERT INTO dbo.role_preferences (rolename, wallboard, queues, reports, settings, logs) VALUES (N'receptionists', 1, 1, 0, 0, 0);
IF NOT EXISTS (SELECT 1 FROM dbo.role_preferences WHERE rolename = N'supervisors')
    INSERT INTO dbo.role_preferences (rolename, wallboard, queues, reports, settings, logs) VALUES (N'supervisors', 1, 1, 1, 1, 1);
IF NOT EXISTS (SELECT 1 FROM dbo.role_preferences WHERE rolename = N'group_admins')
    INSERT INTO dbo.role_preferences (rolename, wallboard, queues, reports, settings, logs) VALUES (N'group_admins', 1, 1, 1, 1, 1);
IF NOT EXISTS (SELECT 1 FROM dbo.role_preferences WHERE rolename = N'managers')
    INSERT INTO dbo.role_preferences (rolename, wallboard, queues, reports, settings, logs) VALUES (N'managers', 1, 1, 1, 1, 1);
IF NOT EXISTS (SELECT 1 FROM dbo.role_preferences WHERE rolename = N'group_owners')
    INSERT INTO dbo.role_preferences (rolename, wallboard, queues, reports, settings, logs) VALUES (N'group_owners', 1, 1, 1, 1, 1);
IF NOT EXISTS (SELECT 1 FROM dbo.role_preferences WHERE rolename = N'system_admins')
    INSERT INTO dbo.role_preferences (rolename, wallboard, queues, reports, settings, logs) VALUES (N'system_admins', 1, 1, 1, 1, 1);
IF NOT EXISTS (SELECT 1 FROM dbo.role_preferences WHERE rolename = N'system_owners')
    INSERT INTO dbo.role_preferences (rolename, wallboard, queues, reports, settings, logs) VALUES (N'system_owners', 1, 1, 1, 1, 1);
GO

------------------------------------------------------------------------------------------------------------------
-- View
------------------------------------------------------------------------------------------------------------------

-- Live agent counts per queue, from QueueAgents; WaitingCalls = today's queue calls not yet picked up nor ended.
-- Read by DbAccess.GetQueueCallLogSummary (SqlQueryRaw<QueueAgentLiveInfo>: the seven counts must be non-NULL int)
-- and joined ON QueueNumber = QueueNum by sp_UpdateQueueCallLogSummary.
CREATE OR ALTER VIEW dbo.vw_QueueAgentSummary_Info
AS
SELECT
    a.QueueNum,
    a.TotalAgents,
    a.LoggedInAgents,
    a.LoggedOutAgents,
    a.AgentInCall,
    a.AgentTalking,
    a.AvailableAgents,
    ISNULL(w.WaitingCalls, 0) AS WaitingCalls
FROM
(
    SELECT
        qa.QueueNum,
        COUNT(*) AS TotalAgents,
        SUM(CASE WHEN qa.IsLoggedIn = 1 THEN 1 ELSE 0 END) AS LoggedInAgents,
        SUM(CASE WHEN qa.IsLoggedIn = 1 THEN 0 ELSE 1 END) AS LoggedOutAgents,
        SUM(CASE WHEN qa.AgentBusy = 1 THEN 1 ELSE 0 END) AS AgentInCall,
        SUM(CASE WHEN qa.InQueueCall = 1 THEN 1 ELSE 0 END) AS AgentTalking,
        SUM(CASE WHEN qa.IsLoggedIn = 1 AND qa.AgentBusy = 0 THEN 1 ELSE 0 END) AS AvailableAgents
    FROM dbo.QueueAgents qa
    GROUP BY qa.QueueNum
) a
LEFT JOIN
(
    SELECT c.QueueNumber, COUNT(*) AS WaitingCalls
    FROM dbo.QueueCalls_Day c
    WHERE c.EndTime IS NULL AND c.StartTime IS NULL
    GROUP BY c.QueueNumber
) w ON w.QueueNumber = a.QueueNum;
GO

------------------------------------------------------------------------------------------------------------------
-- Procedures the program executes but does not create
------------------------------------------------------------------------------------------------------------------

-- The live wallboard's rows (Wallboard.razor.cs GetAllAgentSummaryData_Info): the agents of department @Group
-- whose AgentStatus row is active, with their counters and that department's quotas. Computes what the inline
-- query in GetAllAgentSummaryData computes, sorted the same way:
--   @SortBy = 'Agent'      -> by AgentName when @SortByAgent = 'Agent Name', else by Extension
--   @SortBy = 'Day Calls'  -> by calls of @SortOrder ('Outbound', else inbound) over @SortByRange ('Day', 'Week', else month)
--   anything else          -> by talk time of @SortOrder ('Outbound', else inbound)
-- in direction @SortOrderType ('DESC', otherwise ascending). The numbers are never NULL.
CREATE OR ALTER PROCEDURE dbo.GetCallLogSummary
    @Group         NVARCHAR(255) = NULL,
    @SortBy        NVARCHAR(100) = NULL,
    @SortByAgent   NVARCHAR(100) = NULL,
    @SortByRange   NVARCHAR(100) = NULL,
    @SortOrder     NVARCHAR(100) = NULL,
    @SortOrderType NVARCHAR(10)  = NULL
AS
BEGIN
    SET NOCOUNT ON;

    DECLARE @ByAgent BIT = CASE WHEN @SortBy = N'Agent' THEN 1 ELSE 0 END;
    DECLARE @Desc BIT = CASE WHEN UPPER(LTRIM(RTRIM(ISNULL(@SortOrderType, N'')))) = N'DESC' THEN 1 ELSE 0 END;

    SELECT
        cls.LastCallEnd,
        cls.Extension,
        a.AgentName,
        a.Photo AS PicturePath,
        cls.OutboundCallsDay,
        cls.OutboundCallsWeek,
        cls.OutboundCallsMonth,
        ISNULL(s.QuotaDay, 0) AS QuotaDay,
        ISNULL(s.QuotaWeek, 0) AS QuotaWeek,
        ISNULL(s.QuotaMonth, 0) AS QuotaMonth,
        cls.InboundCallsDay,
        cls.InboundCallsWeek,
        cls.InboundCallsMonth,
        ISNULL(s.InBoundDayQuota, 0) AS InBoundDayQuota,
        ISNULL(s.InBoundMonthQuota, 0) AS InBoundMonthQuota,
        ISNULL(s.InBoundWeekQuota, 0) AS InBoundWeekQuota,
        cls.OutboundMinutesDay,
        cls.OutboundMinutesWeek,
        cls.OutboundMinutesMonth,
        cls.InboundMinutesDay,
        cls.InboundMinutesWeek,
        cls.InboundMinutesMonth,
        ISNULL(s.OutboundMinutesDayQuota, 0) AS OutboundMinutesDayQuota,
        ISNULL(s.OutboundMinutesWeekQuota, 0) AS OutboundMinutesWeekQuota,
        ISNULL(s.OutboundMinutesMonthQuota, 0) AS OutboundMinutesMonthQuota,
        ISNULL(s.InboundMinutesDayQuota, 0) AS InboundMinutesDayQuota,
        ISNULL(s.InboundMinutesWeekQuota, 0) AS InboundMinutesWeekQuota,
        ISNULL(s.InboundMinutesMonthQuota, 0) AS InboundMinutesMonthQuota,
        cls.OutboundCallAttempts,
        cls.MissedCalls,
        cls.InboundCallsAverageLength,
        cls.OutboundCallsAverageLength,
        cls.TalkTimeInbound,
        cls.TalkTimeOutbound,
        cls.TalkTimeTotal,
        cls.TotalCallsInbound,
        cls.TotalCallsOutbound,
        cls.idleTimetoday,
        cls.idleTimeCurrent,
        cls.InboundPercentage,
        cls.OutboundPercentage,
        cls.PhoneStatus,
        a.Presence,
        a.CustomColor,
        a.CustomStatus,
        a.PresenceChangeTime
    FROM dbo.CallLogSummary cls
    INNER JOIN dbo.Agent a ON a.Extension = cls.Extension
    INNER JOIN dbo.AgentStatus s ON s.Extension = a.Extension
    INNER JOIN dbo.ExtensionGroup g ON s.GroupName = g.GroupName
    WHERE g.GroupName = @Group
      AND s.Active = 1
    ORDER BY
        CASE WHEN @ByAgent = 1 AND @Desc = 0
             THEN CASE WHEN @SortByAgent = N'Agent Name' THEN a.AgentName ELSE cls.Extension END END ASC,
        CASE WHEN @ByAgent = 1 AND @Desc = 1
             THEN CASE WHEN @SortByAgent = N'Agent Name' THEN a.AgentName ELSE cls.Extension END END DESC,
        CASE WHEN @ByAgent = 0 AND @Desc = 0
             THEN CASE WHEN @SortBy = N'Day Calls'
                       THEN CASE WHEN @SortOrder = N'Outbound'
                                 THEN CASE WHEN @SortByRange = N'Day' THEN cls.OutboundCallsDay
                                           WHEN @SortByRange = N'Week' THEN cls.OutboundCallsWeek
                                           ELSE cls.OutboundCallsMonth END
                                 ELSE CASE WHEN @SortByRange = N'Day' THEN cls.InboundCallsDay
                                           WHEN @SortByRange = N'Week' THEN cls.InboundCallsWeek
                                           ELSE cls.InboundCallsMonth END
                            END
                       ELSE CASE WHEN @SortOrder = N'Outbound' THEN cls.TalkTimeOutbound ELSE cls.TalkTimeInbound END
                  END END ASC,
        CASE WHEN @ByAgent = 0 AND @Desc = 1
             THEN CASE WHEN @SortBy = N'Day Calls'
                       THEN CASE WHEN @SortOrder = N'Outbound'
                                 THEN CASE WHEN @SortByRange = N'Day' THEN cls.OutboundCallsDay
                                           WHEN @SortByRange = N'Week' THEN cls.OutboundCallsWeek
                                           ELSE cls.OutboundCallsMonth END
                                 ELSE CASE WHEN @SortByRange = N'Day' THEN cls.InboundCallsDay
                                           WHEN @SortByRange = N'Week' THEN cls.InboundCallsWeek
                                           ELSE cls.InboundCallsMonth END
                            END
                       ELSE CASE WHEN @SortOrder = N'Outbound' THEN cls.TalkTimeOutbound ELSE cls.TalkTimeInbound END
                  END END DESC,
        cls.Extension ASC;
END
GO

-- The old queue page (BRIVOLIA-Quaveria-Wallboard DataAccess.GetAllQueueData_Info): one row per queue listed in
-- @QueueNumbers (comma list of queue numbers; empty: every queue), with today's figures from QueueCalls_Day, the live figures from
-- vw_QueueAgentSummary_Info, and the SLA threshold from the AnsweredSLA setting (seconds, default 20).
--   HandledCalls = answered (Status 1), LostCalls = abandoned (Status 0), DayTotalCalls = all legs of today,
--   AverageWaitTime = 'hh:mm:ss' over the ended legs, AnsweredWithinSLA = answered with WaitTime <= threshold,
--   SLA_Percentage = AnsweredWithinSLA * 100 / DayTotalCalls.
CREATE OR ALTER PROCEDURE dbo.GetQueueLogSummary
    @QueueNumbers NVARCHAR(MAX) = NULL
AS
BEGIN
    SET NOCOUNT ON;

    DECLARE @List NVARCHAR(MAX) = N',' + REPLACE(ISNULL(@QueueNumbers, N''), N' ', N'') + N',';
    DECLARE @SlaText NVARCHAR(MAX);
    DECLARE @SlaSeconds INT = 20;

    SELECT @SlaText = LTRIM(RTRIM(SettingValue)) FROM dbo.settings WHERE SettingID = N'AnsweredSLA';
    IF @SlaText IS NOT NULL AND @SlaText <> N'' AND ISNUMERIC(@SlaText) = 1 AND CHARINDEX(N'.', @SlaText) = 0
        SET @SlaSeconds = CAST(@SlaText AS INT);

    SELECT
        q.QueueNumber,
        q.QueueName,
        ISNULL(v.WaitingCalls, 0) AS WaitingCalls,
        ISNULL(c.HandledCalls, 0) AS HandledCalls,
        ISNULL(c.LostCalls, 0) AS LostCalls,
        ISNULL(v.AvailableAgents, 0) AS AvailableAgents,
        ISNULL(v.AgentTalking, 0) AS AgentTalking,
        ISNULL(c.DayTotalCalls, 0) AS DayTotalCalls,
        CONVERT(VARCHAR(8), DATEADD(SECOND, ISNULL(c.AverageWaitSeconds, 0), CAST('00:00:00' AS TIME(0))), 108) AS AverageWaitTime,
        ISNULL(c.AnsweredWithinSLA, 0) AS AnsweredWithinSLA,
        CAST(CASE WHEN ISNULL(c.DayTotalCalls, 0) > 0
                  THEN ISNULL(c.AnsweredWithinSLA, 0) * 100.0 / c.DayTotalCalls
                  ELSE 0 END AS DECIMAL(5,2)) AS SLA_Percentage
    FROM dbo.QueueCallLogSummary q
    LEFT JOIN dbo.vw_QueueAgentSummary_Info v ON v.QueueNum = q.QueueNumber
    LEFT JOIN
    (
        SELECT
            d.QueueNumber,
            COUNT(*) AS DayTotalCalls,
            SUM(CASE WHEN d.Status = 1 THEN 1 ELSE 0 END) AS HandledCalls,
            SUM(CASE WHEN d.Status = 0 THEN 1 ELSE 0 END) AS LostCalls,
            SUM(CASE WHEN d.Status = 1
                      AND DATEDIFF(SECOND, CAST('00:00:00' AS TIME(7)), ISNULL(d.WaitTime, CAST('00:00:00' AS TIME(7)))) <= @SlaSeconds
                     THEN 1 ELSE 0 END) AS AnsweredWithinSLA,
            AVG(CASE WHEN d.WaitTime IS NOT NULL
                     THEN DATEDIFF(SECOND, CAST('00:00:00' AS TIME(7)), d.WaitTime) END) AS AverageWaitSeconds
        FROM dbo.QueueCalls_Day d
        GROUP BY d.QueueNumber
    ) c ON c.QueueNumber = q.QueueNumber
    WHERE @List = N',,' OR CHARINDEX(N',' + q.QueueNumber + N',', @List) > 0
    ORDER BY q.QueueNumber;
END
GO

-- Run once (ServiceLibrary.ConvertToUtcTime, while the ConverFirstTimeUTC setting is empty) with the server
-- machine's zone as a sys.time_zone_info name: rewrites the stored datetimes that older versions wrote in local
-- time as UTC. The datetimeoffset columns carry their offset and are left alone.
CREATE OR ALTER PROCEDURE dbo.ConvertAllDateTimeToUtc
    @TimeZoneId NVARCHAR(100)
AS
BEGIN
    SET NOCOUNT ON;

    IF @TimeZoneId IS NULL OR @TimeZoneId = N'' OR @TimeZoneId = N'UTC'
        RETURN;

    UPDATE dbo.CallLog_Day
    SET RingTime  = CASE WHEN RingTime  IS NULL THEN NULL ELSE CAST((RingTime  AT TIME ZONE @TimeZoneId) AT TIME ZONE 'UTC' AS DATETIME) END,
        CallStart = CASE WHEN CallStart IS NULL THEN NULL ELSE CAST((CallStart AT TIME ZONE @TimeZoneId) AT TIME ZONE 'UTC' AS DATETIME) END,
        CallEnd   = CASE WHEN CallEnd   IS NULL THEN NULL ELSE CAST((CallEnd   AT TIME ZONE @TimeZoneId) AT TIME ZONE 'UTC' AS DATETIME) END;

    UPDATE dbo.CallLog
    SET RingTime  = CASE WHEN RingTime  IS NULL THEN NULL ELSE CAST((RingTime  AT TIME ZONE @TimeZoneId) AT TIME ZONE 'UTC' AS DATETIME) END,
        CallStart = CASE WHEN CallStart IS NULL THEN NULL ELSE CAST((CallStart AT TIME ZONE @TimeZoneId) AT TIME ZONE 'UTC' AS DATETIME) END,
        CallEnd   = CASE WHEN CallEnd   IS NULL THEN NULL ELSE CAST((CallEnd   AT TIME ZONE @TimeZoneId) AT TIME ZONE 'UTC' AS DATETIME) END;

    UPDATE dbo.AgentPresenceStatus
    SET StartTime = CASE WHEN StartTime IS NULL THEN NULL ELSE CAST((StartTime AT TIME ZONE @TimeZoneId) AT TIME ZONE 'UTC' AS DATETIME) END,
        EndTime   = CASE WHEN EndTime   IS NULL THEN NULL ELSE CAST((EndTime   AT TIME ZONE @TimeZoneId) AT TIME ZONE 'UTC' AS DATETIME) END;

    UPDATE dbo.CallLogHistory
    SET LoginTime = CAST((LoginTime AT TIME ZONE @TimeZoneId) AT TIME ZONE 'UTC' AS DATETIME)
    WHERE LoginTime IS NOT NULL;
END
GO

-- The midnight roll-over (ServiceLibrary.MoveDataAndTruncate, followed by ReCalculateCallLogData and the daily
-- counter reset): finished calls of CallLog_Day go to CallLog, finished legs of QueueCalls_Day go to QueueCalls,
-- and the day tables are emptied of them. Calls still open stay, so their end can still be written; the
-- per-login summary rows of CallLog_Day (no CallId) are dropped, CallLogHistoryDay keeps the same row.
CREATE OR ALTER PROCEDURE dbo.MoveDataAndTruncate
AS
BEGIN
    SET NOCOUNT ON;

    INSERT INTO dbo.CallLog
        (Extension, CallId, Phone, QueueNum, Status, IsOutboundCall, IsInternalCall,
         RingTime, CallStart, CallEnd, Duration, AgentName, AgentCustomStatus)
    SELECT Extension, CallId, Phone, QueueNum, Status, IsOutboundCall, IsInternalCall,
           RingTime, CallStart, CallEnd, Duration, AgentName, AgentCustomStatus
    FROM dbo.CallLog_Day
    WHERE CallId IS NOT NULL AND CallEnd IS NOT NULL;

    DELETE FROM dbo.CallLog_Day
    WHERE CallId IS NULL OR CallEnd IS NOT NULL;

    INSERT INTO dbo.QueueCalls
        (CallID, QueueNumber, PhoneNumber, Extension, RingTime, StartTime, EndTime, ServicingTime, WaitTime, Status)
    SELECT CallID, QueueNumber, PhoneNumber, Extension, RingTime, StartTime, EndTime, ServicingTime, WaitTime, Status
    FROM dbo.QueueCalls_Day
    WHERE EndTime IS NOT NULL;

    DELETE FROM dbo.QueueCalls_Day
    WHERE EndTime IS NOT NULL;
END
GO

-- Starts (or refreshes) an agent's call row in CallLog_Day (DataAccess.UpdateCallLogInfo). A row is one call leg
-- per (Extension, CallId); @CurrentTime (UTC) is its ring time. @HCallId, @ConnectionId and @IsTransfer identify
-- the 3CX connection; no table keeps them (a transferred call simply gets a row for the new extension).
CREATE OR ALTER PROCEDURE dbo.UpdateCallLogInfo
    @Extension      NVARCHAR(50),
    @CallId         NVARCHAR(100),
    @QueueNumber    NVARCHAR(50) = NULL,
    @PhoneNumber    NVARCHAR(100) = NULL,
    @IsOutboundCall BIT = 0,
    @IsInternalCall BIT = 0,
    @HCallId        BIGINT = NULL,
    @IsTransfer     BIT = 0,
    @CurrentTime    DATETIME = NULL,
    @ConnectionId   BIGINT = NULL,
    @AgentName      NVARCHAR(255) = NULL
AS
BEGIN
    SET NOCOUNT ON;

    IF @CurrentTime IS NULL
        SET @CurrentTime = GETUTCDATE();

    IF EXISTS (SELECT 1 FROM dbo.CallLog_Day WHERE Extension = @Extension AND CallId = @CallId AND CallEnd IS NULL)
    BEGIN
        UPDATE dbo.CallLog_Day
        SET Phone          = ISNULL(@PhoneNumber, Phone),
            QueueNum       = ISNULL(@QueueNumber, QueueNum),
            IsOutboundCall = ISNULL(@IsOutboundCall, IsOutboundCall),
            IsInternalCall = ISNULL(@IsInternalCall, IsInternalCall),
            AgentName      = ISNULL(@AgentName, AgentName)
        WHERE Extension = @Extension AND CallId = @CallId AND CallEnd IS NULL;
    END
    ELSE
    BEGIN
        INSERT INTO dbo.CallLog_Day
            (Extension, CallId, Phone, QueueNum, Status, IsOutboundCall, IsInternalCall, RingTime, AgentName)
        VALUES
            (@Extension, @CallId, @PhoneNumber, @QueueNumber, 0, ISNULL(@IsOutboundCall, 0), ISNULL(@IsInternalCall, 0),
             @CurrentTime, @AgentName);
    END
END
GO

-- Marks an agent's call as answered (DataAccess.UpdatedAnsweredTime): Status 1 and CallStart = @CallStart on the
-- open CallLog_Day row (a row is added if the ring was missed), and, for a queue call, the answer time of the
-- waiting QueueCalls_Day leg. @CallEnd, @CallCountStartTime, @CallCountEndTime, @ShiftResult and @Duration are the
-- counting window and minimum duration of the older counter code; the counters are now written only by
-- sp_Extension_Statistics_Report, so they are accepted and not used here.
CREATE OR ALTER PROCEDURE dbo.UpdatedAnsweredTime
    @Extension          NVARCHAR(50),
    @CallId             NVARCHAR(100),
    @QueueNumber        NVARCHAR(50) = NULL,
    @PhoneNumber        NVARCHAR(100) = NULL,
    @IsOutboundCall     BIT = 0,
    @IsInternalCall     BIT = 0,
    @HCallId            BIGINT = NULL,
    @IsTransfer         BIT = 0,
    @CallStart          DATETIME = NULL,
    @CallEnd            DATETIME = NULL,
    @ConnectionId       BIGINT = NULL,
    @CallCountStartTime TIME = NULL,
    @CallCountEndTime   TIME = NULL,
    @ShiftResult        BIT = 0,
    @Duration           INT = NULL
AS
BEGIN
    SET NOCOUNT ON;

    IF @CallStart IS NULL
        SET @CallStart = GETUTCDATE();

    IF EXISTS (SELECT 1 FROM dbo.CallLog_Day WHERE Extension = @Extension AND CallId = @CallId AND CallEnd IS NULL)
    BEGIN
        UPDATE dbo.CallLog_Day
        SET Status    = 1,
            CallStart = ISNULL(CallStart, @CallStart),
            Phone     = ISNULL(Phone, @PhoneNumber),
            QueueNum  = ISNULL(QueueNum, @QueueNumber)
        WHERE Extension = @Extension AND CallId = @CallId AND CallEnd IS NULL;
    END
    ELSE
    BEGIN
        INSERT INTO dbo.CallLog_Day
            (Extension, CallId, Phone, QueueNum, Status, IsOutboundCall, IsInternalCall, RingTime, CallStart)
        VALUES
            (@Extension, @CallId, @PhoneNumber, @QueueNumber, 1, ISNULL(@IsOutboundCall, 0), ISNULL(@IsInternalCall, 0),
             @CallStart, @CallStart);
    END

    IF @QueueNumber IS NOT NULL
    BEGIN
        UPDATE dbo.QueueCalls_Day
        SET StartTime = @CallStart,
            Extension = @Extension
        WHERE CallID = @CallId AND QueueNumber = @QueueNumber AND EndTime IS NULL AND StartTime IS NULL;
    END
END
GO

-- Closes an agent's call (DataAccess.EndCallLogInfo, which calls it with positional arguments in this order):
-- CallEnd and Duration (seconds from the answer, or from the ring when unanswered — the formula ClearBadData
-- uses) on the open CallLog_Day row, and LastCallEnd of the agent when the call was answered.
-- @CurrentDate, the counting window, @ShiftResult, @IsInternalCall (the "count internal calls" setting) and
-- @Duration (minimum call duration) belong to the older counter code; the counters are now written only by
-- sp_Extension_Statistics_Report, so they are accepted and not used here.
CREATE OR ALTER PROCEDURE dbo.EndCallLogInfo
    @Extension          NVARCHAR(50),
    @CallId             NVARCHAR(100),
    @CallEnd            DATETIME,
    @IsOutBound         BIT = 0,
    @CurrentDate        DATETIME = NULL,
    @CallCountStartTime TIME = NULL,
    @CallCountEndTime   TIME = NULL,
    @ShiftResult        BIT = 0,
    @IsInternalCall     BIT = 0,
    @Duration           INT = NULL
AS
BEGIN
    SET NOCOUNT ON;

    IF @CallEnd IS NULL
        SET @CallEnd = GETUTCDATE();

    IF EXISTS (SELECT 1 FROM dbo.CallLog_Day
               WHERE Extension = @Extension AND CallId = @CallId AND CallEnd IS NULL AND Status = 1)
    BEGIN
        UPDATE dbo.CallLogSummary
        SET LastCallEnd = CAST(@CallEnd AS DATETIMEOFFSET)
        WHERE Extension = @Extension;
    END

    UPDATE dbo.CallLog_Day
    SET CallEnd        = @CallEnd,
        Duration       = CASE WHEN CallStart IS NULL THEN DATEDIFF(SECOND, RingTime, @CallEnd)
                              ELSE DATEDIFF(SECOND, CallStart, @CallEnd) END,
        IsOutboundCall = ISNULL(@IsOutBound, IsOutboundCall)
    WHERE Extension = @Extension AND CallId = @CallId AND CallEnd IS NULL;
END
GO

-- An agent transferred a queue call (DataAccess.UpdateQueueCallsEndTime_TransferExtension): returns in
-- @QueueNumber the queue of the call (the leg that extension took, else the latest leg) and closes every open leg
-- of the call at @EndTime, with the same ServicingTime / WaitTime / Status rules as DataAccess.UpdateQueueCallsEndTime.
CREATE OR ALTER PROCEDURE dbo.UpdateQueueCallsEndTime_TransferExtension
    @Extension   NVARCHAR(50),
    @CallID      NVARCHAR(100),
    @EndTime     DATETIME,
    @QueueNumber NVARCHAR(50) OUTPUT
AS
BEGIN
    SET NOCOUNT ON;

    SET @QueueNumber = NULL;

    SELECT TOP 1 @QueueNumber = QueueNumber
    FROM dbo.QueueCalls_Day
    WHERE CallID = @CallID
    ORDER BY CASE WHEN Extension = @Extension THEN 0 ELSE 1 END, Id DESC;

    UPDATE dbo.QueueCalls_Day
    SET EndTime       = @EndTime,
        ServicingTime = CONVERT(VARCHAR(8), DATEADD(SECOND, CASE WHEN StartTime IS NULL THEN 0 ELSE DATEDIFF(SECOND, StartTime, @EndTime) END, '00:00:00'), 108),
        WaitTime      = CONVERT(VARCHAR(8), DATEADD(SECOND, CASE WHEN StartTime IS NULL THEN DATEDIFF(SECOND, RingTime, @EndTime) ELSE DATEDIFF(SECOND, RingTime, StartTime) END, '00:00:00'), 108),
        Status        = CASE WHEN StartTime IS NULL THEN 0 ELSE 1 END
    WHERE CallID = @CallID AND EndTime IS NULL;
END
GO

-- The caller hung up (DataAccess.DisconnectQueueCalls): closes the open legs of the queue call at @EndTime. The
-- caller treats "rows affected > 0" as success, so the row count is left on (no SET NOCOUNT ON).
CREATE OR ALTER PROCEDURE dbo.DisconnectQueueCalls
    @CallID  NVARCHAR(100),
    @EndTime DATETIME
AS
BEGIN
    UPDATE dbo.QueueCalls_Day
    SET EndTime       = @EndTime,
        ServicingTime = CONVERT(VARCHAR(8), DATEADD(SECOND, CASE WHEN StartTime IS NULL THEN 0 ELSE DATEDIFF(SECOND, StartTime, @EndTime) END, '00:00:00'), 108),
        WaitTime      = CONVERT(VARCHAR(8), DATEADD(SECOND, CASE WHEN StartTime IS NULL THEN DATEDIFF(SECOND, RingTime, @EndTime) ELSE DATEDIFF(SECOND, RingTime, StartTime) END, '00:00:00'), 108),
        Status        = CASE WHEN StartTime IS NULL THEN 0 ELSE 1 END
    WHERE CallID = @CallID AND EndTime IS NULL;
END
GO

-- Stand-in for the database of the "3CX Exporter" product (which copies the PBX's call records into SQL Server); a plain stand-in, not the product.
--
-- It holds what the wallboard reads there:
--   settings.TimerIntervalSeconds                 DbAccess.CheckExporterDBExists (over the ExporterConnectionString setting)
--   cdroutput, users_view                          sp_Extension_CallLog_Report (created by the wallboard, DbAccess)
--   callcent_queuecalls_view                       sp_GetQueueCallLog_Report (created by the wallboard)
--   sp_rpt_extension_statistics_cdr_today/_week/_month, sp_cl_get_extension_statistics_today/_week/_month
--                                                  INSERT ... EXEC in sp_Extension_Statistics_Report (the wallboard)
--   sp_queue_stats                                 INSERT ... EXEC in sp_UpdateQueueCallLogSummary (the wallboard)
-- The wallboard's procedures live in the wallboard database and name these objects [<ExporterDatabaseName>].dbo.x,
-- so this database must be on the same server. INSERT ... EXEC maps columns by position: the procedures below
-- return their columns in exactly the order of the callers' temp tables.
-- The function dbo.cl_is_internal is created here by the wallboard itself (DbAccess.EnsureExporterDependencies)
-- and is not part of this script.
--
-- Tables follow the PBX's own tables (part 001: Models/cdroutput.cs, callcent_queuecalls.cs, cl_calls.cs,
-- cl_participants.cs, cl_party_info.cs); the users and queues are those of
-- the relay stand-in (stubs/Relay/phonesystem.json). Times are UTC.
--
-- Run it inside the database that ExporterDatabaseName / ExporterConnectionString name (the script neither creates
-- nor selects a database). It can be run again. Batches are separated by GO lines.

------------------------------------------------------------------------------------------------------------------
-- Tables
------------------------------------------------------------------------------------------------------------------

IF OBJECT_ID(N'dbo.settings', N'U') IS NULL
CREATE TABLE dbo.settings
(
    SettingID    NVARCHAR(100) NOT NULL CONSTRAINT PK_settings PRIMARY KEY,
    SettingValue NVARCHAR(MAX) NULL
);
GO

-- The PBX's users (extensions) and queues, read through users_view and queue_view.
IF OBJECT_ID(N'dbo.users', N'U') IS NULL
CREATE TABLE dbo.users
(
    dn           NVARCHAR(50)  NOT NULL CONSTRAINT PK_users PRIMARY KEY,
    display_name NVARCHAR(255) NULL
);
GO

IF OBJECT_ID(N'dbo.queues', N'U') IS NULL
CREATE TABLE dbo.queues
(
    dn           NVARCHAR(50)  NOT NULL CONSTRAINT PK_queues PRIMARY KEY,
    display_name NVARCHAR(150) NULL
);
GO

-- One row per call segment between two participants (3CX v20 CDR).
IF OBJECT_ID(N'dbo.cdroutput', N'U') IS NULL
CREATE TABLE dbo.cdroutput
(
    cdr_id                                        UNIQUEIDENTIFIER NOT NULL CONSTRAINT PK_cdroutput PRIMARY KEY,
    call_history_id                               UNIQUEIDENTIFIER NOT NULL,
    source_participant_id                         UNIQUEIDENTIFIER NULL,
    source_entity_type                            NVARCHAR(50)  NULL,
    source_dn_number                              NVARCHAR(50)  NULL,
    source_dn_type                                NVARCHAR(50)  NULL,
    source_dn_name                                NVARCHAR(255) NULL,
    source_participant_name                       NVARCHAR(255) NULL,
    source_participant_phone_number               NVARCHAR(100) NULL,
    source_participant_trunk_did                  NVARCHAR(100) NULL,
    source_participant_is_incoming                BIT NOT NULL CONSTRAINT DF_cdroutput_src_incoming DEFAULT (0),
    source_participant_is_already_connected       BIT NOT NULL CONSTRAINT DF_cdroutput_src_connected DEFAULT (0),
    source_participant_group_name                 NVARCHAR(255) NULL,
    source_participant_billing_suffix             NVARCHAR(100) NULL,
    destination_participant_id                    UNIQUEIDENTIFIER NULL,
    destination_entity_type                       NVARCHAR(50)  NULL,
    destination_dn_number                         NVARCHAR(50)  NULL,
    destination_dn_type                           NVARCHAR(50)  NULL,
    destination_dn_name                           NVARCHAR(255) NULL,
    destination_participant_name                  NVARCHAR(255) NULL,
    destination_participant_phone_number          NVARCHAR(100) NULL,
    destination_participant_trunk_did             NVARCHAR(100) NULL,
    destination_participant_is_incoming           BIT NOT NULL CONSTRAINT DF_cdroutput_dst_incoming DEFAULT (0),
    destination_participant_is_already_connected  BIT NOT NULL CONSTRAINT DF_cdroutput_dst_connected DEFAULT (0),
    destination_participant_group_name            NVARCHAR(255) NULL,
    destination_participant_billing_suffix        NVARCHAR(100) NULL,
    base_cdr_id                                   UNIQUEIDENTIFIER NULL,
    originating_cdr_id                            UNIQUEIDENTIFIER NULL,
    creation_method                               NVARCHAR(50)  NULL,
    creation_forward_reason                       NVARCHAR(50)  NULL,
    termination_reason                            NVARCHAR(50)  NULL,
    terminated_by_participant_id                  UNIQUEIDENTIFIER NULL,
    continued_in_cdr_id                           UNIQUEIDENTIFIER NULL,
    cdr_started_at                                DATETIMEOFFSET NULL,
    cdr_ended_at                                  DATETIMEOFFSET NULL,
    cdr_answered_at                               DATETIMEOFFSET NULL,
    termination_reason_details                    NVARCHAR(100) NULL,
    processed                                     BIT NOT NULL CONSTRAINT DF_cdroutput_processed DEFAULT (0),
    migrated                                      BIT NOT NULL CONSTRAINT DF_cdroutput_migrated DEFAULT (0),
    main_call_history_id                          UNIQUEIDENTIFIER NULL,
    source_presentation                           NVARCHAR(100) NULL,
    offload_id                                    BIGINT NULL
);
GO

-- One row per queue call (the PBX's call-centre log).
IF OBJECT_ID(N'dbo.callcent_queuecalls', N'U') IS NULL
CREATE TABLE dbo.callcent_queuecalls
(
    idcallcent_queuecalls INT IDENTITY(1,1) NOT NULL CONSTRAINT PK_callcent_queuecalls PRIMARY KEY,
    q_num                 NVARCHAR(50)  NULL,
    time_start            DATETIMEOFFSET NOT NULL,
    time_end              DATETIMEOFFSET NOT NULL,
    ts_waiting            TIME(7) NULL,
    ts_polling            TIME(7) NULL,
    ts_servicing          TIME(7) NULL,
    ts_locating           TIME(7) NULL,
    count_polls           INT NOT NULL CONSTRAINT DF_ccq_count_polls DEFAULT (0),
    count_dialed          INT NOT NULL CONSTRAINT DF_ccq_count_dialed DEFAULT (0),
    count_rejected        INT NOT NULL CONSTRAINT DF_ccq_count_rejected DEFAULT (0),
    count_dials_timed     INT NOT NULL CONSTRAINT DF_ccq_count_dials_timed DEFAULT (0),
    reason_noanswercode   INT NOT NULL CONSTRAINT DF_ccq_reason_noanswercode DEFAULT (0),
    reason_failcode       INT NOT NULL CONSTRAINT DF_ccq_reason_failcode DEFAULT (0),
    reason_noanswerdesc   NVARCHAR(255) NULL,
    reason_faildesc       NVARCHAR(255) NULL,
    call_history_id       NVARCHAR(100) NULL,
    q_cal                 NVARCHAR(100) NULL,
    from_userpart         NVARCHAR(100) NULL,
    from_displayname      NVARCHAR(255) NULL,
    to_dialednum          NVARCHAR(100) NULL,
    to_dn                 NVARCHAR(50)  NULL,
    to_dntype             INT NOT NULL CONSTRAINT DF_ccq_to_dntype DEFAULT (0),
    cb_num                NVARCHAR(100) NULL,
    call_result           NVARCHAR(50)  NULL,
    deal_status           INT NOT NULL CONSTRAINT DF_ccq_deal_status DEFAULT (0),
    is_visible            BIT NOT NULL CONSTRAINT DF_ccq_is_visible DEFAULT (1),
    is_agent              BIT NOT NULL CONSTRAINT DF_ccq_is_agent DEFAULT (0),
    cdr_participant_id    UNIQUEIDENTIFIER NULL
);
GO

-- The older call log (cl_*): calls, their participants, the parties, and the segments between them.
IF OBJECT_ID(N'dbo.cl_calls', N'U') IS NULL
CREATE TABLE dbo.cl_calls
(
    id              INT NOT NULL CONSTRAINT PK_cl_calls PRIMARY KEY,
    start_time      DATETIME NOT NULL,
    end_time        DATETIME NOT NULL,
    is_answered     BIT NOT NULL CONSTRAINT DF_cl_calls_is_answered DEFAULT (0),
    ringing_dur     TIME(7) NULL,
    talking_dur     TIME(7) NULL,
    q_wait_dur      TIME(7) NULL,
    call_history_id NVARCHAR(100) NULL,
    duplicated      BIT NOT NULL CONSTRAINT DF_cl_calls_duplicated DEFAULT (0),
    migrated        BIT NOT NULL CONSTRAINT DF_cl_calls_migrated DEFAULT (0)
);
GO

IF OBJECT_ID(N'dbo.cl_party_info', N'U') IS NULL
CREATE TABLE dbo.cl_party_info
(
    id            INT NOT NULL CONSTRAINT PK_cl_party_info PRIMARY KEY,
    dn_type       INT NULL,
    dn            NVARCHAR(50)  NULL,
    caller_number NVARCHAR(100) NULL,
    display_name  NVARCHAR(255) NULL,
    dn_class      INT NOT NULL CONSTRAINT DF_cl_party_info_dn_class DEFAULT (0),
    firstlastname NVARCHAR(255) NULL,
    did_number    NVARCHAR(100) NULL,
    crm_contact   NVARCHAR(255) NULL
);
GO

IF OBJECT_ID(N'dbo.cl_participants', N'U') IS NULL
CREATE TABLE dbo.cl_participants
(
    id               INT NOT NULL CONSTRAINT PK_cl_participants PRIMARY KEY,
    call_id          INT NOT NULL,
    info_id          INT NOT NULL,
    role             INT NULL,
    is_inbound       BIT NULL,
    end_status       INT NOT NULL CONSTRAINT DF_cl_participants_end_status DEFAULT (0),
    forward_reason   INT NULL,
    failure_reason   INT NULL,
    start_time       DATETIME NULL,
    answer_time      DATETIME NULL,
    end_time         DATETIME NULL,
    billing_code     NVARCHAR(100) NULL,
    billing_ratename NVARCHAR(100) NULL,
    billing_rate     DECIMAL(18,4) NULL,
    billing_cost     DECIMAL(18,4) NULL,
    billing_duration TIME(7) NULL,
    recording_url    NVARCHAR(500) NULL,
    billing_group    NVARCHAR(100) NULL
);
GO

------------------------------------------------------------------------------------------------------------------
-- Seed rows
------------------------------------------------------------------------------------------------------------------

IF NOT EXISTS (SELECT 1 FROM dbo.settings WHERE SettingID = N'TimerIntervalSeconds')
    INSERT INTO dbo.settings (SettingID, SettingValue) VALUES (N'TimerIntervalSeconds', N'30');

IF NOT EXISTS (SELECT 1 FROM dbo.users WHERE dn = N'100') INSERT INTO dbo.users (dn, display_name) VALUES (N'100', N'Anna Berger');
IF NOT EXISTS (SELECT 1 FROM dbo.users WHERE dn = N'101') INSERT INTO dbo.users (dn, display_name) VALUES (N'101', N'Bruno Keller');
IF NOT EXISTS (SELECT 1 FROM dbo.users WHERE dn = N'102') INSERT INTO dbo.users (dn, display_name) VALUES (N'102', N'Clara Novak');
IF NOT EXISTS (SELECT 1 FROM dbo.users WHERE dn = N'103') INSERT INTO dbo.users (dn, display_name) VALUES (N'103', N'David Moreau');
IF NOT EXISTS (SELECT 1 FROM dbo.users WHERE dn = N'104') INSERT INTO dbo.users (dn, display_name) VALUES (N'104', N'Elena Rossi');
IF NOT EXISTS (SELECT 1 FROM dbo.users WHERE dn = N'105') INSERT INTO dbo.users (dn, display_name) VALUES (N'105', N'Farid Haddad');

IF NOT EXISTS (SELECT 1 FROM dbo.queues WHERE dn = N'800') INSERT INTO dbo.queues (dn, display_name) VALUES (N'800', N'Sales Queue');
IF NOT EXISTS (SELECT 1 FROM dbo.queues WHERE dn = N'801') INSERT INTO dbo.queues (dn, display_name) VALUES (N'801', N'Support Queue');
GO

------------------------------------------------------------------------------------------------------------------
-- Views
------------------------------------------------------------------------------------------------------------------

CREATE OR ALTER VIEW dbo.users_view
AS
SELECT u.dn, u.display_name
FROM dbo.users u;
GO

CREATE OR ALTER VIEW dbo.queue_view
AS
SELECT q.dn, q.display_name
FROM dbo.queues q;
GO

-- Queue calls with the figures the reports use:
--   wait_seconds = time in the queue (ts_waiting) in seconds, ring_time = time the agents were rung (ts_polling),
--   talk_seconds = time with an agent (ts_servicing) in seconds, is_answered = an agent took the call,
--   is_callback = the caller left a callback number.
CREATE OR ALTER VIEW dbo.callcent_queuecalls_view
AS
SELECT
    qc.idcallcent_queuecalls,
    qc.q_num,
    qc.time_start,
    qc.time_end,
    qc.ts_waiting,
    qc.ts_polling,
    qc.ts_servicing,
    CAST(DATEDIFF(SECOND, CAST('00:00:00' AS TIME(7)), ISNULL(qc.ts_waiting, CAST('00:00:00' AS TIME(7)))) AS DECIMAL(10,2)) AS wait_seconds,
    qc.ts_polling AS ring_time,
    DATEDIFF(SECOND, CAST('00:00:00' AS TIME(7)), ISNULL(qc.ts_servicing, CAST('00:00:00' AS TIME(7)))) AS talk_seconds,
    qc.reason_noanswercode,
    qc.reason_failcode,
    qc.call_history_id,
    qc.from_userpart,
    qc.from_displayname,
    qc.to_dn,
    qc.cb_num,
    CASE WHEN qc.ts_servicing IS NOT NULL AND qc.ts_servicing > CAST('00:00:00' AS TIME(7)) THEN 1 ELSE 0 END AS is_answered,
    CASE WHEN qc.cb_num IS NOT NULL AND qc.cb_num <> N'' THEN 1 ELSE 0 END AS is_callback,
    qc.cdr_participant_id
FROM dbo.callcent_queuecalls qc;
GO

------------------------------------------------------------------------------------------------------------------
-- Extension statistics from the CDR (cdroutput)
------------------------------------------------------------------------------------------------------------------

-- The worker of sp_rpt_extension_statistics_cdr_today/_week/_month. @period: 'today', 'week' (since Monday) or
-- 'month', counted from local midnight in @TimeZone (a sys.time_zone_info name) up to now.
-- One row per extension of users_view:
--   inbound  = segments whose destination is the extension, outbound = segments whose source is the extension;
--   answered = cdr_answered_at set and talk time (answer .. end, seconds) >= @MinCallDuration;
--   unanswered = never answered; attempts = all outbound segments (no duration filter);
--   @call_area = 2 leaves out internal calls (the other party is an extension too), 0 counts them;
--   @Shift = 1 with @StartTime/@EndTime counts only segments started inside that local time window
--   (a window that ends before it starts runs over midnight);
--   @ExcludePlayFile = 1 leaves out segments to a play-file destination (dn or entity type 'play_file').
-- @WithAttempts = 1 adds the 9th column outbound_attempts_count (only the _today caller's table has it).
CREATE OR ALTER PROCEDURE dbo.rpt_extension_statistics_cdr_period
    @period          NVARCHAR(10),
    @TimeZone        NVARCHAR(100) = N'UTC',
    @ExcludePlayFile BIT = 0,
    @Shift           BIT = 0,
    @StartTime       TIME = NULL,
    @EndTime         TIME = NULL,
    @call_area       INT = 0,
    @MinCallDuration INT = 0,
    @WithAttempts    BIT = 0
AS
BEGIN
    SET NOCOUNT ON;

    IF @TimeZone IS NULL OR @TimeZone = N''
        SET @TimeZone = N'UTC';
    IF @MinCallDuration IS NULL
        SET @MinCallDuration = 0;

    DECLARE @today DATE = CAST(SYSDATETIMEOFFSET() AT TIME ZONE @TimeZone AS DATE);
    DECLARE @from_date DATE = @today;
    IF @period = N'week'
        SET @from_date = DATEADD(DAY, -(DATEDIFF(DAY, CAST('19000101' AS DATE), @today) % 7), @today);  -- 1900-01-01 was a Monday
    IF @period = N'month'
        SET @from_date = DATEADD(DAY, 1 - DAY(@today), @today);
    DECLARE @from_utc DATETIMEOFFSET = (CAST(@from_date AS DATETIME2) AT TIME ZONE @TimeZone) AT TIME ZONE 'UTC';

    CREATE TABLE #seg
    (
        source_dn_number        NVARCHAR(50) COLLATE DATABASE_DEFAULT,
        destination_dn_number   NVARCHAR(50) COLLATE DATABASE_DEFAULT,
        source_entity_type      NVARCHAR(50) COLLATE DATABASE_DEFAULT,
        destination_entity_type NVARCHAR(50) COLLATE DATABASE_DEFAULT,
        answered                INT,
        talk_seconds            FLOAT
    );

    INSERT INTO #seg (source_dn_number, destination_dn_number, source_entity_type, destination_entity_type, answered, talk_seconds)
    SELECT
        c.source_dn_number,
        c.destination_dn_number,
        c.source_entity_type,
        c.destination_entity_type,
        CASE WHEN c.cdr_answered_at IS NOT NULL THEN 1 ELSE 0 END,
        CASE WHEN c.cdr_answered_at IS NOT NULL AND c.cdr_ended_at IS NOT NULL
             THEN CAST(DATEDIFF(SECOND, c.cdr_answered_at, c.cdr_ended_at) AS FLOAT) ELSE 0 END
    FROM dbo.cdroutput c
    WHERE c.cdr_started_at >= @from_utc
      AND (ISNULL(@ExcludePlayFile, 0) = 0
           OR (ISNULL(c.destination_dn_type, N'') <> N'play_file' AND ISNULL(c.destination_entity_type, N'') <> N'play_file'))
      AND (ISNULL(@Shift, 0) = 0 OR @StartTime IS NULL OR @EndTime IS NULL
           OR (@StartTime <= @EndTime
               AND CAST(c.cdr_started_at AT TIME ZONE @TimeZone AS TIME) >= @StartTime
               AND CAST(c.cdr_started_at AT TIME ZONE @TimeZone AS TIME) <= @EndTime)
           OR (@StartTime > @EndTime
               AND (CAST(c.cdr_started_at AT TIME ZONE @TimeZone AS TIME) >= @StartTime
                    OR CAST(c.cdr_started_at AT TIME ZONE @TimeZone AS TIME) <= @EndTime)));

    CREATE TABLE #leg
    (
        dn           NVARCHAR(50) COLLATE DATABASE_DEFAULT,
        is_inbound   INT,
        answered     INT,
        talk_seconds FLOAT
    );

    -- Inbound: the extension is the destination.
    INSERT INTO #leg (dn, is_inbound, answered, talk_seconds)
    SELECT s.destination_dn_number, 1, s.answered, s.talk_seconds
    FROM #seg s
    INNER JOIN dbo.users_view d ON d.dn = s.destination_dn_number
    LEFT JOIN dbo.users_view o ON o.dn = s.source_dn_number
    WHERE ISNULL(s.destination_entity_type, N'extension') = N'extension'
      AND (@call_area <> 2 OR o.dn IS NULL);

    -- Outbound: the extension is the source.
    INSERT INTO #leg (dn, is_inbound, answered, talk_seconds)
    SELECT s.source_dn_number, 0, s.answered, s.talk_seconds
    FROM #seg s
    INNER JOIN dbo.users_view o ON o.dn = s.source_dn_number
    LEFT JOIN dbo.users_view d ON d.dn = s.destination_dn_number
    WHERE ISNULL(s.source_entity_type, N'extension') = N'extension'
      AND ISNULL(s.destination_dn_number, N'') <> s.source_dn_number
      AND (@call_area <> 2 OR d.dn IS NULL);

    SELECT
        u.dn,
        u.display_name,
        ISNULL(SUM(CASE WHEN l.is_inbound = 1 AND l.answered = 1 AND l.talk_seconds >= @MinCallDuration THEN 1 ELSE 0 END), 0) AS inbound_answered_count,
        ISNULL(SUM(CASE WHEN l.is_inbound = 1 AND l.answered = 1 AND l.talk_seconds >= @MinCallDuration THEN l.talk_seconds ELSE 0 END), 0) AS inbound_answered_talking_dur,
        ISNULL(SUM(CASE WHEN l.is_inbound = 1 AND l.answered = 0 THEN 1 ELSE 0 END), 0) AS inbound_unanswered_count,
        ISNULL(SUM(CASE WHEN l.is_inbound = 0 AND l.answered = 1 AND l.talk_seconds >= @MinCallDuration THEN 1 ELSE 0 END), 0) AS outbound_answered_count,
        ISNULL(SUM(CASE WHEN l.is_inbound = 0 AND l.answered = 1 AND l.talk_seconds >= @MinCallDuration THEN l.talk_seconds ELSE 0 END), 0) AS outbound_answered_talking_dur,
        ISNULL(SUM(CASE WHEN l.is_inbound = 0 AND l.answered = 0 THEN 1 ELSE 0 END), 0) AS outbound_unanswered_count,
        ISNULL(SUM(CASE WHEN l.is_inbound = 0 THEN 1 ELSE 0 END), 0) AS outbound_attempts_count
    INTO #result
    FROM dbo.users_view u
    LEFT JOIN #leg l ON l.dn = u.dn
    GROUP BY u.dn, u.display_name;

    IF @WithAttempts = 1
        SELECT dn, display_name, inbound_answered_count, inbound_answered_talking_dur, inbound_unanswered_count,
               outbound_answered_count, outbound_answered_talking_dur, outbound_unanswered_count, outbound_attempts_count
        FROM #result
        ORDER BY dn;
    ELSE
        SELECT dn, display_name, inbound_answered_count, inbound_answered_talking_dur, inbound_unanswered_count,
               outbound_answered_count, outbound_answered_talking_dur, outbound_unanswered_count
        FROM #result
        ORDER BY dn;
END
GO

-- Called positionally: @TimeZone, @ExcludePlayFile, @Shift, @StartTime, @EndTime, @call_area, @MinCallDuration.
-- 9 columns (#cdr_today): dn, display_name, inbound_answered_count, inbound_answered_talking_dur,
-- inbound_unanswered_count, outbound_answered_count, outbound_answered_talking_dur, outbound_unanswered_count,
-- outbound_attempts_count.
CREATE OR ALTER PROCEDURE dbo.sp_rpt_extension_statistics_cdr_today
    @TimeZone        NVARCHAR(100) = N'UTC',
    @ExcludePlayFile BIT = 0,
    @Shift           BIT = 0,
    @StartTime       TIME = NULL,
    @EndTime         TIME = NULL,
    @call_area       INT = 0,
    @MinCallDuration INT = 0
AS
BEGIN
    SET NOCOUNT ON;
    EXEC dbo.rpt_extension_statistics_cdr_period N'today', @TimeZone, @ExcludePlayFile, @Shift, @StartTime, @EndTime, @call_area, @MinCallDuration, 1;
END
GO

-- As _today, since Monday; 8 columns (#cdr_week, without outbound_attempts_count).
CREATE OR ALTER PROCEDURE dbo.sp_rpt_extension_statistics_cdr_week
    @TimeZone        NVARCHAR(100) = N'UTC',
    @ExcludePlayFile BIT = 0,
    @Shift           BIT = 0,
    @StartTime       TIME = NULL,
    @EndTime         TIME = NULL,
    @call_area       INT = 0,
    @MinCallDuration INT = 0
AS
BEGIN
    SET NOCOUNT ON;
    EXEC dbo.rpt_extension_statistics_cdr_period N'week', @TimeZone, @ExcludePlayFile, @Shift, @StartTime, @EndTime, @call_area, @MinCallDuration, 0;
END
GO

-- As _today, since the 1st of the month; 8 columns (#cdr_month).
CREATE OR ALTER PROCEDURE dbo.sp_rpt_extension_statistics_cdr_month
    @TimeZone        NVARCHAR(100) = N'UTC',
    @ExcludePlayFile BIT = 0,
    @Shift           BIT = 0,
    @StartTime       TIME = NULL,
    @EndTime         TIME = NULL,
    @call_area       INT = 0,
    @MinCallDuration INT = 0
AS
BEGIN
    SET NOCOUNT ON;
    EXEC dbo.rpt_extension_statistics_cdr_period N'month', @TimeZone, @ExcludePlayFile, @Shift, @StartTime, @EndTime, @call_area, @MinCallDuration, 0;
END
GO

------------------------------------------------------------------------------------------------------------------
-- Extension statistics from the older call log (cl_*)
------------------------------------------------------------------------------------------------------------------

-- The worker of sp_cl_get_extension_statistics_today/_week/_month: the same 8 columns as the CDR statistics,
-- from the participants that are extensions (cl_party_info.dn_type = 0) of calls started in @period (local
-- midnight in @TimeZone, as above). Inbound/outbound = cl_participants.is_inbound, answered = answer_time set,
-- talk time = answer .. end in seconds.
CREATE OR ALTER PROCEDURE dbo.cl_get_extension_statistics_period
    @period   NVARCHAR(10),
    @TimeZone NVARCHAR(100) = N'UTC'
AS
BEGIN
    SET NOCOUNT ON;

    IF @TimeZone IS NULL OR @TimeZone = N''
        SET @TimeZone = N'UTC';

    DECLARE @today DATE = CAST(SYSDATETIMEOFFSET() AT TIME ZONE @TimeZone AS DATE);
    DECLARE @from_date DATE = @today;
    IF @period = N'week'
        SET @from_date = DATEADD(DAY, -(DATEDIFF(DAY, CAST('19000101' AS DATE), @today) % 7), @today);
    IF @period = N'month'
        SET @from_date = DATEADD(DAY, 1 - DAY(@today), @today);
    DECLARE @from_utc DATETIME = CAST((CAST(@from_date AS DATETIME2) AT TIME ZONE @TimeZone) AT TIME ZONE 'UTC' AS DATETIME);

    SELECT
        i.dn,
        MAX(ISNULL(u.display_name, i.display_name)) AS display_name,
        SUM(CASE WHEN p.is_inbound = 1 AND p.answer_time IS NOT NULL THEN 1 ELSE 0 END) AS inbound_answered_count,
        SUM(CASE WHEN p.is_inbound = 1 AND p.answer_time IS NOT NULL AND p.end_time IS NOT NULL
                 THEN CAST(DATEDIFF(SECOND, p.answer_time, p.end_time) AS FLOAT) ELSE 0 END) AS inbound_answered_talking_dur,
        SUM(CASE WHEN p.is_inbound = 1 AND p.answer_time IS NULL THEN 1 ELSE 0 END) AS inbound_unanswered_count,
        SUM(CASE WHEN ISNULL(p.is_inbound, 0) = 0 AND p.answer_time IS NOT NULL THEN 1 ELSE 0 END) AS outbound_answered_count,
        SUM(CASE WHEN ISNULL(p.is_inbound, 0) = 0 AND p.answer_time IS NOT NULL AND p.end_time IS NOT NULL
                 THEN CAST(DATEDIFF(SECOND, p.answer_time, p.end_time) AS FLOAT) ELSE 0 END) AS outbound_answered_talking_dur,
        SUM(CASE WHEN ISNULL(p.is_inbound, 0) = 0 AND p.answer_time IS NULL THEN 1 ELSE 0 END) AS outbound_unanswered_count
    FROM dbo.cl_participants p
    INNER JOIN dbo.cl_party_info i ON i.id = p.info_id
    INNER JOIN dbo.cl_calls k ON k.id = p.call_id
    LEFT JOIN dbo.users_view u ON u.dn = i.dn
    WHERE i.dn_type = 0
      AND k.start_time >= @from_utc
    GROUP BY i.dn
    ORDER BY i.dn;
END
GO

-- Called with @TimeZone only; 8 columns (#cl_today / #cl_week / #cl_month).
CREATE OR ALTER PROCEDURE dbo.sp_cl_get_extension_statistics_today
    @TimeZone NVARCHAR(100) = N'UTC'
AS
BEGIN
    SET NOCOUNT ON;
    EXEC dbo.cl_get_extension_statistics_period N'today', @TimeZone;
END
GO

CREATE OR ALTER PROCEDURE dbo.sp_cl_get_extension_statistics_week
    @TimeZone NVARCHAR(100) = N'UTC'
AS
BEGIN
    SET NOCOUNT ON;
    EXEC dbo.cl_get_extension_statistics_period N'week', @TimeZone;
END
GO

CREATE OR ALTER PROCEDURE dbo.sp_cl_get_extension_statistics_month
    @TimeZone NVARCHAR(100) = N'UTC'
AS
BEGIN
    SET NOCOUNT ON;
    EXEC dbo.cl_get_extension_statistics_period N'month', @TimeZone;
END
GO

------------------------------------------------------------------------------------------------------------------
-- Queue statistics
------------------------------------------------------------------------------------------------------------------

-- Today's statistics per queue of queue_view (local midnight in @report_timezone up to now), from
-- callcent_queuecalls_view. Calls that were neither answered nor called back and waited less than
-- @exclude_dropped_before_seconds are left out. answered_percent = answered / total, answered_within_sla =
-- answered with wait_seconds <= @sla_seconds, answered_within_sla_percent = that / answered; times as time(7)
-- (capped at 23:59:59). 14 columns in the order of the caller's #QueueStats:
-- queue_dn, queue_display_name, total_calls, abandoned_calls, answered_calls, answered_percent, serviced_callbacks,
-- answered_within_sla, answered_within_sla_percent, total_talking, mean_talking_time, avg_wait_time,
-- avg_wait_answered_only, longest_wait_time.
CREATE OR ALTER PROCEDURE dbo.sp_queue_stats
    @sla_seconds                    INT = 20,
    @report_timezone                VARCHAR(100) = 'UTC',
    @exclude_dropped_before_seconds INT = 0
AS
BEGIN
    SET NOCOUNT ON;

    IF @report_timezone IS NULL OR @report_timezone = ''
        SET @report_timezone = 'UTC';
    IF @sla_seconds IS NULL
        SET @sla_seconds = 0;
    IF @exclude_dropped_before_seconds IS NULL
        SET @exclude_dropped_before_seconds = 0;

    DECLARE @today DATE = CAST(SYSDATETIMEOFFSET() AT TIME ZONE @report_timezone AS DATE);
    DECLARE @from_utc DATETIMEOFFSET = (CAST(@today AS DATETIME2) AT TIME ZONE @report_timezone) AT TIME ZONE 'UTC';

    CREATE TABLE #agg
    (
        q_num              NVARCHAR(50) COLLATE DATABASE_DEFAULT,
        total_calls        BIGINT,
        abandoned_calls    BIGINT,
        answered_calls     BIGINT,
        serviced_callbacks BIGINT,
        answered_in_sla    BIGINT,
        talk_total         INT,
        talk_avg           INT,
        wait_avg           INT,
        wait_avg_answered  INT,
        wait_max           INT
    );

    INSERT INTO #agg
    SELECT
        v.q_num,
        COUNT(*),
        SUM(CASE WHEN v.is_answered = 0 AND v.is_callback = 0 THEN 1 ELSE 0 END),
        SUM(CASE WHEN v.is_answered = 1 THEN 1 ELSE 0 END),
        SUM(CASE WHEN v.is_callback = 1 THEN 1 ELSE 0 END),
        SUM(CASE WHEN v.is_answered = 1 AND v.wait_seconds <= @sla_seconds THEN 1 ELSE 0 END),
        SUM(CASE WHEN v.is_answered = 1 THEN v.talk_seconds ELSE 0 END),
        AVG(CASE WHEN v.is_answered = 1 THEN v.talk_seconds END),
        CAST(ROUND(AVG(v.wait_seconds), 0) AS INT),
        CAST(ROUND(AVG(CASE WHEN v.is_answered = 1 THEN v.wait_seconds END), 0) AS INT),
        CAST(ROUND(MAX(v.wait_seconds), 0) AS INT)
    FROM dbo.callcent_queuecalls_view v
    WHERE v.time_start >= @from_utc
      AND NOT (v.is_answered = 0 AND v.is_callback = 0 AND v.wait_seconds < @exclude_dropped_before_seconds)
    GROUP BY v.q_num;

    SELECT
        CAST(q.dn AS BIGINT) AS queue_dn,
        CAST(q.display_name AS NVARCHAR(150)) AS queue_display_name,
        ISNULL(a.total_calls, 0) AS total_calls,
        ISNULL(a.abandoned_calls, 0) AS abandoned_calls,
        ISNULL(a.answered_calls, 0) AS answered_calls,
        CAST(CASE WHEN ISNULL(a.total_calls, 0) > 0 THEN a.answered_calls * 100.0 / a.total_calls ELSE 0 END AS DECIMAL(5,2)) AS answered_percent,
        ISNULL(a.serviced_callbacks, 0) AS serviced_callbacks,
        ISNULL(a.answered_in_sla, 0) AS answered_within_sla,
        CAST(CASE WHEN ISNULL(a.answered_calls, 0) > 0 THEN a.answered_in_sla * 100.0 / a.answered_calls ELSE 0 END AS DECIMAL(5,2)) AS answered_within_sla_percent,
        CAST(DATEADD(SECOND, CASE WHEN ISNULL(a.talk_total, 0) > 86399 THEN 86399 ELSE ISNULL(a.talk_total, 0) END, CAST('00:00:00' AS TIME(7))) AS TIME(7)) AS total_talking,
        CAST(DATEADD(SECOND, CASE WHEN ISNULL(a.talk_avg, 0) > 86399 THEN 86399 ELSE ISNULL(a.talk_avg, 0) END, CAST('00:00:00' AS TIME(7))) AS TIME(7)) AS mean_talking_time,
        CAST(DATEADD(SECOND, CASE WHEN ISNULL(a.wait_avg, 0) > 86399 THEN 86399 ELSE ISNULL(a.wait_avg, 0) END, CAST('00:00:00' AS TIME(7))) AS TIME(7)) AS avg_wait_time,
        CAST(DATEADD(SECOND, CASE WHEN ISNULL(a.wait_avg_answered, 0) > 86399 THEN 86399 ELSE ISNULL(a.wait_avg_answered, 0) END, CAST('00:00:00' AS TIME(7))) AS TIME(7)) AS avg_wait_answered_only,
        CAST(DATEADD(SECOND, CASE WHEN ISNULL(a.wait_max, 0) > 86399 THEN 86399 ELSE ISNULL(a.wait_max, 0) END, CAST('00:00:00' AS TIME(7))) AS TIME(7)) AS longest_wait_time
    FROM dbo.queue_view q
    LEFT JOIN #agg a ON a.q_num = q.dn
    WHERE ISNUMERIC(q.dn) = 1
    ORDER BY q.dn;
END
GO

/*
 * Checks the wallboard's database jobs by calling the program's own DataAccess and DbAccess
 * against the database the StandIns fixture points at. Results are read back with plain SQL or
 * with the same classes. Tests that need the report and statistics procedures go through
 * StartedServices, which runs ServerWallBoardRelay.SetupRelay first; the others only take fresh
 * services from the fixture. Most tests clear or upsert the rows they touch before writing, and
 * they mostly use group ids, extensions, queue numbers and call ids of their own, so reruns and
 * other tests in the shared database do not change their counts.
 */
using System.Reflection;
using _BRIVOLIA_Competitive_Wallboard.Data;
using _BRIVOLIA_Competitive_Wallboard.Models;
using _BRIVOLIA_Competitive_Wallboard.Hubs;
using _BRIVOLIA_Competitive_Wallboard.Services;
using _BRIVOLIA_Competitive_Wallboard.Settings;
using Microsoft.Data.SqlClient;
using Xunit;

namespace BRIVOLIACompetitiveWallboard.Tests
{
    /// <summary>The wallboard's database jobs, through the program's own DataAccess/DbAccess against the SQL Server stand-in.</summary>
    [Collection("stand-ins")]
    public class DatabaseTests
    {
        private readonly StandIns standIns;

        public DatabaseTests(StandIns standIns) => this.standIns = standIns;

        /// <summary>The program's start creates the report and statistics procedures after its database check.</summary>
        private (UserSettings settings, DataAccess dataAccess, DbAccess dbAccess) StartedServices()
        {
            var services = standIns.NewServices();
            // The relay is built with null as its first argument; only SetupRelay is used, and the
            // services it ran on are returned to the test.
            var relay = new ServerWallBoardRelay(null, new WallboardServiceLibrary(services.settings, services.dataAccess, services.dbAccess), services.dbAccess);
            Assert.True(relay.SetupRelay());
            return services;
        }

        [Fact]
        public async Task RolePreferencesAreInsertedUpdatedAndReset()
        {
            var (_, dataAccess, _) = standIns.NewServices();
            // Removing the role first makes InsertRoleIfNotExist take its insert path, so the
            // values read back are a new role's defaults.
            await standIns.ExecuteAsync("DELETE FROM role_preferences WHERE roleName = 'receptionists'");

            await dataAccess.InsertRoleIfNotExist("receptionists");
            var inserted = (await dataAccess.GetRolePreference("receptionists")).Single();
            inserted.settings = true;
            await dataAccess.UpdateRolePreference(inserted);
            var updated = (await dataAccess.GetRolePreference("receptionists")).Single();
            await dataAccess.ResetRoleToDefaultPermissions("receptionists");
            var reset = (await dataAccess.GetRolePreference("receptionists")).Single();

            // A new role is expected to have wallboard and queues on; the update turns settings
            // on, and the reset turns it back off while leaving wallboard on.
            Assert.True(inserted.wallboard && inserted.queues);
            Assert.True(updated.settings);
            Assert.False(reset.settings);
            Assert.True(reset.wallboard);
        }

        [Fact]
        public async Task AgentQuotasAndNameReachTheAgentGrid()
        {
            var (_, dataAccess, _) = standIns.NewServices();
            // Group 90 must exist before the agent is placed in it; the quotas go in as the
            // strings "5" and "25" and are expected back as the ints 5 and 25.
            await dataAccess.InsertGroupData("Quota Team", 90);
            await dataAccess.InsertAgentInfo("900", "Old Name", "Available", "#ffffff", 90, "Quota Team");

            await dataAccess.UpdateQuotaDay("900", "5", "Quota Team");
            await dataAccess.UpdateQuotaWeek("900", "25", "Quota Team");
            await dataAccess.UpdateAgentName("900", "New Name");

            // GetAllAgentData returns the agents of the whole group, so Single picks extension 900
            // out of that list.
            var agent = (await dataAccess.GetAllAgentData("Quota Team")).Single(a => a.Extension == "900");
            Assert.Equal(5, agent.QuotaDay);
            Assert.Equal(25, agent.QuotaWeek);
            Assert.Equal("New Name", agent.AgentName);
        }

        [Fact]
        public async Task DepartmentGroupsAreAddedRenamedAndDeleted()
        {
            var (_, dataAccess, _) = standIns.NewServices();

            // Group id 91 is first named Billing; after UpdateAgentStatusData("Accounts", 91) the
            // list is expected to hold Accounts and no longer Billing, so that call renames the
            // group by id.
            await dataAccess.InsertGroupData("Billing", 91);
            bool added = (await dataAccess.GetGroupsList()).Contains("Billing");
            await dataAccess.UpdateAgentStatusData("Accounts", 91);
            var renamed = await dataAccess.GetGroupsList();
            // DeleteGroupData is called without await, so the row count for id 91 is read through
            // WaitForValueAsync with "0" as the target instead of straight after the call.
            dataAccess.DeleteGroupData(91);
            string left = await standIns.WaitForValueAsync("SELECT COUNT(*) FROM ExtensionGroup WHERE Id = 91", "0");

            Assert.True(added);
            Assert.Contains("Accounts", renamed);
            Assert.DoesNotContain("Billing", renamed);
            Assert.Equal("0", left);
        }

        [Fact]
        public async Task WallboardRowsComeSortedAsTheSettingsSay()
        {
            var (_, dataAccess, _) = standIns.NewServices();
            await dataAccess.InsertGroupData("Sort Team", 92);
            // Two active agents in group 92: 910 (Zoe Sort) with 7 outbound calls today and 911
            // (Adam Sort) with 2, so sorting by calls and sorting by name put them in opposite
            // orders.
            await standIns.ExecuteAsync(@"
DELETE FROM CallLogSummary WHERE Extension IN ('910','911'); DELETE FROM Agent WHERE Extension IN ('910','911');
DELETE FROM AgentStatus WHERE Extension IN ('910','911');
INSERT INTO Agent (Extension, AgentName, Photo, Presence) VALUES ('910', 'Zoe Sort', '', 'Available'), ('911', 'Adam Sort', '', 'Available');
INSERT INTO AgentStatus (Extension, GroupName, GroupId, Active) VALUES ('910', 'Sort Team', 92, 1), ('911', 'Sort Team', 92, 1);
INSERT INTO CallLogSummary (Extension, PhoneStatus, PresenceStatus, OutboundCallsDay) VALUES ('910', 'Available', 'Available', 7), ('911', 'Available', 'Available', 2);");

            // Calls the GetCallLogSummary procedure directly, with range Day and order Outbound
            // fixed and only the three sort parameters varied, and returns the extensions in the
            // order the rows come back.
            async Task<List<string>> Rows(string sortBy, string sortByAgent, string sortOrderType)
            {
                using var connection = new SqlConnection(standIns.ConnectionString);
                await connection.OpenAsync();
                using var command = new SqlCommand("GetCallLogSummary", connection) { CommandType = System.Data.CommandType.StoredProcedure };
                command.Parameters.AddWithValue("@Group", "Sort Team");
                command.Parameters.AddWithValue("@SortBy", sortBy);
                command.Parameters.AddWithValue("@SortByAgent", sortByAgent);
                command.Parameters.AddWithValue("@SortByRange", "Day");
                command.Parameters.AddWithValue("@SortOrder", "Outbound");
                command.Parameters.AddWithValue("@SortOrderType", sortOrderType);
                using var reader = await command.ExecuteReaderAsync();
                var extensions = new List<string>();
                while (await reader.ReadAsync())
                    extensions.Add(reader["Extension"].ToString()!);
                return extensions;
            }

            // By day calls, 7 > 2 gives 910, 911 descending and 911, 910 ascending; by agent name,
            // Adam before Zoe gives 911, 910; by extension, 910 before 911.
            Assert.Equal(new[] { "910", "911" }, await Rows("Day Calls", "", "DESC"));
            Assert.Equal(new[] { "911", "910" }, await Rows("Day Calls", "", "ASC"));
            Assert.Equal(new[] { "911", "910" }, await Rows("Agent", "Agent Name", "ASC"));
            Assert.Equal(new[] { "910", "911" }, await Rows("Agent", "Extension", "ASC"));
        }

        [Fact]
        public async Task StatisticsProcedureTurnsExporterRowsIntoDayWeekMonthCounts()
        {
            // Uses StartedServices so SetupRelay has run before the statistics refresh; extension
            // 104 gets its CallLogSummary row first.
            var (_, dataAccess, dbAccess) = StartedServices();
            using (var connection = new SqlConnection(standIns.ConnectionString))
            {
                await connection.OpenAsync();
                await dataAccess.InsertCallLogSummary(connection, "104", "Available");
            }
            // Three calls for 104 within the last two minutes: an answered outbound call, an
            // unanswered outbound call (cdr_answered_at is NULL) and an answered inbound call.
            await standIns.ExecuteAsync(@"
DELETE FROM [Exporter].dbo.cdroutput WHERE source_dn_number = '104' OR destination_dn_number = '104';
INSERT INTO [Exporter].dbo.cdroutput (cdr_id, call_history_id, source_dn_number, source_entity_type, destination_dn_number, destination_entity_type, destination_participant_phone_number, cdr_started_at, cdr_answered_at, cdr_ended_at)
VALUES (NEWID(), NEWID(), '104', 'extension', '+4930111222', 'external_line', '+4930111222', DATEADD(SECOND, -120, SYSDATETIMEOFFSET()), DATEADD(SECOND, -90, SYSDATETIMEOFFSET()), SYSDATETIMEOFFSET()),
       (NEWID(), NEWID(), '104', 'extension', '+4930333444', 'external_line', '+4930333444', DATEADD(SECOND, -60, SYSDATETIMEOFFSET()), NULL, SYSDATETIMEOFFSET()),
       (NEWID(), NEWID(), '+4930555666', 'external_line', '104', 'extension', NULL, DATEADD(SECOND, -50, SYSDATETIMEOFFSET()), DATEADD(SECOND, -40, SYSDATETIMEOFFSET()), SYSDATETIMEOFFSET());");

            await dbAccess.UpdateCallLogSummary("UTC", "False", false, "00:00:00", "23:59:59", false, "0");

            var row = (await standIns.QueryAsync("SELECT * FROM CallLogSummary WHERE Extension = '104'")).Single();
            // Only the answered outbound call counts in the day, week and month figures; both
            // outbound calls count as attempts (2), and the inbound call gives InboundCallsDay 1.
            Assert.Equal(1, row["OutboundCallsDay"]);
            Assert.Equal(1, row["OutboundCallsWeek"]);
            Assert.Equal(1, row["OutboundCallsMonth"]);
            Assert.Equal(1, row["InboundCallsDay"]);
            Assert.Equal(2, row["OutboundCallAttempts"]);
        }

        [Fact]
        public async Task QueueSummaryCountsTheQueueCallsAndTheLiveAgents()
        {
            var (_, dataAccess, dbAccess) = StartedServices();
            // Queue 809 gets one answered call (to_dn 100, reason 0) and one with no to_dn, reason
            // 3 and zero servicing time; its earlier queue calls and agent rows are deleted first.
            await standIns.ExecuteAsync(@"
DELETE FROM [Exporter].dbo.callcent_queuecalls WHERE q_num = '809';
IF NOT EXISTS (SELECT 1 FROM [Exporter].dbo.queues WHERE dn = '809') INSERT INTO [Exporter].dbo.queues (dn, display_name) VALUES ('809', 'Test Queue');
DELETE FROM QueueAgents WHERE QueueNum = '809';
INSERT INTO [Exporter].dbo.callcent_queuecalls (q_num, time_start, time_end, ts_waiting, ts_servicing, call_history_id, from_userpart, to_dn, reason_noanswercode)
VALUES ('809', DATEADD(MINUTE, -10, SYSDATETIMEOFFSET()), DATEADD(MINUTE, -8, SYSDATETIMEOFFSET()), '00:00:15', '00:01:45', 'q809-1', '+4930111', '100', 0),
       ('809', DATEADD(MINUTE, -6, SYSDATETIMEOFFSET()), DATEADD(MINUTE, -5, SYSDATETIMEOFFSET()), '00:01:00', '00:00:00', 'q809-2', '+4930222', NULL, 3);");
            // Agent 100 is added with the flag true and agent 101 with false; these calls are not
            // awaited, so the test waits until both QueueAgents rows exist.
            dataAccess.AddORUpdateQueueAgentInfo("100", "809", true, "Test Queue", 2, "Sales");
            dataAccess.AddORUpdateQueueAgentInfo("101", "809", false, "Test Queue", 2, "Sales");
            await standIns.WaitForValueAsync("SELECT COUNT(*) FROM QueueAgents WHERE QueueNum = '809'", "2");
            // Creates the summary row for 809 that UpdateQueueCallLogSummary then fills in.
            await dbAccess.InsertQueueCallLogSummary("809", "Test Queue");

            await dbAccess.UpdateQueueCallLogSummary(0, 0, "UTC");
            var summary = (await dbAccess.GetQueueCallLogSummary(new[] { new QueueDisplayInfo { QueueNumber = "809", QueueName = "Test Queue" } })).Single();

            // Expected: 2 calls, 1 answered and 1 abandoned, from the two queue rows; 2 agents, of
            // which 1 (the one added with true) counts as logged in.
            Assert.Equal(2, summary.TotalCalls);
            Assert.Equal(1, summary.AnsweredCalls);
            Assert.Equal(1, summary.AbandonedCalls);
            Assert.Equal(2, summary.TotalAgents);
            Assert.Equal(1, summary.LoggedInAgents);
        }

        [Fact]
        public async Task MidnightMoveTakesFinishedCallsIntoHistoryAndKeepsOpenOnes()
        {
            var (settings, dataAccess, dbAccess) = standIns.NewServices();
            // move-done has a CallEnd and a Duration while move-open has neither; both ids are
            // first removed from CallLog_Day and CallLog, so the lists below hold only this run's
            // rows.
            await standIns.ExecuteAsync(@"
DELETE FROM CallLog_Day WHERE CallId IN ('move-done','move-open'); DELETE FROM CallLog WHERE CallId IN ('move-done','move-open');
INSERT INTO CallLog_Day (Extension, CallId, RingTime, CallStart, CallEnd, Duration) VALUES
  ('100', 'move-done', DATEADD(MINUTE, -5, GETUTCDATE()), DATEADD(MINUTE, -4, GETUTCDATE()), DATEADD(MINUTE, -1, GETUTCDATE()), 180),
  ('100', 'move-open', DATEADD(MINUTE, -2, GETUTCDATE()), DATEADD(MINUTE, -1, GETUTCDATE()), NULL, NULL);");
            var library = new WallboardServiceLibrary(settings, dataAccess, dbAccess);

            // MoveDataAndTruncate is non-public, so it is looked up by reflection as an instance
            // method and its returned Task is awaited; GetMethod returns null if the name or
            // binding flags stop matching.
            await (Task)typeof(WallboardServiceLibrary).GetMethod("MoveDataAndTruncate", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(library, null)!;

            // The open call must remain in CallLog_Day only, and the finished call must be in
            // CallLog only.
            Assert.Equal(new object[] { "move-open" }, (await standIns.QueryAsync("SELECT CallId FROM CallLog_Day WHERE CallId LIKE 'move-%'")).Select(r => r["CallId"]));
            Assert.Equal(new object[] { "move-done" }, (await standIns.QueryAsync("SELECT CallId FROM CallLog WHERE CallId LIKE 'move-%'")).Select(r => r["CallId"]));
        }
    }
}

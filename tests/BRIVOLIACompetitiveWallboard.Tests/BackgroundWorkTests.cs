using _BRIVOLIA_Competitive_Wallboard.Data;
using _BRIVOLIA_Competitive_Wallboard.Hubs;
using _BRIVOLIA_Competitive_Wallboard.Services;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BRIVOLIACompetitiveWallboard.Tests
{
    /// <summary>The periodic work the service library's timers run: stuck-call cleanup and the shift/daily counter resets.</summary>
    [Collection("stand-ins")]
    public class BackgroundWorkTests
    {
        /// <summary>
        /// Shared fixture that xUnit hands to every class in the collection; it supplies fresh
        /// service objects, the connection string and the SQL helpers.
        /// </summary>
        private readonly StandIns standIns;

        public BackgroundWorkTests(StandIns standIns) => this.standIns = standIns;

        [Fact]
        public async Task StuckCallsAreClosedAndTheirAgentsFreedButLiveCallsStay()
        {
            // Only DataAccess is needed here; both methods under test take an already open
            // SqlConnection, so each call gets one in its own using block.
            var (_, dataAccess, _) = standIns.NewServices();
            // stuck-1 rang 30 minutes ago and live-1 2 minutes ago, both with no CallEnd;
            // extension 105 is forced to Connected so the later Available check shows a change
            // made by the calls under test.
            await standIns.ExecuteAsync(@"
DELETE FROM CallLog_Day WHERE CallId IN ('stuck-1', 'live-1');
INSERT INTO CallLog_Day (Extension, CallId, RingTime, CallStart) VALUES ('105', 'stuck-1', DATEADD(MINUTE, -30, GETUTCDATE()), DATEADD(MINUTE, -29, GETUTCDATE())),
                                                                      ('101', 'live-1', DATEADD(MINUTE, -2, GETUTCDATE()), DATEADD(MINUTE, -1, GETUTCDATE()));
IF NOT EXISTS (SELECT 1 FROM CallLogSummary WHERE Extension = '105') INSERT INTO CallLogSummary (Extension) VALUES ('105');
UPDATE CallLogSummary SET PhoneStatus = 'Connected' WHERE Extension = '105';");

            using (var connection = new SqlConnection(standIns.ConnectionString))
            {
                await connection.OpenAsync();
                await dataAccess.PurgeCallFromQueueAndSetAgentAvailable(connection, "'live-1'");
            }
            // Read between the two calls, so the first two assertions show the purge's effect
            // alone; ORDER BY CallId puts 'live-1' before 'stuck-1', so index 0 is live-1 and
            // index 1 is stuck-1.
            var afterPurge = await standIns.QueryAsync("SELECT CallId, CallEnd FROM CallLog_Day WHERE CallId IN ('stuck-1', 'live-1') ORDER BY CallId");
            using (var connection = new SqlConnection(standIns.ConnectionString))
            {
                await connection.OpenAsync();
                await dataAccess.ClearBadData(connection);
            }

            // After the purge, live-1 must still be open and stuck-1 must have a CallEnd.
            Assert.Equal(DBNull.Value, afterPurge[0]["CallEnd"]);
            Assert.NotEqual(DBNull.Value, afterPurge[1]["CallEnd"]);
            // Checked after both calls: extension 105 must be back to Available, and no open
            // live-1 row may remain.
            Assert.Equal("Available", (await standIns.QueryAsync("SELECT PhoneStatus FROM CallLogSummary WHERE Extension = '105'")).Single()["PhoneStatus"]);
            Assert.Equal(0, (await standIns.QueryAsync("SELECT CallId FROM CallLog_Day WHERE CallId = 'live-1' AND CallEnd IS NULL")).Count);
        }

        [Fact]
        public async Task CounterResetsClearTheirOwnPeriodOnly()
        {
            var (_, dataAccess, _) = standIns.NewServices();
            // fill runs again before every reset, so each one starts from the same 3/5/9 counters
            // instead of from the zeros the earlier resets left.
            const string fill = "IF NOT EXISTS (SELECT 1 FROM CallLogSummary WHERE Extension = '105') INSERT INTO CallLogSummary (Extension) VALUES ('105'); UPDATE CallLogSummary SET OutboundCallsDay = 3, OutboundCallsWeek = 5, OutboundCallsMonth = 9 WHERE Extension = '105'";
            const string read = "SELECT OutboundCallsDay, OutboundCallsWeek, OutboundCallsMonth FROM CallLogSummary WHERE Extension = '105'";

            await standIns.ExecuteAsync(fill);
            Assert.True(await dataAccess.ModifyCounters("Daily"));
            var daily = (await standIns.QueryAsync(read)).Single();
            await standIns.ExecuteAsync(fill);
            Assert.True(await dataAccess.ModifyCounters("Weekly"));
            var weekly = (await standIns.QueryAsync(read)).Single();
            await standIns.ExecuteAsync(fill);
            Assert.True(await dataAccess.ModifyCounters("Monthly"));
            var monthly = (await standIns.QueryAsync(read)).Single();

            // Expected: Daily zeroes only the day count (0, 5, 9), Weekly the day and week counts
            // (0, 0, 9), and Monthly all three (0, 0, 0).
            Assert.Equal((0, 5, 9), ((int)daily["OutboundCallsDay"], (int)daily["OutboundCallsWeek"], (int)daily["OutboundCallsMonth"]));
            Assert.Equal((0, 0, 9), ((int)weekly["OutboundCallsDay"], (int)weekly["OutboundCallsWeek"], (int)weekly["OutboundCallsMonth"]));
            Assert.Equal((0, 0, 0), ((int)monthly["OutboundCallsDay"], (int)monthly["OutboundCallsWeek"], (int)monthly["OutboundCallsMonth"]));
        }
    
        [Fact]
        public async Task ShiftStartResetsTheDayCountersOnceADay()
        {
            var (settings, dataAccess, dbAccess) = standIns.NewServices();
            var library = new WallboardServiceLibrary(settings, dataAccess, dbAccess);
            const string fill = "IF NOT EXISTS (SELECT 1 FROM CallLogSummary WHERE Extension = '105') INSERT INTO CallLogSummary (Extension) VALUES ('105'); UPDATE CallLogSummary SET OutboundCallsDay = 3 WHERE Extension = '105'";
            const string read = "SELECT OutboundCallsDay FROM CallLogSummary WHERE Extension = '105'";
            // The last shift-start reset is dated yesterday, so the first
            // ShiftStartReset("00:00:00") call is expected to clear OutboundCallsDay from 3 to 0.
            settings.shiftStartlastUpdateDate = DateTime.Now.AddDays(-1);
            settings.shiftEndlastUpdateDate = DateTime.Now;

            await standIns.ExecuteAsync(fill);
            await library.ShiftStartReset("00:00:00");
            var afterFirst = (await standIns.QueryAsync(read)).Single()["OutboundCallsDay"];
            // fill sets the count back to 3; the second call on the same day is expected to leave
            // it there, giving the pair (0, 3).
            await standIns.ExecuteAsync(fill);
            await library.ShiftStartReset("00:00:00");
            var afterSecond = (await standIns.QueryAsync(read)).Single()["OutboundCallsDay"];

            Assert.Equal((0, 3), ((int)afterFirst, (int)afterSecond));
        }

        [Fact]
        public async Task StatisticsRefreshUpdatesTheQueueFiguresToo()
        {
            var (settings, dataAccess, dbAccess) = standIns.NewServices();
            // SetupRelay is run and must return true before the refresh, the same start-up step
            // DatabaseTests.StartedServices performs.
            Assert.True(new ServerWallBoardRelay(null, new WallboardServiceLibrary(settings, dataAccess, dbAccess), dbAccess).SetupRelay());
            // One answered call in queue 808, with reason_noanswercode 0, a 50-second servicing
            // time and to_dn 101; the queue row is only added when it is missing.
            await standIns.ExecuteAsync(@"
DELETE FROM [Exporter].dbo.callcent_queuecalls WHERE q_num = '808';
IF NOT EXISTS (SELECT 1 FROM [Exporter].dbo.queues WHERE dn = '808') INSERT INTO [Exporter].dbo.queues (dn, display_name) VALUES ('808', 'Refresh Queue');
INSERT INTO [Exporter].dbo.callcent_queuecalls (q_num, time_start, time_end, ts_waiting, ts_servicing, call_history_id, from_userpart, to_dn, reason_noanswercode)
VALUES ('808', DATEADD(MINUTE, -3, SYSDATETIMEOFFSET()), DATEADD(MINUTE, -2, SYSDATETIMEOFFSET()), '00:00:05', '00:00:50', 'q808-1', '+4930999', '101', 0);");
            // Creates the QueueCallLogSummary row for 808 whose AnsweredCalls value the refresh is
            // expected to set.
            await dbAccess.InsertQueueCallLogSummary("808", "Refresh Queue");
            // The updater gets a service provider holding the test configuration and a
            // WallboardDbContext registration.
            var services = new ServiceCollection().AddSingleton<IConfiguration>(standIns.Configuration).AddDbContext<WallboardDbContext>().BuildServiceProvider();
            var updater = new WallboardUpdaterService(services, dbAccess, settings);

            // The hosted updater is started, AnsweredCalls for 808 is read through
            // WaitForValueAsync with "1" as the target, and the updater is stopped before the
            // assertion.
            await updater.StartAsync(CancellationToken.None);
            string answered = await standIns.WaitForValueAsync("SELECT AnsweredCalls FROM QueueCallLogSummary WHERE QueueNumber = '808'", "1");
            await updater.StopAsync(CancellationToken.None);

            Assert.Equal("1", answered);
        }
    }
}

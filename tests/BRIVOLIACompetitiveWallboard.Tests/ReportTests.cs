/*
 * Checks the three report grids end to end. Each test drives calls or presence changes through the
 * fixture's ControlAsync and waits with WaitForValueAsync until the expected rows reach the
 * database. It then renders the report as a manager, applies a date range and reads the grid.
 * AppliedReportAsync sets both datetime-local inputs and clicks Apply. Rows turns each grid row
 * into a caption-to-text dictionary, so assertions name columns by their headers rather than
 * positions.
 */
using System.Globalization;
using _BRIVOLIA_Competitive_Wallboard.Pages;
using Bunit;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BRIVOLIACompetitiveWallboard.Tests
{
    /// <summary>The Reports tab's three grids, each showing what the relay's calls and presence changes left behind.</summary>
    [Collection("stand-ins")]
    public class ReportTests
    {
        private readonly StandIns standIns;

        public ReportTests(StandIns standIns) => this.standIns = standIns;

        /// <summary>Renders the report as a signed-in manager, widens its dates to a day either side and applies them; returns the grid's rows.</summary>
        private async Task<IRenderedComponent<T>> AppliedReportAsync<T>(PageContext context) where T : IComponent
        {
            context.SignInAsManager();
            var page = context.Render<T>();
            // Waits up to ten seconds for the date inputs to appear before changing them, since
            // FindAll on an unrendered page would return too few.
            page.WaitForElements("input[type=datetime-local]", TimeSpan.FromSeconds(10));
            // The yyyy-MM-ddTHH:mm:ss invariant format is what datetime-local inputs accept; one
            // day back to one day ahead covers every row written during the test.
            page.FindAll("input[type=datetime-local]")[0].Change(DateTime.Now.AddDays(-1).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
            page.FindAll("input[type=datetime-local]")[1].Change(DateTime.Now.AddDays(1).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
            // Clicked through InvokeAsync so the Apply handler runs on the renderer's dispatcher.
            await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Trim() == "Apply").Click());
            return page;
        }

        /// <summary>The grid's rows as the user reads them: column caption -> cell text.</summary>
        private static List<Dictionary<string, string>> Rows<T>(IRenderedComponent<T> page) where T : IComponent
        {
            // Captions and cells are paired by position with Zip; a row with fewer cells yields a
            // shorter dictionary, and duplicate captions would make ToDictionary throw.
            var captions = page.FindAll("th.dxbl-grid-header-cell").Select(h => h.TextContent.Trim()).ToList();
            return page.FindAll("tr.dxbl-grid-data-row").Select(row => captions.Zip(row.QuerySelectorAll("td.dxbl-grid-data-cell").Select(c => c.TextContent.Trim()))
                .ToDictionary(p => p.First, p => p.Second)).ToList();
        }

        [Fact]
        public async Task CallLogReportShowsTheRelaysCallsWithAgentDirectionAndAnswer()
        {
            await standIns.StartedListenerAsync();
            // Opens an outbound call from extension 100 and takes callId from the JSON reply;
            // answering then ending it should give the Answered row.
            string outbound = (string)JObject.Parse(await standIns.ControlAsync("calls", "{\"from\":\"100\",\"to\":\"+4989500100\"}"))["callId"];
            await standIns.ControlAsync($"calls/{outbound}/answer");
            await standIns.ControlAsync($"calls/{outbound}/end");
            // An inbound call to 100 ended without being answered should give the Unanswered row.
            string missed = (string)JObject.Parse(await standIns.ControlAsync("calls", "{\"from\":\"+4930500100\",\"to\":\"100\"}"))["callId"];
            await standIns.ControlAsync($"calls/{missed}/end");
            // Waits for a count of 2 in cdroutput, one row per call, before rendering, so the
            // report sees both calls.
            await standIns.WaitForValueAsync("SELECT COUNT(*) FROM [Exporter].dbo.cdroutput WHERE destination_participant_phone_number = '+4989500100' OR source_participant_phone_number = '+4930500100'", "2");
            // The listener is awaited again only to pass it into the context.
            using var context = new PageContext(standIns, await standIns.StartedListenerAsync());

            var page = await AppliedReportAsync<CallLogReportGrid>(context);

            page.WaitForAssertion(() =>
            {
                // Single fails on duplicate rows as well as missing ones, so each call must appear
                // exactly once.
                var answered = Rows(page).Single(r => r["Phone Number"] == "+4989500100");
                var unanswered = Rows(page).Single(r => r["Phone Number"] == "+4930500100");
                Assert.Equal(("100", "Anna Berger", "Outbound", "Answered"), (answered["Extension"], answered["Agent Name"], answered["Direction"], answered["Status"]));
                Assert.Equal(("100", "Anna Berger", "Inbound", "Unanswered"), (unanswered["Extension"], unanswered["Agent Name"], unanswered["Direction"], unanswered["Status"]));
            }, TimeSpan.FromSeconds(10));
        }

        [Fact]
        public async Task AgentStatusReportShowsThePresencePeriodThatARelayChangeEnded()
        {
            await standIns.StartedListenerAsync();
            // Newest presence row for 101: after the switch to Away its PreviousStatus is
            // Available, and after the switch back it is Away, closing one Away period.
            const string last = "SELECT TOP 1 PreviousStatus FROM AgentPresenceStatus WHERE Extension = '101' ORDER BY Id DESC";
            await standIns.ControlAsync("extensions/101/presence", "{\"profile\":\"Away\"}");
            await standIns.WaitForValueAsync(last, "Available");
            await standIns.ControlAsync("extensions/101/presence", "{\"profile\":\"Available\"}");
            await standIns.WaitForValueAsync(last, "Away");
            using var context = new PageContext(standIns, await standIns.StartedListenerAsync());

            var page = await AppliedReportAsync<AgentStatusReportGrid>(context);
            var opened = context.Render<AgentStatusReportGrid>(); // today's periods, with the dates the page starts with

            // The status column shows the status of the period that ended, Away.
            page.WaitForAssertion(() => Assert.Contains(Rows(page), r => r["Extension"] == "101" && r["Agent Name"] == "Bruno Keller" && r["BRIVOLIA Status"] == "Away"), TimeSpan.FromSeconds(10));
            opened.WaitForAssertion(() => Assert.Contains(Rows(opened), r => r["Extension"] == "101" && r["BRIVOLIA Status"] == "Away"), TimeSpan.FromSeconds(10));
            var older = context.Render<AgentStatusReport>(); // the older page, /AgentStatusReport: the last 30 days
            older.WaitForAssertion(() => Assert.Contains(Rows(older), r => r["Extension"] == "101" && r["BRIVOLIA Status"] == "Away"), TimeSpan.FromSeconds(10));
        }

        [Fact]
        public async Task QueueCallLogReportShowsAnAnsweredAndAnAbandonedQueueCall()
        {
            await standIns.StartedListenerAsync();
            // Queue call to 800 with agent 100, answered then ended; the second call to 800 has no
            // agent and ends unanswered.
            string answered = (string)JObject.Parse(await standIns.ControlAsync("calls", "{\"from\":\"+4930600100\",\"to\":\"800\",\"agent\":\"100\"}"))["callId"];
            await standIns.ControlAsync($"calls/{answered}/answer");
            await standIns.ControlAsync($"calls/{answered}/end");
            string abandoned = (string)JObject.Parse(await standIns.ControlAsync("calls", "{\"from\":\"+4930600200\",\"to\":\"800\"}"))["callId"];
            await standIns.ControlAsync($"calls/{abandoned}/end");
            // Waits until callcent_queuecalls holds one row for each caller number, a count of 2.
            await standIns.WaitForValueAsync("SELECT COUNT(*) FROM [Exporter].dbo.callcent_queuecalls WHERE from_userpart IN ('+4930600100', '+4930600200')", "2");
            using var context = new PageContext(standIns, await standIns.StartedListenerAsync());

            var page = await AppliedReportAsync<QueueCallLogReportsGrid>(context);

            page.WaitForAssertion(() =>
            {
                var taken = Rows(page).Single(r => r["From User"] == "+4930600100");
                var lost = Rows(page).Single(r => r["From User"] == "+4930600200");
                Assert.Equal(("800", "100", "1"), (taken["Queue Number"], taken["To DN"], taken["Answered"]));
                // The unanswered queue call is expected with an empty To DN and Answered 0.
                Assert.Equal(("800", "", "0"), (lost["Queue Number"], lost["To DN"], lost["Answered"]));
            }, TimeSpan.FromSeconds(10));
        }
    }
}

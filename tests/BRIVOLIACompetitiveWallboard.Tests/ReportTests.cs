using System.Globalization;
using _BRIVOLIA_Competitive_Wallboard.Data;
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
            context.SignIn("103", "103 David Moreau", new Role_Preferences { roleName = "managers", wallboard = true, queues = true, settings = true, reports = true, logs = true });
            var page = context.Render<T>();
            page.WaitForElements("input[type=datetime-local]", TimeSpan.FromSeconds(10));
            page.FindAll("input[type=datetime-local]")[0].Change(DateTime.Now.AddDays(-1).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
            page.FindAll("input[type=datetime-local]")[1].Change(DateTime.Now.AddDays(1).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
            await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Trim() == "Apply").Click());
            return page;
        }

        /// <summary>The grid row that holds the text, as column caption -> cell text.</summary>
        private static Dictionary<string, string> Row<T>(IRenderedComponent<T> page, string text) where T : IComponent
        {
            var captions = page.FindAll("th.dxbl-grid-header-cell").Select(h => h.TextContent.Trim()).ToList();
            var row = page.FindAll("tr.dxbl-grid-data-row").Single(r => r.TextContent.Contains(text));
            return captions.Zip(row.QuerySelectorAll("td.dxbl-grid-data-cell").Select(c => c.TextContent.Trim())).ToDictionary(p => p.First, p => p.Second);
        }

        [Fact]
        public async Task CallLogReportShowsTheRelaysCallsWithAgentDirectionAndAnswer()
        {
            await standIns.StartedListenerAsync();
            string outbound = (string)JObject.Parse(await standIns.ControlAsync("calls", "{\"from\":\"100\",\"to\":\"+4989500100\"}"))["callId"];
            await standIns.ControlAsync($"calls/{outbound}/answer");
            await standIns.ControlAsync($"calls/{outbound}/end");
            string missed = (string)JObject.Parse(await standIns.ControlAsync("calls", "{\"from\":\"+4930500100\",\"to\":\"100\"}"))["callId"];
            await standIns.ControlAsync($"calls/{missed}/end");
            await standIns.WaitForValueAsync("SELECT COUNT(*) FROM [Exporter].dbo.cdroutput WHERE destination_participant_phone_number = '+4989500100' OR source_participant_phone_number = '+4930500100'", "2");
            using var context = new PageContext(standIns, await standIns.StartedListenerAsync());

            var page = await AppliedReportAsync<CallLogReportGrid>(context);

            page.WaitForAssertion(() =>
            {
                var answered = Row(page, "+4989500100");
                var unanswered = Row(page, "+4930500100");
                Assert.Equal(("100", "Anna Berger", "Outbound", "Answered"), (answered["Extension"], answered["Agent Name"], answered["Direction"], answered["Status"]));
                Assert.Equal(("100", "Anna Berger", "Inbound", "Unanswered"), (unanswered["Extension"], unanswered["Agent Name"], unanswered["Direction"], unanswered["Status"]));
            }, TimeSpan.FromSeconds(10));
        }
    }
}

/*
 * Joins the wallboard's data layer to the relay that StandIns runs and checks what reaches the SQL
 * tables. Most tests await StartedListenerAsync, then drive presence and calls through the
 * ControlAsync routes. They poll the database with WaitForValueAsync until the expected value
 * appears, because relay events are written asynchronously. The startup sync test instead calls
 * GetMissingExtensionGroups on fresh services and queries the agent, group and queue-agent tables
 * directly.
 */
using Newtonsoft.Json.Linq;
using Xunit;

namespace BRIVOLIACompetitiveWallboard.Tests
{
    /// <summary>The wallboard joined to the relay stand-in: startup sync and the relay's events reaching the database.</summary>
    [Collection("stand-ins")]
    public class RelayTests
    {
        private readonly StandIns standIns;

        public RelayTests(StandIns standIns) => this.standIns = standIns;

        [Fact]
        public async Task StartupSyncWritesTheAgentsGroupsAndQueuesOfThePhoneSystem()
        {
            await standIns.StartedListenerAsync();
            await standIns.NewServices().dataAccess.GetMissingExtensionGroups(); // as the Agents & quotas settings do on each agent update

            // Extensions are compared as strings. BETWEEN orders them correctly here because all
            // of them have three digits.
            var agents = await standIns.QueryAsync("SELECT Extension, AgentName FROM Agent WHERE Extension BETWEEN '100' AND '105' ORDER BY Extension");
            var groups = await standIns.QueryAsync("SELECT GroupName FROM ExtensionGroup WHERE Id IN (2, 3) ORDER BY Id");
            var queueAgents = await standIns.QueryAsync("SELECT QueueNum, Extension, IsLoggedIn FROM QueueAgents WHERE QueueNum IN ('800', '801') ORDER BY QueueNum, Extension");

            // Six rows: extensions 100 through 105, both ends included.
            Assert.Equal(6, agents.Count);
            Assert.Equal("Anna Berger", agents[0]["AgentName"]);
            // The groups with ids 2 and 3, in id order.
            Assert.Equal(new object[] { "Sales", "Support" }, groups.Select(g => g["GroupName"]));
            // Queue membership is stored per agent and queue together with its login state: 100 is
            // logged in to 800, and 105 is logged out of 801.
            Assert.Contains(queueAgents, q => (string)q["QueueNum"] == "800" && (string)q["Extension"] == "100" && (bool)q["IsLoggedIn"]);
            Assert.Contains(queueAgents, q => (string)q["QueueNum"] == "801" && (string)q["Extension"] == "105" && !(bool)q["IsLoggedIn"]);
        }

        [Fact]
        public async Task PresenceChangeReachesTheAgentsRow()
        {
            await standIns.StartedListenerAsync();

            // The relay reports presence profile "Custom 2" for extension 102.
            await standIns.ControlAsync("extensions/102/presence", "{\"profile\":\"Custom 2\"}");

            // Both the summary row and the agent row are polled, because each is updated on its
            // own and either could lag.
            Assert.Equal("Business Trip", await standIns.WaitForValueAsync("SELECT PresenceStatus FROM CallLogSummary WHERE Extension = '102'", "Business Trip"));
            Assert.Equal("Business Trip", await standIns.WaitForValueAsync("SELECT Presence FROM Agent WHERE Extension = '102'", "Business Trip"));
        }

        [Fact]
        public async Task QueueCallMovesThePhoneStatusAndIsCountedAnswered()
        {
            await standIns.StartedListenerAsync();
            const string status = "SELECT PhoneStatus FROM CallLogSummary WHERE Extension = '103'";

            // An outside caller reaches queue 801 and is offered to agent 103. The returned callId
            // names the call for the answer and end routes.
            string callId = (string)JObject.Parse(await standIns.ControlAsync("calls", "{\"from\":\"+4930123456\",\"to\":\"801\",\"agent\":\"103\"}"))["callId"];
            // Each status is awaited before the next control call, so ringing, connected and
            // available are each seen in turn.
            string ringing = await standIns.WaitForValueAsync(status, "Ringing");
            // Answering returns the history id under which the call is recorded in QueueCalls_Day.
            string historyId = (string)JObject.Parse(await standIns.ControlAsync($"calls/{callId}/answer"))["historyId"];
            string answered = await standIns.WaitForValueAsync(status, "Connected");
            await standIns.ControlAsync($"calls/{callId}/end");
            string ended = await standIns.WaitForValueAsync(status, "Available");

            Assert.Equal("Ringing", ringing);
            Assert.Equal("Connected", answered);
            Assert.Equal("Available", ended);
            // Status "1" is the value that an answered queue call must leave in QueueCalls_Day.
            Assert.Equal("1", await standIns.WaitForValueAsync($"SELECT Status FROM QueueCalls_Day WHERE QueueNumber = '801' AND CallID = '{historyId}'", "1"));
        }
    }
}

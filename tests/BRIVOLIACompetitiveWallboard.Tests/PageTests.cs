using System.Diagnostics;
using _BRIVOLIA_Competitive_Wallboard.Data;
using _BRIVOLIA_Competitive_Wallboard.Pages;
using _BRIVOLIA_Competitive_Wallboard.Settings;
using _BRIVOLIA_Competitive_Wallboard.Shared;
using Bunit;
using LanvoLix.Common;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BRIVOLIACompetitiveWallboard.Tests
{
    /// <summary>Sign-in, sign-out and the tabs, rendered with the program's own pages over the stand-ins.</summary>
    [Collection("stand-ins")]
    public class PageTests
    {
        /// <summary>
        /// Fixture shared by every test in the collection; it supplies the connection string, the
        /// listener and raw SQL execution used below.
        /// </summary>
        private readonly StandIns standIns;

        public PageTests(StandIns standIns) => this.standIns = standIns;

        /// <summary>
        /// Awaits StartedListenerAsync before the context exists, so every page renders with the
        /// listener already started; each test disposes its context through using.
        /// </summary>
        private async Task<PageContext> NewContextAsync() => new PageContext(standIns, await standIns.StartedListenerAsync());

        [Fact]
        public async Task RootLeadsToTheLoginPageWhenNothingIsRemembered()
        {
            using var context = await NewContextAsync();

            // With no cookie reads set up, rendering the root page is expected to end on /Login
            // with the session marked logged out.
            context.Render<Default>();

            Assert.EndsWith("/Login", context.Services.GetRequiredService<NavigationManager>().Uri);
            Assert.Equal("true", context.Session.Text("IsLoggedOut"));
        }

        [Fact]
        public async Task RememberedLoginIsRefusedUnderTheRefusingLicence()
        {
            using var context = await NewContextAsync();
            // Stubs the three cookie reads of a remembered login: extension, password encrypted
            // with QuickEncrypt, and the remember flag.
            context.JSInterop.Setup<string>("ReadCookie.ReadCookie", "userid").SetResult("101");
            context.JSInterop.Setup<string>("ReadCookie.ReadCookie", "pwd").SetResult("1357".QuickEncrypt());
            context.JSInterop.Setup<string>("ReadCookie.ReadCookie", "chk").SetResult("true");

            context.Render<Default>();

            Assert.EndsWith("/Login", context.Services.GetRequiredService<NavigationManager>().Uri);
            Assert.Equal("true", context.Session.Text("IsLoggedOut"));
            // No Role_Preferences key shows the session never reached a signed-in role, even
            // though the remembered credentials were present.
            Assert.False(context.Session.Values.ContainsKey("Role_Preferences"));
        }

        [Fact]
        public async Task EmptyExtensionIsRefused()
        {
            using var context = await NewContextAsync();
            var page = context.Render<_BRIVOLIA_Competitive_Wallboard.Pages.Index>();

            // Submits with nothing typed into the extension field, so the empty-input branch
            // produces the failure message.
            page.Find("form").Submit();

            page.WaitForAssertion(() => Assert.Contains("Login Unsuccessful.", page.Markup));
        }

        [Fact]
        public async Task LoginIsRefusedUnderTheRefusingLicence()
        {
            using var context = await NewContextAsync();
            // Navigating first puts the URI at /Login, so the later EndsWith check shows the
            // refused login did not move away from it.
            context.Services.GetRequiredService<NavigationManager>().NavigateTo("/Login");
            var page = context.Render<_BRIVOLIA_Competitive_Wallboard.Pages.Index>();

            page.Find("#Extension").Input("101");
            page.Find("#tbPassword").Input("1357");
            page.Find("form").Submit();

            // The submit is handled asynchronously, so the wait is widened to ten seconds before
            // the refusal text must appear.
            page.WaitForAssertion(() => Assert.Contains("Free Mode", page.Markup), TimeSpan.FromSeconds(10));
            Assert.False(context.Session.Values.ContainsKey("Role_Preferences"));
            Assert.EndsWith("/Login", context.Services.GetRequiredService<NavigationManager>().Uri);
        }

        [Fact]
        public async Task SignOutReturnsToTheLoginPage()
        {
            using var context = await NewContextAsync();
            context.SignInAsManager();
            var layout = context.Render<MainLayout>();

            // Last() clicks the final element titled Logout when the layout renders more than one.
            layout.FindAll("[title=Logout]").Last().Click();

            Assert.EndsWith("/Login", context.Services.GetRequiredService<NavigationManager>().Uri);
            Assert.Equal("true", context.Session.Text("IsLoggedOut"));
            // A fresh layout rendered after sign-out must show the not-authorized message, proving
            // the session no longer counts as signed in.
            var afterwards = context.Render<MainLayout>();
            afterwards.WaitForAssertion(() => Assert.Contains("User not authorized.", afterwards.Markup));
        }

        [Fact]
        public async Task TabsFollowTheRolesPreferencesAndTheWallboardShowsTheAgents()
        {
            using var context = await NewContextAsync();
            // Wallboard and reports on, queues, settings and logs off: the tab strip should show
            // exactly those two tabs, in that order.
            context.SignIn("100", "100 Anna Berger", new Role_Preferences { roleName = "users", wallboard = true, queues = false, settings = false, reports = true, logs = false });

            var layout = context.Render<MainLayout>();

            layout.WaitForAssertion(() =>
            {
                // Tab texts are trimmed so whitespace in the markup does not break the exact
                // sequence comparison.
                var tabs = layout.FindAll("[role=tab]").Select(t => t.TextContent.Trim()).ToList();
                Assert.Equal(new[] { "Wallboard", "Reports" }, tabs);
                Assert.Contains("Anna Berger", layout.Markup);
            }, TimeSpan.FromSeconds(10));
        }
    
        [Fact]
        public async Task QueuesTabShowsTheQueuesTheLoginPreparedForTheAgent()
        {
            using var context = await NewContextAsync();
            context.SignInAsManager();
            // The group list is changed before the login page prepares queues for extension 103,
            // and the Queues page is then expected to list a queue named Support Queue.
            context.Services.GetRequiredService<IUserSettings>().VisibleExtensionGroupList = "Sales,Support";
            var login = context.Render<_BRIVOLIA_Competitive_Wallboard.Pages.Index>();
            // Calls the login page's method directly to prepare the data without going through the
            // form submit.
            await login.Instance.InsertQueuesandDepartments("103");
            context.Services.GetRequiredService<NavigationManager>().NavigateTo("/Queues");

            var layout = context.Render<MainLayout>();

            layout.WaitForAssertion(() => Assert.Contains("Support Queue", layout.Markup), TimeSpan.FromSeconds(10));
        }

        [Fact]
        public async Task OlderAgentGridListsTheAgentsOfTheDefaultGroup()
        {
            // Only the data-access object is taken from a fresh service set; AgentGrid is
            // constructed directly, outside any page context.
            var (_, dataAccess, _) = standIns.NewServices();
            MySettings.ConnectionString = standIns.ConnectionString; // as Program sets it for the older pages
            try
            {
                await dataAccess.InsertGroupData("__DEFAULT__", 99); // the phone system's group of every extension
                await dataAccess.InsertAgentInfo("950", "Grid Agent", "Available", "#ffffff", 99, "__DEFAULT__");

                // GetAllAgentData is called synchronously with an empty string argument, and the
                // inserted agent must be in the result.
                var agents = new AgentGrid().GetAllAgentData("");

                Assert.Contains(agents, a => a.Extension == "950" && a.AgentName == "Grid Agent");
            }
            finally
            {
                // Runs even when an assertion fails, deleting the agent rows before their group so
                // later tests see no __DEFAULT__ group.
                await standIns.ExecuteAsync("DELETE FROM AgentStatus WHERE GroupName = '__DEFAULT__'; DELETE FROM ExtensionGroup WHERE GroupName = '__DEFAULT__'");
            }
        }

        [Fact]
        public async Task APageOfItsOwnRendersInsideTheLayout()
        {
            using var context = await NewContextAsync();
            context.SignInAsManager();
            context.Services.GetRequiredService<NavigationManager>().NavigateTo("/License");

            // Passes License as the layout's Body through a RenderFragment, the way the router
            // would hand it a routed page.
            var layout = context.Render<MainLayout>(parameters => parameters.Add(l => l.Body, body => { body.OpenComponent<License>(0); body.CloseComponent(); }));

            layout.WaitForAssertion(() => Assert.Contains("License Information", layout.Markup));
        }

        [Fact]
        public async Task LogsTabListsALogFileNewestFirstAndItsHelpIconShowsTheHelp()
        {
            // the folder the page reads: Logs beside the running program
            string folder = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule!.FileName)!, "Logs");
            // Records whether the Logs folder already existed, so the finally block deletes the
            // folder only when this test created it.
            bool made = !Directory.Exists(folder);
            // A GUID in the name keeps the file unique among any real logs and makes it easy to
            // pick from the list.
            string name = $"log-test-{Guid.NewGuid():N}.txt";
            Directory.CreateDirectory(folder);
            // Two lines, INF then a later ERR, so newest-first ordering must put the ERR line at
            // the top of the grid.
            File.WriteAllLines(Path.Combine(folder, name), new[] { "2026-12-09 08:00:00.000 +00:00 [INF] Wallboard started", "2026-12-09 09:30:00.000 +00:00 [ERR] Relay connection lost" });
            try
            {
                using var context = await NewContextAsync();
                context.SignInAsManager();
                var page = context.Render<Logs>();

                page.WaitForAssertion(() => Assert.Contains(page.FindAll("#cbOverview option"), o => o.TextContent == name), TimeSpan.FromSeconds(10));
                // Selects the option by its value attribute, which is what the change event
                // carries to the page.
                page.Find("#cbOverview").Change(page.FindAll("#cbOverview option").Single(o => o.TextContent == name).GetAttribute("value"));
                // Each row is read as the trimmed cells at index 1 and 3, joined with a space, and
                // the sequence must match exactly.
                page.WaitForAssertion(() => Assert.Equal(new[] { "ERR Relay connection lost", "INF Wallboard started" },
                    page.FindAll("tr.dxbl-grid-data-row").Select(r => r.QuerySelectorAll("td")[1].TextContent.Trim() + " " + r.QuerySelectorAll("td")[3].TextContent.Trim())), TimeSpan.FromSeconds(10));
                page.Find("img[title=Help]").Click();
                page.WaitForAssertion(() => Assert.Contains("Limitations of Exporting Logs", page.Markup));
            }
            finally
            {
                File.Delete(Path.Combine(folder, name));
                if (made)
                    Directory.Delete(folder);
            }
        }

        [Fact]
        public async Task AboutPagesAndTheSupportPopupShowTheProductVersion()
        {
            using var context = await NewContextAsync();
            context.SignInAsManager();
            // Built with a space after the colon; the popup check below expects no space there.
            string version = "Version: " + ProjectConstants.ProductVersionNumber;

            var about = context.Render<About>();
            var aboutLogin = context.Render<AboutLogin>();
            var layout = context.Render<MainLayout>();
            // Clicks the first Support icon to open the popup; the two about cards are read
            // directly without any interaction.
            layout.FindAll("img[title=Support]").First().Click();

            Assert.Contains(version, about.Find(".card-body").TextContent);
            Assert.Contains(version, aboutLogin.Find(".card-body").TextContent);
            // Waits because the dialog appears only after the click is handled, and requires one
            // dialog to contain both the support hours and the version.
            layout.WaitForAssertion(() => Assert.Contains(layout.FindAll("[role=dialog]"), popup => popup.TextContent.Contains("Support Hours") && popup.TextContent.Contains("Version:" + ProjectConstants.ProductVersionNumber)));
        }
    }
}

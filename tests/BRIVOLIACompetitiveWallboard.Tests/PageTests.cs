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
        private readonly StandIns standIns;

        public PageTests(StandIns standIns) => this.standIns = standIns;

        private async Task<PageContext> NewContextAsync() => new PageContext(standIns, await standIns.StartedListenerAsync());

        [Fact]
        public async Task RootLeadsToTheLoginPageWhenNothingIsRemembered()
        {
            using var context = await NewContextAsync();

            context.Render<Default>();

            Assert.EndsWith("/Login", context.Services.GetRequiredService<NavigationManager>().Uri);
            Assert.Equal("true", context.Session.Text("IsLoggedOut"));
        }

        [Fact]
        public async Task RememberedLoginIsRefusedUnderTheRefusingLicence()
        {
            using var context = await NewContextAsync();
            context.JSInterop.Setup<string>("ReadCookie.ReadCookie", "userid").SetResult("101");
            context.JSInterop.Setup<string>("ReadCookie.ReadCookie", "pwd").SetResult("1357".QuickEncrypt());
            context.JSInterop.Setup<string>("ReadCookie.ReadCookie", "chk").SetResult("true");

            context.Render<Default>();

            Assert.EndsWith("/Login", context.Services.GetRequiredService<NavigationManager>().Uri);
            Assert.Equal("true", context.Session.Text("IsLoggedOut"));
            Assert.False(context.Session.Values.ContainsKey("Role_Preferences"));
        }

        [Fact]
        public async Task EmptyExtensionIsRefused()
        {
            using var context = await NewContextAsync();
            var page = context.Render<_BRIVOLIA_Competitive_Wallboard.Pages.Index>();

            page.Find("form").Submit();

            page.WaitForAssertion(() => Assert.Contains("Login Unsuccessful.", page.Markup));
        }

        [Fact]
        public async Task LoginIsRefusedUnderTheRefusingLicence()
        {
            using var context = await NewContextAsync();
            context.Services.GetRequiredService<NavigationManager>().NavigateTo("/Login");
            var page = context.Render<_BRIVOLIA_Competitive_Wallboard.Pages.Index>();

            page.Find("#Extension").Input("101");
            page.Find("#tbPassword").Input("1357");
            page.Find("form").Submit();

            page.WaitForAssertion(() => Assert.Contains("Free Mode", page.Markup), TimeSpan.FromSeconds(10));
            Assert.False(context.Session.Values.ContainsKey("Role_Preferences"));
            Assert.EndsWith("/Login", context.Services.GetRequiredService<NavigationManager>().Uri);
        }

        [Fact]
        public async Task SignOutReturnsToTheLoginPage()
        {
            using var context = await NewContextAsync();
            context.SignIn("103", "103 David Moreau", new Role_Preferences { roleName = "managers", wallboard = true, queues = true, settings = true, reports = true, logs = true });
            var layout = context.Render<MainLayout>();

            layout.FindAll("[title=Logout]").Last().Click();

            Assert.EndsWith("/Login", context.Services.GetRequiredService<NavigationManager>().Uri);
            Assert.Equal("true", context.Session.Text("IsLoggedOut"));
            var afterwards = context.Render<MainLayout>();
            afterwards.WaitForAssertion(() => Assert.Contains("User not authorized.", afterwards.Markup));
        }

        [Fact]
        public async Task TabsFollowTheRolesPreferencesAndTheWallboardShowsTheAgents()
        {
            using var context = await NewContextAsync();
            context.SignIn("100", "100 Anna Berger", new Role_Preferences { roleName = "users", wallboard = true, queues = false, settings = false, reports = true, logs = false });

            var layout = context.Render<MainLayout>();

            layout.WaitForAssertion(() =>
            {
                var tabs = layout.FindAll("[role=tab]").Select(t => t.TextContent.Trim()).ToList();
                Assert.Equal(new[] { "Wallboard", "Reports" }, tabs);
                Assert.Contains("Anna Berger", layout.Markup);
            }, TimeSpan.FromSeconds(10));
        }
    
        [Fact]
        public async Task QueuesTabShowsTheQueuesTheLoginPreparedForTheAgent()
        {
            using var context = await NewContextAsync();
            context.SignIn("103", "103 David Moreau", new Role_Preferences { roleName = "managers", wallboard = true, queues = true, settings = true, reports = true, logs = true });
            context.Services.GetRequiredService<IUserSettings>().VisibleExtensionGroupList = "Sales,Support";
            var login = context.Render<_BRIVOLIA_Competitive_Wallboard.Pages.Index>();
            await login.Instance.InsertQueuesandDepartments("103");
            context.Services.GetRequiredService<NavigationManager>().NavigateTo("/Queues");

            var layout = context.Render<MainLayout>();

            layout.WaitForAssertion(() => Assert.Contains("Support Queue", layout.Markup), TimeSpan.FromSeconds(10));
        }

        [Fact]
        public async Task APageOfItsOwnRendersInsideTheLayout()
        {
            using var context = await NewContextAsync();
            context.SignIn("103", "103 David Moreau", new Role_Preferences { roleName = "managers", wallboard = true, queues = true, settings = true, reports = true, logs = true });
            context.Services.GetRequiredService<NavigationManager>().NavigateTo("/License");

            var layout = context.Render<MainLayout>(parameters => parameters.Add(l => l.Body, body => { body.OpenComponent<License>(0); body.CloseComponent(); }));

            layout.WaitForAssertion(() => Assert.Contains("License Information", layout.Markup));
        }
    }
}

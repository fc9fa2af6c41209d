/*
 * Checks the settings screens and endpoints from end to end. The rendered components share one
 * signed-in PageContext built on the shared StandIns fixture, so a value applied in one component
 * is expected to show up when the layout or the wallboard is rendered next. Two tests drive the
 * branding and grid-column editors through their markup, then read the result back from a
 * different component; the column test also polls the UserPreference table before rendering. The
 * other two tests call the image and upload controllers directly against files on disk.
 */
using _BRIVOLIA_Competitive_Wallboard.Controllers;
using _BRIVOLIA_Competitive_Wallboard.Pages;
using _BRIVOLIA_Competitive_Wallboard.Services;
using _BRIVOLIA_Competitive_Wallboard.Settings;
using _BRIVOLIA_Competitive_Wallboard.Shared;
using Bunit;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BRIVOLIACompetitiveWallboard.Tests
{
    /// <summary>The Settings tab's grid columns and branding, and the agent photos it serves, seen where the wallboard shows them.</summary>
    [Collection("stand-ins")]
    public class SettingsTests
    {
        private readonly StandIns standIns;

        public SettingsTests(StandIns standIns) => this.standIns = standIns;

        private async Task<PageContext> SignedInContextAsync()
        {
            // StartedListenerAsync hands back the same task on every call, so the call-event
            // listener is started once per run however many contexts the tests build.
            var context = new PageContext(standIns, await standIns.StartedListenerAsync());
            context.SignInAsManager();
            return context;
        }

        [Fact]
        public async Task AppliedBrandingReachesTheLayoutsHeader()
        {
            using var context = await SignedInContextAsync();
            var branding = context.Render<SiteSettings>();

            branding.Find("input.dxbl-text-edit").Change("Northwind");
            // Toggle 0 picks the gradient's start colour and toggle 1 its end colour, as the
            // assertion below shows: #C00000 at 20% and #0070C0 at 80%.
            branding.FindAll(".dxbl-dropdown-toggle")[0].Click();
            branding.FindAll(".dxbl-color-palette").Last().QuerySelector("[title='#C00000']")!.Click();
            branding.FindAll(".dxbl-dropdown-toggle")[1].Click();
            branding.FindAll(".dxbl-color-palette").Last().QuerySelector("[title='#0070C0']")!.Click();
            branding.FindAll("button").First(b => b.TextContent.Trim() == "Apply").Click();
            // The layout is rendered only after Apply and from the same context, so its header has
            // to pick up the applied values from the context's services, not from the editor
            // component.
            var layout = context.Render<MainLayout>();

            // Retried until it passes because applying may complete asynchronously; the header
            // text is the entered name followed by the fixed suffix.
            layout.WaitForAssertion(() =>
            {
                Assert.Equal("Northwind Competitive Wallboard", layout.Find(".toolbar-center-text").TextContent.Trim());
                Assert.Contains("background: linear-gradient(to bottom, #C00000 20%, #0070C0 80%)", layout.Markup);
            });
        }

        [Fact]
        public void AgentPhotoIsServedByNameAndAMissingNameIsNotFound()
        {
            // A fresh settings object whose FileLocationPath lies under the run's temporary data
            // folder; the photo goes into its Agent subfolder, where the controller looks it up by
            // name.
            var settings = standIns.NewSettings();
            var photo = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 1, 2, 3 };
            Directory.CreateDirectory(Path.Combine(settings.FileLocationPath, "Agent"));
            File.WriteAllBytes(Path.Combine(settings.FileLocationPath, "Agent", "anna-berger.png"), photo);
            var images = new ImageController(standIns.Configuration, settings);

            // The served bytes must match the written ones exactly with type image/png, while a
            // name with no file behind it must give NotFoundResult.
            var served = Assert.IsType<FileContentResult>(images.GetImage("anna-berger.png"));
            Assert.Equal(photo, served.FileContents);
            Assert.Equal("image/png", served.ContentType);
            Assert.IsType<NotFoundResult>(images.GetImage("nobody.png"));
        }

        [Fact]
        public void UploadedFileIsWrittenIntoTheWebRoot()
        {
            // A separate temporary web root that the finally block removes even when the assertion
            // fails.
            var webRoot = Directory.CreateTempSubdirectory("wwwroot").FullName;
            var content = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 4, 5, 6 };
            try
            {
                // The controller saves the content under the uploaded file's own name inside the
                // host environment's WebRootPath.
                new FileUploadController(new PageContext.HostEnvironment { WebRootPath = webRoot })
                    .Post(new UploadedFile { FileName = "upl2.png", FileContent = content });

                Assert.Equal(content, File.ReadAllBytes(Path.Combine(webRoot, "upl2.png")));
            }
            finally
            {
                Directory.Delete(webRoot, true);
            }
        }

        [Fact]
        public async Task SavedGridColumnsAreWhatTheWallboardShowsForTheDepartment()
        {
            using var context = await SignedInContextAsync();
            // Selects which department's preferences the editor loads and saves; the database
            // check below reads the row for the same name.
            context.Services.GetRequiredService<IUserSettings>().QueueryStringExtGroupName = "Support";
            var columns = context.Render<GridColumnSettings>();
            // The second listbox holds the shown columns; it is queried again on each call because
            // rerendering replaces the elements.
            IReadOnlyList<AngleSharp.Dom.IElement> Shown() => columns.FindAll("[role=listbox]")[1].QuerySelectorAll("[role=option]").ToList();
            // Waits up to ten seconds for the initial order to load, with Photo, Extension and
            // Agent Name first.
            columns.WaitForAssertion(() => Assert.Equal(new[] { "Photo", "Extension", "Agent Name" }, Shown().Take(3).Select(o => o.TextContent)), TimeSpan.FromSeconds(10));

            Shown().Single(o => o.TextContent == "Photo").Click();
            // Move Left takes Photo out of the shown list, so Extension and Agent Name become the
            // first two.
            columns.Find("button[title='Move Left']").Click();
            columns.WaitForAssertion(() => Assert.Equal(new[] { "Extension", "Agent Name" }, Shown().Take(2).Select(o => o.TextContent)));
            Shown().Single(o => o.TextContent == "Agent Name").Click();
            columns.Find("button[title='Move Up']").Click();
            // The saved list is cut to 20 characters so any later entries don't matter: "Agent
            // Name,Extension" is 10 + 1 + 9 = 20 characters.
            await standIns.WaitForValueAsync("SELECT LEFT(VisibleItems, 20) FROM UserPreference WHERE ExtGroup = 'Support'", "Agent Name,Extension");
            var wallboard = context.Render<Wallboard>();

            // A wallboard rendered in the same context must follow the saved order in its first
            // header row and have no Photo header at all.
            wallboard.WaitForAssertion(() => Assert.Equal(new[] { "Agent Name", "Extension" }, wallboard.FindAll("thead tr:first-child th").Take(2).Select(th => th.TextContent.Trim())), TimeSpan.FromSeconds(10));
            Assert.DoesNotContain("Photo", wallboard.FindAll("thead th").Select(th => th.TextContent.Trim()));
        }
    }
}

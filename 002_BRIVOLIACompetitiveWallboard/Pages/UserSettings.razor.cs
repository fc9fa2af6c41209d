/*
 * A manager-only Blazor page at /UserSettings, rendered inside the main layout, with its services
 * supplied by dependency injection. The help method shown here builds one long HTML string about
 * the recording web portal and hands it to the injected custom dialog service. The help text is
 * fixed markup: it reads no settings or data, so the dialog shows the same content every time it
 * opens.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using MudBlazor;
using System.Text;
using static MudBlazor.Colors;

namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    [Layout(typeof(Shared.MainLayout))]
    [Authorize(Roles = "Manager"), Route("/UserSettings")]
    public partial class UserSettings : ComponentBase
    {
        /// <summary>
        /// Dialog service used by the help method; its ShowCustomDialog call receives the colours,
        /// title, SVG icons, body HTML and button text, and renders them as a MudBlazor dialog.
        /// </summary>
        [Inject]
        private CustomDialog dialog { get; set; }

        /// <summary>
        /// Data access service resolved from the DI container when the component is created; the
        /// container must have a registration for IDataAccess or the page fails to render.
        /// </summary>
        [Inject]
        private Services.IDataAccess _dataAccess { get; set; }

        /// <summary>
        /// Settings service for the page, also injected; like the other injected properties, it is
        /// assigned before the component's lifecycle methods run.
        /// </summary>
        [Inject]
        private _BRIVOLIA_Competitive_Wallboard.Settings.IUserSettings _mysettings { get; set; }

        /// <summary>
        /// JavaScript interop runtime, injected so the component can call browser-side functions.
        /// </summary>
        [Inject]
        private IJSRuntime JsRuntime { get; set; }


        /// <summary>
        /// Font size kept per component instance, starting at 15; each user session's page instance
        /// has its own copy, so changing it does not affect other users.
        /// </summary>
        int FontSize = 15;

        /// <summary>
        /// Builds the help text section by section and then awaits the dialog, so the returned task
        /// finishes only when the ShowCustomDialog task finishes.
        /// </summary>
        private async Task HelpIconForWebPortal()
        {
            // A StringBuilder collects the many fragments in order, which avoids building a new
            // string for each of the dozens of appends.
            var sb = new StringBuilder();

            // The markup follows a fixed hierarchy: h3 for major sections, h4 for topics, h5 for
            // body paragraphs and h6 for captions under images. Keep new entries to that pattern
            // so they match the existing content.
            sb.Append("<h3>Web Portal</h3>");
            sb.Append("<p>");
            // The paragraph text is inserted as raw HTML, so any literal angle brackets or
            // ampersands added here would be read as markup.
            sb.Append("The BRIVOLIA Recording Manager web portal enables you to easily find recordings using the built-in query manager. From the portal you can listen to, download, email, delete, score, and annotate recordings.");
            sb.Append("</p>");

            sb.Append("<h4>Time Zone</h4>");
            sb.Append("<h5>");
            sb.Append("You can set the default time zone used when displaying dates and times. The portal will automatically update the display of the underlying UTC date/time stored in the database to the selected time zone. The default time zone can be overridden by each user in the recording browser screen by selecting the desired time zone from the combo box.");
            sb.Append("</h5>");

            sb.Append("<h4>Display Culture</h4>");
            sb.Append("<h5>");
            sb.Append("You can set the default display culture used when displaying dates and times. The portal will automatically update the display of the underlying UTC date/time stored in the database to the selected culture. This is a global setting.");
            sb.Append("</h5>");

            sb.Append("<h4>Authentication</h4>");
            sb.Append("<h5>");
            // Embedded double quotes are escaped with backslashes so they stay inside the C#
            // string literal and appear as plain quotes in the rendered HTML.
            sb.Append("The \"Authentication\" setting allows you to control what BRIVOLIA password is used to authenticate your credentials. You can select either your voicemail PIN, web client password, or the phone authentication password. The default setting is voicemail PIN.");
            sb.Append("</h5>");

            sb.Append("<h4>Requirements</h4>");
            sb.Append("<h5>");
            sb.Append("Internet Information Server (IIS) version 7 or above is required. IIS is free, and can be installed on all versions of Windows including Windows 7 and above.");
            sb.Append("</h5>");

            sb.Append("<h4>Web Portal URL:</h4>");
            sb.Append("<h5>");
            // The inline style colours only the URL span; the surrounding text keeps the dialog's
            // default styling.
            sb.Append("The default URL for accessing the web portal is <span style=\"color:blue\">http://localhost:5500/Login.aspx</span>. The port number 5500 is arbitrary and can be changed in IIS if desired.");
            sb.Append("</h5>");

            sb.Append("<h4>Tonewell Local User Account:</h4>");
            sb.Append("<h5>");
            sb.Append("The installer automatically creates a BRIVOLIA Recording Manager web site in IIS. A local user account named \"Tonewell\" is created, and the site is configured to use this account. Normally you will never need to interact with this account. However, if you archive recordings on a different server, you may need to change this account to a domain account with rights to the archive folder.");
            sb.Append("</h5>");

            sb.Append("<h3>Using the Portal</h3>");
            sb.Append("<h4>Login:</h4>");
            sb.Append("<h5>To login to the web portal, browse to the portal using the URL above. You will be presented with the following login screen:</h5>");
            // Image sources are relative paths, so the browser resolves them against the page's
            // base address, and the image files must be served from the Images folder.
            sb.Append("<h5><img id=\"LoginId\" alt=\"login\" src=\"Images/login.png\" /></h5>");
            sb.Append("<h6>Login Screen</h6>");
            sb.Append("<h5>In the \"Extension\" field, enter your BRIVOLIA Extenson number.</h5>");
            sb.Append("<h5>In the \"PIN\" field, enter your BRIVOLIA extension PIN</h5>");

            sb.Append("<h4>Filter:</h4>");
            sb.Append("<h5>");
            sb.Append("After logging in to the web portal, you will see a list of recordings. You can quickly find recordings by \"filtering\" from the available recordings for those recordings that meet your search criteria. To perform a quick filter, enter your search criteria in the available fields at the top of each column.");
            sb.Append("</h5>");
            sb.Append("<h5><img id=\"FilterId\" alt=\"Filter\" src=\"Images/Filter.png\" /></h5>");
            sb.Append("<h6>Web portal: Filter records</h6>");

            sb.Append("<h5>");
            sb.Append("For more complex queries, use the built-in query builder by clicking on the \"Create Filter\" link on the bottom left hand corner of the screen. A easy to use query builder will display allowing you to design more complex queries.");
            sb.Append("</h5>");
            sb.Append("<h5><img id=\"QueryId\" alt=\"Query\" src=\"Images/Query.png\" /></h5>");
            sb.Append("<h6>Built-in Query Builder</h6>");

            // The non-breaking space entity adds spacing after the heading text without splitting
            // it across lines.
            sb.Append("<h4>Listen: &nbsp;</h4>");
            sb.Append("<h5>");
            // The play icon sits inside the paragraph as an inline image, and the two br tags give
            // a blank line before the text about the play dialog.
            sb.Append("To listen to a recording press the \"play\" button <img id=\"PlayId\" alt=\"play\" src=\"Images/Play.png\" />. You can listen to the original wav file if it has not been deleted by the owner, administrator, or retension policy, or you can listen to the archived version (if archiving recordings is configured). If BRIVOLIA Recording manager cannot find the recording, the play button will not display.<br /><br />Pressing the play button will display a dialog that gives you the option to play, scrub, mute, and adjust the volume of the recording.");
            sb.Append("</h5>");
            sb.Append("<h5><img id=\"ListenId\" alt=\"Listen\" src=\"Images/Listen.png\" /></h5>");
            sb.Append("<h6>Play dialog</h6>");
            sb.Append("<h5>");
            // The "tip" class depends on a stylesheet loaded by the page or layout; without one,
            // the label renders as ordinary text.
            sb.Append("<span class=\"tip\">Tip:</span> To listen to recordings from within the browser, your web browser must support HTML5 Audio. The current version of all major browsers support this feature. For older browser you can download the recording and play it from your computer.");
            sb.Append("</h5>");

            sb.Append("<h4>Email:</h4>");
            sb.Append("<h5>");
            sb.Append("Clicking on the \"Play\" button displays a dialog (see above) which includes the option to email the recording. Press the \"Email Recording\" button To display the email dialog. This dialog will automatically display your email address in the \"From\" field if an address is configured for your extension in BRIVOLIA. From this dialog you can enter email addresses, a subject, and include a brief message. The recording will be included as an attachment with the email.");
            sb.Append("</h5>");
            sb.Append("<h5><img id=\"EmailId\" alt=\"Email\" src=\"Images/Email.png\" /></h5>");
            sb.Append("<h6>Email Dialog</h6>");
            sb.Append("<h5>");
            sb.Append("<span class=\"tip\">Tip:</span> Because recordings can be very large, consider sending the archived version of the recording. This version of the recording is saved in .MP3 format which is much smaller and therefore less likely to be blocked by email servers because the recording exceeds the maximum email attachment size.");
            sb.Append("</h5>");

            sb.Append("<h4>Download:</h4>");
            sb.Append("<h5>On the \"Play\" dialog (see above) you can click on the \"Download\" button to copy the recording from the server to your computer.</h5>");

            sb.Append("<h4>Delete:</h4>");
            sb.Append("<h5>");
            sb.Append("If you have been granted \"delete\" permissions, you can delete one, or multiple recordings by placing a check next to each recording. To select all of the recordings displayed on the screen, check the box at the top of the screen. Pressing the red \"X\" at the bottom of the list will delete the selected recordings. Remember, this only deletes the original recording (.wav file). Archived recordings cannot be deleted through the web portal.");
            sb.Append("</h5>");
            sb.Append("<h5>");
            // The inline background colour takes precedence over any background the "tip" class
            // sets, so the warning label keeps a white background.
            sb.Append("<span class=\"tip\" style=\"background-color:white;\">Warning:</span> Deleting recordings through the web portal will also delete the original recordings from BRIVOLIA and MyPhone.");
            sb.Append("</h5>");
            sb.Append("<h5><img id=\"DeleteId\" alt=\"Delete\" src=\"Images/Delete.png\" /></h5>");
            sb.Append("<h6>Delete recordings</h6>");

            // The finished HTML string is the dialog body; the order of the appends above is the
            // order in which sections appear.
            var result = sb.ToString();

            // The positional arguments are, in order: title colour, title text, SVG markup for the
            // title icon, an empty string, the body HTML, the button caption, the button colour
            // and the SVG markup for the button icon. The named maxWidth argument limits the
            // dialog to MudBlazor's small width, so the long help text wraps and the dialog grows
            // taller rather than wider.
            await dialog.ShowCustomDialog(MudBlazor.Color.Primary, "Paging Dail Code",

                "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M12,2C6.48,2,2,6.48,2,12c0,5.52,4.48,10,10,10s10-4.48,10-10C22,6.48,17.52,2,12,2z M19.46,9.12l-2.78,1.15 c-0.51-1.36-1.58-2.44-2.95-2.94l1.15-2.78C16.98,5.35,18.65,7.02,19.46,9.12z M12,15c-1.66,0-3-1.34-3-3s1.34-3,3-3s3,1.34,3,3 S13.66,15,12,15z M9.13,4.54l1.17,2.78c-1.38,0.5-2.47,1.59-2.98,2.97L4.54,9.13C5.35,7.02,7.02,5.35,9.13,4.54z M4.54,14.87 l2.78-1.15c0.51,1.38,1.59,2.46,2.97,2.96l-1.17,2.78C7.02,18.65,5.35,16.98,4.54,14.87z M14.88,19.46l-1.15-2.78 c1.37-0.51,2.45-1.59,2.95-2.97l2.78,1.17C18.65,16.98,16.98,18.65,14.88,19.46z\"/></g>", "",

                result.ToString(),

                "OK", MudBlazor.Color.Success, "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M9 16.2L4.8 12l-1.4 1.4L9 19 21 7l-1.4-1.4L9 16.2z\"/>"
                , maxWidth: MudBlazor.MaxWidth.Small);

        }
    }

}

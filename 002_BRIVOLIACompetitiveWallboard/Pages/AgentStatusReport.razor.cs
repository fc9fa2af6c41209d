/*
 * Renders a Manager-only page that lists agent presence-status records in a DevExpress grid and
 * exports them as tab-separated XLS or CSV text or as a PDF. OnInitializedAsync puts a default
 * 30-day window into the injected user settings, loads the extension list and the status rows
 * through IDataAccess, and resolves the selected time zone and culture. The Get Report button
 * calls JavaScript helpers and then reloads the grid for the chosen extension. The Excel and CSV
 * downloads query SQL Server directly over the settings' window and write a file to the process
 * user's Downloads folder; Save then reads that file back, deletes it and passes it to the browser
 * as base64. reg_state and reg_text drive the status popup: 0 hidden, 1 downloading, 2 success, 3
 * failure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using _BRIVOLIA_Competitive_Wallboard.Models;
using _BRIVOLIA_Competitive_Wallboard.Services;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MySqlConnector;
using Serilog;
using _BRIVOLIA_Competitive_Wallboard.Settings;
using System.Data.SqlClient;
using Microsoft.AspNetCore.Components.Forms;
using System.Threading;
using System.Data.Common;
using System.Collections.Immutable;


namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    /// <summary>
    /// The component has no template of its own: all markup, including the grid and the popup, is
    /// produced in BuildRenderTree further down.
    /// </summary>
    [Authorize(Roles = "Manager")]
    [Layout(typeof(_BRIVOLIA_Competitive_Wallboard.Shared.MainLayout))]
    [Route("/AgentStatusReport")]
    public class AgentStatusReport : ComponentBase
    {
        

        /// <summary>
        /// The export folder for the current process user. A successful export overwrites it with a
        /// "Location: ..." display string, and a failed one clears it. Every export therefore
        /// rebuilds the plain folder path before writing, rather than trusting the value left
        /// behind.
        /// </summary>
        public string Downloadpath = string.Empty;


        /// <summary>
        /// Supplies the extension list and the grid rows. The XLS and CSV exports bypass it and
        /// query SQL Server themselves.
        /// </summary>
        [Inject]
        public IDataAccess _dataAccess { get; set; }

        /// <summary>
        /// Rows bound to the grid and the only source of the PDF export; each reload replaces the
        /// whole list reference.
        /// </summary>
        List<AgentStatusData> agentStatusInfo;

        /// <summary>
        /// Fills the extension dropdown, with each item's Extension as the option value and its
        /// AgentName as the visible text.
        /// </summary>
        List<AgentStatusData> objExtInfo;

        /// <summary>
        /// Popup state read by BuildRenderTree: 0 shows no popup, 1 gives a dodgerblue header, 2
        /// green and 3 red. The popup's close link sets it back to 0.
        /// </summary>
        public int reg_state;

        /// <summary>
        /// Runs once before the first render. It stores the default report window in both the
        /// fields and _mySettings, loads the dropdown and grid data, and then fills the time-zone
        /// and culture choices. Any exception stops the remaining steps and is only logged.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Downloads folder of the account this process runs under, which is where the
                // export writers put their files before Save hands them to the browser.
                Downloadpath = string.Format(@"C:\Users\{0}\Downloads", System.Environment.UserName);
                // The window runs from 30 days before now up to now, in the yyyy-MM-ddTHH:mm:ss
                // form a datetime-local input accepts. The fields go to the JavaScript Initdates
                // call on first render; the settings copies are what the XLS and CSV exports later
                // parse.
                StartTime = DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd'T'HH:mm:ss");
                _mySettings.StartTime = StartTime;
                EndTime = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss");
                _mySettings.EndTime = EndTime;
                // Both data calls wait on their task's Result, so the extension list is in memory
                // before the grid rows are requested, and both exist before the time-zone work
                // starts.
                objExtInfo = _dataAccess.extensionLists().Result;

                // The empty extension argument here matches extSelected's initial value, so the
                // first load and a reload with no extension chosen pass the same filter.
                agentStatusInfo = _dataAccess.GetAgentPresenceStatusData1("").Result;

                var timeZonesFull = TimeZoneInfo.GetSystemTimeZones(); // All time zones

                // The stored setting may hold either a zone Id or a display name, because the
                // time-zone dropdown posts display names. The lookup below therefore compares
                // against both, ignoring case.
                var serverTimeZoneId = _mySettings.SelectedTimezone;

                // Find by ID first, then fallback to DisplayName if ID doesn't match
                serverTimeZone = timeZonesFull.FirstOrDefault(tz =>
                    tz.Id.Equals(serverTimeZoneId.ToString(), StringComparison.OrdinalIgnoreCase) ||
                    tz.DisplayName.Equals(serverTimeZoneId.ToString(), StringComparison.OrdinalIgnoreCase));

                var selectculturename = _mySettings.SelectedCulture;
                CultureInfo culture = new CultureInfo(_mySettings.SelectedCulture);

                // When neither Id nor display name matches, the machine's local zone is used, and
                // the XLS and CSV time conversions then leave times in local time.
                if (serverTimeZone == null)
                    serverTimeZone = TimeZoneInfo.Local; // Fallback to system time zone

                if (culture == null)
                    culture = new CultureInfo("en-US"); // Fallback culture

                // Builds the dropdown list of every zone the system knows. It runs only here, so
                // each page instance fills timeZones once and no option is repeated.
                foreach (var timeZone in TimeZoneInfo.GetSystemTimeZones())
                {
                    // Double quotes are stripped from the display name. This stripped text is what
                    // the dropdown later uses as both the option value and the label.
                    string displayName = timeZone.DisplayName.Replace("\"", "");
                    timeZones.Add(new AllTimeZones { Value = timeZone.Id, Text = displayName });
                }

                // Every culture the runtime knows, neutral ones included. Each one renders in the
                // culture dropdown through its ToString, which is the culture name.
                availableCultures = CultureInfo.GetCultures(CultureTypes.AllCultures);
                // Binds the two dropdowns to the saved choices, so they open on the values stored
                // in settings.
                selectedCultureName = _mySettings.SelectedCulture;

                // Bind the current time zone
                selectedTimeZone = _mySettings.SelectedTimezone;

            }
            catch (Exception ex)
            {
                // Only the exception message is logged, with no stack trace.
                _log.Error("Page: CallLogReport.razor.cs; Method:OnInitializedAsync() : " + ex.Message);
            }
        }


        // Method to reload call log data
        public async void ReloadCallLogData()
        {
            // Handler for the Get Report button. It runs the JavaScript helpers, reloads the grid
            // rows for the chosen extension, resolves the saved time zone again and re-renders.
            // Because it is async void, callers cannot await it or see its exceptions; failures
            // are logged in the catch below.
            try
            {
                // Both helpers catch and log their own JavaScript errors, so a failing script call
                // does not stop the data reload that follows.
                await GetDateRanges();
                await OnChangesValuesofCultureAndTimezones();

                // The current thread pauses for one second after the JavaScript calls and before
                // the rows are queried.
                Thread.Sleep(1000);
                  // Uses the extension picked in the dropdown; if none was picked, extSelected is
                  // still empty, as on first load.
                  agentStatusInfo = _dataAccess.GetAgentPresenceStatusData1(extSelected).Result;
                var timeZonesFull = TimeZoneInfo.GetSystemTimeZones(); // All time zones
                // Reads the zone again because OnSelectTimeZone may have stored a new one since
                // initialization. The same Id-or-display-name match and local-zone fallback apply.
                var serverTimeZoneId = _mySettings.SelectedTimezone;

                // Find by ID first, then fallback to DisplayName if ID doesn't match
                serverTimeZone = timeZonesFull.FirstOrDefault(tz =>
                    tz.Id.Equals(serverTimeZoneId.ToString(), StringComparison.OrdinalIgnoreCase) ||
                    tz.DisplayName.Equals(serverTimeZoneId.ToString(), StringComparison.OrdinalIgnoreCase));

                var selectculturename = _mySettings.SelectedCulture;
                CultureInfo culture = new CultureInfo(_mySettings.SelectedCulture);

                if (serverTimeZone == null)
                    serverTimeZone = TimeZoneInfo.Local; // Fallback to system time zone

                if (culture == null)
                    culture = new CultureInfo("en-US"); // Fallback culture

                // The button's callback does not wait for this async void method, so the render
                // that EventCallback triggers after the handler returns can come before the new
                // rows arrive. This explicit call, routed through InvokeAsync onto the component's
                // dispatcher, redraws the grid once the rows are loaded.
                await InvokeAsync(StateHasChanged); // Refresh UI
            }
            catch (Exception ex)
            {
                // Log error
                _log.Error("Page: CallLogReport.razor.cs; Method:ReloadCallLogData() : " + ex.Message);
            }
        }
        /// <summary>
        /// Excel export. It parses the settings' window into ReportStartTime and ReportEndTime,
        /// queries SQL Server into a DataTable and hands it to ExportToXLS. The method has no
        /// await, so it runs to completion before its task is returned.
        /// </summary>
        public async Task DownloadToExcelAsync()
        {
            try
            {

                // Convert.ToDateTime reads the yyyy-MM-ddTHH:mm:ss strings regardless of culture.
                // A value it cannot parse throws FormatException, which lands in the catch and
                // shows the red failure popup.
                ReportStartTime = Convert.ToDateTime(_mySettings.StartTime);
                ReportEndTime = Convert.ToDateTime(_mySettings.EndTime);

                // Switches the popup to the blue "Downloading..." state before the query runs.
                isDownloading = true;
                reg_state = 1;
                reg_text = "Downloading...";
                StateHasChanged();

                // Builds a file-name stamp from the current culture's full date and time text,
                // with spaces, colons, hyphens and slashes removed. For example, a time part of
                // 2:30:15 PM becomes 23015PM. Other separators, such as dots, stay in the name.
                // The stamp only resolves to seconds, so two exports within the same second
                // produce the same file name and the second overwrites the first.
                DateTime _objNow = System.DateTime.Now;
                string timeInStringForFileName = _objNow.ToString();
                timeInStringForFileName = timeInStringForFileName.Replace(" ", string.Empty);
                timeInStringForFileName = timeInStringForFileName.Replace(":", string.Empty);
                timeInStringForFileName = timeInStringForFileName.Replace("-", string.Empty);
                timeInStringForFileName = timeInStringForFileName.Replace("/", string.Empty);


                // The extension condition is added only when an extension is chosen, and its value
                // is passed as the @Extension parameter. An empty selection exports every
                // extension.
                string extensionCondition = string.Empty;
                if (!string.IsNullOrEmpty(extSelected))
                {
                    extensionCondition = " And AgentPresenceStatus.[Extension]=@Extension ";
                }

                var dt = new System.Data.DataTable();
                // The connection is opened just before the fill and is disposed when this using
                // block ends.
                using (SqlConnection oCon = new System.Data.SqlClient.SqlConnection(_mySettings.ConnectionString))
                {
                    StringBuilder sb = new StringBuilder();
                    // The column aliases become the DataTable's column names and so the exported
                    // header row. StartTime, EndTime and Duration keep their plain names, which
                    // the export writers compare exactly to pick which cells to convert.
                    sb.Append(" SELECT  AgentPresenceStatus.[Extension], AgentName as [Agent Name], [Status] as [BRIVOLIA Status], [PreviousStatus] as [Previous Status],AgentPresenceStatus.[CustomStatus] as [Custom Status], [StartTime], [EndTime],");
                    // Duration is whole days (seconds divided by 86400, integer division), then "d
                    // ", then style 108 hh:mi:ss of those seconds added to day zero, which wraps
                    // every 24 hours. Example: 90061 seconds gives 1 day and 01:01:01, so "1d
                    // 01:01:01". COALESCE covers only the clock part; under SQL Server's default
                    // null-concatenation setting, a null EndTime makes the whole Duration null.
                    sb.Append(" [Duration]=CONVERT(VARCHAR(20),Datediff(ss,[StartTime],[EndTime])/(60*60*24)) + 'd ' + (CONVERT(varchar, ");
                    sb.Append(" DATEADD(second, COALESCE(DATEDIFF(second, [StartTime], [EndTime]),0), 0), 108)) ");
                    sb.Append(" FROM [AgentPresenceStatus] INNER JOIN Agent on Agent.Extension = AgentPresenceStatus.Extension ");
                    // Both bounds are written as dd-MM-yyyy HH:mm:ss.fff and read with style 103,
                    // which is day-first, so the day and month are not swapped whatever the
                    // server's language. The window is inclusive at both ends and tests only
                    // StartTime, so a status that began before the window is left out even if it
                    // ended inside it.
                    sb.Append(" WHERE  AgentPresenceStatus.[StartTime] >= CONVERT(datetime, '" + ReportStartTime.ToString("dd-MM-yyyy HH:mm:ss.fff") + "', 103) AND AgentPresenceStatus.[StartTime] <= CONVERT(datetime, '" + ReportEndTime.ToString("dd-MM-yyyy HH:mm:ss.fff") + "', 103)");

                    sb.Append(extensionCondition);

                    // Highest Id first, so the newest records lead the file.
                    sb.Append(" ORDER BY [Id] DESC ");
                    oCon.Open();
                    // The adapter gets an already open connection, so Fill leaves it open and the
                    // using block closes it.
                    SqlDataAdapter oda = new SqlDataAdapter(sb.ToString(), oCon);
                    if (!string.IsNullOrEmpty(extSelected))
                    {
                        // Added only when the condition text above contains @Extension; adding it
                        // without that text would give a query with an unused parameter.
                        oda.SelectCommand.Parameters.AddWithValue("@Extension", extSelected);
                    }
                    oda.Fill(dt);
                }



                // ExportToXLS sets reg_state and reg_text itself, for success or failure, and this
                // method then re-renders so the popup shows the outcome.
                isDownloading = false;
                ExportToXLS(dt, "AgentStatusReportXLS" + timeInStringForFileName + ".xls");


                StateHasChanged();
            }
            catch (Exception ex)
            {
                // Any failure in the parse, the query or the export setup ends here. The location
                // is cleared, the popup turns red and the message is logged.
                Downloadpath = "";
                reg_state = 3;
                reg_text = "Agent Status Report XLS File Download Failed.";
                isDownloading = false;
                StateHasChanged();
                _log.Error("Page: AgentStatusReport.razor.cs; Method:DownloadToExcel() : " + ex.Message);
            }


        }

        /// <summary>
        /// PDF export built from the rows already in agentStatusInfo, so it reflects the last load
        /// or reload and runs no new query. The header prints ReportStartTime and ReportEndTime as
        /// they stand; this method does not set them.
        /// </summary>
        public void DownloadToPDF()
        {
            try
            {

                // Rebuilt because an earlier success may have left the "Location: ..." display
                // text in this field.
                Downloadpath = string.Format(@"C:\Users\{0}\Downloads", System.Environment.UserName);
                reg_state = 1;
                reg_text = "Downloading...";
                StateHasChanged();

                var dt = agentStatusInfo;


                // Same culture-dependent, second-resolution stamp as the other exports.
                // FileMode.Create below overwrites a file with the same name.
                DateTime _objNow = System.DateTime.Now;
                string timeInStringForFileName = _objNow.ToString();
                timeInStringForFileName = timeInStringForFileName.Replace(" ", string.Empty);
                timeInStringForFileName = timeInStringForFileName.Replace(":", string.Empty);
                timeInStringForFileName = timeInStringForFileName.Replace("-", string.Empty);
                timeInStringForFileName = timeInStringForFileName.Replace("/", string.Empty);
                string filename = ("AgentStatusReportPDF" + timeInStringForFileName + ".pdf");
                using (FileStream fs = new FileStream(Downloadpath + "\\" + ("AgentStatusReportPDF" + timeInStringForFileName + ".pdf"), FileMode.Create))
                {
                    // A4 page with 25-point left, right and top margins and a 15-point bottom
                    // margin.
                    Document doc = new iTextSharp.text.Document(PageSize.A4, 25, 25, 25, 15);
                    PdfWriter wri = iTextSharp.text.pdf.PdfWriter.GetInstance(doc, fs);
                    doc.Open();
                    // A two-column table holding only two empty borderless cells; its only effect
                    // is the 20-point space before and 30-point space after it.
                    PdfPTable ptintableheading = new PdfPTable(2);
                    ptintableheading.WidthPercentage = 100;
                    ptintableheading.HorizontalAlignment = 0;
                    ptintableheading.SpacingBefore = 20f;
                    ptintableheading.SpacingAfter = 30f;
                    PdfPCell cell = new PdfPCell();
                    cell.Border = 0;
                    ptintableheading.AddCell(cell);

                    cell = new PdfPCell();
                    cell.Border = 0;
                    ptintableheading.AddCell(cell);
                    doc.Add(ptintableheading);

                    // Six columns to match the six header cells and the six values added per row.
                    // Title and period cells span all six, so each takes a full row.
                    PdfPTable ptinttable = new PdfPTable(6);
                    ptinttable.WidthPercentage = 100;
                    ptinttable.HorizontalAlignment = 0;
                    ptinttable.SpacingBefore = 20f;
                    ptinttable.SpacingAfter = 30f;
                    Chunk c = new Chunk("Agent Status Report");
                    PdfPCell cell1 = new PdfPCell();
                    cell1.Colspan = 6;
                    cell1.VerticalAlignment = 4;
                    cell1.HorizontalAlignment = 1;
                    cell1.HorizontalAlignment = Element.ALIGN_CENTER;
                    // The chunk is added with AddElement, so iTextSharp lays the cell out in
                    // composite mode, where the cell's horizontal alignment does not apply. The
                    // 220-point left padding is what moves the title toward the middle.
                    cell1.PaddingLeft = 220f;
                    cell1.Border = 0;
                    cell1.AddElement(c);
                    ptinttable.AddCell(cell1);

                    // Both times are printed with the current culture's default format.
                    c = new Chunk("Report Start Time: " + ReportStartTime.ToString()+ "                          Report End Time: " + ReportEndTime.ToString());
                    PdfPCell cell2 = new PdfPCell();
                    cell2.Colspan = 6;
                    cell2.VerticalAlignment = 4;
                    cell2.HorizontalAlignment = 1;
                    cell2.HorizontalAlignment = Element.ALIGN_CENTER;
                    cell2.PaddingLeft = 2f;
                    cell2.Border = 0;
                    cell2.AddElement(c);
                    ptinttable.AddCell(cell2);

                    PdfPCell cell3 = new PdfPCell(new Phrase("Extension"));
                    cell3.BackgroundColor = iTextSharp.text.BaseColor.LIGHT_GRAY;
                    ptinttable.AddCell(cell3);
                    PdfPCell cell4 = new PdfPCell(new Phrase("Agent Name"));
                    cell4.BackgroundColor = iTextSharp.text.BaseColor.LIGHT_GRAY;
                    ptinttable.AddCell(cell4);

                    PdfPCell cell5 = new PdfPCell(new Phrase("Previous Status"));
                    cell5.BackgroundColor = iTextSharp.text.BaseColor.LIGHT_GRAY;
                    ptinttable.AddCell(cell5);

                    PdfPCell cell6 = new PdfPCell(new Phrase("StartTime"));
                    cell6.BackgroundColor = iTextSharp.text.BaseColor.LIGHT_GRAY;
                    ptinttable.AddCell(cell6);

                    PdfPCell cell7 = new PdfPCell(new Phrase("End Time"));
                    cell7.BackgroundColor = iTextSharp.text.BaseColor.LIGHT_GRAY;
                    ptinttable.AddCell(cell7);

                    PdfPCell cell8 = new PdfPCell(new Phrase("Duration"));
                    cell8.BackgroundColor = iTextSharp.text.BaseColor.LIGHT_GRAY;
                    ptinttable.AddCell(cell8);
                    // An empty list leaves only the title, period and header rows in the document.
                    if (dt.Count > 0)
                    {
                        foreach (var item in dt)
                        {
                            // Values go in header order. Start and end times are printed through
                            // Convert.ToString with no time-zone conversion, unlike in the XLS and
                            // CSV files.
                            ptinttable.AddCell(item.Extension);
                            ptinttable.AddCell(item.AgentName);
                            ptinttable.AddCell(item.PreviousStatus);
                            ptinttable.AddCell(Convert.ToString(item.StartTime));
                            ptinttable.AddCell(Convert.ToString(item.EndTime));
                            ptinttable.AddCell(item.Duration);
                        }
                    }
                    doc.Add(ptinttable);
                    // Closing the document would otherwise close the FileStream through the
                    // writer. With CloseStream false, the explicit fs.Close below closes it while
                    // still inside the using block.
                    wri.CloseStream = false;
                    doc.Close();
                    fs.Close();
                    reg_state = 2;
                    // The path is captured before Downloadpath is rewritten into display text two
                    // lines down, so the background Save reads the real file.
                    string filepathaurl = Downloadpath + "\\" + filename;
                    // Save runs on the thread pool and is not awaited, so the success message
                    // below appears before the browser receives the file, and a failure inside
                    // Save does not change reg_state.
                    Task.Run(() => { return Save(filename, filepathaurl); });

                    Downloadpath = "Location: " + Downloadpath + "\\" + "AgentStatusReportPDF" + timeInStringForFileName + ".pdf";
                    reg_text = "Agent Status Report PDF File Downloaded Successfully.";
                    StateHasChanged();
                }
            }
            catch (Exception ex)
            {
                Downloadpath = "";
                reg_state = 3;
                reg_text = "Agent Status Report PDF File Download Failed.";
                StateHasChanged();
                _log.Error("Page: AgentStatusReport.razor.cs; Method:DownloadToPDF() : " + ex.Message);
            }

        }

        /// <summary>
        /// CSV export. It follows the same steps as the Excel export, including the window parse,
        /// the query and the stamp, but it writes through ExportToCSV, which also normalises
        /// Duration. isDownloading is cleared only after the file is written.
        /// </summary>
        public void DownloadToCSV()
        {
            try
            {
                ReportStartTime = Convert.ToDateTime(_mySettings.StartTime);
                ReportEndTime = Convert.ToDateTime(_mySettings.EndTime);
              
                isDownloading = true;
                reg_state = 1;
                reg_text = "Downloading...";
                StateHasChanged();

                DateTime _objNow = System.DateTime.Now;
                string timeInStringForFileName = _objNow.ToString();
                timeInStringForFileName = timeInStringForFileName.Replace(" ", string.Empty);
                timeInStringForFileName = timeInStringForFileName.Replace(":", string.Empty);
                timeInStringForFileName = timeInStringForFileName.Replace("-", string.Empty);
                timeInStringForFileName = timeInStringForFileName.Replace("/", string.Empty);


                // As in the Excel path, the extension condition and the @Extension parameter are
                // added together only when an extension is chosen.
                string extensionCondition = string.Empty;
                if (!string.IsNullOrEmpty(extSelected))
                {
                    extensionCondition = " And AgentPresenceStatus.[Extension]=@Extension ";
                }

                var dt = new System.Data.DataTable();
                using (SqlConnection oCon = new System.Data.SqlClient.SqlConnection(_mySettings.ConnectionString))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(" SELECT  AgentPresenceStatus.[Extension], AgentName as [Agent Name], [Status] as [BRIVOLIA Status], [PreviousStatus] as [Previous Status],AgentPresenceStatus.[CustomStatus] as [Custom Status], [StartTime], [EndTime],");
                    sb.Append(" [Duration]=CONVERT(VARCHAR(20),Datediff(ss,[StartTime],[EndTime])/(60*60*24)) + 'd ' + (CONVERT(varchar, ");
                    sb.Append(" DATEADD(second, COALESCE(DATEDIFF(second, [StartTime], [EndTime]),0), 0), 108)) ");
                    sb.Append(" FROM [AgentPresenceStatus] INNER JOIN Agent on Agent.Extension = AgentPresenceStatus.Extension ");
                    // Same day-first style 103 window, inclusive on StartTime at both ends.
                    sb.Append(" WHERE  AgentPresenceStatus.[StartTime] >= CONVERT(datetime, '" + ReportStartTime.ToString("dd-MM-yyyy HH:mm:ss.fff") + "', 103) AND AgentPresenceStatus.[StartTime] <= CONVERT(datetime, '" + ReportEndTime.ToString("dd-MM-yyyy HH:mm:ss.fff") + "', 103)");
                    sb.Append(extensionCondition);

                    sb.Append(" ORDER BY [Id] DESC ");
                    oCon.Open();
                    SqlDataAdapter oda = new SqlDataAdapter(sb.ToString(), oCon);
                    if (!string.IsNullOrEmpty(extSelected))
                    {
                        oda.SelectCommand.Parameters.AddWithValue("@Extension", extSelected);
                    }
                    oda.Fill(dt);
                }



                // ExportToCSV reports its own success or failure through reg_state and reg_text.
                ExportToCSV(dt, "AgentStatusReportCSV" + timeInStringForFileName + ".csv");

                isDownloading = false;

                StateHasChanged();


            }
            catch (Exception ex)
            {
                Downloadpath = "";
                reg_state = 3;
                reg_text = "Agent Status Report CSV File Download Failed.";
                isDownloading = false;
                StateHasChanged();
                _log.Error("Page: AgentStatusReport.razor.cs; Method:DownloadToCSV() : " + ex.Message);
            }


        }

        /// <summary>
        /// Writes the table as tab-separated text under an .xls name. The header row is the
        /// upper-cased column names, and every value, the last one included, is followed by a tab.
        /// For example, the first header line begins "EXTENSION\tAGENT NAME\t". The outer catch
        /// covers setup failures such as an unknown culture name or an unwritable folder; the inner
        /// one covers writing.
        /// </summary>
        public void ExportToXLS(System.Data.DataTable tbl, string filename)
        {
            try
            {
                // Throws CultureNotFoundException when the stored name is unknown to the runtime,
                // which sends control to the outer catch.
                CultureInfo culture = new CultureInfo(_mySettings.SelectedCulture);

                Downloadpath = string.Format(@"C:\Users\{0}\Downloads", System.Environment.UserName);

                DirectoryInfo direcInfo = new DirectoryInfo(Downloadpath);

                // The folder is created when missing, so a new account without a Downloads folder
                // can still export.
                if (!direcInfo.Exists)
                {
                    direcInfo.Create();
                }

                string pathfile = string.Format("{0}{1}", Downloadpath + "/", filename);
                var todaydatetimeforfilename = string.Format(DateTime.Now.ToString("yyyyMMdd"));
                string filenameforattachment = pathfile.Substring(Math.Max(pathfile.IndexOf(todaydatetimeforfilename), 0));
                // Opened in overwrite mode with UTF-8 encoding. It must be closed before Save
                // reads the file back.
                StreamWriter sw = new StreamWriter(pathfile);

                try
                {

                    for (int k = 0; k < tbl.Columns.Count; k++)
                    {
                        sw.Write(tbl.Columns[k].ToString().ToUpper() + "\t");
                    }

                    sw.WriteLine();

                    // write the data from the table in seach method
                    for (int i = 0; i < tbl.Rows.Count; i++)
                    {
                        for (int j = 0; j < tbl.Columns.Count; j++)
                        {
                            // Database nulls arrive as DBNull, which is not null, so they also
                            // take this branch; Convert.ToString then writes no text before the
                            // tab.
                            if (tbl.Rows[i][j] != null)
                            {
                                string cellValue = Convert.ToString(tbl.Rows[i][j]);
                                // Only the StartTime and EndTime columns are converted. The match
                                // is exact and case-sensitive on the DataTable column name.
                                if (tbl.Columns[j].ColumnName == "StartTime" || tbl.Columns[j].ColumnName == "EndTime")
                                {

                                    // The value goes to text and back through the current culture,
                                    // so parsing normally succeeds. If it fails, the original text
                                    // is written unchanged.
                                    if (DateTime.TryParse(cellValue, out DateTime dateTimeValue))
                                    {

                                        // The parsed time has Unspecified kind, so ConvertTime
                                        // treats it as machine-local and shifts it to the chosen
                                        // zone. For example, 09:00 on a UTC machine with a
                                        // UTC+05:30 zone selected becomes 14:30.
                                        dateTimeValue = TimeZoneInfo.ConvertTime(dateTimeValue, serverTimeZone);
                                        // Written in the selected culture's general date and long
                                        // time format, for example day-first for a British
                                        // culture.
                                        cellValue = dateTimeValue.ToString(culture);
                                    }


                                }
                                sw.Write(cellValue + "\t");
                            }
                            else
                            {
                                sw.Write("\t");
                            }
                        }
                        sw.WriteLine();
                    }

                    // The writer is closed before Save runs, so all data is flushed and the file
                    // is free to be read and deleted.
                    sw.Close();
                    reg_state = 2;
                    string filepath = Downloadpath + "\\" + filename;
                    // The path is built before Downloadpath becomes display text. Save runs in the
                    // background without being awaited.
                    Task.Run(() => { return Save(filename, filepath); });
                    Downloadpath = "Location: " + Downloadpath + "\\" + filename;
                    reg_text = "Agent Status Report XLS File Downloaded Successfully";
                }
                catch (Exception ex)
                {
                    // An error while writing leaves the popup red. The success message is never
                    // set, and Save is not started.
                    Downloadpath = "";
                    reg_state = 3;
                    reg_text = "Agent Status Report XLS File Download Failed.";
                    StateHasChanged();
                    _log.Error("Page: AgentStatusReport.razor.cs; Method:ExportToXLS() : " + ex.Message);
                }

            }
            catch (Exception ex)
            {
                Downloadpath = "";
                reg_state = 3;
                reg_text = "Agent Status Report XLS File Download Failed.";
                StateHasChanged();
                _log.Error("Page: AgentStatusReport.razor.cs; Method:ExportToXLS() : " + ex.Message);
            }
        }


        /// <summary>
        /// Reads the finished export into memory and deletes it from disk before calling
        /// JavaScript, so the folder does not keep the file even if the browser call then fails.
        /// Callers start it with Task.Run and do not await it, so its exceptions never reach their
        /// catch blocks.
        /// </summary>
        private async Task Save(string fileName, string filePath)
        {
            var bytes = File.ReadAllBytes(filePath);
            File.Delete(filePath);
            await SaveAsBase64(fileName, Convert.ToBase64String(bytes));
        }


        /// <summary>
        /// Same tab-separated writer as ExportToXLS, under a .csv name, with the same culture and
        /// time-zone handling for StartTime and EndTime. In addition, Duration cells are rewritten
        /// so that each one carries a day count.
        /// </summary>
        public void ExportToCSV(System.Data.DataTable tbl, string filename)
        {
            try
            {
                CultureInfo culture = new CultureInfo(_mySettings.SelectedCulture);

                Downloadpath = string.Format(@"C:\Users\{0}\Downloads", System.Environment.UserName);

                // create the folder if it doesn't exist already
                DirectoryInfo direcInfo = new DirectoryInfo(Downloadpath);
                if (!direcInfo.Exists)
                {
                    direcInfo.Create();
                }

                // Joined with a forward slash here, while Save's path uses a backslash. Windows
                // resolves both to the same file.
                string pathfile = string.Format("{0}{1}", Downloadpath + "/", filename);
                var todaydatetimeforfilename = string.Format(DateTime.Now.ToString("yyyyMMdd"));
                string filenameforattachment = pathfile.Substring(Math.Max(pathfile.IndexOf(todaydatetimeforfilename), 0));
                StreamWriter sw = new StreamWriter(pathfile);

                try
                {

                    // first write out the columns for the file
                    for (int k = 0; k < tbl.Columns.Count; k++)
                    {
                        sw.Write(tbl.Columns[k].ToString().ToUpper() + "\t");
                    }

                    sw.WriteLine();

                    // write the data from the table in seach method
                    for (int i = 0; i < tbl.Rows.Count; i++)
                    {
                        for (int j = 0; j < tbl.Columns.Count; j++)
                        {
                            if (tbl.Rows[i][j] != null)
                            {
                                string cellValue = Convert.ToString(tbl.Rows[i][j]);
                                if (tbl.Columns[j].ColumnName == "StartTime" || tbl.Columns[j].ColumnName == "EndTime")
                                {
                                    
                                    if (DateTime.TryParse(cellValue, out DateTime dateTimeValue))
                                    {
                                       
                                        dateTimeValue = TimeZoneInfo.ConvertTime(dateTimeValue, serverTimeZone);
                                        cellValue = dateTimeValue.ToString(culture);
                                    }

                                    
                                }
                                // Duration handling has three cases. Text that TimeSpan parses,
                                // such as "1.02:03:04", becomes "1 d 02:03:04". A plain "01:01:01"
                                // parses with zero days and becomes "0 d 01:01:01". Text that does
                                // not parse and has no lowercase "d" gets "0 d " in front.
                                if (tbl.Columns[j].ColumnName == "Duration")
                                {
                                    // The SQL form "1d 01:01:01" is not a TimeSpan format, so it
                                    // fails here and, because it already contains "d", passes
                                    // through unchanged.
                                    if (TimeSpan.TryParse(cellValue, out TimeSpan ts))
                                    {
                                        int days = ts.Days;
                                        if (days > 0)
                                        {
                                            // The escaped colons in hh\:mm\:ss make TimeSpan's
                                            // custom format print them as literal separators.
                                            cellValue = $"{days} d {ts:hh\\:mm\\:ss}";
                                        }
                                        else
                                        {
                                            cellValue = $"0 d {cellValue}";
                                        }

                                    }
                                    else if (!cellValue.Contains("d"))
                                    {
                                        cellValue = $"0 d {cellValue}";
                                    }
                                }
                                sw.Write(cellValue + "\t");
                            }
                            else
                            {
                                sw.Write("\t");
                            }
                        }
                        sw.WriteLine();
                    }

                    sw.Close();
                    reg_state = 2;
                    string filepathaurl = Downloadpath + "\\" + filename;
                    // Started in the background with the real path captured before Downloadpath is
                    // rewritten for display.
                    Task.Run(() => { return Save(filename, filepathaurl); });
                    Downloadpath = "Location: " + Downloadpath + "\\" + filename;
                    reg_text = "Agent Status Report CSV File Downloaded Successfully";
                    // Unlike ExportToXLS, this method re-renders on success itself, and
                    // DownloadToCSV re-renders again afterwards.
                    StateHasChanged();
                }
                catch (Exception ex)
                {
                    Downloadpath = "";
                    reg_state = 3;
                    reg_text = "Agent Status Report CSV File Download Failed.";
                    StateHasChanged();
                    _log.Error("Page: AgentStatusReport.razor.cs; Method:ExportToCSV() : " + ex.Message);
                }

            }
            catch (Exception ex)
            {
                Downloadpath = "";
                reg_state = 3;
                reg_text = "Agent Status Report CSV File Download Failed.";
                StateHasChanged();
                _log.Error("Page: AgentStatusReport.razor.cs; Method:ExportToCSV() : " + ex.Message);
            }
        }



        /// <summary>
        /// Maps null and DBNull to 0 and converts anything else with Convert.ToInt32. For example,
        /// "42" gives 42 and the double 3.6 rounds to 4. Non-numeric text throws FormatException,
        /// and values beyond the Int32 range throw OverflowException.
        /// </summary>
        public int CheckIntNull(object item)
        {
            int temp = 0;
            if (item == null)
            {
                temp = 0;
            }
            else if (item == System.DBNull.Value)
            {
                temp = 0;
            }
            else
            {
                temp = Convert.ToInt32(item);
            }
            return temp;
        }

        /// <summary>
        /// Maps null, DBNull and values that print as no text to false, and converts anything else
        /// with Convert.ToBoolean. "True" and "false" parse in any case and nonzero numbers give
        /// true. Text such as "yes" throws FormatException.
        /// </summary>
        public bool CheckBooleanNull(object item)
        {
            bool temp = false;
            if (item == null)
            {
                temp = false;
            }
            else if (item == System.DBNull.Value)
            {
                temp = false;
            }
            else if (Convert.ToString(item) == string.Empty)
            {
                temp = false;
            }
            else
            {
                temp = Convert.ToBoolean(item);
            }
            return temp;
        }
        /// <summary>
        /// Message shown in the popup body. It is set together with reg_state by each download
        /// path.
        /// </summary>
        public string reg_text = string.Empty;

        /// <summary>
        /// Only stores the chosen extension; the grid stays the same until Get Report runs
        /// ReloadCallLogData. The export queries read extSelected directly, so they use a new
        /// choice at once.
        /// </summary>
        private void OnSelectExt(ChangeEventArgs e)
        {
            extSelected = e.Value.ToString();
            InvokeAsync(StateHasChanged); // Refresh UI to update the form values
        }
        /// <summary>
        /// Empty until the dropdown fires onchange. No empty option is rendered, so the first
        /// listed agent appears selected while no filter is actually applied.
        /// </summary>
        private string extSelected = string.Empty;
        /// <summary>
        /// Serilog logger that tags each entry with this component type as its source context.
        /// </summary>
        private readonly ILogger _log = Log.ForContext<AgentStatusReport>();

        /// <summary>
        /// Shared settings read throughout: the report window, time zone, culture, connection
        /// string and grid colour. Changes made here are written back into it.
        /// </summary>
        [Inject]
        private IUserSettings _mySettings { get; set; }

        [Inject]
        private IJSRuntime JsRuntime { get; set; }

        /// <summary>
        /// Set in BuildRenderTree from reg_state before the style block is emitted, so the popup
        /// icon and the .modal-header background in the same render use the new colour.
        /// </summary>
        private string popupColor = "bgColorBlue";
        [Inject]
        private NavigationManager NavigationManager { get; set; }

        private string errors = string.Empty;

        private DateTime DateTimeValue { get; set; } = DateTime.Now;

        public DateTime EndTime1 { get; set; } = DateTime.Now;

        /// <summary>
        /// Dropdown entry for one system time zone: Value holds the zone Id, and Text holds the
        /// display name with any double quotes removed.
        /// </summary>
        public class AllTimeZones
        {
            public string Value { get; set; }
            public string Text { get; set; }
        }

        /// <summary>
        /// Filled once during initialization; the time-zone dropdown renders one option per entry.
        /// </summary>
        public List<AllTimeZones> timeZones = new List<AllTimeZones>();

        /// <summary>
        /// Sent as the select's value, so the saved zone shows as selected only when the setting
        /// holds the same display-name text the options use.
        /// </summary>
        public string selectedTimeZone { get; set; }

        /// <summary>
        /// Saves the posted display name to settings and resolves it to a TimeZoneInfo. Unlike
        /// initialization and reload, there is no local-zone fallback here, so an unmatched name
        /// leaves serverTimeZone null until the next reload resolves it again. Exceptions are
        /// swallowed without logging.
        /// </summary>
        private async Task OnSelectTimeZone(ChangeEventArgs e)
        {
            try
            {
                string serverTimeZoneId = e.Value.ToString();

                // Store the selected time zone in settings
                _mySettings.SelectedTimezone = serverTimeZoneId;

                var timeZonesFull = TimeZoneInfo.GetSystemTimeZones(); // All time zones
                serverTimeZone = timeZonesFull.FirstOrDefault(tz =>
                    tz.Id.Equals(serverTimeZoneId.ToString(), StringComparison.OrdinalIgnoreCase) ||
                    tz.DisplayName.Equals(serverTimeZoneId.ToString(), StringComparison.OrdinalIgnoreCase));

                StateHasChanged();
            }
            catch (Exception)
            {
            }

        }

        // Define properties and methods
        private DateTime ReportStartTime;
        /// <summary>
        /// ReportStartTime and ReportEndTime are set only by the Excel and CSV downloads and are
        /// read by the PDF header. StartTime and EndTime hold the default window strings passed to
        /// Initdates on first render.
        /// </summary>
        private DateTime ReportEndTime;
        private string StartTime, EndTime;
        DateTime serverStartTime;
        /// <summary>
        /// Target zone for the StartTime and EndTime conversion in both text exports.
        /// </summary>
        TimeZoneInfo serverTimeZone;
        CultureInfo[] availableCultures;
        string selectedCultureName;

        // Method to handle culture change
        private void OnCultureChanged(ChangeEventArgs e)
        {
            // Stores the chosen culture name in settings first, then builds a CultureInfo from it.
            // The options come from availableCultures, so the names are ones the runtime knows; an
            // exception here is swallowed without logging.
            try
            {
                string selectedCultureName = e.Value.ToString();

                // Store the selected culture name in _mySettings.SelectedCulture
                _mySettings.SelectedCulture = selectedCultureName;

                // Parse the culture name into CultureInfo
                CultureInfo selectedCulture = new CultureInfo(selectedCultureName);

                // Trigger state change to reflect the changes in the UI
                StateHasChanged();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the whole page. Layout: a header table with a download row and a filter row, then
        /// the DevExpress grid, then the status popup when reg_state is nonzero, then a style
        /// block. Blazor's diffing keys on the sequence numbers, so each call site must keep its
        /// own fixed number. Loops reuse the same numbers on each pass (32–34, 56–58, 68–70), which
        /// is expected; new call sites need numbers not used elsewhere.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "html");
            builder.OpenElement(1, "body");
            builder.AddMarkupContent(2, "<div id=\"spacerDiv\">&nbsp;</div>\r\n    ");
            builder.OpenElement(3, "table");
            builder.AddAttribute(4, "style", "width: 100%;");

            // Download icons, extension and report period
            builder.OpenElement(5, "tr");
            builder.AddAttribute(6, "style", "background-color: #f0f3f4;");
            builder.OpenElement(7, "td");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "row");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "col-md-1");
            builder.OpenElement(12, "img");
            builder.AddAttribute(13, "src", "Images/excel-file.png");
            builder.AddAttribute(14, "alt", "Excel Icon");
            builder.AddAttribute(15, "style", "width: 32px; height: 30px;");
            // Clicking the Excel icon runs the async export through EventCallback, which
            // re-renders the component when the returned task completes.
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DownloadToExcelAsync()));
            builder.AddAttribute(17, "title", "Download for Excel file");
            builder.CloseElement();
            builder.AddMarkupContent(18, "\r\n                   \r\n                        ");
            builder.OpenElement(19, "img");
            builder.AddAttribute(20, "src", "Images/CSV.png");
            builder.AddAttribute(21, "style", "width: 25px; height: 30px;");
            // The CSV handler is synchronous, so the EventCallback re-render follows as soon as it
            // returns.
            builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DownloadToCSV));
            builder.AddAttribute(23, "title", "Download for Csv file");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(24, "\r\n                    ");
            builder.AddMarkupContent(25, "<div class=\"col-md-1\"><label for=\"extension\" class=\"col-form-label\" style=\"white-space: nowrap;font-size: 13px;\">Select Extension:</label></div>\r\n                    ");
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "col-md-3");
            builder.OpenElement(28, "select");
            builder.AddAttribute(29, "class", "form-control");
            builder.AddAttribute(30, "id", "extension");
            builder.AddAttribute(31, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnSelectExt));
            // When the extension list failed to load, the select is rendered with no options.
            if (objExtInfo != null)
            {
                foreach (var ext in objExtInfo)
                {
                    builder.OpenElement(32, "option");
                    builder.AddAttribute(33, "value", ext.Extension);
                    builder.AddContent(34, ext.AgentName);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(35, "\r\n                    ");
            builder.AddMarkupContent(36, "<div class=\"col-md-1\"><label for=\"dtstart\" class=\"col-form-label\" style=\"white-space: nowrap;font-size: 13px;\">Report Start Time:</label></div>\r\n                    ");
            // The two datetime-local inputs are plain markup with no Blazor binding, and nothing
            // in this class reads their values. The exports take their window from
            // _mySettings.StartTime and _mySettings.EndTime.
            builder.AddMarkupContent(37, "<div class=\"col-md-2\"><input type=\"datetime-local\" id=\"dtstart\" class=\"form-control\" name=\"reportstart\" min=\"2016-01-01T00:00\"></div>\r\n                    ");
            builder.AddMarkupContent(38, "<div class=\"col-md-1\"><label for=\"dtEnd\" class=\"col-form-label\" style=\"white-space: nowrap;font-size: 13px;\">Report End Time:</label></div>\r\n                    ");
            builder.AddMarkupContent(39, "<div class=\"col-md-2\"><input type=\"datetime-local\" id=\"dtEnd\" class=\"form-control\" name=\"reportEnd\" min=\"2016-01-01T00:00\"></div>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(40, "\r\n\r\n        ");

            // Time zone, culture and report button
            builder.OpenElement(41, "tr");
            builder.AddAttribute(42, "style", "background-color: #f0f3f4;");
            builder.OpenElement(43, "td");
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "row");
            builder.AddMarkupContent(46, "<div class=\"col-md-1\">&nbsp;</div>\r\n                    ");
            builder.AddMarkupContent(47, "<div class=\"col-md-1\"><label for=\"timezone\" class=\"col-form-label\" style=\"white-space: nowrap;font-size: 13px;\">Select Time Zone:</label></div>\r\n                    ");
            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "col-md-3");
            builder.AddAttribute(50, "style", "width:inherit !important");
            builder.OpenElement(51, "select");
            builder.AddAttribute(52, "class", "form-control");
            builder.AddAttribute(53, "id", "timezone");
            builder.AddAttribute(54, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnSelectTimeZone));
            // The select's value is compared with the option values, which are display names, not
            // zone Ids.
            builder.AddAttribute(55, "value", selectedTimeZone);
            foreach (var zone in timeZones)
            {
                builder.OpenElement(56, "option");
                // Posting the display name is why every zone lookup in this class also compares
                // against DisplayName.
                builder.AddAttribute(57, "value", zone.Text);
                builder.AddContent(58, zone.Text);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(59, "\r\n                    ");
            builder.AddMarkupContent(60, "<div class=\"col-md-1\"><label for=\"culture\" class=\"col-form-label\" style=\"white-space: nowrap;font-size: 13px;\">Select Culture:</label></div>\r\n                    ");
            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "col-md-2");
            builder.OpenElement(63, "select");
            builder.AddAttribute(64, "class", "form-control");
            builder.AddAttribute(65, "id", "culture");
            builder.AddAttribute(66, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnCultureChanged));
            builder.AddAttribute(67, "value", selectedCultureName);
            foreach (var cultureItem in availableCultures)
            {
                builder.OpenElement(68, "option");
                // The culture object's ToString gives its name, which becomes both the option
                // value and the label, and is the value OnCultureChanged receives.
                builder.AddAttribute(69, "value", (object)cultureItem);
                builder.AddContent(70, (object)cultureItem);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(71, "\r\n                    ");
            builder.AddMarkupContent(72, "<div class=\"col-md-1\">&nbsp;</div>\r\n                    ");
            builder.OpenElement(73, "div");
            builder.AddAttribute(74, "class", "col-md-2");
            builder.OpenElement(75, "input");
            builder.AddAttribute(76, "type", "button");
            builder.AddAttribute(77, "class", "btn btn-primary");
            // The button background takes its colour from the GridColor setting, forced with
            // !important.
            builder.AddAttribute(78, "style", "margin-bottom: 8px; background-color:" + _mySettings.GridColor + " !important");
            builder.AddAttribute(79, "value", "Get Report");
            // The lambda discards ReloadCallLogData's result, because that method is async void;
            // the method performs its own final re-render.
            builder.AddAttribute(80, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ReloadCallLogData()));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(81, "\r\n\r\n\r\n\r\n\r\n\r\n    ");
            builder.AddMarkupContent(82, "<div id=\"spacerDiv\">&nbsp;</div>\r\n    ");
            builder.AddMarkupContent(83, "<div id=\"spacerDiv\">&nbsp;</div>\r\n\r\n    ");

            // Agent status grid
            builder.OpenElement(84, "div");
            builder.AddAttribute(85, "style", "border: 1px solid #dee2e6;color: white;font-size: 15px;");
            builder.OpenComponent<DevExpress.Blazor.DxGrid>(86);
            // Bound to the current list reference; ReloadCallLogData assigns a new list and then
            // re-renders, which gives the grid the new rows.
            builder.AddAttribute(87, "Data", (object)agentStatusInfo);
            builder.AddAttribute(88, "PagerVisible", true);
            builder.AddAttribute(89, "PageSize", 20);
            builder.AddAttribute(90, "ShowFilterRow", true);
            builder.AddAttribute(91, "ShowGroupPanel", true);
            builder.AddAttribute(92, "ToolbarTemplate", (RenderFragment<DevExpress.Blazor.GridToolbarTemplateContext>)(context => header => header.AddMarkupContent(93, "<a>Agent Status Log</a>")));
            // Seven columns. Each FieldName must match a property name on AgentStatusData, because
            // the grid binds to it by name when it runs. Captions can be changed freely.
            builder.AddAttribute(95, "Columns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<DevExpress.Blazor.DxGridDataColumn>(96);
                columns.AddAttribute(97, "TextAlignment", DevExpress.Blazor.GridTextAlignment.Center);
                columns.AddAttribute(98, "Caption", "Extension");
                columns.AddAttribute(99, "FieldName", "Extension");
                columns.CloseComponent();
                columns.AddMarkupContent(100, "\r\n                ");
                columns.OpenComponent<DevExpress.Blazor.DxGridDataColumn>(101);
                columns.AddAttribute(102, "TextAlignment", DevExpress.Blazor.GridTextAlignment.Left);
                columns.AddAttribute(103, "Caption", "Agent Name");
                columns.AddAttribute(104, "FieldName", "AgentName");
                columns.CloseComponent();
                columns.AddMarkupContent(105, "\r\n                ");
                columns.OpenComponent<DevExpress.Blazor.DxGridDataColumn>(106);
                columns.AddAttribute(107, "TextAlignment", DevExpress.Blazor.GridTextAlignment.Left);
                columns.AddAttribute(108, "Caption", "BRIVOLIA Status");
                columns.AddAttribute(109, "FieldName", "PreviousStatus");
                columns.CloseComponent();
                columns.AddMarkupContent(110, "\r\n                ");
                columns.OpenComponent<DevExpress.Blazor.DxGridDataColumn>(111);
                columns.AddAttribute(112, "TextAlignment", DevExpress.Blazor.GridTextAlignment.Center);
                columns.AddAttribute(113, "Caption", "Start Time");
                columns.AddAttribute(114, "FieldName", "StartTime");
                columns.CloseComponent();
                columns.AddMarkupContent(115, "\r\n                ");
                columns.OpenComponent<DevExpress.Blazor.DxGridDataColumn>(116);
                columns.AddAttribute(117, "TextAlignment", DevExpress.Blazor.GridTextAlignment.Center);
                columns.AddAttribute(118, "Caption", "End Time");
                columns.AddAttribute(119, "FieldName", "EndTime");
                columns.CloseComponent();
                columns.AddMarkupContent(120, "\r\n                ");
                columns.OpenComponent<DevExpress.Blazor.DxGridDataColumn>(121);
                columns.AddAttribute(122, "TextAlignment", DevExpress.Blazor.GridTextAlignment.Center);
                columns.AddAttribute(123, "Caption", "Duration");
                columns.AddAttribute(124, "FieldName", "Duration");
                columns.CloseComponent();
                columns.AddMarkupContent(125, "\r\n                ");
                columns.OpenComponent<DevExpress.Blazor.DxGridDataColumn>(126);
                columns.AddAttribute(127, "TextAlignment", DevExpress.Blazor.GridTextAlignment.Left);
                columns.AddAttribute(128, "Caption", "Custom Status");
                columns.AddAttribute(129, "FieldName", "CustomStatus");
                columns.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // Download status popup
            if (reg_state != 0)
            {
                // Any other nonzero value leaves popupColor at its previous colour.
                switch (reg_state)
                {
                    case 1:
                        popupColor = "dodgerblue";
                        break;
                    case 2:
                        popupColor = "green";
                        break;
                    case 3:
                        popupColor = "red";
                        break;
                }

                builder.OpenComponent<DevExpress.Blazor.DxPopup>(130);
                builder.AddAttribute(131, "HeaderTemplate", (RenderFragment<DevExpress.Blazor.IPopupElementInfo>)(context => headerBuilder =>
                {
                    headerBuilder.OpenElement(132, "div");
                    headerBuilder.AddAttribute(133, "class", "custom-header modal-header");
                    headerBuilder.OpenElement(134, "span");
                    headerBuilder.AddAttribute(135, "class", "oi oi-info circle");
                    headerBuilder.AddAttribute(136, "style", "color:" + popupColor + "; font-size: 15px;");
                    headerBuilder.CloseElement();
                    headerBuilder.AddMarkupContent(137, "\r\n                    &nbsp;&nbsp;&nbsp;Agent Status Report\r\n                    ");
                    headerBuilder.OpenElement(138, "a");
                    headerBuilder.AddAttribute(139, "class", "close-button oi oi-x text-white");
                    headerBuilder.AddAttribute(140, "href", "javascript:;");
                    headerBuilder.AddAttribute(141, "aria-hidden", "true");
                    headerBuilder.AddAttribute(142, "role", "button");
                    headerBuilder.AddAttribute(143, "aria-label", "Close popup");
                    // After this callback, EventCallback re-renders the component, and with
                    // reg_state 0 the popup is left out.
                    headerBuilder.AddAttribute(144, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { reg_state = 0; }));
                    headerBuilder.CloseElement();
                    headerBuilder.CloseElement();
                }));
                builder.AddAttribute(145, "ChildContent", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenElement(146, "p");
                    contentBuilder.AddContent(147, reg_text);
                    contentBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(148, "\r\n");

            // Page styles
            builder.OpenElement(149, "style");
            builder.AddAttribute(150, "type", "text/css");
            // The style block mixes fixed CSS with runtime values: the grid colour sets header
            // backgrounds, and popupColor sets the modal header background for the current
            // download state.
            builder.AddMarkupContent(151, "\r\n    .container {\r\n        margin-top: 40px;\r\n    }\r\n\r\n    .btn-primary {\r\n        width: 100%;\r\n    }\r\n\r\n    .col-form-label {\r\n        line-height: 1 !important;\r\n    }\r\n\r\n    .form-control {\r\n        font-size: 15px !important;\r\n    }\r\n\r\n    .content {\r\n        padding-top: 0.1rem !important;\r\n    }\r\n\r\n    .top-row {\r\n        height: 3.5rem;\r\n    }\r\n\r\n\r\n    tfoot {\r\n        color: black;\r\n        font-size: 17px;\r\n    }\r\n\r\n    .main {\r\n        overflow: hidden;\r\n        overflow-x: scroll;\r\n    }\r\n\r\n    th {\r\n        padding-bottom: 25px;\r\n        word-break: break-word;\r\n        line-height: 1.1;\r\n        text-align: center;\r\n        font-weight: normal !important;\r\n    }\r\n\r\n    th, td {\r\n        text-align: left;\r\n        padding: 8px;\r\n    }\r\n\r\n    table {\r\n        border-collapse: collapse;\r\n        border-spacing: 0;\r\n        width: 100%;\r\n        border: 1px solid #ddd;\r\n    }\r\n\r\n    tr:nth-child(even) {\r\n        background-color: #E5E7E9;\r\n    }\r\n\r\n    .table thead th {\r\n        border-left: 1px solid #dee2e6;\r\n        background-color: ");
            builder.AddContent(152, _mySettings.GridColor);
            builder.AddMarkupContent(153, " !important;\r\n        color: white;\r\n        /*        font-size: 14px;*/\r\n        font-weight: normal !important;\r\n        font-size: 18px !important;\r\n        font-family: 'Source Sans Pro', 'Helvetica Neue', Helvetica, Arial, sans-serif !important;\r\n    }\r\n\r\n    .table td {\r\n        padding: 0;\r\n        border-left: 1px solid #dee2e6;\r\n    }\r\n\r\n    .pl-4, .px-4 {\r\n        padding-left: 0.5rem !important;\r\n    }\r\n\r\n    html, body {\r\n        font-family: 'Source Sans Pro', 'Helvetica Neue', Helvetica, Arial, sans-serif !important;\r\n        font-size: 14px;\r\n        font-weight: 300;\r\n        color: rgb(88, 102, 110);\r\n        background-color: #F0F3F4;\r\n    }\r\n\r\n    ul ul a {\r\n        font-size: 0.9em !important;\r\n        padding-left: 30px !important;\r\n        background: #6d7fcc;\r\n    }\r\n\r\n    ul.CTAs {\r\n        padding: 20px;\r\n    }\r\n\r\n        ul.CTAs a {\r\n            text-align: center;\r\n            font-size: 0.9em !important;\r\n            display: block;\r\n            border-radius: 5px;\r\n            margin-bottom: 5px;\r\n        }\r\n\r\n    a.download {\r\n        background: #fff;\r\n        color: #7386D5;\r\n    }\r\n\r\n    a.article,\r\n    a.article:hover {\r\n        background: #6d7fcc !important;\r\n        color: #fff !important;\r\n    }\r\n\r\n    /* ---------------------------------------------------\r\n                            CONTENT STYLE\r\n                        ----------------------------------------------------- */\r\n\r\n    #content {\r\n        width: 100%;\r\n        padding: 20px;\r\n        min-height: 100vh;\r\n        transition: all 0.3s;\r\n    }\r\n\r\n    /* ---------------------------------------------------\r\n                            MEDIAQUERIES\r\n                        ----------------------------------------------------- */\r\n\r\n\r\n    .col-sm-3 {\r\n        max-width: 100% !important;\r\n    }\r\n\r\n    .table thead th {\r\n        font-weight: normal !important;\r\n        border-left: 1px solid #dee2e6;\r\n        border-bottom: 1px solid #dee2e6 !important;\r\n        text-align: center;\r\n        font-size: 18px !important;\r\n    }\r\n\r\n    .dataTables_length {\r\n        display: none !important;\r\n    }\r\n\r\n    .dataTables_filter {\r\n        display: none !important;\r\n    }\r\n\r\n    .dxbs-gridview .dxbs-nbb, .dxbs-gridview > .card .dxbs-table > thead > tr > th, .dxbs-gridview > .card .dxbs-table > thead > tr > td {\r\n        border-bottom-width: 0;\r\n        height: 30px !important;\r\n    }\r\n\r\n    .card {\r\n        border: 1px solid white;\r\n    }\r\n\r\n    .dxbs-gridview > .card > .card-header {\r\n        font-weight: normal !important;\r\n        color: white !important;\r\n        text-align: center;\r\n        background-color: ");
            builder.AddContent(154, MySettings.GridColor);
            builder.AddMarkupContent(155, " !important;\r\n        font-size: 18px !important;\r\n    }\r\n\r\n    th div a {\r\n        color: white !important;\r\n    }\r\n\r\n    .dxbs-gridview > .card > .table-bordered, .dxbs-gridview > .card > div:not(.dxgvHSDC):not(.dxgvCSD) > .table-bordered {\r\n        border-left: 0;\r\n        border-right: 0;\r\n        font-size: 18px !important;\r\n    }\r\n\r\n    .dxbs-fixed-header-content > a, .dxbs-fixed-header-content > span {\r\n        font-weight: 400;\r\n    }\r\n\r\n    .modal-header {\r\n        color: white !important;\r\n    }\r\n\r\n    table, tr, td {\r\n        padding: 7px 5px 0 5px !important;\r\n        /* white-space: nowrap;*/\r\n    }\r\n\r\n    .required {\r\n        color: red;\r\n    }\r\n\r\n    .modal-header {\r\n        background-color: ");
            builder.AddContent(156, popupColor);
            builder.AddMarkupContent(157, ";\r\n        padding: 5px 0 5px 10px;\r\n        border: 0;\r\n    }\r\n\r\n    div {\r\n        color: black !important;\r\n    }\r\n\r\n     .select2-container {\r\n       \r\n        width: 100% !important;\r\n        height: 100% !important;\r\n    }\r\n\r\n    .select2-container .select2-selection--single {\r\n         \r\n    height: 32px !important;\r\n    }\r\n\r\n");
            builder.CloseElement();
        }


        /// <summary>
        /// The JavaScript setup runs only after the first render, because interop calls are
        /// available only once the component has rendered. Later renders skip it, and failures are
        /// only logged.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            try
            {
                if (firstRender)
                {
                    // Hands the default window strings from initialization to the page script.
                    await JsRuntime.InvokeVoidAsync("Initdates", StartTime, EndTime);
                    await this.JsRuntime.InvokeVoidAsync("initializeSelect2");


                }
                await base.OnAfterRenderAsync(firstRender);
            }
            catch (Exception ex)
            {
                // Log error
                _log.Error($"Page Name: CallLogReport.razor; Method: OnAfterRenderAsync(), ERROR: '{ex.Message}'");
            }
        }

        /// <summary>
        /// Calls the page script before each reload. Errors are logged and not rethrown, so
        /// ReloadCallLogData continues.
        /// </summary>
        public async Task GetDateRanges()
        {
            try
            {

                await JsRuntime.InvokeVoidAsync("GetDateRanges");
            }
            catch (Exception ex)
            {
                // Log error
                _log.Error($"Page Name: CallLogReport.razor; Method: GetDateRanges(), ERROR: '{ex.Message}'");
            }
        }


        private bool isDownloading = false;

        /// <summary>
        /// Passes the file name and its bytes as a base64 string to the page script's SaveFile.
        /// Base64 grows the data by a third: a 3,000-byte file becomes 4,000 characters.
        /// </summary>
        public async Task SaveAsBase64(string fileName, string base64String)
        {
            await JsRuntime.InvokeVoidAsync("SaveFile", fileName, base64String);
        }


        /// <summary>
        /// Runs during each reload to re-initialize the page script's select boxes. Errors are
        /// logged and not rethrown.
        /// </summary>
        public async Task OnChangesValuesofCultureAndTimezones()
        {
            try
            {
                await this.JsRuntime.InvokeVoidAsync("initializeSelect2");
            }
            catch (Exception ex)
            {
                // Log error
                _log.Error($"Page Name: AgentStatusReport.razor; Method: OnChangesValuesofCultureAndTimezones(), ERROR: '{ex.Message}'");
            }
        }
    }



}

/*
 * Blazor page that shows call log records in a DevExpress grid and exports them as tab-separated
 * text under .xls or .csv names, or as a PDF. On load it fills the time zone and culture lists,
 * writes a default 30-day range into the shared user settings, and loads extensions and call rows
 * through IDataAccess. The Excel and CSV handlers query the CallLog_Day and CallLog tables for the
 * range held in _mySettings and build a DataTable. They pass it to ExportToXLS or ExportToCSV,
 * which write a server-side file with call times shifted into serverTimeZone, then hand it through
 * Save to the browser's SaveFile script. The reg_state and reg_text fields drive a status popup in
 * the render tree, and serverTimeZone is resolved on load and on Get Report, then shared by both
 * export writers.
 */
using _BRIVOLIA_Competitive_Wallboard.Models;
using _BRIVOLIA_Competitive_Wallboard.Services;
using iTextSharp.text.pdf;
using iTextSharp.text;
using Microsoft.AspNetCore.Components;
using System.Data.SqlClient;
using Serilog;
using System.Data;
using System.Globalization;
using System.Text;
using Microsoft.JSInterop;
using Font = iTextSharp.text.Font;
using Rectangle = iTextSharp.text.Rectangle;
using _BRIVOLIA_Competitive_Wallboard.Settings;

namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    /// <summary>
    /// All markup comes from the BuildRenderTree override further down. The route attribute makes
    /// the page reachable at /CallLogReport, and the layout attribute wraps it in MainLayout.
    /// </summary>
    [Layout(typeof(_BRIVOLIA_Competitive_Wallboard.Shared.MainLayout))]
    [Route("/CallLogReport")]
    public class CallLogReport:ComponentBase
    {
        /// <summary>
        /// Serilog logger tagged with this page type as source context. Every catch block in the
        /// page reports only ex.Message through it, so stack traces are not written.
        /// </summary>
        private readonly ILogger _log = Log.ForContext<CallLogReport>();
        /// <summary>
        /// Rows for the on-screen grid, filled by GeCallLogData1 on load and on Get Report.
        /// DownloadToPDF prints this list as it stands, while the Excel and CSV exports query the
        /// database themselves. It stays null until the first load succeeds.
        /// </summary>
        private List<CallLogData> agentCallLogData = null;
        /// <summary>
        /// Entries for the Select Extension dropdown; each item supplies the option value
        /// (Extension) and its visible text (AgentName). When null, the dropdown renders with no
        /// options.
        /// </summary>
        private List<AgentStatusData> objExtInfo = null;
        /// <summary>
        /// Shared user settings. This page reads the connection string, grid colour, time zone,
        /// culture and report range from it, and writes the default range, the selected zone and
        /// the selected culture back into it.
        /// </summary>
        [Inject] private IUserSettings _mySettings { get; set; } = null!;
        [Inject] public IDataAccess _dataAccess { get; set; } = null!;
        /// <summary>
        /// Holds the server-side download folder while an export runs. After success it is
        /// overwritten with a "Location: ..." message, and on failure it is cleared, so its meaning
        /// depends on where in an export it is read.
        /// </summary>
        public string Downloadpath = string.Empty;
        /// <summary>
        /// Extension picked in the dropdown. Empty means every extension: the exports then add no
        /// extension filter to their SQL, and GeCallLogData1 receives the empty string.
        /// </summary>
        string extSelected = string.Empty;
        /// <summary>
        /// Range bounds as text in yyyy-MM-dd'T'HH:mm:ss form, the same shape a datetime-local
        /// input uses; they are handed to the Initdates script after the first render.
        /// </summary>
        private string StartTime;
        private string EndTime;
        private string reg_text = string.Empty;
        private string popupColor = "bgColorBlue";
        private string errors = string.Empty;
        /// <summary>
        /// Popup state read by BuildRenderTree: 0 hides the popup, 1 is in progress (dodger blue),
        /// 2 is success (green) and 3 is failure (red). The popup's close link puts it back to 0.
        /// </summary>
        private int reg_state;
        /// <summary>
        /// Set only by DownloadToExcel and DownloadToCSV from the settings strings. DownloadToPDF
        /// prints whatever values they last held, which are DateTime.MinValue if neither export has
        /// run yet.
        /// </summary>
        private DateTime ReportStartTime;
        private DateTime ReportEndTime;
        /// <summary>
        /// Time zone choices built once in OnInitializedAsync, in the order
        /// TimeZoneInfo.GetSystemTimeZones returns them. The dropdown uses each entry's Text as
        /// both option value and caption.
        /// </summary>
        public List<AllTimeZones> timeZones = new List<AllTimeZones>();
        private DateTime serverStartTime;
        /// <summary>
        /// Zone that ExportToXLS and ExportToCSV convert call times into. It is resolved from
        /// _mySettings.SelectedTimezone only in OnInitializedAsync and ReloadCallLogData, so a new
        /// choice in the dropdown affects exports only after Get Report is pressed.
        /// </summary>
        private TimeZoneInfo serverTimeZone;
        /// <summary>
        /// All cultures known to the runtime, listed in the culture dropdown; the chosen one is
        /// kept by name in selectedCultureName and in _mySettings.SelectedCulture.
        /// </summary>
        private CultureInfo[] availableCultures;
        private string selectedCultureName;
        /// <summary>
        /// Builds the time zone list first, then resolves the zone and culture, sets a default
        /// 30-day range in the settings, and loads extension and call data. Any exception,
        /// including a culture name the runtime rejects, skips every remaining step and is only
        /// logged, so later fields keep their defaults.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Per-user Downloads folder of the account the server process runs under, built
                // from Environment.UserName; for a process user named svc this gives
                // C:\Users\svc\Downloads.
                Downloadpath = string.Format("C:\\Users\\{0}\\Downloads", System.Environment.UserName);
                availableCultures = CultureInfo.GetCultures(CultureTypes.AllCultures);
                foreach (TimeZoneInfo timeZoneInfo1 in TimeZoneInfo.GetSystemTimeZones())
                {
                    // Double quotes are removed from the display name before it is stored as Text.
                    // Because Text is what the dropdown submits, a name that contained quotes
                    // would match neither Id nor DisplayName in the lookup below.
                    var timezonenameText = timeZoneInfo1.DisplayName.Replace("\"", "");
                    timeZones.Add(new AllTimeZones
                    {
                        Value = timeZoneInfo1.Id,
                        Text = timezonenameText
                    });
                }
                var destinationTzinfos = TimeZoneInfo.GetSystemTimeZones();

                // Find the corresponding TimeZoneInfo
                string serverTimeZoneId = _mySettings.SelectedTimezone;
                // The setting is matched case-insensitively against both Id and DisplayName, so it
                // may hold either an Id or the display text that the time zone dropdown stores. A
                // null setting throws on ToString here and lands in the catch block.
                serverTimeZone = destinationTzinfos.FirstOrDefault(tz =>
                    tz.Id.Equals(serverTimeZoneId.ToString(), StringComparison.OrdinalIgnoreCase) ||
                    tz.DisplayName.Equals(serverTimeZoneId.ToString(), StringComparison.OrdinalIgnoreCase));

                // Throws CultureNotFoundException for a name the runtime does not recognise, which
                // ends initialization in the catch block.
                var rsldtCultureInfo = new CultureInfo(_mySettings.SelectedCulture);

                // No match, for example an empty setting, falls back to the server's own local
                // zone.
                if (serverTimeZone == null)
                {
                    serverTimeZone = TimeZoneInfo.Local;
                }
                if (rsldtCultureInfo == null)
                    rsldtCultureInfo = new CultureInfo("en-US");

                // The default range is the 30 days ending now on the server clock, keeping the
                // current time of day for both ends. Both strings are also written to the
                // settings, which is where the Excel and CSV exports read the range from.
                StartTime = DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd'T'HH:mm:ss");
                _mySettings.StartTime = StartTime;
                EndTime = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss");
                _mySettings.EndTime = EndTime;

                // The extension list and grid rows come from IDataAccess; the empty extSelected is
                // passed here because nothing has been chosen yet.
                objExtInfo = await _dataAccess.extensionLists();
                agentCallLogData = await _dataAccess.GeCallLogData1(extSelected);
                // Seeds the two dropdowns' selected values from the settings so they render
                // showing the stored zone and culture.
                selectedTimeZone = _mySettings.SelectedTimezone;
                selectedCultureName = _mySettings.SelectedCulture;
            }
            catch (Exception ex)
            {
                // Only the message is logged. Fields set before the failure keep their values, and
                // agentCallLogData stays null, giving an empty grid.
                _log.Error("Page: CallLogReport.razor.cs; Method:OnInitializedAsync() : " + ex.Message);
            }

        }

        /// <summary>
        /// Reads extensions straight from the Agent table into CallLogData items. The UNION adds
        /// one row with an empty Extension and empty name and removes duplicate pairs. The list
        /// therefore holds a blank entry, which matches the empty extSelected that means all
        /// extensions, plus one entry per distinct extension and name. SQL Server gives no
        /// guaranteed order for a UNION without ORDER BY.
        /// </summary>
        private List<CallLogData> extensionLists()
        {
            List<CallLogData> lst = new List<CallLogData>();
            using (SqlConnection objSqlConnection = new SqlConnection(_mySettings.ConnectionString))
            {
                SqlCommand MyCommand = new SqlCommand(@"SELECT '' as Extension ,'' as AgentName FROM [Agent]  union  SELECT [Extension] as Extension,AgentName FROM [Agent];", objSqlConnection);
                objSqlConnection.Open();
                SqlDataReader MyReader = MyCommand.ExecuteReader();
                while (MyReader.Read())
                {
                    CallLogData rsl = new CallLogData();
                    rsl.Extension = MyReader["Extension"].ToString();
                    // The caption joins extension and name with a space: extension 201 with agent
                    // name Sales gives "201 Sales", while the blank row gives a single space.
                    rsl.AgentName = MyReader["Extension"].ToString() + " " + MyReader["AgentName"].ToString();
                    lst.Add(rsl);
                }
            }
            return lst;
        }

        /// <summary>
        /// Handler for the Get Report button. It refreshes the date range through script, reloads
        /// the grid rows for the chosen extension, re-resolves serverTimeZone from the current
        /// setting, and queues a re-render. As an async void method its exceptions cannot reach the
        /// caller; the catch block only logs them.
        /// </summary>
        public async void ReloadCallLogData()
        {
            try
            {
                #pragma warning disable CS4014
                // GetDateRanges swallows its own script errors, so the reload goes ahead even if
                // that call fails. The one-second Thread.Sleep then blocks the current thread
                // before the data call.
                await GetDateRanges();
                Thread.Sleep(1000);
                // Grid rows are replaced only here and in OnInitializedAsync; the PDF export
                // prints whatever this assignment left.
                agentCallLogData = await _dataAccess.GeCallLogData1(extSelected);
                var destinationTzinfos = TimeZoneInfo.GetSystemTimeZones();

                // Find the corresponding TimeZoneInfo
                string serverTimeZoneId = _mySettings.SelectedTimezone;
                // Same Id-or-DisplayName lookup as at load, so a zone picked in the dropdown since
                // then takes effect for the next Excel or CSV export.
                serverTimeZone = destinationTzinfos.FirstOrDefault(tz =>
                    tz.Id.Equals(serverTimeZoneId.ToString(), StringComparison.OrdinalIgnoreCase) ||
                    tz.DisplayName.Equals(serverTimeZoneId.ToString(), StringComparison.OrdinalIgnoreCase));

                if (serverTimeZone == null)
                {
                    serverTimeZone = TimeZoneInfo.Local;
                }
                var rsldtCultureInfo = new CultureInfo(_mySettings.SelectedCulture);
                if (rsldtCultureInfo == null)
                    rsldtCultureInfo = new CultureInfo("en-US");    

                // InvokeAsync queues StateHasChanged on the component's dispatcher, because after
                // the awaits above this code may not be running on it. The returned task is not
                // awaited.
                InvokeAsync(StateHasChanged);
            }
            catch (Exception ex)
            {
                _log.Error("Page: CallLogReport.razor.cs; Method:ReloadCallLogData() : " + ex.Message);
            }
        }

        /// <summary>
        /// Excel export. It shows the in-progress popup, reads the range from the settings strings,
        /// and queries both call log tables into an eight-column DataTable with display text per
        /// column. It then hands the table to ExportToXLS, which writes and delivers the file and
        /// sets the final popup state. Errors in the query or row mapping land in this method's
        /// catch and show "Download Failed.".
        /// </summary>
        public void DownloadToExcel()
        {
            try
            {
                reg_state = 1;
                reg_text = "Downloading...";
                // Queues a render so the popup shows "Downloading..." in dodger blue; the rest of
                // the method runs synchronously.
                StateHasChanged();

                // Convert.ToDateTime parses with the current culture. A settings string that does
                // not parse throws FormatException and ends the export in the catch block.
                ReportStartTime = Convert.ToDateTime(_mySettings.StartTime);
                ReportEndTime = Convert.ToDateTime(_mySettings.EndTime);

                DateTime reportTime = DateTime.Now;

                // File-name stamp: the current culture's default date-time text with spaces,
                // colons, dashes and slashes removed. Under an h:mm:ss tt time pattern, 2:07:09 PM
                // contributes 20709PM, and the date keeps only its digits. Other characters, such
                // as dots, stay.
                String reportTime1 = reportTime.ToString();
                reportTime1 = reportTime1.Replace(" ", String.Empty);
                reportTime1 = reportTime1.Replace(":", String.Empty);
                reportTime1 = reportTime1.Replace("-", String.Empty);
                reportTime1 = reportTime1.Replace("/", String.Empty);

                DataTable tbl = new DataTable();

                using (SqlConnection objSqlConnection = new SqlConnection(_mySettings.ConnectionString))
                {
                    String strextfilter = string.Empty;

                    // With an extension chosen, the same filter text is appended to both SELECTs
                    // of the UNION, so each table is limited to that extension; with none, both
                    // return every extension.
                    if (!string.IsNullOrEmpty(extSelected))
                    {
                        strextfilter = " And a.[Extension]=@Extension ";
                    }

                    _log.Information($"CallLog report. Report StartTime : '{ReportStartTime}', ReportEndTime : '{ReportEndTime}' ");
                    StringBuilder strSQL = new StringBuilder();
                    strSQL.Append(" SELECT a.[Extension], Agent.[AgentName], a.[Phone], a.[Status], a.[IsOutboundCall], a.[CallStart], a.[CallEnd], ");
                    strSQL.Append(" a.[Duration],a.RingTime FROM [CallLog_Day] a ");
                    strSQL.Append(" LEFT JOIN Agent ON Agent.Extension = a.Extension ");
                    // The bounds are written into the SQL as dd-MM-yyyy HH:mm:ss.fff text and read
                    // back by CONVERT style 103, which takes the day first, so day and month order
                    // agree on both sides. Both bounds are inclusive.
                    strSQL.Append(" WHERE a.[RingTime] >= CONVERT(datetime, '");
                    strSQL.Append(ReportStartTime.ToString("dd-MM-yyyy HH:mm:ss.fff"));
                    strSQL.Append("', 103) AND a.[RingTime] <= CONVERT(datetime, '");
                    strSQL.Append(ReportEndTime.ToString("dd-MM-yyyy HH:mm:ss.fff"));
                    strSQL.Append("', 103) ");
                    strSQL.Append(strextfilter);
                    // UNION ALL keeps every row from CallLog_Day and CallLog, including any call
                    // present in both tables.
                    strSQL.Append(" UNION ALL ");
                    strSQL.Append(" SELECT a.[Extension], Agent.[AgentName], a.[Phone], a.[Status], a.[IsOutboundCall], a.[CallStart], a.[CallEnd], ");
                    strSQL.Append(" a.[Duration],a.RingTime FROM [CallLog] a ");
                    strSQL.Append(" LEFT JOIN Agent ON Agent.Extension = a.Extension ");
                    strSQL.Append(" WHERE a.[RingTime] >= CONVERT(datetime, '");
                    strSQL.Append(ReportStartTime.ToString("dd-MM-yyyy HH:mm:ss.fff"));
                    strSQL.Append("', 103) AND a.[RingTime] <= CONVERT(datetime, '");
                    strSQL.Append(ReportEndTime.ToString("dd-MM-yyyy HH:mm:ss.fff"));
                    strSQL.Append("', 103) ");
                    strSQL.Append(strextfilter);
                    // The ORDER BY sorts the combined result of both SELECTs, newest ring time
                    // first, and that order is kept in the exported file.
                    strSQL.Append(" ORDER BY a.[RingTime] DESC ");

                    SqlCommand objCommand = new SqlCommand(strSQL.ToString(), objSqlConnection);
                    if (!string.IsNullOrEmpty(extSelected))
                    {
                        // The parameter is added under the same condition as the filter text, so
                        // the command never references @Extension without a value. One parameter
                        // serves both places it appears.
                        objCommand.Parameters.AddWithValue("@Extension", extSelected);
                    }
                    objSqlConnection.Open();
                    SqlDataReader MyReader = objCommand.ExecuteReader();

                    tbl.Clear();
                    // Column names are also keys. ExportToXLS and ExportToCSV look up "Call
                    // Start", "Call End" and "Duration" by name to apply time zone and duration
                    // formatting, so renaming one here turns that formatting off.
                    tbl.Columns.Add("Extension");
                    tbl.Columns.Add("Agent Name");
                    tbl.Columns.Add("Phone");
                    tbl.Columns.Add("Status");
                    tbl.Columns.Add("Call Type");
                    tbl.Columns.Add("Call Start");
                    tbl.Columns.Add("Call End");
                    tbl.Columns.Add("Duration");
                    while (MyReader.Read())
                    {
                        DataRow r = tbl.NewRow();
                        r["Extension"] = MyReader["Extension"].ToString();
                        r["Agent Name"] = MyReader["AgentName"].ToString();
                        r["Phone"] = MyReader["Phone"].ToString();
                        // Only a Status whose text is exactly "1" counts as answered. Any other
                        // value, including NULL, gives Not Answered with an empty Call Start and a
                        // duration of 00:00:00.
                        if (MyReader["Status"].ToString() == "1")
                        {
                            r["Status"] = "Answered";
                            r["Call Start"] = MyReader["CallStart"].ToString();

                            if (!string.IsNullOrEmpty(MyReader["Duration"].ToString()))
                            {
                                TimeSpan t = TimeSpan.FromSeconds(Convert.ToDouble(MyReader["Duration"].ToString()));
                                string answer = t.ToString(@"hh\:mm\:ss");
                                r["Duration"] = answer;
                            }
                            else
                            {
                                // A NULL Duration on an answered call reads as empty text and is
                                // written as 00:00:00.
                                TimeSpan t = TimeSpan.FromSeconds(Convert.ToDouble(0));
                                string answer = t.ToString(@"hh\:mm\:ss");
                                r["Duration"] = answer;
                            }
                        }
                        else
                        {
                            r["Status"] = "Not Answered";
                            r["Call Start"] = string.Empty;
                            TimeSpan t = TimeSpan.FromSeconds(Convert.ToDouble(0));
                            string answer = t.ToString(@"hh\:mm\:ss");
                            r["Duration"] = answer;
                        }
                        // IsOutboundCall is read back through its text form: a bit column gives
                        // True or False, which Convert.ToBoolean accepts. A NULL gives empty text,
                        // which Convert.ToBoolean rejects with FormatException, ending the whole
                        // export in the catch block.
                        if (Convert.ToBoolean(MyReader["IsOutboundCall"].ToString()))
                        {
                            r["Call Type"] = "Outbound";
                        }
                        else
                        {
                            r["Call Type"] = "Inbound";
                        }
                        // Call End is copied for answered and unanswered calls alike, as the text
                        // of the reader value; ExportToXLS later converts it to the selected zone.
                        r["Call End"] = MyReader["CallEnd"].ToString();
                        tbl.Rows.Add(r);
                    }

                    objSqlConnection.Close();
                }

                // ExportToXLS writes and delivers the file and sets reg_state to 2 or 3; the
                // render queued afterwards shows that outcome.
                ExportToXLS(tbl, "CallLogReportXLS" + reportTime1 + ".xls");
                StateHasChanged();
            }
            catch (Exception ex)
            {
                // Failures before ExportToXLS is reached clear the location, switch the popup to
                // red with a failure message, and log the exception text.
                Downloadpath = "";
                reg_state = 3;
                reg_text = "Download Failed.";
                StateHasChanged();
                _log.Error("Page: CallLogReport.razor.cs; Method:DownloadToExcel() : " + ex.Message);
            }
        }

        /// <summary>
        /// PDF export of the rows already loaded into the grid, with no new database query. It
        /// writes an A4 document into the server-side Downloads folder, then hands it to Save,
        /// which sends it to the browser and deletes it. If agentCallLogData is null, reading Count
        /// throws and the method shows the failure popup.
        /// </summary>
        public void DownloadToPDF()
        {
            string filename, filepathaurl;
            try
            {
                Downloadpath = string.Format("C:\\Users\\{0}\\Downloads", System.Environment.UserName);

                // Shares the grid's list object rather than copying it, so the PDF shows the rows
                // last loaded by GeCallLogData1, regardless of extension or range changes made
                // since.
                List<CallLogData> datasource = agentCallLogData;

                DateTime serverStartTime = DateTime.Now;
                String reportTime1 = serverStartTime.ToString();
                reportTime1 = reportTime1.Replace(" ", String.Empty);
                reportTime1 = reportTime1.Replace(":", String.Empty);
                reportTime1 = reportTime1.Replace("-", String.Empty);
                reportTime1 = reportTime1.Replace("/", String.Empty);
                filename = "CallLogReportP" + reportTime1 + ".pdf";

                // FileMode.Create overwrites a file of the same name. Names differ only by the
                // time stamp, so two exports within the same second share one path.
                using (System.IO.FileStream fs = new System.IO.FileStream(Downloadpath + "\\" + "CallLogReportP" + reportTime1 + ".pdf", System.IO.FileMode.Create))
                {

                    // A4 page with margins of 25 points left, right and top and 15 points bottom;
                    // PdfWriter streams the document into fs once it is opened.
                    Document document = new Document(iTextSharp.text.PageSize.A4, 25, 25, 25, 15);
                    PdfWriter writer = PdfWriter.GetInstance(document, fs);
                    document.Open();

                    // Two-column table of empty, borderless cells. With 20 points of spacing
                    // before and 30 after, it only adds vertical space above the report table.
                    PdfPTable tableLayout1 = new PdfPTable(2); tableLayout1.WidthPercentage = 100; tableLayout1.HorizontalAlignment = 0; tableLayout1.SpacingBefore = 20f; tableLayout1.SpacingAfter = 30f;
                    PdfPCell cell = new PdfPCell();
                    cell.Border = 0;
                    tableLayout1.AddCell(cell);
                    cell = new PdfPCell();
                    cell.Border = 0;
                    tableLayout1.AddCell(cell);
                    document.Add(tableLayout1);

                    // Main table with eight columns. The title and range rows span all eight, and
                    // the header and data rows must each add exactly eight cells in the same
                    // column order so PdfPTable wraps rows correctly.
                    PdfPTable tableLayout2 = new PdfPTable(8); tableLayout2.WidthPercentage = 100; tableLayout2.HorizontalAlignment = 0; tableLayout2.SpacingBefore = 20f; tableLayout2.SpacingAfter = 30f;
                    var strHeader = new Chunk("Call Log Report");
                    PdfPCell cell1 = new PdfPCell();
                    cell1.Colspan = 8;
                    cell1.VerticalAlignment = Element.ALIGN_TOP;
                    cell1.HorizontalAlignment = 1;
                    cell1.HorizontalAlignment = Element.ALIGN_CENTER;
                    // A 220-point left padding shifts the title to the right within the full-width
                    // row.
                    cell1.PaddingLeft = 220;
                    cell1.Border = 0;
                    cell1.AddElement(strHeader);
                    tableLayout2.AddCell(cell1);

                    // The range line uses ReportStartTime and ReportEndTime as left by the last
                    // Excel or CSV export, formatted in the server's current culture. The long run
                    // of spaces separates the two values on the line.
                    var strTime = new Chunk("Report Start Time: " + ReportStartTime.ToString() + "                          Report End Time: " + ReportEndTime.ToString());
                    PdfPCell cell2 = new PdfPCell();
                    cell2.Colspan = 8;
                    cell2.VerticalAlignment = Element.ALIGN_TOP;
                    cell2.HorizontalAlignment = 1;
                    cell2.HorizontalAlignment = Element.ALIGN_CENTER;
                    cell2.PaddingLeft = 2;
                    cell2.Border = 0;
                    cell2.AddElement(strTime);
                    tableLayout2.AddCell(cell2);

                    // Header cells with a light gray background, in the same order as the data
                    // cells added per record below.
                    PdfPCell dsCell = new PdfPCell(new Phrase("Extension"));
                    dsCell.BackgroundColor = BaseColor.LIGHT_GRAY;
                    tableLayout2.AddCell(dsCell);

                    PdfPCell dtCell = new PdfPCell(new Phrase("Agent Name"));
                    dtCell.BackgroundColor = BaseColor.LIGHT_GRAY;
                    tableLayout2.AddCell(dtCell);

                    PdfPCell profileCell = new PdfPCell(new Phrase("Phone"));
                    profileCell.BackgroundColor = BaseColor.LIGHT_GRAY;
                    tableLayout2.AddCell(profileCell);

                    PdfPCell statusCell = new PdfPCell(new Phrase("Status"));
                    statusCell.BackgroundColor = BaseColor.LIGHT_GRAY;
                    tableLayout2.AddCell(statusCell);

                    PdfPCell callTypeCell = new PdfPCell(new Phrase("Call Type"));
                    callTypeCell.BackgroundColor = BaseColor.LIGHT_GRAY;
                    tableLayout2.AddCell(callTypeCell);

                    PdfPCell callStartCell = new PdfPCell(new Phrase("Call Start"));
                    callStartCell.BackgroundColor = BaseColor.LIGHT_GRAY;
                    tableLayout2.AddCell(callStartCell);

                    PdfPCell callEndCell = new PdfPCell(new Phrase("Call End"));
                    callEndCell.BackgroundColor = BaseColor.LIGHT_GRAY;
                    tableLayout2.AddCell(callEndCell);

                    PdfPCell durationCell = new PdfPCell(new Phrase("Duration"));
                    durationCell.BackgroundColor = BaseColor.LIGHT_GRAY;
                    tableLayout2.AddCell(durationCell);

                    // Each record adds eight cells in the header's order, and an empty list leaves
                    // only the title, range and header rows. Values go in as given by CallLogData,
                    // so unlike the file exports no time zone conversion or duration reformatting
                    // happens here.
                    if (datasource.Count > 0)
                    {
                        foreach (CallLogData drs in datasource)
                        {
                            tableLayout2.AddCell(drs.Extension);
                            tableLayout2.AddCell(drs.AgentName);
                            tableLayout2.AddCell(drs.Phone);
                            tableLayout2.AddCell(drs.Status);
                            tableLayout2.AddCell(drs.IsOutboundCall);
                            tableLayout2.AddCell(Convert.ToString(drs.CallStart));
                            tableLayout2.AddCell(Convert.ToString(drs.CallEnd));
                            tableLayout2.AddCell(drs.Duration);
                        }
                    }
                    document.Add(tableLayout2);

                    // Setting CloseStream to false makes document.Close finish the PDF without
                    // closing fs. The file is then closed explicitly, so it is complete on disk
                    // before Save reads it.
                    writer.CloseStream = false;
                    document.Close();
                    fs.Close();
                    reg_state = 2;
                    filepathaurl = Downloadpath + "\\" + filename;

#pragma warning disable CS4014
                    // Save runs on a thread-pool task that is not awaited. The success message
                    // below is set right away, and errors inside Save are not caught by this
                    // method.
                    Task.Run(async () => { await Save(filename, filepathaurl); });
                    // Downloadpath now holds the user-facing message with the server path,
                    // although Save deletes the file at that path once it has read it.
                    Downloadpath = "Location: " + Downloadpath + "\\" + "CallLogReportP" + reportTime1 + ".pdf";
                    reg_text = "Call Log Report PDF File Downloaded Successfully.";
                    StateHasChanged();
                }
            }
            catch (Exception ex)
            {
                Downloadpath = "";
                reg_state = 3;
                reg_text = "Call Log Report PDF File Download Failed.";
                StateHasChanged();
                _log.Error("Page: CallLogReport.razor.cs; Method:DownloadToPDF() : " + ex.Message);
            }

        }

        /// <summary>
        /// CSV export. It builds the same query and the same DataTable as DownloadToExcel, but it
        /// does not first show the in-progress popup, and it passes the table to ExportToCSV, which
        /// skips the duration reformatting.
        /// </summary>
        public void DownloadToCSV()
        {
            try
            {
                // Same settings-to-DateTime parsing as DownloadToExcel; a string that does not
                // parse throws and shows the failure popup.
                ReportStartTime = Convert.ToDateTime(_mySettings.StartTime);
                ReportEndTime = Convert.ToDateTime(_mySettings.EndTime);

                DateTime reportTime = DateTime.Now;

                String reportTime1 = reportTime.ToString();
                reportTime1 = reportTime1.Replace(" ", String.Empty);
                reportTime1 = reportTime1.Replace(":", String.Empty);
                reportTime1 = reportTime1.Replace("-", String.Empty);
                reportTime1 = reportTime1.Replace("/", String.Empty);

                DataTable tbl = new DataTable();

                using (SqlConnection objSqlConnection = new SqlConnection(_mySettings.ConnectionString))
                {
                    String strextfilter = string.Empty;

                    if (!string.IsNullOrEmpty(extSelected))
                    {
                        strextfilter = " And a.[Extension]=@Extension ";
                    }

                    _log.Information($"CallLog report. Report StartTime : '{ReportStartTime}', ReportEndTime : '{ReportEndTime}' ");
                    StringBuilder strSQL = new StringBuilder();
                    strSQL.Append(" SELECT a.[Extension], Agent.[AgentName], a.[Phone], a.[Status], a.[IsOutboundCall], a.[CallStart], a.[CallEnd], ");
                    strSQL.Append(" a.[Duration],a.RingTime FROM [CallLog_Day] a ");
                    strSQL.Append(" LEFT JOIN Agent ON Agent.Extension = a.Extension ");
                    strSQL.Append(" WHERE a.[RingTime] >= CONVERT(datetime, '");
                    strSQL.Append(ReportStartTime.ToString("dd-MM-yyyy HH:mm:ss.fff"));
                    strSQL.Append("', 103) AND a.[RingTime] <= CONVERT(datetime, '");
                    strSQL.Append(ReportEndTime.ToString("dd-MM-yyyy HH:mm:ss.fff"));
                    strSQL.Append("', 103) ");
                    strSQL.Append(strextfilter);
                    strSQL.Append(" UNION ALL ");
                    strSQL.Append(" SELECT a.[Extension], Agent.[AgentName], a.[Phone], a.[Status], a.[IsOutboundCall], a.[CallStart], a.[CallEnd], ");
                    strSQL.Append(" a.[Duration],a.RingTime FROM [CallLog] a ");
                    strSQL.Append(" LEFT JOIN Agent ON Agent.Extension = a.Extension ");
                    strSQL.Append(" WHERE a.[RingTime] >= CONVERT(datetime, '");
                    strSQL.Append(ReportStartTime.ToString("dd-MM-yyyy HH:mm:ss.fff"));
                    strSQL.Append("', 103) AND a.[RingTime] <= CONVERT(datetime, '");
                    strSQL.Append(ReportEndTime.ToString("dd-MM-yyyy HH:mm:ss.fff"));
                    strSQL.Append("', 103) ");
                    strSQL.Append(strextfilter);
                    strSQL.Append(" ORDER BY a.[RingTime] DESC ");

                    SqlCommand objCommand = new SqlCommand(strSQL.ToString(), objSqlConnection);
                    if (!string.IsNullOrEmpty(extSelected))
                    {
                        objCommand.Parameters.AddWithValue("@Extension", extSelected);
                    }
                    objSqlConnection.Open();
                    SqlDataReader MyReader = objCommand.ExecuteReader();

                    tbl.Clear();
                    tbl.Columns.Add("Extension");
                    tbl.Columns.Add("Agent Name");
                    tbl.Columns.Add("Phone");
                    tbl.Columns.Add("Status");
                    tbl.Columns.Add("Call Type");
                    tbl.Columns.Add("Call Start");
                    tbl.Columns.Add("Call End");
                    tbl.Columns.Add("Duration");
                    while (MyReader.Read())
                    {
                        DataRow r = tbl.NewRow();
                        r["Extension"] = MyReader["Extension"].ToString();
                        r["Agent Name"] = MyReader["AgentName"].ToString();
                        r["Phone"] = MyReader["Phone"].ToString();
                        if (MyReader["Status"].ToString() == "1")
                        {
                            r["Status"] = "Answered";
                            r["Call Start"] = MyReader["CallStart"].ToString();

                            if (!string.IsNullOrEmpty(MyReader["Duration"].ToString()))
                            {
                                TimeSpan t = TimeSpan.FromSeconds(Convert.ToDouble(MyReader["Duration"].ToString()));
                                string answer = t.ToString(@"hh\:mm\:ss");
                                r["Duration"] = answer;
                            }
                            else
                            {
                                TimeSpan t = TimeSpan.FromSeconds(Convert.ToDouble(0));
                                string answer = t.ToString(@"hh\:mm\:ss");
                                r["Duration"] = answer;
                            }
                        }
                        else
                        {
                            r["Status"] = "Not Answered";
                            r["Call Start"] = string.Empty;
                            TimeSpan t = TimeSpan.FromSeconds(Convert.ToDouble(0));
                            string answer = t.ToString(@"hh\:mm\:ss");
                            r["Duration"] = answer;
                        }
                        if (Convert.ToBoolean(MyReader["IsOutboundCall"].ToString()))
                        {
                            r["Call Type"] = "Outbound";
                        }
                        else
                        {
                            r["Call Type"] = "Inbound";
                        }
                        r["Call End"] = MyReader["CallEnd"].ToString();
                        tbl.Rows.Add(r);
                    }

                    objSqlConnection.Close();
                }

                // The file name differs from the Excel export only by the CSV prefix and the .csv
                // extension.
                ExportToCSV(tbl, "CallLogReportCSV" + reportTime1 + ".csv");
                StateHasChanged();
            }
            catch (Exception ex)
            {
                Downloadpath = "";
                reg_state = 3;
                reg_text = "Download Failed.";
                StateHasChanged();
                _log.Error("Page: CallLogReport.razor.cs; Method:DownloadToCSV() : " + ex.Message);
            }
        }

        /// <summary>
        /// Moves a finished export to the browser: it reads the whole file into memory, deletes it
        /// from disk, then sends it base64-encoded to the SaveFile script. The deletion comes
        /// before the send, so if the script call fails the file is already gone.
        /// </summary>
        private async Task Save(string fileName, string filePath)
        {
            byte[] fileBytes = System.IO.File.ReadAllBytes(filePath);
            System.IO.File.Delete(filePath);

            // Base64 text is about four thirds of the byte size; for example, 3000 bytes become a
            // 4000-character string.
            await SaveAsBase64(fileName, Convert.ToBase64String(fileBytes));
        }


        /// <summary>
        /// Writes the DataTable as tab-separated text under an .xls name. There is one upper-cased
        /// header line, then one line per row, and each cell is followed by a tab, so every line
        /// ends in a tab. Call Start and Call End are moved into serverTimeZone and formatted in
        /// the selected culture, and Duration gets a day prefix. The file is then handed to Save
        /// and the popup set to success; the outer catch covers setup and the inner one covers the
        /// writing.
        /// </summary>
        public void ExportToXLS(DataTable tbl, string filename)
        {
            string filepathaurl;
            try
            {
                
                // Built from the current setting on every export, so a culture chosen in the
                // dropdown applies here without pressing Get Report. An unknown name throws, and
                // the outer catch reports failure.
                CultureInfo rsldtCultureInfo= new CultureInfo(_mySettings.SelectedCulture);
                Downloadpath = string.Format("C:\\Users\\{0}\\Downloads", Environment.UserName);

                // The folder is created when missing, so the StreamWriter below does not fail for
                // lack of the Downloads directory.
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(Downloadpath);
                if (!(di.Exists))
                {
                    di.Create();
                }

                // The path joins folder and name with a forward slash, while the path given to
                // Save uses a backslash; Windows accepts both for the same file.
                var path = string.Format("{0}{1}", Downloadpath + "/", filename);
                // StreamWriter(path) creates or overwrites the file and writes UTF-8 without a
                // byte order mark.
                System.IO.StreamWriter objStreamWriter = new System.IO.StreamWriter(path);
                try
                {
                    for (int i = 0; i < tbl.Columns.Count; i++)
                    {
                        // Headers are the DataTable column names upper-cased, so Call Start
                        // becomes CALL START.
                        objStreamWriter.Write(tbl.Columns[i].ToString().ToUpper() + "\t");
                    }

                    objStreamWriter.WriteLine();

                    for (int j = 0; j < tbl.Rows.Count; j++)
                    {
                        for (int i = 0; i < tbl.Columns.Count; i++)
                        {
                            // Cells that were never assigned hold DBNull rather than null, so they
                            // also take this branch; Convert.ToString turns DBNull into an empty
                            // string.
                            if (tbl.Rows[j][i] != null)
                            {
                                var value = Convert.ToString(tbl.Rows[j][i]);

                            
                                // Time columns are parsed with the current culture and converted
                                // into serverTimeZone. A parsed value has Kind Unspecified, which
                                // ConvertTime treats as the server's local time: a local 10:00
                                // becomes 15:00 when the local zone is UTC-5 and the target is
                                // UTC. The result uses the selected culture's default date and
                                // time pattern. Text that does not parse, such as the empty Call
                                // Start of an unanswered call, is written unchanged.
                                if (tbl.Columns[i].ColumnName == "Call Start" || tbl.Columns[i].ColumnName == "Call End")
                                {
                                    DateTime localTime;
                                    if (DateTime.TryParse(value, out localTime))
                                    {
                                        // Convert to the selected time zone
                                        localTime = TimeZoneInfo.ConvertTime(localTime, serverTimeZone);
                                        
                                        // Format as string
                                        value = localTime.ToString(rsldtCultureInfo);
                                    }
                                }

                                // Duration gets a day prefix: 01:02:05 parses with no days and
                                // becomes "0 d 01:02:05". A span with days, such as 1.02:00:00,
                                // becomes only "1 d", without the hours. Text that does not parse
                                // is prefixed as well, so an empty cell becomes "0 d ".
                                if (tbl.Columns[i].ColumnName == "Duration")
                                {
                                    TimeSpan parsedDuration;
                                    if (TimeSpan.TryParse(value, out parsedDuration))
                                    {
                                        int days = parsedDuration.Days;
                                        if (days > 0)
                                        {
                                            value = $"{days} d";
                                        }else
                                        {
                                            value = "0 d " + value;
                                        }
                                    }
                                    else
                                    {
                                        value = "0 d " + value;
                                    }
                                }

                                    objStreamWriter.Write(value + "\t");
                            }
                            else
                            {
                                objStreamWriter.Write("" + "\t");
                            }
                        }
                        objStreamWriter.WriteLine();
                    }

                    // The writer is closed before Save is started, so the file is complete when
                    // Save reads it.
                    objStreamWriter.Close();
                    reg_state = 2;
                    filepathaurl = Downloadpath + "\\" + filename;

#pragma warning disable CS4014
                    // Delivery is fire-and-forget, as in DownloadToPDF. Success is reported as
                    // soon as the file is written, before the browser has received it.
                    Task.Run(async () => { await Save(filename, filepathaurl); });
                    Downloadpath = "Location: " + Downloadpath + "\\" + filename;

                    reg_text = "Call Log Report XLS File Downloaded Successfully";

                    StateHasChanged();
                }
                catch (Exception ex1)
                {
                    // Writing errors reset the location and show the red failure popup with a
                    // message naming this report.
                    Downloadpath = "";
                    reg_state = 3;
                    reg_text = "Call Log Report Download Failed.";
                    StateHasChanged();
                    _log.Error("Page: CallLogReport.razor.cs; Method:ExportToXLS() : " + ex1.Message);
                }
            }
            catch (Exception ex)
            {
                // The outer catch covers setup failures, such as an unknown culture name or a
                // folder or file that cannot be created or opened for writing.
                Downloadpath = "";
                reg_state = 3;
                reg_text = "Download Failed.";
                StateHasChanged();
                _log.Error("Page: CallLogReport.razor.cs; Method:ExportToXLS() : " + ex.Message);
            }
        }

        /// <summary>
        /// Same writer as ExportToXLS, with the same tab-separated layout and time zone conversion,
        /// under a .csv name. It has no Duration day prefix, so durations stay in hh:mm:ss form.
        /// </summary>
        public void ExportToCSV(DataTable tbl, string filename)
        {
            string filepathaurl;
            try
            {
                
                CultureInfo rsldtCultureInfo= new CultureInfo(_mySettings.SelectedCulture);
                
                Downloadpath = string.Format("C:\\Users\\{0}\\Downloads", Environment.UserName);

                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(Downloadpath);
                if (!(di.Exists))
                {
                    di.Create();
                }

                var path = string.Format("{0}{1}", Downloadpath + "/", filename);
                System.IO.StreamWriter objStreamWriter = new System.IO.StreamWriter(path);
                try
                {
                    for (int i = 0; i < tbl.Columns.Count; i++)
                    {
                        objStreamWriter.Write(tbl.Columns[i].ToString().ToUpper() + "\t");
                    }

                    objStreamWriter.WriteLine();

                    for (int j = 0; j < tbl.Rows.Count; j++)
                    {
                        for (int i = 0; i < tbl.Columns.Count; i++)
                        {
                            if (tbl.Rows[j][i] != null)
                            {
                                var value = Convert.ToString(tbl.Rows[j][i]);

                                // As in ExportToXLS, parsed times are treated as server local
                                // time, converted to serverTimeZone and reformatted in the
                                // selected culture; unparseable text passes through unchanged.
                                if (tbl.Columns[i].ColumnName == "Call Start" || tbl.Columns[i].ColumnName == "Call End")
                                {
                                    DateTime localTime;
                                    if (DateTime.TryParse(value, out localTime))
                                    {
                                        // Convert to the selected time zone
                                        localTime = TimeZoneInfo.ConvertTime(localTime, serverTimeZone);
                                        
                                        // Format as string
                                        value = localTime.ToString(rsldtCultureInfo);
                                    }
                                }

                                objStreamWriter.Write(value + "\t");
                            }
                            else
                            {
                                objStreamWriter.Write("" + "\t");
                            }
                        }
                        objStreamWriter.WriteLine();
                    }

                    objStreamWriter.Close();
                    reg_state = 2;
                    filepathaurl = Downloadpath + "\\" + filename;

#pragma warning disable CS4014
                    Task.Run(async () => { await Save(filename, filepathaurl); });
                    Downloadpath = "Location: " + Downloadpath + "\\" + filename;

                    reg_text = "Call Log Report CSV File Downloaded Successfully.";

                    StateHasChanged();
                }
                catch (Exception ex1)
                {
                    Downloadpath = "";
                    reg_state = 3;
                    reg_text = "Call Log Report CSV File Download Failed.";
                    StateHasChanged();
                    _log.Error("Page: CallLogReport.razor.cs; Method:ExportToCSV() : " + ex1.Message);
                }
            }
            catch (Exception ex)
            {
                Downloadpath = "";
                reg_state = 3;
                reg_text = "Call Log Report CSV File Download Failed.";
                StateHasChanged();
                _log.Error("Page: CallLogReport.razor.cs; Method:ExportToCSV() : " + ex.Message);
            }
        }

        /// <summary>
        /// Reads a nullable database value as an int: null and DBNull give 0, and anything else
        /// goes through Convert.ToInt32. The string "42" gives 42, and text that is not a number
        /// throws FormatException.
        /// </summary>
        public int CheckIntNull(object item)
        {
            int result = 0;
            if (item == null) result = 0;
            else if (item == DBNull.Value) result = 0;
            else result = Convert.ToInt32(item);
            return result;
        }
        /// <summary>
        /// Reads a nullable database value as a bool: null, DBNull and an empty string give false.
        /// Otherwise Convert.ToBoolean decides: a number is true when nonzero, and a string must
        /// read True or False in any letter case, so a string such as "1" throws FormatException.
        /// </summary>
        public Boolean CheckBooleanNull(object item)
        {
            Boolean result = false;
            if (item == null) result = false;
            else if (item == DBNull.Value) result = false;
            else if (Convert.ToString(item) == string.Empty) result = false;
            else result = Convert.ToBoolean(item);
            return result;
        }
        /// <summary>
        /// Stores the chosen extension for later reloads and exports; the grid keeps its current
        /// rows until Get Report reloads them.
        /// </summary>
        private void OnSelectExt(ChangeEventArgs e)
        {
            extSelected = e.Value.ToString();
            InvokeAsync(StateHasChanged);
        }
        /// <summary>
        /// Currently selected time zone text, bound to the time zone dropdown's value and copied
        /// into _mySettings.SelectedTimezone on change.
        /// </summary>
        public string selectedTimeZone { get; set; }
        /// <summary>
        /// Builds the whole page markup by hand: an options bar with export icons, extension, date,
        /// time zone and culture selectors and the Get Report button, then the DevExpress grid, the
        /// status popup while reg_state is not 0, and an inline style block. The integer passed
        /// with each call is the sequence number Blazor uses to match frames between renders, so
        /// each must stay fixed for its call site.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "html");
            __builder.OpenElement(1, "body");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "style", "font-size: 15px;");
            __builder.AddMarkupContent(4, "<div id=\"spacerDiv\">&nbsp;</div>\r\n        ");
            __builder.OpenElement(5, "table");
            __builder.AddAttribute(6, "style", "width: 100%;");
            __builder.OpenElement(7, "tr");
            __builder.AddAttribute(8, "style", "background-color: #f0f3f4;");
            __builder.OpenElement(9, "td");
            __builder.OpenElement(10, "div");
            __builder.AddAttribute(11, "class", "row");
            __builder.OpenElement(12, "div");
            __builder.AddAttribute(13, "class", "col-md-1");
            __builder.OpenElement(14, "img");
            __builder.AddAttribute(15, "src", "Images/excel-file.png");
            __builder.AddAttribute(16, "alt", "Excel Icon");
            __builder.AddAttribute(17, "style", "width: 32px; height: 30px;");
            // The Excel icon calls DownloadToExcel and the CSV icon calls DownloadToCSV. Both
            // export the range held in the settings and the extension in extSelected, not the rows
            // on screen.
            __builder.AddAttribute(18, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, DownloadToExcel));
            __builder.AddAttribute(19, "title", "Download for Excel file");
            __builder.CloseElement();
            __builder.AddMarkupContent(20, "\r\n                    \r\n                            ");
            __builder.OpenElement(21, "img");
            __builder.AddAttribute(22, "src", "Images/CSV.png");
            __builder.AddAttribute(23, "style", "width: 25px; height: 30px;");
            __builder.AddAttribute(24, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, DownloadToCSV));
            __builder.AddAttribute(25, "title", "Download for CSV file");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(26, "\r\n                        ");
            __builder.AddMarkupContent(27, "<div class=\"col-md-1\"><label for=\"extension\" class=\"col-form-label\" style=\"white-space: nowrap;font-size: 13px;\">Select Extension:</label></div>\r\n                        ");
            __builder.OpenElement(28, "div");
            __builder.AddAttribute(29, "class", "col-md-3");
            __builder.OpenElement(30, "select");
            __builder.AddAttribute(31, "class", "form-control");
            __builder.AddAttribute(32, "id", "extension");
            __builder.AddAttribute(33, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, OnSelectExt));
            // One option per extension entry, valued by Extension and labelled by AgentName;
            // changes reach OnSelectExt through the select's onchange handler.
            if (objExtInfo != null)
            {
                foreach (AgentStatusData em in objExtInfo)
                {
                    __builder.OpenElement(34, "option");
                    __builder.AddAttribute(35, "value", em.Extension);
                    __builder.AddContent(36, em.AgentName);
                    __builder.CloseElement();
                }
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(37, "\r\n                        ");
            __builder.AddMarkupContent(38, "<div class=\"col-md-1\"><label for=\"dtstart\" class=\"col-form-label\" style=\"white-space: nowrap;font-size: 13px;\">Report Start Time:</label></div>\r\n                        ");
            // The two datetime-local inputs, identified by the dtstart and dtEnd ids, have no
            // Blazor binding. The page passes its default range to the Initdates script after the
            // first render and reads no value from these inputs directly.
            __builder.AddMarkupContent(39, "<div class=\"col-md-2\"><input type=\"datetime-local\" id=\"dtstart\" class=\"form-control\" name=\"reportstart\" min=\"2016-01-01T00:00\"></div>\r\n                        ");
            __builder.AddMarkupContent(40, "<div class=\"col-md-1\"><label for=\"dtEnd\" class=\"col-form-label\" style=\"white-space: nowrap;font-size: 13px;\">Report End Time:</label></div>\r\n                        ");
            __builder.AddMarkupContent(41, "<div class=\"col-md-2\"><input type=\"datetime-local\" id=\"dtEnd\" class=\"form-control\" name=\"reportEnd\" min=\"2016-01-01T00:00\"></div>");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(42, "\r\n            ");
            __builder.OpenElement(43, "tr");
            __builder.AddAttribute(44, "style", "background-color: #f0f3f4;");
            __builder.OpenElement(45, "td");
            __builder.OpenElement(46, "div");
            __builder.AddAttribute(47, "class", "row");
            __builder.AddMarkupContent(48, "<div class=\"col-md-1\">&nbsp;</div>\r\n                        ");
            __builder.AddMarkupContent(49, "<div class=\"col-md-1\"><label for=\"timezone\" class=\"col-form-label\" style=\"white-space: nowrap;font-size: 13px;\">Time Zone:</label></div>\r\n                        ");
            __builder.OpenElement(50, "div");
            __builder.AddAttribute(51, "class", "col-md-3");
            __builder.OpenElement(52, "select");
            __builder.AddAttribute(53, "class", "form-control");
            __builder.AddAttribute(54, "id", "timezone");
            __builder.AddAttribute(55, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, OnSelectTimeZone));
            // The select's value is set to selectedTimeZone, and each option's value is the zone's
            // display text, so the stored setting must be display text for the stored zone to show
            // as selected.
            __builder.AddAttribute(56, "value", selectedTimeZone);
            foreach (AllTimeZones description in this.timeZones)
            {
                __builder.OpenElement(57, "option");
                __builder.AddAttribute(58, "value", description.Text);
                __builder.AddContent(59, description.Text);
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(60, "\r\n                        ");
            __builder.AddMarkupContent(61, "<div class=\"col-md-1\"><label for=\"culture\" class=\"col-form-label\" style=\"white-space: nowrap;font-size: 13px;\">Select Culture:</label></div>\r\n                        ");
            __builder.OpenElement(62, "div");
            __builder.AddAttribute(63, "class", "col-md-2");
            __builder.OpenElement(64, "select");
            __builder.AddAttribute(65, "class", "form-control");
            __builder.AddAttribute(66, "id", "culture");
            __builder.AddAttribute(67, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, OnCultureChanged));
            __builder.AddAttribute(68, "value", selectedCultureName);
            // One option per culture known to the runtime, using each CultureInfo's string form,
            // its culture name, as both value and caption. The list includes neutral and specific
            // cultures.
            foreach (var culture in availableCultures)
            {
                __builder.OpenElement(69, "option");
                __builder.AddAttribute(70, "value", culture);
                __builder.AddContent(71, culture);
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(72, "\r\n                        ");
            __builder.AddMarkupContent(73, "<div class=\"col-md-1\">&nbsp;</div>\r\n                        ");
            __builder.OpenElement(74, "div");
            __builder.AddAttribute(75, "class", "col-md-2");
            __builder.OpenElement(76, "input");
            __builder.AddAttribute(77, "type", "button");
            __builder.AddAttribute(78, "class", "btn btn-primary");
            // The button background comes from the GridColor setting, appended with !important so
            // it overrides the btn-primary colour.
            __builder.AddAttribute(79, "style", "margin-bottom: 8px;  background-color:" + _mySettings.GridColor + " !important");
            __builder.AddAttribute(80, "value", "Get Report");
            __builder.AddAttribute(81, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ReloadCallLogData));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(82, "\r\n\r\n        ");
            __builder.AddMarkupContent(83, "<div id=\"spacerDiv\">&nbsp;</div>\r\n        ");
            __builder.AddMarkupContent(84, "<div id=\"spacerDiv\">&nbsp;</div>\r\n\r\n        ");
            __builder.OpenElement(85, "div");
            __builder.AddAttribute(86, "style", "border: 1px solid #dee2e6;color: white;font-size: 15px;");
            // The grid is bound to agentCallLogData with 20 rows per page, a filter row and a
            // group panel. Each column's FieldName must match a CallLogData property name, and the
            // Call Type column shows IsOutboundCall as stored.
            __builder.OpenComponent<DevExpress.Blazor.DxGrid>(87);
            __builder.AddAttribute(88, "Data", agentCallLogData);
            __builder.AddAttribute(89, "PagerVisible", true);
            __builder.AddAttribute(90, "PageSize", 20);
            __builder.AddAttribute(91, "ShowFilterRow", true);
            __builder.AddAttribute(92, "ShowGroupPanel", true);
            __builder.AddAttribute(93, "ToolbarTemplate", (RenderFragment<DevExpress.Blazor.GridToolbarTemplateContext>)(context => header => header.AddMarkupContent(94, "<a>Call Log</a>")));
            __builder.AddAttribute(96, "Columns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<DevExpress.Blazor.DxGridDataColumn>(97);
                columns.AddAttribute(98, "TextAlignment", DevExpress.Blazor.GridTextAlignment.Center);
                columns.AddAttribute(99, "Caption", "Extension");
                columns.AddAttribute(100, "FieldName", "Extension");
                columns.CloseComponent();
                columns.AddMarkupContent(101, "\r\n                    ");
                columns.OpenComponent<DevExpress.Blazor.DxGridDataColumn>(102);
                columns.AddAttribute(103, "TextAlignment", DevExpress.Blazor.GridTextAlignment.Left);
                columns.AddAttribute(104, "Caption", "Agent Name");
                columns.AddAttribute(105, "FieldName", "AgentName");
                columns.CloseComponent();
                columns.AddMarkupContent(106, "\r\n                    ");
                columns.OpenComponent<DevExpress.Blazor.DxGridDataColumn>(107);
                columns.AddAttribute(108, "TextAlignment", DevExpress.Blazor.GridTextAlignment.Center);
                columns.AddAttribute(109, "Caption", "Phone");
                columns.AddAttribute(110, "FieldName", "Phone");
                columns.CloseComponent();
                columns.AddMarkupContent(111, "\r\n                    ");
                columns.OpenComponent<DevExpress.Blazor.DxGridDataColumn>(112);
                columns.AddAttribute(113, "TextAlignment", DevExpress.Blazor.GridTextAlignment.Center);
                columns.AddAttribute(114, "Caption", "Status");
                columns.AddAttribute(115, "FieldName", "Status");
                columns.CloseComponent();
                columns.AddMarkupContent(116, "\r\n                    ");
                columns.OpenComponent<DevExpress.Blazor.DxGridDataColumn>(117);
                columns.AddAttribute(118, "TextAlignment", DevExpress.Blazor.GridTextAlignment.Center);
                columns.AddAttribute(119, "Caption", "Call Type");
                columns.AddAttribute(120, "FieldName", "IsOutboundCall");
                columns.CloseComponent();
                columns.AddMarkupContent(121, "\r\n                    ");
                columns.OpenComponent<DevExpress.Blazor.DxGridDataColumn>(122);
                columns.AddAttribute(123, "TextAlignment", DevExpress.Blazor.GridTextAlignment.Center);
                columns.AddAttribute(124, "Caption", "Call Start");
                columns.AddAttribute(125, "FieldName", "CallStart");
                columns.CloseComponent();
                columns.AddMarkupContent(126, "\r\n                    ");
                columns.OpenComponent<DevExpress.Blazor.DxGridDataColumn>(127);
                columns.AddAttribute(128, "TextAlignment", DevExpress.Blazor.GridTextAlignment.Center);
                columns.AddAttribute(129, "Caption", "Call End");
                columns.AddAttribute(130, "FieldName", "CallEnd");
                columns.CloseComponent();
                columns.AddMarkupContent(131, "\r\n                    ");
                columns.OpenComponent<DevExpress.Blazor.DxGridDataColumn>(132);
                columns.AddAttribute(133, "TextAlignment", DevExpress.Blazor.GridTextAlignment.Center);
                columns.AddAttribute(134, "Caption", "Duration");
                columns.AddAttribute(135, "FieldName", "Duration");
                columns.CloseComponent();
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            // The popup exists only while reg_state is non-zero. The switch picks its colour and
            // stores it in popupColor during rendering, where the header icon and the
            // .modal-header rule in the style block below both use it. Values other than 1 to 3
            // keep the previous colour.
            if (reg_state != 0)
            {
                switch (reg_state)
                {
                    case 1:
                        {
                            popupColor = "dodgerblue";
                            break;
                        }
                    case 2:
                        {
                            popupColor = "green";
                            break;
                        }
                    case 3:
                        {
                            popupColor = "red";
                            break;
                        }
                }
                __builder.OpenComponent<global::DevExpress.Blazor.DxPopup>(136);
                __builder.AddAttribute(137, "HeaderTemplate", (Microsoft.AspNetCore.Components.RenderFragment<DevExpress.Blazor.IPopupElementInfo>)((context) => (__builder2) => {
                    __builder2.OpenElement(138, "div");
                    __builder2.AddAttribute(139, "class", "custom-header modal-header");
                    __builder2.OpenElement(140, "span");
                    __builder2.AddAttribute(141, "class", "oi oi-info circle");
                    __builder2.AddAttribute(142, "style", "color:" + popupColor + "; font-size: 15px;");
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(143, "\r\n                    &nbsp;&nbsp;&nbsp;Call Log Report\r\n                    ");
                    __builder2.OpenElement(144, "a");
                    __builder2.AddAttribute(145, "class", "close-button oi oi-x text-white");
                    __builder2.AddAttribute(146, "href", "javascript:;");
                    __builder2.AddAttribute(147, "aria-hidden", "true");
                    __builder2.AddAttribute(148, "role", "button");
                    __builder2.AddAttribute(149, "aria-label", "Close popup");
                    // The close link resets reg_state to 0; the event callback re-renders the
                    // component afterwards, which removes the popup.
                    __builder2.AddAttribute(150, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => { reg_state = 0; }));
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                }));
                __builder.AddAttribute(151, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                    __builder2.OpenElement(152, "p");
                    __builder2.AddContent(153, reg_text);
                    __builder2.CloseElement();
                }));
                __builder.CloseComponent();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(154, "\r\n");
            __builder.OpenElement(155, "style");
            __builder.AddAttribute(156, "type", "text/css");
            // Page-wide CSS rendered inline. The table header background takes
            // _mySettings.GridColor, inserted between markup pieces.
            __builder.AddMarkupContent(157, "\r\n    .container {\r\n        margin-top: 40px;\r\n    }\r\n\r\n    .btn-primary {\r\n        width: 100%;\r\n    }\r\n    .col-form-label {\r\n        line-height: 1 !important;\r\n    }\r\n    .form-control {\r\n        font-size: 15px !important;\r\n    }\r\n\r\n    .content {\r\n        padding-top: 0.1rem !important;\r\n    }\r\n\r\n    .top-row {\r\n        height: 3.5rem;\r\n    }\r\n\r\n\r\n    tfoot {\r\n        color: black;\r\n        font-size: 17px;\r\n    }\r\n\r\n    .main {\r\n        overflow: hidden;\r\n        overflow-x: scroll;\r\n    }\r\n\r\n    th {\r\n        padding-bottom: 25px;\r\n        word-break: break-word;\r\n        line-height: 1.1;\r\n        text-align: center;\r\n        font-weight: normal !important;\r\n    }\r\n\r\n    th, td {\r\n        text-align: left;\r\n        padding: 8px;\r\n    }\r\n\r\n    table {\r\n        border-collapse: collapse;\r\n        border-spacing: 0;\r\n        width: 100%;\r\n        border: 1px solid #ddd;\r\n    }\r\n\r\n    tr:nth-child(even) {\r\n        background-color: #E5E7E9;\r\n    }\r\n\r\n    .table thead th {\r\n        border-left: 1px solid #dee2e6;\r\n        background-color: ");
            __builder.AddContent(158, _mySettings.GridColor);
            __builder.AddMarkupContent(159, " !important;\r\n        color: white;\r\n        /*        font-size: 14px;*/\r\n        font-weight: normal !important;\r\n        font-size: 18px !important;\r\n        font-family: 'Source Sans Pro', 'Helvetica Neue', Helvetica, Arial, sans-serif !important;\r\n    }\r\n\r\n    .table td {\r\n        padding: 0;\r\n        border-left: 1px solid #dee2e6;\r\n    }\r\n\r\n    .pl-4, .px-4 {\r\n        padding-left: 0.5rem !important;\r\n    }\r\n\r\n    html, body {\r\n        font-family: 'Source Sans Pro', 'Helvetica Neue', Helvetica, Arial, sans-serif !important;\r\n        font-size: 14px;\r\n        font-weight: 300;\r\n        color: rgb(88, 102, 110);\r\n        background-color: #F0F3F4;\r\n    }\r\n\r\n    ul ul a {\r\n        font-size: 0.9em !important;\r\n        padding-left: 30px !important;\r\n        background: #6d7fcc;\r\n    }\r\n\r\n    ul.CTAs {\r\n        padding: 20px;\r\n    }\r\n\r\n        ul.CTAs a {\r\n            text-align: center;\r\n            font-size: 0.9em !important;\r\n            display: block;\r\n            border-radius: 5px;\r\n            margin-bottom: 5px;\r\n        }\r\n\r\n    a.download {\r\n        background: #fff;\r\n        color: #7386D5;\r\n    }\r\n\r\n    a.article,\r\n    a.article:hover {\r\n        background: #6d7fcc !important;\r\n        color: #fff !important;\r\n    }\r\n\r\n    /* ---------------------------------------------------\r\n                CONTENT STYLE\r\n            ----------------------------------------------------- */\r\n\r\n    #content {\r\n        width: 100%;\r\n        padding: 20px;\r\n        min-height: 100vh;\r\n        transition: all 0.3s;\r\n    }\r\n\r\n    /* ---------------------------------------------------\r\n                MEDIAQUERIES\r\n            ----------------------------------------------------- */\r\n\r\n\r\n    .col-sm-3 {\r\n        max-width: 100% !important;\r\n    }\r\n\r\n    .table thead th {\r\n        font-weight: normal !important;\r\n        border-left: 1px solid #dee2e6;\r\n        border-bottom: 1px solid #dee2e6 !important;\r\n        text-align: center;\r\n        font-size: 18px !important;\r\n    }\r\n\r\n    .dataTables_length {\r\n        display: none !important;\r\n    }\r\n\r\n    .dataTables_filter {\r\n        display: none !important;\r\n    }\r\n\r\n    .dxbs-gridview .dxbs-nbb, .dxbs-gridview > .card .dxbs-table > thead > tr > th, .dxbs-gridview > .card .dxbs-table > thead > tr > td {\r\n        border-bottom-width: 0;\r\n        height: 30px !important;\r\n    }\r\n\r\n    .card {\r\n        border: 1px solid white;\r\n    }\r\n\r\n    .dxbs-gridview > .card > .card-header {\r\n        font-weight: normal !important;\r\n        color: white !important;\r\n        text-align: center;\r\n      background-color:");
            // The grid card header colour reads a static GridColor on the MySettings class rather
            // than the injected _mySettings instance used for the button and table headers.
            __builder.AddContent(160, _BRIVOLIA_Competitive_Wallboard.Settings.MySettings.GridColor);
            __builder.AddMarkupContent(161, " !important;\r\n        font-size: 18px !important;\r\n    }\r\n   th div a {\r\n        color: white !important;\r\n    }\r\n    .dxbs-gridview > .card > .table-bordered, .dxbs-gridview > .card > div:not(.dxgvHSDC):not(.dxgvCSD) > .table-bordered {\r\n        border-left: 0;\r\n        border-right: 0;\r\n        font-size: 18px !important;\r\n    }\r\n\r\n    .dxbs-fixed-header-content > a, .dxbs-fixed-header-content > span {\r\n        font-weight: 400;\r\n    }\r\n\r\n    .modal-header {\r\n        color: white !important;\r\n    }\r\n    table, tr, td {\r\n        padding: 7px 5px 0 5px !important;\r\n       /* white-space: nowrap;*/\r\n    }\r\n\r\n    .required {\r\n        color: red;\r\n    }\r\n\r\n    .modal-header {\r\n        background-color: ");
            // popupColor is set earlier in this same render by the popup switch, so the modal
            // header matches the popup state.
            __builder.AddContent(162, popupColor);
            __builder.AddMarkupContent(163, ";\r\n        padding: 5px 0 5px 10px;\r\n        border: 0;\r\n    }\r\n    div{\r\n        color:black !important;\r\n    }\r\n\r\n    .select2-container {\r\n        width: 100% !important;\r\n        height: 100% !important;\r\n        \r\n\r\n    }\r\n\r\n    .select2-container .select2-selection--single {\r\n        height: 32px !important;\r\n    }\r\n  \r\n");
            __builder.CloseElement();
        }
        /// <summary>
        /// JavaScript interop runs only after the component has rendered, so the date and select2
        /// scripts start here, on the first render only. Initdates receives the default range
        /// strings and the culture name. Later renders skip both calls, and any interop error is
        /// logged and swallowed.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            try
            {
                if (firstRender)
                {
                    // Initialize date range pickers
                    await JsRuntime.InvokeVoidAsync("Initdates", StartTime, EndTime,_mySettings.SelectedCulture);
                    await JsRuntime.InvokeVoidAsync("initializeSelect2");
                }
                await base.OnAfterRenderAsync(firstRender);
            }
            catch (Exception ex)
            {
                _log.Error($"Page Name: CallLogReport.razor; Method: OnAfterRenderAsync(), ERROR: '{ex.Message}'");
            }
        }
        /// <summary>
        /// Injected JavaScript runtime used for the Initdates, initializeSelect2, GetDateRanges and
        /// SaveFile calls.
        /// </summary>
        [Inject]
        private IJSRuntime JsRuntime { get; set; }
        [Inject]
        private NavigationManager NavigationManager { get; set; }
        /// <summary>
        /// Saves the chosen zone's display text into the page field and the settings.
        /// serverTimeZone itself is not updated until ReloadCallLogData or the next page load, and
        /// any exception is discarded without logging.
        /// </summary>
        private async Task OnSelectTimeZone(ChangeEventArgs e)
        {
            try
            {
                selectedTimeZone = e.Value.ToString();
                 _mySettings.SelectedTimezone = selectedTimeZone;
                StateHasChanged();
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Awaited by ReloadCallLogData before the data is queried; a script error is logged here
        /// and the reload continues anyway.
        /// </summary>
        public async Task GetDateRanges()
        {
            try
            {
                await JsRuntime.InvokeVoidAsync("GetDateRanges");
            }
            catch (Exception ex)
            {
                _log.Error($"Page Name: CallLogReport.razor; Method: GetDateRanges(), ERROR: '{ex.Message}'");
            }
        }

        /// <summary>
        /// Passes the file name and base64 content to the browser's SaveFile script. Unlike the
        /// other interop wrappers it has no catch, so errors propagate to Save.
        /// </summary>
        public async Task SaveAsBase64(string fileName, string base64String)
        {
            await JsRuntime.InvokeVoidAsync("SaveFile", fileName, base64String);
        }

        /// <summary>
        /// Time zone dropdown entry: Value holds the zone Id and Text the display name with double
        /// quotes removed; only Text is used by the dropdown.
        /// </summary>
        public class AllTimeZones
        {
            public string Value { get; set; }
            public string Text { get; set; }
        }

        /// <summary>
        /// Stores the culture name in the settings. The export writers build their CultureInfo from
        /// it on each run, so an unknown name makes the next export fail with the failure popup.
        /// Initdates receives the culture only at first render.
        /// </summary>
        private void OnCultureChanged(ChangeEventArgs e)
        {
            string cultureName = e.Value.ToString();
            _mySettings.SelectedCulture = cultureName;
            StateHasChanged();
        }
    }
}

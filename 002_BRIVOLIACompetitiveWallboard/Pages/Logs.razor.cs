/*
 * Shows the application's own text log files in a grid on a Blazor page. On load it reads a login
 * value from session storage and sends the user to the login page if that value is empty.
 * Otherwise it lists the *.txt files in a Logs folder next to the running executable and picks the
 * first name. It then parses that file line by line, using fixed character positions, into
 * LogModel entries for the grid. Grid rows and event-type cells get CSS styling, four export
 * handlers pass the grid to the DevExpress exporters with shared formatting callbacks, and a help
 * handler builds HTML for a popup.
 */
using _BRIVOLIA_Competitive_Wallboard.Settings;
using Blazored.SessionStorage;
using DevExpress.Blazor;
using DevExpress.Blazor.Grid.Internal;
using DevExpress.Drawing;
using DevExpress.Export;
using DevExpress.XtraPrinting;
using Microsoft.AspNetCore.Components;
using Serilog;
using LanvoLix.Common;

namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    public partial class Logs
    {
        /// <summary>
        /// Set once in OnInitializedAsync; GetLogEntries combines it with a bare file name, so it
        /// must be filled before any log is loaded.
        /// </summary>
        private string logsRootPath = string.Empty;
        /// <summary>
        /// Holds only the file name, not a path; the CSV, XLS and XLSX exports also use it to build
        /// the export file name.
        /// </summary>
        private string? selectedLogFile;
        private readonly ILogger _log = Log.ForContext<Logs>();

        private string? stringValue { get; set; }

        private IGrid LogsGrid { get; set; }

        /// <summary>
        /// Only the CSV and PDF exports pass this flag; the XLS and XLSX options never set it.
        /// </summary>
        private bool ExportSelectedRowsOnly { get; set; }

        /// <summary>
        /// Starts as an empty list so the grid has a data source before loading. GetLogEntries
        /// replaces the whole list rather than adding to it.
        /// </summary>
        private IEnumerable<LogModel> logEntries = new List<LogModel>();

        /// <summary>
        /// Filled from the "LoginExtension" session key and used here only for the empty check that
        /// redirects to login.
        /// </summary>
        private string LoginUser;

        [Inject] private NavigationManager _NavManager { get; set; }
        [Inject] private NavigationManager Navigation { get; set; }

        [Inject] private ISessionStorageService sessionStorage { get; set; }

        /// <summary>
        /// Cleared only in the finally block of GetLogEntries, so it stays true when no log file is
        /// found and that method is never called.
        /// </summary>
        private bool IsLoadingLogs { get; set; } = true; // starts loading immediately
        private string HeaderName = "";

        // for help target
        private bool SupportPopupVisible = false;
        /// <summary>
        /// HTML markup built by HelpIconClicked for the support popup.
        /// </summary>
        private string SupportHelpText = "";


        [Inject] IUserSettings _mySettings { get; set; } = default!;
        
        protected override async Task OnInitializedAsync()
        {
           

            try
            {
                // A missing key or an empty value both count as not logged in.
                var loginUser = await sessionStorage.GetItemAsync<string>("LoginExtension");
                LoginUser = loginUser;
                if (string.IsNullOrEmpty(LoginUser))
                {
                    // The true argument forces a full page load of the login route, and the return
                    // skips reading the file system.
                    _NavManager.NavigateTo("/Login", true);
                    return;
                }

                var rootPath = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName).Safe();

                logsRootPath = Path.Combine(rootPath, "Logs").Safe();

                // Reverse flips the order that Directory.GetFiles returns, so FirstOrDefault below
                // picks the last file in that order. A missing Logs folder throws here, which
                // leaves the list empty and is logged by the catch.
                var files = Directory.GetFiles(logsRootPath, "*.txt").Reverse().ToList();
                foreach (var file in files)
                {
                    string fileName = Path.GetFileName(file);
                    logsfileList.Add(fileName);
                }

                // With no files this is null, so nothing loads and the grid keeps its empty list.
                var firstFile = logsfileList.FirstOrDefault();
                if (!string.IsNullOrEmpty(firstFile))
                {
                    selectedLogFile = firstFile;
                    await GetLogEntries(selectedLogFile);
                }

            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the page renders whatever state was
                // set before the failure.
                _log.Error("Page: Logs.razor; Method: OnInitialized, Error={err}", ex.Message);

            }

            

        }

        private async Task ExportCsv_Click()
        {
            try
            {
                // This timestamped name is used only when no log file is selected.
                string exportLogFileName = "WrapupCodes_Logs_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");

                if (!string.IsNullOrEmpty(selectedLogFile))
                {
                    // Keeps only the text before the first dot, so "app.2.txt" exports as "app".
                    exportLogFileName = selectedLogFile.Split('.')[0].ToString();
                }


                await LogsGrid.ExportToCsvAsync(exportLogFileName, new()
                {
                    ExportSelectedRowsOnly = ExportSelectedRowsOnly,
                });

            }
            catch (Exception ex)
            {
                _log.Error("Page Name:Logs.razor; Method: ExportCsv_Click, ERROR: " + ex.Message);
            }
        }

        private async Task ExportXls_Click()
        {
            try
            {
                string exportLogFileName = "Wallboard_Logs_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");

                if (!string.IsNullOrEmpty(selectedLogFile))
                {
                    exportLogFileName = selectedLogFile.Split('.')[0].ToString();
                }


                // GridXlExportOptions selects the OnCustomizeCell overload that takes
                // GridExportCustomizeCellEventArgs, and the XLSX export below uses the same one.
                await LogsGrid.ExportToXlsAsync(exportLogFileName, new GridXlExportOptions
                {
                    CustomizeCell = OnCustomizeCell
                });

            }
            catch (Exception ex)
            {
                _log.Error("Page Name:Logs.razor; Method: ExportXls_Click, ERROR: " + ex.Message);
            }
        }

        private async Task ExportXlsx_Click()
        {
            try
            {
                string exportLogFileName = "Wallboard_Logs_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");

                if (!string.IsNullOrEmpty(selectedLogFile))
                {
                    exportLogFileName = selectedLogFile.Split('.')[0].ToString();
                }

                await LogsGrid.ExportToXlsxAsync(exportLogFileName, new GridXlExportOptions
                {
                    CustomizeCell = OnCustomizeCell
                });

            }
            catch (Exception ex)
            {
                _log.Error("Page Name:Logs.razor; Method: ExportXlsx_Click, ERROR: " + ex.Message);
            }
        }

        private async Task ExportPDF_Click()
        {
            // Unlike the other exports, the PDF name ignores selectedLogFile, and this handler has
            // no try/catch, so export errors reach the caller.
            string exportLogFileName = "Wallboard_Logs_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");

            await LogsGrid.ExportToPdfAsync(exportLogFileName, new GridPdfExportOptions
            {
                ExportSelectedRowsOnly = ExportSelectedRowsOnly,
                CustomizePageFooter = OnCustomizeDocumentFooter,
                CustomizeCell = OnCustomizeCell,
                CustomizeDocumentHeader = OnCustomizeDocumentHeader,
                CustomizeDocument = OnCustomizeDocument
            });
        }

        private void OnCustomizeDocumentFooter(GridDocumentExportCustomizePageHeaderFooterEventArgs args)
        {
            // The exporter fills the {0} and {1} placeholders with the page number and the page
            // count.
            args.Text = "Page {0} of {1}";
            args.ElementStyle.Font = new DXFont("Arial", 10);
            args.ElementStyle.ForeColor = System.Drawing.Color.Black;
            args.ElementStyle.TextAlignment = TextAlignment.BottomRight;
        }
        private void OnCustomizeCell(GridDocumentExportCustomizeCellEventArgs args)
        {
            args.ElementStyle.BorderColor = System.Drawing.Color.DarkGray;
            args.ElementStyle.BorderDashStyle = BorderDashStyle.Solid;

            if (args.AreaType == DocumentExportAreaType.ColumnHeader)
            {
                args.ElementStyle.BackColor = System.Drawing.Color.LightGray;
                args.ElementStyle.TextAlignment = TextAlignment.MiddleCenter;
                args.ElementStyle.Font = new DXFont("Arial", 7f, DXFontStyle.Bold);
                // The last argument is the DPI (96) used to interpret the one-unit padding on each
                // side.
                args.ElementStyle.Padding = new PaddingInfo(1f, 1f, 1f, 1f, 96f);
            }
            else if (args.AreaType == DocumentExportAreaType.Default)
            {
                args.ElementStyle.Font = new DXFont("Arial", 7, DXFontStyle.Regular);
                args.ElementStyle.Padding = new PaddingInfo(1f, 1f, 1f, 1f, 96f);
            }

            // Disable default cell customization
            args.Handled = true;
        }

        private void OnCustomizeCell(GridExportCustomizeCellEventArgs args)
        {
            try
            {
                if (args.ColumnFieldName == "Ext")
                {
                    if (args.AreaType == SheetAreaType.DataArea)
                    {
                        args.Formatting.Font = new XlCellFont
                        {
                            Italic = true,
                        };
                    }
                }

                args.Handled = true;

            }
            catch (Exception ex)
            {
                _log.Error("Page Name:Recordings.razor; Method: OnCustomizeCell, ERROR: " + ex.Message);
            }
        }

        private void OnCustomizeDocumentHeader(GridDocumentExportCustomizeDocumentHeaderFooterEventArgs args)
        {
            // An empty header text leaves the document header blank while still setting its font
            // and alignment.
            args.Text = "";
            args.ElementStyle.Font = new DXFont("Arial", 9, DXFontStyle.Regular);
            args.ElementStyle.TextAlignment = TextAlignment.MiddleCenter;
        }
        private void OnCustomizeDocument(GridDocumentExportCustomizeDocumentEventArgs args)
        {
            args.DefaultElementStyle.Font = new DXFont("Arial", 7, DXFontStyle.Regular);
            args.Landscape = true;
            // The values are left, right, top and bottom, so the bottom margin is wider than the
            // other three.
            args.Margins = new System.Drawing.Printing.Margins(20, 20, 20, 50);
        }

        /// <summary>
        /// Styles the on-screen grid. Odd visible indexes (the 2nd, 4th, … rows) get the "alt-item"
        /// class, and header cells get "header-bold". In the EventType column, INF, WRN and ERR
        /// cells get green, orange or red backgrounds, and any other value keeps the default style.
        /// </summary>
        void Grid_CustomizeElement(GridCustomizeElementEventArgs e)
        {
            try
            {

                if (e.ElementType == GridElementType.DataRow)
                {
                    if (e.VisibleIndex % 2 == 1)
                    {
                        e.CssClass = "alt-item";
                    }

                }

                if (e.ElementType == GridElementType.HeaderCell)
                {
                    e.CssClass = "header-bold";
                }


                if (e.ElementType == GridElementType.DataCell)
                {
                    if (e.Column is IGridDataColumn column && column.FieldName == "EventType")
                    {

                        // The value comes from the grid by visible index, so sorting or filtering
                        // does not change which row's value is read.
                        string eventType = Convert.ToString(e.Grid.GetRowValue(e.VisibleIndex, "EventType"));

                        if (eventType == "INF")
                        {
                            e.Style = "color: white;background-color: green";
                        }
                        else if (eventType == "WRN")
                        {
                            e.Style = "color: white;background-color: orange";

                        }
                        else if (eventType == "ERR")
                        {
                            e.Style = "color: white;background-color:red";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page: Logs.razor; Method: Grid_CustomizeElement, Error" + ex.Message);
            }
        }

        /// <summary>
        /// One parsed log line; Offset is nullable because a line is built up field by field before
        /// it is added.
        /// </summary>
        public class LogModel
        {
            public DateTime? Offset { get; set; }
            public string? EventType { get; set; }
            public string? Method { get; set; }
            public string? Message { get; set; }
        }
        /// <summary>
        /// Parses one log file with a fixed column layout: characters 0–28 hold the timestamp,
        /// 32–34 the event type, and character 37 is either "(" starting a method name or the first
        /// character of the message.
        /// </summary>
        private async Task GetLogEntries(string selectedFile)
        {
            var list = new List<LogModel>();
            try
            {
                IsLoadingLogs = true;
                // Waits two seconds and then re-renders, so the loading state is drawn before the
                // file is read.
                await Task.Delay(2000);
                StateHasChanged();

                string filePath = Path.Combine(logsRootPath, selectedFile).Safe();

                // FileShare.ReadWrite lets the file open even while another writer still holds it
                // open for writing.
                using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read,
                    FileShare.ReadWrite, bufferSize: 4096, FileOptions.SequentialScan))
                using (var sr = new StreamReader(fs))
                {
                    string? line;

                    int a = 0;
                    while ((line = sr.ReadLine()) != null)
                    {
                        LogModel entry = new LogModel();
                        try
                        {
                            // Finds the first ")" at or after index 38. If none is found the
                            // result is -1, and the Substring below gets a negative length and
                            // throws into the inner catch. A line shorter than 38 characters also
                            // throws here.
                            a = line.IndexOf(")", 38);
                            // Offset information is dropped by taking .DateTime, so the clock time
                            // is kept as written in the file.
                            entry.Offset = DateTimeOffset.Parse(line.Substring(0, 29)).DateTime;
                            entry.EventType = line.Substring(32, 3);
                            if (line.Substring(37, 1) == "(")
                            {
                                // Example: with ")" at index 50, Method is the 12 characters from
                                // index 38, and Message starts at index 52, skipping ")" and the
                                // character after it.
                                entry.Method = line.Substring(38, (a - 38));
                                entry.Message = line.Substring(a + 2);
                            }
                            else
                            {
                                entry.Method = string.Empty;
                                entry.Message = line.Substring(37);
                            }
                            list.Add(entry);
                        }
                        catch (Exception)
                        {

                            // A bad line before any good one counts as a wrong file format: one
                            // synthetic ERR entry is added and reading stops. A bad line after
                            // good entries, such as a continuation line of a multi-line message,
                            // is simply dropped.
                            if (list.Count() == 0)
                            {
                                entry.Offset = DateTimeOffset.Now.DateTime;
                                entry.EventType = "ERR";
                                entry.Method = "GetLogEntries";
                                entry.Message = "Invalid log file format";
                                list.Add(entry);
                                break;
                            }
                        }

                    }
                }
            }
            
            catch (Exception ex)
            {
                // Open or read failures land here; entries parsed before the failure are still
                // assigned below.
                _log.Error("Page: Logs.razor; Method: GetLogEntries, Error={err}", ex.Message);
 
            }
            finally
            {
                IsLoadingLogs = false;
                // This render runs before logEntries is replaced, so the new rows appear on a
                // later render, such as the one Blazor performs after OnInitializedAsync
                // completes.
                StateHasChanged();
            }

            logEntries = list; 
        }




        /// <summary>
        /// Bare file names in the reversed order built in OnInitializedAsync; the first entry is
        /// the one loaded at start.
        /// </summary>
        private List<string> logsfileList = new();


        private void HelpIconClicked()
        {
            try
            {
            
                HeaderName = "Help";

                var sb = new System.Text.StringBuilder();

                // Every heading takes its color from TextHeaderColor in the injected user
                // settings, so the popup follows the configured theme.
                sb.Append($"<h3 style=\"color:{_mySettings.TextHeaderColor}\">Limitations of Exporting Logs:</h3>\n");

                sb.Append($"<h5 style=\"color:{_mySettings.TextHeaderColor}\">Exporting to XLS:</h5>");
                sb.Append("<p>The maximum number of records that can be exported to an XLS file is 65,535 due to format limitations. <p>\n");
   
                sb.Append($"<h5 style=\"color:{_mySettings.TextHeaderColor}\">Exporting to XLSX:</h5>");
                sb.Append("<p>When exporting data to an XLSX file format, there is a row limit that must be considered. The maximum number of rows supported in an XLSX file is 1,048,576. <p>\n");

                sb.Append($"<h5 style=\"color:{_mySettings.TextHeaderColor}\">Exporting to CSV:</h5>");
                sb.Append("<p>There is no record limit when exporting data to a CSV file. <p>\n");

                sb.Append($"<h5 style=\"color:{_mySettings.TextHeaderColor}\">Exporting to PDF:</h5>");
                sb.Append("<p>The PDF export supports up to 1 million of the most recent call logs and does not honor any filters defined in the grid. <p>\n");

                sb.Append($"<h3 style=\"color:{_mySettings.TextHeaderColor}\">Tips for Using Call Log Reports</h3>\n");
                
                sb.Append("<ul>");
                sb.Append("<li>Use date filters to focus on specific periods for analysis</li>");
                sb.Append("<li>Export to CSV for large datasets to avoid row limitations</li>");
                sb.Append("<li>Review call duration trends to identify peak call periods</li>");
                sb.Append("</ul>\n");

                sb.Append("<p class=\"help-text\"><strong style=\"color: #b00020;\">Note:</strong>");
                sb.Append("   Exporting extremely large numbers of call logs (millions +) may take several minutes.</p>");

                sb.AppendLine("</div>");

                SupportHelpText = sb.ToString();

                

                // Set after SupportHelpText is assigned, so the popup opens with its content
                // already in place.
                SupportPopupVisible = true;
             
                
            }
            catch (Exception ex)
            {
                _log.Error("Page Name:CallLogHelpIconGeneral.razor; Method: HelpIconClicked, ERROR: " + ex.Message);
            }
        }
    }


}

/*
 * A Manager-only Blazor page that lists call detail records in a DevExpress grid for a date range,
 * shown in a chosen time zone, and exports the grid to CSV, XLS, XLSX or PDF. On start it checks
 * the session for a login extension, picks a default time zone from the stored settings, and loads
 * data. A time zone change and the date filter both go through BindCallLogGrid, which replaces the
 * grid's data source, and then re-render the page. startDate, endDate and selectedTimeZone are the
 * shared state behind every reload. The export handlers read the CallLogGrid reference and plug in
 * the customize callbacks at the end of the file.
 */
using _BRIVOLIA_Competitive_Wallboard.Data;
using _BRIVOLIA_Competitive_Wallboard.Models;
using _BRIVOLIA_Competitive_Wallboard.Services;
using _BRIVOLIA_Competitive_Wallboard.Settings;
using _BRIVOLIA_Competitive_Wallboard.Shared;
using Blazored.SessionStorage;
using DevExpress.Blazor;
using DevExpress.Export;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Data.SqlClient;
using Microsoft.JSInterop;
using MudBlazor;
using Serilog;
using System.Linq;

namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    [Route("/CallLogReportGrid")]
    [Layout(typeof(MainLayout))]
    [Authorize(Roles = "Manager")]
    public partial class CallLogReportGrid : ComponentBase
    {
        /// <summary>
        /// The source handed to the grid. BindCallLogGrid replaces it on every reload, and on a
        /// null or failing query it becomes a source over an empty sequence, so the grid always has
        /// something to bind.
        /// </summary>
        DevExpress.Blazor.GridDevExtremeDataSource<ICallLogCdrData> agentCallLogData;
        /// <summary>
        /// The grid reference that all four export handlers read.
        /// </summary>
        IGrid CallLogGrid { get; set; }
        bool isLoading = false;
        /// <summary>
        /// Set by OnVirtualScrollingChanged and written into the bind log message. Changing it only
        /// re-renders the page and does not reload data.
        /// </summary>
        bool useVirtualScrolling = false;
        private bool AutoCollapseDetailRow { get; set; }
        private readonly ILogger _log = Log.ForContext<CallLogReportGrid>();
        private List<AllTimeZones> timeZones = new();
        private AllTimeZones AllTimeZones = new();
        /// <summary>
        /// The default range runs from midnight today to the moment the component is created.
        /// ApplyDateFilter reloads with whatever these two hold.
        /// </summary>
        private DateTime startDate { get; set; } = DateTime.Today;
        private DateTime endDate { get; set; } = DateTime.Now;
        [Inject] private Blazored.SessionStorage.ISessionStorageService sessionStorage { get; set; }
        [Inject] private NavigationManager _NavManager { get; set; }
        
        /// <summary>
        /// Set by OnSelectTimeZone to the system zone that matches the chosen id or display name,
        /// or to the server's local zone when none matches.
        /// </summary>
        private TimeZoneInfo serverTimeZone = null;
        private AllTimeZones selectedTimeZone { get; set; }
        /// <summary>
        /// The query returned by the data access layer. BindCallLogGrid orders it by StartTime,
        /// newest first, before handing it to the grid.
        /// </summary>
        private IQueryable<ICallLogCdrData> recData;
        private string LoginUser = string.Empty;

        protected override async Task OnInitializedAsync()
        {
            try
            {

                // A missing or empty LoginExtension forces a full browser navigation to /Login and
                // returns before any time zone or data is loaded.
                var ExtLogin = await sessionStorage.GetItemAsync<string>("LoginExtension");
                LoginUser = ExtLogin;
                if (string.IsNullOrEmpty(LoginUser))
                {
                    _NavManager.NavigateTo("/Login", true);
                    return;
                }
                // Load time zones
                timeZones = AllTimeZones.GetTimeZones().ToList();

                // -------- Compute defaults FIRST (prefers saved calllog zone, falls back to Local) --------
                var comparisonTz = string.IsNullOrEmpty(_mySettings.CalllogTimezone) ? _mySettings.SelectedTimezone : _mySettings.CalllogTimezone;
                // MatchId gets every listed id plus the preferred setting. Its result is then
                // looked up by exact id, so foundTz is null when nothing matches.
                var matchedTz = TimeZoneLookup.MatchId(timeZones.Select(t => t.TimeZoneId), comparisonTz);
                AllTimeZones foundTz = timeZones.FirstOrDefault(tz => tz.TimeZoneId == matchedTz);
                if (!string.IsNullOrEmpty(foundTz?.TimeZoneId))
                {
                    selectedTimeZone = foundTz;
                    // Writing the matched id back stores the setting in the exact form the list
                    // uses.
                    _mySettings.CalllogTimezone = foundTz.TimeZoneId;
                }
                else
                {
                    // The server's local zone is matched against the list the same way.
                    // selectedTimeZone can still be null if this also fails, while the setting
                    // stores the raw local id either way.
                    var matchedLocal = TimeZoneLookup.MatchId(timeZones.Select(t => t.TimeZoneId), TimeZoneInfo.Local.Id);
                    selectedTimeZone = timeZones.FirstOrDefault(tz => tz.TimeZoneId == matchedLocal);
                    _mySettings.CalllogTimezone = TimeZoneInfo.Local.Id;
                }

                // Runs after the zone is resolved, so the first query uses it. BindCallLogGrid
                // catches its own errors, so the page still renders with an empty source.
                await BindCallLogGrid();
                isLoading = false;
            }
            catch (Exception ex)
            {
                _log.Error("Page: CallLogReport.razor.cs; Method:OnInitializedAsync() : " + ex.Message);
            }

        }

        /// <summary>
        /// Handles a time zone pick: it records the choice in the settings, then reloads and
        /// re-renders. A null pick or an empty id is still written to the settings but returns
        /// before the reload, so the grid keeps its earlier data.
        /// </summary>
        private async Task OnSelectTimeZone(AllTimeZones timeZones)
        {

            try
            {
                selectedTimeZone = timeZones;
                string Zonename = selectedTimeZone?.TimeZoneId;
                _mySettings.CalllogTimezone = Zonename;


                if (string.IsNullOrEmpty(Zonename)) return;

                var serverTimeZones = TimeZoneInfo.GetSystemTimeZones();
                string? serverTimeZoneId = Zonename;
                // Compares the id, ignoring case, with each system zone's Id or its DisplayName,
                // and takes the first zone that matches.
                serverTimeZone = serverTimeZones.FirstOrDefault(tz =>
                    tz.Id.Equals(serverTimeZoneId, StringComparison.OrdinalIgnoreCase) ||
                    tz.DisplayName.Equals(serverTimeZoneId, StringComparison.OrdinalIgnoreCase))
                    ?? TimeZoneInfo.Local;

                // The query takes selectedTimeZone's id, not serverTimeZone.
                await BindCallLogGrid();
                // UpdateUI goes through InvokeAsync, so the re-render runs on the component's
                // dispatcher.
                await UpdateUI();
            }

            catch (Exception ex)
            {
                _log.Error($"OnSelectTimeZone Method() Error : {ex.Message}");
            }

        }

        /// <summary>
        /// Rebuilds agentCallLogData from the current startDate, endDate and selected zone id,
        /// using the server's local zone id when no zone is selected. The DevExtreme source wraps
        /// the query itself, so the grid's filter, sort and page requests are applied to the query
        /// rather than to a list already in memory.
        /// </summary>
        public async Task BindCallLogGrid()
        {
            try
            {
                recData = await _dbAccess.GetCallLogCdrData(startDate, endDate, selectedTimeZone?.TimeZoneId ?? TimeZoneInfo.Local.Id);
                
                if (recData != null)
                {
                    // Apply ordering ONLY - client handles filtering, sorting, paging
                    var orderedQuery = recData.OrderByDescending(x => x.StartTime);
                    agentCallLogData = new DevExpress.Blazor.GridDevExtremeDataSource<ICallLogCdrData>(orderedQuery);

                    // CdrId is the key that paging goes through. SortByPrimaryKey false keeps
                    // CdrId from being added as a sort, so StartTime, newest first, stays the base
                    // order. RemoteGrouping false groups rows in memory instead of in the query.
                    agentCallLogData.CustomizeLoadOptions = loadOptions =>
                    {
                        loadOptions.PrimaryKey = new[] { "CdrId" };
                        loadOptions.PaginateViaPrimaryKey = true;
                        loadOptions.SortByPrimaryKey = false;
                        loadOptions.RemoteGrouping = false;
                    };

                    _log.Information($"Successfully bound CDR data to grid. Query executed with date range: {startDate:G} to {endDate:G}, Virtual Scrolling: {useVirtualScrolling}");
                }
                else
                {
                    // A null query still gives an empty source, so the grid shows no rows rather
                    // than failing.
                    agentCallLogData = new DevExpress.Blazor.GridDevExtremeDataSource<ICallLogCdrData>(Enumerable.Empty<ICallLogCdrData>().AsQueryable());
                    _log.Warning("No CDR data found for the selected date range");
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Page Name: CallLogReportGrid.razor; Method: BindCallLogGrid, Error: {ex.Message}");
                // The same empty source is used after an error, so a failed query clears the grid
                // instead of leaving earlier rows on screen.
                agentCallLogData = new DevExpress.Blazor.GridDevExtremeDataSource<ICallLogCdrData>(Enumerable.Empty<ICallLogCdrData>().AsQueryable());
            }
        }


        /// <summary>
        /// Only flips the flag and re-renders; the data source stays as it is.
        /// </summary>
        private async Task OnVirtualScrollingChanged(bool newValue)
        {
            try
            {
                useVirtualScrolling = newValue;
                _log.Information($"Virtual scrolling changed to: {useVirtualScrolling}");
                await UpdateUI();
            }
            catch (Exception ex)
            {
                _log.Error($"OnVirtualScrollingChanged Method() Error: {ex.Message}");
            }
        }

        /// <summary>
        /// Sets isLoading and renders at once, so the loading state shows during the query, then
        /// clears the flag and re-renders. The catch also clears the flag, so a failure does not
        /// leave the page stuck in the loading state.
        /// </summary>
        private async Task ApplyDateFilter()
        {
            try
            {
                isLoading = true;
                StateHasChanged();

                await BindCallLogGrid();
                isLoading = false;

                await UpdateUI();
            }
            catch (Exception ex)
            {
                _log.Error($"ApplyDateFilter Method() Error : {ex.Message}");
                isLoading = false;
            }
        }

        private async Task UpdateUI()
        {
            await InvokeAsync(() => StateHasChanged());
        }

        /// <summary>
        /// VisibleIndex starts at zero, so indexes 1, 3 and 5 (the second, fourth and sixth visible
        /// rows) get the alt-item class for striping. Header cells get a grey background and the
        /// header-bold class.
        /// </summary>
        private void Grid_CustomizeElement(GridCustomizeElementEventArgs e)
        {
            try
            {
                if (e.ElementType == GridElementType.DataRow && e.VisibleIndex % 2 == 1)
                {
                    e.CssClass = "alt-item";
                }

                if (e.ElementType == GridElementType.HeaderCell)
                {
                    e.Style = "background-color: rgba(0, 0, 0, 0.08)";
                    e.CssClass = "header-bold";
                }

            }
            catch (Exception ex)
            {
                _log.Error($"Page Name: CallLogReportGrid.razor; Method: Grid_CustomizeElement, Error: {ex.Message}");
            }
        }

        /// <summary>
        /// The CSV export passes ExportSelectedRowsOnly through to the grid's export options.
        /// </summary>
        private async Task ExportCsv_Click()
        {
            try
            {
                IGrid grid = CallLogGrid;
                string fileName = "CallLogReport";
                GridCsvExportOptions exportOptions = new GridCsvExportOptions()
                {
                    ExportSelectedRowsOnly = ExportSelectedRowsOnly
                };
                await grid.ExportToCsvAsync(fileName, exportOptions);
            }
            catch (Exception ex)
            {
                _log.Error($"Page Name:CallLogReportGrid.razor; Method: ExportCsv_Click, ERROR: {ex.Message}");
            }
        }

        /// <summary>
        /// Read by the CSV and PDF exports to limit the output to the selected rows.
        /// </summary>
        private bool ExportSelectedRowsOnly { get; set; }

        /// <summary>
        /// The XLS and XLSX exports use the OnCustomizeCell overload that takes
        /// GridExportCustomizeCellEventArgs. The delegate type of GridXlExportOptions.CustomizeCell
        /// decides which overload is picked.
        /// </summary>
        private async Task ExportXls_Click()
        {
            try
            {
                IGrid grid = CallLogGrid;
                string fileName = "CallLogReport";
                GridXlExportOptions exportOptions = new GridXlExportOptions()
                {
                    CustomizeCell = OnCustomizeCell
                };
                await grid.ExportToXlsAsync(fileName, exportOptions);
            }
            catch (Exception ex)
            {
                _log.Error($"Page Name:CallLogReportGrid.razor; Method: ExportXls_Click, ERROR: {ex.Message}");
            }
        }

        private async Task ExportXlsx_Click()
        {
            try
            {
                IGrid grid = CallLogGrid;
                string fileName = "CallLogReport";
                GridXlExportOptions exportOptions = new GridXlExportOptions()
                {
                    CustomizeCell = OnCustomizeCell
                };
                await grid.ExportToXlsxAsync(fileName, exportOptions);
            }
            catch (Exception ex)
            {
                _log.Error($"Page Name:CallLogReportGrid.razor; Method: ExportXlsx_Click, ERROR: {ex.Message}");
            }
        }

        /// <summary>
        /// The PDF export wires in all four document callbacks below: page footer, cell, document
        /// header and document layout.
        /// </summary>
        private async Task ExportPDF_Click()
        {
            IGrid grid = CallLogGrid;
            string fileName = "CallLogReport";
            GridPdfExportOptions exportOptions = new GridPdfExportOptions()
            {
                ExportSelectedRowsOnly = ExportSelectedRowsOnly,
                CustomizePageFooter = OnCustomizeDocumentFooter,
                CustomizeCell = OnCustomizeCell,
                CustomizeDocumentHeader = OnCustomizeDocumentHeader,
                CustomizeDocument = OnCustomizeDocument
            };
            await grid.ExportToPdfAsync(fileName, exportOptions);
        }

        void OnCustomizeDocumentFooter(DevExpress.Blazor.GridDocumentExportCustomizePageHeaderFooterEventArgs args)
        {
            // The export fills {0} with the current page number and {1} with the page count, for
            // example "Page 2 of 5".
            args.Text = "Page {0} of {1}";
            args.ElementStyle.Font = new DevExpress.Drawing.DXFont("Arial", 10);
            args.ElementStyle.ForeColor = System.Drawing.Color.Black;
            args.ElementStyle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.BottomRight;
        }

        void OnCustomizeDocument(DevExpress.Blazor.GridDocumentExportCustomizeDocumentEventArgs args)
        {
            args.DefaultElementStyle.Font = new DevExpress.Drawing.DXFont("Arial", 7.0f);
            args.Landscape = true;
            // Margins are left, right, top and bottom in hundredths of an inch, so the bottom
            // margin of 50 is larger than the 20 used on the other sides.
            args.Margins = new System.Drawing.Printing.Margins(20, 20, 20, 50);
        }

        void OnCustomizeDocumentHeader(DevExpress.Blazor.GridDocumentExportCustomizeDocumentHeaderFooterEventArgs args)
        {
            args.Text = "";
            args.ElementStyle.Font = new DevExpress.Drawing.DXFont("Arial", 9);
            args.ElementStyle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
        }

        /// <summary>
        /// Every PDF cell gets a solid dark grey border. Header cells also get a light grey
        /// background and centred bold 7pt text, while data cells get plain 7pt text. Both use
        /// padding of 1 on each side, measured at 96 dpi. Setting Handled to true makes the export
        /// apply these style changes.
        /// </summary>
        void OnCustomizeCell(DevExpress.Blazor.GridDocumentExportCustomizeCellEventArgs args)
        {
            args.ElementStyle.BorderColor = System.Drawing.Color.DarkGray;
            args.ElementStyle.BorderDashStyle = DevExpress.XtraPrinting.BorderDashStyle.Solid;
            if (args.AreaType == DevExpress.Blazor.DocumentExportAreaType.Header)
            {
                args.ElementStyle.BackColor = System.Drawing.Color.LightGray;
                args.ElementStyle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
                args.ElementStyle.Font = new DevExpress.Drawing.DXFont("Arial", 7.0f, DevExpress.Drawing.DXFontStyle.Bold);
                args.ElementStyle.Padding = new DevExpress.XtraPrinting.PaddingInfo(1f, 1f, 1f, 1f, 96f);
            }
            else if (args.AreaType == DevExpress.Blazor.DocumentExportAreaType.Cell)
            {
                args.ElementStyle.Font = new DevExpress.Drawing.DXFont("Arial", 7.0f);
                args.ElementStyle.Padding = new DevExpress.XtraPrinting.PaddingInfo(1f, 1f, 1f, 1f, 96f);
            }
            args.Handled = true;
        }

        /// <summary>
        /// The spreadsheet version changes no style. It only marks header-area cells as handled and
        /// leaves every other cell untouched.
        /// </summary>
        void OnCustomizeCell(DevExpress.Blazor.GridExportCustomizeCellEventArgs args)
        {
            try
            {
                if (args.AreaType == SheetAreaType.Header)
                {
                    args.Handled = true;
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Page Name:CallLogReportGrid.razor; Method: OnCustomizeCell, ERROR: {ex.Message}");
            }
        }
    }
}

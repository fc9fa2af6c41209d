/*
 * Loads queue call records for a chosen date range and time zone into a DevExpress grid, and
 * exports them as CSV, XLS, XLSX or PDF. On initialization the component builds a list of system
 * time zones, picks a selected zone from the user settings (falling back to the local zone), then
 * runs LoadQueueCallLogData. That method queries IDbAccess and wraps the results, newest first, in
 * a GridDevExtremeDataSource. ApplyDateFilter and OnSelectTimeZone rerun the same load and then
 * re-render; each load reads the shared startDate, endDate and selectedTimeZone fields, so those
 * must be set before it runs.
 */
using _BRIVOLIA_Competitive_Wallboard.Data;
using _BRIVOLIA_Competitive_Wallboard.Models;
using _BRIVOLIA_Competitive_Wallboard.Services;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Hosting;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    public partial class QueueCallLogReportsGrid : ComponentBase
    {
        #region Properties
        [Inject]
        public IDataAccess _dataAccess { get; set; }

        /// <summary>
        /// Grid data source; null until the first load finishes, after which every load path (data,
        /// no data, or exception) replaces it with a non-null source.
        /// </summary>
        private GridDevExtremeDataSource<IQueueCallsReportData>? queueCallLogData;
        private DxGrid? QueueCallLogGrid;
        /// <summary>
        /// Changed only by OnVirtualScrollingChanged; the load method writes its value to the log.
        /// </summary>
        private bool useVirtualScrolling = false;
        /// <summary>
        /// Raised before a load and cleared afterwards, on both the success and exception paths, so
        /// a failed load does not leave the page stuck in a loading state.
        /// </summary>
        private bool isLoading;
        private bool AutoCollapseDetailRow { get; set; }
        /// <summary>
        /// Filled once during initialization; each entry holds the zone Id in both Value and
        /// TimeZoneId.
        /// </summary>
        private List<AllTimeZones> timeZones = new List<AllTimeZones>();
        private AllTimeZones selectedTimeZone = new AllTimeZones();
        /// <summary>
        /// The default range runs from midnight today up to the moment the component is created.
        /// </summary>
        private DateTime startDate { get; set; } = DateTime.Today;
        private DateTime endDate { get; set; } = DateTime.Now;
        private bool ExportSelectedRowsOnly { get; set; }
        private TimeZoneInfo serverTimeZone;
        private string selectedCultureName;
        private CultureInfo[] availableCultures;


        #endregion

        private Serilog.ILogger _log = Serilog.Log.ForContext<QueueCallLogReportsGrid>();
        /// <summary>
        /// Holds the most recent query result, before ordering is applied.
        /// </summary>
        private IQueryable<IQueueCallsReportData> recData;

        #region Initialize
        protected override async Task OnInitializedAsync()
        {
            try
            {
                isLoading = true;
                // Initialize cultures first
                availableCultures = CultureInfo.GetCultures(CultureTypes.AllCultures);
                // Initialize time zones
                foreach (TimeZoneInfo timeZone in TimeZoneInfo.GetSystemTimeZones())
                {
                    // Removes any double-quote characters from the display name before it is shown
                    // in the list.
                    var timeZoneName = timeZone.DisplayName.Replace("\"", "");
                    // Value and TimeZoneId both hold the Id, so a lookup by either property finds
                    // the same entry.
                    timeZones.Add(new AllTimeZones
                    {
                        Value = timeZone.Id,
                        TimeZoneName = timeZoneName,
                        TimeZoneId = timeZone.Id
                    });
                }
                // Initialize server timezone
                var availableTimeZones = TimeZoneInfo.GetSystemTimeZones();
                var serverTimeZoneId = _mySettings.QueueCallLogReportTimezone;
                // The configured setting is compared, ignoring case, against both the zone Id and
                // the display name, so either form in the settings resolves to the same zone.
                serverTimeZone = availableTimeZones.FirstOrDefault(tz =>
                    tz.Id.Equals(serverTimeZoneId.ToString(), StringComparison.OrdinalIgnoreCase) ||
                    tz.DisplayName.Equals(serverTimeZoneId.ToString(), StringComparison.OrdinalIgnoreCase));
                // An unrecognised setting falls back to the machine's local zone, so
                // serverTimeZone is not left null.
                if (serverTimeZone == null)
                {
                    serverTimeZone = TimeZoneInfo.Local;
                }
                // The selected list entry is the one whose Value equals the Id that MatchId
                // returns for the configured setting.
                var __tzQ = _BRIVOLIA_Competitive_Wallboard.Data.TimeZoneLookup.MatchId(
                    timeZones.Select(t => t.Value),
                    _mySettings.QueueCallLogReportTimezone);
                selectedTimeZone = timeZones.FirstOrDefault(tz => tz.Value == __tzQ);
                // When no entry matches, the same lookup is repeated with the local zone's Id.
                // selectedTimeZone can still be null afterwards, and the load then falls back to
                // the local Id.
                if (selectedTimeZone == null)
                {
                    var __tzQLocal = _BRIVOLIA_Competitive_Wallboard.Data.TimeZoneLookup.MatchId(
                        timeZones.Select(t => t.Value), TimeZoneInfo.Local.Id);
                    selectedTimeZone = timeZones.FirstOrDefault(tz => tz.Value == __tzQLocal);
                }
                // Set culture
                selectedCultureName = _mySettings.SelectedCulture;

                // The load runs last because the query depends on the selectedTimeZone chosen
                // above.
                await LoadQueueCallLogData();
                isLoading = false;
            }
            catch (Exception ex)
            {
                // Any failure during setup is logged and loading is cleared, and the grid source
                // stays null because no load completed.
                _log.Error("Page: QueueCallLogReportsGrid.razor.cs; Method:OnInitializedAsync() : " + ex.Message);
                isLoading = false;
            }
        }
        #endregion

        #region Events and Methods
        private async Task LoadQueueCallLogData()
        {
            try
            {
                // The zone Id of the selection is sent with the range. A null selection or a null
                // TimeZoneId sends TimeZoneInfo.Local.Id instead.
                var result = await _dbAccess.GetQueueCallsReportData(startDate, endDate, selectedTimeZone?.TimeZoneId ?? TimeZoneInfo.Local.Id);
                recData = result;
                if (recData != null)
                {
                    // Sorts newest first by TimeStart. The ordering is composed onto the
                    // IQueryable, and the grid source then applies its own paging and sorting on
                    // top of it.
                    var orderedData = recData.OrderByDescending(x => x.TimeStart);
                    queueCallLogData = new GridDevExtremeDataSource<IQueueCallsReportData>(orderedData)
                    {                        
                        CustomizeLoadOptions = loadOptions =>
                        {
                            // CdrParticipantId is the key the data source pages by.
                            // SortByPrimaryKey set to false stops the key being appended as an
                            // extra sort, and RemoteGrouping set to false groups in memory instead
                            // of inside the query.
                            loadOptions.PrimaryKey = new[] { "CdrParticipantId" };
                            loadOptions.PaginateViaPrimaryKey = true;
                            loadOptions.SortByPrimaryKey = false;
                            loadOptions.RemoteGrouping = false;
                        }
                    };
                    _log.Information($"Successfully bound queue call log data to grid. Query executed with date range: {startDate:G} to {endDate:G}, Virtual Scrolling: {useVirtualScrolling}");
                }
                else
                {
                    // A null result becomes an empty source, so the grid shows no rows and never
                    // binds to null.
                    queueCallLogData = new GridDevExtremeDataSource<IQueueCallsReportData>(Enumerable.Empty<IQueueCallsReportData>().AsQueryable());
                    _log.Warning("No queue call log data found for the selected date range");
                }
                // Adds a fixed 100 ms pause before the caller continues.
                await Task.Delay(100);
            }
            catch (Exception ex)
            {
                _log.Error($"Error loading queue call log data: " + ex.Message);
                // On a query failure the grid is reset to empty, so rows from the previous range
                // are not left on screen.
                queueCallLogData = new GridDevExtremeDataSource<IQueueCallsReportData>(Enumerable.Empty<IQueueCallsReportData>().AsQueryable());
            }
        }

        private async Task ApplyDateFilter()
        {
            try
            {
                // Setting the flag and rendering at once shows the loading state while the query
                // runs; a second render after the load shows the new data.
                isLoading = true;
                StateHasChanged();
                await LoadQueueCallLogData();
                isLoading = false;
                await UpdateUI();
            }
            catch (Exception ex)
            {
                _log.Error($"Error applying date filter: " + ex.Message);
                isLoading = false;
            }
        }

        private async Task UpdateUI()
        {
            // InvokeAsync runs StateHasChanged on the component's dispatcher, so the re-render is
            // queued correctly even when called from an async continuation.
            await InvokeAsync(() =>
            {
                StateHasChanged();
            });
        }

        private async Task OnSelectTimeZone(AllTimeZones timeZones)
        {
            try
            {
                // The new selection is written to the settings object before reloading. A
                // selection without a TimeZoneId still writes null to the settings but skips the
                // reload.
                selectedTimeZone = timeZones;
                _mySettings.QueueCallLogReportTimezone = selectedTimeZone?.TimeZoneId;
                if (!string.IsNullOrEmpty(selectedTimeZone?.TimeZoneId))
                {                    
                    // Update server timezone when display timezone changes
                    var availableTimeZones = TimeZoneInfo.GetSystemTimeZones();
                    var serverTimeZoneId = selectedTimeZone.TimeZoneId;
                    // Uses the same match on Id or display name, ignoring case, as initialization,
                    // with the same fallback to the local zone.
                    serverTimeZone = availableTimeZones.FirstOrDefault(tz =>
                        tz.Id.Equals(serverTimeZoneId, StringComparison.OrdinalIgnoreCase) ||
                        tz.DisplayName.Equals(serverTimeZoneId, StringComparison.OrdinalIgnoreCase));
                    if (serverTimeZone == null)
                    {
                        serverTimeZone = TimeZoneInfo.Local;
                    }
                    // Reloads with the new zone and the current date range, then re-renders.
                    await LoadQueueCallLogData();
                    await UpdateUI();
                }
            }
            catch (Exception ex)
            {
                _log.Error($"OnSelectTimeZone Method() Error : " + ex.Message);
            }
        }

        private void Grid_CustomizeElement(GridCustomizeElementEventArgs e)
        {
            try
            {
                if (e.ElementType == GridElementType.DataRow)
                {
                    // Rows at odd visible indexes (1, 3, 5 and so on) get the alt-item class, so
                    // every second row is striped.
                    if (e.VisibleIndex % 2 == 1)
                        e.CssClass = "alt-item";
                }
                if (e.ElementType == GridElementType.HeaderCell)
                {
                    // Header cells get a light grey background and the header-bold class.
                    e.Style = "background-color: rgba(0, 0, 0, 0.08)";
                    e.CssClass = "header-bold";
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page Name: CallLogReportGrid.razor; Method: Grid_CustomizeElement, Error: " + ex.Message);
            }
        }

        private async Task ExportCsv_Click()
        {
            try
            {
                // The grid reference is assigned only after render; before that, export is skipped
                // without error.
                if (QueueCallLogGrid != null)
                {
                    await QueueCallLogGrid.ExportToCsvAsync("QueueCallLogReport.csv");
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Error exporting to CSV: " + ex.Message);
            }
        }

        private async Task ExportXls_Click()
        {
            try
            {
                if (QueueCallLogGrid != null)
                {
                    await QueueCallLogGrid.ExportToXlsAsync("QueueCallLogReport.xls");
                }

            }
            catch (Exception ex)
            {
                _log.Error($"Error exporting to XLS: " + ex.Message);
            }
        }

        private async Task ExportXlsx_Click()
        {
            try
            {
                if (QueueCallLogGrid != null)
                {
                    await QueueCallLogGrid.ExportToXlsxAsync("QueueCallLogReport.xlsx");
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Error exporting to XLSX: " + ex.Message);
            }
        }

        private async Task ExportPDF_Click()
        {
            try
            {
                // The file name is passed without an extension. The options carry the
                // selected-rows flag and the four styling callbacks defined below.
                await QueueCallLogGrid.ExportToPdfAsync("QueueCallLogReport", new GridPdfExportOptions()
                {
                    ExportSelectedRowsOnly = ExportSelectedRowsOnly,
                    CustomizePageFooter = OnCustomizeDocumentFooter,
                    CustomizeCell = OnCustomizeCell,
                    CustomizeDocumentHeader = OnCustomizeDocumentHeader,
                    CustomizeDocument = OnCustomizeDocument
                });
            }
            catch (Exception ex)
            {
                _log.Error($"Error exporting to PDF: " + ex.Message);
            }
        }

        void OnCustomizeDocumentFooter(GridDocumentExportCustomizePageHeaderFooterEventArgs args)
        {
            // The {0} and {1} placeholders are filled with the current page number and the total
            // page count.
            args.Text = "Page {0} of {1}";
            args.ElementStyle.Font = new DevExpress.Drawing.DXFont("Arial", 10f);
            args.ElementStyle.ForeColor = System.Drawing.Color.Black;
            args.ElementStyle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.BottomRight;
        }

        void OnCustomizeDocument(GridDocumentExportCustomizeDocumentEventArgs args)
        {
            args.DefaultElementStyle.Font = new DevExpress.Drawing.DXFont("Arial", 7f);
            args.Landscape = true;
            // The order is left, right, top, bottom, in hundredths of an inch; the 50 bottom
            // margin leaves room for the page footer.
            args.Margins = new System.Drawing.Printing.Margins(20, 20, 20, 50);
        }

        void OnCustomizeDocumentHeader(GridDocumentExportCustomizeDocumentHeaderFooterEventArgs args)
        {
            // The document header is left with empty text; only its font and alignment are set.
            args.Text = "";
            args.ElementStyle.Font = new DevExpress.Drawing.DXFont("Arial", 9f);
            args.ElementStyle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
        }

        void OnCustomizeCell(GridDocumentExportCustomizeCellEventArgs args)
        {
            args.ElementStyle.BorderColor = System.Drawing.Color.DarkGray;
            args.ElementStyle.BorderDashStyle = DevExpress.XtraPrinting.BorderDashStyle.Solid;
            if (args.AreaType == DocumentExportAreaType.Header)
            {
                args.ElementStyle.BackColor = System.Drawing.Color.LightGray;
                args.ElementStyle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
                // Header cells are bold, centred and grey on a dark grey solid border; data rows
                // keep the plain 7 pt font.
                args.ElementStyle.Font = new DevExpress.Drawing.DXFont("Arial", 7f, DevExpress.Drawing.DXFontStyle.Bold);
                // One unit of padding on each side, measured at 96 dpi.
                args.ElementStyle.Padding = new DevExpress.XtraPrinting.PaddingInfo(1.0f, 1.0f, 1.0f, 1.0f, 96);
            }
            else if (args.AreaType == DocumentExportAreaType.Row)
            {
                args.ElementStyle.Font = new DevExpress.Drawing.DXFont("Arial", 7f);
                args.ElementStyle.Padding = new DevExpress.XtraPrinting.PaddingInfo(1.0f, 1.0f, 1.0f, 1.0f, 96);
            }
            // Marks the cell as handled so the exporter uses the styles set here.
            args.Handled = true;
        }

        private void OnVirtualScrollingChanged(bool newValue)
        {
            // Only stores the flag; the grid is not reloaded here.
            useVirtualScrolling = newValue;
        }

        [Microsoft.AspNetCore.Components.Inject]
        private IWebHostEnvironment Environment { get; set; }

        [Inject]
        private IDbAccess _dbAccess { get; set; }
        [Inject]
        private IWebHostEnvironment env { get; set; }
        [Inject]
        private IJSRuntime JsRuntime { get; set; }
        [Inject]
        private _BRIVOLIA_Competitive_Wallboard.Settings.IUserSettings _mySettings { get; set; }
        [Inject]
        private NavigationManager NavigationManager { get; set; }

        #endregion

        #region Classes

        /// <summary>
        /// A time zone choice; Value and TimeZoneId both hold the zone Id, and TimeZoneName is the
        /// display name with quotes removed.
        /// </summary>
        public class AllTimeZones
        {
            public string Value { get; set; }
            public string TimeZoneName { get; set; }
            public string TimeZoneId { get; set; }
        }

        #endregion
    }
}

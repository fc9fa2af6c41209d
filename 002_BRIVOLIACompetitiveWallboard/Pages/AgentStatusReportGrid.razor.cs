/*
 * Shows agent presence-status records in a DevExpress grid that can be filtered by a date range,
 * shifted to a chosen time zone, and exported to CSV, XLS, XLSX or PDF. On load it reads the login
 * extension from session storage, redirects to the login page if it is empty, and picks a time
 * zone from the settings or from the local machine. BindAgentStatusGrid is the one path that
 * rebuilds the grid source, and both the time-zone handler and the date filter call it before
 * re-rendering. The selected time zone, the date range and the grid data source are state shared
 * by these handlers, and the export handlers work through the grid reference and the cell and
 * document callbacks below.
 */
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.EntityFrameworkCore;
using _BRIVOLIA_Competitive_Wallboard.Data;
using _BRIVOLIA_Competitive_Wallboard.Models;
using _BRIVOLIA_Competitive_Wallboard.Services;
using _BRIVOLIA_Competitive_Wallboard.Shared;
using _BRIVOLIA_Competitive_Wallboard.Settings;
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Hosting;
using Microsoft.JSInterop;
using Serilog;
using Serilog.AspNetCore;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Threading.Tasks;
using System.Drawing.Printing;
using Microsoft.Extensions.Logging;


namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    [Layout(typeof(MainLayout))]
    [Route("/AgentStatusReportGrid")]
    public partial class AgentStatusReportGrid : ComponentBase
    {
        /// <summary>
        /// Data source the grid binds to; each bind replaces it with a new instance built over the
        /// latest query.
        /// </summary>
        private DevExpress.Blazor.GridDevExtremeDataSource<_BRIVOLIA_Competitive_Wallboard.Models.IAgentStatusData> agentStatusInfo;
        private bool isLoading = false;
        private List<AgentStatusData> objExtInfo = null;

        /// <summary>
        /// The export handlers call methods on this grid reference, so it must be assigned before
        /// any export button is clicked.
        /// </summary>
        IGrid AgentStatusGrid { get; set; }

        private bool AutoCollapseDetailRow { get; set; } = false!;
        private DateTime DateTimeValue { get; set; } = DateTime.Now;

        /// <summary>
        /// With these defaults the first view runs from midnight today up to the moment the page
        /// was built. For example, a page opened at 14:30 shows records starting at or after 00:00
        /// and ending by 14:30.
        /// </summary>
        private DateTime startDate { get; set; } = DateTime.Today;
        private DateTime endDate { get; set; } = DateTime.Now;

        private string extSelected = null;
        private readonly Serilog.ILogger _log = Log.ForContext<AgentStatusReportGrid>();

        private List<AllTimeZones> timeZones;
        private _BRIVOLIA_Competitive_Wallboard.Models.AllTimeZones AllTimeZones = new();
        /// <summary>
        /// Its offset is passed to the data access when building the query; if no zone matched, a
        /// null offset is passed instead.
        /// </summary>
        private AllTimeZones selectedTimeZone { get; set; } = null;

        /// <summary>
        /// Resolved in OnSelectTimeZone from the selected id, falling back to the local zone when
        /// no system zone matches.
        /// </summary>
        private TimeZoneInfo serverTimeZone = TimeZoneInfo.Local; // Default to local system Time zone
        private IQueryable<_BRIVOLIA_Competitive_Wallboard.Models.IAgentStatusData> recData;

        /// <summary>
        /// Passed to the CSV and PDF exports only; the XLS and XLSX exports do not set it.
        /// </summary>
        private bool ExportSelectedRowsOnly { get; set; } = false!;

        [Inject]
        private ISessionStorageService sessionStorage { get; set; }

        [Inject] private NavigationManager _NavManager { get; set; } = null!;

        private string LoginUser = null;

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // A missing or empty "LoginExtension" entry sends the user to /Login with a full
                // page reload, and the return stops initialization before any data is loaded.
                LoginUser = await sessionStorage.GetItemAsync<string>("LoginExtension");

                if (string.IsNullOrEmpty(LoginUser))
                {
                    _NavManager.NavigateTo("/Login", true);
                    return;
                }

                timeZones = AllTimeZones.GetTimeZones().ToList();

                // TimeZoneLookup.MatchId maps the configured setting onto one of the list's ids;
                // if no list entry has the resulting id, the local zone is used instead.
                string seededTzId = TimeZoneLookup.MatchId(timeZones.Select(t => t.TimeZoneId), _mySettings.AgentStatusReportTimezone);
                AllTimeZones selTimeZone = timeZones.FirstOrDefault(tz => tz.TimeZoneId == seededTzId);

                if (selTimeZone != null)
                {
                    selectedTimeZone = selTimeZone;
                }
                else
                {
                    string localTzId = TimeZoneLookup.MatchId(timeZones.Select(t => t.TimeZoneId), TimeZoneInfo.Local.Id);
                    selectedTimeZone = timeZones.FirstOrDefault(tz => tz.TimeZoneId == localTzId);
                    // Writes the local id back into the shared settings so later reads see the
                    // fallback; selectedTimeZone can still be null if the local zone is not in the
                    // list.
                    _mySettings.AgentStatusReportTimezone = TimeZoneInfo.Local.Id;
                }

                // BindAgentStatusGrid catches its own exceptions, so the flag is cleared again
                // once binding returns.
                isLoading = true;

                await BindAgentStatusGrid();

                isLoading = false;
            }
            catch (Exception ex)
            {
                _log.Error("Page: AgentStatusReportGrid.razor.cs; Method:OnInitializedAsync() : " + ex.Message);
            }
        }

        // Method to bind grid
        public async Task BindAgentStatusGrid()
        {
            try
            {
                objExtInfo = await _dataAccess.extensionLists();

                recData = _dataAccess.GetAgentPresenceStatusData((selectedTimeZone?.offset));

                // Filters only when both bounds are set, and only keeps records that lie fully
                // inside the range. With a range of 08:00–12:00, a record from 07:50 to 08:10 is
                // dropped.
                if (startDate != DateTime.MinValue && endDate != DateTime.MinValue)
                {
                    recData = recData.Where(x => x.StartTime >= startDate && x.EndTime <= endDate);
                }

                // In the else branch an empty queryable is bound, so the grid still renders,
                // showing no rows rather than a missing source.
                if (recData != null)
                { 
                    // Sorts newest first.
                    var recOrderedData = recData.OrderByDescending(x => x.StartTime);

                    agentStatusInfo = new GridDevExtremeDataSource<IAgentStatusData>(recOrderedData);

                    // RowId is used as the key for paging. SortByPrimaryKey is false so that the
                    // descending StartTime order from the query is kept, which means RowId must
                    // exist on the record type.
                    agentStatusInfo.CustomizeLoadOptions = loadOptions =>
                    {
                        loadOptions.PrimaryKey = new[] { "RowId" };
                        loadOptions.PaginateViaPrimaryKey = true;
                        loadOptions.SortByPrimaryKey = false;
                    };
                }
                else
                {
                    agentStatusInfo = new GridDevExtremeDataSource<IAgentStatusData>(Enumerable.Empty<IAgentStatusData>().AsQueryable());

                    _log.Warning("No Agent Status data found for the selected date range");
                }

            }
            catch (Exception ex)
            {
                _log.Error("Page Name: AgentStatusGrid.razor, Method Name:  " + ex.Message);
            }
        }

        private async Task OnSelectTimeZone(AllTimeZones timeZones)
        {
            try
            {
                // The id is saved to the settings before the empty check, so clearing the
                // selection writes null there.
                selectedTimeZone = timeZones;

                // Convert selected timezone ID to server timezone
                string timeZoneId = selectedTimeZone?.TimeZoneId;

                _mySettings.AgentStatusReportTimezone = timeZoneId;

                if (string.IsNullOrEmpty(timeZoneId))
                {
                    return;
                }

                var tzInfos = TimeZoneInfo.GetSystemTimeZones();
                string serverTimeZoneId = timeZoneId;

                // Matches a system zone on either its Id or its display name, ignoring case.
                serverTimeZone = tzInfos.FirstOrDefault(tz =>
                    tz.Id.Equals(serverTimeZoneId, StringComparison.OrdinalIgnoreCase) ||
                    tz.DisplayName.Equals(serverTimeZoneId, StringComparison.OrdinalIgnoreCase)
                );

                if (serverTimeZone == null)
                {
                    // Default to local time zone
                    serverTimeZone = TimeZoneInfo.Local;
                }

                // Refresh grid with new timezone
                await BindAgentStatusGrid();

                // The grid is rebound first and only then re-rendered, so the render picks up the
                // new data source.
                await UpdateUI();
            }
            catch (Exception ex)
            {
                _log.Error("OnSelectTimeZone Method() Error : " + ex.Message);
            }
        }

        private async Task ApplyDateFilter()
        {
            try
            {
                // StateHasChanged runs before the await so that the loading state is drawn while
                // the data rebinds.
                isLoading = true;
                StateHasChanged();

                await BindAgentStatusGrid();

                isLoading = false;

                await UpdateUI();
            }
            catch (Exception ex)
            {
                _log.Error("ApplyDateFilter Method() Error : " + ex.Message);
                // Clearing the flag in the error path keeps the loading indicator from staying on
                // after a failure.
                isLoading = false;
            }
        }

        // Method to update UI
        private async Task UpdateUI()
        {
            // InvokeAsync runs StateHasChanged on the renderer's synchronization context, which
            // matters when the continuation after an await resumes on another thread.
            await InvokeAsync(() =>
            {
                StateHasChanged();
            });
        }

        private void Grid_CustomizeElement(GridCustomizeElementEventArgs e)
        {
            try
            {
                // Odd visible indexes get the alternate class, which stripes the rows: rows 0 and
                // 2 stay plain while rows 1 and 3 are shaded.
                if (e.ElementType == DevExpress.Blazor.GridElementType.DataRow && e.VisibleIndex % 2 == 1)
                {
                    e.CssClass = "alt-item";
                }

                if (e.ElementType == DevExpress.Blazor.GridElementType.HeaderCell)
                {
                    e.Style = "background-color: rgba(0, 0, 0, 0.08)";
                    e.CssClass = "header-bold";
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page Name: AgentStatusReportGrid.razor; Method: Grid_CustomizeElement, Error: " + ex.Message);
            }
        }

        private async Task ExportCsv_Click()
        {
            try
            {
                string fileName = "AgentStatusReport";

                await AgentStatusGrid.ExportToCsvAsync(fileName, new GridCsvExportOptions()
                {
                    ExportSelectedRowsOnly = ExportSelectedRowsOnly
                });
            }

            catch (Exception ex)
            {
                _log.Error("Page Name:AgentStatusReportGrid.razor; Method: ExportCsv_Click, ERROR: " + ex.Message);
            }
        }


        private async Task ExportXls_Click()
        {
            try
            {
                var fileName = "AgentStatusReport";

                // Overload resolution picks the GridExportCustomizeCellEventArgs version of
                // OnCustomizeCell for spreadsheet exports; the PDF export below gets the document
                // version.
                await AgentStatusGrid.ExportToXlsAsync(fileName, new GridXlExportOptions()
                {
                    CustomizeCell = OnCustomizeCell
                });
            }
            catch (Exception ex)
            {
                _log.Error("Page Name:AgentStatusReportGrid.razor; Method: ExportXls_Click, ERROR: " + ex.Message);
            }
        }

        private async Task ExportXlsx_Click()
        {

            try
            {
                string fileName = "AgentStatusReport";

                await AgentStatusGrid.ExportToXlsxAsync(fileName, new GridXlExportOptions()
                {
                    CustomizeCell = OnCustomizeCell
                });
            }
            catch (Exception ex)
            {
                _log.Error("Page Name:AgentStatusReportGrid.razor; Method: ExportXlsx_Click, ERROR: " + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other export handlers it has no try/catch, so an exception propagates to the
        /// caller.
        /// </summary>
        private async Task ExportPDF_Click()
        {
            string fileName = "AgentStatusReport";

            await AgentStatusGrid.ExportToPdfAsync(fileName, new GridPdfExportOptions()
            {
                ExportSelectedRowsOnly = ExportSelectedRowsOnly,
                CustomizePageFooter = OnCustomizeDocumentFooter,
                CustomizeCell = OnCustomizeCell,
                CustomizeDocumentHeader = OnCustomizeDocumentHeader,
                CustomizeDocument = OnCustomizeDocument
            });
        }

        void OnCustomizeDocumentFooter(GridDocumentExportCustomizePageHeaderFooterEventArgs args)
        {
            // {0} and {1} are placeholders the export fills with the current page number and the
            // total page count.
            args.Text = "Page {0} of {1}";
            args.ElementStyle.Font = new DevExpress.Drawing.DXFont("Arial", 10, DevExpress.Drawing.DXFontStyle.Regular);
            args.ElementStyle.ForeColor = System.Drawing.Color.Black;
            args.ElementStyle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.BottomRight;
        }
        void OnCustomizeDocument(GridDocumentExportCustomizeDocumentEventArgs args)
        {
            args.DefaultElementStyle.Font = new DevExpress.Drawing.DXFont("Arial", 7, DevExpress.Drawing.DXFontStyle.Regular);
            args.Landscape = true;
            // System.Drawing.Printing.Margins takes its values in left, right, top, bottom order,
            // so the bottom margin of 50 is the largest, which leaves room for the page footer.
            args.Margins = (DevExpress.Drawing.DXMargins)new Margins(20, 20, 20, 50);
        }

        void OnCustomizeDocumentHeader(GridDocumentExportCustomizeDocumentHeaderFooterEventArgs args)
        {
            // The header text is empty, so only its font and alignment are set.
            args.Text = "";
            args.ElementStyle.Font = new DevExpress.Drawing.DXFont("Arial", 9, DevExpress.Drawing.DXFontStyle.Regular);
            args.ElementStyle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
        }

        /// <summary>
        /// Borders are set before the area check, so they apply to every cell, and the header and
        /// table areas then get their own fonts and fills.
        /// </summary>
        void OnCustomizeCell(GridDocumentExportCustomizeCellEventArgs args)
        {
            args.ElementStyle.BorderColor = System.Drawing.Color.DarkGray;
            args.ElementStyle.BorderDashStyle = DevExpress.XtraPrinting.BorderDashStyle.Solid;

            if (args.AreaType == DevExpress.Blazor.DocumentExportAreaType.Header)
            {
                args.ElementStyle.BackColor = System.Drawing.Color.LightGray;
                args.ElementStyle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
                args.ElementStyle.Font = new DevExpress.Drawing.DXFont("Arial", 7, DevExpress.Drawing.DXFontStyle.Bold);
                // This sets a padding of 1 on each side, measured at 96 dpi.
                args.ElementStyle.Padding = new DevExpress.XtraPrinting.PaddingInfo(1, 1, 1, 1, 96);
            }
            else if (args.AreaType == DevExpress.Blazor.DocumentExportAreaType.Table)
            {
                args.ElementStyle.Font = new DevExpress.Drawing.DXFont("Arial", 7, DevExpress.Drawing.DXFontStyle.Regular);
                args.ElementStyle.Padding = new DevExpress.XtraPrinting.PaddingInfo(1, 1, 1, 1, 96);
            }
            // Handled is set for every cell, including cells outside the header and table areas.
            args.Handled = true;
        }

        void OnCustomizeCell(GridExportCustomizeCellEventArgs args)
        {
            try
            {
                // Cells in the data area are marked handled with no style change, while header and
                // other areas are left untouched.
                if (args.AreaType == DevExpress.Export.SheetAreaType.DataArea)
                {
                    args.Handled = true;
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page Name:AgentStatusReportGrid.razor; Method: OnCustomizeCell, ERROR: " + ex.Message);
            }
        }
    }

}

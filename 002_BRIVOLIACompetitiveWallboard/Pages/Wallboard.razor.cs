/*
 * Shows per-agent call statistics for one extension group on a Blazor wallboard page and keeps
 * them current. Initialization reads the login extension from session storage, picks a group from
 * the allowed list, loads that group's column preferences and then the agent rows. Loading the
 * rows also adds up group-wide totals in the page's fields. After the first render, a one-second
 * timer and a SignalR hub connection work together: a hub message only raises a flag, and the next
 * timer tick performs the reload. Without messages, a reload happens after about a thousand ticks.
 * An optional second timer rotates through a configured group order, and Dispose stops every timer
 * field and the hub connection.
 */
using _BRIVOLIA_Competitive_Wallboard.Data;
using _BRIVOLIA_Competitive_Wallboard.Models;
using _BRIVOLIA_Competitive_Wallboard.Services;
using _BRIVOLIA_Competitive_Wallboard.Settings;
using Blazored.SessionStorage;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Data.SqlClient;
using Microsoft.JSInterop;
using Serilog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    [Layout(typeof(Shared.MainLayout))]
    [Route("/Wallboard")]
    public partial class Wallboard : ComponentBase, IDisposable
    {
        /// <summary>
        /// Serilog logger with this component's type as its source context. The catch blocks below
        /// log through it, mostly recording only the exception message.
        /// </summary>
        private readonly ILogger _log = Log.ForContext<Wallboard>();

        /// <summary>
        /// Each static array holds every value of its DevExpress toast enum. The array is built
        /// once and shared by all instances of the page.
        /// </summary>
        static ToastAnimationType[] AnimationSource { get; set; } = Enum.GetValues<ToastAnimationType>();
        static ToastRenderStyle[] RenderModeSource { get; set; } = Enum.GetValues<ToastRenderStyle>();
        static ToastThemeMode[] ThemeModeSource { get; set; } = Enum.GetValues<ToastThemeMode>();
        static VerticalEdge[] VerticalAlignmentSource { get; set; } = Enum.GetValues<VerticalEdge>();

        /// <summary>
        /// Used only for the redirect to /Login when no login extension is stored. The hub address
        /// is resolved through the NavigationManager property below.
        /// </summary>
        [Inject] NavigationManager? _navigationManager { get; set; }

        /// <summary>
        /// Supplies every configurable value read here: connection string, group lists, sort
        /// options, shift times, timezone, picture size and font size. Several of them are strings
        /// compared to exact literals such as "True", "Shifts" or "Agent", so casing in the
        /// configuration matters.
        /// </summary>
        [Inject] IUserSettings _mySettings { get; set; }

        [Inject] IDataAccess _dataAccess { get; set; }

        [Inject] NavigationManager NavigationManager { get; set; }

        [Inject] IJSRuntime JsRuntime { get; set; }

        [CascadingParameter] private Task<AuthenticationState> AuthState { get; set; }

        /// <summary>
        /// Rows shown on the board. Each load replaces the whole list rather than editing it. After
        /// every render the current list is also passed to the JavaScript InitTimer function.
        /// </summary>
        List<WallboardAgentSummary> objAgent;

        /// <summary>
        /// Group-wide sums over all rows of the latest load. Each load method resets them to zero
        /// and then adds each row's values. A load that stops part-way leaves sums that cover only
        /// the rows read before the failure.
        /// </summary>
        double OutboundCallsDay = 0;
        double OutboundCallsWeek = 0;
        double OutboundCallsMonth = 0;

        double QuotaDay = 0;
        double QuotaWeek = 0;
        double QuotaMonth = 0;

        double InboundCallsDay = 0;
        double InboundCallsWeek = 0;
        double InboundCallsMonth = 0;

        double InBoundDayQuota = 0;
        double InBoundMonthQuota = 0;
        double InBoundWeekQuota = 0;


        double OutboundMinutesDay = 0;
        double OutboundMinutesWeek = 0;
        double OutboundMinutesMonth = 0;

        double OutboundMinutesQuotaDay = 0;
        double OutboundMinutesQuotaWeek = 0;
        double OutboundMinutesQuotaMonth = 0;


        double InboundMinutesDay = 0;
        double InboundMinutesWeek = 0;
        double InboundMinutesMonth = 0;

        double InBoundMinutesDayQuota = 0;
        double InBoundMinutesMonthQuota = 0;
        double InBoundMinutesWeekQuota = 0;

        /// <summary>
        /// OutboundCallAttempts and MissedCalls sum the matching columns over the loaded rows. A
        /// blank MissedCalls value counts as zero instead of failing the row.
        /// </summary>
        double OutboundCallAttempts = 0;
        double MissedCalls = 0;

        /// <summary>
        /// Sums of the per-agent TotalCallsInbound and TotalCallsOutbound columns, accumulated
        /// alongside the other totals in each load.
        /// </summary>
        double TotalCallsInbound = 0;
        double TotalCallsOutbound = 0;



        /// <summary>
        /// Comma-separated lists read from the UserPreference table. VisibleItems holds header
        /// names such as "Outbound Calls", and VisibleItemsSub holds sub-item names such as
        /// "Outbound Calls - Day". Both are cleared to empty before each lookup.
        /// </summary>
        private string VisibleItemsSub { get; set; }
        private string VisibleItems { get; set; }

        /// <summary>
        /// Set to true when the group has no stored row or either list is empty. In that case
        /// VisibleColumns and VisibleSubColumns are not reassigned and keep the values from an
        /// earlier group.
        /// </summary>
        private bool EnableAllColumns { get; set; }
        /// <summary>
        /// Number of selected sub-items under each header name. ResetHeaders and
        /// SaveGridColumnSettings zero all of these before recounting, so they always reflect the
        /// last list parsed.
        /// </summary>
        public int OutboundCallsCount { get; set; }
        public int OutboundQuotaCount { get; set; }
        public int InboundCallsCount { get; set; }
        public int InboundQuotaCount { get; set; }
        public int OutboundMinutesCount { get; set; }
        public int OutboundMinutesQuotaCount { get; set; }
        public int InboundMinutesCount { get; set; }
        public int InboundMinutesQuotaCount { get; set; }
        public int AverageLengthCount { get; set; }
        public int TalkTimeCount { get; set; }
        public int PercentageCount { get; set; }
        public int TotalCallsCount { get; set; }
        public int PresenceCount { get; set; }
        public int IdleCount { get; set; }

        /// <summary>
        /// Split forms of VisibleItems and VisibleItemsSub. They are assigned only when the current
        /// group has both lists filled.
        /// </summary>
        public string[] VisibleColumns { get; set; }
        public string[] VisibleSubColumns { get; set; }

        /// <summary>
        /// Picture dimensions copied unchanged from settings during initialization.
        /// </summary>
        private string ImageWidth;
        /// <summary>
        /// Group whose agents are displayed. It is the input to every data load, to the group
        /// message and to rotation. It stays null when no allowed group can be chosen.
        /// </summary>
        private string extGroup;
        private string ImageHeight;
        private string GroupMessage;
        /// <summary>
        /// Configured groups that also come back from the data access service, sorted
        /// alphabetically. Intersect yields distinct values, so a group listed twice in settings
        /// appears once.
        /// </summary>
        private IEnumerable<string> objExtGroupInfo;


        private bool status = true;
        /// <summary>
        /// One-second timer created after the first render. Each tick runs TimerTickManager, which
        /// calls Refresh.
        /// </summary>
        private System.Timers.Timer queuestimer;
        private System.Timers.Timer eventsLoopTimerActivecall;

        /// <summary>
        /// SignalR client connection. Its UpdateWallboardUI message requests a reload. It stays
        /// null until the first render completes.
        /// </summary>
        private HubConnection hubConnection;

        /// <summary>
        /// Inline CSS display values. Sliderbar swaps them, so one control becomes visible and the
        /// other hidden.
        /// </summary>
        public string btnAction = "display: none;";
        public string btnActionSlider = "display: block;";
        /// <summary>
        /// Login extension read again from session storage after the first render.
        /// </summary>
        private string userName = string.Empty;

        [Inject] ISessionStorageService sessionStorage { get; set; }
        [Inject] IToastNotificationService ToastService { get; set; }

        /// <summary>
        /// Group rotation timer. It is created only when rotation is configured with more than one
        /// group and a positive interval in minutes.
        /// </summary>
        private System.Timers.Timer grpRefreshTimer;

        /// <summary>
        /// Timer ticks since the last reload. Refresh reloads once this exceeds 1000, then restarts
        /// the count.
        /// </summary>
        private int RefreshCount = 0;
        ToastRenderStyle RenderStyle { get; set; }
        ToastThemeMode ThemeMode { get; set; }

        ToastAnimationType Animation { get; set; }

        VerticalEdge VerticalAlignment { get; set; }

        /// <summary>
        /// Parsed from the FontSize setting both in initialization and on the first render. A
        /// non-numeric value makes Convert.ToInt32 throw, which skips the rest of the method doing
        /// the parse.
        /// </summary>
        private int FontSize { get; set; } = 0;

        /// <summary>
        /// True only while the hub connection exists and reports Connected. It is false before the
        /// first render, because the connection is still null.
        /// </summary>
        public bool IsConnected => hubConnection?.State == HubConnectionState.Connected;

        /// <summary>
        /// Runs once when the page is created. Either it redirects to login, or it chooses the
        /// group, loads preferences, rows and the group message, and possibly starts rotation. Any
        /// exception here is swallowed, so a failed step leaves the later fields at their defaults.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // The login extension stored in session storage is the only login check here. A
                // missing or empty value sends the user to /Login without loading any data.
                var loginExt = await sessionStorage.GetItemAsync<string>("LoginExtension");
                string? LoginExtension = loginExt as string;
                if (!string.IsNullOrEmpty(LoginExtension))
                {
                    // Split always yields at least one element, so an empty setting produces a
                    // single empty name. That name intersects with nothing real.
                    string[] GroupListData = _mySettings.VisibleExtensionGroupList.Split(',');
                    // Only the exact string "True" restricts groups to those returned for the
                    // logged-in extension. Any other value uses the full group list.
                    if (_mySettings.RestrictDpEnable == "True")
                    {
                        if (GroupListData.Count() > 0)
                        {
                            // Allowed groups are the configured names that this extension's group
                            // list also contains. For example, configured "Sales,Support" and
                            // returned "Support,Billing" give "Support".
                            var objGrpNames = await _dataAccess.GetExtensionGroupsList(LoginExtension);
                            objExtGroupInfo = GroupListData.Intersect(objGrpNames).OrderBy(x => x).ToList();
                        }
                    }
                    else
                    {
                        if (GroupListData.Count() > 0)
                        {
                            // Unrestricted mode still filters the configured names, keeping only
                            // those present in the complete group list from the data access
                            // service.
                            var objGrpNames = await _dataAccess.GetGroupsList();
                            objExtGroupInfo = GroupListData.Intersect(objGrpNames).OrderBy(x => x).ToList();
                        }
                    }
                    // Group choice priority: a group passed by query string wins. Next comes the
                    // configured default group if it is allowed, and otherwise the alphabetically
                    // first allowed group. With allowed "Billing,Support" and default "Sales", the
                    // board opens on "Billing".
                    if (!string.IsNullOrEmpty(_mySettings.QueueryStringExtGroupName))
                    {
                        extGroup = _mySettings.QueueryStringExtGroupName;
                    }
                    else if (!objExtGroupInfo.Contains(_mySettings.ExtensionGroup))
                    {
                        if (objExtGroupInfo.Count() > 0)
                        {
                            extGroup = objExtGroupInfo.First();
                        }
                    }
                    else
                    {
                        extGroup = _mySettings.ExtensionGroup;
                    }

                    // Preferences must be loaded after extGroup is settled, because
                    // GetGroupPreference queries by that field and returns immediately when it is
                    // empty.
                    await GetGroupPreference();


                    await Task.Delay(200);
                    ImageWidth = _mySettings.PictureWidth;
                    ImageHeight = _mySettings.PictureHeight;
                    // The stored-procedure load is used at start-up. Its result also fills the
                    // group-wide totals declared above.
                    objAgent = await GetAllAgentSummaryData_Info(extGroup);
                    FontSize = Convert.ToInt32(_mySettings.FontSize);

                    GroupMessage = await _dataAccess.GetGroupMessage(extGroup);



                    // Rotation needs a non-empty interval and needs the current group to appear in
                    // the raw ExtGroupsOrder text. For example, "Sales,Support" with interval "5"
                    // starts a five-minute rotation. A single-group order never starts the timer.
                    if (!string.IsNullOrEmpty(_mySettings.GroupRefreshInterval) && _mySettings.ExtGroupsOrder.Contains(extGroup))
                    {
                        List<string> GroupsOrder = _mySettings.ExtGroupsOrder.Split(',').ToList();
                        if (GroupsOrder.Count > 1 && Convert.ToInt32(_mySettings.GroupRefreshInterval) > 0)
                        {
                            //Init Timer
                            InitGrpRefreshTimer();
                        }
                    }
                }
                else
                {
                    //USer not logged in to app
                    _navigationManager!.NavigateTo("/Login", forceLoad: false, replace: false);
                }
            }
            catch (Exception)
            {

            }

        }
        /// <summary>
        /// Loads column visibility for the current group and derives the header counts from it. It
        /// is called at start-up, on group selection and after each rotation step. Nothing happens
        /// when extGroup is empty.
        /// </summary>
        public async Task GetGroupPreference()
        {
            try
            {
                if (!string.IsNullOrEmpty(extGroup))
                {
                    VisibleItemsSub = string.Empty;
                    VisibleItems = string.Empty;
                    using (var connection = new SqlConnection(_mySettings.ConnectionString))
                    {
                        using (SqlCommand cmd = new SqlCommand("SELECT [VisibleItemsSub] ,[VisibleItems] FROM [UserPreference] Where [ExtGroup]=@ExtGroup", connection))
                        {
                            connection.Open();
                            cmd.Parameters.AddWithValue("@ExtGroup", extGroup);
                            using (SqlDataReader rdr = await cmd.ExecuteReaderAsync())
                            {
                                // If several rows share the group, each one overwrites the
                                // previous values, so the last row read wins.
                                while (rdr.Read())
                                {
                                    VisibleItemsSub = rdr["VisibleItemsSub"].ToString();
                                    VisibleItems = rdr["VisibleItems"].ToString();
                                }
                            }
                        }
                        // Both lists must be present. A row with only one of them filled behaves
                        // like having no preference, and all columns are enabled.
                        if (string.IsNullOrEmpty(VisibleItemsSub) || string.IsNullOrEmpty(VisibleItems))
                        {
                            EnableAllColumns = true;
                        }
                        else
                        {
                            EnableAllColumns = false;
                            // ResetHeaders reads the VisibleItemsSub field already set above. It
                            // must therefore run after the read and is independent of the two
                            // Split calls that follow.
                            await ResetHeaders();
                            VisibleColumns = VisibleItems.Split(",");
                            VisibleSubColumns = VisibleItemsSub.Split(",");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure, VisibleItems and VisibleItemsSub may already have been cleared while
                // EnableAllColumns keeps its previous value.
                _log.Error("Page: Wallboard.razor.cs; Method:GetGroupPreference() : " + ex.Message);
            }
        }

        /// <summary>
        /// Builds the header list and per-header counts from the AllVisibleItemsSub setting. It
        /// then inserts them as a new UserPreference row for the given login extension. Names not
        /// matched by any case are skipped.
        /// </summary>
        public async Task SaveGridColumnSettings(string loginExt)
        {
            try
            {
                OutboundCallsCount = 0;
                OutboundQuotaCount = 0;
                InboundCallsCount = 0;
                InboundQuotaCount = 0;
                OutboundMinutesCount = 0;
                OutboundMinutesQuotaCount = 0;
                InboundMinutesCount = 0;
                InboundMinutesQuotaCount = 0;
                AverageLengthCount = 0;
                TalkTimeCount = 0;
                PercentageCount = 0;
                TotalCallsCount = 0;
                PresenceCount = 0;
                IdleCount = 0;
                List<string> SelectedItems = new List<string>();
                // The source is the settings value AllVisibleItemsSub, not the group's stored
                // VisibleItemsSub. The saved row therefore reflects the full configured selection.
                string[] GroupListValues = _mySettings.AllVisibleItemsSub.Split(",");

                foreach (string item in GroupListValues)
                {
                    switch (item)
                    {
                        // Stand-alone items are added every time they appear, with no duplicate
                        // check. A name repeated in the setting is therefore repeated in
                        // VisibleItems.
                        case "Photo":
                            SelectedItems.Add("Photo");
                            break;
                        case "Extension":
                            SelectedItems.Add("Extension");
                            break;
                        case "Agent Name":
                            SelectedItems.Add("Agent Name");
                            break;
                        case "Outbound Attempts":
                            SelectedItems.Add("Outbound Attempts");
                            break;
                        case "Missed Calls":
                            SelectedItems.Add("Missed Calls");
                            break;
                        // Every dated or directional sub-item increments its header's count and
                        // adds the header once, at its first appearance. Input "Outbound Calls -
                        // Day,Outbound Calls - Week" gives OutboundCallsCount 2 and a single
                        // "Outbound Calls" header.
                        case "Outbound Calls - Day":
                            OutboundCallsCount++;
                            if (!SelectedItems.Contains("Outbound Calls"))
                            {
                                SelectedItems.Add("Outbound Calls");
                            }
                            break;
                        case "Outbound Calls - Week":
                            OutboundCallsCount++;
                            if (!SelectedItems.Contains("Outbound Calls"))
                            {
                                SelectedItems.Add("Outbound Calls");
                            }
                            break;
                        case "Outbound Calls - Month":
                            OutboundCallsCount++;
                            if (!SelectedItems.Contains("Outbound Calls"))
                            {
                                SelectedItems.Add("Outbound Calls");
                            }
                            break;
                        case "Outbound Quota - Day":
                            OutboundQuotaCount++;
                            if (!SelectedItems.Contains("Outbound Quota"))
                            {
                                SelectedItems.Add("Outbound Quota");
                            }
                            break;
                        case "Outbound Quota - Week":
                            OutboundQuotaCount++;
                            if (!SelectedItems.Contains("Outbound Quota"))
                            {
                                SelectedItems.Add("Outbound Quota");
                            }
                            break;
                        case "Outbound Quota - Month":
                            OutboundQuotaCount++;
                            if (!SelectedItems.Contains("Outbound Quota"))
                            {
                                SelectedItems.Add("Outbound Quota");
                            }
                            break;
                        case "Inbound Calls - Day":
                            InboundCallsCount++;
                            if (!SelectedItems.Contains("Inbound Calls"))
                            {
                                SelectedItems.Add("Inbound Calls");
                            }
                            break;
                        case "Inbound Calls - Week":
                            InboundCallsCount++;
                            if (!SelectedItems.Contains("Inbound Calls"))
                            {
                                SelectedItems.Add("Inbound Calls");
                            }
                            break;
                        case "Inbound Calls - Month":
                            InboundCallsCount++;
                            if (!SelectedItems.Contains("Inbound Calls"))
                            {
                                SelectedItems.Add("Inbound Calls");
                            }
                            break;
                        case "Inbound Quota - Day":
                            InboundQuotaCount++;
                            if (!SelectedItems.Contains("Inbound Quota"))
                            {
                                SelectedItems.Add("Inbound Quota");
                            }
                            break;
                        case "Inbound Quota - Week":
                            InboundQuotaCount++;
                            if (!SelectedItems.Contains("Inbound Quota"))
                            {
                                SelectedItems.Add("Inbound Quota");
                            }
                            break;
                        case "Inbound Quota - Month":
                            InboundQuotaCount++;
                            if (!SelectedItems.Contains("Inbound Quota"))
                            {
                                SelectedItems.Add("Inbound Quota");
                            }
                            break;
                        case "Outbound Minutes - Day":
                            OutboundMinutesCount++;
                            if (!SelectedItems.Contains("Outbound Minutes"))
                            {
                                SelectedItems.Add("Outbound Minutes");
                            }
                            break;
                        case "Outbound Minutes - Week":
                            OutboundMinutesCount++;
                            if (!SelectedItems.Contains("Outbound Minutes"))
                            {
                                SelectedItems.Add("Outbound Minutes");
                            }
                            break;
                        case "Outbound Minutes - Month":
                            OutboundMinutesCount++;
                            if (!SelectedItems.Contains("Outbound Minutes"))
                            {
                                SelectedItems.Add("Outbound Minutes");
                            }
                            break;
                        case "Outbound Minutes Quota - Day":
                            OutboundMinutesQuotaCount++;
                            if (!SelectedItems.Contains("Outbound Minutes Quota"))
                            {
                                SelectedItems.Add("Outbound Minutes Quota");
                            }
                            break;
                        case "Outbound Minutes Quota - Week":
                            OutboundMinutesQuotaCount++;
                            if (!SelectedItems.Contains("Outbound Minutes Quota"))
                            {
                                SelectedItems.Add("Outbound Minutes Quota");
                            }
                            break;
                        case "Outbound Minutes Quota - Month":
                            OutboundMinutesQuotaCount++;
                            if (!SelectedItems.Contains("Outbound Minutes Quota"))
                            {
                                SelectedItems.Add("Outbound Minutes Quota");
                            }
                            break;
                        case "Inbound Minutes - Day":
                            InboundMinutesCount++;
                            if (!SelectedItems.Contains("Inbound Minutes"))
                            {
                                SelectedItems.Add("Inbound Minutes");
                            }
                            break;
                        case "Inbound Minutes - Week":
                            InboundMinutesCount++;
                            if (!SelectedItems.Contains("Inbound Minutes"))
                            {
                                SelectedItems.Add("Inbound Minutes");
                            }
                            break;
                        case "Inbound Minutes - Month":
                            InboundMinutesCount++;
                            if (!SelectedItems.Contains("Inbound Minutes"))
                            {
                                SelectedItems.Add("Inbound Minutes");
                            }
                            break;
                        case "Inbound Minutes Quota - Day":
                            InboundMinutesQuotaCount++;
                            if (!SelectedItems.Contains("Inbound Minutes Quota"))
                            {
                                SelectedItems.Add("Inbound Minutes Quota");
                            }
                            break;
                        case "Inbound Minutes Quota - Week":
                            InboundMinutesQuotaCount++;
                            if (!SelectedItems.Contains("Inbound Minutes Quota"))
                            {
                                SelectedItems.Add("Inbound Minutes Quota");
                            }
                            break;
                        case "Inbound Minutes Quota - Month":
                            InboundMinutesQuotaCount++;
                            if (!SelectedItems.Contains("Inbound Minutes Quota"))
                            {
                                SelectedItems.Add("Inbound Minutes Quota");
                            }
                            break;
                        case "Average Length - Inbound":
                            AverageLengthCount++;
                            if (!SelectedItems.Contains("Average Length"))
                            {
                                SelectedItems.Add("Average Length");
                            }
                            break;
                        case "Average Length - Outbound":
                            AverageLengthCount++;
                            if (!SelectedItems.Contains("Average Length"))
                            {
                                SelectedItems.Add("Average Length");
                            }
                            break;
                        case "Talk Time - Inbound":
                            TalkTimeCount++;
                            if (!SelectedItems.Contains("Talk Time"))
                            {
                                SelectedItems.Add("Talk Time");
                            }
                            break;
                        case "Talk Time - Outbound":
                            TalkTimeCount++;
                            if (!SelectedItems.Contains("Talk Time"))
                            {
                                SelectedItems.Add("Talk Time");
                            }
                            break;
                        case "Talk Time - Total":
                            TalkTimeCount++;
                            if (!SelectedItems.Contains("Talk Time"))
                            {
                                SelectedItems.Add("Talk Time");
                            }
                            break;
                        case "Percentage - Inbound":
                            PercentageCount++;
                            if (!SelectedItems.Contains("Percentage"))
                            {
                                SelectedItems.Add("Percentage");
                            }
                            break;
                        case "Percentage - Outbound":
                            PercentageCount++;
                            if (!SelectedItems.Contains("Percentage"))
                            {
                                SelectedItems.Add("Percentage");
                            }
                            break;
                        case "Total Calls - Inbound":
                            TotalCallsCount++;
                            if (!SelectedItems.Contains("Total Calls"))
                            {
                                SelectedItems.Add("Total Calls");
                            }
                            break;
                        case "Total Calls - Outbound":
                            TotalCallsCount++;
                            if (!SelectedItems.Contains("Total Calls"))
                            {
                                SelectedItems.Add("Total Calls");
                            }
                            break;
                        case "Phone Status":
                            SelectedItems.Add("Phone Status");
                            break;
                        case "Presence - Status":
                            PresenceCount++;
                            if (!SelectedItems.Contains("Presence"))
                            {
                                SelectedItems.Add("Presence");
                            }
                            break;
                        case "Presence - Time":
                            PresenceCount++;
                            if (!SelectedItems.Contains("Presence"))
                            {
                                SelectedItems.Add("Presence");
                            }
                            break;
                        case "Presence - Custom Status":
                            PresenceCount++;
                            if (!SelectedItems.Contains("Presence"))
                            {
                                SelectedItems.Add("Presence");
                            }
                            break;
                        case "Idle Time - Today":
                            IdleCount++;
                            if (!SelectedItems.Contains("Idle Time"))
                            {
                                SelectedItems.Add("Idle Time");
                            }
                            break;
                        case "Idle Time - Current":
                            IdleCount++;
                            if (!SelectedItems.Contains("Idle Time"))
                            {
                                SelectedItems.Add("Idle Time");
                            }
                            break;
                    }
                }
                // Headers keep the order of their first sub-item. For example, "Photo,Talk Time -
                // Total,Outbound Calls - Day" yields "Photo,Talk Time,Outbound Calls".
                VisibleItems = $"{string.Join(",", SelectedItems.ToArray())}";
                VisibleItemsSub = _mySettings.AllVisibleItemsSub;

                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    // Each call inserts a fresh row keyed by Extension. Nothing here updates or
                    // removes earlier rows.
                    string query = @"INSERT INTO [dbo].[UserPreference] ([Extension],[VisibleItemsSub],[VisibleItems])VALUES(@Extension,@VisibleItemsSub,@VisibleItems)";
                    using (SqlCommand command = new SqlCommand(query, connection))
                    {
                        connection.Open();
                        command.Parameters.AddWithValue("@Extension", loginExt);
                        command.Parameters.AddWithValue("@VisibleItemsSub", VisibleItemsSub);
                        command.Parameters.AddWithValue("@VisibleItems", VisibleItems);

                        command.ExecuteNonQuery();
                    }
                }



            }
            catch (Exception ex)
            {
                _log.Error("Method Name: SaveGridColumnSettings(),  Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Recounts how many sub-items of the current VisibleItemsSub fall under each header. It
        /// only writes the count properties and leaves the lists themselves unchanged.
        /// </summary>
        public async Task ResetHeaders()
        {
            try
            {
                OutboundCallsCount = 0;
                OutboundQuotaCount = 0;
                InboundCallsCount = 0;
                InboundQuotaCount = 0;
                OutboundMinutesCount = 0;
                OutboundMinutesQuotaCount = 0;
                InboundMinutesCount = 0;
                InboundMinutesQuotaCount = 0;
                AverageLengthCount = 0;
                TalkTimeCount = 0;
                PercentageCount = 0;
                TotalCallsCount = 0;
                PresenceCount = 0;
                IdleCount = 0;

                // Example: "Talk Time - Inbound,Talk Time - Total,Presence - Status,Photo" gives
                // TalkTimeCount 2 and PresenceCount 1. Photo and other single-column items match
                // no case and count nowhere.
                string[] AngentDataOrder = VisibleItemsSub.Split(",");
                foreach (string item in AngentDataOrder)
                {
                    switch (item)
                    {
                        case "Outbound Calls - Day":
                            OutboundCallsCount++;
                            break;
                        case "Outbound Calls - Week":
                            OutboundCallsCount++;
                            break;
                        case "Outbound Calls - Month":
                            OutboundCallsCount++;
                            break;
                        case "Outbound Quota - Day":
                            OutboundQuotaCount++;
                            break;
                        case "Outbound Quota - Week":
                            OutboundQuotaCount++;
                            break;
                        case "Outbound Quota - Month":
                            OutboundQuotaCount++;
                            break;
                        case "Inbound Calls - Day":
                            InboundCallsCount++;
                            break;
                        case "Inbound Calls - Week":
                            InboundCallsCount++;
                            break;
                        case "Inbound Calls - Month":
                            InboundCallsCount++;
                            break;
                        case "Inbound Quota - Day":
                            InboundQuotaCount++;
                            break;
                        case "Inbound Quota - Week":
                            InboundQuotaCount++;
                            break;
                        case "Inbound Quota - Month":
                            InboundQuotaCount++;
                            break;
                        case "Outbound Minutes - Day":
                            OutboundMinutesCount++;
                            break;
                        case "Outbound Minutes - Week":
                            OutboundMinutesCount++;
                            break;
                        case "Outbound Minutes - Month":
                            OutboundMinutesCount++;
                            break;
                        case "Outbound Minutes Quota - Day":
                            OutboundMinutesQuotaCount++;
                            break;
                        case "Outbound Minutes Quota - Week":
                            OutboundMinutesQuotaCount++;
                            break;
                        case "Outbound Minutes Quota - Month":
                            OutboundMinutesQuotaCount++;
                            break;
                        case "Inbound Minutes - Day":
                            InboundMinutesCount++;
                            break;
                        case "Inbound Minutes - Week":
                            InboundMinutesCount++;
                            break;
                        case "Inbound Minutes - Month":
                            InboundMinutesCount++;
                            break;
                        case "Inbound Minutes Quota - Day":
                            InboundMinutesQuotaCount++;
                            break;
                        case "Inbound Minutes Quota - Week":
                            InboundMinutesQuotaCount++;
                            break;
                        case "Inbound Minutes Quota - Month":
                            InboundMinutesQuotaCount++;
                            break;
                        case "Average Length - Inbound":
                            AverageLengthCount++;
                            break;
                        case "Average Length - Outbound":
                            AverageLengthCount++;
                            break;
                        case "Talk Time - Inbound":
                            TalkTimeCount++;
                            break;
                        case "Talk Time - Outbound":
                            TalkTimeCount++;
                            break;
                        case "Talk Time - Total":
                            TalkTimeCount++;
                            break;
                        case "Percentage - Inbound":
                            PercentageCount++;
                            break;
                        case "Percentage - Outbound":
                            PercentageCount++;
                            break;
                        case "Total Calls - Inbound":
                            TotalCallsCount++;
                            break;
                        case "Total Calls - Outbound":
                            TotalCallsCount++;
                            break;
                        case "Presence - Status":
                            PresenceCount++;
                            break;
                        case "Presence - Time":
                            PresenceCount++;
                            break;
                        case "Presence - Custom Status":
                            PresenceCount++;
                            break;
                        case "Idle Time - Today":
                            IdleCount++;
                            break;
                        case "Idle Time - Current":
                            IdleCount++;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Method Name: ResetHeaders(),  Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Loads one row per agent of the given group through the GetCallLogSummary stored
        /// procedure. It formats durations, computes idle and presence times and accumulates the
        /// group totals. Any failure is logged, and the list built so far is returned, possibly
        /// empty.
        /// </summary>
        public async Task<List<WallboardAgentSummary>> GetAllAgentSummaryData_Info(string group)
        {
            List<WallboardAgentSummary> activeAgent = new List<WallboardAgentSummary>();

            // Totals are reset before reading, because each row adds to them. Without the reset, a
            // reload would double every sum.
            OutboundCallsDay = 0;
            OutboundCallsWeek = 0;
            OutboundCallsMonth = 0;

            QuotaDay = 0;
            QuotaWeek = 0;
            QuotaMonth = 0;

            InboundCallsDay = 0;
            InboundCallsWeek = 0;
            InboundCallsMonth = 0;

            InBoundDayQuota = 0;
            InBoundMonthQuota = 0;
            InBoundWeekQuota = 0;


            OutboundMinutesDay = 0;
            OutboundMinutesWeek = 0;
            OutboundMinutesMonth = 0;

            OutboundMinutesQuotaDay = 0;
            OutboundMinutesQuotaWeek = 0;
            OutboundMinutesQuotaMonth = 0;


            InboundMinutesDay = 0;
            InboundMinutesWeek = 0;
            InboundMinutesMonth = 0;

            InBoundMinutesDayQuota = 0;
            InBoundMinutesMonthQuota = 0;
            InBoundMinutesWeekQuota = 0;

            OutboundCallAttempts = 0;
            MissedCalls = 0;

            TotalCallsInbound = 0;
            TotalCallsOutbound = 0;

            try
            {
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    // Sorting is passed to the stored procedure as parameters. A null setting is
                    // sent as DBNull.Value, because AddWithValue cannot take a plain null.
                    using (SqlCommand cmd = new SqlCommand("GetCallLogSummary", connection) { CommandType = CommandType.StoredProcedure })
                    {
                        cmd.Parameters.AddWithValue("@Group", (object?)group ?? DBNull.Value);
                        cmd.Parameters.AddWithValue("@SortBy", (object?)_mySettings.SortBy ?? DBNull.Value);
                        cmd.Parameters.AddWithValue("@SortByAgent", (object?)_mySettings.SortByAgent ?? DBNull.Value);
                        cmd.Parameters.AddWithValue("@SortByRange", (object?)_mySettings.SortByRange ?? DBNull.Value);
                        cmd.Parameters.AddWithValue("@SortOrder", (object?)_mySettings.SortOrder ?? DBNull.Value);
                        cmd.Parameters.AddWithValue("@SortOrderType", (object?)_mySettings.SortOrderType ?? DBNull.Value);

                        try
                        {
                            connection.Open();
                            using (SqlDataReader rdr = await cmd.ExecuteReaderAsync())
                            {
                                while (await rdr.ReadAsync())
                                {
                                    WallboardAgentSummary objAgentInfo = new WallboardAgentSummary();
                                    // Element ids are built from the extension plus a fixed
                                    // suffix. For example, extension "201" gives "201IdPrescence"
                                    // and "201IdToday", so each agent's cells get distinct ids.
                                    objAgentInfo.IdPrescence = rdr["Extension"].ToString() + "IdPrescence";
                                    objAgentInfo.IdCPrescence = rdr["Extension"].ToString() + "IdCPrescence";
                                    objAgentInfo.IdCurrent = rdr["Extension"].ToString() + "IdCurrent";
                                    objAgentInfo.IdToday = rdr["Extension"].ToString() + "IdToday";

                                    objAgentInfo.Extension = rdr["Extension"].ToString();
                                    objAgentInfo.AgentName = rdr["AgentName"].ToString();
                                    objAgentInfo.PicturePath = rdr["PicturePath"].ToString();

                                    objAgentInfo.OutboundCallsDay = rdr["OutboundCallsDay"].ToString();
                                    objAgentInfo.OutboundCallsMonth = rdr["OutboundCallsMonth"].ToString();
                                    objAgentInfo.OutboundCallsWeek = rdr["OutboundCallsWeek"].ToString();

                                    // A NULL column turns into "" through ToString, and
                                    // Convert.ToInt32("") throws FormatException. Reading then
                                    // stops at that row, and the inner catch keeps the agents
                                    // already added.
                                    OutboundCallsDay = OutboundCallsDay + Convert.ToInt32(rdr["OutboundCallsDay"].ToString());
                                    OutboundCallsWeek = OutboundCallsWeek + Convert.ToInt32(rdr["OutboundCallsWeek"].ToString());
                                    OutboundCallsMonth = OutboundCallsMonth + Convert.ToInt32(rdr["OutboundCallsMonth"].ToString());

                                    QuotaDay = QuotaDay + Convert.ToInt32(rdr["QuotaDay"].ToString());
                                    QuotaWeek = QuotaWeek + Convert.ToInt32(rdr["QuotaWeek"].ToString());
                                    QuotaMonth = QuotaMonth + Convert.ToInt32(rdr["QuotaMonth"].ToString());


                                    InboundCallsDay = InboundCallsDay + Convert.ToInt32(rdr["InboundCallsDay"].ToString());
                                    InboundCallsWeek = InboundCallsWeek + Convert.ToInt32(rdr["InboundCallsWeek"].ToString());
                                    InboundCallsMonth = InboundCallsMonth + Convert.ToInt32(rdr["InboundCallsMonth"].ToString());

                                    InBoundDayQuota = InBoundDayQuota + Convert.ToInt32(rdr["InBoundDayQuota"].ToString());
                                    InBoundMonthQuota = InBoundMonthQuota + Convert.ToInt32(rdr["InBoundMonthQuota"].ToString());
                                    InBoundWeekQuota = InBoundWeekQuota + Convert.ToInt32(rdr["InBoundWeekQuota"].ToString());

                                    OutboundCallAttempts = OutboundCallAttempts + Convert.ToInt32(rdr["OutboundCallAttempts"].ToString());
                                    // MissedCalls is the one count guarded against blank values. A
                                    // blank adds nothing to the total, and the row shows "0".
                                    if (string.IsNullOrEmpty(rdr["MissedCalls"].ToString()))
                                    {
                                        MissedCalls = MissedCalls + 0;
                                    }
                                    else
                                    {
                                        MissedCalls = MissedCalls + Convert.ToInt32(rdr["MissedCalls"].ToString());
                                    }


                                    TotalCallsInbound = TotalCallsInbound + Convert.ToInt32(rdr["TotalCallsInbound"].ToString());
                                    TotalCallsOutbound = TotalCallsOutbound + Convert.ToInt32(rdr["TotalCallsOutbound"].ToString());

                                    objAgentInfo.QuotaDay = rdr["QuotaDay"].ToString();
                                    objAgentInfo.QuotaWeek = rdr["QuotaWeek"].ToString();
                                    objAgentInfo.QuotaMonth = rdr["QuotaMonth"].ToString();


                                    objAgentInfo.OutboundCallAttempts = rdr["OutboundCallAttempts"].ToString();

                                    if (string.IsNullOrEmpty(rdr["MissedCalls"].ToString()))
                                    {
                                        objAgentInfo.MissedCalls = "0";
                                    }
                                    else
                                    {
                                        objAgentInfo.MissedCalls = rdr["MissedCalls"].ToString();
                                    }




                                    // Seconds are shown as hh:mm:ss, so 3725 becomes "01:02:05".
                                    // The hh specifier prints only the hours component, so 90000
                                    // seconds shows "01:00:00". A negative value leaves the
                                    // property unset.
                                    if (Convert.ToInt32(rdr["InboundCallsAverageLength"].ToString()) >= 0)
                                    {
                                        var InboundCallsAverageLengthTS = TimeSpan.FromSeconds(Convert.ToDouble(rdr["InboundCallsAverageLength"].ToString()));
                                        objAgentInfo.InboundCallsAverageLength = InboundCallsAverageLengthTS.ToString(@"hh\:mm\:ss");
                                    }

                                    if (Convert.ToInt32(rdr["OutboundCallsAverageLength"].ToString()) >= 0)
                                    {
                                        var OutboundCallsAverageLengthTS = TimeSpan.FromSeconds(Convert.ToDouble(rdr["OutboundCallsAverageLength"].ToString()));
                                        objAgentInfo.OutboundCallsAverageLength = OutboundCallsAverageLengthTS.ToString(@"hh\:mm\:ss");
                                    }

                                    objAgentInfo.InboundCallsDay = rdr["InboundCallsDay"].ToString();
                                    objAgentInfo.InboundCallsWeek = rdr["InboundCallsWeek"].ToString();
                                    objAgentInfo.InboundCallsMonth = rdr["InboundCallsMonth"].ToString();

                                    objAgentInfo.InBoundDayQuota = rdr["InBoundDayQuota"].ToString();
                                    objAgentInfo.InBoundMonthQuota = rdr["InBoundMonthQuota"].ToString();
                                    objAgentInfo.InBoundWeekQuota = rdr["InBoundWeekQuota"].ToString();

                                    if (Convert.ToInt32(rdr["TalkTimeInbound"].ToString()) >= 0)
                                    {
                                        var TalkTimeInboundTS = TimeSpan.FromSeconds(Convert.ToDouble(rdr["TalkTimeInbound"].ToString()));
                                        objAgentInfo.TalkTimeInbound = TalkTimeInboundTS.ToString(@"hh\:mm\:ss");
                                    }

                                    if (Convert.ToInt32(rdr["TalkTimeOutbound"].ToString()) >= 0)
                                    {
                                        var TalkTimeOutboundTS = TimeSpan.FromSeconds(Convert.ToDouble(rdr["TalkTimeOutbound"].ToString()));
                                        objAgentInfo.TalkTimeOutbound = TalkTimeOutboundTS.ToString(@"hh\:mm\:ss");
                                    }

                                    if (Convert.ToInt32(rdr["TalkTimeTotal"].ToString()) >= 0)
                                    {
                                        var TalkTimeTotalTS = TimeSpan.FromSeconds(Convert.ToDouble(rdr["TalkTimeTotal"].ToString()));
                                        objAgentInfo.TalkTimeTotal = TalkTimeTotalTS.ToString(@"hh\:mm\:ss");
                                    }

                                    objAgentInfo.TotalCallsInbound = rdr["TotalCallsInbound"].ToString();
                                    objAgentInfo.TotalCallsOutbound = rdr["TotalCallsOutbound"].ToString();

                                    // Idle-today is computed only in "Shifts" mode with a start
                                    // time configured. In every other case it is 0.
                                    if (_mySettings.WorkHourType == "Shifts")
                                    {
                                        if (!string.IsNullOrEmpty(_mySettings.CallCountStartTime))
                                        {
                                            // Unlike the formatting above, a NULL TalkTimeTotal is
                                            // treated as 0 here.
                                            int TalkTimeTotal = rdr["TalkTimeTotal"] == DBNull.Value ? 0 : Convert.ToInt32(rdr["TalkTimeTotal"]);

                                            // TryParse results are not checked. An unparsable time
                                            // leaves the TimeSpan at zero, which means midnight.
                                            TimeSpan.TryParse(_mySettings.CallCountStartTimeForSettings, out TimeSpan shiftStart);
                                            TimeSpan.TryParse(_mySettings.CallCountEndTimeForSettings, out TimeSpan shiftEnd);
                                            TimeZoneInfo shiftTimeZone = TimeZoneLookup.FindOrThrow(_mySettings.SelectedTimezone);
                                            // The shift window is evaluated in the selected
                                            // timezone's local time, not in the server's clock.
                                            DateTime localNow = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, shiftTimeZone);

                                            DateTime shiftStartTime;
                                            DateTime shiftEndTime;
                                            // When the end is later than the start, both fall on
                                            // today. Otherwise the shift crosses midnight. With
                                            // start 22:00, end 06:00 and local time 02:00, the
                                            // third branch applies: the shift began yesterday at
                                            // 22:00 and ends today at 06:00.
                                            if (shiftEnd > shiftStart)
                                            {
                                                shiftStartTime = localNow.Date + shiftStart;
                                                shiftEndTime = localNow.Date + shiftEnd;
                                            }
                                            else if (localNow.TimeOfDay >= shiftStart)
                                            {
                                                // Overnight shift that started today
                                                shiftStartTime = localNow.Date + shiftStart;
                                                shiftEndTime = localNow.Date.AddDays(1) + shiftEnd;
                                            }
                                            else
                                            {
                                                // Overnight shift that started yesterday
                                                shiftStartTime = localNow.Date.AddDays(-1) + shiftStart;
                                                shiftEndTime = localNow.Date + shiftEnd;
                                            }

                                            // The current time is clamped into the shift window.
                                            // Before the start, elapsed time is zero. After the
                                            // end, it stops growing at the shift length.
                                            DateTime effectiveNow = localNow < shiftStartTime ? shiftStartTime : localNow > shiftEndTime ? shiftEndTime : localNow;
                                            // Idle equals elapsed shift seconds minus talk
                                            // seconds, floored at zero. Continuing the example,
                                            // 02:00 is 14400 s after 22:00, and with 3600 s of
                                            // talk the idle time is 10800 s.
                                            double idleSeconds = Math.Max(0, (effectiveNow - shiftStartTime).TotalSeconds - TalkTimeTotal);
                                            objAgentInfo.idleTimetoday = Convert.ToDecimal(idleSeconds);
                                        }
                                        else
                                        {
                                            objAgentInfo.idleTimetoday = Convert.ToDecimal(0);
                                        }
                                    }
                                    else
                                    {
                                        objAgentInfo.idleTimetoday = Convert.ToDecimal(0);
                                    }


                                    // Current idle is the seconds since LastCallEnd. Both instants
                                    // are converted to the selected timezone, but DateTimeOffset
                                    // subtraction compares instants, so the result equals elapsed
                                    // real time.
                                    if (!string.IsNullOrEmpty(rdr["LastCallEnd"].ToString()))
                                    {
                                        // The direct cast requires the column to arrive as a
                                        // DateTimeOffset value. Any other type throws
                                        // InvalidCastException and ends reading at this row.
                                        DateTimeOffset dt = (DateTimeOffset)rdr["LastCallEnd"];
                                        TimeZoneInfo userTimeZone = TimeZoneLookup.FindOrThrow((string)_mySettings.SelectedTimezone);
                                        DateTimeOffset convertedTime = TimeZoneInfo.ConvertTime(dt, userTimeZone);
                                        DateTimeOffset otherTime = TimeZoneInfo.ConvertTime(DateTimeOffset.UtcNow, userTimeZone);
                                        TimeSpan difference = otherTime - convertedTime;
                                        objAgentInfo.idleTimeCurrent = (decimal)difference.TotalSeconds;
                                    }
                                    else
                                    {
                                        objAgentInfo.idleTimeCurrent = 0;
                                    }

                                    objAgentInfo.InboundPercentage = rdr["InboundPercentage"].ToString();
                                    objAgentInfo.OutboundPercentage = rdr["OutboundPercentage"].ToString();

                                    objAgentInfo.PhoneStatus = rdr["PhoneStatus"].ToString();
                                    objAgentInfo.PresenceStatus = rdr["Presence"].ToString();
                                    objAgentInfo.CustomStatus = rdr["CustomStatus"].ToString();
                                    objAgentInfo.CustomColor = rdr["CustomColor"].ToString();

                                    // Presence time is the number of seconds between
                                    // PresenceChangeTime and the current UTC instant. It is 0 when
                                    // the column is empty.
                                    if (!string.IsNullOrEmpty(rdr["PresenceChangeTime"].ToString()))
                                    {
                                        DateTimeOffset dt = (DateTimeOffset)rdr["PresenceChangeTime"];
                                        DateTimeOffset now = DateTimeOffset.UtcNow;
                                        TimeSpan difference = now - dt;
                                        objAgentInfo.PresenceTime = (decimal)difference.TotalSeconds;
                                    }
                                    else
                                    {
                                        objAgentInfo.PresenceTime = 0;
                                    }


                                    // Each minutes column is stored as text for display and also
                                    // parsed into its group total. The same NULL rule as the call
                                    // counts applies.
                                    objAgentInfo.OutboundMinutesDay = rdr["OutboundMinutesDay"].ToString();
                                    OutboundMinutesDay = OutboundMinutesDay + Convert.ToInt32(rdr["OutboundMinutesDay"].ToString());


                                    objAgentInfo.OutboundMinutesWeek = rdr["OutboundMinutesWeek"].ToString();
                                    OutboundMinutesWeek = OutboundMinutesWeek + Convert.ToInt32(rdr["OutboundMinutesWeek"].ToString());


                                    objAgentInfo.OutboundMinutesMonth = rdr["OutboundMinutesMonth"].ToString();
                                    OutboundMinutesMonth = OutboundMinutesMonth + Convert.ToInt32(rdr["OutboundMinutesMonth"].ToString());

                                    objAgentInfo.InboundMinutesDay = rdr["InboundMinutesDay"].ToString();
                                    InboundMinutesDay = InboundMinutesDay + Convert.ToInt32(rdr["InboundMinutesDay"].ToString());

                                    objAgentInfo.InboundMinutesWeek = rdr["InboundMinutesWeek"].ToString();
                                    InboundMinutesWeek = InboundMinutesWeek + Convert.ToInt32(rdr["InboundMinutesWeek"].ToString());

                                    objAgentInfo.InboundMinutesMonth = rdr["InboundMinutesMonth"].ToString();
                                    InboundMinutesMonth = InboundMinutesMonth + Convert.ToInt32(rdr["InboundMinutesMonth"].ToString());

                                    // The data columns are named ...DayQuota while the model
                                    // properties use ...QuotaDay. The mapping depends on these
                                    // exact column names.
                                    objAgentInfo.OutboundMinutesQuotaDay = rdr["OutboundMinutesDayQuota"].ToString();
                                    objAgentInfo.OutboundMinutesQuotaWeek = rdr["OutboundMinutesWeekQuota"].ToString();
                                    objAgentInfo.OutboundMinutesQuotaMonth = rdr["OutboundMinutesMonthQuota"].ToString();

                                    objAgentInfo.InBoundMinutesDayQuota = rdr["InboundMinutesDayQuota"].ToString();
                                    objAgentInfo.InBoundMinutesWeekQuota = rdr["InboundMinutesWeekQuota"].ToString();
                                    objAgentInfo.InBoundMinutesMonthQuota = rdr["InboundMinutesMonthQuota"].ToString();
                                    activeAgent.Add(objAgentInfo);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // This inner catch handles open, execute and per-row failures, so the
                            // outer catches see only errors raised outside it.
                            _log.Error(ex, "Page: Wallboard.razor.cs;GetAllAgentSummaryData_Info(): Exception occurred");
                        }
                        finally
                        {
                            // The connection is closed explicitly even though the using block
                            // would dispose it, so it is released right after reading.
                            if (connection.State == System.Data.ConnectionState.Open)
                            {
                                connection.Close(); // Ensure the connection is closed properly
                            }
                        }
                    }
                }
            }
            catch (SqlException ex)
            {
                _log.Error(ex, "Page: Wallboard.razor.cs;GetAllAgentSummaryData_Info(): SQL Exception occurred");
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Page: Wallboard.razor.cs;GetAllAgentSummaryData_Info(): Exception occurred");
            }
            return activeAgent;
        }

        /// <summary>
        /// Maps the setting to exactly "ASC", "DESC" or an empty string, ignoring case and
        /// surrounding spaces. For example, " desc " gives "DESC", while "down" gives "", which
        /// leaves SQL Server's default ascending order. These values are the only text appended
        /// after the ORDER BY expression.
        /// </summary>
        private static string GetSortDirection(string sortOrderType)
        {
            string direction = (sortOrderType ?? string.Empty).Trim();
            if (direction.Equals("ASC", StringComparison.OrdinalIgnoreCase) || direction.Equals("DESC", StringComparison.OrdinalIgnoreCase))
            {
                return direction.ToUpperInvariant();
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds the same agent rows as the stored-procedure version, but from an inline joined
        /// query sorted by settings. It computes idle time from the server clock and a fixed start
        /// time, and logs and returns what was read on failure.
        /// </summary>
        public async Task<List<WallboardAgentSummary>> GetAllAgentSummaryData(string group)
        {
            List<WallboardAgentSummary> activeAgent = new List<WallboardAgentSummary>();

            OutboundCallsDay = 0;
            OutboundCallsWeek = 0;
            OutboundCallsMonth = 0;

            QuotaDay = 0;
            QuotaWeek = 0;
            QuotaMonth = 0;

            InboundCallsDay = 0;
            InboundCallsWeek = 0;
            InboundCallsMonth = 0;

            InBoundDayQuota = 0;
            InBoundMonthQuota = 0;
            InBoundWeekQuota = 0;


            OutboundMinutesDay = 0;
            OutboundMinutesWeek = 0;
            OutboundMinutesMonth = 0;

            OutboundMinutesQuotaDay = 0;
            OutboundMinutesQuotaWeek = 0;
            OutboundMinutesQuotaMonth = 0;


            InboundMinutesDay = 0;
            InboundMinutesWeek = 0;
            InboundMinutesMonth = 0;

            InBoundMinutesDayQuota = 0;
            InBoundMinutesMonthQuota = 0;
            InBoundMinutesWeekQuota = 0;

            OutboundCallAttempts = 0;
            MissedCalls = 0;

            TotalCallsInbound = 0;
            TotalCallsOutbound = 0;

            try
            {
                using (SqlConnection conn = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append(" SELECT [CallLogSummary].[LastCallEnd],[CallLogSummary].[Extension],[Agent].[AgentName], [Photo] as PicturePath, ");
                        sb.Append(" [CallLogSummary].[OutboundCallsDay], [CallLogSummary].[OutboundCallsWeek], [CallLogSummary].[OutboundCallsMonth], [AgentStatus].[QuotaDay], [AgentStatus].[QuotaWeek], [AgentStatus].[QuotaMonth],");
                        sb.Append(" [CallLogSummary].[InboundCallsDay], [CallLogSummary].[InboundCallsWeek], [CallLogSummary].[InboundCallsMonth], [AgentStatus].[InBoundDayQuota], [AgentStatus].[InBoundMonthQuota], [AgentStatus].[InBoundWeekQuota],");
                        sb.Append(" [CallLogSummary].[OutboundMinutesDay], [CallLogSummary].[OutboundMinutesWeek], [CallLogSummary].[OutboundMinutesMonth], ");
                        sb.Append(" [CallLogSummary].[InboundMinutesDay], [CallLogSummary].[InboundMinutesWeek], [CallLogSummary].[InboundMinutesMonth], ");
                        sb.Append(" [AgentStatus].[OutboundMinutesDayQuota], [AgentStatus].[OutboundMinutesWeekQuota], [AgentStatus].[OutboundMinutesMonthQuota], ");
                        sb.Append(" [AgentStatus].[InboundMinutesDayQuota], [AgentStatus].[InboundMinutesWeekQuota], [AgentStatus].[InboundMinutesMonthQuota], ");
                        sb.Append(" [CallLogSummary].[OutboundCallAttempts], [CallLogSummary].[MissedCalls], InboundCallsAverageLength, OutboundCallsAverageLength, ");
                        sb.Append(" [CallLogSummary].[TalkTimeInbound], [CallLogSummary].[TalkTimeOutbound], [CallLogSummary].[TalkTimeTotal], [CallLogSummary].[TotalCallsInbound], [CallLogSummary].[TotalCallsOutbound],");
                        sb.Append(" [CallLogSummary].idleTimetoday, [CallLogSummary].idleTimeCurrent, [CallLogSummary].InboundPercentage, [CallLogSummary].OutboundPercentage, ");
                        sb.Append(" [CallLogSummary].[PhoneStatus], [Agent].[Presence], [Agent].[CustomColor], [Agent].[CustomStatus], [Agent].PresenceChangeTime ");
                        // An agent appears only with matching rows in CallLogSummary, Agent and
                        // AgentStatus, with the status group named @group and Active = 1.
                        sb.Append(" FROM [CallLogSummary] INNER JOIN [Agent] ON [Agent].Extension = [CallLogSummary].Extension ");
                        sb.Append(" INNER JOIN AgentStatus ON AgentStatus.Extension = [Agent].Extension INNER JOIN ExtensionGroup ON AgentStatus.GroupName = ExtensionGroup.GroupName ");
                        sb.Append(" WHERE ExtensionGroup.GroupName = @group AND AgentStatus.Active = 1 ORDER BY ");
                        // Only the direction keyword is built from settings text. The sort key
                        // itself is chosen inside SQL from the @SortBy, @SortByAgent, @SortOrder
                        // and @SortByRange parameters.
                        if (_mySettings.SortBy == "Agent")
                        {
                            sb.Append(" (CASE WHEN @SortBy = 'Agent' THEN ");
                            sb.Append(" CASE WHEN @SortByAgent = 'Agent Name' THEN [Agent].[AgentName] ");
                            sb.Append(" ELSE [CallLogSummary].[Extension] END ");
                            sb.Append(" END) " + GetSortDirection(_mySettings.SortOrderType));
                        }
                        else
                        {
                            // With @SortBy 'Day Calls', the key is the outbound or inbound call
                            // count for the day, week or any other range, which falls back to
                            // month. Any other @SortBy value sorts by outbound or inbound talk
                            // time.
                            sb.Append(" (CASE WHEN @SortBy = 'Day Calls' THEN ");
                            sb.Append(" CASE WHEN @SortOrder = 'Outbound' THEN ");
                            sb.Append(" CASE WHEN @SortByRange = 'Day' THEN [CallLogSummary].[OutboundCallsDay] ");
                            sb.Append(" WHEN @SortByRange = 'Week' THEN [CallLogSummary].[OutboundCallsWeek] ");
                            sb.Append(" ELSE [CallLogSummary].[OutboundCallsMonth] END ");
                            sb.Append(" ELSE ");
                            sb.Append(" CASE WHEN @SortByRange = 'Day' THEN [CallLogSummary].[InboundCallsDay] ");
                            sb.Append(" WHEN @SortByRange = 'Week' THEN [CallLogSummary].[InboundCallsWeek] ");
                            sb.Append(" ELSE [CallLogSummary].[InboundCallsMonth] END END ");
                            sb.Append(" ELSE ");
                            sb.Append(" CASE WHEN @SortOrder = 'Outbound' THEN [CallLogSummary].[TalkTimeOutbound] ");
                            sb.Append(" ELSE [CallLogSummary].[TalkTimeInbound] END ");
                            sb.Append(" END) " + GetSortDirection(_mySettings.SortOrderType));
                        }

                        conn.Open();
                        using (SqlCommand cmd = new SqlCommand(sb.ToString(), conn))
                        {
                            // A CommandTimeout of 0 lets the query run without a time limit.
                            cmd.CommandTimeout = 0;
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add("@group", SqlDbType.NVarChar).Value = group;
                            cmd.Parameters.AddWithValue("@SortBy", (object?)_mySettings.SortBy ?? DBNull.Value);
                            cmd.Parameters.AddWithValue("@SortByAgent", (object?)_mySettings.SortByAgent ?? DBNull.Value);
                            cmd.Parameters.AddWithValue("@SortOrder", (object?)_mySettings.SortOrder ?? DBNull.Value);
                            cmd.Parameters.AddWithValue("@SortByRange", (object?)_mySettings.SortByRange ?? DBNull.Value);
                            using (SqlDataReader rdr = cmd.ExecuteReader())
                            {
                                while (rdr.Read())
                                {
                                    WallboardAgentSummary objAgentInfo = new WallboardAgentSummary();
                                    objAgentInfo.IdPrescence = rdr["Extension"].ToString() + "IdPrescence";
                                    objAgentInfo.IdCPrescence = rdr["Extension"].ToString() + "IdCPrescence";
                                    objAgentInfo.IdCurrent = rdr["Extension"].ToString() + "IdCurrent";
                                    objAgentInfo.IdToday = rdr["Extension"].ToString() + "IdToday";

                                    objAgentInfo.IdPrescence = rdr["Extension"].ToString() + "IdPrescence";

                                    objAgentInfo.Extension = rdr["Extension"].ToString();
                                    objAgentInfo.AgentName = rdr["AgentName"].ToString();
                                    objAgentInfo.PicturePath = rdr["PicturePath"].ToString();

                                    objAgentInfo.OutboundCallsDay = rdr["OutboundCallsDay"].ToString();
                                    objAgentInfo.OutboundCallsMonth = rdr["OutboundCallsMonth"].ToString();
                                    objAgentInfo.OutboundCallsWeek = rdr["OutboundCallsWeek"].ToString();

                                    OutboundCallsDay = OutboundCallsDay + Convert.ToInt32(rdr["OutboundCallsDay"].ToString());
                                    OutboundCallsWeek = OutboundCallsWeek + Convert.ToInt32(rdr["OutboundCallsWeek"].ToString());
                                    OutboundCallsMonth = OutboundCallsMonth + Convert.ToInt32(rdr["OutboundCallsMonth"].ToString());

                                    QuotaDay = QuotaDay + Convert.ToInt32(rdr["QuotaDay"].ToString());
                                    QuotaWeek = QuotaWeek + Convert.ToInt32(rdr["QuotaWeek"].ToString());
                                    QuotaMonth = QuotaMonth + Convert.ToInt32(rdr["QuotaMonth"].ToString());


                                    InboundCallsDay = InboundCallsDay + Convert.ToInt32(rdr["InboundCallsDay"].ToString());
                                    InboundCallsWeek = InboundCallsWeek + Convert.ToInt32(rdr["InboundCallsWeek"].ToString());
                                    InboundCallsMonth = InboundCallsMonth + Convert.ToInt32(rdr["InboundCallsMonth"].ToString());

                                    InBoundDayQuota = InBoundDayQuota + Convert.ToInt32(rdr["InBoundDayQuota"].ToString());
                                    InBoundMonthQuota = InBoundMonthQuota + Convert.ToInt32(rdr["InBoundMonthQuota"].ToString());
                                    InBoundWeekQuota = InBoundWeekQuota + Convert.ToInt32(rdr["InBoundWeekQuota"].ToString());

                                    OutboundCallAttempts = OutboundCallAttempts + Convert.ToInt32(rdr["OutboundCallAttempts"].ToString());
                                    if (string.IsNullOrEmpty(rdr["MissedCalls"].ToString()))
                                    {
                                        MissedCalls = MissedCalls + 0;
                                    }
                                    else
                                    {
                                        MissedCalls = MissedCalls + Convert.ToInt32(rdr["MissedCalls"].ToString());
                                    }


                                    TotalCallsInbound = TotalCallsInbound + Convert.ToInt32(rdr["TotalCallsInbound"].ToString());
                                    TotalCallsOutbound = TotalCallsOutbound + Convert.ToInt32(rdr["TotalCallsOutbound"].ToString());

                                    objAgentInfo.QuotaDay = rdr["QuotaDay"].ToString();
                                    objAgentInfo.QuotaWeek = rdr["QuotaWeek"].ToString();
                                    objAgentInfo.QuotaMonth = rdr["QuotaMonth"].ToString();


                                    objAgentInfo.OutboundCallAttempts = rdr["OutboundCallAttempts"].ToString();

                                    if (string.IsNullOrEmpty(rdr["MissedCalls"].ToString()))
                                    {
                                        objAgentInfo.MissedCalls = "0";
                                    }
                                    else
                                    {
                                        objAgentInfo.MissedCalls = rdr["MissedCalls"].ToString();
                                    }




                                    if (Convert.ToInt32(rdr["InboundCallsAverageLength"].ToString()) >= 0)
                                    {
                                        var InboundCallsAverageLengthTS = TimeSpan.FromSeconds(Convert.ToDouble(rdr["InboundCallsAverageLength"].ToString()));
                                        objAgentInfo.InboundCallsAverageLength = InboundCallsAverageLengthTS.ToString(@"hh\:mm\:ss");
                                    }

                                    if (Convert.ToInt32(rdr["OutboundCallsAverageLength"].ToString()) >= 0)
                                    {
                                        var OutboundCallsAverageLengthTS = TimeSpan.FromSeconds(Convert.ToDouble(rdr["OutboundCallsAverageLength"].ToString()));
                                        objAgentInfo.OutboundCallsAverageLength = OutboundCallsAverageLengthTS.ToString(@"hh\:mm\:ss");
                                    }

                                    objAgentInfo.InboundCallsDay = rdr["InboundCallsDay"].ToString();
                                    objAgentInfo.InboundCallsWeek = rdr["InboundCallsWeek"].ToString();
                                    objAgentInfo.InboundCallsMonth = rdr["InboundCallsMonth"].ToString();

                                    objAgentInfo.InBoundDayQuota = rdr["InBoundDayQuota"].ToString();
                                    objAgentInfo.InBoundMonthQuota = rdr["InBoundMonthQuota"].ToString();
                                    objAgentInfo.InBoundWeekQuota = rdr["InBoundWeekQuota"].ToString();

                                    if (Convert.ToInt32(rdr["TalkTimeInbound"].ToString()) >= 0)
                                    {
                                        var TalkTimeInboundTS = TimeSpan.FromSeconds(Convert.ToDouble(rdr["TalkTimeInbound"].ToString()));
                                        objAgentInfo.TalkTimeInbound = TalkTimeInboundTS.ToString(@"hh\:mm\:ss");
                                    }

                                    if (Convert.ToInt32(rdr["TalkTimeOutbound"].ToString()) >= 0)
                                    {
                                        var TalkTimeOutboundTS = TimeSpan.FromSeconds(Convert.ToDouble(rdr["TalkTimeOutbound"].ToString()));
                                        objAgentInfo.TalkTimeOutbound = TalkTimeOutboundTS.ToString(@"hh\:mm\:ss");
                                    }

                                    if (Convert.ToInt32(rdr["TalkTimeTotal"].ToString()) >= 0)
                                    {
                                        var TalkTimeTotalTS = TimeSpan.FromSeconds(Convert.ToDouble(rdr["TalkTimeTotal"].ToString()));
                                        objAgentInfo.TalkTimeTotal = TalkTimeTotalTS.ToString(@"hh\:mm\:ss");
                                    }

                                    objAgentInfo.TotalCallsInbound = rdr["TotalCallsInbound"].ToString();
                                    objAgentInfo.TotalCallsOutbound = rdr["TotalCallsOutbound"].ToString();

                                    if (_mySettings.WorkHourType == "Shifts")
                                    {
                                        if (!string.IsNullOrEmpty(_mySettings.CallCountStartTime))
                                        {
                                            // Here idle-today is the seconds since
                                            // CallCountStartTime on the server clock, minus total
                                            // talk. For example, start 08:00, now 10:30 and 1800 s
                                            // of talk give 7200. It is not clamped and can be
                                            // negative, and SafeIdleTime maps such values to 0.
                                            int TalkTimeTotal = Convert.ToInt32(rdr["TalkTimeTotal"].ToString());
                                            DateTime CallCountStartTimeForSettings = Convert.ToDateTime(_mySettings.CallCountStartTime);
                                            DateTime now = Convert.ToDateTime(DateTime.Now);
                                            // Calculate the total seconds from the start time to now
                                            double secondsSinceStart = now.Subtract(CallCountStartTimeForSettings).TotalSeconds;

                                            // Adjust with the TalkTimeTotal
                                            int difference = Convert.ToInt32(secondsSinceStart - TalkTimeTotal);
                                            objAgentInfo.idleTimetoday = Convert.ToDecimal(difference);
                                        }
                                        else
                                        {
                                            objAgentInfo.idleTimetoday = Convert.ToDecimal(0);
                                        }
                                    }
                                    else
                                    {
                                        objAgentInfo.idleTimetoday = Convert.ToDecimal(0);
                                    }

                                    if (!string.IsNullOrEmpty(rdr["LastCallEnd"].ToString()))
                                    {
                                        // Current idle uses the server's local clock against the
                                        // converted LastCallEnd. Time zones are not adjusted in
                                        // this version.
                                        DateTime dt = Convert.ToDateTime(rdr["LastCallEnd"]);
                                        double difference = DateTime.Now.Subtract(dt).TotalSeconds;
                                        objAgentInfo.idleTimeCurrent = Convert.ToDecimal(difference);
                                    }
                                    else
                                    {
                                        objAgentInfo.idleTimeCurrent = Convert.ToDecimal(0);
                                    }


                                    objAgentInfo.InboundPercentage = rdr["InboundPercentage"].ToString();
                                    objAgentInfo.OutboundPercentage = rdr["OutboundPercentage"].ToString();

                                    objAgentInfo.PhoneStatus = rdr["PhoneStatus"].ToString();
                                    objAgentInfo.PresenceStatus = rdr["Presence"].ToString();
                                    objAgentInfo.CustomStatus = rdr["CustomStatus"].ToString();
                                    objAgentInfo.CustomColor = rdr["CustomColor"].ToString();
                                    if (!string.IsNullOrEmpty(rdr["PresenceChangeTime"].ToString()))
                                    {
                                        DateTime dt = Convert.ToDateTime(rdr["PresenceChangeTime"]);
                                        DateTime PresenceChangeTime = Convert.ToDateTime(dt);
                                        objAgentInfo.PresenceTime = Convert.ToDecimal(DateTime.Now.Subtract(PresenceChangeTime).TotalSeconds.ToString());
                                    }
                                    else
                                    {
                                        objAgentInfo.PresenceTime = 0;
                                    }


                                    objAgentInfo.OutboundMinutesDay = rdr["OutboundMinutesDay"].ToString();
                                    OutboundMinutesDay = OutboundMinutesDay + Convert.ToInt32(rdr["OutboundMinutesDay"].ToString());


                                    objAgentInfo.OutboundMinutesWeek = rdr["OutboundMinutesWeek"].ToString();
                                    OutboundMinutesWeek = OutboundMinutesWeek + Convert.ToInt32(rdr["OutboundMinutesWeek"].ToString());


                                    objAgentInfo.OutboundMinutesMonth = rdr["OutboundMinutesMonth"].ToString();
                                    OutboundMinutesMonth = OutboundMinutesMonth + Convert.ToInt32(rdr["OutboundMinutesMonth"].ToString());

                                    objAgentInfo.InboundMinutesDay = rdr["InboundMinutesDay"].ToString();
                                    InboundMinutesDay = InboundMinutesDay + Convert.ToInt32(rdr["InboundMinutesDay"].ToString());

                                    objAgentInfo.InboundMinutesWeek = rdr["InboundMinutesWeek"].ToString();
                                    InboundMinutesWeek = InboundMinutesWeek + Convert.ToInt32(rdr["InboundMinutesWeek"].ToString());

                                    objAgentInfo.InboundMinutesMonth = rdr["InboundMinutesMonth"].ToString();
                                    InboundMinutesMonth = InboundMinutesMonth + Convert.ToInt32(rdr["InboundMinutesMonth"].ToString());

                                    objAgentInfo.OutboundMinutesQuotaDay = rdr["OutboundMinutesDayQuota"].ToString();
                                    objAgentInfo.OutboundMinutesQuotaWeek = rdr["OutboundMinutesWeekQuota"].ToString();
                                    objAgentInfo.OutboundMinutesQuotaMonth = rdr["OutboundMinutesMonthQuota"].ToString();

                                    objAgentInfo.InBoundMinutesDayQuota = rdr["InboundMinutesDayQuota"].ToString();
                                    objAgentInfo.InBoundMinutesWeekQuota = rdr["InboundMinutesWeekQuota"].ToString();
                                    objAgentInfo.InBoundMinutesMonthQuota = rdr["InboundMinutesMonthQuota"].ToString();
                                    activeAgent.Add(objAgentInfo);
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        _log.Error("Method: GetAllAgentSummaryData, ERROR: " + ex.Message);
                    }


                    finally
                    {
                        if (conn.State == System.Data.ConnectionState.Open)
                        {
                            conn.Close();
                        }
                    }


                }

            }
            catch (Exception ex)
            {
                _log.Error("Page: Wallboard.razor.cs; Method:GetAllAgentSummaryData() : " + ex.Message);
            }
            return activeAgent;
        }

        /// <summary>
        /// One rotation step: it moves extGroup to the next group and reloads that group's data. It
        /// then reloads its column preferences and re-renders on the component's dispatcher.
        /// </summary>
        public async Task GrpRefershTimerTickManager()
        {
            await GroupsOrder();
            await GetGroupPreference();
            await InvokeAsync(StateHasChanged);
        }
        private void InitGrpRefreshTimer()
        {
            try
            {
                // The setting is in minutes. For example, "5" gives 5 * 60 * 1000 = 300000 ms
                // between rotations.
                grpRefreshTimer = new System.Timers.Timer(Convert.ToInt32(_mySettings.GroupRefreshInterval) * 60 * 1000); // timer interval in milliseconds
                // The async lambda is an event handler, so exceptions outside the called methods'
                // own try blocks are not observed by the timer.
                grpRefreshTimer.Elapsed += async (sender, e) => await GrpRefershTimerTickManager();
                grpRefreshTimer.Start();
            }
            catch (Exception ex)
            {
                _log.Error("Page: Wallboard.razor.cs; Method:InitTimer() : " + ex.Message);
            }
        }

        /// <summary>
        /// Advances extGroup through ExtGroupsOrder, wrapping from the last to the first. It then
        /// fetches the new group's message and rows. With "A,B,C", C goes to A and A goes to B. A
        /// group missing from the list stays unchanged.
        /// </summary>
        protected async Task GroupsOrder()
        {
            try
            {
                var target = extGroup;
                string[] LastData = _mySettings.ExtGroupsOrder.Split(',');
                if (target == LastData.Last())
                {
                    extGroup = LastData.First();
                }
                else
                {
                    for (int i = 0; i < LastData.Count(); i++)
                    {

                        if (target == LastData[i])
                        {
                            extGroup = LastData[i + 1];
                        }
                    }
                }
                GroupMessage = await _dataAccess.GetGroupMessage(extGroup);
                objAgent = await GetAllAgentSummaryData_Info(extGroup); 
                // Timer callbacks run off the renderer's thread, so the re-render is dispatched
                // through InvokeAsync rather than calling StateHasChanged directly.
                InvokeAsync(StateHasChanged);
            }
            catch (Exception ex)
            {
                _log.Error("Page: Wallboard.razor.cs; Method:GroupsOrder() : " + ex.Message);
            }
        }
        /// <summary>
        /// Called every second by queuestimer. It starts Refresh without waiting for it and returns
        /// a completed task at once.
        /// </summary>
        public Task TimerTickManager()
        {
            Refresh();
            return Task.CompletedTask;
        }
        /// <summary>
        /// Set by the hub message handler and cleared by Refresh. It turns a hub notification into
        /// a reload on the next timer tick.
        /// </summary>
        private bool RefreshIntervalEnable = false;

        /// <summary>
        /// A hub flag reloads on the next tick and resets the counter to 0. Without the flag, a
        /// reload happens when the counter passes 1000. That branch also increments the counter
        /// afterwards, so the next timed reload comes about 1001 ticks, roughly 17 minutes, later.
        /// </summary>
        private async void Refresh()
        {
            try
            {

                if (RefreshIntervalEnable)
                {
                    RefreshCount = 0;
                    RefreshIntervalEnable = false;
                    objAgent = await GetAllAgentSummaryData_Info(extGroup);
                    InvokeAsync(StateHasChanged);
                }
                else
                {
                    if (RefreshCount > 1000)
                    {
                        RefreshCount = 0;
                        RefreshIntervalEnable = false;
                        //Get Agent Summary Data
                        objAgent = await GetAllAgentSummaryData_Info(extGroup);
                        InvokeAsync(StateHasChanged);
                    }
                    RefreshCount++;
                }

            }
            catch (Exception ex)
            {
                _log.Error("Page:Wallboard; Method:Refresh;Error:" + ex.Message);
            }
        }
        /// <summary>
        /// Stops and disposes each timer and sets it to null, so no Elapsed handler keeps running
        /// against the departed component. It then disposes the hub connection.
        /// </summary>
        public async void Dispose()
        {
            if (queuestimer != null)
            {
                queuestimer.Stop();
                queuestimer.Dispose();
                queuestimer = null;
            }
            if (eventsLoopTimerActivecall != null)
            {
                eventsLoopTimerActivecall.Stop();
                eventsLoopTimerActivecall.Dispose();
                eventsLoopTimerActivecall = null;
            }

            if (grpRefreshTimer != null)
            {
                grpRefreshTimer.Stop();
                grpRefreshTimer.Dispose();
                grpRefreshTimer = null;
            }
            if (hubConnection is not null)
            {
                await hubConnection.DisposeAsync();
            }
        }

        /// <summary>
        /// Disposes only the hub connection. The timers are handled by Dispose.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            if (hubConnection is not null)
            {
                await hubConnection.DisposeAsync();
            }
        }

        /// <summary>
        /// Swaps the two display styles first and then calls the browser function ToggelSlider.
        /// Errors from the JavaScript call are logged.
        /// </summary>
        public async Task Sliderbar()
        {
            try
            {
                btnAction = "display:block;";
                btnActionSlider = "display:none;";
                await JsRuntime.InvokeAsync<string>("ToggelSlider");
            }
            catch (Exception e)
            {
                _log.Error($"Page Name: WallboardQueues.razor; Method: Sliderbar(), ERROR: '{e.Message}'");
            }
        }

        /// <summary>
        /// On the first render it sets the font size and reads the user name. It hands the rows to
        /// JavaScript, wires the hub message, starts the one-second timer and connects the hub.
        /// Later renders only hand the current rows to JavaScript again.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            try
            {
                if (firstRender)
                {
                    FontSize = Convert.ToInt32(_mySettings.FontSize);
                    userName = await sessionStorage.GetItemAsStringAsync("LoginExtension");
                    await RunTimer();
                    hubConnection = new HubConnectionBuilder()
                        .WithUrl(NavigationManager.ToAbsoluteUri("/LanvoLixCWallboardHub"))
                        .Build();
                    // The handler is registered before StartAsync, so messages arriving right
                    // after the connection opens are not missed. It only sets a flag and leaves
                    // the reload to the next timer tick.
                    hubConnection.On<string, string>("UpdateWallboardUI", (user, message) =>
                    {
                        RefreshIntervalEnable = true;
                    });
                    InitTimer();
                    await hubConnection.StartAsync();
                }
                else
                {
                    // Runs on every later render, so JavaScript always receives the rows that were
                    // just rendered.
                    await RunTimer();
                }
                await base.OnAfterRenderAsync(firstRender);
            }
            catch (Exception ex)
            {
                _log.Error("Page: Wallboard.razor.cs; Method:OnAfterRenderAsync() : " + ex.Message);
            }
        }

        /// <summary>
        /// Calls the JavaScript InitTimer function with the current agent list. Exceptions are
        /// caught and ignored here.
        /// </summary>
        private async Task RunTimer()
        {
            try
            {
                await JsRuntime.InvokeVoidAsync("InitTimer", objAgent);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Creates the one-second polling timer. It is started only once, from the first render.
        /// </summary>
        private void InitTimer()
        {
            try
            {
                queuestimer = new System.Timers.Timer(1000);  // timer interval in milliseconds
                queuestimer.Elapsed += async (sender, e) => await TimerTickManager();
                queuestimer.Start();
            }
            catch (Exception ex)
            {
                _log.Error("Page: Wallboard.razor.cs; Method:InitTimer() : " + ex.Message);
            }
        }

        private async void ResetCalculations(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {

                if (!string.IsNullOrEmpty(extGroup))
                {
                    bool IsReCalculationOfExtCallLogData = await _dataAccess.ReCalculateCallLogData(extGroup);

                    InvokeAsync(StateHasChanged);
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page: Wallboard.razor.cs; Method:ResetCalculations() : " + ex.Message);
            }
        }
        /// <summary>
        /// Asks the data access service to recalculate call-log data for the current group and then
        /// re-renders through the dispatcher. Nothing happens without a group.
        /// </summary>
        public async void ReloadAgentData()
        {
            try
            {
                if (!string.IsNullOrEmpty(extGroup))
                {
                    bool IsReCalculationOfExtCallLogData = await _dataAccess.ReCalculateCallLogData(extGroup);
                    InvokeAsync(StateHasChanged);
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page: Wallboard.razor.cs; Method:ReloadAgentData() : " + ex.Message);
            }
        }
        /// <summary>
        /// Switches the board to the chosen group. Preferences are loaded before the rows and the
        /// message, matching the start-up order. StateHasChanged is called directly, since this
        /// runs from a UI event.
        /// </summary>
        private async void OnSelectExtGroup(string e)
        {
            try
            {
                extGroup = e.ToString();
                await Task.Delay(200);
                await GetGroupPreference();
                objAgent = await GetAllAgentSummaryData_Info(extGroup);
                GroupMessage = await _dataAccess.GetGroupMessage(extGroup);
                StateHasChanged();
            }
            catch (Exception ex)
            {
                _log.Error("Page: Wallboard.razor.cs; Method:OnSelectExtGroup() : " + ex.Message);
            }
        }
        /// <summary>
        /// Clamps negative idle values to zero for display. For example, -12 becomes 0 and 45 stays
        /// 45.
        /// </summary>
        public decimal SafeIdleTime(decimal idleTime)
        {
            return idleTime < 0 ? 0 : idleTime;
        }
    }
}

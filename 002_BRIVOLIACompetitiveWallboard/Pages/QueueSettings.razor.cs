/*
 * Lets the logged-in extension pick departments and then queues, saves each choice through
 * _dataAccess, and keeps a call-log summary (queueInfo) for the chosen queues current.
 * OnInitializedAsync reads the login from session storage, builds the department list, restores
 * the saved department and queue selections, then fills queueInfo through RefreshQueuesPage. A
 * department change reruns LoadQueuesInfo with PageLoadQueueData false before saving, while a
 * queue change saves and refreshes directly. After the first render a SignalR hub connection and a
 * one-second timer run: a hub message sets RefreshIntervalEnable, and Refresh reloads queueInfo on
 * that flag or once its tick counter passes 1000. Dispose stops the timer and disposes the
 * connection.
 */
using DevExpress.Blazor;
using MudBlazor;
using _BRIVOLIA_Competitive_Wallboard.Data;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Data.SqlClient;
using _BRIVOLIA_Competitive_Wallboard.Services;
using PrireDor.Models.TcxClones;
using Microsoft.JSInterop;
using Serilog;
using System.Timers;

namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    public partial class QueueSettings : ComponentBase, IDisposable
    {
        #region Variables & Instantiations
        /// <summary>
        /// Starts at 15 and is overwritten on every render from _mySettings.FontSize.
        /// </summary>
        private int FontSize = 15;

        /// <summary>
        /// Tag passed to UpdateExtensioPreferenceData to say which selection changed: "Dept" after
        /// a department change, "Queue" after a queue change.
        /// </summary>
        string ChangedValue = "";

        /// <summary>
        /// Set false only after OnInitializedAsync reaches the end of RefreshQueuesPage; an
        /// exception earlier in initialization leaves it true.
        /// </summary>
        bool isLoading = true;
        private readonly Serilog.ILogger _log = Log.ForContext<QueueSettings>();
        /// <summary>
        /// Chooses the LoadQueuesInfo branch: true during initialization, false after a department
        /// change, which refetches the saved preferences first.
        /// </summary>
        bool PageLoadQueueData = true;
        /// <summary>
        /// Departments offered in the dropdown, already filtered to the names in
        /// VisibleExtensionGroupList; stays null when no login is found.
        /// </summary>
        private IEnumerable<QueueDisplayInfo>? objExtGroupInfo;
        /// <summary>
        /// Every queue and department pairing from GetQueuesNamesAsync; the same queue number can
        /// appear more than once, so LoadQueuesInfo dedupes by QueueNumber.
        /// </summary>
        private IEnumerable<QueueDisplayInfo>? DepartmentQueuesInfo;
        /// <summary>
        /// Department names of the current selection, or null when nothing is selected.
        /// </summary>
        private object VisibleValues { get; set; }
        [Inject]
        private Blazored.SessionStorage.ISessionStorageService sessionStorage { get; set; }
        /// <summary>
        /// Queue numbers of the selected queues, or null when the saved preferences list none.
        /// </summary>
        private object QueuesValues { get; set; }
        /// <summary>
        /// False before the first render too, while hubConnection is still null.
        /// </summary>
        public bool IsConnected => hubConnection?.State == HubConnectionState.Connected;
        /// <summary>
        /// Saved preference rows for the login; their Departmentlist and Queueslist fields hold
        /// comma-separated numeric ids.
        /// </summary>
        List<QueueDisplayInfo> groupName;
        #endregion
        private bool PopupVisible { get; set; }
        /// <summary>
        /// Must be set before ColumnChooserButton_Click runs, since that handler dereferences it
        /// without a null check.
        /// </summary>
        private DevExpress.Blazor.IGrid QueueGrid { get; set; }

        [Inject]
        private NavigationManager _navigationManager { get; set; }
        #region OnAfterRender
        /// <summary>
        /// Runs after every render and re-reads the font size each time; the hub connection and
        /// timer are created only on the first render, so each page instance gets one of each.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            try
            {
                if (_mySettings.FontSize == null || _mySettings.FontSize == "")
                {
                    FontSize = 15;
                }
                else
                {
                    // A non-numeric setting throws here; the catch below logs it, and on the first
                    // render the hub and timer setup is then skipped.
                    FontSize = Convert.ToInt32(_mySettings.FontSize);
                }

                if (firstRender)
                {
                    // The hub path is resolved against the app's base URI, so it follows wherever
                    // the app is hosted.
                    hubConnection = new HubConnectionBuilder().WithUrl(NavigationManager.ToAbsoluteUri("/LanvoLixCWallboardHub")).Build();
                    // The handler ignores both arguments and only raises the flag; the next timer
                    // tick, within about a second, does the actual reload in Refresh.
                    hubConnection.On<string, string>("UpdateWallboardUI", (user, message) =>
                    {
                        RefreshIntervalEnable = true;
                    });
                    // The timer starts before the connection is awaited, so ticks and the
                    // counter-based reload work even while the hub is still connecting.
                    InitTimer();
                    await hubConnection.StartAsync();
                }
                await base.OnAfterRenderAsync(firstRender);
            }
            catch (Exception ex)
            {
                _log.Error("Page: QueueSettings.razor; Method:OnAfterRenderAsync() : " + ex.Message);
            }
        }
        #endregion
        #region Queues Change EventClick
        /// <summary>
        /// Builds the dropdown's display text by comma-joining the selected names when the value is
        /// a string sequence, e.g. ["Sales","Support"] gives "Sales,Support"; any other value shows
        /// as empty.
        /// </summary>
        string QueryText(DropDownBoxQueryDisplayTextContext arg)
        {
            return arg.Value is IEnumerable<string> selectedItems
            ? string.Join(",", selectedItems)
            : string.Empty;
        }
        /// <summary>
        /// The order matters: department ids are stored first, LoadQueuesInfo then rebuilds the
        /// queue choices and cuts the saved queue selection down to the new departments, and only
        /// after that are both lists saved and the summary refreshed.
        /// </summary>
        private async Task SelectedVisibleItemsChanged(IEnumerable<QueueDisplayInfo> selectedItems)
        {
            try
            {
                // Convert selected department names to List<string>
                List<string> deptNames = selectedItems
                    .Select(q => q.DepartmentName)
                    .ToList();

                VisibleValues = deptNames;

                // Store selected departments
                SelectedGroupItems = selectedItems;
                // For selected DepartmentIds 3 and 7 this gives "3,7"; an empty selection gives
                // "", which makes LoadQueuesInfo produce an empty queue list.
                string ExtgroupList = string.Join(",", SelectedGroupItems.Select(q => q.DepartmentId));
                if (ExtgroupList.StartsWith(","))
                {
                    ExtgroupList = ExtgroupList.Substring(0);
                }
                SelectedVisibleExtGroupList = ExtgroupList;
                PageLoadQueueData = false;
                await LoadQueuesInfo(PageLoadQueueData);
                // Computed after LoadQueuesInfo so the saved queue list holds only queues that
                // still belong to the selected departments.
                SelectedQueuesList = string.Join(",", SelectedQueuesItems.Select(q => q.QueueNumber));
                ChangedValue = "Dept";
                await _dataAccess.UpdateExtensioPreferenceData(LoginUser, SelectedQueuesList, SelectedVisibleExtGroupList, ChangedValue);
                await RefreshQueuesPage();
                InvokeAsync(StateHasChanged);
            }
            catch (Exception e)
            {
                _log.Error("Page: WallboardSettings.razor.cs; Method:SelectedVisibleItemsChanged() : " + e.Message);
            }
        }
        /// <summary>
        /// A queue change leaves the department selection and QueuesList as they are and does not
        /// call LoadQueuesInfo; it saves the new queue list and reloads the summary.
        /// </summary>
        private async Task HandleQueueListBoxValueChanged(IEnumerable<QueueDisplayInfo> newValue)
        {
            try
            {
                // Convert queue numbers for internal tracking
                List<string> queueNumbers = newValue
                .Select(q => q.QueueNumber)
                .ToList();
                QueuesValues = queueNumbers;
                SelectedQueuesItems = newValue; // full QueueDisplayInfo objects
                string ExtLoginList = string.Join(",", SelectedQueuesItems.Select(q => q.QueueNumber));
                if (ExtLoginList.StartsWith(","))
                {
                    // A leading comma occurs only when the first QueueNumber is empty; removing it
                    // keeps the saved list from starting with a blank entry.
                    ExtLoginList = ExtLoginList.Substring(1);
                }
                SelectedQueuesList = ExtLoginList;
                ChangedValue = "Queue";
                await _dataAccess.UpdateExtensioPreferenceData(LoginUser, SelectedQueuesList, SelectedVisibleExtGroupList, ChangedValue);
                await RefreshQueuesPage();
                await InvokeAsync(StateHasChanged);
            }
            catch (Exception ex)
            {
                _log.Error("Page Name: WallboardSettings; Method: HandleQueueListBoxValueChanged, ERROR: " + ex.Message);
            }
        }
        #endregion

        #region GridElements and Event clicks
        /// <summary>
        /// Gives data rows with an odd visible index (the second, fourth and so on) the "alt-item"
        /// class for striping, and gives header rows a light tint and the "header-bold" class;
        /// other elements are left unchanged.
        /// </summary>
        private void Grid_CustomizeElement(GridCustomizeElementEventArgs e)
        {
            try
            {
                if (e.ElementType == GridElementType.DataRow && e.VisibleIndex % 2 == 1)
                {
                    e.CssClass = "alt-item";
                }
                else if (e.ElementType == GridElementType.HeaderRow)
                {
                    e.Style = "background-color: rgba(0, 0, 0, 0.08)";
                    e.CssClass = "header-bold";
                }

            }
            catch (Exception Ex)
            {
                _log.Error("Page Name: QueueSettings.razor; Method: Grid_CustomizeElement, Error: " + Ex.Message);
            }
        }

        private void ColumnChooserButton_Click()
        {
            QueueGrid.ShowColumnChooser();
        }
        #endregion
        #region Refresh Queues Page

        /// <summary>
        /// Stops and disposes the timer first so no further ticks call Refresh, then disposes the
        /// hub; the null checks cover disposal before the first render created either one.
        /// </summary>
        public async void Dispose()
        {
            queuestimer?.Stop();
            queuestimer?.Dispose();
            if (hubConnection is not null)
            {
                await hubConnection.DisposeAsync();
            }
        }

        void InitTimer()
        {
            try
            {
                // Ticks every 1000 ms; with Refresh's threshold of 1000, an unprompted reload
                // happens about every 1000 ticks, roughly 17 minutes.
                queuestimer = new System.Timers.Timer(1000);
                // Elapsed fires on a thread-pool thread outside the render context, which is why
                // Refresh re-renders through InvokeAsync.
                queuestimer.Elapsed += async (sender, e) => await TimerTickManager();
                queuestimer.Start();
            }
            catch (Exception ex)
            {
                _log.Error("Page: Queues.razor.cs; Method:InitTimer() : " + ex.Message);
            }
        }
        /// <summary>
        /// Returns a completed task at once; Refresh is not awaited, so its failures are logged by
        /// Refresh's own catch rather than this one.
        /// </summary>
        public Task TimerTickManager()
        {
            try
            {
                Refresh();
            }
            catch (Exception ex)
            {
                _log.Error("Page: Queues.razor.cs; Method:TimerTickManager() : " + ex.Message);
            }
            return Task.CompletedTask;
        }
        /// <summary>
        /// Two triggers: the hub flag reloads, resets the counter to 0 and returns without
        /// incrementing, while the counter branch falls through to the increment. After a counter
        /// reload the count is 1, so the next one comes at 1001, 1000 ticks later.
        /// </summary>
        private async void Refresh()
        {
            try
            {
                if (RefreshIntervalEnable)
                {
                    RefreshCount = 0;
                    RefreshIntervalEnable = false;
                    // With no queues selected the summary is cleared without a database call; this
                    // return also skips the increment below.
                    if (SelectedQueuesItems == null || !SelectedQueuesItems.Any())
                    {
                        queueInfo = new List<Models.QueueCallLogSummary>();
                        return;
                    }
                    queueInfo = await _dbAccess.GetQueueCallLogSummary(SelectedQueuesItems);
                    InvokeAsync(StateHasChanged);
                    return;
                }
                else if (RefreshCount > 1000)
                {
                    RefreshCount = 0;
                    RefreshIntervalEnable = false;
                    if (SelectedQueuesItems == null || !SelectedQueuesItems.Any())
                    {
                        queueInfo = new List<Models.QueueCallLogSummary>();
                        return;
                    }
                    queueInfo = await _dbAccess.GetQueueCallLogSummary(SelectedQueuesItems);
                    InvokeAsync(StateHasChanged);
                }
                // Counts ticks that did not take the flag path toward the 1000-tick reload.
                RefreshCount++;
            }
            catch (Exception Ex)
            {
                _log.Error("Page:Wallboard; Method:Refresh" + ";Error:" + Ex.Message);
            }
        }
        #endregion
        #region Page OnInitialized method and queue groups and agents list based on login user
        /// <summary>
        /// Loads the login, the offered departments, the saved department and queue selections and
        /// the first summary, in that order, because each step feeds the next.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                var result = await sessionStorage.GetItemAsync<string>("LoginExtension");
                LoginUser = result;
                if (!string.IsNullOrEmpty(LoginUser))
                {
                    string LoginExt = LoginUser;

                    // Entries are compared untrimmed against trimmed department names, so the
                    // setting must not carry spaces around its commas.
                    string[] GroupListData = _mySettings.VisibleExtensionGroupList.Split(',');
                    // Compared to the exact string "True": then only departments tied to the login
                    // extension are offered, otherwise all groups, both narrowed to the configured
                    // names.
                    if (_mySettings.RestrictDpEnable == "True")
                    {
                        if (GroupListData.Count() > 0)
                        {
                            #region getting login user based Queues & Groups
                            objExtGroupInfo = await _dataAccess.GetExtensionGroupsListforQueues(LoginExt);
                            objExtGroupInfo = objExtGroupInfo.Where(g => GroupListData.Contains(g.DepartmentName.ToString().Trim())).ToList();
                            #endregion
                        }
                    }
                    else
                    {
                        if (GroupListData.Count() > 0)
                        {
                            objExtGroupInfo = await _dataAccess.GetGroupsListForQueues();
                            objExtGroupInfo = objExtGroupInfo.Where(g => GroupListData.Contains(g.DepartmentName.ToString().Trim())).ToList();
                        }
                    }
                }
                else
                {
                    // Navigation does not end this method; the preference lookup below still runs
                    // with the empty login.
                    _navigationManager.NavigateTo("/Login", false);  //Redirect To Login Page
                }

                groupName = await _dataAccess.GetExtensionPreferenceData(LoginUser, _mySettings.ExtensionGroup);

                if (groupName == null || groupName.Count == 0)
                {
                    SelectedGroupItems = new List<QueueDisplayInfo>();
                    VisibleValues = null;
                }
                else if (groupName != null && groupName.Count > 0)
                {
                    #region Align Dropdown with Allowed Queue List

                    // Step 1: Parse allowed department IDs
                    var allowedDeptIds = groupName
                        .Where(g => !string.IsNullOrWhiteSpace(g.Departmentlist))
                        .SelectMany(g => g.Departmentlist.Split(',', StringSplitOptions.RemoveEmptyEntries)
                                        .Select(id => int.Parse(id.Trim())))
                        .ToHashSet();

                    // Step 2: Filter objExtGroupInfo to find matching dropdown items
                    SelectedGroupItems = objExtGroupInfo
                        .Where(q => allowedDeptIds.Contains(q.DepartmentId))
                        .ToList();

                    VisibleValues = SelectedGroupItems.Select(q => q.DepartmentName).ToList();
                    // Department ids joined with commas; LoadQueuesInfo splits this string to
                    // decide which queues to offer.
                    SelectedVisibleExtGroupList = string.Join(",", SelectedGroupItems.Select(q => q.DepartmentId));
                    #endregion
                    // The true branch reuses groupName from above instead of fetching the
                    // preferences again.
                    PageLoadQueueData = true;
                    await LoadQueuesInfo(PageLoadQueueData);
                }
                else
                {
                    SelectedGroupItems = new List<QueueDisplayInfo>();
                    VisibleValues = null;
                }

                isLoading = true;// Start loading
                await RefreshQueuesPage();
                isLoading = false; // End loading
            }
            catch (Exception ex)
            {
                _log.Error("Page: QueueSettings.razor; Method:OnInitializedAsync() : " + ex.Message);
            }

        }
        #endregion
        #region Agents Selection
        /// <summary>
        /// Queues offered in the queue dropdown: those in the selected departments, one entry per
        /// QueueNumber.
        /// </summary>
        private IEnumerable<QueueDisplayInfo> QueuesList;
        /// <summary>
        /// Input to GetQueueCallLogSummary in both Refresh and RefreshQueuesPage.
        /// </summary>
        private IEnumerable<QueueDisplayInfo> SelectedQueuesItems;
        private IEnumerable<QueueDisplayInfo> SelectedGroupItems;
        List<Models.QueueCallLogSummary>? queueInfo;
        /// <summary>
        /// Shared by Refresh's two reload paths; the hub callback and the timer both act on these
        /// two fields.
        /// </summary>
        int RefreshCount = 0;
        bool RefreshIntervalEnable = false;
        System.Timers.Timer queuestimer;
        private HubConnection? hubConnection;
        /// <summary>
        /// Both branches build QueuesList the same way. The false branch refetches the preferences
        /// and filters QueuesList, while the true branch filters DepartmentQueuesInfo and then
        /// keeps only numbers present in QueuesList, which gives the same set of queue numbers.
        /// </summary>
        public async Task LoadQueuesInfo(bool PageLoadQueueData)
        {
            // Reset first so a failure below leaves an empty selection rather than the previous
            // one.
            SelectedQueuesItems = new List<QueueDisplayInfo>(); // required for dx dropdown
            try
            {
                DepartmentQueuesInfo = await _dataAccess.GetQueuesNamesAsync();

                if (!PageLoadQueueData)
                {
                    // Fetch allowed group queues
                    groupName = await _dataAccess.GetExtensionPreferenceData(LoginUser, _mySettings.ExtensionGroup);

                    // Build Queues dropdown from selected groups
                    if (!string.IsNullOrWhiteSpace(SelectedVisibleExtGroupList))
                    {
                        // Ids are compared as strings, e.g. "3" matches DepartmentId 3; a list of
                        // only commas leaves QueuesList as it was from the previous call.
                        var selectedGroups = SelectedVisibleExtGroupList
                            .Split(',', StringSplitOptions.RemoveEmptyEntries)
                            .Select(g => g.Trim())
                            .ToList();

                        if (selectedGroups.Any())
                        {
                            QueuesList = DepartmentQueuesInfo
                                .Where(q => selectedGroups.Contains(q.DepartmentId.ToString()))
                                .ToList();
                            // When a queue belongs to several selected departments, the first
                            // occurrence is kept.
                            QueuesList = QueuesList
                                .GroupBy(q => q.QueueNumber) // assuming QueueNumber is the unique key
                                .Select(g => g.First())
                                .ToList();
                        }
                    }
                    else
                    {
                        // With no departments selected, no queues are offered.
                        QueuesList = new List<QueueDisplayInfo>(); // fallback if no group selected
                    }

                    // Build SelectedQueuesItems from group based allowed queues
                    if (groupName != null && groupName.Count > 0)
                    {
                        // Flatten and clean Queueslist values
                        var allowedQueueIds = groupName
                            .Where(g => !string.IsNullOrWhiteSpace(g.Queueslist))
                            .SelectMany(g => g.Queueslist
                                .Split(',', StringSplitOptions.RemoveEmptyEntries)
                                .Select(id => int.Parse(id.Trim())))
                            .ToHashSet();

                        // Filter based on full QueueDisplayInfo values
                        SelectedQueuesItems = QueuesList
                            .Where(q => int.TryParse(q.QueueNumber, out var qid) && allowedQueueIds.Contains(qid))
                            .DistinctBy(q => q.QueueNumber)
                        .ToList();

                        // Optional values binding
                        QueuesValues = SelectedQueuesItems.Select(q => q.QueueNumber).ToList();
                    }
                    else
                    {
                        // With no saved preferences, nothing is selected and the dropdown values
                        // are cleared.
                        SelectedQueuesItems = new List<QueueDisplayInfo>();
                        QueuesValues = null;
                    }
                }
                else
                {
                    // Build Queues dropdown from selected groups
                    if (!string.IsNullOrWhiteSpace(SelectedVisibleExtGroupList))
                    {
                        var selectedGroups = SelectedVisibleExtGroupList
                            .Split(',', StringSplitOptions.RemoveEmptyEntries)
                            .Select(g => g.Trim())
                            .ToList();

                        if (selectedGroups.Any())
                        {
                            QueuesList = DepartmentQueuesInfo
                                .Where(q => selectedGroups.Contains(q.DepartmentId.ToString()))
                                .ToList();
                            QueuesList = QueuesList
                                .GroupBy(q => q.QueueNumber) // assuming QueueNumber is the unique key
                                .Select(g => g.First())
                                .ToList();
                        }
                    }
                    else
                    {
                        QueuesList = new List<QueueDisplayInfo>(); // fallback if no group selected
                    }

                    // Build SelectedQueuesItems from group based allowed queues
                    if (groupName != null && groupName.Count > 0)
                    {
                        // Flatten and clean Queueslist values
                        var allowedQueueIds = groupName
                            .Where(g => !string.IsNullOrWhiteSpace(g.Queueslist))
                            .SelectMany(g => g.Queueslist
                                .Split(',', StringSplitOptions.RemoveEmptyEntries)
                                .Select(id => int.Parse(id.Trim())))
                            .ToHashSet();

                        // Filter based on full QueueDisplayInfo values
                        SelectedQueuesItems = DepartmentQueuesInfo
                            .Where(q => int.TryParse(q.QueueNumber, out var qid) && allowedQueueIds.Contains(qid))
                            .DistinctBy(q => q.QueueNumber)
                        .ToList();


                        // Make sure only items that exist in QueuesList are retained
                        var validQueueNumbers = QueuesList.Select(q => q.QueueNumber).ToHashSet();
                        // Drops saved queues outside the selected departments, so a restored
                        // selection never contains an entry the dropdown cannot show.
                        SelectedQueuesItems = SelectedQueuesItems
                            .Where(q => validQueueNumbers.Contains(q.QueueNumber))
                            .ToList();

                        // Optional values binding
                        QueuesValues = SelectedQueuesItems.Select(q => q.QueueNumber).ToList();
                    }
                    else
                    {
                        SelectedQueuesItems = new List<QueueDisplayInfo>();
                        QueuesValues = null;
                    }
                }

                // Re-renders so both dropdowns show the rebuilt lists.
                StateHasChanged();

            }
            catch (Exception ex)
            {
                _log.Error("Page: QueueSettings.razor; Method:LoadQueuesInfo() : " + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Re-syncs the stored queues from WallboardServiceLibrary.rsClient and then reloads the
        /// summary; it returns false only when an exception escapes both steps' own handlers.
        /// </summary>
        public async Task<bool> ReloadQueueData()
        {
            try
            {
                await ReloadQueueDetailsFrom3CX();
                await RefreshQueuesPage();
            }
            catch (Exception ex)
            {
                _log.Error("Page: QueueSettings.razor; Method:ReloadQueueData() : " + ex.Message);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Same empty-selection rule as Refresh, without a re-render; callers trigger that
        /// themselves.
        /// </summary>
        private async Task RefreshQueuesPage()
        {
            try
            {
                if (SelectedQueuesItems == null || !SelectedQueuesItems.Any())
                {
                    queueInfo = new List<Models.QueueCallLogSummary>();
                    return;
                }
                queueInfo = await _dbAccess.GetQueueCallLogSummary(SelectedQueuesItems);
            }
            catch (Exception ex)
            {
                _log.Error("Page: QueueSettings.razor; Method:ReloadQueueData() : " + ex.Message);
            }
        }
        /// <summary>
        /// Clears the shared static queueList before fetching, so after a failure it holds only the
        /// queues added before the error. All writes share one connection.
        /// </summary>
        private async Task<bool> ReloadQueueDetailsFrom3CX()
        {
            WallboardServiceLibrary.queueList = new Dictionary<string, string>();
            try
            {
                // Waits synchronously for the queue list; an exception there arrives wrapped in an
                // AggregateException and is logged by the outer catch.
                List<Queue> totalQueues = Task.Run(() => WallboardServiceLibrary.rsClient.GetQueuesMinimalInfo(4)).Result;
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        await connection.OpenAsync();
                        foreach (Queue queueInfo in totalQueues)
                        {
                            // Each queue's agents are updated and its summary row inserted before
                            // the queue is recorded in queueList.
                            await _dataAccess.UpdateQueueAgents(queueInfo, connection);
                            await _dataAccess.InsertQueueCallLogSummary(queueInfo.Number, queueInfo.Name, connection);
                            // Dictionary.Add throws on a repeated queue number, which ends the
                            // loop, is logged by the inner catch and returns false before the
                            // delete step runs.
                            WallboardServiceLibrary.queueList.Add(queueInfo.Number, queueInfo.Name);
                            if (_mySettings.Mydebug)
                            {
                                // Logged only when Mydebug is on.
                                _log.Information("Queue Number : " + queueInfo.Number + "\n Queue Name " + queueInfo.Name);
                            }

                        }
                        // Runs only after the loop, once queueList holds every fetched queue.
                        await _dataAccess.DeleteQueuesInQueueCallLogSummary(WallboardServiceLibrary.queueList, connection);
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Page: QueueSettings.razor; Method:ReloadQueueDetailsFrom3CX() : " + ex.Message);
                        return false;
                    }
                    finally
                    {
                        // Closes explicitly on both the success and failure paths; the using block
                        // disposes the connection afterwards.
                        if (connection.State == System.Data.ConnectionState.Open)
                        {
                            await connection.CloseAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page: QueueSettings.razor; Method:ReloadQueueDetailsFrom3CX() : " + ex.Message);
                return false;
            }
            return true;
        }

        

        #region Get Page Needed Values from DI
        /// <summary>
        /// _navigationManager serves the login redirect and NavigationManager builds the hub URL;
        /// both are injected separately.
        /// </summary>
        [Inject]
        private IWebHostEnvironment Environment { get; set; }
        [Inject]
        private _BRIVOLIA_Competitive_Wallboard.Services.IDbAccess _dbAccess { get; set; }
        [Inject]
        private _BRIVOLIA_Competitive_Wallboard.Services.IDataAccess _dataAccess { get; set; }
        [Inject]
        private IWebHostEnvironment env { get; set; }
        [Inject]
        private IJSRuntime JsRuntime { get; set; }
        [Inject]
        private _BRIVOLIA_Competitive_Wallboard.Settings.IUserSettings _mySettings { get; set; }
        [Inject]
        private NavigationManager NavigationManager { get; set; }
        /// <summary>
        /// Extension read from the "LoginExtension" session key; it is the key for reading and
        /// saving preferences.
        /// </summary>
        private string LoginUser;
        /// <summary>
        /// Comma-joined DepartmentIds of the selected departments, e.g. "3,7".
        /// </summary>
        private string SelectedVisibleExtGroupList;
        /// <summary>
        /// Comma-joined QueueNumbers of the selected queues, saved with the department list.
        /// </summary>
        private string SelectedQueuesList;
        #endregion

    }
}

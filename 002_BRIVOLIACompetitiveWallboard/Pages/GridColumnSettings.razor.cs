/*
 * Lets a signed-in user choose which wallboard grid columns are shown for each department
 * (extension group), and in what order, and stores that choice in the UserPreference table.
 * OnInitializedAsync checks the session login, builds the department list, picks a starting
 * department, makes sure that department has a row, and loads its stored column lists.
 * OnSelectExtGroup repeats the row setup and the load when the user picks another department. The
 * move buttons and Reset edit two in-memory lists, available and displayed, and each edit goes
 * through SaveGridColumnSettings. That method derives grouped header names and updates the row
 * keyed by extGroup, while BuildRenderTree builds the whole UI by hand from DevExpress list box,
 * combo box and popup components.
 */
using _BRIVOLIA_Competitive_Wallboard.Services;
using _BRIVOLIA_Competitive_Wallboard.Settings;
using _BRIVOLIA_Competitive_Wallboard.Shared;
using Blazored.SessionStorage;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Data.SqlClient;
using PrireDor.Models.TcxClones;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    /// <summary>
    /// The component has no markup of its own; BuildRenderTree emits the whole page, which is
    /// rendered inside MainLayout.
    /// </summary>
    [Layout(typeof(MainLayout))]
    public class GridColumnSettings : ComponentBase
    {
        /// <summary>
        /// Names offered in the Available Columns list box. Every edit assigns a new list instead
        /// of changing this one. Because AddColumnCard keys the list box by this instance, each new
        /// list also rebuilds that box.
        /// </summary>
        List<string> visibleColumns = new List<string>();

        /// <summary>
        /// Ordered working list of displayed names. MoveRight, MoveUp and MoveDown change it in
        /// place and then copy it into visibleItemsSubHeader, so after each edit both hold the same
        /// names in the same order.
        /// </summary>
        List<string> visibleSelectedItemsShow = new List<string>();

        /// <summary>
        /// Changeable copy of the available names. MoveLeft appends the returned name here and
        /// copies the result into visibleColumns; every other path resets it to a copy of
        /// visibleColumns, so the two stay in step.
        /// </summary>
        List<string> visibleRemoveSelectedItems = new List<string>();

        /// <summary>
        /// Grouped header names derived from the displayed names. SaveGridColumnSettings rebuilds
        /// it from empty on every call and joins it into VisibleItems.
        /// </summary>
        List<string> visibleHeaderColumns = new List<string>();

        [Inject] IDataAccess _dataAccess { get; set; } = null!;
        [CascadingParameter] Task<AuthenticationState> AuthState { get; set; } = null!;
        [Inject] ISessionStorageService sessionStorage { get; set; } = null!;
        [Inject] NavigationManager _NavManager { get; set; }
        [Inject] IUserSettings _mySettings { get; set; } = null!;
        private readonly ILogger _log = Log.ForContext<GridColumnSettings>();
        /// <summary>
        /// Current selection in the Available Columns box, set by SelectedItemsChanged, read by
        /// MoveRight and cleared after a move.
        /// </summary>
        IEnumerable<string> SelectedItems { get; set; }
        /// <summary>
        /// Department names for the combo box: the configured list intersected with the groups
        /// returned by the data access and sorted, filled once in OnInitializedAsync.
        /// </summary>
        IEnumerable<string> objExtGroupInfo;
        IEnumerable<string> RemoveSelectedItems { get; set; }
        /// <summary>
        /// Current selection in the Display Columns box, set by visibleSelectedItemsChanged and
        /// read by MoveLeft, MoveUp and MoveDown.
        /// </summary>
        IEnumerable<string> visibleSelectedItems { get; set; }
        List<Queue>? queuesList { get; set; }
        /// <summary>
        /// Displayed names exactly as bound to the Display Columns box and as saved.
        /// SaveGridColumnSettings reads only this list, so every edit must update it before saving.
        /// </summary>
        List<string> visibleItemsSubHeader { get; set; }
        /// <summary>
        /// Displayed names split from a stored or reset VisibleItemsSub string; it is the source
        /// for the displayed and available lists in the non-default branches.
        /// </summary>
        public string[] VisibleSubColumns { get; set; }
        string LoginUser = null!;
        /// <summary>
        /// Session login value; in restricted mode it is the argument of the department lookup.
        /// </summary>
        string LoginExt { get; set; }
        /// <summary>
        /// Comma-joined displayed names as read from, or written to, the VisibleItemsSub column of
        /// the row for extGroup.
        /// </summary>
        string VisibleItemsSub { get; set; }
        /// <summary>
        /// Comma-joined grouped header names kept in the VisibleItems column. If this or
        /// VisibleItemsSub is empty after a load, the page falls back to the configured defaults.
        /// </summary>
        string VisibleItems { get; set; }
        bool PopupVisible { get; set; }
        /// <summary>
        /// Stores the Available Columns selection for MoveRight and requests a render so the list
        /// box receives the new SelectedItems parameter.
        /// </summary>
        private void SelectedItemsChanged(IEnumerable<string> selectedItems)
        {
            try
            {
                SelectedItems = selectedItems;
                InvokeAsync(StateHasChanged);
            }
            catch (Exception ex) { _log.Error("Page: GridColumnSettings.razor.cs; Method:SelectedItemsChanged() : " + ex.Message); }
        }

        /// <summary>
        /// Stores the Display Columns selection used by MoveLeft, MoveUp and MoveDown, then
        /// requests a render so the bound selection matches.
        /// </summary>
        private void visibleSelectedItemsChanged(IEnumerable<string> selectedItems)
        {
            try
            {
                visibleSelectedItems = selectedItems;
                InvokeAsync(StateHasChanged);
            }
            catch (Exception ex) { _log.Error("Page: GridColumnSettings.razor.cs; Method:visibleSelectedItemsChanged() : " + ex.Message); }
        }

        /// <summary>
        /// Moves the first selected available name to the end of the displayed list and saves. When
        /// several names are selected, only the first one is taken.
        /// </summary>
        public async void MoveRight()
        {
            try
            {
                if (SelectedItems.ToList().Count > 0)
                {
                    var AddedItem = SelectedItems.ToList();
                    visibleSelectedItemsShow.Add(AddedItem[0]);
                    // An available name is kept only if no displayed name contains it as a
                    // substring. Example: displayed ["Photo","Extension"] and available
                    // ["Extension","Agent Name"] leave ["Agent Name"].
                    var GridColumnToShow = visibleColumns.Where(s => !visibleSelectedItemsShow.Any(s2 => s2.Contains(s))).ToList();
                    visibleColumns = GridColumnToShow.ToList();
                    // Both copies are refreshed from the edited lists. Because these are new list
                    // instances, the keys of both list boxes change and both boxes are rebuilt.
                    visibleItemsSubHeader = visibleSelectedItemsShow.ToList();
                    visibleRemoveSelectedItems = visibleColumns.ToList();
                    // Clearing the selection means a second click on Move Right does nothing until
                    // the user selects a name again.
                    SelectedItems = new List<string>();
                    // The save runs before the final render request, so the row for extGroup
                    // already holds the new order when the page redraws.
                    await SaveGridColumnSettings();
                    InvokeAsync(StateHasChanged);
                }
            }
            catch (Exception ex) { _log.Error("Page: GridColumnSettings.razor.cs; Method:MoveRight() : " + ex.Message); }
        }

        /// <summary>
        /// Returns selected displayed names to the available list and saves. Every displayed name
        /// contained in a selected name is removed from the displayed lists, and the first selected
        /// name is appended to the end of the available list.
        /// </summary>
        public async void MoveLeft()
        {
            try
            {
                if (visibleSelectedItems.ToList().Count > 0)
                {
                    var VisibleItemss = visibleSelectedItems.ToList();
                    // Example: displayed ["Photo","Extension","Agent Name"] with "Extension"
                    // selected gives ["Photo","Agent Name"].
                    var MoveLeftFromVisibleGrid = visibleItemsSubHeader.Where(s => !VisibleItemss.Any(s2 => s2.Contains(s))).ToList();
                    visibleItemsSubHeader = MoveLeftFromVisibleGrid.ToList();
                    // Each list gets its own copy, so later in-place edits of
                    // visibleSelectedItemsShow do not touch the list bound to the list box.
                    visibleSelectedItemsShow = MoveLeftFromVisibleGrid.ToList();
                    // visibleRemoveSelectedItems mirrors visibleColumns at this point, so
                    // appending and copying back puts the name last in the available list.
                    visibleRemoveSelectedItems.Add(VisibleItemss[0]);
                    visibleColumns = visibleRemoveSelectedItems.ToList();
                    visibleSelectedItems = new List<string>();
                    await SaveGridColumnSettings();
                    InvokeAsync(StateHasChanged);
                }
            }
            catch (Exception ex) { _log.Error("Page: GridColumnSettings.razor.cs; Method:MoveLeft() : " + ex.Message); }
        }

        /// <summary>
        /// Moves the first selected displayed name one place up. Nothing happens when the name is
        /// already first (index 0) or is not found (index -1).
        /// </summary>
        public async void MoveUp()
        {
            try
            {
                if (visibleSelectedItems.ToList().Count > 0)
                {
                    var listTop = visibleSelectedItems.ToList();
                    var indexOfEquipment = visibleSelectedItemsShow.IndexOf(listTop[0]);
                    if (indexOfEquipment > 0)
                    {
                        // Inserting one place above shifts the original entry down to index+1,
                        // which is then removed. Example: [A,B,C] with C at 2 becomes [A,C,B,C]
                        // after the insert at 1, then [A,C,B] after RemoveAt(3).
                        visibleSelectedItemsShow.Insert(indexOfEquipment - 1, listTop[0]);
                        visibleSelectedItemsShow.RemoveAt(indexOfEquipment + 1);
                        visibleItemsSubHeader = visibleSelectedItemsShow.ToList();
                        await SaveGridColumnSettings();
                        // After the save the Display Columns box is rebuilt from a new list.
                        // Reselecting the moved name lets the user click Move Up again without
                        // selecting it again.
                        visibleSelectedItems = new List<string> { listTop[0] };
                        InvokeAsync(StateHasChanged);
                    }

                }
            }
            catch (Exception ex) { _log.Error("Page: GridColumnSettings.razor.cs; Method:MoveUp() : " + ex.Message); }
        }

        /// <summary>
        /// Moves the first selected displayed name one place down, using the same
        /// insert-then-remove approach as MoveUp.
        /// </summary>
        public async void MoveDown()
        {
            try
            {
                if (visibleSelectedItems.ToList().Count > 0)
                {
                    var SelectedItems = visibleSelectedItems.ToList();
                    var indexOfEquipment = visibleSelectedItemsShow.IndexOf(SelectedItems[0]);
                    // Both comparisons are evaluated, and the move runs only for an index from 0
                    // to Count-2. The last entry and a name that is not found are left alone.
                    if (indexOfEquipment < (visibleSelectedItemsShow.Count - 1) & !(indexOfEquipment == -1))
                    {
                        // Inserting two places ahead leaves the original at its index, because the
                        // insert lands after it, so RemoveAt(index) deletes the original. Example:
                        // [A,B,C] with A at 0 becomes [A,B,A,C], then [B,A,C].
                        visibleSelectedItemsShow.Insert(indexOfEquipment + 2, SelectedItems[0]);
                        visibleSelectedItemsShow.RemoveAt(indexOfEquipment);
                        visibleItemsSubHeader = visibleSelectedItemsShow.ToList();
                        // Unlike MoveUp, this path does not reassign visibleSelectedItems after
                        // the save.
                        await SaveGridColumnSettings();
                        InvokeAsync(StateHasChanged);
                    }
                }
            }
            catch (Exception ex) { _log.Error("Page: GridColumnSettings.razor.cs; Method:MoveDown() : " + ex.Message); }
        }
        /// <summary>
        /// Runs in this order: session check, department list, choice of extGroup, making sure the
        /// row exists, reading the row, and building the two column lists. A failure at any step is
        /// logged, and the later steps are skipped.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // A missing or empty session value sends the browser to /Login with a full page
                // load and ends initialisation before any database work.
                var LoginSession = await sessionStorage.GetItemAsync<string>("LoginExtension");
                LoginUser = LoginSession;
                if (string.IsNullOrEmpty(LoginUser))
                {
                    _NavManager.NavigateTo("/Login", forceLoad: true);
                    return;
                }
                else
                {
                    string ExtSession = await sessionStorage.GetItemAsync<string>("LoginExtension");
                    LoginExt = ExtSession;
                    if (!string.IsNullOrEmpty(LoginExt))
                    {
                        // Comma-separated list of allowed departments from settings. Only names
                        // that the data access also returns reach the combo box.
                        string[] GroupListData = _mySettings.VisibleExtensionGroupList.Split(',');
                        // The value is compared with the exact string "True". Any other value,
                        // including "true", takes the branch that reads every group instead of
                        // only the groups for the login extension.
                        if (_mySettings.RestrictDpEnable == "True")
                        {
                            if (GroupListData.Count() > 0)
                            {
                                var GetExtensionGroups = await _dataAccess.GetExtensionGroupsList(LoginExt);
                                var GroupList = GetExtensionGroups;
                                // Intersect keeps each name found in both lists once, and OrderBy
                                // sorts the result with the default string comparer.
                                objExtGroupInfo = GroupListData.Intersect(GroupList).OrderBy(x => x).ToList();
                            }
                        }
                        else
                        {
                            if (GroupListData.Count() > 0)
                            {
                                var GetExtensionGroups = await _dataAccess.GetGroupsList();
                                var GroupList = GetExtensionGroups;
                                objExtGroupInfo = GroupListData.Intersect(GroupList).OrderBy(x => x).ToList();
                            }
                        }
                        // Department precedence: first the query-string name from settings, then
                        // the configured ExtensionGroup if it is in the list, then the first list
                        // entry. With an empty list and no match, extGroup keeps its initial
                        // value.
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


                        // Creates a row with the configured default lists for extGroup when none
                        // exists. Later UPDATE statements then have a row to change.
                        InsertPreference();
                        using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                        {
                            using (SqlCommand cmd = new SqlCommand("SELECT [VisibleItemsSub] ,[VisibleItems] FROM [UserPreference] Where [ExtGroup]=@ExtGroup", connection))
                            {
                                connection.Open();
                                cmd.Parameters.AddWithValue("@ExtGroup", extGroup);
                                SqlDataReader reader = await cmd.ExecuteReaderAsync();
                                // When several rows match, the last row read sets both fields.
                                // When no row matches, both fields keep whatever values they
                                // already had.
                                while (reader.Read())
                                {
                                    VisibleItemsSub = reader["VisibleItemsSub"].ToString();
                                    VisibleItems = reader["VisibleItems"].ToString();
                                }
                            }
                        }
                    }
                    // If either stored string is empty, the configured defaults apply: the
                    // VisibleItemsSub setting becomes the displayed list, and the rest of
                    // AllVisibleItemsSub becomes the available list. This branch also writes
                    // VisibleSubColumns on the shared settings object.
                    if (string.IsNullOrEmpty(VisibleItemsSub) || string.IsNullOrEmpty(VisibleItems))
                    {
                        _mySettings.VisibleSubColumns = _mySettings.VisibleItemsSub.Split(",");
                        string[] AllVisibles = _mySettings.AllVisibleItemsSub.Split(",");
                        // Example: all columns "Photo,Extension,Agent Name" and default displayed
                        // "Photo,Agent Name" leave ["Extension"] as available.
                        var objVisibleItemColumnToDisplay = AllVisibles.Where(s => !_mySettings.VisibleSubColumns.Any(s2 => s2.Contains(s))).ToList();
                        visibleColumns = objVisibleItemColumnToDisplay.ToList();
                        visibleRemoveSelectedItems = visibleColumns.ToList();
                        visibleItemsSubHeader = _mySettings.VisibleSubColumns.ToList();
                        visibleSelectedItemsShow = _mySettings.VisibleSubColumns.ToList();
                    }
                    else
                    {
                        // Stored values drive the lists here. The displayed order is the order
                        // saved in VisibleItemsSub, and the available list follows the order of
                        // AllVisibleItemsSub.
                        VisibleSubColumns = VisibleItemsSub.Split(",");
                        string[] AllVisibles = _mySettings.AllVisibleItemsSub.Split(",");
                        var objVisibleItemColumnToDisplay = AllVisibles.Where(s => !VisibleSubColumns.Any(s2 => s2.Contains(s))).ToList();
                        visibleColumns = objVisibleItemColumnToDisplay.ToList();
                        visibleRemoveSelectedItems = visibleColumns.ToList();
                        visibleItemsSubHeader = VisibleSubColumns.ToList();
                        visibleSelectedItemsShow = VisibleSubColumns.ToList();
                    }
                }
            }
            catch (Exception ex) { _log.Error("Page: GridColumnSettings.razor.cs; Method:OnInitializedAsync() : " + ex.Message); }
        }
        /// <summary>
        /// Controls the reset confirmation popup: 0 leaves it out of the render tree, ReSetColumns
        /// sets 1, and the popup's close link sets it back to 0.
        /// </summary>
        int reg_state = 0;
        /// <summary>
        /// Restores the default layout: every name in AllVisibleItemsSub is displayed in the
        /// configured order. The available list ends up empty, because each name contains itself.
        /// The layout is then saved and the confirmation popup is shown.
        /// </summary>
        private async void ReSetColumns()
        {
            try
            {
                // VisibleItemsSub is set here only to produce VisibleSubColumns;
                // SaveGridColumnSettings rebuilds it from visibleItemsSubHeader before writing.
                VisibleItemsSub = _mySettings.AllVisibleItemsSub;
                VisibleSubColumns = VisibleItemsSub.Split(",");
                string[] AllVisibles = _mySettings.AllVisibleItemsSub.Split(",");
                var objVisibleItemColumnToDisplay = AllVisibles.Where(s => !VisibleSubColumns.Any(s2 => s2.Contains(s))).ToList();
                visibleColumns = objVisibleItemColumnToDisplay.ToList();
                visibleRemoveSelectedItems = visibleColumns.ToList();
                visibleItemsSubHeader = VisibleSubColumns.ToList();
                visibleSelectedItemsShow = VisibleSubColumns.ToList();
                await SaveGridColumnSettings();
                // The popup shown in BuildRenderTree depends on reg_state, not on this property.
                PopupVisible = true;
                reg_state = 1;
                InvokeAsync(StateHasChanged);
            }
            catch (Exception ex) { _log.Error("Page: GridColumnSettings.razor.cs; Method:ReSetColumns() : " + ex.Message); }
        }

        /// <summary>
        /// Makes sure a UserPreference row exists for the current extGroup by counting matches and
        /// inserting the configured defaults only when the count is zero. An existing row is never
        /// changed here. The inner catch logs database errors and the finally block closes the
        /// connection; the outer catch covers the connection constructor.
        /// </summary>
        public async void InsertPreference()
        {
            try
            {
                bool isPreferenceExist = false;
                using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
                {
                    try
                    {
                        using (SqlCommand cmd = new SqlCommand("SELECT count(*) FROM [UserPreference] Where [ExtGroup]=@ExtGroup", connection))
                        {
                            connection.Open();
                            cmd.Parameters.AddWithValue("@ExtGroup", extGroup);
                            // ExecuteScalarAsync returns the boxed COUNT(*) value, and
                            // Convert.ToInt32 turns it into the int compared below.
                            int count = Convert.ToInt32(await cmd.ExecuteScalarAsync());
                            if (count > 0)
                            {
                                isPreferenceExist = true;
                            }
                        }
                        if (!isPreferenceExist)
                        {
                            using (SqlCommand cmd = new SqlCommand("INSERT INTO [dbo].[UserPreference] ([VisibleItemsSub],[VisibleItems],ExtGroup)" +
                                                "VALUES(@VisibleItemsSub,@VisibleItems,@ExtGroup)", connection))
                            {
                                // The connection is still open from the count query. Opening an
                                // already open SqlConnection throws, hence the state check.
                                if (connection.State != System.Data.ConnectionState.Open)
                                {
                                    connection.Open();
                                }
                                cmd.Parameters.AddWithValue("@ExtGroup", extGroup);
                                // New rows start from the configured default strings, not from the
                                // lists currently shown on the page.
                                cmd.Parameters.AddWithValue("@VisibleItemsSub", _mySettings.VisibleItemsSub);
                                cmd.Parameters.AddWithValue("@VisibleItems", _mySettings.VisibleItems);
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Page Index; Method Name: MethodToTriggerUrl(),  Error: " + ex.Message);
                    }
                    finally
                    {
                        if (connection.State == System.Data.ConnectionState.Open)
                            connection.Close();
                    }
                }
            }
            catch (Exception ex) { _log.Error("Page: GridColumnSettings.razor.cs; Method:InsertPreference() : " + ex.Message); }
        }


        /// <summary>
        /// Persists the displayed layout: derives the grouped header names, joins both lists with
        /// commas, and updates the row for extGroup. If no row exists for extGroup, the UPDATE
        /// changes nothing, which is why callers run InsertPreference first.
        /// </summary>
        async Task SaveGridColumnSettings()
        {
            try
            {
                visibleHeaderColumns = new List<string>();

                // Headers are added in the order their first matching name appears in the
                // displayed list.
                foreach (var item in visibleItemsSubHeader)
                {
                    // Plain names map to themselves. Names with a suffix such as " - Day" or " -
                    // Inbound" collapse into one shared header that is added once. A name with no
                    // case here is left out of VisibleItems but still saved in VisibleItemsSub.
                    switch (item.ToString())
                    {
                        case "Photo":
                            visibleHeaderColumns.Add("Photo");
                            break;
                        case "Extension":
                            visibleHeaderColumns.Add("Extension");
                            break;
                        case "Agent Name":
                            visibleHeaderColumns.Add("Agent Name");
                            break;
                        case "Outbound Attempts":
                            visibleHeaderColumns.Add("Outbound Attempts");
                            break;
                        case "Missed Calls":
                            visibleHeaderColumns.Add("Missed Calls");
                            break;
                        // The Day, Week and Month variants share the "Outbound Calls" header. The
                        // Contains check adds it only for the first variant met, and the same
                        // pattern repeats for the groups below.
                        case "Outbound Calls - Day":
                            if (!visibleHeaderColumns.Contains("Outbound Calls"))
                            {
                                visibleHeaderColumns.Add("Outbound Calls");
                            }

                            break;
                        case "Outbound Calls - Week":
                            if (!visibleHeaderColumns.Contains("Outbound Calls"))
                            {
                                visibleHeaderColumns.Add("Outbound Calls");
                            }

                            break;
                        case "Outbound Calls - Month":
                            if (!visibleHeaderColumns.Contains("Outbound Calls"))
                            {
                                visibleHeaderColumns.Add("Outbound Calls");
                            }
                            break;
                        case "Outbound Quota - Day":
                            if (!visibleHeaderColumns.Contains("Outbound Quota"))
                            {
                                visibleHeaderColumns.Add("Outbound Quota");
                            }
                            break;
                        case "Outbound Quota - Week":
                            if (!visibleHeaderColumns.Contains("Outbound Quota"))
                            {
                                visibleHeaderColumns.Add("Outbound Quota");
                            }
                            break;
                        case "Outbound Quota - Month":
                            if (!visibleHeaderColumns.Contains("Outbound Quota"))
                            {
                                visibleHeaderColumns.Add("Outbound Quota");
                            }
                            break;
                        case "Inbound Calls - Day":
                            if (!visibleHeaderColumns.Contains("Inbound Calls"))
                            {
                                visibleHeaderColumns.Add("Inbound Calls");
                            }
                            break;
                        case "Inbound Calls - Week":
                            if (!visibleHeaderColumns.Contains("Inbound Calls"))
                            {
                                visibleHeaderColumns.Add("Inbound Calls");
                            }
                            break;
                        case "Inbound Calls - Month":
                            if (!visibleHeaderColumns.Contains("Inbound Calls"))
                            {
                                visibleHeaderColumns.Add("Inbound Calls");
                            }
                            break;
                        case "Inbound Quota - Day":
                            if (!visibleHeaderColumns.Contains("Inbound Quota"))
                            {
                                visibleHeaderColumns.Add("Inbound Quota");
                            }
                            break;
                        case "Inbound Quota - Week":
                            if (!visibleHeaderColumns.Contains("Inbound Quota"))
                            {
                                visibleHeaderColumns.Add("Inbound Quota");
                            }
                            break;
                        case "Inbound Quota - Month":
                            if (!visibleHeaderColumns.Contains("Inbound Quota"))
                            {
                                visibleHeaderColumns.Add("Inbound Quota");
                            }
                            break;
                        case "Outbound Minutes - Day":
                            if (!visibleHeaderColumns.Contains("Outbound Minutes"))
                            {
                                visibleHeaderColumns.Add("Outbound Minutes");
                            }
                            break;
                        case "Outbound Minutes - Week":
                            if (!visibleHeaderColumns.Contains("Outbound Minutes"))
                            {
                                visibleHeaderColumns.Add("Outbound Minutes");
                            }
                            break;
                        case "Outbound Minutes - Month":
                            if (!visibleHeaderColumns.Contains("Outbound Minutes"))
                            {
                                visibleHeaderColumns.Add("Outbound Minutes");
                            }
                            break;
                        case "Outbound Minutes Quota - Day":
                            if (!visibleHeaderColumns.Contains("Outbound Minutes Quota"))
                            {
                                visibleHeaderColumns.Add("Outbound Minutes Quota");
                            }
                            break;
                        case "Outbound Minutes Quota - Week":
                            if (!visibleHeaderColumns.Contains("Outbound Minutes Quota"))
                            {
                                visibleHeaderColumns.Add("Outbound Minutes Quota");
                            }
                            break;
                        case "Outbound Minutes Quota - Month":
                            if (!visibleHeaderColumns.Contains("Outbound Minutes Quota"))
                            {
                                visibleHeaderColumns.Add("Outbound Minutes Quota");
                            }
                            break;
                        case "Inbound Minutes - Day":
                            if (!visibleHeaderColumns.Contains("Inbound Minutes"))
                            {
                                visibleHeaderColumns.Add("Inbound Minutes");
                            }
                            break;
                        case "Inbound Minutes - Week":
                            if (!visibleHeaderColumns.Contains("Inbound Minutes"))
                            {
                                visibleHeaderColumns.Add("Inbound Minutes");
                            }
                            break;
                        case "Inbound Minutes - Month":
                            if (!visibleHeaderColumns.Contains("Inbound Minutes"))
                            {
                                visibleHeaderColumns.Add("Inbound Minutes");
                            }
                            break;
                        case "Inbound Minutes Quota - Day":
                            if (!visibleHeaderColumns.Contains("Inbound Minutes Quota"))
                            {
                                visibleHeaderColumns.Add("Inbound Minutes Quota");
                            }

                            break;
                        case "Inbound Minutes Quota - Week":
                            if (!visibleHeaderColumns.Contains("Inbound Minutes Quota"))
                            {
                                visibleHeaderColumns.Add("Inbound Minutes Quota");
                            }
                            break;
                        case "Inbound Minutes Quota - Month":
                            if (!visibleHeaderColumns.Contains("Inbound Minutes Quota"))
                            {
                                visibleHeaderColumns.Add("Inbound Minutes Quota");
                            }
                            break;
                        // Inbound and outbound lengths share one "Average Length" header.
                        case "Average Length - Inbound":
                            if (!visibleHeaderColumns.Contains("Average Length"))
                            {
                                visibleHeaderColumns.Add("Average Length");
                            }
                            break;
                        case "Average Length - Outbound":
                            if (!visibleHeaderColumns.Contains("Average Length"))
                            {
                                visibleHeaderColumns.Add("Average Length");
                            }
                            break;
                        case "Talk Time - Inbound":
                            if (!visibleHeaderColumns.Contains("Talk Time"))
                            {
                                visibleHeaderColumns.Add("Talk Time");
                            }

                            break;
                        case "Talk Time - Outbound":
                            if (!visibleHeaderColumns.Contains("Talk Time"))
                            {
                                visibleHeaderColumns.Add("Talk Time");
                            }

                            break;
                        case "Talk Time - Total":
                            if (!visibleHeaderColumns.Contains("Talk Time"))
                            {
                                visibleHeaderColumns.Add("Talk Time");
                            }

                            break;
                        case "Percentage - Inbound":
                            if (!visibleHeaderColumns.Contains("Percentage"))
                            {
                                visibleHeaderColumns.Add("Percentage");
                            }

                            break;
                        case "Percentage - Outbound":
                            if (!visibleHeaderColumns.Contains("Percentage"))
                            {
                                visibleHeaderColumns.Add("Percentage");
                            }

                            break;
                        case "Total Calls - Inbound":
                            if (!visibleHeaderColumns.Contains("Total Calls"))
                            {
                                visibleHeaderColumns.Add("Total Calls");
                            }
                            break;
                        case "Total Calls - Outbound":
                            if (!visibleHeaderColumns.Contains("Total Calls"))
                            {
                                visibleHeaderColumns.Add("Total Calls");
                            }
                            break;
                        // Like Photo, Extension, Agent Name, Outbound Attempts and Missed Calls,
                        // this single name is added without a duplicate check.
                        case "Phone Status":
                            visibleHeaderColumns.Add("Phone Status");
                            break;
                        // Status, time and custom status all collapse into one "Presence" header.
                        case "Presence - Status":
                            if (!visibleHeaderColumns.Contains("Presence"))
                            {
                                visibleHeaderColumns.Add("Presence");
                            }

                            break;
                        case "Presence - Time":
                            if (!visibleHeaderColumns.Contains("Presence"))
                            {
                                visibleHeaderColumns.Add("Presence");
                            }

                            break;
                        case "Presence - Custom Status":
                            if (!visibleHeaderColumns.Contains("Presence"))
                            {
                                visibleHeaderColumns.Add("Presence");
                            }

                            break;
                        case "Idle Time - Today":
                            if (!visibleHeaderColumns.Contains("Idle Time"))
                            {
                                visibleHeaderColumns.Add("Idle Time");
                            }
                            break;
                        case "Idle Time - Current":
                            if (!visibleHeaderColumns.Contains("Idle Time"))
                            {
                                visibleHeaderColumns.Add("Idle Time");
                            }
                            break;
                    }
                }

                // Example: displayed ["Photo","Outbound Calls - Day","Outbound Calls - Week","Talk
                // Time - Total"] gives VisibleItems "Photo,Outbound Calls,Talk Time", while
                // VisibleItemsSub keeps all four names.
                VisibleItems = string.Format("{0}", string.Join(",", visibleHeaderColumns.ToArray()));
                VisibleItemsSub = string.Format("{0}", string.Join(",", visibleItemsSubHeader.ToArray()));
                using (SqlConnection conn = new SqlConnection(_mySettings.ConnectionString))
                using (SqlCommand cmd = new SqlCommand("UPDATE [UserPreference] SET [VisibleItemsSub]=@VisibleItemsSub,[VisibleItems]=@VisibleItems WHERE ExtGroup=@ExtGroup", conn))
                {
                    conn.Open();
                    // All parameters are added by name, so their order does not need to match the
                    // SQL text.
                    cmd.Parameters.AddWithValue("@ExtGroup", extGroup);
                    cmd.Parameters.AddWithValue("@VisibleItemsSub", VisibleItemsSub);
                    cmd.Parameters.AddWithValue("@VisibleItems", VisibleItems);
                    cmd.ExecuteNonQuery();
                }
                // Requests a render after the write so the page reflects the saved lists.
                InvokeAsync(StateHasChanged);
            }
            catch (Exception ex) { _log.Error("Page: GridColumnSettings.razor.cs; Method:SaveGridColumnSettings() : " + ex.Message); };
        }
        /// <summary>
        /// Department whose UserPreference row every query reads or writes. It is set in
        /// OnInitializedAsync and by the combo box through OnSelectExtGroup.
        /// </summary>
        string extGroup = string.Empty;
        /// <summary>
        /// Handles a department change: stores the new name, makes sure its row exists, waits,
        /// reloads both stored strings, and rebuilds the two lists the same way OnInitializedAsync
        /// does.
        /// </summary>
        private async Task OnSelectExtGroup(string e)
        {
            extGroup=e.ToString();    
            // InsertPreference returns void and is not awaited; the read below follows the fixed
            // 200 ms pause on the next line.
            InsertPreference();
            await Task.Delay(200);
            using (SqlConnection connection = new SqlConnection(_mySettings.ConnectionString))
            {
                using (SqlCommand cmd = new SqlCommand("SELECT [VisibleItemsSub] ,[VisibleItems] FROM [UserPreference] Where [ExtGroup]=@ExtGroup", connection))
                {
                    connection.Open();
                    cmd.Parameters.AddWithValue("@ExtGroup", extGroup);
                    SqlDataReader reader = await cmd.ExecuteReaderAsync();
                    // If the new department has no row, VisibleItemsSub and VisibleItems keep the
                    // values loaded for the previous department.
                    while (reader.Read())
                    {
                        VisibleItemsSub = reader["VisibleItemsSub"].ToString();
                        VisibleItems = reader["VisibleItems"].ToString();
                    }
                }
            }
            // Same fallback as in OnInitializedAsync: an empty stored string switches to the
            // configured defaults and also writes VisibleSubColumns on the shared settings object.
            if (string.IsNullOrEmpty(VisibleItemsSub) || string.IsNullOrEmpty(VisibleItems))
            {
                _mySettings.VisibleSubColumns = _mySettings.VisibleItemsSub.Split(",");
                string[] AllVisibles = _mySettings.AllVisibleItemsSub.Split(",");
                var objVisibleItemColumnToDisplay = AllVisibles.Where(s => !_mySettings.VisibleSubColumns.Any(s2 => s2.Contains(s))).ToList();
                visibleColumns = objVisibleItemColumnToDisplay.ToList();
                visibleRemoveSelectedItems = visibleColumns.ToList();
                visibleItemsSubHeader = _mySettings.VisibleSubColumns.ToList();
                visibleSelectedItemsShow = _mySettings.VisibleSubColumns.ToList();
            }
            else
            {
                VisibleSubColumns = VisibleItemsSub.Split(",");
                string[] AllVisibles = _mySettings.AllVisibleItemsSub.Split(",");
                var objVisibleItemColumnToDisplay = AllVisibles.Where(s => !VisibleSubColumns.Any(s2 => s2.Contains(s))).ToList();
                visibleColumns = objVisibleItemColumnToDisplay.ToList();
                visibleRemoveSelectedItems = visibleColumns.ToList();
                visibleItemsSubHeader = VisibleSubColumns.ToList();
                visibleSelectedItemsShow = VisibleSubColumns.ToList();
            }
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Builds the page: a style block, the department combo box, the available and displayed
        /// cards with the buttons between them, and the optional popup. Sequence numbers are fixed
        /// literals so Blazor's diff can match the same positions across renders. Numbers restart
        /// only inside the regions that the helper methods open.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "style");
            builder.AddAttribute(1, "type", "text/css");
            // The CSS text is split so the colour settings can be inserted between markup pieces;
            // they are added as text content, not as markup.
            builder.AddMarkupContent(2, @"
    .hiding { display: block; }
    .dx-blazor-checkbox { float: left !important; }
    .navbar-expand-sm { height: 20% !important; }
    html, body { font-family: 'Source Sans Pro', 'Helvetica Neue', Helvetica, Arial, sans-serif !important; }
    .container { position: relative; }
    .popup { background-color: ");
            builder.AddContent(3, _mySettings.GridBackgroundColor);
            builder.AddMarkupContent(4, " !important; color: ");
            builder.AddContent(5, _mySettings.GridTextColor);
            builder.AddMarkupContent(6, @" !important; }
    .card { --bs-card-border-width: 1px !important; }
    .dxbl-list-box { height: 400px !important; }
");
            builder.CloseElement();

            builder.OpenElement(7, "header");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "row");
            builder.AddAttribute(10, "style", "margin-bottom: 13px");

            // Department selector
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "col-sm-12");
            builder.AddAttribute(13, "style", "margin-bottom: 10px");
            builder.OpenElement(14, "table");
            builder.AddAttribute(15, "style", "width:100%");
            builder.OpenElement(16, "tr");
            builder.AddMarkupContent(17, "<td style=\"width: 2%;\"></td><td style=\"width: auto;\"></td>");
            builder.OpenElement(18, "td");
            builder.AddAttribute(19, "style", "width: auto;");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "d-flex align-items-center justify-content-end");
            builder.AddMarkupContent(22, "<label for=\"cbOverview\" class=\"mb-0 me-2\" style=\"white-space: nowrap; min-width: 130px;\">Department Name:</label>");
            // The combo box shows objExtGroupInfo and displays extGroup. Its ValueChanged callback
            // runs OnSelectExtGroup, which updates extGroup, so the shown value follows the
            // change.
            builder.OpenComponent<DxComboBox<string, string>>(23);
            builder.AddComponentParameter(24, "Data", objExtGroupInfo);
            builder.AddComponentParameter(25, "Value", extGroup);
            builder.AddComponentParameter(26, "CssClass", "spacing");
            builder.AddComponentParameter(27, "ListRenderMode", ListRenderMode.Virtual);
            builder.AddComponentParameter(28, "FilteringMode", DataGridFilteringMode.Contains);
            builder.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<string>(this, OnSelectExtGroup));
            builder.AddComponentParameter(30, "InputId", "cbOverview");
            builder.AddComponentParameter(31, "style", "max-width: 300px;");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(32, "<td style=\"width: 2%;\"></td>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Column lists and move buttons
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "col-sm-12");
            builder.OpenElement(35, "table");
            builder.AddAttribute(36, "style", "width:100%");
            builder.OpenElement(37, "tr");
            builder.AddMarkupContent(38, "<td style=\"width: 2%;\"></td>");
            builder.OpenElement(39, "td");
            builder.AddAttribute(40, "style", "width: 36%; text-align:left; display: contents;");
            builder.OpenElement(41, "table");
            builder.AddAttribute(42, "style", "width:100%");
            builder.OpenElement(43, "tr");

            builder.OpenElement(44, "td");
            // Left card: available names, with selection changes routed to SelectedItemsChanged
            // and read back through SelectedItems.
            AddColumnCard(builder, 45, "Available Columns", visibleColumns, SelectedItems, SelectedItemsChanged);
            builder.CloseElement();

            builder.OpenElement(46, "td");
            builder.AddAttribute(47, "style", "width:100px; vertical-align: middle; text-align: center;");
            builder.OpenElement(48, "table");
            builder.AddAttribute(49, "style", "margin: auto;");
            // Buttons are stacked top to bottom in this order, each in its own row of the middle
            // table.
            AddToolButton(builder, 50, "Move Up", "oi-chevron-top", MoveUp);
            AddToolButton(builder, 51, "Move Right", "oi-chevron-right", MoveRight);
            AddToolButton(builder, 52, "Move Left", "oi-chevron-left", MoveLeft);
            AddToolButton(builder, 53, "Move Down", "oi-chevron-bottom", MoveDown);
            AddToolButton(builder, 54, "Reset", "oi-loop-circular", ReSetColumns);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(55, "td");
            // Right card: displayed names, with selection changes routed to
            // visibleSelectedItemsChanged.
            AddColumnCard(builder, 56, "Display Columns", visibleItemsSubHeader, visibleSelectedItems, visibleSelectedItemsChanged);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(57, "<td style=\"width: 2%;\"></td>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Reset confirmation
            builder.OpenElement(58, "div");
            // The popup exists in the tree only while reg_state is non-zero, so closing it removes
            // the component instead of hiding it.
            if (reg_state != 0)
            {
                builder.OpenComponent<DxPopup>(59);
                builder.AddComponentParameter(60, "Id", "popupAlert");
                // The header template ignores its context argument and colours itself from the
                // grid colour settings.
                builder.AddAttribute(61, "HeaderTemplate", (RenderFragment<IPopupElementInfo>)(context => header =>
                {
                    header.OpenElement(0, "div");
                    header.AddAttribute(1, "class", "custom-header modal-header");
                    header.AddAttribute(2, "style", "background-color: " + _mySettings.GridBackgroundColor + " !important;color: " + _mySettings.GridTextColor + " !important;");
                    header.AddMarkupContent(3, "<span class=\"oi oi-info circle\" style=\"background-color: green !important; font-size: 15px; padding: 5px 0 5px 10px; border: 0;\"></span>\r\n&nbsp;&nbsp;&nbsp;Settings\r\n");
                    header.OpenElement(4, "a");
                    header.AddAttribute(5, "class", "close-button oi oi-x text-white");
                    header.AddAttribute(6, "href", "javascript:;");
                    header.AddAttribute(7, "aria-hidden", "true");
                    header.AddAttribute(8, "role", "button");
                    header.AddAttribute(9, "aria-label", "Close popup");
                    // Setting reg_state to 0 inside an EventCallback triggers a re-render of this
                    // component, which drops the popup.
                    header.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { reg_state = 0; }));
                    header.CloseElement();
                    header.CloseElement();
                }));
                builder.AddAttribute(62, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddMarkupContent(0, "<p>Wallboard grid columns order set to default successful.</p>");
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders a titled card holding a list box. OpenRegion gives the helper its own sequence
        /// space starting at 0, so the same block can be emitted twice, under sequences 45 and 56.
        /// </summary>
        private void AddColumnCard(RenderTreeBuilder builder, int sequence, string title, List<string> data, IEnumerable<string> selected, Action<IEnumerable<string>> selectedChanged)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card-header card");
            builder.AddAttribute(4, "style", "color: " + _mySettings.GridTextColor + " !important; text-align: center; width:100%; font-size: 14px; background-color:" + _mySettings.GridColor);
            builder.AddContent(5, title);
            builder.CloseElement();
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "card-body");
            builder.AddAttribute(8, "style", "height:421px;overflow: auto;");
            // With null data the card body stays empty and no list box is created.
            if (data != null)
            {
                builder.OpenComponent<DxListBox<string, string>>(9);
                builder.AddComponentParameter(10, "Data", (IEnumerable<string>)data);
                builder.AddComponentParameter(11, "SelectedItems", selected);
                builder.AddComponentParameter(12, "SelectedItemsChanged", EventCallback.Factory.Create<IEnumerable<string>>(this, selectedChanged));
                builder.AddComponentParameter(13, "style", "font-size: 12px !important;height: 600px;width: 100%;");
                // The list box is keyed by the list instance. When a move assigns a new list,
                // Blazor disposes and recreates the list box instead of updating it, so it starts
                // again from the passed SelectedItems.
                builder.SetKey(data);
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders one button row in its own region. The click runs onClick through an
        /// EventCallback, which renders again once the handler returns. The move handlers return at
        /// their first await, so they request another render themselves after saving.
        /// </summary>
        private void AddToolButton(RenderTreeBuilder builder, int sequence, string title, string icon, Action onClick)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "tr");
            builder.OpenElement(1, "td");
            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "type", "button");
            builder.AddAttribute(4, "title", title);
            builder.AddAttribute(5, "style", "margin: 5px; color: " + _mySettings.GridTextColor + " !important; background-color:" + _mySettings.GridColor + "; width:37px;");
            builder.AddAttribute(6, "class", "btn btn-info");
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddMarkupContent(8, "<i class=\"oi " + icon + "\"></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}

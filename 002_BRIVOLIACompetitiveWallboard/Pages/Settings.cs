/*
 * Renders a settings page, built by hand with RenderTreeBuilder, that loads stored wallboard
 * settings into page fields, lets the user edit them through number inputs, checkboxes, radio
 * groups, a select and two DevExpress list boxes, and writes them back. OnInitializedAsync fetches
 * the department list from the data-access service, fills the culture dictionary and calls
 * BindControlValues, which copies each stored string setting into a typed field or a default.
 * Binders and radio handlers change only these page fields. Nothing reaches the settings object
 * until SaveChanges validates the fields, copies them back as strings, asks the relay service to
 * schedule work hours and may trigger a call-log recalculation. The reg_state field carries the
 * outcome into the next render, where a success or error popup is drawn.
 */
using _BRIVOLIA_Competitive_Wallboard;
using _BRIVOLIA_Competitive_Wallboard.Data;
using _BRIVOLIA_Competitive_Wallboard.Services;
using _BRIVOLIA_Competitive_Wallboard.Settings;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;
using Microsoft.Extensions.Configuration;
using PrireDor.Shared;
using Serilog;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    /// <summary>
    /// Served at /Settingsold inside MainLayout. After a successful save, SaveChanges navigates to
    /// /Settings, which is a different route from this component's own.
    /// </summary>
    [Layout(typeof(Shared.MainLayout))]
    [Route("/Settingsold")]
    public class Settings : ComponentBase
    {
        #region Components
        /// <summary>
        /// Serilog logger tagged with this class as its source context. Every catch block below
        /// logs only ex.Message, so stack traces are not recorded.
        /// </summary>
        readonly ILogger _log = Log.ForContext<Settings>();
        /// <summary>
        /// Used only by SaveChanges to navigate away after settings are written.
        /// </summary>
        [Inject]
        private NavigationManager _NavManager { get; set; } = default!;
        bool PopupVisible { get; set; }
        bool ErrPopupVisible { get; set; }
        #endregion

        /// <summary>
        /// Only SchedulerEnable is called on this service. Its boolean result decides whether a
        /// call-log recalculation may run.
        /// </summary>
        [Inject]
        private WallboardServiceLibrary _relayService { get; set; } = default!;
        /// <summary>
        /// Supplies the department list, the database existence check, the call-log recalculation
        /// and the agent custom status update used below.
        /// </summary>
        [Inject]
        private _BRIVOLIA_Competitive_Wallboard.Services.IDataAccess _dataAccess { get; set; } = default!;
        /// <summary>
        /// Settings store that holds most values as strings. BindControlValues parses them into the
        /// fields below and SaveChanges writes them back with Convert.ToString. Rendering also
        /// reads it directly for GridColor and for the saved state of some radio groups.
        /// </summary>
        [Inject]
        private _BRIVOLIA_Competitive_Wallboard.Settings.IUserSettings _mySettings { get; set; } = default!;
        /// <summary>
        /// Used once, after the first render, to call the page's dropdownElementContainerInit
        /// JavaScript function.
        /// </summary>
        [Inject]
        private IJSRuntime JsRuntime { get; set; } = default!;
        /// <summary>
        /// String settings use fixed literals such as "Shifts", "Day Calls" or "ASC". The radio
        /// handlers assign these literals, while BindControlValues and BuildRenderTree compare
        /// against them. A literal changed in one place must therefore be changed in all three.
        /// </summary>
        string WorkHourType = string.Empty; string selectedExtGroup = string.Empty;
        string SortBy = string.Empty; string SortByRange = string.Empty; string SortByAgent = string.Empty;
        string SortOrderType = string.Empty; string SortOrder = string.Empty;
        string PortalPassword = string.Empty;

        /// <summary>
        /// FontSize 15 and picture size 75 are the values kept when the stored setting is empty.
        /// MinCallDuration and GroupRefreshInterval fall back to 0 in the same case.
        /// </summary>
        int  MinCallDuration; int FontSize = 15; int PictureHeight = 75; int PictureWidth = 75;
        int GroupRefreshInterval;
        bool RememberMe;
        bool CustomStatus;
        bool internalEnable;
        bool RestrictDpEnable;
        bool ExcludePlayFile;
        DateTime StartTime; DateTime EndTime;
        /// <summary>
        /// Inline style string applied to the shift-time table. BindControlValues and
        /// RadbtnWorkHourTypeClicked switch it between two fixed strings.
        /// </summary>
        string ShowShifts = "display:none;";
        string Culture;
        /// <summary>
        /// Comma-joined list produced by SelectedItemsChanged and saved as ExtGroupsOrder.
        /// </summary>
        string SelectedExtensionGroupList;
        string errorMessage = string.Empty;
        /// <summary>
        /// Keyed by culture name. FillCultureComboBox replaces it with a sorted copy.
        /// </summary>
        private Dictionary<string, string> cultures = new Dictionary<string, string>();
        /// <summary>
        /// After OnInitializedAsync, this field and objExtGroupInfolist refer to the same list
        /// instance, with a blank first entry. Changing one list changes both.
        /// </summary>
        IEnumerable<string> objExtGroupInfo;
        IEnumerable<string> objExtGroupInfolist;
        IEnumerable<string> objExtensionGroupInfo;
        /// <summary>
        /// Current selection of the "BRIVOLIA Departments" list box. SelectedItemsChanged keeps
        /// SelectedExtensionGroupList in step with it.
        /// </summary>
        IEnumerable<string> SelectedItems { get; set; }
        bool showCheckboxes = true;
        private IEnumerable<string> selectedGroupItems;

        /// <summary>
        /// Drives the popup: 0 shows none, 1 shows the green success popup and 2 shows the red
        /// popup with errorMessage. SaveChanges sets it, and the popup's close link resets it to 0.
        /// </summary>
        int reg_state = 0;
        bool EnableProgress;
        /// <summary>
        /// Comma-joined form of SelectedGroupItems. The property setter keeps it current, and
        /// SaveChanges stores it as VisibleExtensionGroupList.
        /// </summary>
        public string filterGroupList { get; set; }

        public Settings()
        {
        }

        /// <summary>
        /// Setting this property also queues a re-render. Its value is passed to the second list
        /// box as ShowCheckboxes.
        /// </summary>
        private bool ShowCheckboxes
        {
            get { return showCheckboxes; }
            set
            {
                showCheckboxes = value;
                InvokeAsync(StateHasChanged);
            }
        }
        /// <summary>
        /// Handles selection changes from the "BRIVOLIA Departments" list box and is also called by
        /// BindControlValues with the stored order. It joins the items into
        /// SelectedExtensionGroupList; any exception is logged, leaving the previous string in
        /// place.
        /// </summary>
        void SelectedItemsChanged(IEnumerable<string> selectedItems)
        {
            try
            {
                SelectedItems = selectedItems;
                // string.Format with a single "{0}" returns the joined string unchanged. For
                // example, ["Sales","Support"] becomes "Sales,Support".
                var text = string.Format("{0}", string.Join(",", SelectedItems.ToArray()));
                // A leading comma appears when the first item is the blank entry. For example,
                // ["","Sales"] joins to ",Sales" and is trimmed to "Sales". Only one leading comma
                // is removed.
                if (text.StartsWith(","))
                {
                    text = text.Substring(1);
                }
                SelectedExtensionGroupList = text;
                // InvokeAsync schedules StateHasChanged on the renderer's synchronization context,
                // so the call also works when this method runs from an event callback.
                InvokeAsync(StateHasChanged);
            }
            catch (Exception ex)
            {
                _log.Error("Page: Settings.razor.cs; Method:SelectedItemsChanged() : " + ex.Message);
            }
        }

        /// <summary>
        /// Loads the department list first, then derives the visible-department selection, the
        /// list-box data, the culture list and finally every bound field. Any exception is logged
        /// and stops the remaining steps, so later fields keep their declared defaults.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
               
                PortalPassword = _mySettings.PortalPassword;
                // tmpExtGroupList is the same List instance as extGroupList, not a copy. The
                // Insert below therefore changes both.
                List<string> extGroupList = await _dataAccess.GetGroupsList();
                List<string> tmpExtGroupList = extGroupList;
                // Split always returns at least one element, so the intersection is always
                // computed. An empty stored value yields [""], which matches nothing because the
                // blank entry is only inserted afterwards.
                string[] strVisibleGroupList = _mySettings.VisibleExtensionGroupList.Split(',');
                if (strVisibleGroupList.Count() > 0)
                {
                    // Assigning through the property also rebuilds filterGroupList. Intersect
                    // keeps only stored names that still exist in the current department list, in
                    // stored order.
                    SelectedGroupItems = strVisibleGroupList.Intersect(extGroupList).ToList();
                }
                // The blank first entry lets the select show no department. SaveChanges rejects a
                // save while that blank entry is chosen.
                tmpExtGroupList.Insert(0, "");
                objExtGroupInfo = tmpExtGroupList;
                objExtGroupInfolist = tmpExtGroupList;

                // FillCultureComboBox runs before BindControlValues, so the culture list exists
                // before the stored Culture value is copied.
                FillCultureComboBox();
                await BindControlValues();
            }
            catch (Exception ex)
            {
                _log.Error("Page: Settings.razor.cs; Method:OnInitializedAsync() : " + ex.Message);
            }
        }
        /// <summary>
        /// Selection of the "Visible Department" list box. Its setter keeps filterGroupList as a
        /// comma-joined copy and queues a re-render.
        /// </summary>
        private IEnumerable<string> SelectedGroupItems
        {
            get { return selectedGroupItems; }
            set
            {
                selectedGroupItems = value;
                try
                {
                    // A null value makes ToArray throw. The exception is logged, while
                    // selectedGroupItems has already been set and filterGroupList keeps its
                    // previous string.
                    filterGroupList = string.Join(",", selectedGroupItems.ToArray());
                    InvokeAsync(StateHasChanged);
                }
                catch (Exception ex)
                {
                    _log.Error(string.Format("Page Name: Settings.razor.cs; Property: SelectedItems, ERROR: '{0}'", ex.Message));
                }
            }
        }
        /// <summary>
        /// Builds the culture dictionary from the cultures installed on the host. Keys are culture
        /// names and values are display labels. Its contents therefore depend on the operating
        /// system running the server.
        /// </summary>
        public void FillCultureComboBox()
        {
            try
            {
                var cultureInfos = System.Globalization.CultureInfo.GetCultures(CultureTypes.InstalledWin32Cultures);

                foreach (var cl in cultureInfos) {
                    // Skips the invariant culture by its display-name prefix, then skips any
                    // culture name already added so that duplicate keys cannot make Add throw.
                    if (!cl.DisplayName.StartsWith("Invariant Language"))
                        if (!cultures.ContainsKey(cl.TextInfo.CultureName)) {
                            // English is labelled with its display name alone. Every other culture
                            // gets its display name, three spaces and its native name, so users
                            // can recognise a language in either form.
                            cultures.Add(cl.TextInfo.CultureName, (cl.DisplayName.Trim() == "English") ? cl.DisplayName.Trim() : cl.DisplayName.Trim() + "   " + cl.NativeName.Trim());
                        }
                }

                // SortedDictionary orders the entries by key. The result is then copied into plain
                // Dictionary instances and assigned back to cultures.
                var sortedDict = new SortedDictionary<string, string>(cultures);
                var sortedCultures = new Dictionary<string, string>(sortedDict);
                cultures = sortedCultures.ToDictionary(p => p.Key, p => p.Value);
            }
            catch (Exception ex)
            {
                _log.Error("Page: Settings.razor.cs; Method:FillCultureComboBox() : " + ex.Message);
            }
        }
        /// <summary>
        /// Copies each stored string setting into its page field. Numeric and boolean values are
        /// parsed only when the stored string is non-empty, and sort settings fall back to fixed
        /// defaults. A parse failure, such as a non-numeric FontSize, throws and is logged, so
        /// every field after that point keeps its earlier value.
        /// </summary>
        public async Task BindControlValues()
        {
            try {
                // Passing the stored order through SelectedItemsChanged sets both the list-box
                // selection and SelectedExtensionGroupList, which SaveChanges later writes back.
                string[] SelectedArray = _mySettings.ExtGroupsOrder.Split(',');
                SelectedItemsChanged(SelectedArray);
                // Convert.ToInt32 accepts only integer text. A value such as "15.5" throws and
                // ends the method here.
                if (!string.IsNullOrEmpty(_mySettings.FontSize))
                    FontSize = Convert.ToInt32(_mySettings.FontSize);
                if (!string.IsNullOrEmpty(_mySettings.ExtensionGroup))
                    selectedExtGroup = _mySettings.ExtensionGroup;
                if (!string.IsNullOrEmpty(_mySettings.PictureHeight))
                    PictureHeight = Convert.ToInt32(_mySettings.PictureHeight);
                if (!string.IsNullOrEmpty(_mySettings.PictureWidth))
                    PictureWidth = Convert.ToInt32(_mySettings.PictureWidth);
                if (!string.IsNullOrEmpty(_mySettings.MinCallDuration))
                    MinCallDuration = Convert.ToInt32(_mySettings.MinCallDuration);
                if (!string.IsNullOrEmpty(_mySettings.GroupRefreshInterval))
                    GroupRefreshInterval = Convert.ToInt32(_mySettings.GroupRefreshInterval);
                if(!string.IsNullOrEmpty(_mySettings.Culture))
                    Culture = _mySettings.Culture;
                // Convert.ToBoolean accepts "True" or "False" in any case, which matches what
                // SaveChanges writes with Convert.ToString(bool).
                if (!string.IsNullOrEmpty(_mySettings.CustomStatus))
                    CustomStatus = Convert.ToBoolean(_mySettings.CustomStatus);
                if (!string.IsNullOrEmpty(_mySettings.internalEnable))
                    internalEnable = Convert.ToBoolean(_mySettings.internalEnable);
                if (!string.IsNullOrEmpty(_mySettings.RestrictDpEnable))
                    RestrictDpEnable = Convert.ToBoolean(_mySettings.RestrictDpEnable);
                if (!string.IsNullOrEmpty(_mySettings.ExcludePlayFile))
                    ExcludePlayFile = Convert.ToBoolean(_mySettings.ExcludePlayFile);

                // These defaults are the literals the radio groups compare against. With no stored
                // values, for example, "Calls", "Outbound", "Day" and "ASC" are the options shown
                // as checked.
                if (string.IsNullOrEmpty(_mySettings.SortBy))
                    SortBy = "Day Calls";
                else
                    SortBy = _mySettings.SortBy;
                if (string.IsNullOrEmpty(_mySettings.SortByRange))
                    SortByRange = "Day";
                else
                    SortByRange = _mySettings.SortByRange;
                if (string.IsNullOrEmpty(_mySettings.SortByAgent))
                    SortByAgent = "Agent Name";
                else
                    SortByAgent = _mySettings.SortByAgent;
                if (string.IsNullOrEmpty(_mySettings.SortOrder))
                    SortOrder = "Outbound";
                else
                    SortOrder = _mySettings.SortOrder;
                if (string.IsNullOrEmpty(_mySettings.SortOrderType))
                    SortOrderType = "ASC";
                else
                    SortOrderType = _mySettings.SortOrderType;

                // Any stored value other than "Shifts", including an empty one, becomes "Regular".
                if (_mySettings.WorkHourType == "Shifts")
                    WorkHourType = _mySettings.WorkHourType;
                else
                    WorkHourType = "Regular";
                // Shift times are parsed only in Shifts mode. Otherwise StartTime and EndTime stay
                // at their default DateTime values.
                if (WorkHourType == "Shifts")
                {
                    ShowShifts = "Disable:block;";
                    // Convert.ToDateTime returns DateTime.MinValue for a null string and throws on
                    // unparseable text. Only the time of day is shown, because the inputs format
                    // the value as HH:mm:ss.
                    StartTime = Convert.ToDateTime(_mySettings.CallCountStartTime);
                    EndTime = Convert.ToDateTime(_mySettings.CallCountEndTime);
                }
            } catch (Exception ex)
            {
                _log.Error("Page: Settings.razor.cs; Method:BindControlValues() : " + ex.Message);
            }
        }
        /// <summary>
        /// Validates the page fields, copies them into _mySettings, updates the scheduler and may
        /// recalculate call data. It then navigates to /Settings and shows the success popup. Each
        /// failed validation sets errorMessage and reg_state = 2 and returns before anything is
        /// written, so _mySettings stays unchanged.
        /// </summary>
        public async Task SaveChanges()
        {
            try
            {
                //Validations
                if(FontSize == 0)
                {
                    // This message is shown whenever FontSize is exactly 0.
                    errorMessage = "Font size value must be greater than 10 pixels.";
                    reg_state = 2;
                    return;
                }
                // The blank first option of the department select leaves this field empty, so a
                // department must be chosen before saving.
                if (string.IsNullOrEmpty(selectedExtGroup))
                {
                    errorMessage = "Please Select Extension Group Name.";
                    reg_state = 2;
                    return;
                }
                // Compares full DateTime values, so the end must be strictly later than the start.
                // Equal times, for example 09:00 and 09:00, are rejected.
                if(WorkHourType == "Shifts")
                    if(EndTime <= StartTime)
                    {
                        errorMessage = " Shift Start time should not be greater than End time.";
                        reg_state = 2;
                        return;
                    }
                // Custom status is saved only when the data-access layer reports that its database
                // exists. Otherwise the save stops with an error.
                if (Convert.ToBoolean(CustomStatus))
                {
                    var existDb = _dataAccess.CheckDatabaseExists();
                    if (_mySettings.Mydebug)
                        _log.Information("Page: Settings.razor.cs; Method:SaveChanges() existDb: " + existDb.ToString());
                    if (!existDb)
                    {
                        errorMessage = "BRIVOLIA Competitive Wallboard and BRIVOLIA Custom Presence Status database should be installed in same machine to integrate this feature.";
                        reg_state = 2;
                        return;
                    }
                   
                }
                // From here on every page value is written to _mySettings. Booleans become "True"
                // or "False" and integers become decimal text, which BindControlValues parses back
                // on the next load.
                _mySettings.CustomStatus = Convert.ToString(CustomStatus);
                _mySettings.internalEnable = Convert.ToString(internalEnable);
                _mySettings.ExcludePlayFile = Convert.ToString(ExcludePlayFile);
                _mySettings.RestrictDpEnable = Convert.ToString(RestrictDpEnable);
                _mySettings.VisibleExtensionGroupList = filterGroupList;
                _mySettings.ExtensionGroup = Convert.ToString(selectedExtGroup);
                _mySettings.ExtGroupsOrder = SelectedExtensionGroupList;
                _mySettings.GroupRefreshInterval = Convert.ToString(GroupRefreshInterval);
                _mySettings.PictureHeight = Convert.ToString(PictureHeight);
                _mySettings.PictureWidth = Convert.ToString(PictureWidth);
                _mySettings.FontSize = Convert.ToString(FontSize);
                _mySettings.SortBy = Convert.ToString(SortBy);
                _mySettings.SortOrder = Convert.ToString(SortOrder);
                _mySettings.SortByRange = Convert.ToString(SortByRange);
                _mySettings.SortByAgent = Convert.ToString(SortByAgent);
                _mySettings.SortOrderType = Convert.ToString(SortOrderType);
                // The query-string department name is cleared on every save.
                _mySettings.QueueryStringExtGroupName = string.Empty;
                _mySettings.PortalPassword = PortalPassword;
                PopupVisible = true;
                var reload = false;
                // reload is set only when the duration differs from the stored text. For example,
                // a stored "0" and a field value of 5 sets reload to true, while both branches
                // store the same string.
                if (_mySettings.MinCallDuration != Convert.ToString(MinCallDuration))
                {
                   _mySettings.MinCallDuration = Convert.ToString(MinCallDuration);
                    reload = true;
                }
                else
                    _mySettings.MinCallDuration = Convert.ToString(MinCallDuration);
                // The scheduler receives the work-hour type and both times even in Regular mode.
                // Call data is recalculated only when this call returns false and the minimum
                // duration has changed.
                var wh = await _relayService.SchedulerEnable(WorkHourType, StartTime, EndTime);
                if (!wh)
                {
                    if (reload)
                    {
                        // Recalculates call-log data for the department just saved, and completes
                        // before the page navigates away.
                        var agentcnt = await _dataAccess.ReCalculateCallLogData(_mySettings.ExtensionGroup);
                    }
                }
                // Client-side navigation without a forced reload that adds a new history entry.
                _NavManager.NavigateTo("/Settings", false, false);
                // Reads the value written above, so custom status is updated only when the saved
                // flag parses as true.
                if (!string.IsNullOrEmpty(_mySettings.CustomStatus) && Convert.ToBoolean(_mySettings.CustomStatus))
                {
                    if (_mySettings.Mydebug)
                        _log.Information("Page: Settings.razor.cs; Method:SaveChanges() : " + _mySettings.CustomStatus);
                    _dataAccess.UpdateAgentCustomStatus();
                }
                // Marks the save as successful, waits one second and then queues a re-render so
                // the green popup appears.
                EnableProgress = false;
                reg_state = 1;
                await Task.Delay(1000);
                InvokeAsync(StateHasChanged);
            }
            catch (Exception ex)
            {
                _log.Error("Page: Settings.razor.cs; Method:SaveChanges() : " + ex.Message);
            }
        }
        /// <summary>
        /// Builds the page as a two-column table, with the General Settings card at 39% width, a 1%
        /// spacer and the Instructions card at 60%, followed by an optional alert popup. Sequence
        /// numbers are fixed literals so the diffing algorithm can match elements between renders.
        /// Helper methods wrap their output in regions, so their internal numbering starting at 0
        /// does not collide with the numbers here.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.AddMarkupContent(0, "<style type=\"text/css\">\r\n" +
                "    .hiding { display: block; }\r\n" +
                "    .dx-blazor-checkbox { float: left !important; }\r\n" +
                "    .navbar-expand-sm { height: 20% !important; }\r\n" +
                "    html, body { font-family: 'Source Sans Pro', 'Helvetica Neue', Helvetica, Arial, sans-serif !important; }\r\n" +
                "    .container { position: relative; }\r\n" +
                "    .popup { background-color: green !important; color: white !important; }\r\n" +
                "</style>\r\n");
            __builder.OpenElement(1, "body");
            __builder.AddMarkupContent(2, "<style type=\"text/css\">\r\n" +
                "    table { width: 100%; border-collapse: collapse; }\r\n" +
                "    td { padding: 8px; vertical-align: top; }\r\n" +
                "</style>\r\n");
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "row");
            __builder.OpenElement(5, "div");
            __builder.AddAttribute(6, "class", "col-sm-12");
            __builder.OpenElement(7, "table");
            __builder.AddAttribute(8, "style", "width:100%");
            __builder.OpenElement(9, "tr");
            __builder.OpenElement(10, "td");
            __builder.AddAttribute(11, "style", "width:39%");
            __builder.OpenElement(12, "div");
            __builder.AddAttribute(13, "class", "card");
            __builder.OpenElement(14, "div");
            __builder.AddAttribute(15, "class", "card-header card");
            // The header colour comes from the stored GridColor setting and is concatenated
            // directly into the style attribute.
            __builder.AddAttribute(16, "style", "color:white;text-align: center; font-size: 20px; background-color:" + _mySettings.GridColor);
            __builder.AddContent(17, "General Settings");
            __builder.CloseElement();
            __builder.OpenElement(19, "div");
            __builder.AddAttribute(20, "class", "card-body");
            __builder.AddAttribute(21, "style", "height:100%;");
            __builder.OpenElement(22, "div");
            __builder.AddAttribute(23, "class", "table-responsive-sm");
            __builder.OpenElement(24, "table");
            __builder.AddAttribute(25, "style", "width:100%; align-content:center; ");

            __builder.OpenElement(26, "tr");
            __builder.OpenElement(27, "td");
            __builder.AddAttribute(28, "colspan", "2");
            __builder.AddAttribute(29, "style", " width:300px; font-size:14px; ");
            __builder.AddMarkupContent(30, "Font Size for the Monitor grid:&nbsp;&nbsp;\r\n");
            // The page field is passed in for display and the lambda writes back the parsed value.
            // The browser's min and max of 10 and 99 are enforced only by the input element.
            RenderNumberInput(__builder, 31, "FontSize", "10", "99", FontSize, value => FontSize = value);
            __builder.CloseElement();
            __builder.CloseElement();

            __builder.OpenElement(41, "tr");
            __builder.OpenElement(42, "td");
            __builder.AddAttribute(43, "colspan", "2");
            __builder.AddAttribute(44, "style", " font-size:14px;padding: 10px 0px 0px 34px;");
            __builder.AddMarkupContent(45, "Picture height in pixels:&nbsp;&nbsp;\r\n");
            RenderNumberInput(__builder, 46, "PictureHeight", "20", "300", PictureHeight, value => PictureHeight = value);
            __builder.CloseElement();
            __builder.CloseElement();

            __builder.OpenElement(56, "tr");
            __builder.OpenElement(57, "td");
            __builder.AddAttribute(58, "colspan", "2");
            __builder.AddAttribute(59, "style", " font-size:14px;padding: 10px 0px 0px 37px;");
            __builder.AddMarkupContent(60, "Picture width in pixels:&nbsp;&nbsp;\r\n");
            RenderNumberInput(__builder, 61, "PictureWidth", "20", "300", PictureWidth, value => PictureWidth = value);
            __builder.CloseElement();
            __builder.CloseElement();

            // Each row is a separate region, so the sequence starts (71, 84, 97, …) only need to
            // differ from one another.
            RenderCheckBoxRow(__builder, 71, "Login Remember Me:", "RememberMe", "RememberMe", RememberMe, value => RememberMe = value);
            RenderCheckBoxRow(__builder, 84, "Custom Status:", "CustomStatus", "CustomStatus", CustomStatus, value => CustomStatus = value);
            RenderCheckBoxRow(__builder, 97, "Internal Calls:", "RememberMe", "RememberMe", internalEnable, value => internalEnable = value);
            RenderCheckBoxRow(__builder, 110, "Exclude Play File:", "RememberMe", "ExcludePlayFile", ExcludePlayFile, value => ExcludePlayFile = value);
            RenderCheckBoxRow(__builder, 123, "Restrict Departments:", "RememberMe", "RememberMe", RestrictDpEnable, value => RestrictDpEnable = value);

            __builder.OpenElement(136, "tr");
            __builder.AddMarkupContent(137, "<td style=\"text-align:right; font-size:14px; \">Web Portal Password:</td>");
            __builder.OpenElement(138, "td");
            __builder.AddAttribute(139, "style", "align-content:center; padding-top:10px;");
            // This radio group reflects the saved PortalPassword setting, not the page field that
            // RadbtnLoginTypeClicked changes. Any value other than "VMPIN" checks the Web Client
            // Password option.
            bool voiceMailPin = _mySettings.PortalPassword == "VMPIN";
            RenderRadio(__builder, 140, "1", "rdLoginType", "VPIN", voiceMailPin, () => RadbtnLoginTypeClicked(1), "<label for=\"1\">Voice Mail PIN&nbsp;&nbsp;</label>");
            RenderRadio(__builder, 149, "2", "rdLoginType", "WCPassword", !voiceMailPin, () => RadbtnLoginTypeClicked(2), "<label for=\"2\">Web Client Password&nbsp;&nbsp;</label>");
            __builder.CloseElement();
            __builder.CloseElement();

            __builder.OpenElement(175, "tr");
            __builder.AddMarkupContent(176, "<td style=\"text-align:right; font-size:14px; \">Department Names:&nbsp;&nbsp;</td>");
            __builder.OpenElement(177, "td");
            __builder.OpenElement(178, "div");
            __builder.AddAttribute(179, "class", "form-group");
            __builder.AddAttribute(180, "style", "width: 300px;padding-top:10px;");
            __builder.OpenElement(181, "select");
            __builder.AddAttribute(182, "class", "form-control");
            __builder.AddAttribute(183, "bind", "");
            // The select reports its value through OnSelectExtGroup on change, and each option is
            // marked selected when it equals selectedExtGroup.
            __builder.AddAttribute(184, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnSelectExtGroup));
            // Blazor may render before OnInitializedAsync finishes its first await, when
            // objExtGroupInfo is still null. The empty fallback lets that first render succeed.
            foreach (string group in objExtGroupInfo ?? Enumerable.Empty<string>())
            {
                __builder.OpenElement(185, "option");
                __builder.AddAttribute(186, "value", group);
                __builder.AddAttribute(187, "selected", selectedExtGroup == group);
                __builder.AddContent(188, group);
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();

            __builder.OpenElement(193, "tr");
            __builder.AddMarkupContent(194, "<td style=\"text-align:right; font-size:14px; \">Minimum call duration:&nbsp;&nbsp;</td>");
            __builder.OpenElement(195, "td");
            __builder.AddAttribute(196, "style", "padding-top: 2px;");
            // No max is passed, so the helper omits the max attribute and only min = 0 applies.
            RenderNumberInput(__builder, 197, "MinCallDuration", "0", null, MinCallDuration, value => MinCallDuration = value);
            __builder.CloseElement();
            __builder.CloseElement();

            __builder.OpenElement(206, "tr");
            __builder.AddMarkupContent(207, "<td style=\"text-align:right; font-size:14px; \">Work hours type:&nbsp;&nbsp;</td>");
            __builder.OpenElement(208, "td");
            __builder.AddAttribute(209, "style", "align-content:center; padding-top:10px;");
            // The radio state follows the saved WorkHourType, while the shift table below follows
            // the page field. Clicking Shifts therefore shows the time inputs at once.
            bool savedShifts = _mySettings.WorkHourType == "Shifts";
            RenderRadio(__builder, 210, "1", "rdHrkHrType", "Regular", !savedShifts, () => RadbtnWorkHourTypeClicked(1), "<label for=\"1\">Regular&nbsp;&nbsp;</label>");
            RenderRadio(__builder, 218, "2", "rdHrkHrType", "Shifts", savedShifts, () => RadbtnWorkHourTypeClicked(2), "<label for=\"2\">Shifts</label>");
            __builder.CloseElement();
            __builder.CloseElement();

            __builder.OpenElement(245, "tr");
            __builder.OpenElement(246, "td");
            __builder.AddAttribute(247, "colspan", "2");
            // The shift-time inputs exist in the markup only in Shifts mode. The surrounding row
            // and cell are always emitted so the element structure stays constant.
            if (WorkHourType == "Shifts")
            {
                __builder.OpenElement(248, "table");
                __builder.AddAttribute(249, "width", "100%");
                __builder.AddAttribute(250, "id", "tblShifts");
                __builder.AddAttribute(251, "style", ShowShifts);
                __builder.OpenElement(252, "tr");
                __builder.AddMarkupContent(253, "<td style=\"text-align:right; font-size:14px; \">Shift Start Time:&nbsp;&nbsp;</td>");
                __builder.OpenElement(254, "td");
                __builder.AddAttribute(255, "style", "align-content:center; padding-top:10px;");
                __builder.OpenElement(256, "input");
                __builder.AddAttribute(257, "type", "time");
                __builder.AddAttribute(258, "name", "shftstart");
                __builder.AddAttribute(259, "min", "00:00");
                __builder.AddAttribute(260, "max", "23:59");
                // Both time inputs are formatted and parsed with the invariant HH:mm:ss pattern,
                // so the browser value and the DateTime field round-trip without culture
                // differences.
                __builder.AddAttribute(261, "value", BindConverter.FormatValue(StartTime, "HH:mm:ss", CultureInfo.InvariantCulture));
                __builder.AddAttribute(262, "onchange", EventCallback.Factory.CreateBinder(this, (DateTime value) => StartTime = value, StartTime, "HH:mm:ss", CultureInfo.InvariantCulture));
                __builder.SetUpdatesAttributeName("value");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.OpenElement(264, "tr");
                __builder.AddMarkupContent(265, "<td style=\"text-align:right; font-size:14px; \">Shift End Time:&nbsp;&nbsp;</td>");
                __builder.OpenElement(266, "td");
                __builder.AddAttribute(267, "style", "align-content:center; padding-top:10px;");
                __builder.OpenElement(268, "input");
                __builder.AddAttribute(269, "type", "time");
                __builder.AddAttribute(270, "name", "shftend");
                __builder.AddAttribute(271, "value", BindConverter.FormatValue(EndTime, "HH:mm:ss", CultureInfo.InvariantCulture));
                __builder.AddAttribute(272, "onchange", EventCallback.Factory.CreateBinder(this, (DateTime value) => EndTime = value, EndTime, "HH:mm:ss", CultureInfo.InvariantCulture));
                __builder.SetUpdatesAttributeName("value");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();

            __builder.OpenElement(274, "tr");
            __builder.AddMarkupContent(275, "<td style=\"text-align:right; font-size:14px; \">Sort By:&nbsp;&nbsp;</td>");
            __builder.OpenElement(276, "td");
            __builder.AddAttribute(277, "style", "align-content:center; padding-top:10px;");
            // The Agent option is checked whenever SortBy is neither "Day Calls" nor "Talk Time",
            // which covers "Agent" and any unexpected stored text.
            bool byDayCalls = SortBy == "Day Calls";
            bool byTalkTime = SortBy == "Talk Time";
            RenderRadio(__builder, 278, "1", "rdrDayCalls", "Day Calls", byDayCalls, () => RadbtnSortByClicked(1), "<label for=\"1\">Calls&nbsp;&nbsp;</label>");
            RenderRadio(__builder, 287, "2", "rdrDayCalls", "Talk Time", byTalkTime, () => RadbtnSortByClicked(2), "<label for=\"2\">Talk Time &nbsp;&nbsp;</label>");
            RenderRadio(__builder, 295, "3", "rdrDayCalls", "Agent", !byDayCalls && !byTalkTime, () => RadbtnSortByClicked(3), "<label for=\"3\">Agent</label>");
            __builder.CloseElement();
            __builder.CloseElement();

            // Call and talk-time sorting show an inbound/outbound order row, and only call sorting
            // adds the Day/Week/Month range row. Agent sorting instead shows a choice between
            // agent name and extension.
            if (byTalkTime || byDayCalls)
            {
                __builder.OpenElement(353, "tr");
                __builder.AddMarkupContent(354, "<td style=\"text-align:right; font-size:14px; \">Sort Order:&nbsp;&nbsp;</td>");
                __builder.OpenElement(355, "td");
                __builder.AddAttribute(356, "style", "align-content:center; padding-top:10px;");
                bool outbound = SortOrder == "Outbound";
                RenderRadio(__builder, 357, "1", "rdrSortOrder", "Outbound", outbound, () => RadbtnSortOrderClicked(1), "<label for=\"1\">Outbound</label>");
                RenderRadio(__builder, 366, "2", "rdrSortOrder", "Inbound", !outbound, () => RadbtnSortOrderClicked(2), "<label for=\"2\">Inbound</label>");
                __builder.CloseElement();
                __builder.CloseElement();
                if (byDayCalls)
                {
                    __builder.OpenElement(391, "tr");
                    __builder.AddMarkupContent(392, "<td style=\"text-align:right; font-size:14px; \">Sort By Range:&nbsp;&nbsp;</td>");
                    __builder.OpenElement(393, "td");
                    __builder.AddAttribute(394, "style", "align-content:center; padding-top:10px;");
                    // The range radios are drawn only for the three known values. Any other stored
                    // range leaves this row empty.
                    if (SortByRange == "Day" || SortByRange == "Week" || SortByRange == "Month")
                    {
                        RenderRadio(__builder, 395, "1", "rdrSortByRange", "Day", SortByRange == "Day", () => RadbtnSortByPreferenceClicked(1), "<label for=\"1\">Day&nbsp;&nbsp;</label>");
                        RenderRadio(__builder, 404, "2", "rdrSortByRange", "Week", SortByRange == "Week", () => RadbtnSortByPreferenceClicked(2), "<label for=\"2\">Week&nbsp;&nbsp;</label>");
                        RenderRadio(__builder, 412, "3", "rdrSortByRange", "Month", SortByRange == "Month", () => RadbtnSortByPreferenceClicked(3), "<label for=\"3\">Month</label>");
                    }
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
            }
            else
            {
                __builder.OpenElement(469, "tr");
                __builder.AddMarkupContent(470, "<td style=\"text-align:right; font-size:14px; \">Sort Order:&nbsp;&nbsp;</td>");
                __builder.OpenElement(471, "td");
                __builder.AddAttribute(472, "style", "align-content:center; padding-top:10px;");
                bool byAgentName = SortByAgent == "Agent Name";
                RenderRadio(__builder, 473, "1", "rdrSortByAgent", "AgentName", byAgentName, () => RadbtnSortOrderAgentClicked(1), "<label for=\"1\">Agent Name</label>");
                RenderRadio(__builder, 482, "2", "rdrSortByAgent", "Extension", !byAgentName, () => RadbtnSortOrderAgentClicked(2), "<label for=\"2\">Extension</label>");
                __builder.CloseElement();
                __builder.CloseElement();
            }

            __builder.OpenElement(507, "tr");
            __builder.AddMarkupContent(508, "<td style=\"text-align:right; font-size:14px; \">Sort Order Type:&nbsp;&nbsp;</td>");
            __builder.OpenElement(509, "td");
            __builder.AddAttribute(510, "style", "align-content:center; padding-top:10px;");
            // "ASC" checks the first option and every other value checks DESC. The title text is
            // passed only for these two radios.
            bool ascending = SortOrderType == "ASC";
            RenderRadio(__builder, 511, "1", "rdrSortOrderType", "Outbound", ascending, () => RadbtnSortOrderTypeClicked(1), "<label for=\"1\">ASC &nbsp;</label>", "Ascending Order");
            RenderRadio(__builder, 521, "2", "rdrSortOrderType", "Inbound", !ascending, () => RadbtnSortOrderTypeClicked(2), "<label for=\"2\">DESC</label>", "Descending Order");
            __builder.CloseElement();
            __builder.CloseElement();

            __builder.OpenElement(550, "tr");
            __builder.AddMarkupContent(551, "<td style=\"text-align:right; font-size:14px; \"> Visible Department:&nbsp;&nbsp;</td>");
            __builder.OpenElement(552, "td");
            __builder.OpenElement(553, "div");
            __builder.AddAttribute(554, "class", "dropdown");
            __builder.AddAttribute(555, "style", "width:300px;font-size:10px;");
            __builder.OpenElement(556, "div");
            __builder.AddAttribute(557, "class", "input-group flex-nowrap");
            __builder.AddAttribute(558, "id", "dropdownMenuButton");
            __builder.AddAttribute(559, "data-toggle", "dropdown");
            __builder.AddAttribute(560, "aria-haspopup", "true");
            __builder.AddAttribute(561, "aria-expanded", "false");
            // A read-only text box plus a toggle button act as the dropdown trigger. The list box
            // below sits in the dropdown menu container.
            __builder.OpenComponent<DxTextBox>(562);
            __builder.AddComponentParameter(563, "ReadOnly", true);
            __builder.CloseComponent();
            __builder.AddMarkupContent(565, "<div class=\"input-group-append\"><button class=\"btn btn-secondary dropdown-toggle my-0\" style=\"margin-left:-2px;height: 29px;\" type=\"button\"></button></div>");
            __builder.CloseElement();
            __builder.OpenElement(567, "div");
            __builder.AddAttribute(568, "class", "dropdown-menu border-0 my-0 py-0");
            __builder.AddAttribute(569, "aria-labelledby", "dropdownMenuButton");
            // Multi-select list over the same list instance as the department select, including
            // its blank entry. Each change goes through the SelectedGroupItems setter, which
            // rebuilds filterGroupList.
            __builder.OpenComponent<DxListBox<string, string>>(570);
            __builder.AddComponentParameter(571, "Data", objExtGroupInfo);
            __builder.AddComponentParameter(572, "ShowCheckboxes", true);
            __builder.AddComponentParameter(573, "SelectionMode", ListBoxSelectionMode.Multiple);
            __builder.AddComponentParameter(574, "CssClass", "MyListBox");
            __builder.AddComponentParameter(575, "style", "height: 280px;overflow-y: auto");
            __builder.AddComponentParameter(576, "SelectedItems", SelectedGroupItems);
            __builder.AddComponentParameter(577, "SelectedItemsChanged", EventCallback.Factory.Create<IEnumerable<string>>(this, (IEnumerable<string> value) => SelectedGroupItems = value));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();

            __builder.OpenElement(579, "tr");
            __builder.AddMarkupContent(580, "<td style=\"text-align:right; font-size:14px; \">BRIVOLIA Departments:&nbsp;&nbsp;</td>");
            __builder.OpenElement(581, "td");
            // Selection changes call SelectedItemsChanged, which rebuilds
            // SelectedExtensionGroupList.
            __builder.OpenComponent<DxListBox<string, string>>(582);
            __builder.AddComponentParameter(583, "Data", objExtGroupInfolist);
            __builder.AddComponentParameter(584, "ShowCheckboxes", ShowCheckboxes);
            __builder.AddComponentParameter(585, "SelectionMode", ListBoxSelectionMode.Multiple);
            __builder.AddComponentParameter(586, "SelectedItems", SelectedItems);
            __builder.AddComponentParameter(587, "SelectedItemsChanged", EventCallback.Factory.Create<IEnumerable<string>>(this, SelectedItemsChanged));
            __builder.AddComponentParameter(588, "CssClass", "MyListBox");
            __builder.AddComponentParameter(589, "style", "font-size: 14px !important;height: 100px; width:300px; overflow-y: auto;");
            // Keying on the list reference makes Blazor treat a different list instance as a new
            // component instead of updating the existing one.
            __builder.SetKey(objExtGroupInfolist);
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();

            __builder.OpenElement(591, "tr");
            __builder.AddMarkupContent(592, "<td style=\"text-align:right; font-size:14px; padding-top: 15px;\">Department Refresh Interval:&nbsp;&nbsp;</td>");
            __builder.OpenElement(593, "td");
            __builder.AddAttribute(594, "style", "padding-top: 15px;");
            // As with the call duration input, only a minimum of 0 is applied.
            RenderNumberInput(__builder, 595, "GroupRefreshInterval", "0", null, GroupRefreshInterval, value => GroupRefreshInterval = value);
            __builder.CloseElement();
            __builder.CloseElement();

            __builder.OpenElement(604, "tr");
            __builder.OpenElement(605, "td");
            __builder.AddAttribute(606, "style", "text-align:center");
            __builder.AddAttribute(607, "colspan", "2");
            __builder.OpenElement(608, "input");
            __builder.AddAttribute(609, "type", "button");
            __builder.AddAttribute(610, "style", "color:white; background-color:" + _mySettings.GridColor + " !important");
            __builder.AddAttribute(611, "value", "Save");
            // SaveChanges runs on click. Its async work, including the one-second delay, runs
            // inside this event callback.
            __builder.AddAttribute(612, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveChanges));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();

            // Closes the inner table, the card body, the card, the left cell and the outer table
            // row's first column.
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();

            // Narrow empty cell that separates the two cards.
            __builder.AddMarkupContent(613, "<td style=\"width:1%;\"></td>");
            __builder.OpenElement(614, "td");
            __builder.AddAttribute(615, "style", "width:60%");
            __builder.OpenElement(616, "div");
            __builder.AddAttribute(617, "class", "card");
            __builder.OpenElement(618, "div");
            __builder.AddAttribute(619, "class", "card-header card");
            __builder.AddAttribute(620, "style", "color:white; text-align: center; font-size: 20px;background-color:" + _mySettings.GridColor);
            __builder.AddContent(621, "Instructions");
            __builder.CloseElement();
            // Static help text. Because it is one markup block, the diff treats it as a single
            // unit.
            __builder.AddMarkupContent(623, "<div class=\"card-body\" style=\"height:910px;overflow: auto;\"><div class=\"table-responsive-sm\"><table style=\"width:100%; align-content:center; \"><tr><td style=\"text-align: left;\">" +
                "<b>Font Size:</b><br>\r\n&emsp;&emsp;To specify an exact font size for your wallboard screen, enter the size value in the Font Size field or use the arrows to adjust the value.<br>\r\n<br>\r\n" +
                "<b>Picture Height and Width:</b><br>\r\n&emsp;&emsp;To specify an exact height and width for the image on your wallboard screen, enter the pixel value in the Picture Height and Width fields or use the arrows to adjust the value.<br>\r\n<br>\r\n" +
                "<b>Extension Department:</b><br>\r\n&emsp;&emsp;To display the agents of a specific extension Department on your wallboard screen, select the appropriate Department name from the Extension Department Name dropdown.<br>\r\n<br>\r\n" +
                "<b>Minimum call duration:</b><br>\r\n&emsp;&emsp;To specify the minimum time limit (in seconds) for an outbound/inbound calls to make it eligible for call count once it exceeds the set time, enter the call duration value in the Minimum Call Duration field.<br>\r\n<br>\r\n" +
                "<b>Work hours type:</b><br>\r\n&emsp;&emsp;<b>Regular:</b> To specify day shift (12:00 AM to 11:59 PM), select Regular option.<br>\r\n" +
                "&emsp;&emsp;<b>Shifts:</b> To specify customized shift timing, select Shifts option and then specify the Shift start time and Shift end time by using the up and down arrows.<br>\r\n<br>\r\n" +
                "<b>Sort By:</b><br>\r\n&emsp;&emsp;<b>Calls:</b> To sort the Agents in descending order of their ‘Day Inbound/ Outbound Call Count’, based on Sort Order setting, select Calls option.<br>\r\n" +
                "&emsp;&emsp;<b>Talk Time:</b> To sort the Agents in descending order of their ‘Total Inbound/ Outbound Calls Talk Time’, based on Sort Order setting, select Talk Time option.<br>\r\n<br>\r\n" +
                "<b>Sort Order:</b><br>\r\n&emsp;&emsp;<b>Inbound:</b> To sort the Agents in descending order of their ‘Day Inbound Call Count’, select Inbound option.<br>\r\n" +
                "&emsp;&emsp;<b>Outbound:</b> To sort the Agents in descending order of their ‘Day Outbound Call Count’, select Outbound option.<br>\r\n<br>\r\n" +
                "<b>BRIVOLIA Extension Departments:</b> <br>\r\n&emsp;&emsp;Select all the desired extension Departments that you want to include in the loop.<br>\r\n<br>\r\n" +
                "<b>Department Refresh Interval:</b> <br>\r\n&emsp;&emsp;Enter the time so that the selected extension Departments will display data one after the other for the specified number of seconds in the Wallboard screen.<br>\r\n<br>\r\n" +
                "<b>Visible Extension Department :</b> <br>\r\n&emsp;&emsp;Select desired Department(s) which you want to display in Wallboard Drop Down Box.<br></td></tr></table></div></div>");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();

            // Only one popup is rendered at a time. Closing it sets reg_state to 0, which removes
            // it on the next render.
            if (reg_state == 1)
            {
                RenderAlertPopup(__builder, 624, "green",
                    "background-color: green !important; font-size: 15px; padding: 5px 0 5px 10px; border: 0;",
                    body => body.AddMarkupContent(0, "<p>\r\n    Settings updated successfully.\r\n</p>"));
            }
            else if (reg_state == 2)
            {
                // The error popup's body is rendered from errorMessage as text content, not
                // markup.
                RenderAlertPopup(__builder, 641, "red",
                    "color: black !important; background-color: red !important; font-size: 15px; padding: 5px 0 5px 10px; border: 0;",
                    body =>
                    {
                        body.OpenElement(0, "p");
                        body.AddContent(1, errorMessage);
                        body.CloseElement();
                    });
            }
            __builder.CloseElement();
        }
        /// <summary>
        /// Emits one number input inside its own region. The max attribute is added only when max
        /// is non-null, and the binder parses the entered text with the invariant culture before
        /// calling setter. Input that does not parse leaves the field unchanged.
        /// </summary>
        private void RenderNumberInput(RenderTreeBuilder builder, int sequence, string id, string min, string max, int value, Action<int> setter)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "input");
            builder.AddAttribute(1, "type", "number");
            builder.AddAttribute(2, "id", id);
            builder.AddAttribute(3, "name", id);
            builder.AddAttribute(4, "min", min);
            if (max != null)
                builder.AddAttribute(5, "max", max);
            builder.AddAttribute(6, "style", "max-width: 50px; max-height: 26px;");
            builder.AddAttribute(7, "value", BindConverter.FormatValue(value, CultureInfo.InvariantCulture));
            builder.AddAttribute(8, "onchange", EventCallback.Factory.CreateBinder(this, setter, value, CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseRegion();
        }
        /// <summary>
        /// Emits a full table row holding a label cell and a checkbox bound through setter. The
        /// label text is inserted as raw markup, so it must already be valid HTML.
        /// </summary>
        private void RenderCheckBoxRow(RenderTreeBuilder builder, int sequence, string label, string id, string name, bool value, Action<bool> setter)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "tr");
            builder.AddMarkupContent(1, "<td style=\"text-align:right; font-size:14px;padding-top:15px;\">" + label + "&nbsp;&nbsp;</td>");
            builder.OpenElement(2, "td");
            builder.AddAttribute(3, "style", "padding-top: 15px;");
            builder.OpenElement(4, "input");
            builder.AddAttribute(5, "type", "checkbox");
            builder.AddAttribute(6, "id", id);
            builder.AddAttribute(7, "name", name);
            builder.AddAttribute(8, "min", "20");
            builder.AddAttribute(9, "max", "300");
            builder.AddAttribute(10, "checked", BindConverter.FormatValue(value));
            builder.AddAttribute(11, "onchange", EventCallback.Factory.CreateBinder(this, setter, value));
            builder.SetUpdatesAttributeName("checked");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }
        /// <summary>
        /// Emits a radio input followed by its label markup. The id becomes name + id, for example
        /// "rdLoginType1", and the label's for attribute is rewritten with the same prefix. This
        /// makes the repeated "1" and "2" ids unique across groups.
        /// </summary>
        private void RenderRadio(RenderTreeBuilder builder, int sequence, string id, string name, string value, bool isChecked, Action onClick, string labelMarkup, string title = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "input");
            builder.AddAttribute(1, "type", "radio");
            builder.AddAttribute(2, "id", name + id);
            builder.AddAttribute(3, "name", name);
            if (title != null)
                builder.AddAttribute(4, "title", title);
            builder.AddAttribute(5, "checked", isChecked);
            builder.AddAttribute(6, "value", value);
            // The click handler only changes the page field. The checked attribute is recomputed
            // from isChecked on the next render.
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.CloseElement();
            builder.AddMarkupContent(8, labelMarkup.Replace("<label for=\"", "<label for=\"" + name));
            builder.CloseRegion();
        }
        /// <summary>
        /// Wraps a DevExpress popup with a coloured header, an info icon and a close link. The
        /// caller supplies the body fragment. The close link sets reg_state to 0, which removes the
        /// popup on the next render.
        /// </summary>
        private void RenderAlertPopup(RenderTreeBuilder builder, int sequence, string headerColor, string iconStyle, RenderFragment body)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.OpenComponent<DxPopup>(1);
            builder.AddComponentParameter(2, "Id", "popupAlert");
            builder.AddComponentParameter(3, "HeaderTemplate", (RenderFragment<IPopupElementInfo>)(context => header =>
            {
                header.OpenElement(0, "div");
                header.AddAttribute(1, "class", "custom-header modal-header");
                header.AddAttribute(2, "style", "background: " + headerColor + "; color: white; ");
                header.AddMarkupContent(3, "<span class=\"oi oi-info circle\" style=\"" + iconStyle + "\"></span>\r\n    &nbsp;&nbsp;&nbsp;Settings\r\n    ");
                header.OpenElement(4, "a");
                header.AddAttribute(5, "class", "close-button oi oi-x text-white");
                header.AddAttribute(6, "href", "javascript:;");
                header.AddAttribute(7, "aria-hidden", "true");
                header.AddAttribute(8, "role", "button");
                header.AddAttribute(9, "aria-label", "Close popup");
                header.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => reg_state = 0));
                header.CloseElement();
                header.CloseElement();
            }));
            builder.AddComponentParameter(4, "ChildContent", body);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }
        /// <summary>
        /// Calls the dropdownElementContainerInit JavaScript function once, after the first render,
        /// when the dropdown markup exists in the page. A JavaScript failure is only logged.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            try
            {
                if (firstRender)
                {
                   await JsRuntime.InvokeAsync<bool>("dropdownElementContainerInit");
                }
                await base.OnAfterRenderAsync(firstRender);
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Page Name: Settings.razor; Method: OnAfterRenderAsync(), ERROR: '{0}'", ex.Message));
            }
        }
        /// <summary>
        /// Choice 1 selects Regular and hides the shift table. Any other value selects Shifts and
        /// sets the other style string.
        /// </summary>
        public void RadbtnWorkHourTypeClicked(int value)
        {
            if (value == 1)
            {
                WorkHourType = "Regular";
                ShowShifts = "display:none;";
            }
            else
            {
                WorkHourType = "Shifts";
                ShowShifts = "Disable:block;";
            }
        }
        /// <summary>
        /// Maps 1, 2 and 3 to Day, Week and Month. Any other value leaves SortByRange unchanged.
        /// </summary>
        public void RadbtnSortByPreferenceClicked(int value)
        {
            switch (value)
            {
                case 1:
                    SortByRange = "Day";
                    break;
                case 2:
                    SortByRange = "Week";
                    break;
                case 3:
                    SortByRange = "Month";
                    break;
            }
        }
        /// <summary>
        /// 1 maps to "Day Calls" and 2 to "Talk Time". Every other value maps to "Agent", which
        /// switches the page to the agent sort-order row.
        /// </summary>
        public void RadbtnSortByClicked(int value)
        {
            if (value == 1)
            {
                SortBy = "Day Calls";
            }
            else if (value == 2)
            {
                SortBy = "Talk Time";
            }
            else
            {
                SortBy = "Agent";
            }
        }

        /// <summary>
        /// 1 maps to "Outbound" and any other value to "Inbound".
        /// </summary>
        public void RadbtnSortOrderClicked(int value)
        {
            if (value == 1)
            {
                SortOrder = "Outbound";
            }
            else
            {
                SortOrder = "Inbound";
            }
        }

        /// <summary>
        /// 1 stores "VMPIN" and any other value stores "WPWD". The radio group itself checks only
        /// for "VMPIN" in the saved setting.
        /// </summary>
        public void RadbtnLoginTypeClicked(int value)
        {
            if (value == 1)
            {
                PortalPassword = "VMPIN";
            }
            else
            {
                PortalPassword = "WPWD";
            }
        }
        /// <summary>
        /// 1 maps to "Agent Name" and any other value to "Extension".
        /// </summary>
        public void RadbtnSortOrderAgentClicked(int value)
        {
            if (value == 1)
            {
                SortByAgent = "Agent Name";
            }
            else
            {
                SortByAgent = "Extension";
            }
        }
        /// <summary>
        /// 1 maps to "ASC" and any other value to "DESC".
        /// </summary>
        public void RadbtnSortOrderTypeClicked(int value)
        {
            if (value == 1)
            {
                SortOrderType = "ASC";
            }
            else
            {
                SortOrderType = "DESC";
            }
        }
        /// <summary>
        /// Stores the chosen option's value. The blank first option yields an empty string, which
        /// SaveChanges rejects.
        /// </summary>
        void OnSelectExtGroup(ChangeEventArgs e)
        {
             selectedExtGroup = e.Value.ToString();
        }
    }
}

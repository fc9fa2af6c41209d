/*
 * Loads the signed-in user's wallboard options into editor controls, lets the user change them,
 * and writes them back when Save is clicked. OnInitializedAsync checks the session login, loads
 * cultures and department names, and then calls BindControlValues, which copies the injected
 * settings object into page fields and turns stored strings into numbers, booleans and times.
 * BuildRenderTree draws three columns of DevExpress editors. Their change handlers update only
 * page fields, except the time zone picker, which also writes to the settings object at once.
 * SaveChanges validates the fields, copies them back into the settings object and converts shift
 * times to UTC. It then awaits the relay and data services to reschedule and recalculate call
 * statistics, and shows a result popup.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Data.SqlClient;
using Microsoft.JSInterop;
using Serilog;
using System.ComponentModel;
using System.Globalization;
using System.Linq.Expressions;
using DevExpress.Blazor;
using Blazored.SessionStorage;
using System.Security.Cryptography;
using _BRIVOLIA_Competitive_Wallboard.Data;
using _BRIVOLIA_Competitive_Wallboard.Models;

namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    /// <summary>
    /// The page renders inside the shared MainLayout, so the surrounding navigation and chrome come
    /// from there and not from this component.
    /// </summary>
    [Layout(typeof(_BRIVOLIA_Competitive_Wallboard.Shared.MainLayout))]
    public class WallboardSettings : ComponentBase
    {
        /// <summary>
        /// Used only by SaveChanges, which sends its progress toast to the provider named
        /// "Overview" that BuildRenderTree places on the page.
        /// </summary>
        [Inject] private IToastNotificationService ToastService { get; set; }
        bool visible = false;
        private IEnumerable<string>? SelectedItems { get; set; }
        private string SelectedExtensionGroupList;
        private string SelectedVisibleExtGroupList;
        private string? errorMessage = string.Empty;
        private object? QueuesValues { get; set; }
        /// <summary>
        /// Set only by InsertCulture. SaveChanges reads the culture name from SelectedCultureName
        /// instead.
        /// </summary>
        private string? selectedCulture = null;
        private List<CultureModel> availableCultures = new();
        /// <summary>
        /// Bound to the culture combo box. SaveChanges dereferences it without a null check, so it
        /// must hold a culture before Save is pressed.
        /// </summary>
        private CultureModel SelectedCultureName;
        private HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Center;
        private VerticalEdge VerticalAlignment { get; set; } = VerticalEdge.Top;
        private bool PopupVisible { get; set; } = false;
        private bool closeOnClick = true;
        /// <summary>
        /// PopupVisibleSave, TextMessage and Headertext together drive the single result popup.
        /// SaveChanges sets all three on every outcome so the popup never shows a stale header with
        /// a new message.
        /// </summary>
        bool PopupVisibleSave = false;
        string TextMessage = string.Empty;
        string Headertext = string.Empty;

        [Inject] private NavigationManager? _NavManager { get; set; }

        /// <summary>
        /// Defaults that stay in effect when the matching stored setting is empty;
        /// BindControlValues replaces them with stored values.
        /// </summary>
        private int FontSize = 15;
        private int PictureHeight = 75;
        private int PictureWidth = 75;
        private int MinCallDuration;

        /// <summary>
        /// Filled by BindControlValues from AllTimeZones.GetTimeZones; it stays empty until then,
        /// so the time zone combo shows no items before binding finishes.
        /// </summary>
        private List<AllTimeZones> timeZones = new List<AllTimeZones>();
        private AllTimeZones AllTimeZones = new AllTimeZones();
        private AllTimeZones? selectedTimeZone { get; set; }
        private DevExpress.Blazor.CheckBoxContentAlignment Alignment { get; set; }
        private DevExpress.Blazor.LabelPosition LabelPosition { get; set; } = DevExpress.Blazor.LabelPosition.After;
        private int GroupRefreshInterval;
        /// <summary>
        /// Chosen once when the component is created: a culture with an empty AM designator gets
        /// the 24-hour pattern "HH:mm", any other gets the 12-hour "h:mm tt".
        /// </summary>
        string DisplayFormat { get; } = string.IsNullOrEmpty(CultureInfo.CurrentCulture.DateTimeFormat.AMDesignator) ? "HH:mm" : "h:mm tt";
        private Serilog.ILogger _log = Log.ForContext<WallboardSettings>();
        private string selectedExtGroup = string.Empty;
        /// <summary>
        /// Result marker written by SaveChanges: 2 after a validation stop, 1 after a completed
        /// save.
        /// </summary>
        private int reg_state;
        /// <summary>
        /// Holds the radio label ("Voice Mail PIN" or "Web Client Password"), not the stored code.
        /// The two are mapped in OnInitializedAsync and SaveChanges.
        /// </summary>
        private string PortalPassword { get; set; }
        private bool CustomStatus;
        private bool internalEnable;
        private bool ExcludePlayFile;
        private bool RestrictDpEnable;
        private string WorkHourType { get; set; }
        /// <summary>
        /// These option strings are also compared literally in the load, save and render code, so
        /// renaming an entry here requires the same change there.
        /// </summary>
        private List<string>? GeneralAnswerOptions = new List<string>() { "Voice Mail PIN", "Web Client Password" };
        private List<string>? GeneralWorkhours = new List<string>() { "Regular", "Shifts" };
        /// <summary>
        /// Bound to the Save button's Enabled parameter. SaveChanges clears it while working, and
        /// its finally block always sets it back.
        /// </summary>
        private bool SaveEnabled { get; set; } = true;
        private DevExpress.Blazor.DxDropDownBox dropDownBoxRef;
        /// <summary>
        /// Written only by OnSelectTimeZone, as the system time zone matched to the chosen id or
        /// the local zone as a fallback.
        /// </summary>
        private TimeZoneInfo serverTimeZone;
        private bool EnableProgress = false;
        /// <summary>
        /// Local times of day for a shift. They are shown and validated only when WorkHourType is
        /// "Shifts", but SaveChanges stores them in every case.
        /// </summary>
        private TimeSpan StartTime = TimeSpan.Zero;
        private TimeSpan EndTime = TimeSpan.Zero;

        private string SortBy { get; set; }
        /// <summary>
        /// "Calls" is the label shown on the page. SaveChanges stores it as "Day Calls", and
        /// BindControlValues maps "Day Calls" back to "Calls".
        /// </summary>
        private List<string>? GeneralSortBy = new List<string>() { "Calls", "Talk Time", "Agent" };
        private string SortOrder { get; set; }
        private List<string>? GeneralSortOrder = new List<string>() { "Outbound", "Inbound" };
        /// <summary>
        /// Used when SortBy is "Talk Time"; it adds "Total Talk Time" to the two choices that
        /// GeneralSortOrder offers for "Calls".
        /// </summary>
        private List<string>? GeneralSortOrderTalkTime = new List<string>() { "Outbound", "Inbound", "Total Talk Time" };
        private string SortByAgent { get; set; }
        private List<string>? GeneralSortOrderAgent = new List<string>() { "Agent Name", "Extension" };
        private string SortByRange { get; set; }
        private List<string>? GeneralSortByRange = new List<string>() { "Day", "Week", "Month" };
        private string SortOrderType { get; set; }
        private List<string>? GeneralSortOrderType = new List<string>() { "ASC", "DESC" };
        /// <summary>
        /// AnsweredSLA is in seconds (default 20). FrequencyValue (default 60) is edited with a
        /// minimum of 35 in the spin editor.
        /// </summary>
        private int AnsweredSLA = 20;
        private int FrequencyValue = 60;

        /// <summary>
        /// Comma-joined copy of SelectedGroupItems, rebuilt by its setter. SaveChanges uses it as
        /// the visible department list when SelectedVisibleExtGroupList is empty.
        /// </summary>
        public string filterGroupList { get; set; }
        /// <summary>
        /// Built in OnInitializedAsync from the unsorted group names, one GroupItem per name.
        /// </summary>
        private IEnumerable<GroupItem> objExtGroupInfoData { get; set; }
        /// <summary>
        /// Sorted department names that feed both the default department combo box and the Visible
        /// Department list.
        /// </summary>
        private IEnumerable<string> objExtGroupInfo;
        /// <summary>
        /// A second sorted copy of the same names, used as the data for the refresh-interval
        /// department list.
        /// </summary>
        private IEnumerable<string> objExtGroupInfolist;
        private IEnumerable<string> selectedGroupItems;
        private bool ShowCheckboxes { get; set; } = true;
        /// <summary>
        /// Object values held by the two department drop-down boxes. QueryText reads them back as
        /// string sequences to build the comma text shown in each box.
        /// </summary>
        private object? ListOfValues { get; set; }
        private object? VisibleValues { get; set; }
        /// <summary>
        /// Copied from session storage on load. An empty value sends the user to the login page
        /// before anything else loads.
        /// </summary>
        private string LoginUser;
        [Inject] private ISessionStorageService sessionStorage { get; set; }

        #region Layout
        /// <summary>
        /// Rebuilt on every render, so the conditional blocks below (shift times, sort order lists)
        /// appear or disappear as soon as the fields they test change. Sequence numbers are fixed
        /// per call site, which Blazor needs in order to diff renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The outer row holds the three setting columns and the Save row. It is closed after
            // the Save row, before the toast provider and popup.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");

            // First column: display, culture, time zone and departments
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-md-4");
            // Font size is limited to 10 or more by the editor, both picture sizes have no lower
            // bound (null), and the later spin editors use 0 or 35.
            RenderSpinEdit(builder, 4, "seFontSize", "Font Size for the Monitor grid", FontSize, () => FontSize, FontSizeValueChanged, 10);
            RenderSpinEdit(builder, 5, "sePictureHeight", "Picture height in pixels", PictureHeight, () => PictureHeight, PictureHeightValueChanged, null);
            RenderSpinEdit(builder, 6, "sePictureWidth", "Picture width in pixels", PictureWidth, () => PictureWidth, PictureWidthValueChanged, null);

            builder.AddMarkupContent(7, "<label for=\"cbMultiColumn\" class=\"demo-text cw-480 mb-1\">Display Culture</label>");
            // The culture combo box shows two columns and reports picks to InsertCulture. No
            // ValueExpression is passed, so it takes no part in form validation.
            builder.OpenComponent<DxComboBox<CultureModel, CultureModel>>(8);
            builder.AddComponentParameter(9, "Data", availableCultures);
            builder.AddComponentParameter(10, "Value", SelectedCultureName);
            builder.AddComponentParameter(11, "CssClass", "cw-480 Space");
            builder.AddComponentParameter(12, "FilteringMode", DataGridFilteringMode.Contains);
            builder.AddComponentParameter(13, "EditFormat", "{0} {1}");
            builder.AddComponentParameter(14, "InputId", "cbMultiColumn");
            builder.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<CultureModel>(this, InsertCulture));
            // The nested column fragment gets its own builder, so its sequence numbers start again
            // at 0 without clashing with the outer ones.
            builder.AddComponentParameter(16, "Columns", new RenderFragment(columns =>
            {
                columns.OpenComponent<DxListEditorColumn>(0);
                columns.AddComponentParameter(1, "FieldName", "cultureName");
                columns.AddComponentParameter(2, "Caption", "Key");
                columns.AddComponentParameter(3, "Width", "50px");
                columns.CloseComponent();
                columns.OpenComponent<DxListEditorColumn>(4);
                columns.AddComponentParameter(5, "FieldName", "DisplayName");
                columns.AddComponentParameter(6, "Caption", "Value");
                columns.CloseComponent();
            }));
            builder.CloseComponent();

            builder.AddMarkupContent(17, "<label for=\"cbTimeZone\" class=\"demo-text cw-480 mb-1\">Display TimeZone <span title=\"Displays the selected time zone for scheduling and time-based operations\"><i class=\"fas fa-info-circle\" style=\"margin-left: 5px; cursor: help;\"></i></span></label>");
            // The expression names the bound field for the DevExpress editor. ValueChanged still
            // has to store the new value, which TimeZoneValueChanged does.
            Expression<Func<AllTimeZones>> timeZoneExpression = () => selectedTimeZone;
            builder.OpenComponent<DxComboBox<AllTimeZones, AllTimeZones>>(18);
            builder.AddComponentParameter(19, "Data", timeZones);
            builder.AddComponentParameter(20, "Value", selectedTimeZone);
            builder.AddComponentParameter(21, "CssClass", "cw-480 Space");
            // Virtual list rendering keeps the long time zone list responsive by drawing only the
            // items in view.
            builder.AddComponentParameter(22, "ListRenderMode", ListRenderMode.Virtual);
            builder.AddComponentParameter(23, "TextFieldName", "TimeZoneName");
            builder.AddComponentParameter(24, "FilteringMode", DataGridFilteringMode.Contains);
            builder.AddComponentParameter(25, "ValueChanged", EventCallback.Factory.Create<AllTimeZones>(this, TimeZoneValueChanged));
            builder.AddComponentParameter(26, "ValueExpression", timeZoneExpression);
            builder.AddComponentParameter(27, "InputId", "cbTimeZone");
            builder.CloseComponent();

            RenderSpinEdit(builder, 28, "seMinCallDuration", "Minimum call duration (in seconds)", MinCallDuration, () => MinCallDuration, MinCallDurationValueChanged, 0);

            builder.AddMarkupContent(29, "<label for=\"cbOverview\" class=\"demo-text cw-480 mb-1\">Default Department Name</label>");
            // Choosing a department here sets selectedExtGroup through OnSelectExtGroup.
            // SaveChanges refuses to save while this stays empty.
            builder.OpenComponent<DxComboBox<string, string>>(30);
            builder.AddComponentParameter(31, "Data", objExtGroupInfo);
            builder.AddComponentParameter(32, "Value", selectedExtGroup);
            builder.AddComponentParameter(33, "CssClass", "cw-480 Space");
            builder.AddComponentParameter(34, "ListRenderMode", ListRenderMode.Virtual);
            builder.AddComponentParameter(35, "FilteringMode", DataGridFilteringMode.Contains);
            builder.AddComponentParameter(36, "ValueChanged", EventCallback.Factory.Create<string>(this, OnSelectExtGroup));
            builder.AddComponentParameter(37, "InputId", "cbOverview");
            builder.CloseComponent();

            // The box's own value goes to VisibleValues, while the list inside reports checked
            // items to SelectedVisibleItemsChanged, which also updates VisibleValues so the box
            // text follows the checks.
            RenderDepartmentDropDown(builder, 38, "ddbVisibleDepartment", "Visible Department",
                VisibleValues, value => VisibleValues = value, () => VisibleValues,
                objExtGroupInfo, SelectedGroupItems, SelectedVisibleItemsChanged);

            // Interval in minutes; the editor does not allow values below 0.
            RenderSpinEdit(builder, 39, "seGroupRefreshInterval", "Department Refresh Interval (in minutes)", GroupRefreshInterval, () => GroupRefreshInterval, GroupRefreshValueChanged, 0);

            // Same drop-down pattern as above, bound to ListOfValues and SelectedItems and
            // reporting to SelectedItemsChanged.
            RenderDepartmentDropDown(builder, 40, "ddbRefreshIntervalDepartments", "BRIVOLIA Refresh Interval Departments",
                ListOfValues, value => ListOfValues = value, () => ListOfValues,
                objExtGroupInfolist, SelectedItems, SelectedItemsChanged);

            RenderSpinEdit(builder, 41, "seAnsweredSLA", "Answered Calls SLA(in seconds)", AnsweredSLA, () => AnsweredSLA, onChangeSLA, 0);
            builder.CloseElement();

            // Second column: custom section, portal password, work hours and frequency
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "col-md-4");
            builder.AddMarkupContent(44, "<label class=\"demo-text cw-320 mb-1\">Custom Section</label>");
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "style", "border: 1px solid #e6d9d9;padding: 15px;margin-bottom:10px;margin-top:0px;");
            // Each check box writes straight to its boolean field through the lambda. The values
            // are stored as "True"/"False" strings only when SaveChanges runs.
            RenderCheckBox(builder, 47, "Custom Status:", CustomStatus, value => CustomStatus = value, () => CustomStatus);
            RenderCheckBox(builder, 48, "Internal Calls:", internalEnable, value => internalEnable = value, () => internalEnable);
            RenderCheckBox(builder, 49, "Exclude Play File:", ExcludePlayFile, value => ExcludePlayFile = value, () => ExcludePlayFile);
            RenderCheckBox(builder, 50, "Restrict Departments:", RestrictDpEnable, value => RestrictDpEnable = value, () => RestrictDpEnable);
            builder.CloseElement();

            // Each radio section draws one button per option. The current field value decides
            // which button is checked, and the handler stores the new label.
            RenderRadioSection(builder, 51, "Web Portal Password", "5px", "portalPassword", GeneralAnswerOptions, PortalPassword, OnGroupValueChanged);
            RenderRadioSection(builder, 52, "Work hours type", "5px", "workHourType", GeneralWorkhours, WorkHourType, WorkTypeValueChanged);
            // Shift start and end editors exist only while "Shifts" is chosen; switching back to
            // Regular hides them but keeps their values.
            if (WorkHourType == "Shifts")
            {
                RenderTimeEdit(builder, 53, "teShiftStart", "Shift Start Time", StartTime, () => StartTime, StartTimeChanged);
                RenderTimeEdit(builder, 54, "teShiftEnd", "Shift End Time", EndTime, () => EndTime, EndTimeChanged);
            }
            // Frequency cannot go below 35 in the editor. Values typed below it are handled by the
            // DevExpress spin editor, not by this page.
            RenderSpinEdit(builder, 55, "seFrequency", "Frequency", FrequencyValue, () => FrequencyValue, onFrequency, 35);
            builder.CloseElement();

            // Third column: sorting
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "col-md-4");
            RenderRadioSection(builder, 58, "Sort By", "15px", "sortBy", GeneralSortBy, SortBy, SortByValueChanged);
            // The Sort Order list depends on SortBy: "Talk Time" offers three options, "Calls"
            // offers two, and any other value ("Agent") shows the agent name/extension list bound
            // to SortByAgent.
            if (SortBy == "Talk Time")
            {
                RenderRadioSection(builder, 59, "Sort Order", "5px", "sortOrder", GeneralSortOrderTalkTime, SortOrder, SortOrderValueChanged);
            }
            else if (SortBy == "Calls")
            {
                RenderRadioSection(builder, 60, "Sort Order", "5px", "sortOrder", GeneralSortOrder, SortOrder, SortOrderValueChanged);
            }
            else
            {
                RenderRadioSection(builder, 61, "Sort Order", "5px", "sortByAgent", GeneralSortOrderAgent, SortByAgent, SortOrderAgentValueChanged);
            }
            // A day/week/month range applies only to call-count sorting, so it is drawn only for
            // "Calls".
            if (SortBy == "Calls")
            {
                RenderRadioSection(builder, 62, "Sort By Range", "15px", "sortByRange", GeneralSortByRange, SortByRange, SortByRangeValueChanged);
            }
            RenderRadioSection(builder, 63, "Sort Order Type", "15px", "sortOrderType", GeneralSortOrderType, SortOrderType, SortOrderTypeValueChanged);
            builder.CloseElement();

            // Save button row
            builder.OpenElement(64, "div");
            builder.AddAttribute(65, "class", "row");
            builder.AddAttribute(66, "style", "display:flex;align-content:center");
            builder.AddMarkupContent(67, "<div class=\"col-md-4\"></div>");
            builder.OpenElement(68, "div");
            builder.AddAttribute(69, "class", "col-md-4 d-flex justify-content-center");
            builder.AddAttribute(70, "style", "margin-bottom: 15px;");
            // Clicking the button runs SaveChanges. Because Enabled follows SaveEnabled, the
            // button is unavailable while a save is in progress.
            builder.OpenComponent<DxButton>(71);
            builder.AddComponentParameter(72, "RenderStyle", ButtonRenderStyle.Primary);
            builder.AddComponentParameter(73, "Text", "Save");
            builder.AddComponentParameter(74, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, SaveChanges));
            builder.AddComponentParameter(75, "Attributes", new Dictionary<string, object> { ["title"] = "Save" });
            builder.AddComponentParameter(76, "IconCssClass", "btn-icon-undo");
            builder.AddComponentParameter(77, "CssClass", "me-1");
            builder.AddComponentParameter(78, "Enabled", SaveEnabled);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(79, "<div class=\"col-md-4\"></div>");
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(80, "div");
            builder.AddAttribute(81, "class", "d-flex align-items-center custom-toast-background");
            // Named "Overview" to match the ProviderName in SaveChanges. It keeps at most 5 toasts
            // and shows each for 3 seconds.
            builder.OpenComponent<DxToastProvider>(82);
            builder.AddComponentParameter(83, "Name", "Overview");
            builder.AddComponentParameter(84, "MaxToastCount", 5);
            builder.AddComponentParameter(85, "AnimationType", default(ToastAnimationType));
            builder.AddComponentParameter(86, "HorizontalAlignment", HorizontalAlignment);
            builder.AddComponentParameter(87, "VerticalAlignment", VerticalAlignment);
            builder.AddComponentParameter(88, "DisplayTime", TimeSpan.FromSeconds(3));
            builder.AddComponentParameter(89, "Width", "320px");
            builder.CloseComponent();
            builder.CloseElement();

            // One popup serves warnings and success alike. Its header colour comes from the style
            // block below via _mySettings.PopupColor.
            builder.OpenComponent<DxPopup>(90);
            builder.AddComponentParameter(91, "HeaderText", Headertext);
            builder.AddComponentParameter(92, "CloseOnOutsideClick", false);
            builder.AddComponentParameter(93, "BodyText", TextMessage);
            builder.AddComponentParameter(94, "Visible", PopupVisibleSave);
            // Keeps PopupVisibleSave in step when the user closes the popup, so the next
            // SaveChanges can show it again.
            builder.AddComponentParameter(95, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => PopupVisibleSave = value));
            builder.CloseComponent();

            // The CSS is built at render time so the button caption colour and popup header colour
            // follow the current settings values.
            builder.OpenElement(96, "style");
            builder.AddAttribute(97, "type", "text/css");
            builder.AddMarkupContent(98, "\n\t.custom-toast-background {\n\t\tposition: relative;\n\t\twidth: 100%;\n\t\theight: 100%;\n\t\tjustify-content: center;\n\t\tz-index: 0;\n\t}\n\n\t.Space {\n\t\tmargin-bottom: 10px;\n\t}\n\t.dxbl-btn-caption{\n\t\tcolor: ");
            builder.AddContent(99, _mySettings.GridTextColor);
            builder.AddMarkupContent(100, " !important;\n\t}\n\t.dxbl-modal > .dxbl-modal-root > .dxbl-popup > .dxbl-modal-content > .dxbl-modal-header,\n\t.dxbl-modal > .dxbl-modal-root > .dxbl-popup > .dxbl-modal-content .dxbl-popup-header > .dxbl-modal-header {\n\t\tbackground-color: ");
            // SaveChanges sets PopupColor to orange for warnings and green for success just before
            // showing the popup, so the header colour matches the outcome on the next render.
            builder.AddContent(101, _mySettings.PopupColor);
            builder.AddMarkupContent(102, " !important;\n\t}\n");
            builder.CloseElement();
        }

        /// <summary>
        /// Shared helper for every numeric editor. The int fields widen to decimal for the editor,
        /// and each change handler converts back with Convert.ToInt32.
        /// </summary>
        private void RenderSpinEdit(RenderTreeBuilder builder, int sequence, string inputId, string caption, decimal value, Expression<Func<decimal>> valueExpression, Action<decimal> valueChanged, decimal? minValue)
        {
            // The region gives the helper its own sequence space, so each call can reuse the local
            // numbers 0 to 7 while the caller's sequence keeps the calls apart.
            builder.OpenRegion(sequence);
            builder.AddMarkupContent(0, $"<label for=\"{inputId}\" class=\"demo-text cw-320 mb-1\">{caption}</label>");
            builder.OpenComponent<DxSpinEdit<decimal>>(1);
            builder.AddComponentParameter(2, "Value", value);
            builder.AddComponentParameter(3, "ValueExpression", valueExpression);
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<decimal>(this, valueChanged));
            builder.AddComponentParameter(5, "CssClass", "cw-320 Space");
            builder.AddComponentParameter(6, "InputId", inputId);
            // The MinValue parameter is added only when a minimum is given, so passing null leaves
            // the editor without a lower bound.
            if (minValue.HasValue)
            {
                builder.AddComponentParameter(7, "MinValue", minValue.Value);
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The time editor always shows 24-hour "HH:mm" whatever the culture; the chosen TimeSpan
        /// goes straight to the handler.
        /// </summary>
        private void RenderTimeEdit(RenderTreeBuilder builder, int sequence, string inputId, string caption, TimeSpan value, Expression<Func<TimeSpan>> valueExpression, Action<TimeSpan> valueChanged)
        {
            builder.OpenRegion(sequence);
            builder.AddMarkupContent(0, $"<label for=\"{inputId}\" class=\"demo-text cw-320 mb-1\">{caption}</label>");
            builder.OpenComponent<DxTimeEdit<TimeSpan>>(1);
            builder.AddComponentParameter(2, "Time", value);
            builder.AddComponentParameter(3, "TimeExpression", valueExpression);
            builder.AddComponentParameter(4, "TimeChanged", EventCallback.Factory.Create<TimeSpan>(this, valueChanged));
            builder.AddComponentParameter(5, "DisplayFormat", "HH:mm");
            builder.AddComponentParameter(6, "CssClass", "cw-320 Space");
            builder.AddComponentParameter(7, "InputId", inputId);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Alignment and LabelPosition come from component properties, so every check box on the
        /// page shares the same layout.
        /// </summary>
        private void RenderCheckBox(RenderTreeBuilder builder, int sequence, string caption, bool value, Action<bool> valueChanged, Expression<Func<bool>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxCheckBox<bool>>(0);
            builder.AddComponentParameter(1, "CssClass", "w-100 Space");
            builder.AddComponentParameter(2, "Alignment", Alignment);
            builder.AddComponentParameter(3, "LabelPosition", LabelPosition);
            builder.AddComponentParameter(4, "Checked", value);
            builder.AddComponentParameter(5, "CheckedChanged", EventCallback.Factory.Create<bool>(this, valueChanged));
            builder.AddComponentParameter(6, "CheckedExpression", valueExpression);
            builder.AddComponentParameter(7, "ChildContent", new RenderFragment(content => content.AddContent(0, caption)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The for-attribute of the label is the same fixed id in every section. The radio buttons
        /// are linked only by groupName.
        /// </summary>
        private void RenderRadioSection(RenderTreeBuilder builder, int sequence, string caption, string padding, string groupName, IEnumerable<string> options, string groupValue, Action<string> valueChanged)
        {
            builder.OpenRegion(sequence);
            builder.AddMarkupContent(0, $"<label for=\"cbMultiCultures\" class=\"demo-text cw-480 mb-1\">{caption}</label>");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "style", $"border: 1px solid #e6d9d9;padding: {padding};margin-bottom:10px");
            // Each loop pass reuses sequence numbers 3 to 9. Blazor allows this for repeated
            // content, matching items by position because no keys are set.
            foreach (string option in options)
            {
                builder.OpenComponent<DxRadio<string>>(3);
                builder.AddComponentParameter(4, "GroupName", groupName);
                builder.AddComponentParameter(5, "Value", option);
                // A radio is checked when its own Value equals groupValue. If groupValue matches
                // none of the options, no button in the section is checked.
                builder.AddComponentParameter(6, "GroupValue", groupValue);
                builder.AddComponentParameter(7, "CssClass", "cw-480 Space");
                builder.AddComponentParameter(8, "GroupValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
                builder.AddComponentParameter(9, "ChildContent", new RenderFragment(content => content.AddContent(0, option)));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds a drop-down box whose body is a searchable multi-select list with check boxes.
        /// Two values move together: the list's Values (the checked strings) and the box's Value
        /// (an object QueryText renders as comma text).
        /// </summary>
        private void RenderDepartmentDropDown(RenderTreeBuilder builder, int sequence, string inputId, string caption,
            object value, Action<object> valueChanged, Expression<Func<object>> valueExpression,
            IEnumerable<string> data, IEnumerable<string> values, Action<IEnumerable<string>> valuesChanged)
        {
            // Each list item is wrapped in a div holding a tcxPhone element that carries the group
            // name text.
            RenderFragment<string> itemTemplate = item => itemBuilder =>
            {
                itemBuilder.OpenElement(0, "div");
                itemBuilder.OpenElement(1, "tcxPhone");
                itemBuilder.AddContent(2, item);
                itemBuilder.CloseElement();
                itemBuilder.CloseElement();
            };
            // The body template captures data, values and valuesChanged from this call, so each
            // drop-down works on its own list and selection.
            RenderFragment<DropDownBoxTemplateContext> bodyTemplate = context => listBuilder =>
            {
                listBuilder.OpenComponent<DxListBox<string, string>>(0);
                listBuilder.AddComponentParameter(1, "Data", data);
                listBuilder.AddComponentParameter(2, "Values", values);
                listBuilder.AddComponentParameter(3, "ValuesChanged", EventCallback.Factory.Create<IEnumerable<string>>(this, valuesChanged));
                listBuilder.AddComponentParameter(4, "SelectionMode", ListBoxSelectionMode.Multiple);
                listBuilder.AddComponentParameter(5, "ShowCheckboxes", true);
                listBuilder.AddComponentParameter(6, "ShowSearchBox", true);
                listBuilder.AddComponentParameter(7, "ShowSelectAllCheckbox", true);
                listBuilder.AddComponentParameter(8, "CssClass", "templateListbox Space");
                listBuilder.AddComponentParameter(9, "ItemTemplate", itemTemplate);
                listBuilder.CloseComponent();
            };

            builder.OpenRegion(sequence);
            builder.AddMarkupContent(0, $"<label for=\"{inputId}\" class=\"demo-text cw-480 mb-1\">{caption}</label>");
            builder.OpenComponent<DxDropDownBox>(1);
            // QueryText turns the box's object value into the text shown in the closed box, for
            // example ["Sales","Support"] becomes "Sales,Support".
            builder.AddComponentParameter(2, "QueryDisplayText", new Func<DropDownBoxQueryDisplayTextContext, string>(QueryText));
            builder.AddComponentParameter(3, "DropDownWidthMode", DropDownWidthMode.EditorWidth);
            builder.AddComponentParameter(4, "InputId", inputId);
            builder.AddComponentParameter(5, "CssClass", "cw-480 Space");
            builder.AddComponentParameter(6, "Value", value);
            builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<object>(this, valueChanged));
            builder.AddComponentParameter(8, "ValueExpression", valueExpression);
            builder.AddComponentParameter(9, "DropDownBodyTemplate", bodyTemplate);
            builder.CloseComponent();
            builder.CloseRegion();
        }
        #endregion

        /// <summary>
        /// Flow: show a progress toast and disable Save, run the validations (each stops early),
        /// copy every field into the settings object, then await the scheduler, recalculation and
        /// summary update before showing success. Any exception is logged, and the finally block
        /// always re-enables Save.
        /// </summary>
        private async Task SaveChanges(MouseEventArgs args)
        {
            try
            {
                // The toast goes to the "Overview" provider that BuildRenderTree adds below the
                // settings columns.
                ToastService.ShowToast(new ToastOptions
                {
                    ProviderName = "Overview",
                    ThemeMode = ToastThemeMode.Saturated,
                    RenderStyle = ToastRenderStyle.Primary,
                    Text = "Recalculating agent call statistics… This will take a few seconds. Please wait."
                });
                visible = true;
                SaveEnabled = false;
                // The rerender request is queued without awaiting, so the disabled button and
                // toast can show while the later awaited service calls run.
                InvokeAsync(StateHasChanged);
                // The validation checks run in this order. Each failure shows the Warning popup in
                // orange, sets reg_state to 2 and returns before any setting is written, and
                // finally then re-enables Save.
                if (FontSize == 0)
                {
                    PopupVisibleSave = true;
                    Headertext = "Warning";
                    _mySettings.PopupColor = "#FF9800";
                    TextMessage = "Font size value must be greater than 10 pixels.";
                    errorMessage = "Font size value must be greater than 10 pixels.";
                    reg_state = 2;
                    return;
                }
                // A default department is required; OnSelectExtGroup or BindControlValues must
                // have filled selectedExtGroup.
                if (string.IsNullOrEmpty(selectedExtGroup))
                {
                    PopupVisibleSave = true;
                    Headertext = "Warning";
                    _mySettings.PopupColor = "#FF9800";
                    TextMessage = "Please Select Default Department.";
                    errorMessage = "Please Select Extension Group Name.";
                    reg_state = 2;
                    return;
                }

                if (WorkHourType == "Shifts")
                {
                    // Equal times are rejected as well, and so is any shift that crosses midnight,
                    // for example start 22:00 with end 06:00.
                    if (EndTime <= StartTime)
                    {
                        PopupVisibleSave = true;
                        Headertext = "Warning";
                        _mySettings.PopupColor = "#FF9800";
                        TextMessage = " Shift Start time should not be greater than End time.";
                        errorMessage = " Shift Start time should not be greater than End time.";
                        reg_state = 2;
                        return;
                    }
                }
                // The custom status integration is checked only when it is switched on, and then
                // only through the data layer's CheckDatabaseExists result.
                if (Convert.ToBoolean(CustomStatus))
                {
                    bool existDb = _dataAccess.CheckDatabaseExists();
                    if (_mySettings.Mydebug)
                    {
                        _log.Information("Page: Settings.razor.cs; Method:SaveChanges() existDb: " + existDb);
                    }
                    if (!existDb)
                    {
                        PopupVisibleSave = true;
                        Headertext = "Warning";
                        _mySettings.PopupColor = "#FF9800";
                        TextMessage = "BRIVOLIA Competitive Wallboard and BRIVOLIA Custom Presence Status database should be installed in same machine to integrate this feature.";
                        errorMessage = "BRIVOLIA Competitive Wallboard and BRIVOLIA Custom Presence Status database should be installed in same machine to integrate this feature.";
                        reg_state = 2;
                        return;
                    }
                }
                // Booleans are stored as the strings "True" or "False". BindControlValues reads
                // them back with Convert.ToBoolean.
                _mySettings.CustomStatus = Convert.ToString(CustomStatus);
                _mySettings.internalEnable = Convert.ToString(internalEnable);
                _mySettings.isInternalCall = internalEnable;
                _mySettings.RestrictDpEnable = Convert.ToString(RestrictDpEnable);
                _mySettings.ExcludePlayFile = Convert.ToString(ExcludePlayFile);
                _mySettings.ExtensionGroup = Convert.ToString(selectedExtGroup);
                _mySettings.ExtGroupsOrder = SelectedExtensionGroupList;
                // The list built by SelectedVisibleItemsChanged wins. If it is empty, the comma
                // string kept by the SelectedGroupItems setter is used.
                if (!string.IsNullOrEmpty(SelectedVisibleExtGroupList))
                {
                    _mySettings.VisibleExtensionGroupList = SelectedVisibleExtGroupList;
                }
                else
                {
                    _mySettings.VisibleExtensionGroupList = filterGroupList;
                }

                //Active Culture Login user
                _mySettings.Culture = SelectedCultureName.cultureName;
                // Setting the default thread cultures changes the culture for threads that have
                // not set their own. An unknown name makes the constructor throw, which jumps to
                // the catch with the earlier settings already written.
                CultureInfo culture = new CultureInfo(_mySettings.Culture);
                CultureInfo.DefaultThreadCurrentCulture = culture;
                CultureInfo.DefaultThreadCurrentUICulture = culture;

                // With no time zone chosen, the stored SelectedTimezone keeps whatever it held,
                // which TimeZoneValueChanged may already have set.
                if (selectedTimeZone != null)
                {
                    _mySettings.SelectedTimezone = selectedTimeZone.TimeZoneId;
                    _log.Information($"Saving timezone to settings: ID={selectedTimeZone.TimeZoneId}, Offset={selectedTimeZone.offset}");
                }

                _mySettings.GroupRefreshInterval = Convert.ToString(GroupRefreshInterval);
                _mySettings.PictureHeight = Convert.ToString(PictureHeight);
                _mySettings.PictureWidth = Convert.ToString(PictureWidth);
                _mySettings.FontSize = Convert.ToString(FontSize);

                // "Calls" is saved as "Day Calls", which BindControlValues turns back into "Calls"
                // on load. Other labels are stored unchanged.
                if (SortBy == "Calls")
                {
                    _mySettings.SortBy = "Day Calls";
                }
                else
                {
                    _mySettings.SortBy = Convert.ToString(SortBy);
                }
                _mySettings.SortOrder = Convert.ToString(SortOrder);
                _mySettings.SortByRange = Convert.ToString(SortByRange);
                _mySettings.SortByAgent = Convert.ToString(SortByAgent);
                _mySettings.SortOrderType = Convert.ToString(SortOrderType);

                _mySettings.QueueryStringExtGroupName = string.Empty;

                // Only "Voice Mail PIN" maps to "VMPIN". Any other label, including an empty one,
                // is stored as "WPWD".
                if (PortalPassword == "Voice Mail PIN")
                {
                    _mySettings.PortalPassword = "VMPIN";
                }
                else
                {
                    _mySettings.PortalPassword = "WPWD";
                }

                _mySettings.WorkHourType = WorkHourType;
                // The local shift times are kept as TimeSpan strings such as "09:30:00" for
                // redisplay; BindControlValues parses them back with TimeSpan.Parse.
                _mySettings.CallCountStartTimeForSettings = StartTime.ToString();
                _mySettings.CallCountEndTimeForSettings = EndTime.ToString();
                TimeSpan callcounttime = StartTime;
                // The conversion reads _mySettings.SelectedTimezone, so it depends on the time
                // zone having been written above; moving this earlier would convert with the old
                // zone.
                TimeSpan callConvertedStartTime = ConvertLocalTimeToUtc(callcounttime);
                _mySettings.CallCountStartTime = callConvertedStartTime.ToString();
                TimeSpan callcountendtime = EndTime;
                TimeSpan callConvertedEndTime = ConvertLocalTimeToUtc(callcountendtime);
                _mySettings.CallCountEndTime = callConvertedEndTime.ToString();

                PopupVisible = true;

                if (_mySettings.MinCallDuration != Convert.ToString(MinCallDuration))
                {
                    _mySettings.MinCallDuration = Convert.ToString(MinCallDuration);
                }
                else
                {
                    _mySettings.MinCallDuration = Convert.ToString(MinCallDuration);
                }

                _mySettings.AnsweredSLA = AnsweredSLA;
                _mySettings.Frequency = FrequencyValue;
                // The scheduler gets today's date plus the shift times, for example today at 09:00
                // and today at 17:00 for a 09:00 to 17:00 shift.
                DateTime Starttime = DateTime.Today.Add(StartTime);
                DateTime Endtime = DateTime.Today.Add(EndTime);
                bool schedularstatus = await _relayService.SchedulerEnable(WorkHourType, Starttime, Endtime);

                // Recalculation and the summary update run after the scheduler call and use the
                // settings values written above, including the converted shift times and the
                // minimum call duration.
                bool updateStatus = await _dataAccess.ReCalculateCallLogData("");
                await _dbAccess.UpdateCallLogSummary(
                    _mySettings.SelectedTimezone,
                    _mySettings.ExcludePlayFile,
                    _mySettings.Shiftresult,
                    _mySettings.CallCountStartTimeForSettings,
                    _mySettings.CallCountEndTimeForSettings,
                    _mySettings.isInternalCall,
                    _mySettings.MinCallDuration);
                _log.Information("Page: Settings.razor.cs; Method:SaveChanges() ReCalculateCallLogData Statistics Status: " + updateStatus);
                visible = false;
                // Success reuses the same popup as the warnings, with a green header and Save
                // re-enabled before navigation.
                PopupVisibleSave = true;
                Headertext = "Success";
                _mySettings.PopupColor = "#4CAF50";
                TextMessage = "Settings Save successfully.";
                SaveEnabled = true;
                InvokeAsync(StateHasChanged);
                // Navigates to "/Settings" inside the app without a full reload; forceLoad is
                // false and replace is false.
                _NavManager.NavigateTo("/Settings", forceLoad: false, replace: false);

                // The custom status update runs only when the stored flag is a non-empty "True";
                // Convert.ToBoolean would throw on any other non-boolean text.
                if (!string.IsNullOrEmpty(_mySettings.CustomStatus) && Convert.ToBoolean(_mySettings.CustomStatus))
                {
                    if (_mySettings.Mydebug)
                    {
                        _log.Information("Page: Settings.razor.cs; Method:SaveChanges() : " + _mySettings.CustomStatus);
                    }
                    _dataAccess.UpdateAgentCustomStatus();
                }
                EnableProgress = false;
                // reg_state 1 marks a completed save, in contrast to the 2 set by the validation
                // branches.
                reg_state = 1;
                Thread.Sleep(1000);
                InvokeAsync(StateHasChanged);
            }

            catch (Exception ex)
            {
                // Only the message is logged. Settings assigned before the failure stay assigned,
                // because nothing is rolled back.
                _log.Error("Page: Settings.razor.cs; Method:SaveChanges() : " + ex.Message);
            }
            finally
            {
                // Runs after success, validation returns and exceptions alike, so the Save button
                // is never left disabled.
                SaveEnabled = true;
                EnableProgress = false;
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Delegates to ShiftTimeConverter.ToUtc with the currently stored time zone id, so its
        /// result follows whatever SelectedTimezone holds at call time.
        /// </summary>
        public TimeSpan ConvertLocalTimeToUtc(TimeSpan localTime)
        {
            var timeZoneId = _mySettings.SelectedTimezone;
            return ShiftTimeConverter.ToUtc(localTime, timeZoneId);
        }

        /// <summary>
        /// Static arrays of every value in the two enums, built once for the whole type.
        /// </summary>
        private static HorizontalAlignment[] HorizontalAlignmentSource { get; set; } = Enum.GetValues<HorizontalAlignment>();
        private static VerticalEdge[] VerticalAlignmentSource { get; set; } = Enum.GetValues<VerticalEdge>();
        #region Team Source

        /// <summary>
        /// Returns an empty string when the box value is null or not a string sequence; otherwise
        /// it joins the items with commas and no spaces.
        /// </summary>
        private string QueryText(DevExpress.Blazor.DropDownBoxQueryDisplayTextContext arg)
        {
            IEnumerable<string> list = arg.Value as IEnumerable<string>;
            if (list == null) return string.Empty;
            return string.Join(",", list);
        }

        /// <summary>
        /// Casts the box value to GroupItem items. A value of any other type, such as the string
        /// sequences the department boxes hold, gives null.
        /// </summary>
        private IEnumerable<GroupItem> GetListBoxValues(DevExpress.Blazor.IDropDownBox dropDownBox)
        {
            return dropDownBox.Value as IEnumerable<GroupItem>;
        }

        /// <summary>
        /// Convert.ToInt32 rounds to the nearest even integer (12.5 gives 12, 13.5 gives 14) and
        /// throws on values outside the int range. That error is logged and FontSize keeps its old
        /// value.
        /// </summary>
        private void FontSizeValueChanged(decimal newValue)
        {
            try
            {
                FontSize = Convert.ToInt32(newValue);
            }
            catch (Exception ex)
            {
                _log.Error("Page Name: WallboardSettings.razor.cs; Method: FontSizeValueChanged, Error Message:" + ex.Message);
            }
        }

        /// <summary>
        /// Same conversion and error handling as FontSizeValueChanged, applied to the picture
        /// height in pixels.
        /// </summary>
        private void PictureHeightValueChanged(decimal newValue)
        {
            try
            {
                PictureHeight = Convert.ToInt32(newValue);
            }
            catch (Exception ex)
            {
                _log.Error("Page Name: WallboardSettings.razor.cs; Method: PictureHeightValueChanged, Error Message:" + ex.Message);
            }
        }

        /// <summary>
        /// Same conversion and error handling as FontSizeValueChanged, applied to the picture width
        /// in pixels.
        /// </summary>
        private void PictureWidthValueChanged(decimal newValue)
        {
            try
            {
                PictureWidth = Convert.ToInt32(newValue);
            }
            catch (Exception ex)
            {
                _log.Error("Page Name: WallboardSettings.razor.cs; Method: PictureWidthValueChanged, Error Message:" + ex.Message);
            }
        }
        /// <summary>
        /// Same conversion as the other spin handlers. The seconds value is saved as a string by
        /// SaveChanges and passed to the call log summary update.
        /// </summary>
        private void MinCallDurationValueChanged(decimal newValue)
        {
            try
            {
                MinCallDuration = Convert.ToInt32(newValue);
            }
            catch (Exception ex)
            {
                _log.Error("Page Name: WallboardSettings.razor.cs; Method: MinCallDurationValueChanged, Error Message:" + ex.Message);
            }
        }
        /// <summary>
        /// Same conversion as the other spin handlers, for the refresh interval in minutes.
        /// </summary>
        private void GroupRefreshValueChanged(decimal newValue)
        {
            try
            {
                GroupRefreshInterval = Convert.ToInt32(newValue);
            }
            catch (Exception ex)
            {
                _log.Error("Page Name: WallboardSettings.razor.cs; Method: GroupRefreshValueChanged, Error Message:" + ex.Message);
            }
        }

        /// <summary>
        /// Its setter keeps filterGroupList in step with the selection. OnInitializedAsync assigns
        /// it a filtered list, and SelectedVisibleItemsChanged later replaces it with the raw
        /// checked items.
        /// </summary>
        private IEnumerable<string> SelectedGroupItems
        {
            get => selectedGroupItems;
            set
            {
                try
                {
                    selectedGroupItems = value;
                    // A null value is stored first and then makes ToArray throw. The error is
                    // logged and filterGroupList keeps its previous text.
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
        /// Converts the SLA seconds the same way as the other spin handlers; the editor keeps it at
        /// 0 or above.
        /// </summary>
        private void onChangeSLA(decimal newValue)
        {
            try
            {
                AnsweredSLA = Convert.ToInt32(newValue);
            }
            catch (Exception ex)
            {
                _log.Error("Page Name: WallboardSettings.razor.cs; Method: onChangeSLA, Error Message:" + ex.Message);

            }
        }
        /// <summary>
        /// Same conversion for the frequency; its log text names onChangeSLA.
        /// </summary>
        private void onFrequency(decimal newValue)
        {
            try
            {
                FrequencyValue = Convert.ToInt32(newValue);
            }
            catch (Exception ex)
            {
                _log.Error("Page Name: WallboardSettings.razor.cs; Method: onChangeSLA, Error Message:" + ex.Message);

            }
        }
        #endregion
        #region Culture Change
        /// <summary>
        /// Stores the picked culture model and its name for later use. Nothing is applied until
        /// SaveChanges sets the thread defaults, and a null pick throws and is logged.
        /// </summary>
        public async Task InsertCulture(CultureModel Value)
        {
            try
            {
                var c = Value.cultureName;
                var CulutureText = Value.DisplayName;
                SelectedCultureName = Value;
                selectedCulture = c;
                await InvokeAsync(StateHasChanged);
            }
            catch (Exception e)
            {
                _log.Error("Page Name: Portal.razor; Method: InsertCulture, Error Message:" + e.Message);
            }
        }
        #endregion
        /// <summary>
        /// Runs once per component instance. It stops early when nobody is logged in, and
        /// BindControlValues runs last because it needs the culture and group lists filled in
        /// first.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                #region[General settings]
                // The login extension comes from browser session storage, so a new browser session
                // starts without a login.
                string i = await sessionStorage.GetItemAsync<string>("LoginExtension");
                LoginUser = i;
                if (string.IsNullOrEmpty(LoginUser))
                {
                    // forceLoad reloads the whole app at the login page, and the return stops any
                    // settings from loading.
                    _NavManager.NavigateTo("/Login", forceLoad: true);
                    return;
                }

                availableCultures = _dataAccess.GetAvailableCultures();
                string currentUserCulture = _mySettings.Culture;
                // The stored culture name is matched without regard to case, so "en-us" finds a
                // model named "en-US".
                var currentCulture = availableCultures.FirstOrDefault(c => string.Equals(c.cultureName, currentUserCulture, StringComparison.OrdinalIgnoreCase));
                // A missing match is null, and Convert.ToString(null) is empty, so the else branch
                // then picks the first available culture, or null if the list is empty.
                if (!string.IsNullOrEmpty(Convert.ToString(currentCulture)))
                {
                    SelectedCultureName = currentCulture;
                }
                else
                {
                    SelectedCultureName = availableCultures.FirstOrDefault();
                }
                // Only the stored code "VMPIN" shows as "Voice Mail PIN". Any other stored value,
                // including none, selects "Web Client Password".
                if (_mySettings.PortalPassword == "VMPIN")
                {
                    PortalPassword = "Voice Mail PIN";
                }
                else
                {
                    PortalPassword = "Web Client Password";
                }

                // The department names come from the data layer. If it returns null, the OrderBy
                // below throws and the catch skips BindControlValues.
                List<string>? groupslist = (await _dataAccess.GetGroupsList());
                objExtGroupInfo = groupslist
                     .OrderBy(x => x)
                    .ToList();
                // Drops empty-free names that contain FAVORITES or __DEFAULT__ or start with an
                // underscore; for example "Sales,_Hidden,FAVORITES" keeps only "Sales". A null
                // stored list throws here and skips the rest of loading.
                string[] DropDownTempSelectedItems = _mySettings.VisibleExtensionGroupList.Split(',');
                SelectedGroupItems = DropDownTempSelectedItems.Where(x => x != null
                                           && !x.Contains("FAVORITES")
                                           && !x.Contains("__DEFAULT__")
                                           && !x.StartsWith("_")).ToList();

                // Each name is wrapped in a GroupItem in the data layer's order; unlike the two
                // string lists, no sorting is applied.
                objExtGroupInfoData = groupslist.Select(group => new GroupItem { GroupName = group }).ToList();

                // Used for dropdown display
                objExtGroupInfolist = groupslist
                    .OrderBy(x => x)
                    .ToList();

                // Apply settings after objExtGroupInfo is ready
                await BindControlValues();
                #endregion[End]
            }
            catch (Exception ex)
            {
                _log.Error("Page: WallboardSettings.razor.cs; Method:OnInitializedAsync() : " + ex.Message);
            }
        }
        /// <summary>
        /// Looks up a system time zone whose Id or display name equals the chosen id, ignoring
        /// case, and falls back to the machine's local zone. It also writes the id to the settings
        /// object at once.
        /// </summary>
        private async Task OnSelectTimeZone(AllTimeZones timeZones)
        {
            try
            {
                selectedTimeZone = timeZones;
                var TimeZone = selectedTimeZone.TimeZoneId;
                _mySettings.SelectedTimezone = TimeZone;
                if (!string.IsNullOrEmpty(TimeZone))
                {
                    var timeZones1 = TimeZoneInfo.GetSystemTimeZones();
                    // Both Id and DisplayName are tried, so a value saved as a display name such
                    // as a full zone title still resolves.
                    serverTimeZone = timeZones1.FirstOrDefault(tz =>
                        tz.Id.Equals(TimeZone, StringComparison.OrdinalIgnoreCase) ||
                        tz.DisplayName.Equals(TimeZone, StringComparison.OrdinalIgnoreCase));

                    if (serverTimeZone == null)
                    {
                        serverTimeZone = TimeZoneInfo.Local;
                    }

                    StateHasChanged();
                }

            }
            catch (Exception ex)
            {
                _log.Error("OnSelectTimeZone Method() Error : " + ex.Message);
            }
        }
        /// <summary>
        /// Copies stored settings into page fields. Numbers and booleans are parsed from strings,
        /// so a value like "abc" throws, and the catch then leaves every later field at its
        /// default.
        /// </summary>
        public async Task BindControlValues()
        {
            try
            {
                // An empty stored string keeps the page default, for example FontSize stays 15.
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
                if (!string.IsNullOrEmpty(_mySettings.ExtensionGroup))
                    selectedExtGroup = _mySettings.ExtensionGroup;
                // Any stored value other than "Shifts", including none, is treated as "Regular".
                if (_mySettings.WorkHourType == "Shifts")
                {
                    WorkHourType = _mySettings.WorkHourType;
                }
                else
                {
                    WorkHourType = "Regular";
                }

                if (WorkHourType == "Shifts")
                {
                    // Stored times use the TimeSpan text written by SaveChanges, for example
                    // "09:30:00", which TimeSpan.Parse reads back.
                    if (!string.IsNullOrWhiteSpace(_mySettings.CallCountStartTimeForSettings))
                    {
                        StartTime = TimeSpan.Parse(_mySettings.CallCountStartTimeForSettings);
                    }
                    else
                    {
                        // With no stored start time, the current time of day is used, so the
                        // editor opens at "now" rather than at midnight.
                        StartTime = DateTime.Now.TimeOfDay;
                    }

                    if (!string.IsNullOrWhiteSpace(_mySettings.CallCountEndTimeForSettings))
                    {
                        EndTime = TimeSpan.Parse(_mySettings.CallCountEndTimeForSettings);
                    }
                    else
                    {
                        EndTime = DateTime.Now.TimeOfDay;
                    }
                }

                // An empty value and the stored "Day Calls" both show as the "Calls" radio; any
                // other stored value is used as it is.
                if (string.IsNullOrEmpty(_mySettings.SortBy))
                {
                    SortBy = "Calls";
                }
                else if (_mySettings.SortBy == "Day Calls")
                {
                    SortBy = "Calls";
                }
                else
                {
                    SortBy = _mySettings.SortBy;
                }

                // SortOrder with default fallback
                SortOrder = string.IsNullOrEmpty(_mySettings.SortOrder)
                    ? "Outbound"
                    : _mySettings.SortOrder;
                // SortByRange with default
                SortByRange = string.IsNullOrEmpty(_mySettings.SortByRange)
                    ? "Day"
                    : _mySettings.SortByRange;
                // SortOrderType with default
                SortOrderType = string.IsNullOrEmpty(_mySettings.SortOrderType)
                    ? "ASC"
                    : _mySettings.SortOrderType;
                // SortByAgent with default
                SortByAgent = string.IsNullOrEmpty(_mySettings.SortByAgent)
                    ? "Agent Name"
                    : _mySettings.SortByAgent;
                // splitting csv lists into array                
                string[] selectOrder = _mySettings.ExtGroupsOrder.Split(',');
                // Feeds the stored refresh list through the same handler the drop-down uses, so
                // ListOfValues, SelectedItems and SelectedExtensionGroupList all start in step. A
                // null stored order throws here.
                SelectedItemsChanged(selectOrder);

                string[] visibleOrder = _mySettings.VisibleExtensionGroupList.Split(',');

                // This passes the unfiltered split, so it replaces the filtered SelectedGroupItems
                // that OnInitializedAsync set.
                SelectedVisibleItemsChanged(visibleOrder);
                if (!string.IsNullOrEmpty(_mySettings.CustomStatus))
                    CustomStatus = Convert.ToBoolean(_mySettings.CustomStatus);

                if (!string.IsNullOrEmpty(_mySettings.internalEnable))
                    internalEnable = Convert.ToBoolean(_mySettings.internalEnable);
                if (!string.IsNullOrEmpty(_mySettings.RestrictDpEnable))
                    RestrictDpEnable = Convert.ToBoolean(_mySettings.RestrictDpEnable);
                if (!string.IsNullOrEmpty(_mySettings.ExcludePlayFile))
                    ExcludePlayFile = Convert.ToBoolean(_mySettings.ExcludePlayFile);
                // A numeric value always converts to a non-empty string, so the stored SLA and
                // frequency are always copied.
                if (!string.IsNullOrEmpty(Convert.ToString(_mySettings.AnsweredSLA)))
                    AnsweredSLA = (_mySettings.AnsweredSLA);
                if (!string.IsNullOrEmpty(Convert.ToString(_mySettings.Frequency)))
                    FrequencyValue = (_mySettings.Frequency);
                // Set the time zone in the dropdown
                if (!string.IsNullOrEmpty(_mySettings.SelectedTimezone))
                {
                    // The time zone list is loaded here in both branches, so the combo box has
                    // items whether or not a zone is stored.
                    timeZones = AllTimeZones.GetTimeZones().ToList();
                    
                    // Use centralized matching logic
                    var __tzMatch1 = TimeZoneLookup.MatchId(timeZones.Select(t => t.TimeZoneId), _mySettings.SelectedTimezone);
                    // TimeZoneLookup.MatchId chooses which listed id corresponds to the stored
                    // one. The exact id it returns is then looked up in the list.
                    selectedTimeZone = timeZones.FirstOrDefault(tz => tz.TimeZoneId == __tzMatch1);

                    // With no match, the first listed zone is used and written back to the
                    // settings object, so the page and settings agree; an empty list stores null.
                    if (selectedTimeZone == null)
                    {
                        // Match failed – fall back to the first available time zone
                        selectedTimeZone = timeZones.FirstOrDefault();
                        _mySettings.SelectedTimezone = selectedTimeZone?.TimeZoneId;
                    }
                    _log.Information($"Loaded timezone from settings: {selectedTimeZone?.TimeZoneId}");
                }
                else
                {
                    // With no stored zone, the machine's local zone id is matched against the list
                    // instead.
                    timeZones = AllTimeZones.GetTimeZones().ToList();

                    // If no timezone is set, default to local machine timezone
                    var __tzMatch2 = TimeZoneLookup.MatchId(timeZones.Select(t => t.TimeZoneId), TimeZoneInfo.Local.Id);
                    // The result is written to the settings object below, so a default zone is
                    // stored even if the user never presses Save.
                    selectedTimeZone = timeZones.FirstOrDefault(tz => tz.TimeZoneId == __tzMatch2);
                    if (selectedTimeZone == null)
                    {
                        selectedTimeZone = timeZones.FirstOrDefault();
                    }
                    
                    // Save this default as the selectedTimezone
                    if (selectedTimeZone != null)
                    {
                        _mySettings.SelectedTimezone = selectedTimeZone.TimeZoneId;
                        _log.Information($"Set default timezone to system timezone: {selectedTimeZone.TimeZoneId}");
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page: WallboardSettings.razor.cs; Method:BindControlValues() : " + ex.Message);
            }
        }
        /// <summary>
        /// Only stores the label. The "VMPIN"/"WPWD" code that is actually saved is chosen in
        /// SaveChanges from PortalPassword.
        /// </summary>
        private void OnGroupValueChanged(string newValue)
        {
            try
            {
                PortalPassword = newValue;
                string userpassword = "";
                if (newValue == "Voice Mail PIN")
                {
                    userpassword = "VMPIN";
                }
                else if (newValue == "Web Client Password")
                {
                    userpassword = "WPWD";
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page Name: WallboardSettings.razor; Method: OnGroupValueChanged, Error Message:" + ex.Message);
            }
        }
        /// <summary>
        /// A null value throws on ToString, and the error is logged, so selectedExtGroup keeps its
        /// previous department.
        /// </summary>
        private void OnSelectExtGroup(string Value)
        {
            try
            {
                selectedExtGroup = (Value).ToString();
            }
            catch (Exception ex)
            {
                _log.Error("Page Name: WallboardSettings.razor; Method: OnSelectExtGroup, Error Message:" + ex.Message);
            }
        }

        /// <summary>
        /// Storing the new type triggers the rerender that shows or hides the shift time editors.
        /// </summary>
        private void WorkTypeValueChanged(string newValue)
        {
            try
            {
                WorkHourType = newValue;

            }
            catch (Exception ex)
            {
                _log.Error("Page Name: WallboardSettings.razor; Method: WorkTypeValueChanged, Error Message:" + ex.Message);
            }
        }

        /// <summary>
        /// The time editors write straight to these fields. SaveChanges checks that EndTime is
        /// later than StartTime only in Shifts mode.
        /// </summary>
        private void StartTimeChanged(TimeSpan time) => StartTime = time;
        private void EndTimeChanged(TimeSpan time) => EndTime = time;

        /// <summary>
        /// The new SortBy on its own decides which Sort Order list and whether Sort By Range appear
        /// on the next render. The "Day Calls" mapping happens in SaveChanges.
        /// </summary>
        private void SortByValueChanged(string newValue)
        {
            try
            {
                SortBy = newValue;
                if (newValue == "Calls")
                {
                    newValue = "Day Calls";
                }

            }
            catch (Exception ex)
            {
                _log.Error("Page Name: WallboardSettings.razor; Method: SortByValueChanged, Error Message:" + ex.Message);
            }
        }
        /// <summary>
        /// Stores the chosen direction; it is shared by the Calls and Talk Time lists, so the value
        /// carries over when SortBy switches between them.
        /// </summary>
        private void SortOrderValueChanged(string newValue)
        {
            try
            {
                SortOrder = newValue;

            }
            catch (Exception ex)
            {
                _log.Error("Page Name: WallboardSettings.razor; Method: SortOrderValueChanged, Error Message:" + ex.Message);
            }
        }

        /// <summary>
        /// Used only when SortBy is neither "Calls" nor "Talk Time".
        /// </summary>
        private void SortOrderAgentValueChanged(string newValue)
        {
            try
            {
                SortByAgent = newValue;
            }
            catch (Exception ex)
            {
                _log.Error("Page Name: WallboardSettings.razor; Method: SortOrderAgentValueChanged, Error Message:" + ex.Message);
            }
        }
        /// <summary>
        /// Stored even when SortBy is not "Calls"; SaveChanges saves it in every case.
        /// </summary>
        private void SortByRangeValueChanged(string newValue)
        {
            try
            {
                SortByRange = newValue;

            }
            catch (Exception ex)
            {
                _log.Error("Page Name: WallboardSettings.razor; Method: SortByRangeValueChanged, Error Message:" + ex.Message);
            }
        }
        /// <summary>
        /// Holds "ASC" or "DESC", defaulting to "ASC" in BindControlValues.
        /// </summary>
        private void SortOrderTypeValueChanged(string newValue)
        {
            try
            {
                SortOrderType = newValue;

            }
            catch (Exception ex)
            {
                _log.Error("Page Name: WallboardSettings.razor; Method: SortOrderTypeValueChanged, Error Message:" + ex.Message);
            }
        }

        /// <summary>
        /// Keeps the box value, the list values and the comma string in step. For example ["",
        /// "Sales", "Support"] joins to ",Sales,Support", and one leading comma is cut to give
        /// "Sales,Support".
        /// </summary>
        private void SelectedItemsChanged(IEnumerable<string> selectedItems)
        {
            try
            {
                ListOfValues = selectedItems;
                SelectedItems = selectedItems;
                // Only a single leading comma is removed, so ",,A" becomes ",A". Null input makes
                // ToArray throw, and the error is logged.
                var SelectedExtensionGrouplist = string.Format("{0}", string.Join(",", SelectedItems.ToArray()));
                if (SelectedExtensionGrouplist.StartsWith(","))
                {
                    SelectedExtensionGrouplist = SelectedExtensionGrouplist.Substring(1);
                }
                SelectedExtensionGroupList = SelectedExtensionGrouplist;
                InvokeAsync(StateHasChanged);

            }
            catch (Exception ex)
            {
                _log.Error("Page: WallboardSettings.razor.cs; Method:SelectedItemsChanged() : " + ex.Message);
            }
        }
        /// <summary>
        /// Same steps as SelectedItemsChanged, but through the SelectedGroupItems setter, which
        /// also rebuilds filterGroupList.
        /// </summary>
        private void SelectedVisibleItemsChanged(IEnumerable<string> selectedItems)
        {
            try
            {
                VisibleValues = selectedItems;
                SelectedGroupItems = selectedItems;
                var SelectedExtensionGrouplist = string.Format("{0}", string.Join(",", SelectedGroupItems.ToArray()));
                if (SelectedExtensionGrouplist.StartsWith(","))
                {
                    SelectedExtensionGrouplist = SelectedExtensionGrouplist.Substring(1);
                }
                SelectedVisibleExtGroupList = SelectedExtensionGrouplist;
                InvokeAsync(StateHasChanged);

            }
            catch (Exception ex)
            {
                _log.Error("Page: WallboardSettings.razor.cs; Method:SelectedVisibleItemsChanged() : " + ex.Message);
            }
        }

        // Handle the Timezone Change
        private void TimeZoneValueChanged(AllTimeZones value)
        {
            try
            {
                // A cleared selection (null) is ignored, so both the page and settings keep the
                // last zone. A real pick is written to settings at once, before Save is pressed.
                if (value != null)
                {
                    selectedTimeZone = value;
                    var selectedTimezoneId = selectedTimeZone.TimeZoneId;

                    // Ensure only the TimeZoneId is being saved
                    _mySettings.SelectedTimezone = selectedTimezoneId;
                    _log.Information($"Timezone selected and saved: {selectedTimezoneId} with offset {selectedTimeZone.offset}");
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page Name: WallboardSettings.razor; Method: TimeZoneValueChanged, Error Message:" + ex.Message);
            }
        }


        /// <summary>
        /// The relay service is used only by SaveChanges, to switch the scheduler on or off for the
        /// chosen work hour type.
        /// </summary>
        [Inject] private _BRIVOLIA_Competitive_Wallboard.Services.WallboardServiceLibrary _relayService { get; set; }
        /// <summary>
        /// The two data services handle groups, cultures, recalculation and the call log summary.
        /// Both are nullable and are dereferenced without checks.
        /// </summary>
        [Inject] private _BRIVOLIA_Competitive_Wallboard.Services.IDbAccess? _dbAccess { get; set; }
        [Inject] private _BRIVOLIA_Competitive_Wallboard.Services.IDataAccess? _dataAccess { get; set; }
        /// <summary>
        /// The shared settings object that both loading and saving read and write. Several handlers
        /// write to it before Save, such as the time zone pickers and the popup colour.
        /// </summary>
        [Inject] private _BRIVOLIA_Competitive_Wallboard.Settings.IUserSettings _mySettings { get; set; }

        [Inject] private IJSRuntime JsRuntime { get; set; }
        #region[class]
        /// <summary>
        /// A wrapper that pairs one department name with a type, used for objExtGroupInfoData and
        /// by GetListBoxValues.
        /// </summary>
        public class GroupItem
        {
            public string GroupName { get; set; }
        }
        #endregion
    }
}

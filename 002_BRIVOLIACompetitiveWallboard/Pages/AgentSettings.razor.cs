/*
 * Runs a Blazor page where a logged-in user picks an extension group, edits each agent's settings
 * and quotas in an editable DevExpress grid, sets a message for the group, and uploads agent photo
 * files. OnInitializedAsync checks the session login, prepares an upload folder and a copy folder
 * under wwwroot, picks a starting group from configuration, narrows the combo box list, then loads
 * that group's agents through DataAccess. The selected group in extGroup is shared state: grid
 * saves, message reads and writes, the sync checkbox and every reload use it, and OnSelectExtGroup
 * replaces it. Uploaded files go into an "Agent" subfolder of the configured file location.
 * FileList then rebuilds the photo-name choices for the grid's Photo editor and copies image files
 * under wwwroot.
 */
using _BRIVOLIA_Competitive_Wallboard.Models;
using _BRIVOLIA_Competitive_Wallboard.Services;
using _BRIVOLIA_Competitive_Wallboard.Settings;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Hosting;
using Microsoft.JSInterop;
using PrireDor.Models.TcxClones;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using LanvoLix.Common;
using System.Threading.Tasks;

namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    /// <summary>
    /// Page served at /AgentSettings inside MainLayout. All of its markup comes from the
    /// BuildRenderTree override below rather than from a markup file, so UI changes are made there.
    /// </summary>
    [Layout(typeof(Shared.MainLayout))]
    [Route("/AgentSettings")]
    public class AgentSettings : ComponentBase
    {
        /// <summary>
        /// Drives the popup's Visible parameter. The upload handlers set it to true, and the
        /// popup's VisibleChanged callback writes the closed state back when the user dismisses it.
        /// </summary>
        private bool PopupVisibleSave { get; set; } = false;
        [Inject] DataAccess _dataAccess { get; set; }

        /// <summary>
        /// Filled by the component reference capture when the grid renders, so it is null before
        /// the first render.
        /// </summary>
        private IGrid Grid;
        /// <summary>
        /// Group name that scopes all data calls on this page. OnInitializedAsync sets it, the
        /// combo box replaces it, and it is passed to grid saves, message reads and writes, and
        /// agent reloads.
        /// </summary>
        private string extGroup;
        /// <summary>
        /// Bound to the sync checkbox. AddorUpdateAgent sets it from the click and check sets it
        /// back to false once the sync has run, so the box does not stay ticked.
        /// </summary>
        private bool chkAgent { get; set; } = false;
        private CheckBoxContentAlignment Alignment { get; set; } = CheckBoxContentAlignment.Near;
        /// <summary>
        /// Grid rows for extGroup. It stays null, giving an empty grid, while no group is selected.
        /// </summary>
        protected List<AgentData>? agentInfo;
        private LabelPosition LabelPosition { get; set; }
        private string? GlobalPath { get; set; }
        private string? GroupMessage { get; set; }
        private int SelectedFilesCount { get; set; }
        private string? selectedExtGroup { get; set; }
        private IEnumerable<UploadFileInfo>? selectedFiles { get; set; }
        private List<Group> ExtGroupList { get; set; }
        /// <summary>
        /// Choices for the Photo column editor. FileList rebuilds it with an empty first entry so a
        /// photo can be cleared.
        /// </summary>
        private List<string>? fileNameInfo;
        /// <summary>
        /// Upload folder (FileLocationPath plus "Agent") that FileList scans for file names.
        /// </summary>
        private string logsRootPath { get; set; }
        /// <summary>
        /// Folder under wwwroot where FileList copies image files.
        /// </summary>
        private string wwwRootPath { get; set; }
        /// <summary>
        /// Sorted group names shown in the combo box, already filtered by the visibility and
        /// restriction settings.
        /// </summary>
        private IEnumerable<string> objExtGroupInfo { get; set; }
        /// <summary>
        /// Value read from session storage; an empty value sends the user to the login page.
        /// </summary>
        private string? LoginUser;
        [Inject] AuthenticationStateProvider AuthenticationStateProvider { get; set; }
        private ClaimsPrincipal Login { get; set; }
        [Inject] Blazored.SessionStorage.ISessionStorageService sessionStorage { get; set; }
        [Inject] NavigationManager _NavManager { get; set; }

        #region Layout

        /// <summary>
        /// Builds the page in order: a top row with the sync checkbox, the group message box, the
        /// file input and the group combo box, then the agent grid, the success popup and a style
        /// block. Each integer passed to a builder call is a render tree sequence value. The diff
        /// relies on it staying fixed for each call site, so keep existing values and give new
        /// elements unused ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row align-items-center");
            builder.AddAttribute(2, "style", "margin-bottom: 15px;");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-md-2");
            builder.OpenComponent<DxCheckBox<bool>>(5);
            builder.AddComponentParameter(6, "LabelPosition", LabelPosition);
            builder.AddComponentParameter(7, "Alignment", Alignment);
            builder.AddComponentParameter(8, "Checked", chkAgent);
            // Clicking the box runs the full agent sync in AddorUpdateAgent, which clears the box
            // afterwards, so it acts as a one-shot trigger.
            builder.AddComponentParameter(9, "CheckedChanged", EventCallback.Factory.Create<bool>(this, AddorUpdateAgent));
            builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(content => content.AddContent(11, "Add/Update Agents from BRIVOLIA")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "col-md-3");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "d-flex align-items-center");
            builder.AddMarkupContent(16, "<label for=\"tbOverview\" class=\"mb-0 me-2\" style=\"white-space: nowrap; min-width: 130px;\">Dept Message:</label>\r\n            ");
            builder.OpenComponent<DxTextBox>(17);
            builder.AddComponentParameter(18, "Text", GroupMessage);
            // Each TextChanged event writes the new text to the data store for the current group
            // through onAddGroupMessage. Nothing is buffered on the page.
            builder.AddComponentParameter(19, "TextChanged", EventCallback.Factory.Create<string>(this, newValue => onAddGroupMessage(newValue)));
            builder.AddComponentParameter(20, "InputId", "tbOverview");
            builder.AddComponentParameter(21, "style", "width: 100%; max-width: 200px;");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "col-md-2");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "d-flex align-items-center");
            builder.AddAttribute(26, "style", "margin-top: -18px;");
            // Single-file input with a 15,000,000 byte limit. The myDxUpload CSS rule below hides
            // the upload button panel, so selecting a file reaches OnInputFileChange, which saves
            // the file at once. OnFilesUploading covers the upload-button path with the same
            // logic.
            builder.OpenComponent<DxFileInput>(27);
            builder.AddComponentParameter(28, "UploadMode", UploadMode.OnButtonClick);
            builder.AddComponentParameter(29, "ShowFileList", false);
            builder.AddComponentParameter(30, "AllowMultiFileUpload", false);
            builder.AddComponentParameter(31, "CssClass", "myDxUpload");
            builder.AddComponentParameter(32, "MaxFileSize", 15000000);
            builder.AddComponentParameter(33, "SelectedFilesChanged", EventCallback.Factory.Create<IEnumerable<UploadFileInfo>>(this, OnInputFileChange));
            builder.AddComponentParameter(34, "FilesUploading", EventCallback.Factory.Create<FilesUploadingEventArgs>(this, OnFilesUploading));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "col-md-5");
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "d-flex align-items-center");
            builder.AddMarkupContent(39, "<label for=\"cbOverview\" class=\"mb-0 me-2\" style=\"white-space: nowrap; min-width: 150px;\">Extension Dept Name:</label>\r\n            ");
            // Group picker with a virtualized list and contains-filtering. Value is extGroup, so
            // it shows the group chosen during initialization, and ValueChanged reloads the grid
            // and message through OnSelectExtGroup.
            builder.OpenComponent<DxComboBox<string, string>>(40);
            builder.AddComponentParameter(41, "Data", objExtGroupInfo);
            builder.AddComponentParameter(42, "Value", extGroup);
            builder.AddComponentParameter(43, "ListRenderMode", ListRenderMode.Virtual);
            builder.AddComponentParameter(44, "FilteringMode", DataGridFilteringMode.Contains);
            builder.AddComponentParameter(45, "ValueChanged", EventCallback.Factory.Create<string>(this, newValue => OnSelectExtGroup(newValue)));
            builder.AddComponentParameter(46, "InputId", "cbOverview");
            builder.AddComponentParameter(47, "style", "width: 100%; max-width: 350px;");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "row");
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "col-md-12 mt-2");
            // Agent grid keyed on Extension, so each row's extension must be unique. Cells are
            // edited in place, and committed edits arrive at Grid_EditModelSaving, which writes
            // them and reloads the rows.
            builder.OpenComponent<DxGrid>(52);
            builder.AddComponentParameter(53, "PageSize", 15);
            builder.AddComponentParameter(54, "Data", agentInfo);
            builder.AddComponentParameter(55, "KeyFieldName", "Extension");
            builder.AddComponentParameter(56, "ValidationEnabled", true);
            builder.AddComponentParameter(57, "EditMode", GridEditMode.EditCell);
            builder.AddComponentParameter(58, "KeyboardNavigationEnabled", true);
            builder.AddComponentParameter(59, "EditModelSaving", EventCallback.Factory.Create<GridEditModelSavingEventArgs>(this, Grid_EditModelSaving));
            builder.AddComponentParameter(60, "CustomizeEditModel", EventCallback.Factory.Create<GridCustomizeEditModelEventArgs>(this, Grid_CustomizeEditModel));
            // Passed as a plain Action, so Grid_CustomizeElement runs synchronously for each
            // element the grid renders.
            builder.AddComponentParameter(61, "CustomizeElement", new Action<GridCustomizeElementEventArgs>(Grid_CustomizeElement));
            builder.AddComponentParameter(62, "style", "margin-bottom:15px");
            builder.AddComponentParameter(63, "ShowGroupPanel", false);
            builder.AddComponentParameter(64, "ShowFilterRow", true);
            builder.AddComponentParameter(65, "AutoExpandAllGroupRows", true);
            builder.AddComponentParameter(66, "FilterMenuButtonDisplayMode", GridFilterMenuButtonDisplayMode.Always);
            builder.AddComponentParameter(67, "PageSizeSelectorVisible", true);
            builder.AddComponentParameter(68, "PageSizeSelectorItems", new int[] { 15, 30, 50, 75, 100 });
            builder.AddComponentParameter(69, "PageSizeSelectorAllRowsItemVisible", true);
            builder.AddComponentParameter(70, "PagerPosition", GridPagerPosition.Bottom);
            builder.AddComponentParameter(71, "Columns", (RenderFragment)BuildGridColumns);
            builder.AddComponentReferenceCapture(72, value => Grid = (DxGrid)value);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<DxPopup>(73);
            builder.AddComponentParameter(74, "HeaderText", "Success");
            builder.AddComponentParameter(75, "CloseOnOutsideClick", false);
            // The body text comes from TextMessage, which the upload handlers set before making
            // the popup visible.
            builder.AddComponentParameter(76, "BodyText", TextMessage);
            builder.AddComponentParameter(77, "Visible", PopupVisibleSave);
            builder.AddComponentParameter(78, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { PopupVisibleSave = value; }));
            builder.CloseComponent();

            // Inline stylesheet whose colors are spliced in from _mySettings (PopupColor,
            // GridColor, GridTextColor) on each render. Changing those values restyles the popup
            // header, grid header and upload button on the next render.
            builder.OpenElement(79, "style");
            builder.AddAttribute(80, "type", "text/css");
            builder.AddMarkupContent(81, "\r\n    .dxbl-modal > .dxbl-modal-root > .dxbl-popup > .dxbl-modal-content > .dxbl-modal-header,\r\n    .dxbl-modal > .dxbl-modal-root > .dxbl-popup > .dxbl-modal-content .dxbl-popup-header > .dxbl-modal-header {\r\n    color: white !important;\r\n    background-color: ");
            builder.AddContent(82, _mySettings.PopupColor);
            builder.AddMarkupContent(83, " !important;\r\n    }\r\n    /*  .dxbl-upload-file-view{\r\n    visibility:hidden;\r\n    display: none;\r\n    }\r\n    .dxbl-upload-button-panel{\r\n    visibility:hidden;\r\n    display: none;\r\n    } */\r\n    .myDxUpload .dxbl-upload-button-panel {\r\n    visibility: hidden ;\r\n    }\r\n    tcxspan {\r\n    pointer-events: none !important;\r\n    display: inline !important;\r\n    text-decoration: none !important;\r\n    }\r\n\r\n    .dxbl-grid-header-row {\r\n    background-color: ");
            builder.AddContent(84, _mySettings.GridColor);
            builder.AddMarkupContent(85, ";\r\n        color: ");
            builder.AddContent(86, _mySettings.GridTextColor);
            builder.AddMarkupContent(87, " !important;\r\n    }\r\n\r\n    .spacing {\r\n    margin-bottom: 10px; /* Adjust as needed */\r\n    }\r\n\r\n    .alt-item {\r\n    background-color: color-mix(in srgb, var(--bs-gray-300), transparent 50%);\r\n    }\r\n\r\n    .alt-item > td {\r\n    --dxbl-grid-bg: color-mix(in srgb, var(--bs-gray-300), transparent 50%);\r\n    }\r\n\r\n    .header-bold span {\r\n    font-weight: 700;\r\n    }\r\n\r\n    .no-hover .dx-toolbar-item:hover {\r\n    background-color: transparent;\r\n    color: inherit;\r\n    }\r\n\r\n    .Delete {\r\n    background-image: url('/delete.png');\r\n    background-size: cover; /* Adjust as needed */\r\n    background-repeat: no-repeat; /* Adjust as needed */\r\n    background-color: transparent;\r\n    width: 30px; /* Adjust width and height as needed */\r\n    height: 30px;\r\n    }\r\n\r\n    .dxbl-grid-header-row {\r\n    background-color: ");
            builder.AddContent(88, _mySettings.GridColor);
            builder.AddMarkupContent(89, ";\r\n    color: white;\r\n    }\r\n\r\n    .toolbar-right {\r\n    float: right;\r\n    }\r\n\r\n\r\n\r\n    .dxbl-popup-header {\r\n    background: white !important;\r\n    border: white !important;\r\n    }\r\n\r\n    .form-group {\r\n    margin-bottom: 0rem !important;\r\n    }\r\n\r\n    .top-row {\r\n    height: 3.5rem;\r\n    }\r\n\r\n    tfoot {\r\n    color: black;\r\n    font-size: 17px;\r\n    }\r\n\r\n    .main {\r\n    overflow: hidden;\r\n    overflow-x: scroll;\r\n    }\r\n\r\n    th {\r\n    padding-bottom: 25px;\r\n    word-break: break-word;\r\n    line-height: 1.1;\r\n    text-align: center;\r\n    font-weight: normal !important;\r\n    }\r\n\r\n    th, td {\r\n    text-align: left;\r\n    padding: 8px;\r\n    }\r\n\r\n    /* table {\r\n    border-collapse: collapse;\r\n    border-spacing: 0;\r\n    width: 100%;\r\n    border: 1px solid #ddd;\r\n    } */\r\n\r\n    tr:nth-child(even) {\r\n    background-color: #E5E7E9;\r\n    }\r\n\r\n    .table thead th {\r\n    border-left: 1px solid #dee2e6;\r\n    /*background: #0078d4;*/\r\n    color: white;\r\n    font-size: 14px;\r\n    font-weight: normal;\r\n    font-family: 'Source Sans Pro', 'Helvetica Neue', Helvetica, Arial, sans-serif !important;\r\n    }\r\n\r\n    .table td {\r\n    text-align: center;\r\n    padding: 0;\r\n    border-left: 1px solid #dee2e6;\r\n    }\r\n\r\n    .pl-4, .px-4 {\r\n    padding-left: 0.5rem !important;\r\n    }\r\n\r\n    html, body {\r\n    font-family: 'Source Sans Pro', 'Helvetica Neue', Helvetica, Arial, sans-serif !important;\r\n    font-size: 14px;\r\n    font-weight: 300;\r\n    color: rgb(88, 102, 110);\r\n    background-color: #F0F3F4;\r\n    }\r\n\r\n    ul ul a {\r\n    font-size: 0.9em !important;\r\n    padding-left: 30px !important;\r\n    background: #6d7fcc;\r\n    }\r\n\r\n    ul.CTAs {\r\n    padding: 20px;\r\n    }\r\n\r\n    ul.CTAs a {\r\n    text-align: center;\r\n    font-size: 0.9em !important;\r\n    display: block;\r\n    border-radius: 5px;\r\n    margin-bottom: 5px;\r\n    }\r\n\r\n    a.download {\r\n    background: #fff;\r\n    color: #7386D5;\r\n    }\r\n\r\n    a.article,\r\n    a.article:hover {\r\n    background: #6d7fcc !important;\r\n    color: #fff !important;\r\n    }\r\n\r\n    /* ---------------------------------------------------\r\n    CONTENT STYLE\r\n    ----------------------------------------------------- */\r\n\r\n    #content {\r\n    width: 100%;\r\n    padding: 20px;\r\n    min-height: 100vh;\r\n    transition: all 0.3s;\r\n    }\r\n\r\n    /* ---------------------------------------------------\r\n    MEDIAQUERIES\r\n    ----------------------------------------------------- */\r\n\r\n\r\n    .col-sm-3 {\r\n    max-width: 100% !important;\r\n    }\r\n\r\n    .table thead th {\r\n    border-left: 1px solid #dee2e6;\r\n    border-bottom: 1px solid #dee2e6 !important;\r\n    text-align: center;\r\n    }\r\n    .highlighted-item > td {\r\n    background-color: var(--bs-danger-border-subtle)\r\n}\r\n.highlighted-item > td:first-child {\r\n    background-color: transparent;\r\n}\r\n\r\n    .dxbl-upload-select-btn{\r\n        color: ");
            builder.AddContent(90, _mySettings.GridTextColor);
            builder.AddMarkupContent(91, " !important;\r\n    }\r\n");
            builder.CloseElement();
        }

        /// <summary>
        /// Defines 17 grid columns: read-only Extension, Agent Name with a tooltip, Active, twelve
        /// quota columns, a Photo editor fed by the upload folder, and a read-only Picture preview.
        /// </summary>
        private void BuildGridColumns(RenderTreeBuilder columns)
        {
            columns.OpenComponent<DxGridDataColumn>(0);
            columns.AddComponentParameter(1, "FieldName", "Extension");
            columns.AddComponentParameter(2, "Caption", "Extension");
            columns.AddComponentParameter(3, "Visible", true);
            columns.AddComponentParameter(4, "ReadOnly", true);
            columns.CloseComponent();

            columns.OpenComponent<DxGridDataColumn>(5);
            columns.AddComponentParameter(6, "FieldName", "AgentName");
            columns.AddComponentParameter(7, "Caption", "Agent Name");
            columns.AddComponentParameter(8, "Visible", true);
            columns.AddComponentParameter(9, "ReadOnly", false);
            // The span's title repeats the name, so the full name appears as a tooltip on hover.
            columns.AddComponentParameter(10, "CellDisplayTemplate", (RenderFragment<GridDataColumnCellDisplayTemplateContext>)(context => cell =>
            {
                if (context.DataItem is AgentData agent)
                {
                    cell.OpenElement(11, "span");
                    cell.AddAttribute(12, "title", agent.AgentName);
                    cell.AddContent(13, agent.AgentName);
                    cell.CloseElement();
                }
            }));
            columns.CloseComponent();

            columns.OpenComponent<DxGridDataColumn>(14);
            columns.AddComponentParameter(15, "FieldName", "Active");
            columns.AddComponentParameter(16, "Caption", "Active");
            columns.AddComponentParameter(17, "Visible", true);
            columns.AddComponentParameter(18, "ReadOnly", false);
            columns.AddComponentParameter(19, "MinWidth", 30);
            columns.CloseComponent();

            // Each quota column is built inside its own region, so the helper can reuse the same
            // inner sequence values. The values 20 to 31 passed here only need to be unique within
            // this builder.
            AddQuotaColumn(columns, 20, "QuotaDay", "Outbound Calls/Day Quota");
            AddQuotaColumn(columns, 21, "QuotaWeek", "Outbound Calls/Week Quota");
            AddQuotaColumn(columns, 22, "QuotaMonth", "Outbound Calls/Month Quota");
            AddQuotaColumn(columns, 23, "InBoundDayQuota", "Inbound Calls/Day Quota");
            AddQuotaColumn(columns, 24, "InBoundWeekQuota", "Inbound Calls/Week Quota");
            AddQuotaColumn(columns, 25, "InBoundMonthQuota", "Inbound Calls/Month Quota");
            AddQuotaColumn(columns, 26, "OutboundMinutesDayQuota", "Outbound/Minutes/Day Quota");
            AddQuotaColumn(columns, 27, "OutboundMinutesWeekQuota", "Outbound/Minutes/Week Quota");
            AddQuotaColumn(columns, 28, "OutboundMinutesMonthQuota", "Outbound/Minutes/Month Quota");
            AddQuotaColumn(columns, 29, "InboundMinutesDayQuota", "Inbound/Minutes/Day Quota");
            AddQuotaColumn(columns, 30, "InboundMinutesWeekQuota", "Inbound/Minutes/Week Quota");
            AddQuotaColumn(columns, 31, "InboundMinutesMonthQuota", "Inbound/Minutes/Month Quota");

            columns.OpenComponent<DxGridDataColumn>(32);
            columns.AddComponentParameter(33, "FieldName", "Photo");
            columns.AddComponentParameter(34, "Caption", "Photo");
            // The Photo editor is a combo box over fileNameInfo, the files found in the upload
            // folder. The chosen name is sent to UpdateAgentImage when the row is saved.
            columns.AddComponentParameter(35, "EditSettings", (RenderFragment)(settings =>
            {
                settings.OpenComponent<DxComboBoxSettings>(36);
                settings.AddComponentParameter(37, "Data", fileNameInfo);
                settings.AddComponentParameter(38, "FilteringMode", DataGridFilteringMode.Contains);
                settings.CloseComponent();
            }));
            columns.CloseComponent();

            columns.OpenComponent<DxGridDataColumn>(39);
            columns.AddComponentParameter(40, "FieldName", "Picture");
            columns.AddComponentParameter(41, "Caption", "Picture");
            columns.AddComponentParameter(42, "ReadOnly", true);
            // Shows the stored Picture through the relative URL "api/image/" plus its value at 70
            // by 70 pixels. A null or whitespace Picture renders an empty span instead.
            columns.AddComponentParameter(43, "CellDisplayTemplate", (RenderFragment<GridDataColumnCellDisplayTemplateContext>)(CellDisplayContext => cell =>
            {
                if (CellDisplayContext.DataItem is AgentData agent && !string.IsNullOrWhiteSpace(agent.Picture))
                {
                    cell.OpenElement(44, "img");
                    cell.AddAttribute(45, "src", "api/image/" + agent.Picture);
                    cell.AddAttribute(46, "alt", "Fabrikam");
                    cell.AddAttribute(47, "style", "cursor: pointer; width: 70px; height: 70px;");
                    cell.CloseElement();
                    return;
                }
                cell.AddMarkupContent(48, "<span></span>");
            }));
            columns.CloseComponent();
        }

        /// <summary>
        /// Adds one numeric quota column. OpenRegion starts a fresh sequence space, so every call
        /// can use sequence values 0 to 5 without clashing. The spin editor has a minimum of 0, so
        /// negative quotas cannot be entered through it.
        /// </summary>
        private static void AddQuotaColumn(RenderTreeBuilder columns, int sequence, string fieldName, string caption)
        {
            columns.OpenRegion(sequence);
            columns.OpenComponent<DxGridDataColumn>(0);
            columns.AddComponentParameter(1, "FieldName", fieldName);
            columns.AddComponentParameter(2, "Caption", caption);
            columns.AddComponentParameter(3, "EditSettings", (RenderFragment)(settings =>
            {
                settings.OpenComponent<DxSpinEditSettings>(4);
                settings.AddComponentParameter(5, "MinValue", (object)0);
                settings.CloseComponent();
            }));
            columns.CloseComponent();
            columns.CloseRegion();
        }

        #endregion

        /// <summary>
        /// Odd VisibleIndex data rows get the alt-item class, so with indices 0, 1, 2, 3 the second
        /// and fourth rows are shaded. Group rows get a light grey background and bold text. Errors
        /// are logged and not rethrown, so a styling failure does not stop the grid from rendering.
        /// </summary>
        private void Grid_CustomizeElement(GridCustomizeElementEventArgs e)
        {
            try
            {
                if (e.ElementType == GridElementType.DataRow && e.VisibleIndex % 2 == 1)
                {
                    e.CssClass = "alt-item";
                }

                if (e.ElementType == GridElementType.GroupRow)
                {
                    e.Style = "background-color: rgba(0, 0, 0, 0.08)";
                    e.CssClass = "header-bold";
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page Name: VoicemailBrowser.razor; Method: Grid_CustomizeElement, Error: " + ex.Message);
            }
        }
        private void Grid_CustomizeEditModel(GridCustomizeEditModelEventArgs e)
        {
            try
            {
                if (e.IsNew)
                {
                    var item = (AgentData)e.EditModel;
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page Name:Escalation.razor; Method: Grid_CustomizeEditModel, ERROR: " + ex.Message);
            }
        }
        /// <summary>
        /// Only existing rows are written: UpdateAgentStatusDetails stores the row's fields for the
        /// current group, then UpdateAgentImage stores the chosen photo name with the extension and
        /// agent name. The rows are reloaded afterwards, even for a new row that wrote nothing, so
        /// the grid shows what the store now holds.
        /// </summary>
        private async Task Grid_EditModelSaving(GridEditModelSavingEventArgs e)
        {
            try
            {
                var editModel = (AgentData)e.EditModel;
                if (editModel != null)
                {
                    if (!e.IsNew)
                    {
                        _dataAccess.UpdateAgentStatusDetails(editModel, extGroup);
                        _dataAccess.UpdateAgentImage(editModel.Photo, editModel.Extension, editModel.AgentName);
                    }
                    await UpdateDataAsync();
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page Name:Escalation.razor; Method: Grid_EditModelSaving, ERROR: " + ex.Message);
            }
        }
        /// <summary>
        /// Re-reads the current group's agents and re-renders. On failure the error is logged and
        /// the grid keeps its previous rows.
        /// </summary>
        private async Task UpdateDataAsync()
        {
            try
            {
                agentInfo = await _dataAccess.GetAllAgentData(extGroup);
                StateHasChanged();
            }
            catch (Exception ex)
            {
                _log.Error("Page Name:Escalation.razor; Method: UpdateDataAsync, ERROR: " + ex.Message);
            }
        }

        #region Main

        /// <summary>
        /// Runs once per page instance in this order: login check, folder setup, starting group,
        /// file list, group message, group list filtering, then the agent load. Any exception stops
        /// the remaining steps and is only logged, so the page renders with whatever state was set
        /// before it.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // An empty "LoginExtension" session value sends the user to /Login with a full
                // page load and ends initialization before any folder or data work.
                var user = await sessionStorage.GetItemAsync<string>("LoginExtension");
                LoginUser = user;

                if (string.IsNullOrEmpty(LoginUser))
                {
                    _NavManager.NavigateTo("/Login", true);
                    return;
                }
                // Makes sure the upload folder exists, so later uploads and FileList's scan have a
                // target.
                logsRootPath = Path.Combine(_mySettings.FileLocationPath, "Agent").Safe();
                if (!(Directory.Exists(Path.Combine(_mySettings.FileLocationPath, "Agent").Safe())))
                {
                    Directory.CreateDirectory(Path.Combine(_mySettings.FileLocationPath, "Agent").Safe());
                }

                wwwRootPath = Path.Combine(Environment.ContentRootPath, "wwwroot", "Agent").Safe();
                if (!Directory.Exists(Path.Combine(wwwRootPath, "Agent").Safe()))
                {
                    Directory.CreateDirectory(Path.Combine(wwwRootPath, "Agent").Safe());
                }

                // A configured query-string group name takes priority over the default
                // ExtensionGroup setting.
                if (!string.IsNullOrEmpty(_mySettings.QueueryStringExtGroupName))
                {
                    extGroup = _mySettings.QueueryStringExtGroupName;
                }
                else
                {
                    extGroup = _mySettings.ExtensionGroup;
                }
                // GetGroupMessage is async void, so this call returns at its first await and
                // GroupMessage is filled in later, with its own re-render.
                FileList();
                GetGroupMessage();
                AuthenticationState authenticationState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
                Login = authenticationState.User;
                // The login extension is the part of the identity name before the first space. For
                // example, "101 Front Desk" gives "101", and a name with no space is used whole.
                var LoginExtension = Login.Identity.Name.IndexOf(" ") >= 0 ? Login.Identity.Name.Substring(0, Login.Identity.Name.IndexOf(" ")).ToString() : Login.Identity.Name;

                // Configured visible groups, split on commas. Entries are compared exactly as
                // split, including any spaces around them.
                string[] GroupListData = _mySettings.VisibleExtensionGroupList.Split(',');
                var GroupList = new List<string>();
                // When RestrictDpEnable is exactly the string "True", only groups linked to the
                // login extension are offered. Otherwise all known groups are used. Either way the
                // result is intersected with the configured list, which keeps that list's order
                // and drops duplicates.
                if (_mySettings.RestrictDpEnable == "True")
                {
                    if (GroupListData.Count() > 0)
                    {
                        var ExtGroupList = await _dataAccess.GetExtensionGroupsList(LoginExtension);

                        GroupList = GroupListData.Intersect(ExtGroupList).ToList();
                    }
                }
                else
                {
                    if (GroupListData.Count() > 0)
                    {
                        var ExtGroupList = await _dataAccess.GetGroupsList();
                        GroupList = GroupListData.Intersect(ExtGroupList).ToList();
                    }
                }
                // If the starting group is not allowed, the first allowed group (in configured
                // order, before sorting) is used instead. With an empty allowed list, extGroup
                // keeps its configured value.
                if (!GroupList.Contains(extGroup) && GroupList.Count() > 0)
                {
                    extGroup = GroupList.First();
                }
                // With no group selected, an empty entry is added so the combo box has a blank
                // choice. It stays first after sorting, because the empty string sorts before any
                // name.
                if (string.IsNullOrEmpty(extGroup))
                {
                     GroupList.Insert(0, "");
                }
                objExtGroupInfo = GroupList.OrderBy(x => x).ToList();
                // Agents are loaded only when a group is set; otherwise agentInfo stays null and
                // the grid is empty.
                if (!string.IsNullOrEmpty(extGroup))
                {
                    agentInfo = await _dataAccess.GetAllAgentData(extGroup);
                }
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Page Name: Agent.razor.cs; Method: OnInitializedAsync(), ERROR: '{0}'", ex.Message));
            }
        }


        /// <summary>
        /// Loads the message for the current group and re-renders through InvokeAsync. Being async
        /// void, callers cannot await it, so the message appears after they have returned. Errors
        /// are caught here because callers have no way to observe them.
        /// </summary>
        public async void GetGroupMessage()
        {
            var groupName = extGroup;
            if (!string.IsNullOrEmpty(groupName))
            {
                try
                {
                    GroupMessage = await _dataAccess.GetGroupMessage(groupName);
                    await InvokeAsync(StateHasChanged);
                }
                catch (Exception ex)
                {
                    _log.Error(string.Format("Page Name: Agent.razor.cs; Method: GetGroupMessage(), ERROR: '{0}'", ex.Message));
                }
            }
        }

        /// <summary>
        /// Sets extGroup before loading, so later saves, message edits and syncs target the newly
        /// picked group. If the combo box reports null, e.ToString() throws before extGroup
        /// changes, and the error is only logged.
        /// </summary>
        private async void OnSelectExtGroup(string e)
        {
            try
            {
                extGroup = e.ToString();
                agentInfo = await _dataAccess.GetAllAgentData(e.ToString());
                GetGroupMessage();
                InvokeAsync(StateHasChanged);
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Page Name: AgentStatus.razor.cs; Method: OnSelectExtGroup(), ERROR: '{0}'", ex.Message));
            }
        }

        /// <summary>
        /// Runs the agent sync for the current group, awaiting each data step in turn: missing
        /// extensions, missing groups, agent status for the group, call log summary entries, then
        /// the grid reload. With an empty group name the data steps are skipped, but the checkbox
        /// is still reset.
        /// </summary>
        private async Task AddorUpdateAgent(bool value)
        {
            chkAgent = value;
            var groupName = extGroup.ToString();
            selectedExtGroup = extGroup.ToString();
            if (!string.IsNullOrEmpty(groupName))
            {
                await _dataAccess.GetMissingExtensions();
                await _dataAccess.GetMissingExtensionGroups();
                await _dataAccess.AddORUpdateAgentStatus(groupName);
                await _dataAccess.AddAExtensionsToCallLogSummary();
                agentInfo = await _dataAccess.GetAllAgentData(extGroup);
            }
            // Clears the checkbox so it returns to unchecked once the sync has finished.
            await check();
            StateHasChanged();
        }
        /// <summary>
        /// Sets chkAgent to false and re-renders. There is no await inside, so it completes
        /// synchronously.
        /// </summary>
        public async Task check()
        {
            try
            {
                chkAgent = false;
                StateHasChanged();
            }
            catch (Exception ex)
            {
                _log.Error(string.Concat("Method: check, Page:AgentStatus.razor.cs, ERROR: ", ex.Message));
            }
        }

        /// <summary>
        /// Stores value.ToString() as the message of the current group. With no group set nothing
        /// is stored, but the page still re-renders. As an async void handler it returns to its
        /// caller at the first await.
        /// </summary>
        public async void onAddGroupMessage(object value)
        {
            var groupName = extGroup;
            if (!string.IsNullOrEmpty(groupName))
            {
                await _dataAccess.UpdateGroupMessage(value.ToString(), groupName);
            }
            StateHasChanged();
        }
        protected void SelectedFilesChanged(IEnumerable<UploadFileInfo> files)
        {
            SelectedFilesCount = files.ToList().Count;
            InvokeAsync(StateHasChanged);
        }
        /// <summary>
        /// Saves each selected file into the Agent upload folder, recreating the folder first if
        /// needed. A file whose name fails GetUploadPath is skipped. An existing file with the same
        /// name is overwritten because of FileMode.Create. After each save the handler shows the
        /// green success popup, rebuilds the photo list and re-renders.
        /// </summary>
        async void OnInputFileChange(IEnumerable<UploadFileInfo> files)
        {
            if (!(Directory.Exists(Path.Combine(_mySettings.FileLocationPath, "Agent").Safe())))
            {
                Directory.CreateDirectory(Path.Combine(_mySettings.FileLocationPath, "Agent").Safe());
            }
            selectedFiles = files;
            foreach (var file in files)
            {
                // The cast gives access to OpenReadStream, which the base UploadFileInfo type here
                // does not expose.
                var file1 = (IFileInputSelectedFile)file;
                var path = GetUploadPath(file1.Name, _mySettings.FileLocationPath);
                if (path == null)
                {
                    continue;
                }
                using (var stream = new MemoryStream())
                {
                    using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
                    {
                        // Passing the file's own Size as the read limit lets the copy read the
                        // whole file without hitting the stream's default maximum.
                        using (var uploadedStream = file1.OpenReadStream(file1.Size))
                        {
                            await uploadedStream.CopyToAsync(fileStream);
                            stream.Close();
                            // Sets the popup header color on the shared settings object before
                            // showing the popup. The style block reads that color on the next
                            // render.
                            PopupVisibleSave = true; _mySettings.PopupColor = "#4CAF50"; TextMessage = "File uploaded successfully.";
                            FileList();
                            selectedFiles = null;
                            StateHasChanged();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same save steps as OnInputFileChange for files sent with the upload button, except it
        /// does not create the folder. Any failure is caught and logged, which stops the remaining
        /// files in that batch.
        /// </summary>
        async Task OnFilesUploading(FilesUploadingEventArgs args)
        {
            try
            {
                foreach (var file in args.Files)
                {
                    var path = GetUploadPath(file.Name, _mySettings.FileLocationPath);
                    if (path == null)
                    {
                        continue;
                    }
                    using (var stream = new MemoryStream())
                    {
                        using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
                        {
                            using (var uploadedStream = file.OpenReadStream(file.Size))
                            {
                                await uploadedStream.CopyToAsync(fileStream);
                                stream.Close();
                                PopupVisibleSave = true; _mySettings.PopupColor = "#4CAF50"; TextMessage = "File uploaded successfully.";
                                FileList();
                                selectedFiles = null;
                                StateHasChanged();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Error message:" + ex.Message);
            }
        }
        /// <summary>
        /// Rebuilds the photo choices: an empty entry first, then the name of every file in the
        /// upload folder, whatever its type. Files ending in .png, .jpg, .jpeg, .gif or .bmp (in
        /// any letter case) are also copied under wwwroot, overwriting earlier copies. For example,
        /// "Photo.JPG" is listed and copied, while "notes.txt" is only listed. A missing folder
        /// leaves just the empty entry.
        /// </summary>
        public void FileList()
        {
            fileNameInfo = new List<string>();
            fileNameInfo.Add("");
            var logs = GetLogFiles(logsRootPath);

            foreach (var log in logs)
            {
                fileNameInfo.Add((Path.GetFileName(log)));
                string ext = Path.GetExtension(log).ToLowerInvariant();
                if (ext != ".png" && ext != ".jpg" && ext != ".jpeg" && ext != ".gif" && ext != ".bmp")
                {
                    continue;
                }
                string filepath = Path.GetFileName(log).Safe();
                string destinationFile = Path.Combine(wwwRootPath, filepath).Safe();
                File.Copy(log, destinationFile, true);
            }
        }
        /// <summary>
        /// Keeps only the file-name part of the name and resolves it inside FileLocationPath/Agent.
        /// It returns null unless the result lies directly in that folder. For example, "sub/a.png"
        /// becomes "a.png" in the folder, while "..", "" or null resolve to the parent or the
        /// folder itself and give null. The check uses an ordinal comparison.
        /// </summary>
        private static string? GetUploadPath(string fileName, string fileLocationPath)
        {
            var baseFolder = Path.GetFullPath(Path.Combine(fileLocationPath, "Agent"));
            var path = Path.GetFullPath(Path.Combine(baseFolder, Path.GetFileName(fileName ?? string.Empty)));
            if (!path.StartsWith(baseFolder + Path.DirectorySeparatorChar, StringComparison.Ordinal))
            {
                return null;
            }
            return path.Safe();
        }
        /// <summary>
        /// Lists the top-level files of the folder. Any exception, such as a missing folder or
        /// denied access, results in an empty list.
        /// </summary>
        private static List<string> GetLogFiles(string logsRootPath)
        {
            try
            {
                return Directory.GetFiles(logsRootPath, "*").ToList();
            }
            catch (Exception)
            {
            }

            return new List<string>();
        }

        #endregion

        #region Inject

        /// <summary>
        /// Supplies ContentRootPath for building the wwwroot copy folder.
        /// </summary>
        [Inject] IWebHostEnvironment Environment { get; set; }
        [Inject] private IWebHostEnvironment env { get; set; }
        [Inject] private IJSRuntime JsRuntime { get; set; }
        [Inject] IUserSettings _mySettings { get; set; }
        [Inject] NavigationManager NavigationManager { get; set; }
        /// <summary>
        /// Logger tagged with this page type. Every catch block on the page writes to it.
        /// </summary>
        private readonly Serilog.ILogger _log = Log.ForContext<AgentSettings>();

        /// <summary>
        /// Combines FileLocationPath, the "Agent" folder and a file name into one path, the same
        /// folder that uploads are written to.
        /// </summary>
        public static class StaticAssetUtils
        {
            public static string GetImagePath(string fileName, string fileLocationPath)
            {
                fileLocationPath = Path.Combine(fileLocationPath, "Agent").Safe();
                return Path.Combine(fileLocationPath, fileName).Safe();
            }
        }
        /// <summary>
        /// Popup body text. The upload handlers set it, and BuildRenderTree passes it to the popup
        /// as BodyText.
        /// </summary>
        private string TextMessage { get; set; } = string.Empty;
        #endregion 
    }
}

/*
 * Renders the settings page as a DevExpress accordion of five collapsible sections, a single help
 * popup shared by all of them, and a page-wide style block coloured from the user settings
 * service. On first initialization the component reads the logged-in extension from browser
 * session storage. If none is stored, it forces a full reload to the login page. Each section
 * header carries a help icon whose click handler builds an HTML string, stores it in
 * SupportHelpText and sets SupportPopupVisible. The handlers are EventCallbacks bound to this
 * component, so the re-render that follows each click passes those fields into the popup. The
 * popup reports its own closes through VisibleChanged, which keeps the visibility flag and the
 * on-screen state in step.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DevExpress.Blazor;
using Serilog;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using _BRIVOLIA_Competitive_Wallboard.Settings;
using Microsoft.JSInterop;
using _BRIVOLIA_Competitive_Wallboard.Services;
using Blazored.SessionStorage;

namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    /// <summary>
    /// The Layout attribute wraps this page in MainLayout and the Route attribute maps the
    /// "/Settings" path to it. The render tree is built by hand in BuildRenderTree, so these
    /// attributes are what make the class a routable page.
    /// </summary>
    [Microsoft.AspNetCore.Components.Layout(typeof(_BRIVOLIA_Competitive_Wallboard.Shared.MainLayout))]
    [Microsoft.AspNetCore.Components.Route("/Settings")]
    public class GeneralSettings : ComponentBase
    {
        /// <summary>
        /// Browser session storage holds the login marker read in OnInitializedAsync. Session
        /// storage belongs to a single tab's session, so a tab that has no stored value is sent to
        /// the login page.
        /// </summary>
        [Inject] ISessionStorageService sessionStorage { get; set; }
        /// <summary>
        /// Used only for the redirect to /Login when no logged-in extension is found.
        /// </summary>
        [Inject] NavigationManager _NavManager { get; set; }
        /// <summary>
        /// Runs once on first initialization and acts as the login gate for this page.
        /// BuildRenderTree does not depend on LoginUser, so the accordion markup is produced
        /// whatever the outcome of this check.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // The read goes through the browser and is awaited, so it can throw if the storage
                // call fails. The catch below handles that case instead of letting the exception
                // escape initialization.
                string UserName = await sessionStorage.GetItemAsync<string>("LoginExtension");
                LoginUser = UserName;
                // IsNullOrEmpty treats an absent value and an empty stored string alike, and both
                // lead to the redirect. LoginUser is kept only for this test.
                if (string.IsNullOrEmpty(LoginUser))
                {
                    // Passing true forces a full browser load of /Login instead of client-side
                    // navigation, so the current in-browser app state is discarded rather than
                    // routed within.
                    _NavManager.NavigateTo("/Login", true);
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, without the stack trace. No redirect
                // follows a failure here, so the user stays on this page.
                _log.Error("Page:GeneralSettings; OnInitializedAsync Error: " + ex.Message);
            }
        }

        
        [Inject] NavigationManager? Navigation { get; set; }
        [Inject] WallboardServiceLibrary? _relayService { get; set; }
        [Inject] _BRIVOLIA_Competitive_Wallboard.Services.IDataAccess? _dataAccess { get; set; }
        /// <summary>
        /// Supplies GridColor, GridTextColor and TextHeaderColor. BuildRenderTree writes them into
        /// the style block on every render, and HelpIconRoles uses GridTextColor for the Reset
        /// label. Because they are read at render time, a changed setting appears on the next
        /// render of this page.
        /// </summary>
        [Inject] _BRIVOLIA_Competitive_Wallboard.Settings.IUserSettings _mySettings { get; set; }

        /// <summary>
        /// ForContext tags every entry written through this logger with this component's type as
        /// the source context, so messages from the catch blocks can be filtered by page.
        /// </summary>
        private Serilog.ILogger _log = Serilog.Log.ForContext<GeneralSettings>();

        [Inject]
        private IJSRuntime JsRuntime { get; set; }
        /// <summary>
        /// Multiple lets more than one accordion item stay expanded at the same time. It is passed
        /// unchanged as the accordion's ExpandMode parameter, so this is the place to change that
        /// behaviour for the whole page.
        /// </summary>
        private DevExpress.Blazor.AccordionExpandMode ExpandMode { get; set; } = DevExpress.Blazor.AccordionExpandMode.Multiple;
        /// <summary>
        /// Limits expanding and collapsing to the item's navigation button rather than the whole
        /// header. The header template also holds a clickable help icon, so its clicks are kept
        /// apart from toggling.
        /// </summary>
        private DevExpress.Blazor.AccordionExpandCollapseAction ExpandCollapseAction { get; set; } = DevExpress.Blazor.AccordionExpandCollapseAction.NavigationButtonClick;

        /// <summary>
        /// Header text of the help popup. It starts empty, and each help handler sets it to "Help"
        /// before showing the popup.
        /// </summary>
        private string HeaderName { get; set; } = string.Empty;
        /// <summary>
        /// HTML fragment shown in the popup body. It is rendered as raw markup, so the tags written
        /// by the help handlers become elements rather than visible text. Each handler replaces it
        /// wholesale rather than appending to it.
        /// </summary>
        private string SupportHelpText { get; set; } = string.Empty;

        /// <summary>
        /// Initial expanded state of each accordion item, passed as its Expanded parameter. All
        /// start false and no method in this class changes them, so every section starts collapsed.
        /// </summary>
        private bool isExpandedGeneralSetting = false;
        private bool isExpandedGridColumnSettingsSetting = false;
        private bool isExpandedSiteSetting = false;
        private bool isExpandedAgentSetting = false;
        /// <summary>
        /// This flag is the one passed as the Expanded parameter of the Roles item.
        /// </summary>
        private bool isExpandedLogs = false;
        /// <summary>
        /// Visibility of the shared help popup. The help handlers set it true, the OK button sets
        /// it false, and the popup's VisibleChanged callback writes back any close the popup
        /// performs itself, such as an outside click.
        /// </summary>
        private bool SupportPopupVisible = false;
        /// <summary>
        /// Holds the extension read from session storage. It is only tested for null or empty in
        /// OnInitializedAsync.
        /// </summary>
        private string LoginUser;

        /// <summary>
        /// Shared inline style for the five header help icons, so they are sized and spaced
        /// identically and show a pointer cursor that marks them as clickable.
        /// </summary>
        private const string HelpIconStyle = "width:18px; height:18px; vertical-align:middle; margin-left:10px; cursor:pointer;";

        /// <summary>
        /// Builds the page by hand in three top-level pieces: the accordion wrapper div, the help
        /// popup and the style element. Each integer argument is a sequence number that Blazor's
        /// diff uses to match frames between renders. They must stay fixed literals that rise in
        /// source order, here running from 0 to 137 across the nested lambdas. Every OpenElement or
        /// OpenComponent needs a matching Close call in reverse order, or the tree is malformed.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "demo-preventsel");
            // Accordion parameters are passed by name as strings. A misspelled name is not caught
            // at compile time and only surfaces at runtime, when the component receives its
            // parameters.
            builder.OpenComponent<DxAccordion>(2);
            builder.AddComponentParameter(3, "ExpandMode", ExpandMode);
            builder.AddComponentParameter(4, "ExpandCollapseAction", ExpandCollapseAction);
            builder.AddComponentParameter(5, "AnimationType", LayoutAnimationType.Slide);
            // Places each root item's expand button at the end of its header row. That button is
            // the only toggle, because ExpandCollapseAction is set to NavigationButtonClick.
            builder.AddComponentParameter(6, "RootItemExpandButtonDisplayMode", AccordionExpandButtonDisplayMode.End);
            builder.AddComponentParameter(7, "CssClass", "custom-accordion");
            // Items is a RenderFragment whose builder, named items, emits the five DxAccordionItem
            // components in display order: General, Grid Columns, Agent, Roles, Custom Branding.
            builder.AddAttribute(8, "Items", (RenderFragment)(items =>
            {
                // General
                items.OpenComponent<DxAccordionItem>(9);
                // Each item follows the same pattern: Text, Expanded, a spacing CssClass, a header
                // template with a help icon, and a content template wrapping one settings
                // component. A new section should copy this pattern with fresh, higher sequence
                // numbers.
                items.AddComponentParameter(10, "Text", "General");
                items.AddComponentParameter(11, "Expanded", isExpandedGeneralSetting);
                // accordion-item-spacing is defined in the style element at the end of this method
                // and adds a 10px bottom margin between items.
                items.AddComponentParameter(12, "CssClass", "accordion-item-spacing");
                // The IAccordionItemInfo context passed to the template is not read, so the header
                // looks the same whether the item is expanded or collapsed.
                items.AddAttribute(13, "HeaderTextTemplate", (RenderFragment<IAccordionItemInfo>)(context => header =>
                {
                    // The section icon and label are static, so they go in as one markup string.
                    // The help image is built element by element because markup content cannot
                    // carry a Blazor event handler.
                    header.AddMarkupContent(14, "<img src=\"Images/Settings.png\" alt=\"Settings\" style=\"width:20px; height:20px; vertical-align:middle; margin-right:30px;\">\r\n                    General\r\n                    ");
                    header.OpenElement(15, "img");
                    header.AddAttribute(16, "src", "Images/help.png");
                    header.AddAttribute(17, "alt", "Help");
                    header.AddAttribute(18, "style", HelpIconStyle);
                    header.AddAttribute(19, "title", "Help");
                    // Binding with this component as the receiver makes Blazor re-render
                    // GeneralSettings after HelpIconGeneral completes. That re-render is how the
                    // new popup text and visibility reach the DxPopup.
                    header.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HelpIconGeneral));
                    header.CloseElement();
                }));
                // The content template puts the settings component inside a padded div. The style
                // block redefines py-3 to keep 1rem of top padding and remove the bottom padding.
                items.AddAttribute(21, "ContentTemplate", (RenderFragment<IAccordionItemInfo>)(context => content =>
                {
                    content.OpenElement(22, "div");
                    content.AddAttribute(23, "class", "py-3 px-3");
                    // tabindex 0 puts the content div into the keyboard tab order so it can
                    // receive focus.
                    content.AddAttribute(24, "tabindex", "0");
                    // WallboardSettings is opened with no parameters. The same holds for the child
                    // component in every other item, so each child gets nothing from this page
                    // beyond its placement.
                    content.OpenComponent<WallboardSettings>(25);
                    content.CloseComponent();
                    content.CloseElement();
                }));
                items.CloseComponent();
                // Whitespace text between items has no effect beyond ordinary inline spacing.
                items.AddMarkupContent(26, "\r\n\r\n            ");

                // Grid Columns
                items.OpenComponent<DxAccordionItem>(27);
                // Grid Columns item: same structure as General, with GridColumnSettings as its
                // content and HelpIconGrid on its help icon.
                items.AddComponentParameter(28, "Text", "Grid Columns");
                items.AddComponentParameter(29, "Expanded", isExpandedGridColumnSettingsSetting);
                items.AddComponentParameter(30, "CssClass", "accordion-item-spacing");
                items.AddAttribute(31, "HeaderTextTemplate", (RenderFragment<IAccordionItemInfo>)(context => header =>
                {
                    header.AddMarkupContent(32, "<img src=\"Images/GridView.png\" alt=\"Grid View\" style=\"width:20px; height:20px; vertical-align:middle; margin-right:30px;\">\r\n                    Grid Columns\r\n                    ");
                    header.OpenElement(33, "img");
                    header.AddAttribute(34, "src", "Images/help.png");
                    header.AddAttribute(35, "alt", "Help");
                    header.AddAttribute(36, "style", HelpIconStyle);
                    header.AddAttribute(37, "title", "Help");
                    // The click here opens the grid-column help built by HelpIconGrid.
                    header.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HelpIconGrid));
                    header.CloseElement();
                }));
                items.AddAttribute(39, "ContentTemplate", (RenderFragment<IAccordionItemInfo>)(context => content =>
                {
                    content.OpenElement(40, "div");
                    content.AddAttribute(41, "class", "py-3 px-3");
                    content.AddAttribute(42, "tabindex", "0");
                    // Hosts GridColumnSettings, whose help text describes per-department column
                    // order and visibility.
                    content.OpenComponent<GridColumnSettings>(43);
                    content.CloseComponent();
                    content.CloseElement();
                }));
                items.CloseComponent();
                items.AddMarkupContent(44, "\r\n\r\n            ");

                // Agent
                items.OpenComponent<DxAccordionItem>(45);
                // Agent item: same structure, with AgentSettings as its content and HelpIconAgent
                // on its help icon.
                items.AddComponentParameter(46, "Text", "Agent");
                items.AddComponentParameter(47, "Expanded", isExpandedAgentSetting);
                items.AddComponentParameter(48, "CssClass", "accordion-item-spacing");
                items.AddAttribute(49, "HeaderTextTemplate", (RenderFragment<IAccordionItemInfo>)(context => header =>
                {
                    header.AddMarkupContent(50, "<img src=\"Images/agentstatus.png\" alt=\"agent settings\" style=\"width:20px; height:20px; vertical-align:middle; margin-right:30px;\">\r\n                    Agent\r\n                    ");
                    header.OpenElement(51, "img");
                    header.AddAttribute(52, "src", "Images/help.png");
                    header.AddAttribute(53, "alt", "Help");
                    header.AddAttribute(54, "style", HelpIconStyle);
                    header.AddAttribute(55, "title", "Help");
                    header.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HelpIconAgent));
                    header.CloseElement();
                }));
                items.AddAttribute(57, "ContentTemplate", (RenderFragment<IAccordionItemInfo>)(context => content =>
                {
                    content.OpenElement(58, "div");
                    content.AddAttribute(59, "class", "py-3 px-3");
                    content.AddAttribute(60, "tabindex", "0");
                    // AgentSettings is opened without parameters, like the other section
                    // components.
                    content.OpenComponent<AgentSettings>(61);
                    content.CloseComponent();
                    content.CloseElement();
                }));
                items.CloseComponent();
                items.AddMarkupContent(62, "\r\n            ");

                // Roles
                items.OpenComponent<DxAccordionItem>(63);
                items.AddComponentParameter(64, "Text", "Agent");
                // The Roles item takes its initial state from isExpandedLogs.
                items.AddComponentParameter(65, "Expanded", isExpandedLogs);
                items.AddComponentParameter(66, "CssClass", "accordion-item-spacing");
                items.AddAttribute(67, "HeaderTextTemplate", (RenderFragment<IAccordionItemInfo>)(context => header =>
                {
                    // The header template supplies the visible "Roles" label next to the admin
                    // panel icon.
                    header.AddMarkupContent(68, "<img src=\"Images/admin_panel.png\" alt=\"agent settings\" style=\"width:20px; height:20px; vertical-align:middle; margin-right:30px;\">\r\n                    Roles\r\n                    ");
                    header.OpenElement(69, "img");
                    header.AddAttribute(70, "src", "Images/help.png");
                    header.AddAttribute(71, "alt", "Help");
                    header.AddAttribute(72, "style", HelpIconStyle);
                    header.AddAttribute(73, "title", "Help");
                    // The click here opens the roles and permissions help built by HelpIconRoles.
                    header.AddAttribute(74, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HelpIconRoles));
                    header.CloseElement();
                }));
                items.AddAttribute(75, "ContentTemplate", (RenderFragment<IAccordionItemInfo>)(context => content =>
                {
                    content.OpenElement(76, "div");
                    content.AddAttribute(77, "class", "py-3 px-3");
                    content.AddAttribute(78, "tabindex", "0");
                    // Hosts the Roles component, which the help text describes as the role
                    // dropdown and its permission checkboxes.
                    content.OpenComponent<Roles>(79);
                    content.CloseComponent();
                    content.CloseElement();
                }));
                items.CloseComponent();
                items.AddMarkupContent(80, "\r\n\r\n            ");

                // Custom Branding
                items.OpenComponent<DxAccordionItem>(81);
                items.AddComponentParameter(82, "Text", "Custom Branding");
                // The Custom Branding item starts from isExpandedSiteSetting, hosts SiteSettings,
                // and shows help produced by HelpIconClickedDesignSettings.
                items.AddComponentParameter(83, "Expanded", isExpandedSiteSetting);
                items.AddComponentParameter(84, "CssClass", "accordion-item-spacing");
                items.AddAttribute(85, "HeaderTextTemplate", (RenderFragment<IAccordionItemInfo>)(context => header =>
                {
                    header.AddMarkupContent(86, "<img src=\"Images/DisplaySettings.png\" alt=\"Display Settings\" style=\"width:20px; height:20px; vertical-align:middle; margin-right:30px;\">\r\n                    Custom Branding\r\n                    ");
                    header.OpenElement(87, "img");
                    header.AddAttribute(88, "src", "Images/help.png");
                    header.AddAttribute(89, "alt", "Help");
                    header.AddAttribute(90, "style", HelpIconStyle);
                    header.AddAttribute(91, "title", "Help");
                    header.AddAttribute(92, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HelpIconClickedDesignSettings));
                    header.CloseElement();
                }));
                items.AddAttribute(93, "ContentTemplate", (RenderFragment<IAccordionItemInfo>)(context => content =>
                {
                    content.OpenElement(94, "div");
                    content.AddAttribute(95, "class", "py-3 px-3");
                    content.AddAttribute(96, "tabindex", "0");
                    content.OpenComponent<SiteSettings>(97);
                    content.CloseComponent();
                    content.CloseElement();
                }));
                // Closing the last item ends the Items fragment. The CloseComponent and
                // CloseElement calls below then close the accordion and its wrapper div, in the
                // reverse order they were opened.
                items.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            // The popup is a sibling of the accordion wrapper, not part of any item. It is
            // rendered once for all five help icons, and its content is swapped through HeaderName
            // and SupportHelpText.
            builder.AddMarkupContent(98, "\r\n\r\n");

            // Help popup
            builder.OpenComponent<DxPopup>(99);
            // ShowFooter turns on the footer template that holds the OK button.
            builder.AddComponentParameter(100, "ShowFooter", true);
            // CloseOnOutsideClick lets a click outside the popup close it. That close is reported
            // through VisibleChanged below.
            builder.AddComponentParameter(101, "CloseOnOutsideClick", true);
            builder.AddComponentParameter(102, "Width", "500px");
            // HeaderName is read at render time, so the header shows whatever the most recent help
            // handler set.
            builder.AddComponentParameter(103, "HeaderText", HeaderName);
            builder.AddComponentParameter(104, "CssClass", "HeaderColour");
            // Visible and VisibleChanged together form a two-way binding. Without the callback, a
            // close made by the popup itself would leave SupportPopupVisible true, and the next
            // render would pass true back to the popup.
            builder.AddComponentParameter(105, "Visible", SupportPopupVisible);
            builder.AddComponentParameter(106, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { SupportPopupVisible = value; }));
            // The body template ignores its IPopupElementInfo context and always shows the current
            // SupportHelpText.
            builder.AddAttribute(107, "BodyContentTemplate", (RenderFragment<IPopupElementInfo>)(context => body =>
            {
                body.OpenElement(108, "div");
                body.AddAttribute(109, "style", "padding:10px; line-height:1.6;");
                // Stops click events inside the help text from bubbling to the popup's surrounding
                // elements, so they are handled within the body only.
                body.AddEventStopPropagationAttribute(110, "onclick", true);
                // Casting to MarkupString renders the help string as raw HTML instead of encoding
                // it as text. With the initial empty string the body div is simply empty.
                body.AddContent(111, (MarkupString)SupportHelpText);
                body.CloseElement();
            }));
            builder.AddAttribute(112, "FooterContentTemplate", (RenderFragment<IPopupElementInfo>)(context => footer =>
            {
                footer.OpenComponent<DxButton>(113);
                footer.AddComponentParameter(114, "CssClass", "popup-button my-1 ms-2");
                footer.AddComponentParameter(115, "RenderStyle", ButtonRenderStyle.Primary);
                footer.AddComponentParameter(116, "Text", "OK");
                // OK closes the popup by clearing the flag. The receiver-bound callback then
                // triggers the re-render that passes false to Visible.
                footer.AddComponentParameter(117, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => { SupportPopupVisible = false; }));
                footer.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(118, "\r\n\r\n");

            // Page styles using the configured colours
            builder.OpenElement(119, "style");
            // The style element is part of this component's output. Its rules apply to the whole
            // document while the page is displayed and are emitted again with the current colours
            // on each render.
            builder.AddAttribute(120, "type", "text/css");
            // The static CSS is split around each setting value. Every markup chunk ends just
            // before a colour and the next chunk resumes after it, so the fixed text and the
            // AddContent calls must stay in exactly this order.
            builder.AddMarkupContent(121, "\r\n\r\n   \r\n    .dxbl-modal > .dxbl-modal-root > .dxbl-popup > .dxbl-modal-content > .dxbl-modal-header,\r\n    .dxbl-modal > .dxbl-modal-root > .dxbl-popup > .dxbl-modal-content .dxbl-popup-header > .dxbl-modal-header {\r\n        color: black !important;\r\n        background-color: transparent !important;\r\n    }\r\n\r\n    .py-3 {\r\n        padding-top: 1rem !important;\r\n        padding-bottom: 0rem !important;\r\n    }\r\n   \r\n    .dxbl-accordion .dxbl-accordion-group.dxbl-group {\r\n        --dxbl-group-header-line-height: 50px;\r\n    }\r\n\r\n    .dxbl-accordion {\r\n        --dxbl-accordion-group-border-width: 1px !important;\r\n        --dxbl-accordion-group-border-color: rgb(238 231 231);\r\n    }\r\n    .accordion-item-spacing {\r\n        margin-bottom: 10px; /* Adjust space between tabs */\r\n    }\r\n    .space {\r\n    margin-bottom: 20px;\r\n    }\r\n\r\n    .dxbl-grid-command-cell {\r\n    display: table-cell !important;\r\n    }\r\n\r\n    .text-left {\r\n    text-align: left !important;\r\n    }\r\n\r\n    .dxbl-grid-selected-row {   \r\n    background: ");
            // GridColor fills the selected-row background. For example, a GridColor of "#3366cc"
            // produces "background: #3366cc !important;". An empty value leaves the declaration
            // with no value, and the browser drops it.
            builder.AddContent(122, _mySettings.GridColor);
            builder.AddMarkupContent(123, " !important;\r\n    }\r\n\r\n    .alt-item {\r\n    background-color: color-mix(in srgb, var(--bs-gray-300), transparent 50%);\r\n    }\r\n\r\n    .alt-item > td {\r\n    --dxbl-grid-bg: color-mix(in srgb, var(--bs-gray-300), transparent 50%);\r\n    }\r\n\r\n    .header-bold span {\r\n    font-weight: 700;\r\n    }\r\n\r\n    .no-hover .dx-toolbar-item:hover {\r\n    background-color: transparent;\r\n    color: inherit;\r\n    }\r\n\r\n    .fullscreen-popup {\r\n    height: 50% !important;\r\n    top: 0 !important;\r\n    left: 0 !important;\r\n    z-index: 1050; /* or a suitable value */\r\n    }\r\n\r\n    .dxbl-grid-header-row {\r\n    height: 50px;\r\n    }\r\n\r\n    .dxbl-grid > .dxbl-scroll-viewer > .dxbl-scroll-viewer-content > .dxbl-grid-table > thead {\r\n    background-color: ");
            // The same GridColor paints the grid header row. The following rules make that row
            // sticky at the top, with header z-index 2 layered over body z-index 0 while the body
            // scrolls beneath it.
            builder.AddContent(124, _mySettings.GridColor);
            builder.AddMarkupContent(125, ";\r\n    top: 0;\r\n    position: -webkit-sticky;\r\n    position: sticky;\r\n    z-index: 2;\r\n        color: ");
            // GridTextColor sets the grid header text, so it can be chosen to contrast with the
            // GridColor background.
            builder.AddContent(126, _mySettings.GridTextColor);
            builder.AddMarkupContent(127, " !important;\r\n    text-align: left !important;\r\n    }\r\n\r\n    .dxbl-grid > .dxbl-scroll-viewer > .dxbl-scroll-viewer-content > .dxbl-grid-table > tbody {\r\n    position: relative;\r\n    z-index: 0;\r\n    text-align: left !important;\r\n    }\r\n\r\n    .grid-icon-add {\r\n    background-image: url('/Images/add.png');\r\n    background-size: cover; /* Adjust as needed */\r\n    background-repeat: no-repeat; /* Adjust as needed */\r\n    background-color: transparent;\r\n    width: 24px; /* Adjust width and height as needed */\r\n    height: 24px;\r\n    }\r\n\r\n    .grid-icon-delete {\r\n    background-image: url('/Images/delete.png');\r\n    background-size: cover; /* Adjust as needed */\r\n    background-repeat: no-repeat; /* Adjust as needed */\r\n    background-color: transparent;\r\n    width: 24px; /* Adjust width and height as needed */\r\n    height: 24px;\r\n    }\r\n\r\n    .grid-icon-play {\r\n    background-image: url('/Images/playbutton.png');\r\n    background-size: cover; /* Adjust as needed */\r\n    background-repeat: no-repeat; /* Adjust as needed */\r\n    background-color: transparent;\r\n    width: 24px; /* Adjust width and height as needed */\r\n    height: 24px;\r\n    }\r\n\r\n    .dxbl-grid .dxbl-grid-table > thead .dxbl-grid-filter-row {\r\n    background-color: white !important;\r\n    }\r\n\r\n    .modal {\r\n    display: flex;\r\n    justify-content: center;\r\n    align-items: center;\r\n    position: fixed;\r\n    z-index: 1000;\r\n    left: 0;\r\n    top: 0;\r\n    width: 100%;\r\n    height: 100vh;\r\n    overflow: auto;\r\n    background-color: rgba(0, 0, 0, 0.5);\r\n    }\r\n\r\n    .modal-content {\r\n    max-width: 90%;\r\n    position: relative;\r\n    display: flex;\r\n    flex-direction: column;\r\n    width: 800px;\r\n    padding: 30px;\r\n    background: #fff;\r\n        color: ");
            // GridTextColor is reused as the text colour of the modal-content dialog.
            builder.AddContent(128, _mySettings.GridTextColor);
            builder.AddMarkupContent(129, " !important;\r\n    border-radius: 8px;\r\n    border: 1px solid silver;\r\n    box-shadow: 0 0 20px rgba(0, 0, 0, 0.1);\r\n    }\r\n\r\n    .close {\r\n    color: #aaa;\r\n    align-self: flex-end;\r\n    font-size: 28px;\r\n    font-weight: bold;\r\n    }\r\n\r\n    .close:hover,\r\n    .close:focus {\r\n    color: black;\r\n    text-decoration: none;\r\n    cursor: pointer;\r\n    }\r\n\r\n    .track {\r\n    width: 100%;\r\n    }\r\n\r\n    /* .dxbl-list-box {\r\n    height: 350px !important;\r\n    } */\r\n\r\n    h3 {\r\n        font-weight: bold;\r\n        font-size: 20px;\r\n        /* margin-top: 1em; */\r\n        margin-bottom: 1em;\r\n        color: ");
            // TextHeaderColor is applied to h3, h4, h5 and b/strong. The help HTML uses these
            // tags, so the popup's headings and bold labels take this colour too.
            builder.AddContent(130, _mySettings.TextHeaderColor);
            builder.AddMarkupContent(131, ";\r\n    }\r\n\r\n    h4 {\r\n        font-size: 14px;\r\n        font-weight: bold;\r\n        margin-bottom: 5px;\r\n        color: ");
            builder.AddContent(132, _mySettings.TextHeaderColor);
            builder.AddMarkupContent(133, ";\r\n    }\r\n\r\n    h5 {\r\n        margin-left: 40px;\r\n        font-size: 12px;\r\n        font-weight: normal;\r\n        color: ");
            builder.AddContent(134, _mySettings.TextHeaderColor);
            builder.AddMarkupContent(135, ";\r\n    }\r\n\r\n    b, strong {\r\n        color: ");
            builder.AddContent(136, _mySettings.TextHeaderColor);
            builder.AddMarkupContent(137, ";\r\n    }\r\n\r\n    .tip {\r\n        background-color: #585858;\r\n        color: white;\r\n        padding-left: 5px;\r\n        padding-right: 5px;\r\n    }\r\n\r\n");
            // Closes the style element, ending the tree at sequence 137.
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the help for the General section. Like the other help handlers, it sets
        /// HeaderName, composes HTML with a StringBuilder, stores the result, and then sets the
        /// popup visible. Any exception is logged and the popup visibility is left as it was.
        /// </summary>
        private async Task HelpIconGeneral()
        {
            try
            {
                HeaderName = "Help";
                // AppendLine adds a newline after each fragment. HTML rendering collapses it to
                // whitespace, so the layout comes only from the br, p and heading tags.
                var sb = new StringBuilder();
                sb.AppendLine("<b>Font Size</b><br/>");
                sb.AppendLine("&emsp;&emsp;To specify an exact font size for your wallboard screen, enter the size value in the Font Size field or use the arrows to adjust the value.<br/><br/>");
                sb.AppendLine("<b>Picture Height and Width</b><br/>");
                sb.AppendLine("&emsp;&emsp;To specify an exact height and width for the image on your wallboard screen, enter the pixel value in the Picture Height and Width fields or use the arrows to adjust the value.<br/><br/>");
                sb.AppendLine("<b>Custom Status</b><br/>");
                sb.AppendLine("&emsp;&emsp;Enable this option to allow agents or users to set a custom status for their activity. When enabled, the system will check whether the Custom Presence Status exists in the database and display it accordingly. This ensures that only valid custom statuses are used and tracked on the wallboard.<br/><br/>");
                sb.AppendLine("<b>Internal Calls</b><br/>");
                sb.AppendLine("&emsp;&emsp;Activating this checkbox will include calls between internal extensions in the monitoring grid and statistics. When unchecked, only external calls are considered for performance metrics.<br/><br/>");
                sb.AppendLine("<b>Exclude Play File</b><br/>");
                sb.AppendLine("&emsp;&emsp;Enable this option to exclude play file statistics from call details and reports. When checked, the system will not include playback file information in the monitoring grid and call statistics. This is useful for simplifying reports when play file data is not needed for analysis.<br/><br/>");
                sb.AppendLine("<b>Restrict Departments</b><br/>");
                sb.AppendLine("&emsp;&emsp;Enable this option to limit the visibility of department data according to your selection. When unchecked, all available departments are visible.<br/><br/>");
                // h4 headings in this text take TextHeaderColor from the style block.
                sb.AppendLine("<h4>Display Culture</h4>");
                sb.AppendLine("<p>");
                sb.AppendLine("You can set the default display culture used when displaying dates and times. The portal will automatically update the display of the underlying UTC date/time stored in the ");
                sb.AppendLine("database to the selected culture. This setting also controls the transcription language. This is a global setting.");
                sb.AppendLine("</p>");

                sb.AppendLine("<h4>Display TimeZone</h4>");
                sb.AppendLine("<p>");
                sb.AppendLine("You can set the default time zone for displaying time-based information throughout the application. The selected time zone is used for scheduling, reporting, and time-based operations. ");
                sb.AppendLine("This ensures that all timestamps, call duration records, and time-related statistics are displayed in the correct time zone for your location or organization.");
                sb.AppendLine("</p>");
                sb.AppendLine("<b>Default Department Name</b><br/>");
                sb.AppendLine("&emsp;&emsp;To display the agents of a specific extension Department on your wallboard screen, select the appropriate Department name from the Extension Department Name dropdown.<br/><br/>");
                sb.AppendLine("<b>Minimum Call Duration</b><br/>");
                sb.AppendLine("&emsp;&emsp;To specify the minimum time limit (in seconds) for an outbound/inbound call to be eligible for call count once it exceeds the set time, enter the call duration value in the Minimum Call Duration field.<br/><br/>");
                sb.AppendLine("<b>Department Refresh Interval</b><br/>");
                sb.AppendLine("&emsp;&emsp;Enter the time so that the selected extension Departments will display data one after the other for the specified number of minutes in the Wallboard screen.<br/><br/>");
                sb.AppendLine("<b>Frequency Control</b><br/>");
                sb.AppendLine("&emsp;&emsp;Configure the frequency control setting to manage how often your wallboard data is refreshed and updated. This setting allows you to optimize the balance between real-time data accuracy and system performance. A shorter interval ensures more frequent updates with current information, while a longer interval reduces system load and network bandwidth usage. You can adjust the frequency value in seconds to match your operational requirements and network capacity.<br/><br/>");
                sb.AppendLine("<h4>Authentication</h4>");
                sb.AppendLine("<p>");
                sb.AppendLine("The \"Authentication\" setting allows you to control which BRIVOLIA password is used to authenticate your credentials. You can select either ");
                sb.AppendLine("your voicemail PIN or web client password. The default setting is the web client password.");
                sb.AppendLine("</p>");
                sb.AppendLine("<h4>Requirements</h4>");
                sb.AppendLine("<p>Internet Information Services (IIS) version 7 or above is required. IIS is free and can be installed on all versions of Windows, including Windows 7 and above.</p>");
                sb.AppendLine("<h4>Web Portal URL</h4>");
                sb.AppendLine("<p>");
                sb.AppendLine("The default URL for accessing the web portal is <span style=\"color:blue\">http://localhost:7250/Login.aspx</span>. The port number 5650 is arbitrary and can be changed ");
                sb.AppendLine("in <code>appsettings.json</code>.");
                sb.AppendLine("</p>");
                sb.AppendLine("</p>");
                sb.AppendLine("<h3>Using the Portal</h3>");
                sb.AppendLine("<h4>Login</h4>");
                sb.AppendLine("<p>To log in to the web portal, browse to the portal using the URL above. You will be presented with the following login screen:</p>");
                sb.AppendLine("<p><img id=\"LoginId\" alt=\"login\" src=\"Images/Login.png\" style=\"width:20%;\" /></p>");
                sb.AppendLine("<h6>Login Screen</h6>");
                sb.AppendLine("<p>In the \"Extension\" field, enter your BRIVOLIA extension number.</p>");
                sb.AppendLine("<p>In the \"PIN\" field, enter your BRIVOLIA extension PIN.</p>");

                // Basic Settings Section
                sb.AppendLine("<b>Work Hours Type</b><br/>");
                // The &emsp; entities produce the em-space indentation of the description lines
                // under each bold label.
                sb.AppendLine("&emsp;&emsp;<b>Regular:</b> To specify day shift (12:00 AM to 11:59 PM), select Regular option.<br/>");
                sb.AppendLine("&emsp;&emsp;<b>Shifts:</b> To specify customized shift timing, select Shifts option and then specify the Shift start time and Shift end time by using the up and down arrows.<br/><br/>");
                sb.AppendLine("<b>Visible Department</b><br/>");
                sb.AppendLine("&emsp;&emsp;Select desired Department(s) which you want to display in Wallboard Drop Down Box.<br/>");
                sb.AppendLine("<b>BRIVOLIA Refresh Interval Departments</b><br/>");
                sb.AppendLine("&emsp;&emsp;Select all the desired extension Departments that you want to include in the loop.<br/><br/>");
                sb.AppendLine("<b>Answered Calls SLA (in seconds)</b><br/>");
                sb.AppendLine("&emsp;&emsp;This setting defines the Service Level Agreement (SLA) threshold for answered calls, measured in seconds. It specifies the maximum acceptable time within which an inbound call should be answered. Calls answered within this time frame are considered to meet the SLA target.<br/>");
                sb.AppendLine("&emsp;&emsp;For example, if the value is set to <b>20</b>, any call answered within 20 seconds will be counted as SLA compliant. You can modify this value based on your organization's call response standards.<br/");
                sb.AppendLine("&emsp;&emsp;<b>Formula:</b><br/>");
                // The formula is only displayed and nothing in this class computes it. Read as
                // written, 18 calls answered within the SLA out of 24 total gives (18 ÷ 24) × 100
                // = 75 percent.
                sb.AppendLine("&emsp;&emsp;<i>(Answered Calls Within SLA ÷ Total Calls) × 100</i><br/><br/>");
                sb.AppendLine("<b>Sort By</b><br/>");
                sb.AppendLine("&emsp;&emsp;<b>Calls:</b> To sort the Agents in descending order of their ‘Day Inbound/ Outbound Call Count’, based on Sort Order setting, select Calls option.<br/>");
                sb.AppendLine("&emsp;&emsp;<b>Talk Time:</b> To sort the Agents in descending order of their ‘Total Inbound/ Outbound Calls Talk Time’, based on Sort Order setting, select Talk Time option.<br/><br/>");

                sb.AppendLine("<b>Sort Order</b><br/>");
                sb.AppendLine("&emsp;&emsp;<b>Inbound:</b> To sort the Agents in descending order of their ‘Day Inbound Call Count’, select Inbound option.<br/>");
                sb.AppendLine("&emsp;&emsp;<b>Outbound:</b> To sort the Agents in descending order of their ‘Day Outbound Call Count’, select Outbound option.<br/><br/>");

                sb.AppendLine("<b>Sort By Range</b><br/>");
                sb.AppendLine("&emsp;&emsp;Select the time range (Day, Week, Month) used for grouping and displaying call statistics within the grid. The statistics will reflect performance for the chosen range.<br/><br/>");

                sb.AppendLine("<b>Sort Order Type</b><br/>");
                sb.AppendLine("&emsp;&emsp;Choose ASC (ascending) to sort agents or departments in increasing order, or DESC (descending) to sort in decreasing order, based on the selected sorting option.<br/><br/>");

            

                // The assembled string replaces any earlier help text entirely, and the popup body
                // renders it as raw HTML.
                SupportHelpText = sb.ToString();
                // Set after the text so that the single re-render following this handler opens the
                // popup with the new content already in place.
                SupportPopupVisible = true;
            }
            catch (Exception ex)
            {
                // Logs the method name and exception message only. No error is shown to the user.
                _log.Error("GeneralSettings.razor , Method: HelpIconGeneral and Error at: " + ex.Message);
            }

        }
        /// <summary>
        /// Builds the help for Grid Columns using the same set-text-then-show pattern as
        /// HelpIconGeneral.
        /// </summary>
        private async Task HelpIconGrid()
        {
            try
            {
                HeaderName = "Help";
                var sb = new StringBuilder();
                // This text has only bold labels with indented descriptions and no headings, so
                // its b elements are what pick up TextHeaderColor.
                sb.AppendLine("<b>Department Name</b><br/>");
                sb.AppendLine("&emsp;&emsp;When you select a department from the Department Name drop-down, the wallboard grid columns immediately update to reflect the custom column order and visibility settings assigned to that department. Any changes you make to the visible columns, order, or display preferences are saved per department and will apply only to the currently selected department. This lets you customize and reorganize grid layouts for different department views without affecting other departments.<br/><br/>");
                sb.AppendLine("<b>Reorganize the columns and Hide/Show columns on the wallboard screen</b><br/>");
                sb.AppendLine("&emsp;&emsp;To reorganize the order of columns on your wallboard screen, move the columns up or down using the ‘Up’ and ‘Down’ arrows respectively.<br/><br/>");
                sb.AppendLine("<b>Hide/Show</b><br/>");
                sb.AppendLine("&emsp;&emsp;To hide/show the columns on your wallboard screen, move the columns into the <i>Wallboard Grid Invisible columns</i> list box or <i>Wallboard Grid Visible columns and Order</i> list box respectively, by using the ‘Left’ and ‘Right’ arrows.<br/><br/>");
                sb.AppendLine("<b>Reset</b><br/>");
                sb.AppendLine("&emsp;&emsp;To reorganize the default order of columns on your wallboard screen, press the Reset button.<br/><br/>");
                sb.AppendLine("<b>Note</b><br/>");
                sb.AppendLine("&emsp;&emsp;You can hide/show one or more or all of the combined columns of a specific type. However, while reorganizing or hiding/showing the combined columns in the <i>Wallboard Grid Visible columns and Order</i> list box, ensure that you organize all the combined columns of the same type to stay together in order to avoid displaying wrong details in the wallboard screen.<br/><br/>");
                sb.AppendLine("<b>Example</b><br/>");
                // The example lines use doubled em spaces to indent one level deeper than the
                // descriptions.
                sb.AppendLine("&emsp;&emsp;Valid combined columns order<br/>");
                sb.AppendLine("&emsp;&emsp;&emsp;&emsp;Outbound Calls - [Day/Week/Month]<br/>");
                sb.AppendLine("&emsp;&emsp;&emsp;&emsp;Outbound Calls - [Day/Week]<br/>");
                sb.AppendLine("&emsp;&emsp;&emsp;&emsp;Outbound Calls - [Day/Month]<br/>");
                sb.AppendLine("&emsp;&emsp;&emsp;&emsp;Outbound Calls - [Week/Day/Month]<br/><br/>");
                sb.AppendLine("&emsp;&emsp;Invalid combined columns order<br/>");
                sb.AppendLine("&emsp;&emsp;&emsp;&emsp;Outbound Calls - Day / Inbound Calls - Day<br/>");
                sb.AppendLine("&emsp;&emsp;&emsp;&emsp;Outbound Calls - Month / Inbound Calls - Month<br/>");
                SupportHelpText = sb.ToString();
                SupportPopupVisible = true;
            }
            catch (Exception ex)
            {
                _log.Error("GeneralSettingsgs.razor , Method: HelpIconGrid and Error at: " + ex.Message);
            }
        }
        /// <summary>
        /// Builds the help for the Agent section, covering the agent grid's columns, the four
        /// groups of call and minute quotas, and photo handling.
        /// </summary>
        private async Task HelpIconAgent()
        {
            try
            {
                HeaderName = "Help";
                var sb = new StringBuilder();
                sb.AppendLine("<b>Agent Screen Help</b><br/><br/>");
                sb.AppendLine("<b>Add/Update Agents from BRIVOLIA:</b> Check this box to import or update agent data from the BRIVOLIA system.<br/>");
                sb.AppendLine("<b>Department Message:</b> Enter a custom message for the selected department. This message may be used for internal notes or communication.<br/>");
                sb.AppendLine("<b>Select File:</b> Use this button to upload agent photos in bulk.<br/>");
                sb.AppendLine("<b>Extension Department Name:</b> A dropdown list to select the department or group. Once selected, the grid displays the agents for the chosen group.<br/><br/>");

                sb.AppendLine("<b>Grid Column Descriptions</b><br/>");
                sb.AppendLine("<b>Extension:</b> Displays the agent's extension number, which is unique and used for identification.<br/>");
                sb.AppendLine("<b>Agent Name:</b> The name of the agent as defined in the system.<br/>");
                sb.AppendLine("<b>Active:</b> Checkbox to activate or deactivate the agent.<br/>");
                sb.AppendLine("&nbsp;&nbsp;- Checked: Agent is Active<br/>");
                sb.AppendLine("&nbsp;&nbsp;- Unchecked: Agent is Inactive<br/><br/>");

                sb.AppendLine("<b>Outbound Call Quotas</b><br/>");
                sb.AppendLine("<b>Outbound Calls/Day Quota:</b> Maximum number of outbound calls allowed per day.<br/>");
                sb.AppendLine("<b>Outbound Calls/Week Quota:</b> Maximum number of outbound calls allowed per week.<br/>");
                sb.AppendLine("<b>Outbound Calls/Month Quota:</b> Maximum number of outbound calls allowed per month.<br/><br/>");

                sb.AppendLine("<b>Inbound Call Quotas</b><br/>");
                sb.AppendLine("<b>Inbound Calls/Day Quota:</b> Maximum number of inbound calls allowed per day.<br/>");
                sb.AppendLine("<b>Inbound Calls/Week Quota:</b> Maximum number of inbound calls allowed per week.<br/>");
                sb.AppendLine("<b>Inbound Calls/Month Quota:</b> Maximum number of inbound calls allowed per month.<br/><br/>");

                sb.AppendLine("<b>Outbound Minutes Quotas</b><br/>");
                sb.AppendLine("<b>Outbound Minutes/Day Quota:</b> Maximum outbound calling time (in minutes) allowed per day.<br/>");
                sb.AppendLine("<b>Outbound Minutes/Week Quota:</b> Maximum outbound calling time (in minutes) allowed per week.<br/>");
                sb.AppendLine("<b>Outbound Minutes/Month Quota:</b> Maximum outbound calling time (in minutes) allowed per month.<br/><br/>");

                sb.AppendLine("<b>Inbound Minutes Quotas</b><br/>");
                sb.AppendLine("<b>Inbound Minutes/Day Quota:</b> Maximum inbound calling time (in minutes) allowed per day.<br/>");
                sb.AppendLine("<b>Inbound Minutes/Week Quota:</b> Maximum inbound calling time (in minutes) allowed per week.<br/>");
                sb.AppendLine("<b>Inbound Minutes/Month Quota:</b> Maximum inbound calling time (in minutes) allowed per month.<br/><br/>");

                sb.AppendLine("<b>Photo:</b> The filename of the agent's photo. This is used for display purposes or record tracking.<br/>");
                sb.AppendLine("<b>Picture:</b> Shows the agent's profile picture or avatar. This helps visually identify the agent.<br/><br/>");

                sb.AppendLine("<b>Other Features</b><br/>");
                sb.AppendLine("- Each column has a filter icon to filter specific values.<br/>");
                sb.AppendLine("- You can sort numeric and text columns by clicking the column headers.<br/>");
                sb.AppendLine("- Uploaded images can be replaced by clicking the image field if the feature is enabled.<br/><br/>");

                sb.AppendLine("<b>Summary</b><br/>");
                sb.AppendLine("This grid allows administrators to manage agent details, quotas, status, and photos. Changes can be made directly in the grid and will be saved accordingly.<br/><br/>");
                sb.AppendLine("If you need further assistance, contact the system administrator.<br/>");

                // As in the other handlers, the text is stored before the popup flag is set.
                SupportHelpText = sb.ToString();
                SupportPopupVisible = true;
            }
            catch (Exception ex)
            {
                _log.Error("GeneralSettingsgs.razor , Method:HelpIconAgent and Error at: " + ex.Message);
            }

        }
        /// <summary>
        /// Builds the help for the Roles section. It mixes Append, which adds no line break, with
        /// AppendLine, and since the output is HTML the tags alone decide the layout. It is the
        /// only help handler that reads a setting into its markup.
        /// </summary>
        private async Task HelpIconRoles()
        {
            try
            {
                HeaderName = "Help";
                var sb = new StringBuilder();

                sb.Append("<h4>User Roles</h4>");
                sb.Append("<p>");
                sb.Append("The <strong>Role</strong> dropdown allows you to define the user's access level within the Wallboard web portal. Each role determines which features and pages the user can access and what actions they can perform.");
                sb.Append("</p>");
                sb.Append("<p>Available roles include:</p>");
                sb.Append("<ul>");
                sb.Append("<li><strong>User</strong> – Can access Wallboard and Queues pages by default. Users can enable permissions to also access Settings, Logs, and Reports pages.</li>");
                sb.Append("<li><strong>Receptionist</strong> – Can access Wallboard and Queues pages by default. Users can enable permissions to access Settings, Logs, and Reports pages.</li>");
                sb.Append("<li><strong>Supervisors</strong> – Full access to all pages: Wallboard, Queues, Settings, Logs, and Reports. Can monitor queues and manage team settings.</li>");
                sb.Append("<li><strong>Department Administrator</strong> – Manages settings for users in their department. Full access to all pages.</li>");
                sb.Append("<li><strong>Manager</strong> – Has broader access than a Department Admin and can view department-wide data and reports. Full access.</li>");
                sb.Append("<li><strong>Owner</strong> – Elevated access including ability to modify user settings and access most portal features.</li>");
                sb.Append("<li><strong>System Administrator</strong> – Full access to all data and portal configurations. Can manage users and settings globally.</li>");
                sb.Append("<li><strong>System Owner</strong> – Highest level of access. Can view and manage all system settings, logs, reports, and advanced configurations.</li>");
                sb.Append("</ul>");
                sb.Append("<h4>Role-Based Permissions</h4>");
                sb.Append("<p>");
                sb.Append("Once a role is selected, a set of permissions (represented by checkboxes) becomes visible. These permissions determine what actions the selected role is allowed to perform. You can customize access for each role by enabling or disabling these checkboxes.");
                sb.Append("</p>");
                sb.Append("<p>Permission checkboxes include:</p>");
                sb.Append("<ul>");
                sb.Append("<li><strong>Wallboard</strong> – View and manage wallboard information and display settings.</li>");
                sb.Append("<li><strong>Queues</strong> – Access and manage call queues and associated configurations.</li>");
                sb.Append("<li><strong>Settings</strong> – Configure system-wide options and preferences for the wallboard and related modules.</li>");
                sb.Append("<li><strong>Reports</strong> – Access detailed analytics and reports related to call queue performance and wallboard statistics.</li>");
                sb.Append("<li><strong>Logs</strong> – View audit logs and system event details for monitoring and troubleshooting.</li>");
                sb.Append("</ul>");
                sb.Append("<p><strong>Reset:  </strong>");
                sb.Append("The Reset button reverts all permission toggles to their default state for the selected role.");
                sb.Append("</p>");

                // GridTextColor goes verbatim into the inline style of the Reset label. With
                // "#202020" the label renders as b style="color:#202020" Reset. The style block
                // also colours b elements, but that rule has no !important, so the inline style
                // decides this label's colour.
                sb.AppendLine($"<p>Clicking <b style=\"color:{_mySettings.GridTextColor}\">Reset</b> restores permissions to their default state for the selected role as defined below:</p>");

                sb.AppendLine("<p><strong>System Administrator/System Owner/Department Administrator/Manager/Owner/Supervisors </strong>");
                sb.AppendLine("<ul>");
                sb.AppendLine("<li>✅ Full access to all features</li>");
                sb.AppendLine("</ul>");

                sb.AppendLine("<p><strong>User/Receptionist</strong></p>");
                sb.AppendLine("<ul>");
                sb.AppendLine("<li>✅ Access to Wallboard page</li>");
                sb.AppendLine("<li>✅ Access to Queues page</li>");
                sb.AppendLine("<li>⚠\uFE0F Access to Settings, Reports, and Logs pages requires enabling the corresponding permission checkboxes.</li>");
                sb.AppendLine("</ul>");

                SupportHelpText = sb.ToString();
                SupportPopupVisible = true;
            }
            catch (Exception ex)
            {
                _log.Error("GeneralSettingsgs.razor , Method:HelpIconAgent and Error at: " + ex.Message);
            }

        }
        /// <summary>
        /// Builds the help for the Custom Branding section. It uses Append only, so the fragments
        /// join with no whitespace between them; each begins with a tag, so the rendered text is
        /// unaffected.
        /// </summary>
        private async Task HelpIconClickedDesignSettings()
        {
            try
            {
                HeaderName = "Help";
                var sb = new StringBuilder();
                // The help describes header title, logo upload and selection, gradient, grid and
                // accent colours, and the Reset and Apply buttons of the branding panel.
                sb.Append("<p>Here is a guide to the Design Settings. This will help you understand and use the various options available.</p>");
                sb.Append("<h4>Header Title</h4>");
                sb.Append("<p>This field allows you to specify the title that will appear at the top of the page. You can edit the text in the provided input box.</p>");
                sb.Append("<h4>Upload File</h4>");
                sb.Append("<p>Click <strong>Choose File</strong> to upload a custom logo image from your local system. Supported formats may include .png, .jpg, etc.</p>");
                sb.Append("<h4>Select Logo</h4>");
                sb.Append("<p>If you've previously uploaded logos, you can select from the available list using this dropdown. The selected logo will be used in the application's header.</p>");
                sb.Append("<h4>Header Gradient Color</h4>");
                sb.Append("<p>The header section can have a gradient color. You can choose the top and bottom colors for the gradient using the color pickers. The selected colors will be displayed in small color boxes next to the pickers.</p>");
                sb.Append("<h4>Grid Color</h4>");
                sb.Append("<p>You can choose a color for the grid background using the color picker.All grids within the application will be displayed in the selected color. The selected color will be displayed in a color box next to the picker.</p>");
                sb.Append("<h4>Accent Color</h4>");
                sb.Append("<p>You can choose a color for text headers using the color picker. This color will be applied to all text headers throughout the application. </p>");
                sb.Append("<h4>Actions</h4>");
                sb.Append("<ul>");
                sb.Append("<li><strong>Reset:</strong> Click this button to reset all changes and revert to the previous settings.</li>");
                sb.Append("<li><strong>Apply:</strong> Click this button to save and apply the changes made to the design settings.</li>");
                sb.Append("</ul>");


                SupportHelpText = sb.ToString();
                SupportPopupVisible = true;
            }
            catch (Exception ex)
            {
                // Only the message is logged. The popup keeps whatever state it had before the
                // click.
                _log.Error("GeneralSettingsgs.razor , Method:HelpIconClickedDesignSettings and Error at: " + ex.Message);
            }

        }

    }
}

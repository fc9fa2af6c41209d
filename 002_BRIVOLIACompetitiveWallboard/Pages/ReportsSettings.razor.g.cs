#pragma warning disable 1591

namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    #line hidden
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using DevExpress.Blazor;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.JSInterop;
    using Serilog;
    #nullable restore
#line (1,2)-(1,54) "D:\brivolia\WallParades\WallboardCompetitiveDashboard\Pages\ReportsSettings.razor"
using Microsoft.AspNetCore.Authorization;

#line default
#line hidden
#nullable disable
#nullable restore
#line (2,2)-(3,54) "D:\brivolia\WallParades\WallboardCompetitiveDashboard\Pages\ReportsSettings.razor"
using _BRIVOLIA_Competitive_Wallboard.Shared;
using _BRIVOLIA_Competitive_Wallboard.Services;
using _BRIVOLIA_Competitive_Wallboard.Settings;

#line default
#line hidden
#nullable disable
    [global::Microsoft.AspNetCore.Authorization.AuthorizeAttribute(
#nullable restore
#line (4,2)-(4,36) "D:\brivolia\WallParades\WallboardCompetitiveDashboard\Pages\ReportsSettings.razor"
Roles="Manager"

#line default
#line hidden
#nullable disable
    )]
    [global::Microsoft.AspNetCore.Components.LayoutAttribute(typeof(MainLayout))]
    [global::Microsoft.AspNetCore.Components.RouteAttribute("/Reports")]
    public class ReportsSettings : global::Microsoft.AspNetCore.Components.ComponentBase
    {
        #pragma warning disable 1998
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "cw-480 demo-preventsel");
            __builder.OpenComponent<DxAccordion>(2);
            __builder.AddComponentParameter(3, "ExpandMode", ExpandMode);
            __builder.AddComponentParameter(4, "ExpandCollapseAction", ExpandCollapseAction);
            __builder.AddComponentParameter(5, "AnimationType", LayoutAnimationType.Slide);
            __builder.AddComponentParameter(6, "RootItemExpandButtonDisplayMode", AccordionExpandButtonDisplayMode.End);
            __builder.AddComponentParameter(7, "Items", (RenderFragment)(__builder2 =>
            {
                __builder2.OpenComponent<DxAccordionItem>(8);
                __builder2.AddComponentParameter(9, "Text", "Call Log Report");
                __builder2.AddComponentParameter(10, "Expanded", isExpandedCallLogReportSetting);
                __builder2.AddComponentParameter(11, "CssClass", "accordion-item-spacing");
                __builder2.AddComponentParameter(12, "HeaderTextTemplate", (RenderFragment<IAccordionItemInfo>)(context => __builder3 =>
                {
                    __builder3.AddMarkupContent(13, "<img src=\"Images/calllog.png\" alt=\"Call Log\" style=\"width:20px; height:20px; vertical-align:middle; margin-right:30px;\">\r\n        Call Log Report\r\n                    ");
                    __builder3.OpenElement(14, "img");
                    __builder3.AddAttribute(15, "src", "Images/help.png");
                    __builder3.AddAttribute(16, "alt", "Help");
                    __builder3.AddAttribute(17, "style", "width:18px; height:18px; vertical-align:middle; margin-left:10px; cursor:pointer;");
                    __builder3.AddAttribute(18, "title", "Help");
                    __builder3.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CallLogHelpIconGeneral));
                    __builder3.CloseElement();
                }));
                __builder2.AddComponentParameter(20, "ContentTemplate", (RenderFragment<IAccordionItemInfo>)(context => __builder3 =>
                {
                    __builder3.OpenElement(21, "div");
                    __builder3.AddAttribute(22, "class", "py-3 px-3");
                    __builder3.AddAttribute(23, "tabindex", "0");
                    __builder3.OpenComponent<CallLogReportGrid>(24);
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(25, "\r\n            \r\n            ");
                __builder2.OpenComponent<DxAccordionItem>(26);
                __builder2.AddComponentParameter(27, "Text", "Agent Status Report");
                __builder2.AddComponentParameter(28, "Expanded", isExpandedAgentReportSetting);
                __builder2.AddComponentParameter(29, "CssClass", "accordion-item-spacing");
                __builder2.AddComponentParameter(30, "HeaderTextTemplate", (RenderFragment<IAccordionItemInfo>)(context => __builder3 =>
                {
                    __builder3.AddMarkupContent(31, "<img src=\"Images/agentstatus.png\" alt=\"agent status\" style=\"width:20px; height:20px; vertical-align:middle; margin-right:30px;\">\r\n                    Agent Status Report\r\n                    ");
                    __builder3.OpenElement(32, "img");
                    __builder3.AddAttribute(33, "src", "Images/help.png");
                    __builder3.AddAttribute(34, "alt", "Help");
                    __builder3.AddAttribute(35, "style", "width:18px; height:18px; vertical-align:middle; margin-left:10px; cursor:pointer;");
                    __builder3.AddAttribute(36, "title", "Help");
                    __builder3.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AgentHelpIconGeneral));
                    __builder3.CloseElement();
                }));
                __builder2.AddComponentParameter(38, "ContentTemplate", (RenderFragment<IAccordionItemInfo>)(context => __builder3 =>
                {
                    __builder3.OpenElement(39, "div");
                    __builder3.AddAttribute(40, "class", "py-3 px-3");
                    __builder3.AddAttribute(41, "tabindex", "0");
                    __builder3.OpenComponent<AgentStatusReportGrid>(42);
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(43, "\r\n\r\n            ");
                __builder2.OpenComponent<DxAccordionItem>(44);
                __builder2.AddComponentParameter(45, "Text", "Queue Call Log Report");
                __builder2.AddComponentParameter(46, "Expanded", isExpandedQueueCallLogReportSetting);
                __builder2.AddComponentParameter(47, "CssClass", "accordion-item-spacing");
                __builder2.AddComponentParameter(48, "HeaderTextTemplate", (RenderFragment<IAccordionItemInfo>)(context => __builder3 =>
                {
                    __builder3.AddMarkupContent(49, "<img src=\"Images/queuereport.png\" alt=\"Queue Call Log\" style=\"width:20px; height:20px; vertical-align:middle; margin-right:30px;\">\r\n                    Queue Call Log Report\r\n                    ");
                    __builder3.OpenElement(50, "img");
                    __builder3.AddAttribute(51, "src", "Images/help.png");
                    __builder3.AddAttribute(52, "alt", "Help");
                    __builder3.AddAttribute(53, "style", "width:18px; height:18px; vertical-align:middle; margin-left:10px; cursor:pointer;");
                    __builder3.AddAttribute(54, "title", "Help");
                    __builder3.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, QueueHelpIconClicked));
                    __builder3.CloseElement();
                }));
                __builder2.AddComponentParameter(56, "ContentTemplate", (RenderFragment<IAccordionItemInfo>)(context => __builder3 =>
                {
                    __builder3.OpenElement(57, "div");
                    __builder3.AddAttribute(58, "class", "py-3 px-3");
                    __builder3.AddAttribute(59, "tabindex", "0");
                    __builder3.OpenComponent<QueueCallLogReportsGrid>(60);
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                }));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(61, "\r\n\r\n\r\n");
            __builder.OpenComponent<DxPopup>(62);
            __builder.AddComponentParameter(63, "ShowFooter", true);
            __builder.AddComponentParameter(64, "CloseOnOutsideClick", true);
            __builder.AddComponentParameter(65, "Width", "500px");
            __builder.AddComponentParameter(66, "HeaderText", HeaderName);
            __builder.AddComponentParameter(67, "CssClass", "HeaderColour");
            __builder.AddComponentParameter(68, "Visible", SupportPopupVisible);
            __builder.AddComponentParameter(69, "VisibleChanged", EventCallback.Factory.Create<bool>(this, __value => SupportPopupVisible = __value));
            __builder.AddComponentParameter(70, "BodyContentTemplate", (RenderFragment<IPopupElementInfo>)(context => __builder2 =>
            {
                __builder2.OpenElement(71, "div");
                __builder2.AddAttribute(72, "style", "padding:10px; line-height:1.6;");
                __builder2.AddEventStopPropagationAttribute(73, "onclick", true);
                __builder2.AddContent(74, new MarkupString(SupportHelpText));
                __builder2.CloseElement();
            }));
            __builder.AddComponentParameter(75, "FooterContentTemplate", (RenderFragment<IPopupElementInfo>)(context => __builder2 =>
            {
                __builder2.OpenComponent<DxButton>(76);
                __builder2.AddComponentParameter(77, "CssClass", "popup-button my-1 ms-2");
                __builder2.AddComponentParameter(78, "RenderStyle", ButtonRenderStyle.Primary);
                __builder2.AddComponentParameter(79, "Text", "OK");
                __builder2.AddComponentParameter(80, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => SupportPopupVisible = false));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(81, "\r\n");
            __builder.AddMarkupContent(82, "<style>\r\n    .dxbl-accordion .dxbl-accordion-group.dxbl-group {\r\n        --dxbl-group-header-line-height: 50px;\r\n    }\r\n\r\n    .dxbl-accordion {\r\n        --dxbl-accordion-group-border-width: 1px !important;\r\n        --dxbl-accordion-group-border-color: rgb(238 231 231);\r\n    \r\n    }\r\n    .accordion-item-spacing {\r\n        margin-bottom: 10px; /* Adjust space between tabs */\r\n    }\r\n</style>");
        }
        #pragma warning restore 1998
#nullable restore
#line (88,2)-(166,7) "D:\brivolia\WallParades\WallboardCompetitiveDashboard\Pages\ReportsSettings.razor"

    [Microsoft.AspNetCore.Components.Inject]
    private Blazored.SessionStorage.ISessionStorageService sessionStorage { get; set; }
    [Inject]
    private NavigationManager _NavManager { get; set; }
    protected override async Task OnInitializedAsync()
    {

        try
        {
            var LoginUserResult = await sessionStorage.GetItemAsync<string>("LoginExtension");
            LoginUser = LoginUserResult;
            if (LoginUser == "" || LoginUser == null)
            {
                _NavManager.NavigateTo("/Login", true);

            }

        }

        catch (Exception e)
        {
            _log.Error("Page:GeneralSettings; OnInitializedAsync Error: " + e.Message);
        }

    }

    private void QueueHelpIconClicked()
    {
        try
        {
            HeaderName = "Help";
            var sb = new StringBuilder();
            sb.AppendLine("<div class='help-content'>");

            // Overview section
            sb.Append($"<h3 style=\"color:{_mySettings.TextHeaderColor};margin-top: -1em !important;\">Queue Call Log Report Overview</h3>\n");
            sb.Append("<p>The Queue Call Log Report tracks all calls that have passed through your call queues. Monitor queue performance, wait times, and call outcomes to optimize queue management and improve customer experience.</p>\n");
            sb.Append("</br>");

            // Call Log Report Filters section
            sb.Append($"<h3 style=\"color:{_mySettings.TextHeaderColor};margin-top: -1em !important;\">Queue Call Log Filters and Export Limits</h3>\n");

            sb.Append($"<h5 style=\"color:{_mySettings.TextHeaderColor}\">Display Time Zone:</h5>");
            sb.Append("<p>Select the time zone used to display call log dates and times. This affects the grid and exported data.</p>\n");

            sb.Append($"<h5 style=\"color:{_mySettings.TextHeaderColor}\">Get Report:</h5>");
            sb.Append("<p>Applies the selected Time Zone, Department, and Date filters, then reloads the grid. A loading indicator appears while data is fetched. Click this to refresh your queue call log data with the current filter selections.</p>");

            sb.Append("</br>");

            // Report Data section
            sb.Append($"<h3 style=\"color:{_mySettings.TextHeaderColor}\">Report Data Columns</h3>\n");
            sb.Append("<p>The Queue Call Log Report includes the following key information:</p>");
            sb.Append("<ul>");
            sb.Append("<li><b>Queue Name:</b> The name of the queue the call was routed to</li>");
            sb.Append("<li><b>Call Date & Time:</b> When the call entered the queue</li>");
            sb.Append("<li><b>Wait Time:</b> How long the caller waited in the queue before being answered</li>");
            sb.Append("<li><b>Answer Time:</b> When the call was answered by an agent</li>");
            sb.Append("<li><b>Call Duration:</b> Total length of the call</li>");
            sb.Append("<li><b>Handling Agent:</b> The agent who handled the call (if applicable)</li>");
            sb.Append("<li><b>Call Outcome:</b> Result of the call (Answered, Abandoned, Transferred, etc.)</li>");
            sb.Append("<li><b>Department:</b> The department responsible for the queue</li>");
            sb.Append("</ul>\n");
            sb.Append("</br>");

            // Limitations of Exporting section
            sb.Append($"<h3 style=\"color:{_mySettings.TextHeaderColor};margin-top: -1em !important;\">Limitations of Exporting Call Logs:</h3>\n");

            sb.Append($"<h5 style=\"color:{_mySettings.TextHeaderColor}\">Exporting to XLS:</h5>");
            sb.Append("<p>The maximum number of records that can be exported to an XLS file is 65,535 due to format limitations. <p>\n");

            sb.Append($"<h5 style=\"color:{_mySettings.TextHeaderColor}\">Exporting to XLSX:</h5>");
            sb.Append("<p>When exporting data to an XLSX file format, there is a row limit that must be considered. The maximum number of rows supported in an XLSX file is 1,048,576. <p>\n");

            sb.Append($"<h5 style=\"color:{_mySettings.TextHeaderColor}\">Exporting to CSV:</h5>");
            sb.Append("<p>There is no record limit when exporting data to a CSV file. <p>\n");

            sb.Append($"<h5 style=\"color:{_mySettings.TextHeaderColor}\">Exporting to PDF:</h5>");
            sb.Append("<p>The PDF export supports up to 1 million of the most recent call logs and does not honor any filters defined in the grid. <p>\n");

            sb.Append($"<h3 style=\"color:{_mySettings.TextHeaderColor}\">Tips for Using Queue Call Log Reports</h3>\n");
            sb.Append("<ul>");
            sb.Append("<li>Analyze wait times to identify periods of high call volume</li>");
            sb.Append("<li>Review call outcomes to measure queue efficiency and service level compliance</li>");
            sb.Append("<li>Track abandoned call rates to optimize staffing levels</li>");
            sb.Append("<li>Export to CSV for detailed queue performance analysis and trend reporting</li>");
            sb.Append("<li>Use date filters to compare queue performance across different time periods</li>");
            sb.Append("</ul>\n");

            sb.Append("<p class=\"help-text\"><strong style=\"color: #b00020;\">Note:</strong>");
            sb.Append("   Exporting extremely large numbers of call logs (millions +) may take several minutes.</p>");
            sb.AppendLine("</div>");


            SupportHelpText = sb.ToString();
            SupportPopupVisible = true;

        }
        catch (Exception exc)
        {

            _log.Error("Page Name:QueueHelpIconClicked.razor; Method: HelpIconClicked, ERROR: " + exc.Message);
        }
    }

    private void AgentHelpIconGeneral()
    {
        try
        {
            HeaderName = "Help";
            var sb = new StringBuilder();
            sb.AppendLine("<div class='help-content'>");

            // Overview section
            sb.Append($"<h3 style=\"color:{_mySettings.TextHeaderColor};margin-top: -1em !important;\">Agent Status Report Overview</h3>\n");
            sb.Append("<p>The Agent Status Report provides a comprehensive view of agent availability and activities. Track agent login/logout times, status changes, and activity levels to monitor workforce engagement and productivity.</p>\n");

            // Agent Status Report Filters section
            sb.Append($"<h3 style=\"color:{_mySettings.TextHeaderColor}\">Agent Status Filters and Export Limits</h3>\n");

            sb.Append($"<h5 style=\"color:{_mySettings.TextHeaderColor}\">Display Time Zone:</h5>");
            sb.Append("<p>Select the time zone used to display agent status dates and times. This affects the grid and exported data. Essential for tracking agents across multiple time zones.</p>\n");

            sb.Append($"<h5 style=\"color:{_mySettings.TextHeaderColor}\">Get Report:</h5>");
            sb.Append("<p>Applies the selected Time Zone, Department, and Date filters, then reloads the grid. A loading indicator appears while data is fetched. Use this to refresh the report after adjusting your filter criteria.</p>");

            sb.Append("</br>");

            // Report Data section
            sb.Append($"<h3 style=\"color:{_mySettings.TextHeaderColor}\">Report Data Columns</h3>\n");
            sb.Append("<p>The Agent Status Report includes the following key information:</p>");
            sb.Append("<ul>");
            sb.Append("<li><b>Agent Name/ID:</b> The name or extension of the agent</li>");
            sb.Append("<li><b>Login Time:</b> When the agent logged into the system</li>");
            sb.Append("<li><b>Logout Time:</b> When the agent logged out</li>");
            sb.Append("<li><b>Status:</b> Current agent status (Available, On Call, Break, Unavailable, etc.)</li>");
            sb.Append("<li><b>Duration in Status:</b> How long the agent has been in their current status</li>");
            sb.Append("<li><b>Department:</b> The department the agent belongs to</li>");
            sb.Append("<li><b>Total Activity Time:</b> Total time spent in active states</li>");
            sb.Append("</ul>\n");

            // Limitations of Exporting section
            sb.Append($"<h3 style=\"color:{_mySettings.TextHeaderColor}\">Limitations of Exporting Agent Status Records:</h3>\n");

            sb.Append($"<h5 style=\"color:{_mySettings.TextHeaderColor}\">Exporting to XLS:</h5>");
            sb.Append("<p>The maximum number of records that can be exported to an XLS file is 65,535 due to format limitations. <p>\n");

            sb.Append($"<h5 style=\"color:{_mySettings.TextHeaderColor}\">Exporting to XLSX:</h5>");
            sb.Append("<p>When exporting data to an XLSX file format, there is a row limit that must be considered. The maximum number of rows supported in an XLSX file is 1,048,576. <p>\n");

            sb.Append($"<h5 style=\"color:{_mySettings.TextHeaderColor}\">Exporting to CSV:</h5>");
            sb.Append("<p>There is no record limit when exporting data to a CSV file. <p>\n");

            sb.Append($"<h5 style=\"color:{_mySettings.TextHeaderColor}\">Exporting to PDF:</h5>");
            sb.Append("<p>The PDF export supports up to 1 million of the most recent agent status records and does not honor any filters defined in the grid. <p>\n");

            sb.Append($"<h3 style=\"color:{_mySettings.TextHeaderColor}\">Tips for Using Agent Status Reports</h3>\n");
            sb.Append("<ul>");
            sb.Append("<li>Use date filters to analyze agent behavior during specific periods</li>");
            sb.Append("<li>Monitor status changes to identify break patterns and login times</li>");
            sb.Append("<li>Export to CSV for historical analysis and trend identification</li>");
            sb.Append("<li>Track agent availability to optimize scheduling and resource allocation</li>");
            sb.Append("</ul>\n");

            sb.Append("<p class=\"help-text\"><strong style=\"color: #b00020;\">Note:</strong>");
            sb.Append("   Exporting extremely large numbers of agent status records (millions +) may take several minutes.</p>");
            sb.AppendLine("</div>");


            SupportHelpText = sb.ToString();
            SupportPopupVisible = true;

        }
        catch (Exception exc)
        {

            _log.Error("Page Name:AgentHelpIconGeneral.razor; Method: HelpIconClicked, ERROR: " + exc.Message);
        }
    }

    private void CallLogHelpIconGeneral()
    {
        try
        {
            HeaderName = "Help";
            var sb = new StringBuilder();
            sb.AppendLine("<div class='help-content'>");

            // Overview section
            sb.Append($"<h3 style=\"color:{_mySettings.TextHeaderColor};margin-top: -1em !important;\">Call Log Report Overview</h3>\n");
            sb.Append("<p>The Call Log Report displays detailed information about all incoming, outgoing, and internal calls. This report helps you track call activity, analyze call patterns, and monitor call performance across your organization.</p>\n");

            // Call Log Report Filters section
            sb.Append($"<h3 style=\"color:{_mySettings.TextHeaderColor}\">Call Log Filters and Export Limits</h3>\n");

            sb.Append($"<h5 style=\"color:{_mySettings.TextHeaderColor}\">Display Time Zone:</h5>");
            sb.Append("<p>Select the time zone used to display call log dates and times. This affects the grid and exported data. Useful when comparing call activity across different regions.</p>\n");

            sb.Append($"<h5 style=\"color:{_mySettings.TextHeaderColor}\">Get Report:</h5>");
            sb.Append("<p>Applies the selected Time Zone, Department, and Date filters, then reloads the grid. A loading indicator appears while data is fetched. Use this button to refresh the report with your current filter selections.</p>");

            sb.Append("</br>");

            // Report Data section
            sb.Append($"<h3 style=\"color:{_mySettings.TextHeaderColor}\">Report Data Columns</h3>\n");
            sb.Append("<p>The Call Log Report includes the following key information:</p>");
            sb.Append("<ul>");
            sb.Append("<li><b>Call Date & Time:</b> The date and time when the call was initiated</li>");
            sb.Append("<li><b>Duration:</b> Total length of the call in minutes and seconds</li>");
            sb.Append("<li><b>Caller:</b> The phone number or extension that initiated the call</li>");
            sb.Append("<li><b>Called Party:</b> The phone number or extension that received the call</li>");
            sb.Append("<li><b>Call Status:</b> Whether the call was answered, missed, or rejected</li>");
            sb.Append("<li><b>Department:</b> The department associated with the call</li>");
            sb.Append("</ul>\n");

            // Limitations of Exporting section
            sb.Append($"<h3 style=\"color:{_mySettings.TextHeaderColor}\">Limitations of Exporting Call Logs:</h3>\n");

            sb.Append($"<h5 style=\"color:{_mySettings.TextHeaderColor}\">Exporting to XLS:</h5>");
            sb.Append("<p>The maximum number of records that can be exported to an XLS file is 65,535 due to format limitations. <p>\n");

            sb.Append($"<h5 style=\"color:{_mySettings.TextHeaderColor}\">Exporting to XLSX:</h5>");
            sb.Append("<p>When exporting data to an XLSX file format, there is a row limit that must be considered. The maximum number of rows supported in an XLSX file is 1,048,576. <p>\n");

            sb.Append($"<h5 style=\"color:{_mySettings.TextHeaderColor}\">Exporting to CSV:</h5>");
            sb.Append("<p>There is no record limit when exporting data to a CSV file. <p>\n");

            sb.Append($"<h5 style=\"color:{_mySettings.TextHeaderColor}\">Exporting to PDF:</h5>");
            sb.Append("<p>The PDF export supports up to 1 million of the most recent call logs and does not honor any filters defined in the grid. <p>\n");

            sb.Append($"<h3 style=\"color:{_mySettings.TextHeaderColor}\">Tips for Using Call Log Reports</h3>\n");
            sb.Append("<ul>");
            sb.Append("<li>Use date filters to focus on specific periods for analysis</li>");
            sb.Append("<li>Export to CSV for large datasets to avoid row limitations</li>");
            sb.Append("<li>Review call duration trends to identify peak call periods</li>");
            sb.Append("</ul>\n");

            sb.Append("<p class=\"help-text\"><strong style=\"color: #b00020;\">Note:</strong>");
            sb.Append("   Exporting extremely large numbers of call logs (millions +) may take several minutes.</p>");
            sb.AppendLine("</div>");


            SupportHelpText = sb.ToString();
            SupportPopupVisible = true;

        }
        catch (Exception exc)
        {

            _log.Error("Page Name:CallLogHelpIconGeneral.razor; Method: HelpIconClicked, ERROR: " + exc.Message);
        }
    }

#line default
#line hidden
#nullable disable
#nullable restore
#line (537,2)-(563,7) "D:\brivolia\WallParades\WallboardCompetitiveDashboard\Pages\ReportsSettings.razor"

    [Inject]
    private NavigationManager Navigation { get; set; }
    [Inject]
    private WallboardServiceLibrary _relayService { get; set; }
    [Inject]
    private IDataAccess _dataAccess { get; set; }

    [Inject]
    private IUserSettings _mySettings { get; set; }

    [Inject]
    private IJSRuntime JsRuntime { get; set; }

    private AccordionExpandMode ExpandMode { get; set; } = AccordionExpandMode.Multiple;

    private AccordionExpandCollapseAction ExpandCollapseAction { get; set; } = AccordionExpandCollapseAction.HeaderClick;
    private ILogger _log = Log.ForContext<ReportsSettings>();
    private bool isExpandedCallLogReportSetting = false;
    private bool isExpandedAgentReportSetting = false;
    private bool isExpandedQueueCallLogReportSetting = false;

    private string SupportHelpText = "";
    string LoginUser;
    private bool SupportPopupVisible = false;
    private string HeaderName = "";

#line default
#line hidden
#nullable disable
    }
}
#pragma warning restore 1591

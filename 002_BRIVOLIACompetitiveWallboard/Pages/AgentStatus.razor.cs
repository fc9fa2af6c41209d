/*
 * Serves an admin page for the agents of one extension group. It picks a group the signed-in user
 * may see, loads that group's agent rows and renders them as an editable grid. The change event of
 * each input goes to a handler that writes the single changed value through the injected data
 * access service, keyed by the row's extension and the current group held in extGroup. A header
 * row lets the user resync agents, toggle name editing through a page script, edit the group
 * message, upload agent pictures to a server folder and switch groups. OnInitializedAsync has to
 * run first, because it fills extGroup, the group list and the picture list that rendering and the
 * handlers read.
 */
using _BRIVOLIA_Competitive_Wallboard.Models;
using _BRIVOLIA_Competitive_Wallboard.Services;
using _BRIVOLIA_Competitive_Wallboard.Settings;
using DevExtreme.AspNet.Data.ResponseModel;
using DevExtreme.AspNet.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Hosting;
using Microsoft.JSInterop;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading.Tasks;
using LanvoLix.Common;
using System.IO;
using static System.Runtime.CompilerServices.RuntimeHelpers;

namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    [Layout(typeof(Shared.MainLayout))]
    [Route("/AgentStatus")]
    public partial class AgentStatus : ComponentBase
    {
        /// <summary>
        /// Serilog logger tagged with this page's type. Every handler here logs only the exception
        /// message, so stack traces are not recorded.
        /// </summary>
        private readonly Serilog.ILogger _log = Serilog.Log.ForContext<AgentStatus>();

        /// <summary>
        /// Single gateway for all reads and writes on this page; no handler touches the database
        /// directly.
        /// </summary>
        [Inject]
        public IDataAccess _dataAccess { get; set; }
        [Inject]
        IWebHostEnvironment env { get; set; }
        /// <summary>
        /// Used only by overrideAgentName and check, which call page-level script functions by
        /// name. If the function is missing in the host page, the call throws and the error is
        /// logged.
        /// </summary>
        [Inject]
        private IJSRuntime JsRuntime { get; set; }


        /// <summary>
        /// Rows of the grid for the current group. It is null until a group is loaded, and the grid
        /// body renders empty while it is null. It is reloaded after a sync, a group switch or a
        /// picture change, but not after quota, name or active edits.
        /// </summary>
        private List<AgentData> agentInfo;
        /// <summary>
        /// Extension of the row whose name was last edited. onChangeAgentName sets it and
        /// OnSelectImage passes it along, so it stays null until a name has been changed on this
        /// page instance.
        /// </summary>
        private string? AgentNameref { get; set; }
        /// <summary>
        /// Supplies the group defaults, the visible group list, the restriction flag, the upload
        /// folder and the grid colours.
        /// </summary>
        [Inject]
        IUserSettings _mySettings { get; set; }

        /// <summary>
        /// Picture choices shared by every row's dropdown: a blank first entry followed by the bare
        /// file names in the upload folder. FileList rebuilds it.
        /// </summary>
        private List<string> fileNameInfo;
        private string? selectedExtGroup;
        private List<PrireDor.Models.TcxClones.Group> ExtGroupList { get; set; }

        /// <summary>
        /// Runs when the add/update checkbox changes. The event value is not read, so ticking and
        /// unticking both trigger it. For a non-empty group it awaits four data calls in sequence
        /// and then reloads the grid rows, so the grid shows what those calls wrote. The check
        /// script and a re-render follow in both cases.
        /// </summary>
        public async Task AddorUpdateAgent(object value)
        {
            try
            {
                // extGroup.ToString() throws when no group is set. The catch then logs the error,
                // and the script call and re-render are skipped.
                string groupName = extGroup.ToString();
                selectedExtGroup = extGroup.ToString();
                if (!string.IsNullOrEmpty(groupName))
                {
                    // Each call is awaited before the next one begins, so a failure in one stops
                    // the remaining calls and skips the reload; the catch logs it.
                    await _dataAccess.GetMissingExtensions();

                    await _dataAccess.GetMissingExtensionGroups();

                    await _dataAccess.AddORUpdateAgentStatus(groupName);

                    await _dataAccess.AddAExtensionsToCallLogSummary();

                    agentInfo = await _dataAccess.GetAllAgentData(extGroup);


                }
                await check();
                StateHasChanged();


            }
            catch (Exception ex)
            {
                _log.Error("Method: AddorUpdateAgent, Page:AgentStatus.razor.cs, ERROR: " + ex.Message);
            }
        }

        /// <summary>
        /// Saves the department message text for the current group. The message box raises onchange
        /// when it loses focus after an edit, not on each keystroke. With no group selected nothing
        /// is stored, but the page still re-renders. The render-tree lambda calls this without
        /// awaiting, so the event completes before the save does.
        /// </summary>
        public async void onAddGroupMessage(object value)
        {
            string groupName = extGroup;
            if (!string.IsNullOrEmpty(groupName))
            {
                await _dataAccess.UpdateGroupMessage(value.ToString(), groupName);
            }


            StateHasChanged();
        }

        /// <summary>
        /// Stores the chosen picture file name for the row's extension. It then reloads every row
        /// of the group, so the preview image column picks up the new name. The reload blocks on
        /// Task.Run(...).Result, so the handler returns only after the fresh rows arrive.
        /// InvokeAsync then queues the re-render on the renderer's context.
        /// </summary>
        private void OnSelectImage(string aSelectedId, object Value)
        {
            try
            {
                // The third argument is AgentNameref, the extension last renamed on this page,
                // which need not be aSelectedId.
                _dataAccess.UpdateAgentImage(Value.ToString(), aSelectedId, AgentNameref);
                agentInfo = Task.Run(() => _dataAccess.GetAllAgentData(extGroup)).Result.ToList();
                InvokeAsync(StateHasChanged);
            }
            catch (Exception ex)
            {
                _log.Error("Method: OnSelectImage, Page:AgentStatus.razor.cs, ERROR: " + ex.Message);
            }

        }

        /// <summary>
        /// Writes the Active flag for one extension. For a checkbox the change event carries a
        /// bool, so the stored text is "True" or "False". The rows are not reloaded, and the
        /// checkbox keeps the state the browser gave it.
        /// </summary>
        public void CheckboxClicked(string aSelectedId, object aChecked)
        {
            try
            {
                _dataAccess.UpdateAgentActiveStatus(aSelectedId, aChecked.ToString());

            }
            catch (Exception ex)
            {
                _log.Error("Method: CheckboxClicked, Page:AgentStatus.razor.cs, ERROR: " + ex.Message);
            }
            // Re-renders even when the write failed, although the checkbox already shows the
            // user's click.
            StateHasChanged();
        }

        /// <summary>
        /// Writes a new display name for the extension from the name cell, which renders disabled.
        /// The extension is recorded in AgentNameref before the write, so the next picture change
        /// passes it along even if this write throws.
        /// </summary>
        private void onChangeAgentName(string aSelectedId, object Value)
        {
            try
            {
                AgentNameref = aSelectedId;
                _dataAccess.UpdateAgentName(aSelectedId, Value.ToString());

            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Page Name: AgentStatus.razor.cs; Method: onChangeAgentName(), ERROR: '{0}'", ex.Message));
            }
        }

        /// <summary>
        /// The quota handlers below all follow one pattern. Each sends the row's extension, the raw
        /// input text and the current group to its matching update call and logs any error. None of
        /// them re-renders or reloads, so the typed value stays on screen even if the save failed.
        /// This one serves the Outbound Calls Day Quota column.
        /// </summary>
        private void onChangeQuotaDay(string aSelectedId, object Value)
        {
            try
            {
                // No conversion or range check happens here. The min 0 and max 500 attributes on
                // the input only shape the browser spinner, and the text is passed exactly as
                // typed.
                _dataAccess.UpdateQuotaDay(aSelectedId, Value.ToString(), extGroup);

            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Page Name: AgentStatus.razor.cs; Method: onChangeQuotaDay(), ERROR: '{0}'", ex.Message));
            }
        }

        /// <summary>
        /// Serves the Outbound Calls Week Quota column and follows the same flow as the day
        /// handler.
        /// </summary>
        private void onChangeQuotaWeek(string aSelectedId, object Value)
        {
            try
            {
                _dataAccess.UpdateQuotaWeek(aSelectedId, Value.ToString(), extGroup);

            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Page Name: AgentStatus.razor.cs; Method: onChangeQuotaWeek(), ERROR: '{0}'", ex.Message));
            }
        }

        /// <summary>
        /// Serves the Outbound Calls Month Quota column.
        /// </summary>
        private void onChangeQuotaMonth(string aSelectedId, object Value)
        {
            try
            {
                _dataAccess.UpdateQuotaMonth(aSelectedId, Value.ToString(), extGroup);

            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Page Name: AgentStatus.razor.cs; Method: onChangeQuotaMonth(), ERROR: '{0}'", ex.Message));
            }
        }

        /// <summary>
        /// Serves the Inbound Calls Day Quota column, which is bound to row.InBoundDayQuota.
        /// </summary>
        private void onChangeInBoundDayQuota(string aSelectedId, object Value)
        {
            try
            {
                _dataAccess.UpdateInboundDayQuota(aSelectedId, Value.ToString(), extGroup);

            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Page Name: AgentStatus.razor.cs; Method: onChangeInBoundDayQuota(), ERROR: '{0}'", ex.Message));
            }
        }

        /// <summary>
        /// Serves the Inbound Calls Week Quota column.
        /// </summary>
        private void onChangeInBoundWeekQuota(string aSelectedId, object Value)
        {
            try
            {
                _dataAccess.UpdateInboundWeekQuota(aSelectedId, Value.ToString(), extGroup);

            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Page Name: AgentStatus.razor.cs; Method: onChangeInBoundWeekQuota(), ERROR: '{0}'", ex.Message));
            }
        }

        /// <summary>
        /// Serves the Inbound Calls Month Quota column.
        /// </summary>
        private void onChangeInBoundMonthQuota(string aSelectedId, object Value)
        {
            try
            {
                _dataAccess.UpdateInboundMonthQuota(aSelectedId, Value.ToString(), extGroup);

            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Page Name: AgentStatus.razor.cs; Method: onChangeInBoundMonthQuota(), ERROR: '{0}'", ex.Message));
            }
        }
        /// <summary>
        /// Serves the Outbound Minutes Day Quota column. For example, typing 90 in that cell for
        /// extension 101 while group Sales is current results in
        /// UpdateOutboundMinutesDayQuota("101", "90", "Sales").
        /// </summary>
        private void onChangeOutboundMinutesDayQuota(string aSelectedId, object Value)
        {
            try
            {
                _dataAccess.UpdateOutboundMinutesDayQuota(aSelectedId, Value.ToString(), extGroup);

            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Page Name: AgentStatus.razor.cs; Method: onChangeOutboundMinutesDayQuota(), ERROR: '{0}'", ex.Message));
            }
        }

        /// <summary>
        /// Serves the Outbound Minutes Week Quota column.
        /// </summary>
        private void onChangeOutboundMinutesWeekQuota(string aSelectedId, object Value)
        {
            try
            {
                _dataAccess.UpdateOutboundMinutesWeekQuota(aSelectedId, Value.ToString(), extGroup);

            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Page Name: AgentStatus.razor.cs; Method: onChangeOutboundMinutesWeekQuota(), ERROR: '{0}'", ex.Message));
            }
        }

        /// <summary>
        /// Serves the Outbound Minutes Month Quota column.
        /// </summary>
        private void onChangeOutboundMinutesMonthQuota(string aSelectedId, object Value)
        {
            try
            {
                _dataAccess.UpdateOutboundMinutesMonthQuota(aSelectedId, Value.ToString(), extGroup);

            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Page Name: AgentStatus.razor.cs; Method: onChangeOutboundMinutesMonthQuota(), ERROR: '{0}'", ex.Message));
            }
        }

        /// <summary>
        /// Serves the Inbound Minutes Day Quota column.
        /// </summary>
        private void onChangeInboundMinutesDayQuota(string aSelectedId, object Value)
        {
            try
            {
                _dataAccess.UpdateInboundMinutesDayQuota(aSelectedId, Value.ToString(), extGroup);

            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Page Name: AgentStatus.razor.cs; Method: onChangeInboundMinutesDayQuota(), ERROR: '{0}'", ex.Message));
            }
        }

        /// <summary>
        /// Serves the Inbound Minutes Week Quota column.
        /// </summary>
        private void onChangeInboundMinutesWeekQuota(string aSelectedId, object Value)
        {
            try
            {
                _dataAccess.UpdateInboundMinutesWeekQuota(aSelectedId, Value.ToString(), extGroup);

            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Page Name: AgentStatus.razor.cs; Method: onChangeInboundMinutesWeekQuota(), ERROR: '{0}'", ex.Message));
            }
        }

        /// <summary>
        /// Serves the Inbound Minutes Month Quota column, the last quota column before the picture
        /// cells.
        /// </summary>
        private void onChangeInboundMinutesMonthQuota(string aSelectedId, object Value)
        {
            try
            {
                _dataAccess.UpdateInboundMinutesMonthQuota(aSelectedId, Value.ToString(), extGroup);

            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Page Name: AgentStatus.razor.cs; Method: onChangeInboundMinutesMonthQuota(), ERROR: '{0}'", ex.Message));
            }
        }



        /// <summary>
        /// Switches the page to the group picked in the department dropdown. extGroup is set first
        /// because the row load, the message lookup and every later edit handler read it.
        /// GetGroupMessage is started without awaiting and re-renders on its own when the message
        /// arrives, so the grid can update before the message box does.
        /// </summary>
        private async void OnSelectExtGroup(ChangeEventArgs e)
        {
            try
            {
                // If e.Value is null, ToString throws before this assignment, so extGroup is left
                // unchanged and the catch logs the error.
                extGroup = e.Value.ToString();

                // The rows for the new group are loaded before the message request starts.
                agentInfo = await _dataAccess.GetAllAgentData(e.Value.ToString());
                GetGroupMessage();
                InvokeAsync(StateHasChanged);
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Page Name: AgentStatus.razor.cs; Method: OnSelectExtGroup(), ERROR: '{0}'", ex.Message));
            }

        }
        /// <summary>
        /// Loads the message for extGroup into GroupMessage and re-renders through InvokeAsync,
        /// which makes the render call valid from outside the renderer's context. For an empty
        /// group it does nothing, so the message box keeps its earlier text. It is async void, so
        /// callers cannot wait for it: OnInitializedAsync and OnSelectExtGroup both start it and
        /// carry on.
        /// </summary>
        public async void GetGroupMessage()
        {
            string groupName = extGroup;
            if (!string.IsNullOrEmpty(groupName))
            {
                try
                {
                    // The lookup result replaces any message shown for an earlier group.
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
        /// Extra inline style appended to the upload area's wrapper. As initialised it leaves the
        /// area displayed.
        /// </summary>
        private string Div = "display: block;";
        /// <summary>
        /// Files of the current upload. It is non-null only while OnInputFileChange runs, and that
        /// is when the success label renders.
        /// </summary>
        private IReadOnlyList<IBrowserFile> selectedFiles;

        /// <summary>
        /// Rebuilds fileNameInfo from the Agent subfolder of the configured file location. The list
        /// starts with a blank entry, so each picture dropdown offers an empty choice before the
        /// files. A missing or unreadable folder leaves only that entry.
        /// </summary>
        public void FileList()
        {

            string serverPath = Path.Combine(_mySettings.FileLocationPath, "Agent").Safe();

            fileNameInfo = new List<string>();
            fileNameInfo.Add("");
            List<string> logFiles = GetLogFiles(serverPath);
            foreach (string file in logFiles)
            {
                // Only the file name is kept, because each option is compared with row.Picture and
                // the preview URL adds the stored name to a fixed prefix.
                fileNameInfo.Add(Path.GetFileName(file));
            }
        }
        /// <summary>
        /// Returns every file path directly inside the folder; the pattern with the default search
        /// option does not descend into subfolders. Any exception, such as a missing folder or
        /// denied access, is swallowed and an empty list is returned, so callers never see a
        /// failure.
        /// </summary>
        private static List<String> GetLogFiles(string logsRootPath)
        {
            List<String> logFiles = new List<String>();
            try
            {
                logFiles = Directory.GetFiles(logsRootPath, "*").ToList();
            }
            catch (Exception)
            {
            }
            return logFiles;
        }
        [Inject]
        private NavigationManager NavigationManager { get; set; }
        /// <summary>
        /// Source of the signed-in user. That user's name limits the offered groups when
        /// restriction is on.
        /// </summary>
        [Inject]
        private AuthenticationStateProvider AuthenticationStateProvider { get; set; }

        /// <summary>
        /// Principal captured during OnInitializedAsync.
        /// </summary>
        private ClaimsPrincipal Login { get; set; }

        /// <summary>
        /// Chooses the starting group, starts the picture and message loads, then builds the list
        /// of groups the user may pick and loads the rows. The group comes from the query-string
        /// setting when it is present, and from the configured default otherwise. If that group is
        /// not among the allowed ones, the first allowed group replaces it. Any failure is logged,
        /// and the page renders with whatever had been set before the failure.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {

                if (!string.IsNullOrEmpty(_mySettings.QueueryStringExtGroupName))
                {
                    extGroup = _mySettings.QueueryStringExtGroupName;
                }
                else
                {
                    extGroup = _mySettings.ExtensionGroup;
                }

                // FileList has to fill fileNameInfo before agentInfo is set, because every
                // rendered row enumerates it for its picture dropdown.
                FileList();
                // Started without waiting, so the message lookup runs alongside the authentication
                // lookup below.
                GetGroupMessage();
                var authState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
                this.Login = authState.User;
                // Keeps the part of the identity name before the first space. For example,
                // "agent01 desk" becomes "agent01", and a name without a space is used whole.
                string LoggedInUsername = Login.Identity.Name.IndexOf(" ") >= 0 ? Login.Identity.Name.Substring(0, Login.Identity.Name.IndexOf(" ")).ToString() : Login.Identity.Name;
                // Comma-separated list of groups that may appear. Entries are compared exactly as
                // written, so any surrounding spaces stay part of a name.
                string[] GroupListData = _mySettings.VisibleExtensionGroupList.Split(',');
                List<string> GroupList = new List<string>();
                // Restriction applies only when the setting is exactly "True". Any other text,
                // including "true", takes the unrestricted branch.
                if (_mySettings.RestrictDpEnable == "True")
                {
                    if (GroupListData.Count() > 0)
                    {
                        List<string> ExtensionGroups = await _dataAccess.GetExtensionGroupsList(LoggedInUsername);
                        // Intersect keeps the configured order and drops duplicates. The dropdown
                        // therefore lists the configured groups that the user's own group list
                        // also contains.
                        GroupList = GroupListData.Intersect(ExtensionGroups).ToList();
                    }
                }
                else
                {
                    if (GroupListData.Count() > 0)
                    {
                        List<string> GroupsList = await _dataAccess.GetGroupsList();
                        // Same filter, applied against all known groups. For example, configured
                        // "Sales,Support,Sales" with known groups Support and Billing gives just
                        // Support.
                        GroupList = GroupListData.Intersect(GroupsList).ToList();
                    }
                }

                // For example, a default group Sales with an allowed list of [Support] switches
                // extGroup to Support. An empty allowed list keeps the default, even though the
                // dropdown does not offer it.
                if (!GroupList.Contains(extGroup) && GroupList.Count() > 0)
                {
                    extGroup = GroupList.First();
                }

                // Adds a blank first option so the dropdown can show no selection when no group
                // could be chosen.
                if (string.IsNullOrEmpty(extGroup))
                {
                    GroupList.Insert(0, "");
                }

                objExtGroupInfo = GroupList.ToList();

                // Rows load only when a group is chosen. Otherwise agentInfo stays null and the
                // grid body is empty.
                if (!string.IsNullOrEmpty(extGroup)) { agentInfo = await _dataAccess.GetAllAgentData(extGroup); }
                


                

            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Page Name: Agent.razor.cs; Method: OnInitializedAsync(), ERROR: '{0}'", ex.Message));
            }

        }
        /// <summary>
        /// Group names offered in the department dropdown, set once during initialization.
        /// </summary>
        private System.Collections.Generic.IEnumerable<string>? objExtGroupInfo;

        /// <summary>
        /// Current group, shared by the row loading, the message box and every edit handler.
        /// </summary>
        private string? extGroup;

        /// <summary>
        /// Text shown in the department message box. Only GetGroupMessage writes it; saving a
        /// message does not update it.
        /// </summary>
        private string? GroupMessage;

        /// <summary>
        /// Builds the page markup in three parts. First a header table holds the sync and override
        /// checkboxes, the message box, the upload control and the group dropdown. Then comes a
        /// scrolling grid with one row per agent, and last a style block. The integer in each call
        /// is the sequence number the renderer uses to match output between renders, so every call
        /// site keeps its own fixed number, and numbers inside loops repeat for each item. The row
        /// lambdas capture the loop variable row, so each cell reports its own row's extension.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "html");
            __builder.OpenElement(1, "body");
            __builder.OpenElement(2, "div");
            __builder.OpenElement(3, "table");
            __builder.AddAttribute(4, "style", "border: none !important;");
            __builder.OpenElement(5, "tr");
            __builder.AddAttribute(6, "style", "width:100%");
            __builder.OpenElement(7, "td");
            __builder.AddAttribute(8, "style", "width:10%");
            __builder.AddMarkupContent(9, "<a>Add/Update Agents from BRIVOLIA:</a>  ");
            __builder.OpenElement(10, "input");
            __builder.AddAttribute(11, "type", "checkbox");
            __builder.AddAttribute(12, "id", "chkAgent");
            // The sync checkbox calls AddorUpdateAgent on any change, and the event callback
            // awaits its Task.
            __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(13, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>((object) this, new System.Func<Microsoft.AspNetCore.Components.ChangeEventArgs, System.Threading.Tasks.Task>(this.AddorUpdateAgent)));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(14, "\r\n                ");
            __builder.OpenElement(15, "td");
            __builder.AddAttribute(16, "style", "width:10%");
            __builder.AddMarkupContent(17, "<a>Allow Override of Agent Name:</a>  ");
            __builder.OpenElement(18, "input");
            __builder.AddAttribute(19, "type", "checkbox");
            // Passes the checkbox's bool to overrideAgentName, which forwards it to the page
            // script as "True" or "False". This lambda does not await the returned Task.
            __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(20, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>((object) this, new System.Action<Microsoft.AspNetCore.Components.ChangeEventArgs>((Microsoft.AspNetCore.Components.ChangeEventArgs eventArgs) =>
            {
                this.overrideAgentName(eventArgs.Value);
                return;
            })));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(21, "\r\n                ");
            __builder.OpenElement(22, "td");
            __builder.AddAttribute(23, "style", "width:40%");
            __builder.AddMarkupContent(24, "<a>Department Message:</a>");
            __builder.OpenElement(25, "input");
            __builder.AddAttribute(26, "type", "text");
            // Shows GroupMessage. Edits leave through onchange, so a message is saved when the box
            // loses focus.
            __builder.AddAttribute(27, "value", GroupMessage);
            __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(28, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>((object) this, new System.Action<Microsoft.AspNetCore.Components.ChangeEventArgs>((Microsoft.AspNetCore.Components.ChangeEventArgs eventArgs) =>
            {
                this.onAddGroupMessage(eventArgs.Value);
                return;
            })));
            __builder.AddAttribute(29, "style", "width:70%");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(30, "\r\n                ");
            __builder.OpenElement(31, "td");
            __builder.AddAttribute(32, "style", "width:15%");
            __builder.OpenElement(33, "div");
            __builder.AddAttribute(34, "class", "form-group row");
            __builder.OpenElement(35, "div");
            __builder.AddAttribute(36, "class", "col-md-12");
            // Div is appended here so the wrapper's display can be driven from that field.
            __builder.AddAttribute(37, "style", "text-align: left; " + this.Div);
            __builder.OpenComponent<InputFile>(38);
            // Picking files starts OnInputFileChange straight away; there is no separate submit
            // step.
            __builder.AddComponentParameter(39, "OnChange", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<InputFileChangeEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<InputFileChangeEventArgs>((object) this, new System.Action<InputFileChangeEventArgs>(this.OnInputFileChange))));
            __builder.CloseComponent();
            // The success label depends on selectedFiles, which is set only while an upload is in
            // progress.
            if (selectedFiles != null)
                __builder.AddMarkupContent(40, "<label for=\"image\" class=\"col-form-label\" style=\"color:forestgreen;\">File Upload Successfully</label>");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(41, "\r\n\r\n                ");
            __builder.AddMarkupContent(42, "<td style=\"width:8%;text-align: right;\"><label for=\"name\" class=\"col-form-label\">Extension Department Name:</label></td>\r\n                ");
            __builder.OpenElement(43, "td");
            __builder.AddAttribute(44, "style", "width:20%;");
            __builder.OpenElement(45, "div");
            __builder.AddAttribute(46, "class", "form-group");
            __builder.AddAttribute(47, "style", "width: 100%;");
            __builder.OpenElement(48, "select");
            __builder.AddAttribute(49, "class", "form-control");
            __builder.AddAttribute(50, "bind", "");
            // Changing the department dropdown reloads the page's data through OnSelectExtGroup.
            __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(51, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>((object) this, new System.Action<Microsoft.AspNetCore.Components.ChangeEventArgs>(this.OnSelectExtGroup)));
            if (objExtGroupInfo != null)
            {
                foreach (var item in objExtGroupInfo)
                {
                    // Marks the option equal to extGroup as selected, so the dropdown shows the
                    // current group after each render.
                    if (extGroup == item)
                    {
                        __builder.OpenElement(52, "option");
                        __builder.AddAttribute(53, "value", item);
                        __builder.AddAttribute(54, "selected");
                        __builder.AddContent(55, item);
                        __builder.CloseElement();
                    }
                    else
                    {
                        __builder.OpenElement(56, "option");
                        __builder.AddAttribute(57, "value", item);
                        __builder.AddContent(58, item);
                        __builder.CloseElement();
                    }
                }
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(59, "\r\n    ");
            __builder.OpenElement(60, "div");
            // The grid text colour comes from settings. The fixed 650px height with scrolling
            // keeps long agent lists inside this box.
            __builder.AddAttribute(61, "style", "border: 1px solid #dee2e6;color: " + _mySettings.GridTextColor + " !important;font-size: 15px; overflow-y: scroll !important;overflow-x: scroll !important;height: 650px !important;overflow: hidden;");
            __builder.OpenElement(62, "table");
            __builder.AddAttribute(63, "class", "table ");
            __builder.AddAttribute(64, "style", "border: 1px solid #dee2e6;  font-size: 15px;");
            __builder.OpenElement(65, "thead");
            __builder.AddAttribute(66, "style", "line-height: 0.4;background-color: " + _mySettings.GridColor + " !important;color: " + _mySettings.GridTextColor + " !important;");
            // The column order here must match the order of the cells emitted for each row below.
            // Adding a column means adding both a header and a cell.
            __builder.AddMarkupContent(67, "<tr><th>Extension</th>\r\n                    <th>Agent Name</th>\r\n                    <th>Active</th>\r\n                    <th>Outbound Calls <br> Day Quota</th>\r\n                    <th>Outbound Calls <br> Week Quota</th>\r\n                    <th>Outbound Calls <br> Month Quota</th>\r\n                    <th>Inbound Calls <br> Day Quota</th>\r\n                    <th>Inbound Calls <br> Week Quota</th>\r\n                    <th>Inbound Calls <br> Month Quota</th>\r\n\r\n                    <th>Outbound <br> Minutes <br> Day Quota</th>\r\n                    <th>Outbound <br> Minutes <br> Week Quota</th>\r\n                    <th>Outbound <br> Minutes <br> Month Quota</th>\r\n                    <th>Inbound <br> Minutes <br> Day Quota</th>\r\n                    <th>Inbound <br> Minutes <br> Week Quota</th>\r\n                    <th>Inbound <br> Minutes <br> Month Quota</th>\r\n\r\n                    <th>Photo</th>\r\n                    <th>Picture</th></tr>");
            __builder.CloseElement();
            __builder.AddMarkupContent(68, "\r\n            ");
            __builder.OpenElement(69, "tbody");
            __builder.AddAttribute(70, "style", "color: black;");
            // No rows are emitted until agentInfo has been loaded.
            if (agentInfo != null)
            {
                foreach (var row in agentInfo)
                {
                    __builder.OpenElement(71, "tr");
                    __builder.OpenElement(72, "td");
                    __builder.AddAttribute(73, "style", "padding-top: 25px !important");
                    __builder.AddContent(74, row.Extension);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(75, "\r\n                            ");
                    __builder.OpenElement(76, "td");
                    __builder.AddAttribute(77, "style", "padding-top: 25px !important");
                    __builder.OpenElement(78, "input");
                    __builder.AddAttribute(79, "type", "text");
                    // The name input starts disabled and carries the AllowOverride class. Its
                    // change goes to onChangeAgentName with the row's extension.
                    __builder.AddAttribute(80, "value", row.AgentName);
                    __builder.AddAttribute(81, "disabled", "disabled");
                    __builder.AddAttribute(82, "class", "AllowOverride");
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(83, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>((object) this, new System.Action<Microsoft.AspNetCore.Components.ChangeEventArgs>((Microsoft.AspNetCore.Components.ChangeEventArgs eventArgs) =>
                    {
                        this.onChangeAgentName(row.Extension, eventArgs.Value);
                        return;
                    })));
                    __builder.AddAttribute(84, "style", "width:100%;");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(85, "\r\n                            ");
                    __builder.OpenElement(86, "td");
                    __builder.AddAttribute(87, "style", "padding-top: 25px !important");
                    // Both branches build the same checkbox. Only the checked attribute differs,
                    // and it reflects row.Active.
                    if (row.Active)
                    {
                        __builder.OpenElement(88, "input");
                        __builder.AddAttribute(89, "type", "checkbox");
                        __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(90, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>((object) this, new System.Action<Microsoft.AspNetCore.Components.ChangeEventArgs>((Microsoft.AspNetCore.Components.ChangeEventArgs eventArgs) =>
                        {
                            this.CheckboxClicked(row.Extension, eventArgs.Value);
                            return;
                        })));
                        __builder.AddAttribute(91, "checked");
                        __builder.AddAttribute(92, "value", row.Extension);
                        __builder.CloseElement();
                    }
                    else
                    {
                        __builder.OpenElement(93, "input");
                        __builder.AddAttribute(94, "type", "checkbox");
                        __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(95, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>((object) this, new System.Action<Microsoft.AspNetCore.Components.ChangeEventArgs>((Microsoft.AspNetCore.Components.ChangeEventArgs eventArgs) =>
                        {
                            this.CheckboxClicked(row.Extension, eventArgs.Value);
                            return;
                        })));
                        __builder.AddAttribute(96, "value", row.Extension);
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                    __builder.AddMarkupContent(97, "\r\n                            ");
                    __builder.OpenElement(98, "td");
                    __builder.AddAttribute(99, "style", "padding-top: 25px !important");
                    __builder.OpenElement(100, "input");
                    __builder.AddAttribute(101, "type", "number");
                    __builder.AddAttribute(102, "min", "0");
                    __builder.AddAttribute(103, "max", "500");
                    // Each quota cell shows the row's stored value, and the handler on the next
                    // line reports an edit together with row.Extension.
                    __builder.AddAttribute(104, "value", row.QuotaDay);
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(105, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>((object) this, new System.Action<Microsoft.AspNetCore.Components.ChangeEventArgs>((Microsoft.AspNetCore.Components.ChangeEventArgs eventArgs) =>
                    {
                        this.onChangeQuotaDay(row.Extension, eventArgs.Value);
                        return;
                    })));
                    __builder.AddAttribute(106, "style", "max-width: 50px; max-height: 26px;");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(107, "\r\n                            ");
                    __builder.OpenElement(108, "td");
                    __builder.AddAttribute(109, "style", "padding-top: 25px !important");
                    __builder.OpenElement(110, "input");
                    __builder.AddAttribute(111, "type", "number");
                    __builder.AddAttribute(112, "min", "0");
                    __builder.AddAttribute(113, "max", "500");
                    __builder.AddAttribute(114, "value", row.QuotaWeek);
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(115, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>((object) this, new System.Action<Microsoft.AspNetCore.Components.ChangeEventArgs>((Microsoft.AspNetCore.Components.ChangeEventArgs eventArgs) =>
                    {
                        this.onChangeQuotaWeek(row.Extension, eventArgs.Value);
                        return;
                    })));
                    __builder.AddAttribute(116, "style", "max-width: 50px; max-height: 26px;");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(117, "\r\n                            ");
                    __builder.OpenElement(118, "td");
                    __builder.AddAttribute(119, "style", "padding-top: 25px !important");
                    __builder.OpenElement(120, "input");
                    __builder.AddAttribute(121, "type", "number");
                    __builder.AddAttribute(122, "min", "0");
                    __builder.AddAttribute(123, "max", "500");
                    __builder.AddAttribute(124, "value", row.QuotaMonth);
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(125, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>((object) this, new System.Action<Microsoft.AspNetCore.Components.ChangeEventArgs>((Microsoft.AspNetCore.Components.ChangeEventArgs eventArgs) =>
                    {
                        this.onChangeQuotaMonth(row.Extension, eventArgs.Value);
                        return;
                    })));
                    __builder.AddAttribute(126, "style", "max-width: 50px; max-height: 26px;");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(127, "\r\n                            ");
                    __builder.OpenElement(128, "td");
                    __builder.AddAttribute(129, "style", "padding-top: 25px !important");
                    __builder.OpenElement(130, "input");
                    __builder.AddAttribute(131, "type", "number");
                    __builder.AddAttribute(132, "min", "0");
                    __builder.AddAttribute(133, "max", "500");
                    __builder.AddAttribute(134, "value", row.InBoundDayQuota);
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(135, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>((object) this, new System.Action<Microsoft.AspNetCore.Components.ChangeEventArgs>((Microsoft.AspNetCore.Components.ChangeEventArgs eventArgs) =>
                    {
                        this.onChangeInBoundDayQuota(row.Extension, eventArgs.Value);
                        return;
                    })));
                    __builder.AddAttribute(136, "style", "max-width: 50px; max-height: 26px;");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(137, "\r\n                            ");
                    __builder.OpenElement(138, "td");
                    __builder.AddAttribute(139, "style", "padding-top: 25px !important");
                    __builder.OpenElement(140, "input");
                    __builder.AddAttribute(141, "type", "number");
                    __builder.AddAttribute(142, "min", "0");
                    __builder.AddAttribute(143, "max", "500");
                    __builder.AddAttribute(144, "value", row.InBoundWeekQuota);
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(145, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>((object) this, new System.Action<Microsoft.AspNetCore.Components.ChangeEventArgs>((Microsoft.AspNetCore.Components.ChangeEventArgs eventArgs) =>
                    {
                        this.onChangeInBoundWeekQuota(row.Extension, eventArgs.Value);
                        return;
                    })));
                    __builder.AddAttribute(146, "style", "max-width: 50px; max-height: 26px;");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(147, "\r\n                            ");
                    __builder.OpenElement(148, "td");
                    __builder.AddAttribute(149, "style", "padding-top: 25px !important");
                    __builder.OpenElement(150, "input");
                    __builder.AddAttribute(151, "type", "number");
                    __builder.AddAttribute(152, "min", "0");
                    __builder.AddAttribute(153, "max", "500");
                    __builder.AddAttribute(154, "value", row.InBoundMonthQuota);
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(155, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>((object) this, new System.Action<Microsoft.AspNetCore.Components.ChangeEventArgs>((Microsoft.AspNetCore.Components.ChangeEventArgs eventArgs) =>
                    {
                        this.onChangeInBoundMonthQuota(row.Extension, eventArgs.Value);
                        return;
                    })));
                    __builder.AddAttribute(156, "style", "max-width: 50px; max-height: 26px;");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(157, "\r\n\r\n                            ");
                    __builder.OpenElement(158, "td");
                    __builder.AddAttribute(159, "style", "padding-top: 25px !important");
                    __builder.OpenElement(160, "input");
                    __builder.AddAttribute(161, "type", "number");
                    __builder.AddAttribute(162, "min", "0");
                    __builder.AddAttribute(163, "max", "500");
                    __builder.AddAttribute(164, "value", row.OutboundMinutesDayQuota);
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(165, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>((object) this, new System.Action<Microsoft.AspNetCore.Components.ChangeEventArgs>((Microsoft.AspNetCore.Components.ChangeEventArgs eventArgs) =>
                    {
                        this.onChangeOutboundMinutesDayQuota(row.Extension, eventArgs.Value);
                        return;
                    })));
                    __builder.AddAttribute(166, "style", "max-width: 50px; max-height: 26px;");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(167, "\r\n                            ");
                    __builder.OpenElement(168, "td");
                    __builder.AddAttribute(169, "style", "padding-top: 25px !important");
                    __builder.OpenElement(170, "input");
                    __builder.AddAttribute(171, "type", "number");
                    __builder.AddAttribute(172, "min", "0");
                    __builder.AddAttribute(173, "max", "500");
                    __builder.AddAttribute(174, "value", row.OutboundMinutesWeekQuota);
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(175, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>((object) this, new System.Action<Microsoft.AspNetCore.Components.ChangeEventArgs>((Microsoft.AspNetCore.Components.ChangeEventArgs eventArgs) =>
                    {
                        this.onChangeOutboundMinutesWeekQuota(row.Extension, eventArgs.Value);
                        return;
                    })));
                    __builder.AddAttribute(176, "style", "max-width: 50px; max-height: 26px;");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(177, "\r\n                            ");
                    __builder.OpenElement(178, "td");
                    __builder.AddAttribute(179, "style", "padding-top: 25px !important");
                    __builder.OpenElement(180, "input");
                    __builder.AddAttribute(181, "type", "number");
                    __builder.AddAttribute(182, "min", "0");
                    __builder.AddAttribute(183, "max", "500");
                    __builder.AddAttribute(184, "value", row.OutboundMinutesMonthQuota);
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(185, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>((object) this, new System.Action<Microsoft.AspNetCore.Components.ChangeEventArgs>((Microsoft.AspNetCore.Components.ChangeEventArgs eventArgs) =>
                    {
                        this.onChangeOutboundMinutesMonthQuota(row.Extension, eventArgs.Value);
                        return;
                    })));
                    __builder.AddAttribute(186, "style", "max-width: 50px; max-height: 26px;");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(187, "\r\n                            ");
                    __builder.OpenElement(188, "td");
                    __builder.AddAttribute(189, "style", "padding-top: 25px !important");
                    __builder.OpenElement(190, "input");
                    __builder.AddAttribute(191, "type", "number");
                    __builder.AddAttribute(192, "min", "0");
                    __builder.AddAttribute(193, "max", "500");
                    __builder.AddAttribute(194, "value", row.InboundMinutesDayQuota);
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(195, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>((object) this, new System.Action<Microsoft.AspNetCore.Components.ChangeEventArgs>((Microsoft.AspNetCore.Components.ChangeEventArgs eventArgs) =>
                    {
                        this.onChangeInboundMinutesDayQuota(row.Extension, eventArgs.Value);
                        return;
                    })));
                    __builder.AddAttribute(196, "style", "max-width: 50px; max-height: 26px;");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(197, "\r\n                            ");
                    __builder.OpenElement(198, "td");
                    __builder.AddAttribute(199, "style", "padding-top: 25px !important");
                    __builder.OpenElement(200, "input");
                    __builder.AddAttribute(201, "type", "number");
                    __builder.AddAttribute(202, "min", "0");
                    __builder.AddAttribute(203, "max", "500");
                    __builder.AddAttribute(204, "value", row.InboundMinutesWeekQuota);
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(205, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>((object) this, new System.Action<Microsoft.AspNetCore.Components.ChangeEventArgs>((Microsoft.AspNetCore.Components.ChangeEventArgs eventArgs) =>
                    {
                        this.onChangeInboundMinutesWeekQuota(row.Extension, eventArgs.Value);
                        return;
                    })));
                    __builder.AddAttribute(206, "style", "max-width: 50px; max-height: 26px;");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(207, "\r\n                            ");
                    __builder.OpenElement(208, "td");
                    __builder.AddAttribute(209, "style", "padding-top: 25px !important");
                    __builder.OpenElement(210, "input");
                    __builder.AddAttribute(211, "type", "number");
                    __builder.AddAttribute(212, "min", "0");
                    __builder.AddAttribute(213, "max", "500");
                    __builder.AddAttribute(214, "value", row.InboundMinutesMonthQuota);
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(215, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>((object) this, new System.Action<Microsoft.AspNetCore.Components.ChangeEventArgs>((Microsoft.AspNetCore.Components.ChangeEventArgs eventArgs) =>
                    {
                        this.onChangeInboundMinutesMonthQuota(row.Extension, eventArgs.Value);
                        return;
                    })));
                    __builder.AddAttribute(216, "style", "max-width: 50px; max-height: 26px;");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(217, "\r\n\r\n                            ");
                    __builder.OpenElement(218, "td");
                    __builder.AddAttribute(219, "style", "padding-top: 25px !important; padding-left:5px;");
                    __builder.OpenElement(220, "div");
                    __builder.AddAttribute(221, "class", "form-group");
                    __builder.AddAttribute(222, "style", "width: 95%;");
                    __builder.OpenElement(223, "select");
                    __builder.AddAttribute(224, "class", "form-control");
                    __builder.AddAttribute(225, "bind", "");
                    // Choosing a picture calls OnSelectImage, which also reloads all rows.
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(226, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>((object) this, new System.Action<Microsoft.AspNetCore.Components.ChangeEventArgs>((Microsoft.AspNetCore.Components.ChangeEventArgs eventArgs) =>
                    {
                        this.OnSelectImage(row.Extension, eventArgs.Value);
                        return;
                    })));
                    foreach (var FileName in fileNameInfo)
                    {
                        // The option whose name equals row.Picture is marked selected. If the
                        // stored name is not among the folder's files, no option is marked and the
                        // browser shows the first, blank, one.
                        if (row.Picture == FileName)
                        {
                            __builder.OpenElement(227, "option");
                            __builder.AddAttribute(228, "selected");
                            __builder.AddAttribute(229, "value", FileName);
                            __builder.AddContent(230, FileName);
                            __builder.CloseElement();
                        }
                        else
                        {
                            __builder.OpenElement(231, "option");
                            __builder.AddAttribute(232, "value", FileName);
                            __builder.AddContent(233, FileName);
                            __builder.CloseElement();
                        }
                    }
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(234, "\r\n                            ");
                    __builder.OpenElement(235, "td");
                    __builder.OpenElement(236, "a");
                    __builder.OpenElement(237, "img");
                    // The preview URL is a fixed image path prefix plus the stored file name. It
                    // is not checked against the file list.
                    __builder.AddAttribute(238, "src", "LanvoLixImageFiles//Agent//" + row.Picture);
                    __builder.AddAttribute(239, "alt", "LanvoLix");
                    __builder.AddAttribute(240, "style", "height: 70px; width: 70%;");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(241, "\r\n");
            __builder.OpenElement(242, "style");
            __builder.AddAttribute(243, "type", "text/css");
            // Page-level CSS. The header text colour from settings is inserted into the .table
            // thead th rule between the two markup chunks.
            __builder.AddMarkupContent(244, "\r\n    .form-group {\r\n        margin-bottom: 0rem !important;\r\n    }\r\n\r\n    .top-row {\r\n        height: 3.5rem;\r\n    }\r\n\r\n    tfoot {\r\n        color: black;\r\n        font-size: 17px;\r\n    }\r\n\r\n    .main {\r\n        overflow: hidden;\r\n        overflow-x: scroll;\r\n    }\r\n\r\n    th {\r\n        padding-bottom: 25px;\r\n        word-break: break-word;\r\n        line-height: 1.1;\r\n        text-align: center;\r\n        font-weight: normal !important;\r\n    }\r\n\r\n    th, td {\r\n        text-align: left;\r\n        padding: 8px;\r\n    }\r\n\r\n    table {\r\n        border-collapse: collapse;\r\n        border-spacing: 0;\r\n        width: 100%;\r\n        border: 1px solid #ddd;\r\n    }\r\n\r\n    tr:nth-child(even) {\r\n        background-color: #E5E7E9;\r\n    }\r\n\r\n    \r\n    .table thead th {\r\n        border-left: 1px solid #dee2e6;\r\n        /*background: #0078d4;*/\r\n        color: ");
            __builder.AddContent(245, _mySettings.GridTextColor);
            __builder.AddMarkupContent(246, " !important;\r\n        font-size: 14px;\r\n        font-weight: normal;\r\n        font-family: 'Source Sans Pro', 'Helvetica Neue', Helvetica, Arial, sans-serif !important;\r\n    }\r\n\r\n    .table td {\r\n        text-align: center;\r\n        padding: 0;\r\n        border-left: 1px solid #dee2e6;\r\n    }\r\n\r\n    .pl-4, .px-4 {\r\n        padding-left: 0.5rem !important;\r\n    }\r\n\r\n    html, body {\r\n        font-family: 'Source Sans Pro', 'Helvetica Neue', Helvetica, Arial, sans-serif !important;\r\n        font-size: 14px;\r\n        font-weight: 300;\r\n        color: rgb(88, 102, 110);\r\n        background-color: #F0F3F4;\r\n    }\r\n\r\n    ul ul a {\r\n        font-size: 0.9em !important;\r\n        padding-left: 30px !important;\r\n        background: #6d7fcc;\r\n    }\r\n\r\n    ul.CTAs {\r\n        padding: 20px;\r\n    }\r\n\r\n        ul.CTAs a {\r\n            text-align: center;\r\n            font-size: 0.9em !important;\r\n            display: block;\r\n            border-radius: 5px;\r\n            margin-bottom: 5px;\r\n        }\r\n\r\n    a.download {\r\n        background: #fff;\r\n        color: #7386D5;\r\n    }\r\n\r\n    a.article,\r\n    a.article:hover {\r\n        background: #6d7fcc !important;\r\n        color: #fff !important;\r\n    }\r\n\r\n    /* ---------------------------------------------------\r\n                        CONTENT STYLE\r\n                    ----------------------------------------------------- */\r\n\r\n    #content {\r\n        width: 100%;\r\n        padding: 20px;\r\n        min-height: 100vh;\r\n        transition: all 0.3s;\r\n    }\r\n\r\n    /* ---------------------------------------------------\r\n                        MEDIAQUERIES\r\n                    ----------------------------------------------------- */\r\n\r\n\r\n    .col-sm-3 {\r\n        max-width: 100% !important;\r\n    }\r\n\r\n    .table thead th {\r\n        border-left: 1px solid #dee2e6;\r\n        border-bottom: 1px solid #dee2e6 !important;\r\n        text-align: center;\r\n    }\r\n");
            __builder.CloseElement();
        }

        /// <summary>
        /// Saves up to 10 picked files into the Agent subfolder of the file location, creating the
        /// folder when it is missing. It then refreshes the picture list and clears the upload
        /// state. OpenReadStream limits each file to 512000 bytes, and a larger file throws during
        /// the copy. A failed copy deletes its partial file and rethrows; the outer catch logs the
        /// error and stops the loop. For example, with three files where the second is 600 KB, the
        /// first is saved, the second's partial file is removed and the third is not attempted.
        /// </summary>
        private async void OnInputFileChange(InputFileChangeEventArgs e)
        {
            string serverPath = Path.Combine(_mySettings.FileLocationPath, "Agent").Safe();
            // The folder is created before any file is written, so the first upload also works
            // when the folder does not exist yet.
            if (!Directory.Exists(serverPath ?? ""))
            {
                Directory.CreateDirectory(serverPath ?? "");
            }
            // GetMultipleFiles(10) accepts at most 10 files; picking more makes it throw.
            selectedFiles = e.GetMultipleFiles(10);
            try
            {
                foreach (var file in selectedFiles)
                {
                    // Files keep the name the browser sent, and File.Create overwrites, so
                    // uploading an existing name replaces that file.
                    var path = Path.Combine(_mySettings.FileLocationPath, "Agent", file.Name).Safe() ?? "";
                    try
                    {
                        using (var stream = file.OpenReadStream(512000))
                        using (FileStream fs = File.Create(path))
                        {
                            await stream.CopyToAsync(fs);
                        }
                    }
                    catch
                    {
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Page Name: AgentStatus.razor.cs; Method: OnInputFileChange(), ERROR: '{0}'", ex.Message));
            }
            // Runs after both success and failure, so the dropdowns list whatever files actually
            // reached the folder.
            FileList();
            // Clearing selectedFiles before the final render hides the success label again.
            selectedFiles = null;

            StateHasChanged();
        }

        /// <summary>
        /// Calls the page script DisabledStyles with the override checkbox state as text, "True" or
        /// "False". Script errors, including a missing function, are logged rather than shown.
        /// </summary>
        public async Task overrideAgentName(object value)
        {
            try
            {
                await JsRuntime.InvokeVoidAsync("DisabledStyles", value.ToString());

            }
            catch (Exception ex)
            {
                _log.Error("Method: overrideAgentName, Page:AgentStatus.razor.cs, ERROR: " + ex.Message);
            }
        }

        /// <summary>
        /// Calls the page script checkStatus with no arguments at the end of each sync run. Script
        /// errors are logged.
        /// </summary>
        public async Task check()
        {
            try
            {
                await JsRuntime.InvokeVoidAsync("checkStatus");

            }
            catch (Exception ex)
            {
                _log.Error("Method: check, Page:AgentStatus.razor.cs, ERROR: " + ex.Message);
            }
        }
    }
}

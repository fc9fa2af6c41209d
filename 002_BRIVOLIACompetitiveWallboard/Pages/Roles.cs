/*
 * Lets a user pick a role from a combo box and view or change that role's five permission flags
 * (WallBoard, Queues, Reports, Settings, Logs), saving each change at once. On first load it sends
 * a visitor with no stored login to the login page. Otherwise it fills the role list from cached
 * settings or the service client and reads the flags for the role held in the shared user
 * settings. Choosing a role writes it into those settings before the flags are reloaded. Each
 * checkbox handler saves a full record of all five flags, and Reset asks the data layer to restore
 * defaults and then reloads.
 */
#pragma warning disable 1591

namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    using Microsoft.AspNetCore.Authorization;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Routing;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.AspNetCore.Http;
    using Microsoft.JSInterop;
    using DevExpress.Blazor;
    using _BRIVOLIA_Competitive_Wallboard;
    using _BRIVOLIA_Competitive_Wallboard.Data;
    using _BRIVOLIA_Competitive_Wallboard.Shared;
    using _BRIVOLIA_Competitive_Wallboard.Models;
    using _BRIVOLIA_Competitive_Wallboard.Services;
    using Blazored.SessionStorage;
    using _BRIVOLIA_Competitive_Wallboard.Settings;

    [Layout(typeof(MainLayout))]
    [Route("/Roles")]
    public class Roles : ComponentBase
    {
        #region Properties

        /// <summary>
        /// Role choices for the combo box: the key is the value stored as the selected role, and
        /// the dictionary value is the text shown to the user.
        /// </summary>
        private Dictionary<string, string> RolesData = new Dictionary<string, string>();

        /// <summary>
        /// Login extension read from session storage at startup; only whether it is empty is
        /// checked here.
        /// </summary>
        private string? LoginUser;
        private bool UserVisible { get; set; } = true;
      
        /// <summary>
        /// Contains filtering lets the combo box match typed text anywhere in a role's display
        /// text, not just at its start.
        /// </summary>
        DataGridFilteringMode FilteringMode { get; set; } = DataGridFilteringMode.Contains;
        private string TextMessage { get; set; } = string.Empty;
        private string Headertext { get; set; } = string.Empty;
        [Inject] private ISessionStorageService sessionStorage { get; set; } = default!;
        /// <summary>
        /// True while a system owner or system admin role is selected; it is passed to every
        /// checkbox as ReadOnly so those roles' flags cannot be toggled here.
        /// </summary>
        private bool Onlyread { get; set; } = false;
        [Inject] private NavigationManager _NavManager { get; set; } = default!;
        [Inject] private IDataAccess _dataAccess { get; set; } = default!;
        /// <summary>
        /// Shared per-user settings: holds the selected role, a cached role list and the colours
        /// spliced into the page's CSS.
        /// </summary>
        [Inject] private IUserSettings _mySettings { get; set; } = default!;
        /// <summary>
        /// Current permission flags of the selected role, bound to the five checkboxes; each
        /// handler sends all of them together when saving.
        /// </summary>
        public bool WallBoard { get; set; } = false;
        public bool QueuesValue { get; set; } = false;
        public bool ReportsValue { get; set; } = false;
        public bool LogsValue { get; set; } = false;
        public bool ClientSettingsValue { get; set; } = false;
        /// <summary>
        /// Key of the role shown in the combo box; it may be null until settings provide a role,
        /// and ResetPermissions clears it briefly.
        /// </summary>
        private string Rolevalue { get; set; } = null!;
        private CheckBoxContentAlignment Alignment { get; set; }


        private LabelPosition LabelPosition { get; set; }

        /// <summary>
        /// Logger tagged with this component type, so errors caught by the handlers below can be
        /// traced to this page.
        /// </summary>
        private readonly Serilog.ILogger _log = Serilog.Log.ForContext<Roles>();

        #endregion

        /// <summary>
        /// Builds the page by hand: role combo box, five permission checkboxes in a column, a Reset
        /// button, a popup bound to PopupVisibleSave, and a style block whose colours come from
        /// user settings. Sequence numbers are fixed per call site so that Blazor's diffing can
        /// match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-md-6 space");
            builder.AddMarkupContent(4, "<label for=\"cbVirtualScrolling\" class=\"demo-text cw-480 mb-1\">\r\n            Roles\r\n        </label>\r\n        ");

            // The combo box binds Value one way and routes changes through ChangeRoleOption
            // instead of a two-way binding, so picking a role also updates settings and reloads
            // the flags.
            builder.OpenComponent<DxComboBox<KeyValuePair<string, string>, string>>(5);
            builder.AddComponentParameter(6, "Data", RolesData);
            builder.AddComponentParameter(7, "TextFieldName", "Value");
            builder.AddComponentParameter(8, "ValueFieldName", "Key");
            builder.AddComponentParameter(9, "Value", Rolevalue);
            builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, ChangeRoleOption));
            builder.AddComponentParameter(11, "CssClass", "cw-480 spacing");
            builder.AddComponentParameter(12, "InputId", "cbFiltering");
            builder.AddComponentParameter(13, "FilteringMode", FilteringMode);
            builder.CloseComponent();

            builder.AddMarkupContent(14, "\r\n\r\n\r\n        ");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "row space");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "col-md-5");

            // Each helper call uses nine sequence numbers, from the given start to start plus
            // eight. For example, 19 covers 19 through 27, which is why the markup between calls
            // sits at 28, 38, 48 and 58 and the next block starts at 68.
            BuildRoleCheckBox(builder, 19, WallBoard, WallBoardCheckedChanged, "\r\n                    WallBoard\r\n                ");
            builder.AddMarkupContent(28, "\r\n\r\n                ");
            BuildRoleCheckBox(builder, 29, QueuesValue, QueuesCheckedChanged, "\r\n                    Queues\r\n                ");
            builder.AddMarkupContent(38, "\r\n                ");
            BuildRoleCheckBox(builder, 39, ReportsValue, ReportsCheckedChanged, "\r\n                    Reports\r\n                ");
            builder.AddMarkupContent(48, "\r\n\r\n                ");
            BuildRoleCheckBox(builder, 49, ClientSettingsValue, ClientSettingsCheckedChanged, "\r\n                    Settings\r\n                ");
            builder.AddMarkupContent(58, "\r\n\r\n                ");
            BuildRoleCheckBox(builder, 59, LogsValue, LogsCheckedChanged, "\r\n                    Logs\r\n                ");

            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(68, "\r\n\r\n        ");

            // Reset asks the data layer to restore the selected role's default permissions, then
            // reads them again.
            builder.OpenComponent<DxButton>(69);
            builder.AddComponentParameter(70, "RenderStyle", ButtonRenderStyle.Secondary);
            builder.AddComponentParameter(71, "Text", "Reset");
            builder.AddComponentParameter(72, "Attributes", new Dictionary<string, object> { ["title"] = "Reset" });
            builder.AddComponentParameter(73, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ResetPermissions));
            builder.AddComponentParameter(74, "IconCssClass", "btn-icon btn-icon-undo");
            builder.AddComponentParameter(75, "CssClass", "me-1");
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(76, "\r\n\r\n");

            // Message popup; VisibleChanged writes back to PopupVisibleSave, so closing it from
            // the popup's own controls is kept on the next render.
            builder.OpenComponent<DxPopup>(77);
            builder.AddComponentParameter(78, "HeaderText", Headertext);
            builder.AddComponentParameter(79, "CloseOnOutsideClick", false);
            builder.AddComponentParameter(80, "BodyText", TextMessage);
            builder.AddComponentParameter(81, "Visible", PopupVisibleSave);
            builder.AddComponentParameter(82, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool visible) => { PopupVisibleSave = visible; }));
            builder.CloseComponent();

            builder.AddMarkupContent(83, "\r\n");
            builder.OpenElement(84, "style");
            builder.AddMarkupContent(85, "\r\n    .spacing {\r\n    margin-bottom: 20px; /* Adjust the value as needed */\r\n    }\r\n\r\n    .space {\r\n    margin-bottom: 10px; /* Adjust the value as needed */\r\n    }\r\n\r\n    .dxbl-checkbox {\r\n    --dxbl-checkbox-border-width: 5px !important;\r\n    }\r\n\r\n    .mt-4 {\r\n    margin-top: 5px !important;\r\n    margin-bottom: 10px !important;\r\n    }\r\n\r\n    .pb-3 {\r\n    margin-bottom: -20px !important;\r\n    }\r\n\r\n    .dxbl-btn-caption {\r\n        color: ");
            // The text colour from user settings is spliced into the CSS between the two markup
            // pieces around it; AddContent adds it as a text frame, not as raw markup.
            builder.AddContent(86, _mySettings.GridTextColor);
            builder.AddMarkupContent(87, " !important;\r\n    }\r\n    .dxbl-modal > .dxbl-modal-root > .dxbl-popup > .dxbl-modal-content > .dxbl-modal-header,\r\n    .dxbl-modal > .dxbl-modal-root > .dxbl-popup > .dxbl-modal-content .dxbl-popup-header > .dxbl-modal-header {\r\n    color: white !important;\r\n    background-color: ");
            // The popup header background also comes from settings, so a changed PopupColor
            // restyles the popup on the next render.
            builder.AddContent(88, _mySettings.PopupColor);
            builder.AddMarkupContent(89, " !important;\r\n    }\r\n");
            builder.CloseElement();
        }

        /// <summary>
        /// Adds one DxCheckBox with its label. It uses sequence through sequence plus seven in the
        /// outer builder and sequence plus eight inside the label fragment, so callers' starting
        /// numbers must be at least nine apart. All checkboxes share the page's read-only flag,
        /// label position and alignment.
        /// </summary>
        private void BuildRoleCheckBox(RenderTreeBuilder builder, int sequence, bool isChecked, Func<bool, Task> checkedChanged, string caption)
        {
            builder.OpenComponent<DxCheckBox<bool>>(sequence);
            builder.AddComponentParameter(sequence + 1, "CheckType", CheckType.Checkbox);
            builder.AddComponentParameter(sequence + 2, "LabelPosition", LabelPosition);
            builder.AddComponentParameter(sequence + 3, "Checked", isChecked);
            // The handler passed in receives the new checked value; the box shows isChecked until
            // that handler updates its backing flag and the page re-renders.
            builder.AddComponentParameter(sequence + 4, "CheckedChanged", EventCallback.Factory.Create<bool>(this, checkedChanged));
            builder.AddComponentParameter(sequence + 5, "Alignment", Alignment);
            builder.AddComponentParameter(sequence + 6, "ReadOnly", Onlyread);
            builder.AddComponentParameter(sequence + 7, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(sequence + 8, caption)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Runs once when the page starts: checks for a login, loads the role list, sets read-only
        /// mode for the stored role, and loads that role's flags. Any exception is logged, and the
        /// page keeps whatever was set before the failure.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                //Get the session storage
                LoginUser = await sessionStorage.GetItemAsync<string>("LoginExtension");

                // No login extension in session storage means nobody is logged in for this browser
                // session.
                if (string.IsNullOrEmpty(LoginUser))
                {
                    // forceLoad true makes the browser fully load the login page instead of
                    // routing on the client; return skips the rest of initialisation.
                    _NavManager.NavigateTo("/Login", true);
                    return;
                }
                else
                {
                    // The cached role list is used when it has at least one entry; a null or empty
                    // cache falls back to asking the service client.
                    if (_mySettings.GetDefaultExtensionRoles != null && _mySettings.GetDefaultExtensionRoles.Count > 0)
                    {
                        RolesData = _mySettings.GetDefaultExtensionRoles;
                    }
                    else
                    {
                        RolesData = await WallboardServiceLibrary.rsClient.GetDefaultExtensionRoles();
                    }

                    Rolevalue =_mySettings.SelectedRole;
                    // A null role leaves Onlyread at its previous value, which is false on first
                    // load.
                    if (Rolevalue != null)
                    {
                        // These two role keys are shown read-only; any other key, including an
                        // empty string, makes the checkboxes editable.
                        if (Rolevalue == "system_owners" || Rolevalue == "system_admins")
                        {
                            Onlyread = true;
                        }
                        else
                        {
                            Onlyread = false;
                        }
                    }

                    // Flags are loaded after the read-only mode is set, so both are ready before
                    // the re-render below.
                    await LoadRolePreferences();

                    StateHasChanged();
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page:ClientSettings; OnInitializedAsync Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads the stored flags for the role held in settings and copies them into the five
        /// checkbox fields. Only the first returned record is used; a null or empty result sets all
        /// five flags to false. When settings hold no role, the flags keep their current values,
        /// but the page still re-renders.
        /// </summary>
        public async Task LoadRolePreferences()
        {
            try
            {
                if (!string.IsNullOrEmpty(_mySettings.SelectedRole))
                {
                    // Re-syncs the combo box with settings, which also restores the key that
                    // ResetPermissions cleared.
                    Rolevalue = _mySettings.SelectedRole;
                    List<_BRIVOLIA_Competitive_Wallboard.Data.Role_Preferences> rolePreference = await _dataAccess.GetRolePreference(Rolevalue);

                    if(rolePreference != null && rolePreference.Count >0)
                    {
                        WallBoard = rolePreference[0].wallboard;
                        QueuesValue=rolePreference[0].queues;
                        ReportsValue=rolePreference[0].reports;
                        LogsValue=rolePreference[0].logs;
                        ClientSettingsValue=rolePreference[0].settings;
                    }
                    else
                    {
                        WallBoard = false;
                        QueuesValue = false;
                        ReportsValue = false;
                        LogsValue = false;
                        ClientSettingsValue = false;
                    }
                }
                StateHasChanged();
            }
            catch (Exception ex)
            {
                _log.Error("Method: LoadRolePreferences, ERROR: " + ex.Message);
            }
        }

        /// <summary>
        /// Handles a combo box pick: sets read-only mode from the new key, stores the key in
        /// settings, then reloads that role's flags. Storing it first matters because
        /// LoadRolePreferences reads the role from settings, not from Rolevalue. A null Value
        /// throws at ToString and is only logged, leaving settings unchanged.
        /// </summary>
        private async Task ChangeRoleOption(string Value)
        {
            try
            {
                Rolevalue = Value.ToString();
                if (Rolevalue != null)
                {
                    if (Rolevalue == "system_owners" || Rolevalue == "system_admins")
                    {
                        Onlyread = true;
                    }
                    else
                    {
                        Onlyread = false;
                    }
                }
                var obj = Rolevalue;

                _mySettings.SelectedRole = obj.ToString();

                await LoadRolePreferences();
                // InvokeAsync queues the re-render on the component's dispatcher; it is not
                // awaited here.
                InvokeAsync(StateHasChanged);
            }
            catch (Exception ex)
            {
                _log.Error("Method: ChangeRoleOption, ERROR: " + ex.Message);
            }
        }
        /// <summary>
        /// Stores the new WallBoard value, then saves a full preference record for the selected
        /// role that carries all five current flags. If the save throws, the error is logged and
        /// the field keeps the new value, so the checkbox still shows it.
        /// </summary>
        private async Task WallBoardCheckedChanged(bool value)
        {
            try
            {
                WallBoard = value;

                // roleName comes from settings rather than from Rolevalue; the two match after
                // ChangeRoleOption or LoadRolePreferences has run.
                _BRIVOLIA_Competitive_Wallboard.Data.Role_Preferences rolePrefs = new Role_Preferences
                {
                    roleName = _mySettings.SelectedRole,
                    wallboard = WallBoard,
                    queues = QueuesValue,
                    reports = ReportsValue,
                    logs = LogsValue,
                    settings = ClientSettingsValue
                };

                await _dataAccess.UpdateRolePreference(rolePrefs);
                InvokeAsync(StateHasChanged);
            }
            catch (Exception ex)
            {
                _log.Error("Method: CodesCheckedChanged, ERROR: " + ex.Message);
            }
        }
        /// <summary>
        /// Same save pattern as WallBoardCheckedChanged, with Queues as the changed flag.
        /// </summary>
        private async Task QueuesCheckedChanged(bool value)
        {
            try
            {
                QueuesValue = value;
                _BRIVOLIA_Competitive_Wallboard.Data.Role_Preferences rolePrefs = new Role_Preferences
                {
                    roleName = _mySettings.SelectedRole,
                    wallboard = WallBoard,
                    queues = QueuesValue,
                    reports = ReportsValue,
                    logs = LogsValue,
                    settings = ClientSettingsValue
                };

                await _dataAccess.UpdateRolePreference(rolePrefs);
                InvokeAsync(StateHasChanged);
            }
            catch (Exception ex)
            {
                _log.Error("Method: UserFieldsCheckedChanged, ERROR: " + ex.Message);
            }
        }
        /// <summary>
        /// Same save pattern, with Reports as the changed flag.
        /// </summary>
        private async Task ReportsCheckedChanged(bool value)
        {
            try
            {
                ReportsValue = value;
                _BRIVOLIA_Competitive_Wallboard.Data.Role_Preferences rolePrefs = new Role_Preferences
                {
                    roleName = _mySettings.SelectedRole,
                    wallboard = WallBoard,
                    queues = QueuesValue,
                    reports = ReportsValue,
                    logs = LogsValue,
                    settings = ClientSettingsValue
                };

                await _dataAccess.UpdateRolePreference(rolePrefs);
                InvokeAsync(StateHasChanged);
            }
            catch (Exception ex)
            {
                _log.Error("Method: ReportsCheckedChanged, ERROR: " + ex.Message);
            }
        }

        /// <summary>
        /// Same save pattern, with Logs as the changed flag.
        /// </summary>
        private async Task LogsCheckedChanged(bool value)
        {
            try
            {
                LogsValue = value;
                _BRIVOLIA_Competitive_Wallboard.Data.Role_Preferences rolePrefs = new Role_Preferences
                {
                    roleName = _mySettings.SelectedRole,
                    wallboard = WallBoard,
                    queues = QueuesValue,
                    reports = ReportsValue,
                    logs = LogsValue,
                    settings = ClientSettingsValue
                };

                await _dataAccess.UpdateRolePreference(rolePrefs);
                InvokeAsync(StateHasChanged);
            }
            catch (Exception ex)
            {
                _log.Error("Method: LogsCheckedChanged, ERROR: " + ex.Message);
            }
        }

        /// <summary>
        /// Same save pattern, with the Settings checkbox flag as the one changed.
        /// </summary>
        private async Task ClientSettingsCheckedChanged(bool value)
        {
            try
            {
                ClientSettingsValue = value;
                _BRIVOLIA_Competitive_Wallboard.Data.Role_Preferences rolePrefs = new Role_Preferences
                {
                    roleName = _mySettings.SelectedRole,
                    wallboard = WallBoard,
                    queues = QueuesValue,
                    reports = ReportsValue,
                    logs = LogsValue,
                    settings = ClientSettingsValue
                };

                await _dataAccess.UpdateRolePreference(rolePrefs);
                InvokeAsync(StateHasChanged);
            }
            catch (Exception ex)
            {
                _log.Error("Method: ClientSettingsCheckedChanged, ERROR: " + ex.Message);
            }
        }
        /// <summary>
        /// Clears Rolevalue and four of the flags, asks the data layer to reset the selected role
        /// to its defaults, then reloads from storage. When settings hold a role, that reload
        /// overwrites all five flags and restores Rolevalue.
        /// </summary>
        private async Task ResetPermissions()
        {
            try
            {
                Rolevalue = string.Empty;
                WallBoard = false;
                QueuesValue = false;
                ReportsValue = false;
                LogsValue = false;

                // Uses the role from settings, which still holds the selected key even though
                // Rolevalue was just cleared.
                await _dataAccess.ResetRoleToDefaultPermissions(_mySettings.SelectedRole);

                await LoadRolePreferences();

                InvokeAsync(StateHasChanged);
            }
            catch (Exception ex)
            {
                _log.Error("Method: ResetPermissions, ERROR: " + ex.Message);
            }
        }

        private bool Checked { get; set; }
        /// <summary>
        /// Controls the popup's visibility; it starts hidden and is updated by the popup's
        /// VisibleChanged callback.
        /// </summary>
        private bool PopupVisibleSave { get; set; } = false;
    }
}

/*
 * Acts as the root route's automatic sign-in gate: on initialization it reads remembered
 * credentials from browser cookies through JS interop and session storage, then either sends the
 * user to /Login or signs them in. LoginTOWeb looks the extension up through the shared rsClient
 * and checks the password against the extension's VMPIN field or a web-password check, depending
 * on the PortalPassword setting. On success it stores role preferences and cookies, then calls
 * MethodToTriggerUrl, which uses CalcLevel to give the custom authentication provider a User or
 * Manager role and to choose a landing page and tab index. InsertQueuesandDepartments then seeds
 * per-extension queue and department preferences on an extension's first login. The injected
 * IUserSettings object is the state shared by all these steps; the rendered output is only a
 * DevExpress popup bound to three fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using PrireDor.Models.TcxClones;
using Serilog;
using LanvoLix.Common;
using static _BRIVOLIA_Competitive_Wallboard.Services.WallboardServiceLibrary;
using System;
using DevExpress.Blazor;
using _BRIVOLIA_Competitive_Wallboard.Settings;
using _BRIVOLIA_Competitive_Wallboard.Authentication;
using Microsoft.Data.SqlClient;
using _BRIVOLIA_Competitive_Wallboard.Data;
using _BRIVOLIA_Competitive_Wallboard.Services;

namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    [Layout(typeof(Shared.LoginLayout))]
    [Route("/")]
    public class Default : ComponentBase
    {
        #region Variables
        /// <summary>
        /// Filled by LoginTOWeb with the filtered extension-group names, and only when
        /// VisibleExtensionGroupList is still empty.
        /// </summary>
        private IEnumerable<string> objExtGroupInfo;
        /// <summary>
        /// Department rows loaded by InsertQueuesandDepartments; their DepartmentId values become
        /// the comma-joined department list written to preferences.
        /// </summary>
        private IEnumerable<QueueDisplayInfo> ExtGroupInfo;
        /// <summary>
        /// Queue rows loaded by InsertQueuesandDepartments; only queues whose DepartmentId appears
        /// in the chosen department list are kept.
        /// </summary>
        private IEnumerable<QueueDisplayInfo> QueuesInfo;
        [Inject] private DataAccess _dataAccess { get; set; }
        [Inject] private IUserSettings _mysettings { get; set; }
        [Inject] private IJSRuntime _JSRuntime { get; set; }
        /// <summary>
        /// Bound to the popup's Visible parameter; in this class only the VisibleChanged callback
        /// in BuildRenderTree writes it.
        /// </summary>
        private bool PopupVisibleSave { get; set; }
        private string TextMessage { get; set; } = string.Empty;
        private string Headertext { get; set; } = string.Empty;
        private readonly ILogger _log = Log.ForContext<Default>();
        private List<Group> ExtGroupList { get; set; }
        [Inject] private ISessionStorageService sessionStorage { get; set; }
        [Inject] private AuthenticationStateProvider authStateProvider { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }
        /// <summary>
        /// Read from the "IsLoggedOut" session key during initialization; while true, remembered
        /// cookies do not trigger an automatic login.
        /// </summary>
        private bool IsLoggedOut;
        [Inject] private WallboardServiceLibrary _serviceLibrary { get; set; }

        /// <summary>
        /// Set by SaveGridColumnSettings to the raw sub-item list from settings just before it is
        /// inserted.
        /// </summary>
        private string VisibleItemsSub { get; set; }
        /// <summary>
        /// Set by SaveGridColumnSettings to the collapsed parent-column list; the method's local
        /// variable of the same name shadows it, hence the explicit this-qualified access there.
        /// </summary>
        private string VisibleItems { get; set; }
        [CascadingParameter] private Task<AuthenticationState> AuthState { get; set; }
        /// <summary>
        /// A second injected provider property; MethodToTriggerUrl casts the lower-case
        /// authStateProvider, not this one.
        /// </summary>
        [Inject] private AuthenticationStateProvider AuthStateProvider { get; set; }
        #endregion

        #region Render
        /// <summary>
        /// Builds the popup by hand with fixed sequence numbers 0 to 5, which the renderer uses to
        /// diff frames between renders, so they must stay constant when parameters are added or
        /// reordered.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxPopup>(0);
            builder.AddComponentParameter(1, "HeaderText", Headertext);
            builder.AddComponentParameter(2, "CloseOnOutsideClick", false);
            builder.AddComponentParameter(3, "BodyText", TextMessage);
            builder.AddComponentParameter(4, "Visible", PopupVisibleSave);
            // Two-way binding: when the user closes the popup, the new value is written back so
            // the next render does not reopen it.
            builder.AddComponentParameter(5, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => PopupVisibleSave = value));
            builder.CloseComponent();
        }
        #endregion

        #region  Load default(Logout) page for direct link url
        /// <summary>
        /// Decides between automatic login and the login page on every visit to the root route;
        /// every successful path ends in a NavigateTo call, so the page itself is never meant to
        /// stay visible.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            var rememberme = false;
            try
            {
                // Both cookies are read through a JS helper; a missing cookie yields null or
                // empty, which the checks below treat as "no remembered credentials".
                var userID = await _JSRuntime.InvokeAsync<string>("ReadCookie.ReadCookie", "userid");
                var pin = await _JSRuntime.InvokeAsync<string>("ReadCookie.ReadCookie", "pwd");
                if (!string.IsNullOrEmpty(pin))
                {
                    // The stored pin cookie holds the QuickEncrypt form that LoginTOWeb writes, so
                    // it is reversed here before being compared against the extension.
                    pin = Convert.ToString(pin.QuickDecrypt());
                }
                else
                    pin = string.Empty;

                var rememberChk = Convert.ToString(await _JSRuntime.InvokeAsync<string>("ReadCookie.ReadCookie", "chk"));
                // Settings receive the extension saved by an earlier visit before the session key
                // is overwritten with the cookie's userid a few lines later; swapping these two
                // steps would change what Ext holds.
                _mysettings.Ext = await sessionStorage.GetItemAsStringAsync("LoginExtension");
                if (!string.IsNullOrEmpty(pin))
                {
                    _mysettings.Pin = pin;
                }
                if (!string.IsNullOrEmpty(rememberChk))
                {
                    // Convert.ToBoolean accepts only "true"/"false" in any case; any other cookie
                    // text throws FormatException, which the outer catch logs, and no navigation
                    // happens.
                    rememberme = Convert.ToBoolean(rememberChk);
                    _mysettings.RememberChk = rememberme;
                }
                else
                {
                    _mysettings.RememberChk = false;
                }
                // Convert.ToBoolean on a null string returns false, so a missing session key
                // counts as not logged out.
                IsLoggedOut = Convert.ToBoolean(await sessionStorage.GetItemAsync<string>("IsLoggedOut"));
                await sessionStorage.SetItemAsync("LoginExtension", userID);
                // Automatic login needs all four: a userid cookie, a decrypted pin, the remember
                // flag set to true, and no explicit logout in this session.
                if (!string.IsNullOrEmpty(userID) && !string.IsNullOrEmpty(pin) && rememberme && !IsLoggedOut)
                {
                    // The license check blocks on the service call; any answer other than the
                    // exact string "Authorized" marks the session logged out and redirects to the
                    // login page.
                    var productLecVerification = Task.Run(() => WallboardServiceLibrary.rsClient.ProductLicenseVerification("3CXWBV20")).Result;

                    if (productLecVerification != "Authorized")
                    {
                        await sessionStorage.SetItemAsync<string>("IsLoggedOut", "true");
                        _navigationManager.NavigateTo("/Login");
                        return;
                    }

                    // LoginTOWeb returns "Login" on failure or the chosen landing page on success;
                    // either way the result is used as the navigation target.
                    var urlRedirect = await LoginTOWeb(userID, pin, rememberme);

                    // The flag is set to false whatever LoginTOWeb returned, so a failed automatic
                    // login still leaves the session not marked as logged out.
                    await sessionStorage.SetItemAsync<string>("IsLoggedOut", "false");
                    _navigationManager.NavigateTo(urlRedirect);
                    return;
                }
                await sessionStorage.SetItemAsync<string>("IsLoggedOut", "true");
                _navigationManager.NavigateTo("/Login");
            }
            catch (Exception ex)
            {
                // During prerendering, JS interop throws InvalidOperationException with this
                // message; such errors are dropped silently and only other exceptions are logged.
                if (!(ex is InvalidOperationException && ex.Message.Contains("JavaScript interop calls cannot be issued at this time")))
                {
                    _log.Error("Page:Default; Method:OnInitializedAsync;Error:" + ex.Message);
                }
            }
        }
        #endregion

        #region Login To Web
        /// <summary>
        /// Authenticates an extension and prepares the session; returns "Login" when the extension
        /// is missing, the password does not match or anything throws, otherwise the page chosen by
        /// MethodToTriggerUrl.
        /// </summary>
        public async Task<string> LoginTOWeb(string Ext,string pwd, bool rememberchk)
        {
            var urlPath = "Login";
            try
            {
                // The encrypted form is what gets written to the pwd cookie below, and
                // OnInitializedAsync reverses it with QuickDecrypt.
                var password = pwd.QuickEncrypt();
                var VMPIN = string.Empty;
                var myExt = new Ext
                {
                };
                dynamic extInfo = null;

                // Blocks on the service lookup; a null result sets only myExt.Error while VMPIN
                // stays empty, so the switch below reports the generic "Login Unsuccessful."
                // message.
                extInfo = Task.Run(() => rsClient.GetExtensionByNumber(Ext)).Result;
                if (extInfo == null)
                {
                    myExt.Error = "ExtensionNotFound";
                }
                else
                {
                    myExt.Number = extInfo.Number;
                    myExt.FirstName = extInfo.FirstName;
                    myExt.LastName = extInfo.LastName;
                    myExt.EmailAddress = extInfo.EmailAddress;
                    myExt.AuthID = extInfo.AuthID;
                    myExt.AuthPassword = extInfo.AuthPassword;
                    myExt.VMPIN = extInfo.VMPIN;

                    // Only the first matching role row is used; with no rows Role_Preferences is
                    // null, and MethodToTriggerUrl then falls back to its default pages.
                    var datalist = await _dataAccess.GetRolePreference(extInfo.Role);
                    dynamic roleRecs = null;
                    if (datalist.Count > 0)
                    {
                        roleRecs = datalist[0];
                    }
                    myExt.Role_Preferences = roleRecs;
                    var role_Preferences = myExt.Role_Preferences;
                    // Stored even when null so later pages read the same role preferences the
                    // redirect was based on.
                    await sessionStorage.SetItemAsync<Role_Preferences>("Role_Preferences", role_Preferences);
                    bool portalPassword = false;
                    string vmpin = string.Empty;
                    // With "VMPIN" the password must equal the extension's VMPIN field; with
                    // "WPWD" the service validates it as a web password. With any other setting
                    // vmpin stays empty, so only an empty password would match at the comparison
                    // below.
                    switch (_mysettings.PortalPassword)
                    {
                        case "VMPIN": //VM pin
                            vmpin = myExt.VMPIN;
                            break;
                        case "WPWD": // web password
                            portalPassword = Task.Run(() => rsClient.ValidatePassword(Ext, pwd, "web")).Result;
                            break;
                    }
                    bool isAuthenticated = false;
                    if (_mysettings.PortalPassword != "WPWD")
                    {
                        isAuthenticated = vmpin == pwd;
                    }
                    else
                    {
                        isAuthenticated = portalPassword;
                    }
                    if (!isAuthenticated)
                    {
                        VMPIN = string.Empty;
                    }
                    else
                    {
                        // VMPIN is reused to carry the display name: extension 101 becomes "101
                        // <FirstName> <LastName>", and that non-empty text is what marks success
                        // in the switch.
                        VMPIN = Ext + " " + myExt.FirstName + " " + myExt.LastName;
                    }
                }
                try
                {
                    // An empty string and the listed marker strings each set a login error
                    // message; any other value, such as the display name built above, falls to
                    // default and counts as a successful login.
                    switch (VMPIN)
                    {
                        case "":
                            _mysettings.LoginException = "Login Unsuccessful.";
                            break;
                        case "TenantNotFound":
                            _mysettings.LoginException = "Tenant Not Found.";
                            break;
                        case "ExtensionNotFound":
                            _mysettings.LoginException = "Extension Not Found.";
                            break;
                        case "Error":
                            _mysettings.LoginException = "Login Unsuccessful.";
                            break;
                        case "Incorrect3CXVersion":
                            _mysettings.LoginException = "Incorrect BRIVOLIA Version";
                            break;
                        case "[No Name Configured]":
                        default:
                            // The display name is kept in session storage under "LoginUserName".
                            await sessionStorage.SetItemAsync<string>("LoginUserName", VMPIN);
                            _mysettings.LoginException = "";
                            // The group list is built only when settings hold none yet. Names that
                            // are null, contain "FAVORITES" or "__DEFAULT__", or start with "_"
                            // are dropped, so ["Sales", "_x", null] becomes "Sales".
                            if (string.IsNullOrEmpty(_mysettings.VisibleExtensionGroupList))
                            {
                                ExtGroupList = Task.Run(() => WallboardServiceLibrary.rsClient.GetExtensionGroups(3)).Result;
                                var Extgroup = ExtGroupList.Select(x => x.Name).ToList();
                                objExtGroupInfo = Extgroup.Where(
                                   x => x != null &&
                                   !x.Contains("FAVORITES") &&
                                   !x.Contains("__DEFAULT__") &&
                                   !x.StartsWith("_")).ToList();
                                var DeptartmentsList = string.Format("{0}", string.Join(",", objExtGroupInfo.ToArray()));
                                _mysettings.VisibleExtensionGroupList = DeptartmentsList;
                            }
                            // Both branches write the same three cookies; they differ only in the
                            // final argument passed to the JS WriteCookie helper, 7 when
                            // remembering and -1 otherwise.
                            if (rememberchk)
                            {
                                var success = await _JSRuntime.InvokeAsync<object>("WriteCookie.WriteCookie", "userid", Ext, 7);
                                success = await _JSRuntime.InvokeAsync<object>("WriteCookie.WriteCookie", "pwd", password, 7);
                                success = await _JSRuntime.InvokeAsync<object>("WriteCookie.WriteCookie", "chk", rememberchk, 7);
                            }
                            else
                            {

                                var success = await _JSRuntime.InvokeAsync<object>("WriteCookie.WriteCookie", "userid", Ext, -1);
                                success = await _JSRuntime.InvokeAsync<object>("WriteCookie.WriteCookie", "pwd", password, -1);
                                success = await _JSRuntime.InvokeAsync<object>("WriteCookie.WriteCookie", "chk", rememberchk, -1);
                            }
                            // The landing page is chosen first, then preferences are seeded; if
                            // MethodToTriggerUrl throws internally it logs the error and returns
                            // an empty string, which becomes the redirect target.
                            urlPath = await MethodToTriggerUrl(Ext, VMPIN, myExt.Role_Preferences);
                            await InsertQueuesandDepartments(Ext);
                            break;
                    }

                    // Runs after every switch case, including the failure cases, so the session is
                    // marked not logged out even when the login was rejected.
                    await sessionStorage.SetItemAsStringAsync("IsLoggedOut", "false");
                    password = null;
                    VMPIN = null;
                    myExt = null;
                    extInfo = null;

                    return urlPath;
                }
                catch (Exception)
                {
                    // Reached when anything after the password check throws, such as a cookie
                    // write; urlPath is returned as it stood at that moment, usually still
                    // "Login".
                    return urlPath;
                }
            }
            catch (Exception)
            {
                return urlPath;
            }
        }
        #endregion

        #region Navigate to Page
        /// <summary>
        /// Sets the authenticated identity and returns the first page the role preferences allow,
        /// storing the matching tab index (0 Wallboard, 1 Queues, 2 Settings, 3 Reports, 4 Logs) in
        /// session storage; on error it returns an empty string.
        /// </summary>
        public async Task<string> MethodToTriggerUrl(string ext, string UserName, Role_Preferences role_Preferences)
        {
            var isExtensionGroupMember = false;
            var navigatepage = "";
            try
            {
                // A level of 2 or more means manager; CalcLevel returns 0 when it fails, so a
                // failed lookup yields an ordinary user.
                var mylevel = await CalcLevel(ext, isExtensionGroupMember);
                // The cast requires the registered provider to be
                // CustomAuthenticationStateProvider; any other provider throws
                // InvalidCastException, which the catch below logs.
                var customAuthStateProvider = (CustomAuthenticationStateProvider)authStateProvider;
                var Userrole = "User";
                if (mylevel >= 2)
                {
                    Userrole = "Manager";
                    await sessionStorage.SetItemAsync<bool>("IsManager", true);
                }
                else
                {
                    await sessionStorage.SetItemAsync<bool>("IsManager", false);
                }
                // The identity is updated before the page is chosen, so the returned page is
                // reached already holding the User or Manager role.
                await customAuthStateProvider.UpdateAuthenticationState(new UserSession
                {
                    UserName = UserName,
                    Role = Userrole,
                    Expired = "True"
                });
                // With an extension group configured, Wallboard comes first in priority; without
                // one, Settings comes first. For example, with queues and settings both allowed,
                // the result is /Queues (tab 1) in the first case and /Settings (tab 2) in the
                // second.
                if (!string.IsNullOrEmpty(_mysettings.ExtensionGroup))
                {
                    if (role_Preferences != null)
                    {
                        if (role_Preferences.wallboard)
                        {
                            navigatepage = "/Wallboard";
                            await sessionStorage.SetItemAsync<int>("ActiveTabIndex", 0);
                        }
                        else if (role_Preferences.queues)
                        {
                            navigatepage = "/Queues";
                            await sessionStorage.SetItemAsync<int>("ActiveTabIndex", 1);
                        }
                        else if (role_Preferences.settings)
                        {
                            navigatepage = "/Settings";
                            await sessionStorage.SetItemAsync<int>("ActiveTabIndex", 2);
                        }
                        else if (role_Preferences.reports)
                        {
                            navigatepage = "/Reports";
                            await sessionStorage.SetItemAsync<int>("ActiveTabIndex", 3);
                        }
                        else if (role_Preferences.logs)
                        {
                            navigatepage = "/Logs";
                            await sessionStorage.SetItemAsync<int>("ActiveTabIndex", 4);
                        }
                        else
                        {
                            // /Unauthorized stores no tab index, so any ActiveTabIndex from an
                            // earlier login in the session stays unchanged.
                            navigatepage = "/Unauthorized";
                        }
                    }
                    else
                    {
                        // With no role row, a configured group sends the user to the wallboard by
                        // default.
                        navigatepage = "/Wallboard";
                        await sessionStorage.SetItemAsync<int>("ActiveTabIndex", 0);
                    }
                }
                else
                {
                    if (role_Preferences != null)
                    {
                        if (role_Preferences.settings)
                        {
                            navigatepage = "/Settings";
                            await sessionStorage.SetItemAsync<int>("ActiveTabIndex", 2);
                        }
                        else if (role_Preferences.wallboard)
                        {
                            navigatepage = "/Wallboard";
                            await sessionStorage.SetItemAsync<int>("ActiveTabIndex", 0);
                        }
                        else if (role_Preferences.queues)
                        {
                            navigatepage = "/Queues";
                            await sessionStorage.SetItemAsync<int>("ActiveTabIndex", 1);
                        }
                        else if (role_Preferences.reports)
                        {
                            navigatepage = "/Reports";
                            await sessionStorage.SetItemAsync<int>("ActiveTabIndex", 3);
                        }
                        else if (role_Preferences.logs)
                        {
                            navigatepage = "/Logs";
                            await sessionStorage.SetItemAsync<int>("ActiveTabIndex", 4);
                        }
                        else
                        {
                            navigatepage = "/Unauthorized";
                        }
                    }
                    else
                    {
                        // With no role row and no extension group configured, the user lands on
                        // Settings.
                        await sessionStorage.SetItemAsync<int>("ActiveTabIndex", 2);
                        navigatepage = "/Settings";
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page Default; Method Name: MethodToTriggerUrl(),  Error: " + ex.Message);
            }
            return navigatepage;
        }
        #endregion

        #region Insert Department and Queues for PnP
        /// <summary>
        /// Seeds queue and department preferences only when the extension has none yet; an existing
        /// preference row is left untouched, and any error is logged and swallowed.
        /// </summary>
        public async Task InsertQueuesandDepartments(string Extension)
        {
            try
            {
                var getExtCount = await _dataAccess.GetExtensionPreferencesCount(Extension);
                if (getExtCount == 0)
                {
                    // A null VisibleExtensionGroupList makes Split throw, which ends up in the
                    // catch below. String.Split returns at least one element even for an empty
                    // string, so the Count checks below pass whenever the list is non-null.
                    var VisibleExtGroups = _mysettings.VisibleExtensionGroupList.Split(',');
                    var DeptartmentsList = string.Empty;
                    var Queuesnamelist = string.Empty;
                    // The setting is compared as the exact text "True"; when it matches,
                    // departments come from this extension's groups, otherwise from all groups.
                    if (_mysettings.RestrictDpEnable == "True")
                    {
                        if (VisibleExtGroups.Count() > 0)
                        {
                            ExtGroupInfo = await _dataAccess.GetExtensionGroupsListforQueues(Extension);
                            DeptartmentsList = string.Format("{0}", string.Join(",", ExtGroupInfo.Select(x => x.DepartmentId).Distinct().ToArray()));
                        }
                    }
                    else
                    {
                        if (VisibleExtGroups.Count() > 0)
                        {
                            ExtGroupInfo = await _dataAccess.GetGroupsListForQueues();
                            DeptartmentsList = string.Format("{0}", string.Join(",", ExtGroupInfo.Select(x => x.DepartmentId).Distinct().ToArray()));
                        }
                    }
                    QueuesInfo = await _dataAccess.GetQueuesNamesAsync();
                    // Keeps queues whose DepartmentId, as text, is in the department list. With
                    // departments "4,7" and queues (4, 800), (5, 801) and (7, 800), the result is
                    // "800", because Distinct removes the repeat.
                    Queuesnamelist = string.Format("{0}", string.Join(",", QueuesInfo.Where(x => DeptartmentsList.Split(',').Contains(x.DepartmentId.ToString())).Select(x => x.QueueNumber).Distinct().ToArray()));
                    string ReportScreen = "Login";
                    // The "Login" screen marker is stored together with the computed lists in a
                    // single update for this extension.
                    await _dataAccess.UpdateExtensioPreferenceData(Extension, Queuesnamelist, DeptartmentsList, ReportScreen);
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page Index; Method Name: InsertQueuesandDepartments(),  Error: " + ex.Message);
            }
        }

        /* save Grid Column Settings*/

        public async Task SaveGridColumnSettings(string loginExt)
        {
            // Collapses each configured sub-column into its parent grid column and inserts both
            // lists for the extension. "Photo,Inbound Calls - Day,Inbound Calls - Week,Talk Time -
            // Total" becomes "Photo,Inbound Calls,Talk Time"; names not listed in the switch are
            // dropped.
            try
            {
                List<string> VisibleItems = new List<string>();
                // Entries are compared exactly as split, with no trimming, so " Photo" after a
                // space would not match any case.
                string[] v1 = _mysettings.AllVisibleItemsSub.Split(",");

                foreach (var visibility in v1)
                {
                    switch (visibility)
                    {
                        // Single-level columns such as this one are added without a Contains
                        // check, so a name repeated in the source list is repeated in the result.
                        case "Photo":
                            VisibleItems.Add("Photo");
                            break;

                        case "Extension":
                            VisibleItems.Add("Extension");
                            break;

                        case "Agent Name":
                            VisibleItems.Add("Agent Name");
                            break;

                        case "Outbound Attempts":
                            VisibleItems.Add("Outbound Attempts");
                            break;

                        case "Missed Calls":
                            VisibleItems.Add("Missed Calls");
                            break;

                        // Day, week and month variants share one parent column; the Contains check
                        // keeps it to a single entry however many variants are selected.
                        case "Outbound Calls - Day":
                            if (!VisibleItems.Contains("Outbound Calls"))
                                VisibleItems.Add("Outbound Calls");
                            break;

                        case "Outbound Calls - Week":
                            if (!VisibleItems.Contains("Outbound Calls"))
                                VisibleItems.Add("Outbound Calls");
                            break;

                        case "Outbound Calls - Month":
                            if (!VisibleItems.Contains("Outbound Calls"))
                                VisibleItems.Add("Outbound Calls");
                            break;

                        case "Outbound Quota - Day":
                            if (!VisibleItems.Contains("Outbound Quota"))
                                VisibleItems.Add("Outbound Quota");
                            break;

                        case "Outbound Quota - Week":
                            if (!VisibleItems.Contains("Outbound Quota"))
                                VisibleItems.Add("Outbound Quota");
                            break;

                        case "Outbound Quota - Month":
                            if (!VisibleItems.Contains("Outbound Quota"))
                                VisibleItems.Add("Outbound Quota");
                            break;

                        case "Inbound Calls - Day":
                            if (!VisibleItems.Contains("Inbound Calls"))
                                VisibleItems.Add("Inbound Calls");
                            break;

                        case "Inbound Calls - Week":
                            if (!VisibleItems.Contains("Inbound Calls"))
                                VisibleItems.Add("Inbound Calls");
                            break;

                        case "Inbound Calls - Month":
                            if (!VisibleItems.Contains("Inbound Calls"))
                                VisibleItems.Add("Inbound Calls");
                            break;

                        case "Inbound Quota - Day":
                            if (!VisibleItems.Contains("Inbound Quota"))
                                VisibleItems.Add("Inbound Quota");
                            break;

                        case "Inbound Quota - Week":
                            if (!VisibleItems.Contains("Inbound Quota"))
                                VisibleItems.Add("Inbound Quota");
                            break;

                        case "Inbound Quota - Month":
                            if (!VisibleItems.Contains("Inbound Quota"))
                                VisibleItems.Add("Inbound Quota");
                            break;

                        case "Outbound Minutes - Day":
                            if (!VisibleItems.Contains("Outbound Minutes"))
                                VisibleItems.Add("Outbound Minutes");
                            break;

                        case "Outbound Minutes - Week":
                            if (!VisibleItems.Contains("Outbound Minutes"))
                                VisibleItems.Add("Outbound Minutes");
                            break;

                        case "Outbound Minutes - Month":
                            if (!VisibleItems.Contains("Outbound Minutes"))
                                VisibleItems.Add("Outbound Minutes");
                            break;

                        case "Outbound Minutes Quota - Day":
                            if (!VisibleItems.Contains("Outbound Minutes Quota"))
                                VisibleItems.Add("Outbound Minutes Quota");
                            break;

                        case "Outbound Minutes Quota - Week":
                            if (!VisibleItems.Contains("Outbound Minutes Quota"))
                                VisibleItems.Add("Outbound Minutes Quota");
                            break;

                        case "Outbound Minutes Quota - Month":
                            if (!VisibleItems.Contains("Outbound Minutes Quota"))
                                VisibleItems.Add("Outbound Minutes Quota");
                            break;

                        case "Inbound Minutes - Day":
                            if (!VisibleItems.Contains("Inbound Minutes"))
                                VisibleItems.Add("Inbound Minutes");
                            break;

                        case "Inbound Minutes - Week":
                            if (!VisibleItems.Contains("Inbound Minutes"))
                                VisibleItems.Add("Inbound Minutes");
                            break;

                        case "Inbound Minutes - Month":
                            if (!VisibleItems.Contains("Inbound Minutes"))
                                VisibleItems.Add("Inbound Minutes");
                            break;

                        case "Inbound Minutes Quota - Day":
                            if (!VisibleItems.Contains("Inbound Minutes Quota"))
                                VisibleItems.Add("Inbound Minutes Quota");
                            break;

                        case "Inbound Minutes Quota - Week":
                            if (!VisibleItems.Contains("Inbound Minutes Quota"))
                                VisibleItems.Add("Inbound Minutes Quota");
                            break;

                        case "Inbound Minutes Quota - Month":
                            if (!VisibleItems.Contains("Inbound Minutes Quota"))
                                VisibleItems.Add("Inbound Minutes Quota");
                            break;

                        // The inbound and outbound variants both map to one "Average Length"
                        // column.
                        case "Average Length - Inbound":
                            if (!VisibleItems.Contains("Average Length"))
                                VisibleItems.Add("Average Length");
                            break;

                        case "Average Length - Outbound":
                            if (!VisibleItems.Contains("Average Length"))
                                VisibleItems.Add("Average Length");
                            break;

                        case "Talk Time - Inbound":
                            if (!VisibleItems.Contains("Talk Time"))
                                VisibleItems.Add("Talk Time");
                            break;

                        case "Talk Time - Outbound":
                            if (!VisibleItems.Contains("Talk Time"))
                                VisibleItems.Add("Talk Time");
                            break;

                        // Inbound, outbound and total talk time all collapse to one "Talk Time"
                        // column.
                        case "Talk Time - Total":
                            if (!VisibleItems.Contains("Talk Time"))
                                VisibleItems.Add("Talk Time");
                            break;

                        case "Percentage - Inbound":
                            if (!VisibleItems.Contains("Percentage"))
                                VisibleItems.Add("Percentage");
                            break;

                        case "Percentage - Outbound":
                            if (!VisibleItems.Contains("Percentage"))
                                VisibleItems.Add("Percentage");
                            break;

                        case "Total Calls - Inbound":
                            if (!VisibleItems.Contains("Total Calls"))
                                VisibleItems.Add("Total Calls");
                            break;

                        case "Total Calls - Outbound":
                            if (!VisibleItems.Contains("Total Calls"))
                                VisibleItems.Add("Total Calls");
                            break;

                        // Like Photo, this column has no variants and is added on every
                        // occurrence.
                        case "Phone Status":
                            VisibleItems.Add("Phone Status");
                            break;

                        // Status, time and custom status all collapse to one "Presence" column.
                        case "Presence - Status":
                            if (!VisibleItems.Contains("Presence"))
                                VisibleItems.Add("Presence");
                            break;

                        case "Presence - Time":
                            if (!VisibleItems.Contains("Presence"))
                                VisibleItems.Add("Presence");
                            break;

                        case "Presence - Custom Status":
                            if (!VisibleItems.Contains("Presence"))
                                VisibleItems.Add("Presence");
                            break;

                        case "Idle Time - Today":
                            if (!VisibleItems.Contains("Idle Time"))
                                VisibleItems.Add("Idle Time");
                            break;

                        // Today and current idle time share one "Idle Time" column; this is the
                        // last case, so any later unknown names are skipped.
                        case "Idle Time - Current":
                            if (!VisibleItems.Contains("Idle Time"))
                                VisibleItems.Add("Idle Time");
                            break;
                    }
                }

                // Parent columns are joined in the order their first variant appeared in the
                // source list.
                this.VisibleItems = string.Format("{0}", string.Join(",", VisibleItems.ToArray()));
                VisibleItemsSub = _mysettings.AllVisibleItemsSub;

                // Each call inserts a new UserPreference row with parameterized values; no
                // existing row for the extension is updated or checked first.
                using (var conn = new SqlConnection(_mysettings.ConnectionString))
                {
                    using (var dapCommand = new SqlCommand("INSERT INTO [dbo].[UserPreference] ([Extension],[VisibleItemsSub],[VisibleItems])" +
                      "VALUES(@Extension,@VisibleItemsSub,@VisibleItems)", conn))
                    {
                        conn.Open();
                        dapCommand.Parameters.AddWithValue("@Extension", loginExt);
                        dapCommand.Parameters.AddWithValue("@VisibleItemsSub", VisibleItemsSub);
                        dapCommand.Parameters.AddWithValue("@VisibleItems", this.VisibleItems);
                        dapCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page Index; Method Name: SaveGridColumnSettings(),  Error: " + ex.Message);
            }
        }
        #endregion

        #region Login BRIVOLIA
        /// <summary>
        /// Checks a password against the extension's VMPIN field and returns "Error" when the
        /// lookup failed, an empty string on mismatch, or the trimmed display name on success,
        /// which is also stored in FullName.
        /// </summary>
        public string Login3CX(string ext, string password)
        {
            var VMPIN = string.Empty;
            try
            {
                var myJson = GetMyExt(ext);
                // Compared before the error check, but the result only matters when the lookup
                // succeeded.
                bool isAuthenticated = myJson.VMPIN == password;
                if (myJson.Error != null)
                {
                    VMPIN = "Error";
                }
                else if (!isAuthenticated)
                {
                    VMPIN = string.Empty;
                }
                else
                {
                    _mysettings.FullName = ext + " " + myJson.FirstName + " " + myJson.LastName;
                    if (!string.IsNullOrWhiteSpace(VMPIN))
                    {
                        VMPIN = "[No Name Configured]";
                    }
                    else
                    {
                        VMPIN = _mysettings.FullName;
                    }
                }
            }
            catch (Exception)
            {
            }
            // Trim removes the separators left by empty name parts: extension "101" with no first
            // or last name builds "101  " and returns "101".
            return VMPIN.Trim();
        }
        #endregion

        #region Calc Level
        /// <summary>
        /// Returns 2 (manager) or 1 (user), or 0 if anything throws. An empty ExtensionGroup
        /// setting makes every user a manager; otherwise the user is a manager if they belong to
        /// any group returned by the service or are a system administrator.
        /// </summary>
        public async Task<int> CalcLevel(string LoginExt, bool isExtensionGroupMember)
        {
            var level = 0;
            var isManager = false;
            try
            {
                var myexts = _mysettings.ExtensionGroup;
                if (string.IsNullOrWhiteSpace(myexts))
                {
                    isManager = true;
                }
                else
                {
                    // Both service calls block on Task.Run(...).Result; an exception from either
                    // skips the level assignment, leaving 0.
                    var groups = Task.Run(() => WallboardServiceLibrary.rsClient.GetMyGroups(LoginExt, true, 3)).Result;
                    if (groups.Count > 0)
                    {
                        isManager = true;
                    }
                    var bSysAdmin = Task.Run(() => WallboardServiceLibrary.rsClient.IsSysAdmin(LoginExt)).Result;
                    if (bSysAdmin)
                    {
                        isManager = true;
                    };
                }
                level = isManager ? 2 : 1;
            }
            catch (Exception)
            {
            }
            // Task.FromResult only wraps the computed value; no further asynchronous work happens
            // here.
            var mylevel = await Task.FromResult(level);
            return mylevel;
        }
        #endregion

        #region  Get My Ext Deserialize
        /// <summary>
        /// Maps the service's dynamic extension record into Ext; failures never throw to the caller
        /// but are reported through Error, either "ExtensionNotFound" or the exception message.
        /// </summary>
        public Ext GetMyExt(string extNumber)
        {
            var myExt = new Ext
            {
            };
            dynamic extInfo = null;
            try
            {
                extInfo = Task.Run(() => rsClient.GetExtensionByNumber(extNumber)).Result;
                if (extInfo == null)
                {
                    myExt.Error = "ExtensionNotFound";
                }
                else
                {
                    myExt.Number = extInfo.Number;
                    myExt.FirstName = extInfo.FirstName;
                    myExt.LastName = extInfo.LastName;
                    myExt.EmailAddress = extInfo.EmailAddress;
                    myExt.AuthID = extInfo.AuthID;
                    myExt.AuthPassword = extInfo.AuthPassword;
                    myExt.VMPIN = extInfo.VMPIN;
                }
            }
            catch (Exception ex)
            {
                myExt.Error = ex.Message;
            }
            return myExt;
        }
        #endregion

        #region Ext
        /// <summary>
        /// Holds one extension's details; a non-null Error marks a failed lookup, and
        /// Role_Preferences is filled only on the LoginTOWeb path.
        /// </summary>
        public class Ext
        {
            public string Number { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string EmailAddress { get; set; }
            public string AuthID { get; set; }
            public string AuthPassword { get; set; }
            public string VMPIN { get; set; }
            public string Error { get; set; }
            public Role_Preferences Role_Preferences { get; set; }
        }
        #endregion
    }
}

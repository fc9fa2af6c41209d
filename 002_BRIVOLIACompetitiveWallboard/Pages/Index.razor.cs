/*
 * Runs the wallboard login page. On load it checks relay authorisation and the licence, compares
 * installed and available versions, reads the remember-me cookies and may log in automatically.
 * Login verifies the licence, loads the extension and its role preferences, and checks the PIN or
 * web password. It then writes cookies and session entries. If a changelog dialog opens, the
 * username and role preferences wait in pending fields until HandleChangelogClose runs. Otherwise
 * MethodToTriggerUrl sets the authentication state and opens the first tab the role allows, and
 * InsertQueuesandDepartments seeds default queue and department preferences.
 */
using _BRIVOLIA_Competitive_Wallboard.Authentication;
using _BRIVOLIA_Competitive_Wallboard.Data;
using _BRIVOLIA_Competitive_Wallboard.Helpers;
using _BRIVOLIA_Competitive_Wallboard.Models;
using _BRIVOLIA_Competitive_Wallboard.Settings;
using Blazored.SessionStorage;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.JSInterop;
using PrireDor.Models.TcxClones;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using LanvoLix.Common;
using _BRIVOLIA_Competitive_Wallboard.Services;

namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    [LayoutAttribute(typeof(Shared.LoginLayout))]
    [Route("/Login")]
    public partial class Index : ComponentBase
    {

        //Added My Relay Status show popup
        public int Licensereg_state = 0;
        // here the normal variables ==================================================================
        public string Pin;
        /// <summary>
        /// Pin and Extension are updated by OnTextChangedPin and OnTextChangedExtension, but Login
        /// and CheckForEnter read loginModel instead, so these two fields do not feed the login
        /// itself.
        /// </summary>
        public string Extension;

        /// <summary>
        /// Filtered group names that Login builds when VisibleExtensionGroupList is empty; they are
        /// only used to produce that comma-joined setting.
        /// </summary>
        private IEnumerable<string> objExtGroupInfo;

        private IEnumerable<QueueDisplayInfo> ExtGroupInfo;

        /// <summary>
        /// Queue rows from GetQueuesNamesAsync, filled by InsertQueuesandDepartments and matched
        /// there against the selected department ids.
        /// </summary>
        private IEnumerable<QueueDisplayInfo> QueuesInfo;


        /// <summary>
        /// Flat copy of the dynamic extension object returned by the relay client. Error is
        /// non-null when the lookup found nothing ("ExtensionNotFound") or threw (the exception
        /// message), and callers test it before trusting the other properties.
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
            /// <summary>
            /// Filled only in Login, from the first row that GetRolePreference returns for the
            /// extension's role, or null when that list is empty.
            /// </summary>
            public Role_Preferences Role_Preferences { get; set; }

        }

        /// <summary>
        /// Read from the IsLoggedOut session entry in OnInitializedAsync; while it is true,
        /// remembered cookies do not trigger an automatic login.
        /// </summary>
        private bool IsLoggedOut { get; set; }

        // Changelog fields
        private string? _pendingUserName;
        /// <summary>
        /// Username and role preferences parked by Login while the changelog dialog is open.
        /// HandleChangelogClose uses both and then clears them, so navigation happens only once.
        /// </summary>
        private Role_Preferences? _pendingRolePreferences;
        /// <summary>
        /// When this reference is still null, ShowChangelogIfNeeded reports that no dialog was
        /// shown, and Login navigates at once.
        /// </summary>
        private ChangelogDialog? changelogDialogRef;

        private bool showAlert;

        /// <summary>
        /// Shows the licence error popup; it is set together with TextMessage and Licensereg_state
        /// whenever licence verification fails.
        /// </summary>
        private bool PopupVisibleSave { get; set; } = false;


        /// <summary>
        /// VisibleItemsSub and VisibleItems hold comma-joined column lists written by
        /// SaveGridColumnSettings: the sub-items as configured, and the parent columns derived from
        /// them.
        /// </summary>
        private string VisibleItemsSub { get; set; }

        private string VisibleItems { get; set; }


        /// <summary>
        /// Returns true only when the changelog service says this extension has not yet
        /// acknowledged the hard-coded version and the dialog reference exists. Login then leaves
        /// navigation to HandleChangelogClose. Any exception returns false, so a changelog problem
        /// never blocks the normal login navigation.
        /// </summary>
        private async Task<bool> ShowChangelogIfNeeded(string ExtName)
        {
            try
            {
                // This string must match the one in HandleChangelogClose; otherwise the
                // acknowledgement would be saved for a different version than the one checked
                // here.
                string currentVersion = "20.0.23.0";
                string userExtension = loginModel.Extension;

                _log.Information("Checking changelog for user {Extension}, version {Version}", userExtension, currentVersion);

                // Check if user should see the changelog
                bool shouldShow = await _changelogService.ShouldShowChangelogAsync(userExtension, currentVersion);

                if (shouldShow && changelogDialogRef != null)
                {
                    // The version, release date and the three item lists shown in the dialog come
                    // from the service's current changelog, not from the hard-coded string above.
                    var changelog = _changelogService.GetCurrentChangelog();

                    // Show changelog dialog - navigation will happen after close
                    changelogDialogRef?.ShowChangelog(
                        changelog.Version,
                        changelog.ReleaseDate,
                        changelog.Features,
                        changelog.Enhancements,
                        changelog.BugFixes
                    );

                    _log.Information("Changelog dialog shown for user {Extension}, version {Version}", userExtension, currentVersion);
                    // Tells Login not to navigate now; the dialog's close callback finishes the
                    // login flow instead.
                    return true;
                }

                _log.Information("User {Extension} has already seen version {Version}, skipping changelog", userExtension, currentVersion);
                return false;
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Error showing changelog: {Message}", ex.Message);
                return false;
            }
        }


        /// <summary>
        /// Close callback of the changelog dialog. The acknowledgement is saved only when "don't
        /// show again" was ticked. Either way, the parked username and role preferences then drive
        /// MethodToTriggerUrl and InsertQueuesandDepartments, exactly as Login does when no dialog
        /// appears.
        /// </summary>
        private async Task HandleChangelogClose(bool dontShowAgain)
        {
            try
            {
                string currentVersion = "20.0.23.0";
                string userExtension = loginModel.Extension;

                _log.Information("User choice - Don't show again: {DontShowAgain}", dontShowAgain);

                if (dontShowAgain)
                {
                    // Save to database - User acknowledged and doesn't want to see changelog again
                    // This preference persists across logout/login and works across any browser/device
                    string userDisplayName = _mysettings.FullName;

                    // A failed save only logs a warning, and navigation still continues below, so
                    // the same changelog can appear again on a later login.
                    bool success = await _changelogService.MarkChangelogAsSeenAsync(userExtension, currentVersion, userDisplayName);
                    if (success)
                    {
                        _log.Information("User {Extension} ({Name}) acknowledged changelog for version {Version} - Preference saved to database (persists across logout)", userExtension, userDisplayName, currentVersion);
                    }
                    else
                    {
                        _log.Warning("Failed to save changelog preference to database for user {Extension}", userExtension);
                    }
                }
                else
                {
                    // User wants to see changelog again - Don't save anything to database
                    _log.Information("User {Extension} wants to see changelog again - Not saving preference", userExtension);
                }

                // Navigate to the appropriate tab using pending username
                if (!string.IsNullOrEmpty(_pendingUserName))
                {
                    // MethodToTriggerUrl is async void, so this call returns before its
                    // authentication update and navigation finish, and the preference insert
                    // starts right away.
                    MethodToTriggerUrl(_pendingUserName, _pendingRolePreferences);

                    // Save queues and departments after navigation
                    await InsertQueuesandDepartments(loginModel.Extension);

                    // Clear pending values
                    _pendingUserName = null;
                    // Clearing both fields means a repeated close callback neither navigates nor
                    // inserts preferences a second time.
                    _pendingRolePreferences = null;
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Error handling changelog close: {Message}", ex.Message);

                // On error, still navigate
                if (!string.IsNullOrEmpty(_pendingUserName))
                {
                    // The error path repeats the deferred navigation, so a failure while saving
                    // the preference does not leave the user stuck on the login page.
                    MethodToTriggerUrl(_pendingUserName, _pendingRolePreferences);
                    await InsertQueuesandDepartments(loginModel.Extension);
                    _pendingUserName = null;
                    _pendingRolePreferences = null;
                }
            }
        }

        // here the Inject ==================================================================
        [Inject] private ISessionStorageService sessionStorage { get; set; }
        [CascadingParameter]
        private Task<AuthenticationState>? AuthState { get; set; }
        [Inject] IUserSettings _mysettings { get; set; }
        [Inject]
        private IJSRuntime _JSRuntime { get; set; }
        [Inject]
        private AuthenticationStateProvider AuthStateProvider { get; set; } = default!;
        /// <summary>
        /// This provider is the one cast to CustomAuthenticationStateProvider in
        /// MethodToTriggerUrl; the AuthStateProvider property above is a separate injection of the
        /// same service type.
        /// </summary>
        [Inject]
        AuthenticationStateProvider authStateProvider { get; set; }
        [Inject]
        private WallboardServiceLibrary _serviceLibrary { get; set; }
        [Inject]
        private DataAccess _dataAccess { get; set; }
        /// <summary>
        /// A second IUserSettings injection. This class uses it for PopupColor and for the
        /// label_name choice, and uses _mysettings for every other setting.
        /// </summary>
        [Inject]
        private IUserSettings _mySettings { get; set; }

        [Inject]
        private ChangelogService _changelogService { get; set; }

        [Inject] private MudBlazor.IDialogService DialogService { get; set; }
        [Inject]
        private NavigationManager _navigationManager { get; set; }
        /// <summary>
        /// Raw groups fetched in Login with GetExtensionGroups(3), before their names are filtered
        /// into objExtGroupInfo.
        /// </summary>
        private List<Group>? ExtGroupList { get; set; }
        /// <summary>
        /// ShowPopup keeps WarningPopupVisible and VersionOKPopupVisible mutually exclusive;
        /// OnInitializedAsync sets only the warning flag.
        /// </summary>
        private bool WarningPopupVisible { get; set; }

        private bool VersionOKPopupVisible { get; set; }

        private bool ShowPleaseWait { get; set; }

        /// <summary>
        /// Chooses which version popup to show from the settings' installed and available versions:
        /// the warning when a newer version exists, the OK popup otherwise. A failure only logs and
        /// leaves both flags unchanged.
        /// </summary>
        private void ShowPopup()
        {
            try
            {
                if (!IsLatestGreaterThanInstalled(_mysettings.InstalledVersion, _mysettings.AvailableVersion))
                {
                    WarningPopupVisible = false;
                    VersionOKPopupVisible = true;
                }
                else
                {
                    WarningPopupVisible = true;
                    VersionOKPopupVisible = false;
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Page Index; Method Name: ShowPopup(),  Error: {ex.Message}");
            }
        }

        /// <summary>
        /// Compares dotted versions part by part: major, then minor, then the third part, with each
        /// later part deciding only when all earlier parts are equal. Example: installed 20.0.22
        /// and latest 20.0.23. The majors are equal, so the first check sets false; the minors are
        /// equal, so it stays false; then 23 &gt; 22 sets true. The result is true, meaning an
        /// update is available.
        /// </summary>
        protected bool IsLatestGreaterThanInstalled(string installedVer, string latestVer)
        {
            // Starts true, and the catch keeps whatever was assigned before the exception. For
            // example, a null installed version throws at Split and the method returns true.
            bool isLatestGreaterthanInstalled = true;

            try
            {
                string[] versionParts1 = installedVer.Split('.');
                string[] versionParts2 = latestVer.Split('.');

                // Split on a non-null string always returns at least one element, so this major
                // comparison always runs; the later blocks override it only when the earlier parts
                // match.
                if (versionParts1.Count() > 0 && versionParts2.Count() > 0)
                {
                    if (Convert.ToInt32(versionParts2[0]) <= Convert.ToInt32(versionParts1[0]))
                    {
                        isLatestGreaterthanInstalled = false;
                    }
                    else
                    {
                        isLatestGreaterthanInstalled = true;
                    }
                }

                // Minor parts decide only when the majors are equal: installed 20.1 against latest
                // 20.2 gives true, and installed 20.2 against latest 20.1 gives false.
                if (versionParts1.Count() > 1 && versionParts2.Count() > 1
                    && Convert.ToInt32(versionParts2[0]) == Convert.ToInt32(versionParts1[0]))
                {
                    if (Convert.ToInt32(versionParts2[1]) <= Convert.ToInt32(versionParts1[1]))
                    {
                        isLatestGreaterthanInstalled = false;
                    }
                    else
                    {
                        isLatestGreaterthanInstalled = true;
                    }
                }

                if (versionParts1.Count() > 2 && versionParts2.Count() > 2
                    && Convert.ToInt32(versionParts2[0]) == Convert.ToInt32(versionParts1[0])
                    && Convert.ToInt32(versionParts2[1]) == Convert.ToInt32(versionParts1[1]))
                {
                    if (Convert.ToInt32(versionParts2[2]) <= Convert.ToInt32(versionParts1[2]))
                    {
                        isLatestGreaterthanInstalled = false;
                    }
                    else
                    {
                        isLatestGreaterthanInstalled = true;
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error($"Page Index; Method Name: IsLatestGreaterThanInstalled(),  Error: {ex.Message}");
            }

            return isLatestGreaterthanInstalled;
        }

        /// <summary>
        /// Drives both passwordToggleIcon and the input type from GetPasswordAttributes;
        /// TogglePasswordVisibility flips it.
        /// </summary>
        private bool isPasswordVisible = false;
        // here the default variable begin================================================
        private UserLoginModel loginModel = new UserLoginModel();

        // begin the logger for the page
        private readonly Serilog.ILogger _log = Serilog.Log.ForContext<Index>();
        /// <summary>
        /// Holds the relay-authentication message shown when the relay answers unauthorized;
        /// OnInitializedAsync empties it otherwise.
        /// </summary>
        string JWTStatus = string.Empty;
        // End logger for the page
        // end the default variable ================================================
        private string popupColor = "goldenrod";
        /// <summary>
        /// Default badge text and colours for the version state; OnInitializedAsync replaces them
        /// after the version comparison.
        /// </summary>
        private string updateRequired = "Up to date";
        private string updateColor = "bgColorGreen";
        private string installedPillColor = "Red";
        private string licensingStatus = "Custom Presence Not Registered";
        private string licensingupdateColor = "bgColorRed";
        /// <summary>
        /// OnInitializedAsync overwrites this default with "PIN" or "Password", based on the
        /// PortalPassword setting.
        /// </summary>
        private string loginType = "VPIN";
        private string PasswordInputType = "password";
        private string AdornmentIcon = "visibility_off";

        /// <summary>
        /// Status text shown after a login attempt; an empty value means success or no attempt yet.
        /// </summary>
        private string _Result { get; set; } = "";
        /// <summary>
        /// Static, so a single value is shared by every instance of this page in the process, and
        /// each page load overwrites it.
        /// </summary>
        private static string _updateColor = "Green:Defalt";
        /// <summary>
        /// Prepares the login page. It sets the credential label, probes relay authorisation and
        /// the licence, and stores an ExtensionGroup query value in settings. It compares versions
        /// for the update badge, then restores the extension, PIN and remember-me flag from
        /// cookies. It calls Login automatically when those cookies are complete and this session
        /// has no recorded logout.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Only the exact value VMPIN produces the PIN label; WPWD and any other value show
                // Password.
                loginType = _mysettings.PortalPassword;
                if (loginType == "VMPIN")
                {
                    loginType = "PIN";
                }
                else
                {
                    loginType = "Password";
                }



                // Relay authorisation is checked by blocking on the relay call; an "unauthorized"
                // reply in any letter case fills JWTStatus.
                var JWTIsError = Task.Run(() => WallboardServiceLibrary.rsClient.IsAuthorised()).Result;
                if (JWTIsError.ToLower() == "unauthorized")
                {
                    JWTStatus = $"Relay authentication failed. Please update JWT Key";
                }
                else
                {
                    JWTStatus = string.Empty;
                }

                // A licence failure does not stop initialization. The error popup is prepared, and
                // the rest, including auto-login, still runs; Login checks the licence again on
                // its own.
                var myMessage = Task.Run(() => WallboardServiceLibrary.rsClient.ProductLicenseVerification("3CXWBV20")).Result;

                if (myMessage != "Authorized")
                {

                    Licensereg_state = 1;
                    PopupVisibleSave = true;
                    Headertext = "Error";
                    _mySettings.PopupColor = "#F44336";
                    TextMessage = $"We are unable to validate your LanvoLix license key. Your Relay has been set to Free Mode. Please contact LanvoLix Technical Support/ Register Relay.";
                }

                Uri myUrl = _navigationManager.ToAbsoluteUri(_navigationManager.Uri);
                // A query such as /Login?ExtensionGroup=Sales stores Sales in settings. Without
                // the parameter the setting is reset to empty, so an earlier page's value does not
                // linger.
                if (QueryHelpers.ParseQuery(myUrl.Query).TryGetValue("ExtensionGroup", out var myGroupName))
                {
                    _mysettings.QueueryStringExtGroupName = myGroupName;
                }
                else
                {
                    _mysettings.QueueryStringExtGroupName = string.Empty;
                }

                //Check for Updates information
                await _serviceLibrary.GetCPSVersions();

                // Same comparison as ShowPopup, but here it also sets the badge text and colours;
                // true means the available version is newer than the installed one.
                if (!IsLatestGreaterThanInstalled(_mysettings.InstalledVersion, _mysettings.AvailableVersion))
                {
                    WarningPopupVisible = false;
                    updateColor = "bgColorGreen";
                    updateRequired = "Up to date";
                    installedPillColor = "Green";
                    _updateColor = "Green";
                    popupColor = "dodgerblue";
                }
                else
                {
                    WarningPopupVisible = true;

                    updateColor = "bgColorRed";
                    updateRequired = "Update Available";
                    installedPillColor = "Red";
                    _updateColor = "ErrorDarken";
                    popupColor = "goldenrod";
                }


                // JavaScript cookie helpers return the three values that Login writes: the
                // extension, the encrypted PIN and the remember-me flag.
                var userID = await _JSRuntime.InvokeAsync<string>("ReadCookie.ReadCookie", "userid");
                var pin = await _JSRuntime.InvokeAsync<string>("ReadCookie.ReadCookie", "pwd");

                if (!string.IsNullOrEmpty(pin))
                {
                    // The pwd cookie holds the QuickEncrypt form written by Login, so it is
                    // reversed here before being placed in the model.
                    pin = Convert.ToString(pin.QuickDecrypt());
                }
                else
                {
                    pin = string.Empty;
                }
                var emp = await _JSRuntime.InvokeAsync<string>("ReadCookie.ReadCookie", "chk");

                var isChecked = emp;
                StateHasChanged();



                if (!string.IsNullOrEmpty(pin))
                {
                    loginModel.Pin = pin;
                }

                var rememberme = false;
                // The chk cookie must hold text that Convert.ToBoolean accepts, such as "True";
                // anything else throws, and the outer catch ends initialization there.
                if (!string.IsNullOrEmpty(isChecked))
                {
                    rememberme = Convert.ToBoolean(isChecked);
                    loginModel._RemenberChk = rememberme;
                }
                else
                {
                    _mysettings.RememberChk = false;
                }


                if (!string.IsNullOrEmpty(userID))
                {
                    loginModel.Extension = userID;
                }

                // Login writes "false" to this session entry after success. A missing entry
                // converts to false, so a fresh browser session counts as not logged out.
                var _IsLoggedOut = await sessionStorage.GetItemAsync<string>("IsLoggedOut");

                //Activating below code to enable url rendering after clean login.
                IsLoggedOut = Convert.ToBoolean(_IsLoggedOut);

                //Login
                if (!string.IsNullOrEmpty(loginModel.Extension) && !string.IsNullOrEmpty(pin) && rememberme & IsLoggedOut == false)
                {
                   // Auto-login needs the extension and PIN from cookies, remember-me on, and no
                   // logout recorded in this session; the single & evaluates both of its operands.
                   await this.Login();
                }
            }
            catch (Exception ex)
            {
            }
        }
        // here the initialize of the page ================================================

        /* beginning of the methods ============================================================================================================================================  */

        public async Task CheckForEnter(KeyboardEventArgs e)
        {
            try
            {
                // Enter starts Login only when both the extension and the PIN are filled; every
                // other key is ignored.
                if (e.Key == "Enter")
                {
                    if (!string.IsNullOrEmpty(loginModel.Extension) && !string.IsNullOrEmpty(loginModel.Pin))
                    {
                        await this.Login();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page:Login; Method:CheckForEnter;Error:" + ex.Message);
            }
        }


        /// <summary>
        /// Keeps the page's own Pin field in step with the input and re-renders; Login reads
        /// loginModel.Pin, not this field.
        /// </summary>
        private void OnTextChangedPin(string selectedItems)
        {
            Pin = selectedItems;
            InvokeAsync(StateHasChanged);
        }
        /// <summary>
        /// Same as the PIN handler, for the page's Extension field.
        /// </summary>
        private void OnTextChangedExtension(string selectedItems)
        {
            Extension = selectedItems;
            InvokeAsync(StateHasChanged);
        }


        /// <summary>
        /// Blocks on the relay lookup and maps the result into Ext. A null result sets Error to
        /// ExtensionNotFound, and an exception stores its message, so callers check Error instead
        /// of catching.
        /// </summary>
        public Ext GetMyExt(string extNumber)
        {
            Ext myReturn = new Ext();
            dynamic myExt = null;
            try
            {

                myExt = Task.Run(() => WallboardServiceLibrary.rsClient.GetExtensionByNumber(extNumber)).Result;
                if (myExt == null)
                {
                    myReturn.Error = "ExtensionNotFound";
                }
                else
                {
                    myReturn.Number = myExt.Number;
                    myReturn.FirstName = myExt.FirstName;
                    myReturn.LastName = myExt.LastName;
                    myReturn.EmailAddress = myExt.EmailAddress;
                    myReturn.AuthID = myExt.AuthID;
                    myReturn.AuthPassword = myExt.AuthPassword;
                    myReturn.VMPIN = myExt.VMPIN;
                }
            }
            catch (Exception ex)
            {
                myReturn.Error = ex.Message;
            }
            return (myReturn);
        }


        /// <summary>
        /// Validates the typed credentials against the relay after a fresh licence check. On
        /// success it records session and cookie state and then either shows the changelog or
        /// navigates. Any failure shows up through _Result or the licence popup, because exceptions
        /// are only logged.
        /// </summary>
        public async Task<bool> Login()
                {
                    bool myReturn = false;
                    try
                    {
                        // A blank extension is rejected before any relay call is made.
                        if (string.IsNullOrWhiteSpace(loginModel.Extension))
                        {
                            _log.Warning("Login attempted with an empty extension — rejected.");
                            _Result = "Login Unsuccessful.";
                            return false;
                        }

                        // The licence is checked on every attempt; any reply other than Authorized
                        // skips credential validation and shows the licence popup in the else
                        // branch.
                        var Result = Task.Run(() => WallboardServiceLibrary.rsClient.ProductLicenseVerification("3CXWBV20")).Result;

                        if (Result == "Authorized")
                        {
                            // The encrypted PIN is computed up front because only this form is
                            // written to the pwd cookie.
                            var RelayPin = loginModel.Pin.QuickEncrypt();
                            string myName = string.Empty;

                            Ext myExt = new Ext();
                            dynamic mWExt = null;
                            // The lookup returns a dynamic object. Null means the extension does
                            // not exist, which leaves myName empty and ends as Login Unsuccessful.
                            mWExt = Task.Run(() => WallboardServiceLibrary.rsClient.GetExtensionByNumber(loginModel.Extension)).Result;

                            if (mWExt == null)
                            {
                                myExt.Error = "ExtensionNotFound";
                            }
                            else
                            {
                                myExt.Number = mWExt.Number;
                                myExt.FirstName = mWExt.FirstName;
                                myExt.LastName = mWExt.LastName;
                                myExt.EmailAddress = mWExt.EmailAddress;
                                myExt.AuthID = mWExt.AuthID;
                                myExt.AuthPassword = mWExt.AuthPassword;
                                myExt.VMPIN = mWExt.VMPIN;

                                // Role preferences are loaded by the extension's Role. An empty
                                // result stores null in session, and MethodToTriggerUrl then
                                // routes by the ExtensionGroup setting alone.
                                var role_preference = await _dataAccess.GetRolePreference(mWExt.Role);
                                myExt.Role_Preferences = role_preference.Count > 0 ? role_preference[0] : null;

                                await sessionStorage.SetItemAsync("Role_Preferences", myExt.Role_Preferences);

                                bool _validatePortalPassword = false;
                                var _vmPin = string.Empty;

                                // With VMPIN, the typed PIN is compared locally with the
                                // extension's VMPIN; with WPWD, the relay validates the password
                                // for the "web" context.
                                switch (_mysettings.PortalPassword)
                                {
                                    case "VMPIN":
                                        _vmPin = mWExt.VMPIN;
                                        break;
                                    case "WPWD":
                                        _validatePortalPassword = Task.Run(() => WallboardServiceLibrary.rsClient.ValidatePassword(loginModel.Extension, loginModel.Pin, "web")).Result;
                                        break;
                                    default:
                                        break;

                                }
                                bool validateUser = false;

                                if (_mysettings.PortalPassword != "WPWD")
                                {
                                    validateUser = (_vmPin == loginModel.Pin);
                                }
                                else
                                {
                                    validateUser = _validatePortalPassword;
                                }

                                // A failed check leaves myName empty. Success builds "extension
                                // first last"; for example, extension 101 with names A and B gives
                                // "101 A B", the name that session storage and the authentication
                                // state receive.
                                if (!validateUser)
                                {
                                    myName = string.Empty;
                                }
                                else
                                {
                                    myName = string.Concat(loginModel.Extension, " ", myExt.FirstName, " ", myExt.LastName);
                                }
                            }

                            // An empty name maps to Login Unsuccessful, while any built name
                            // reaches the default branch, where the successful-login steps run.
                            switch (myName)
                            {
                                case "":
                                    _Result = "Login Unsuccessful.";
                                    break;
                                case "TenantNotFound":
                                    _Result = "Tenant Not Found.";
                                    break;
                                case "ExtensionNotFound":
                                    _Result = "Extension Not Found.";
                                    break;

                                case "Error":
                                    _Result = "Login Unsuccessful.";
                                    break;

                                case "Incorrect3CXVersion":
                                    _Result = "Incorrect BRIVOLIA Version";
                                    break;
                                default:
                                    _Result = "";


                                    // Marks the session as logged in, so OnInitializedAsync allows
                                    // auto-login again later in this session.
                                    await sessionStorage.SetItemAsync("IsLoggedOut", "false");
                                    //added to get the queue visible or not in the Desktop relay. 
                                    if (string.IsNullOrEmpty(_mysettings.VisibleExtensionGroupList))
                                    {
                                        // The group list is built only while the setting is empty.
                                        // Names that are null, contain FAVORITES or __DEFAULT__,
                                        // or start with an underscore are dropped, so [Sales,
                                        // _Hidden, FAVORITES] becomes "Sales".
                                        // InsertQueuesandDepartments later splits this same comma
                                        // list.
                                        ExtGroupList = Task.Run(() => WallboardServiceLibrary.rsClient.GetExtensionGroups(3)).Result;
                                        var sortGrpName = ExtGroupList.Select(x => x.Name).ToList();

                                        objExtGroupInfo = sortGrpName.Where(x => x != null && !x.Contains("FAVORITES") && !x.Contains("__DEFAULT__") && !x.StartsWith("_")).ToList();
                                        var extGroupName = $"{string.Join(",", objExtGroupInfo.ToArray())}";
                                        _mysettings.VisibleExtensionGroupList = extGroupName;
                                    }
                                    //Added to save the user credentials on the cookies
                                    if (loginModel._RemenberChk == true)
                                    {
                                        // Writes the same three cookies that OnInitializedAsync
                                        // reads back; the last argument is 7 when remember-me is
                                        // on and -1 when it is off.
                                        await _JSRuntime.InvokeAsync<object>("WriteCookie.WriteCookie", "userid", loginModel.Extension, 7);
                                        await _JSRuntime.InvokeAsync<object>("WriteCookie.WriteCookie", "pwd", RelayPin, 7);
                                        await _JSRuntime.InvokeAsync<object>("WriteCookie.WriteCookie", "chk", loginModel._RemenberChk, 7);
                                    }
                                    else
                                    {
                                        await _JSRuntime.InvokeAsync<object>("WriteCookie.WriteCookie", "userid", loginModel.Extension, -1);
                                        await _JSRuntime.InvokeAsync<object>("WriteCookie.WriteCookie", "pwd", RelayPin, -1);
                                        await _JSRuntime.InvokeAsync<object>("WriteCookie.WriteCookie", "chk", loginModel._RemenberChk, -1);
                                    }
                               
                                    //End 
                          
                                    _Result = "";

                                    // Other pages read the logged-in extension and display name
                                    // from these two session keys.
                                    await sessionStorage.SetItemAsync("LoginExtension", loginModel.Extension);
                                    await sessionStorage.SetItemAsync("LoginUserName", myName);

                                    StateHasChanged();

                                    // Store username for navigation after changelog close
                                    _pendingUserName = myName;

                                    // Capture role preferences from myExt
                                    _pendingRolePreferences = myExt.Role_Preferences;

                                    // Check changelog BEFORE authentication state update
                                    bool changelogShown = await ShowChangelogIfNeeded(myName);

                                    // With no dialog shown, navigation and preference seeding
                                    // happen now; otherwise HandleChangelogClose does both from
                                    // the pending fields set just above.
                                    if (!changelogShown)
                                    {
                                        // No changelog - update auth state and navigate immediately
                                        MethodToTriggerUrl(myName, myExt.Role_Preferences);
                                        await InsertQueuesandDepartments(loginModel.Extension);
                                    }

                                    break;

                            }
                        }
                        else
                        {
                            // A licence failure here fills the same popup fields as
                            // OnInitializedAsync, but leaves Headertext and the popup colour as
                            // they are.
                            Licensereg_state = 1;
                            errorsMessage = "We are unable to validate your LanvoLix license key. Your Relay has been set to Free Mode. Please contact LanvoLix Technical Support/ Register Relay.";
                            TextMessage = errorsMessage;
                            PopupVisibleSave = true;
                        }

                    }
                    catch (Exception ex)
                    {
                        _log.Error($"Page Index; Method Name: Login(),  Error: {ex.Message}");
                    }

                    return true;
                }

        /// <summary>
        /// Decides the user's role, updates the custom authentication state, then navigates to the
        /// first tab the role preferences allow and stores its index as ActiveTabIndex. The tab
        /// order depends on whether an ExtensionGroup setting exists. Being async void, callers
        /// cannot await it, and its exceptions end in its own catch.
        /// </summary>
        public async void MethodToTriggerUrl(string UserName, Role_Preferences role_Preferences)
        {
            bool isExtensionGroupMember = false;
            try
            {
                {
                    // CalcLevel returns 2 for managers; its error value of 0 falls through to the
                    // User role.
                    int i = CalcLevel(loginModel.Extension, ref isExtensionGroupMember);

                    // The cast requires the registered provider to be
                    // CustomAuthenticationStateProvider; otherwise it throws, and only the catch's
                    // log line runs, with no navigation.
                    var customAuthStateProvider = (CustomAuthenticationStateProvider)authStateProvider;

                    var Userrole = "User";
                    if (i >= 2)
                    {
                        Userrole = "Manager";
                        await sessionStorage.SetItemAsync("IsManager", true);
                    }
                    else
                    {
                        await sessionStorage.SetItemAsync("IsManager", false);
                    }



                    // The authentication state is updated before navigation, so the target page
                    // already sees the user name and role.
                    await customAuthStateProvider.UpdateAuthenticationState(new UserSession { UserName = UserName, Role = Userrole, Expired = "True" });







                    //There is no explicit command to redirect the user to a new page not even a default one,
                    //so NavigateUrl cannot be used. We need to trigger a URL change using NavigateTo method with the NavigationManager class:
                    if (!string.IsNullOrEmpty(_mysettings.ExtensionGroup))
                    {
                        // With an ExtensionGroup set, tabs are tried in the order wallboard,
                        // queues, settings, reports, logs, and the first allowed one wins with
                        // index 0 to 4. If none is allowed, the user goes to /Unauthorized and no
                        // index is stored.
                        if (role_Preferences != null)
                        {
                            if (role_Preferences.wallboard == true)
                            {
                                _navigationManager.NavigateTo("/Wallboard");
                                await sessionStorage.SetItemAsync("ActiveTabIndex", 0);
                                return;
                            }

                            if (role_Preferences.queues == true)
                            {
                                _navigationManager.NavigateTo("/Queues");
                                await sessionStorage.SetItemAsync("ActiveTabIndex", 1);
                                return;
                            }

                            if (role_Preferences.settings == true)
                            {
                                _navigationManager.NavigateTo("/Settings");
                                await sessionStorage.SetItemAsync("ActiveTabIndex", 2);
                                return;
                            }

                            if (role_Preferences.reports == true)
                            {
                                _navigationManager.NavigateTo("/Reports");
                                await sessionStorage.SetItemAsync("ActiveTabIndex", 3);
                                return;
                            }

                            if (role_Preferences.logs == true)
                            {
                                _navigationManager.NavigateTo("/Logs");
                                await sessionStorage.SetItemAsync("ActiveTabIndex", 4);
                                return;
                            } 
                            else
                            {
                                _navigationManager.NavigateTo("/Unauthorized");
                                return;
                            }
                        }
                        else
                        {
                            // Null role preferences default to the wallboard, tab index 0.
                            _navigationManager.NavigateTo("/Wallboard");
                            await sessionStorage.SetItemAsync("ActiveTabIndex", 0);
                            return;
                        }
                    }
                    else
                    {
                        // Without an ExtensionGroup, settings is tried first, then wallboard,
                        // queues, reports and logs. A role allowing both settings and wallboard
                        // therefore lands on Settings here, but on Wallboard in the branch above.
                        if (role_Preferences != null)
                        {
                            if (role_Preferences.settings == true)
                            {
                                _navigationManager.NavigateTo("/Settings");
                                await sessionStorage.SetItemAsync("ActiveTabIndex", 2);
                                return;
                            }

                            if (role_Preferences.wallboard == true)
                            {
                                _navigationManager.NavigateTo("/Wallboard");
                                await sessionStorage.SetItemAsync("ActiveTabIndex", 0);
                                return;
                            }

                            if (role_Preferences.queues == true)
                            {
                                _navigationManager.NavigateTo("/Queues");
                                await sessionStorage.SetItemAsync("ActiveTabIndex", 1);
                                return;
                            }
                            if (role_Preferences.reports == true)
                            {
                                _navigationManager.NavigateTo("/Reports");
                                await sessionStorage.SetItemAsync("ActiveTabIndex", 3);
                                return;
                            }

                            if (role_Preferences.logs == true)
                            {
                                _navigationManager.NavigateTo("/Logs");
                                await sessionStorage.SetItemAsync("ActiveTabIndex", 4);
                                return;
                            }

                            else
                            {
                                _navigationManager.NavigateTo("/Unauthorized");
                                return;
                            }
                        }
                        else
                        {
                            // Null preferences here default to Settings, tab index 2, stored
                            // before navigating.
                            await sessionStorage.SetItemAsync("ActiveTabIndex", 2);
                            _navigationManager.NavigateTo("/Settings");
                        }



                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Page Index; Method Name: MethodToTriggerUrl(),  Error: {ex.Message}");
            }
        }

        /// <summary>
        /// Seeds default queue and department preferences for an extension that has none yet. It
        /// picks department ids from groups, optionally narrowed by the visible-group setting, and
        /// collects the queues in those departments. It saves both comma lists with the module name
        /// "Login". Errors are only logged.
        /// </summary>
        public async Task InsertQueuesandDepartments(string Extension)
        {
            try
            {

                var ExtGrpRolePreferencesCount = await _dataAccess.GetExtensionPreferencesCount(Extension);
                string DeptartmentsList = string.Empty;
                string QueueId = string.Empty;
                string ModuleName;
                IEnumerable<QueueDisplayInfo> extGroupInfo;
                IEnumerable<int> distinctIds;

                // Runs only when the extension has no saved preferences, so choices saved earlier
                // are never overwritten at login.
                if (ExtGrpRolePreferencesCount == 0)
                {
                    // The visible-group setting is split on commas, trimmed, and stripped of
                    // blanks; an empty setting gives an empty array.
                    var groupListData = string.IsNullOrWhiteSpace(_mysettings.VisibleExtensionGroupList)
                   ? Array.Empty<string>()
                   : _mysettings.VisibleExtensionGroupList
                       .Split(',')
                       .Select(s => s.Trim())
                       .Where(s => !string.IsNullOrEmpty(s))
                       .ToArray();

                    // Restricted mode uses only the groups tied to this extension. When the
                    // visible list is non-empty, it keeps departments whose trimmed name appears
                    // in that list, ignoring case.
                    if (string.Equals(_mysettings.RestrictDpEnable, "True", StringComparison.OrdinalIgnoreCase))
                    {
                        var groups = await _dataAccess.GetExtensionGroupsListforQueues(Extension);
                        extGroupInfo = groups;

                        // distinct DepartmentIds
                        if (groupListData.Length > 0)
                        {
                            var allowedNames = new HashSet<string>(groupListData, StringComparer.OrdinalIgnoreCase);

                            distinctIds = extGroupInfo
                                .Where(g =>
                                    !string.IsNullOrEmpty(g.DepartmentName) &&
                                    allowedNames.Contains(g.DepartmentName.Trim()))
                                .Select(g => g.DepartmentId)
                                .Distinct();
                        }
                        else
                        {
                            distinctIds = extGroupInfo
                            .Select(g => g.DepartmentId)
                            .Distinct();
                        }
                    }
                    else
                    {
                        // Unrestricted mode takes the departments of all groups, whether or not a
                        // visible list is set.
                        var groups = await _dataAccess.GetGroupsListForQueues();
                        extGroupInfo = groups;

                        // distinct DepartmentIds
                        if (groupListData.Length > 0)
                        {
                            distinctIds = extGroupInfo
                             .Select(g => g.DepartmentId)
                             .Distinct();
                        }
                        else
                        {
                            distinctIds = extGroupInfo
                            .Select(g => g.DepartmentId)
                            .Distinct();
                        }
                    }




                    // Materialized once, so the join and the HashSet see the same ids; for
                    // example, DepartmentIds 1, 3, 3, 5 give "1,3,5".
                    var deptIdList = distinctIds.ToList();


                    // join into "1,3,5,7,8"
                    DeptartmentsList = string.Join(",", deptIdList);


                    // For each DepartmentId, fetch its queues,
                    //  distinct → "3,4,5,6"

                    QueuesInfo = await _dataAccess.GetQueuesNamesAsync();

                    var deptIdSet = new HashSet<int>(deptIdList);

                        // Collects the distinct queue numbers of queues in the chosen departments.
                        // If no department matched, QueueId is an empty string and is still saved.
                        QueueId = string.Join(",", QueuesInfo
                            .Where(q => deptIdSet.Contains(q.DepartmentId))
                            .Select(q => q.QueueNumber)
                            .Distinct());

                    ModuleName = "Login";

                    await _dataAccess.UpdateExtensioPreferenceData(Extension, QueueId, DeptartmentsList, ModuleName);
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Page Index; Method Name: InsertQueuesandDepartments(),  Error: {ex.Message}");
            }
        }

        /// <summary>
        /// Turns the configured sub-item list into parent grid columns and inserts both lists as a
        /// new UserPreference row for the extension. Errors are only logged.
        /// </summary>
        public async Task SaveGridColumnSettings(string loginExt)
        {
            try
            {
                List<string> columns = new List<string>();

                // A local helper that keeps a parent column name unique when several of its
                // sub-items are selected.
                void AddOnce(string column)
                {
                    if (!columns.Contains(column))
                    {
                        columns.Add(column);
                    }
                }

                // Entries must match exactly, including the spaces around each dash; any unknown
                // entry is skipped.
                string[] selectedItems = _mysettings.AllVisibleItemsSub.Split(",");
                foreach (string item in selectedItems)
                {
                    switch (item)
                    {
                        case "Photo":
                        case "Extension":
                        case "Agent Name":
                        case "Outbound Attempts":
                        case "Missed Calls":
                        case "Phone Status":
                            // Plain columns use Add, not AddOnce, so an entry repeated in the
                            // setting appears twice.
                            columns.Add(item);
                            break;
                        case "Outbound Calls - Day":
                        case "Outbound Calls - Week":
                        case "Outbound Calls - Month":
                            AddOnce("Outbound Calls");
                            break;
                        case "Outbound Quota - Day":
                        case "Outbound Quota - Week":
                        case "Outbound Quota - Month":
                            AddOnce("Outbound Quota");
                            break;
                        case "Inbound Calls - Day":
                        case "Inbound Calls - Week":
                        case "Inbound Calls - Month":
                            AddOnce("Inbound Calls");
                            break;
                        case "Inbound Quota - Day":
                        case "Inbound Quota - Week":
                        case "Inbound Quota - Month":
                            AddOnce("Inbound Quota");
                            break;
                        case "Outbound Minutes - Day":
                        case "Outbound Minutes - Week":
                        case "Outbound Minutes - Month":
                            AddOnce("Outbound Minutes");
                            break;
                        case "Outbound Minutes Quota - Day":
                        case "Outbound Minutes Quota - Week":
                        case "Outbound Minutes Quota - Month":
                            AddOnce("Outbound Minutes Quota");
                            break;
                        case "Inbound Minutes - Day":
                        case "Inbound Minutes - Week":
                        case "Inbound Minutes - Month":
                            AddOnce("Inbound Minutes");
                            break;
                        case "Inbound Minutes Quota - Day":
                        case "Inbound Minutes Quota - Week":
                        case "Inbound Minutes Quota - Month":
                            AddOnce("Inbound Minutes Quota");
                            break;
                        case "Average Length - Inbound":
                        case "Average Length - Outbound":
                            AddOnce("Average Length");
                            break;
                        case "Talk Time - Inbound":
                        case "Talk Time - Outbound":
                        case "Talk Time - Total":
                            AddOnce("Talk Time");
                            break;
                        case "Percentage - Inbound":
                        case "Percentage - Outbound":
                            AddOnce("Percentage");
                            break;
                        case "Total Calls - Inbound":
                        case "Total Calls - Outbound":
                            AddOnce("Total Calls");
                            break;
                        case "Presence - Status":
                        case "Presence - Time":
                        case "Presence - Custom Status":
                            AddOnce("Presence");
                            break;
                        case "Idle Time - Today":
                        case "Idle Time - Current":
                            AddOnce("Idle Time");
                            break;
                        default:
                            break;
                    }
                }

                // For example, "Photo,Inbound Calls - Day,Inbound Calls - Week,Presence - Time"
                // gives "Photo,Inbound Calls,Presence".
                VisibleItems = string.Format("{0}", string.Join(",", columns.ToArray()));
                VisibleItemsSub = _mysettings.AllVisibleItemsSub;

                // Each call inserts a new row, with the values passed as parameters rather than
                // joined into the SQL text.
                using (SqlConnection connection = new SqlConnection(_mysettings.ConnectionString))
                using (SqlCommand command = new SqlCommand("INSERT INTO [dbo].[UserPreference] ([Extension],[VisibleItemsSub],[VisibleItems])VALUES(@Extension,@VisibleItemsSub,@VisibleItems)", connection))
                {
                    connection.Open();
                    command.Parameters.AddWithValue("@Extension", loginExt);
                    command.Parameters.AddWithValue("@VisibleItemsSub", VisibleItemsSub);
                    command.Parameters.AddWithValue("@VisibleItems", VisibleItems);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page Index; Method Name: SaveGridColumnSettings(),  Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Checks an extension and PIN through GetMyExt. A lookup error returns "Error" and a wrong
        /// PIN returns an empty string. A match stores "ext first last" in FullName and returns it
        /// trimmed.
        /// </summary>
        public string Login3CX(string ext, string password)
        {
            string myReturn = string.Empty;
            try
            {
                Ext myExt = GetMyExt(ext);
                bool isPinValid = myExt.VMPIN == password;

                if (myExt.Error != null)
                {
                    myReturn = "Error";
                }
                else if (!isPinValid)
                {
                    myReturn = string.Empty;
                }
                else
                {
                    _mysettings.FullName = ext + " " + myExt.FirstName + " " + myExt.LastName;
                    if (!string.IsNullOrWhiteSpace(myReturn))
                    {
                        myReturn = "[No Name Configured]";
                    }
                    else
                    {
                        myReturn = _mysettings.FullName;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Page Index; Method Name: Login3CX(),  Error: {ex.Message}");
            }
            return myReturn.Trim();
        }

        /// <summary>
        /// Returns 2 for a manager and 1 for a plain user, and 0 if an exception is caught.
        /// HandleChangelogClose reads the FullName setting, but manager status comes only from the
        /// ExtensionGroup setting and relay group membership.
        /// </summary>
        public int CalcLevel(string LoginExt, ref bool isExtensionGroupMember)
        {
            int level = 0;
            bool isManager = false;
            try
            {
                string extensionGroup = _mysettings.ExtensionGroup;
                // With no ExtensionGroup configured, every user is treated as a manager.
                if (string.IsNullOrWhiteSpace(extensionGroup))
                {
                    isManager = true;
                }
                else
                {
                    // Any group returned for the extension, or system-admin status, makes it a
                    // manager; both relay calls run even when the first has already decided.
                    var myGroups = Task.Run(() => WallboardServiceLibrary.rsClient.GetMyGroups(LoginExt, true, 3)).Result;
                    if (myGroups.Count > 0)
                    {
                        isManager = true;
                    }

                    bool isSysAdmin = Task.Run(() => WallboardServiceLibrary.rsClient.IsSysAdmin(LoginExt)).Result;
                    if (isSysAdmin)
                    {
                        isManager = true;
                    }
                }
                level = isManager ? 2 : 1;
            }
            catch (Exception ex)
            {
                _log.Error($"Page Index; Method Name: CalcLevel(),  Error: {ex.Message}");
            }
            return level;
        }



        private DevExpress.Blazor.CheckBoxContentAlignment Alignment { get; set; }
        private DevExpress.Blazor.LabelPosition LabelPosition { get; set; }
       /// <summary>
       /// Applies the same PortalPassword rule as loginType, read through _mySettings, but the
       /// label reads "Pin" rather than "PIN".
       /// </summary>
       string label_name
        {
            get
            {
                return _mySettings.PortalPassword == "VMPIN" ? "Pin" : "Password";
            }
        }
       
        string passwordToggleIcon
        {
            get
            {
                return isPasswordVisible ? "Images/visibility.png" : "Images/visibility_lock.png";
            }
        }
        /// <summary>
        /// Attribute dictionary for the password input; switching the type to text reveals the
        /// typed value.
        /// </summary>
        Dictionary<string, object> GetPasswordAttributes() => new Dictionary<string, object>
        {
            { "type", isPasswordVisible ? "text" :"password" },
        };
        /// <summary>
        /// On the first render only, calls the Colorchange JavaScript function and re-renders;
        /// JavaScript interop is available here because the component has rendered.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            try
            {
                if (firstRender)
                {
                    await _JSRuntime.InvokeVoidAsync("Colorchange");
                    StateHasChanged();
                }
                await base.OnAfterRenderAsync(firstRender);
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Stores the checkbox value on loginModel; Login reads it to choose the cookie expiry
        /// argument, and OnInitializedAsync sets it from the chk cookie.
        /// </summary>
        private void rememberMeChk(bool ischecked)
        {
            try
            {
                loginModel._RemenberChk = ischecked;
            }
            catch (Exception ex)
            {
                _log.Error("Page:Login; Method:rememberMeChk;Error:" + ex.Message);
            }
        }
        #region Variables

        /// <summary>
        /// Popup text and header shared by both licence error paths; errorsMessage holds the same
        /// licence text set in Login.
        /// </summary>
        private string TextMessage { get; set; } = string.Empty;
        private string Headertext { get; set; } = string.Empty;
        public string errorsMessage = string.Empty;

        #endregion

        /// <summary>
        /// Flips visibility; passwordToggleIcon and GetPasswordAttributes follow it on the next
        /// render.
        /// </summary>
        private void TogglePasswordVisibility()
        {
            isPasswordVisible = !isPasswordVisible;
        }
        /// <summary>
        /// Hides only the update warning; VersionOKPopupVisible is left as it is.
        /// </summary>
        private void CloseWarningPopup()
        {
            WarningPopupVisible = false;
        }

        /// <summary>
        /// Hides only the up-to-date popup; the warning flag is untouched.
        /// </summary>
        private void CloseVersionOkPopup()
        {
            VersionOKPopupVisible = false;
        }
    }
}

/*
 * Backs a license registration page. On load it copies the stored user settings into the form
 * model and the display fields. On a valid submit it builds a registration request from the form,
 * the settings and this machine's identifiers, encrypts it, sends it to the key manager and
 * decrypts the reply. A successful reply writes the license quantity, dates, products and
 * simultaneous-call string back into the shared settings, and ReadSettings then runs again so the
 * page shows them. Every method catches all exceptions, so a failure leaves the page in whatever
 * state was last set.
 */
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Timer = System.Timers.Timer;
using _BRIVOLIA_Competitive_Wallboard.Data;
using MySqlConnector;
using Microsoft.Data.SqlClient;
using System.Runtime.CompilerServices;
using _BRIVOLIA_Competitive_Wallboard.Settings;
using LanvoLix.Licensing;
using Task = System.Threading.Tasks.Task;

namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    public partial class License : ComponentBase
    {
        /// <summary>
        /// Form model bound to the registration form; ReadSettings fills it from settings and
        /// HandleValidSubmit reads it to build the request.
        /// </summary>
        protected LicenseModel licenseModel = new();

        private string reg_text = string.Empty;

        private string key = string.Empty;
        private string licenses = string.Empty;
        private string vtProduct = string.Empty;
        private string vtScString = string.Empty;
        private string activation = string.Empty;
        private string tcxProduct = string.Empty;
        private string tcxScString = string.Empty;
        private string expire = string.Empty;
        /// <summary>
        /// CSS class names used by the markup; ReadSettings replaces expireColor and pillColor with
        /// the stored values.
        /// </summary>
        private string expireColor = "bgColorGreen";
        private string pillColor = "bgColorGreen";
        private string popupColor = "bgColorBlue";
        private string errors = string.Empty;

        [Inject] private NavigationManager NavigationManager { get; set; } = null!;
        [Inject] private IConfiguration Configuration { get; set; } = null!;

        // The key that the key manager and its clients encrypt the registration with (as RestClient has it).
        private const string KeyManagerKey = "REPLACE_WITH_KEY";

        /// <summary>
        /// Registration progress shown by the markup: 0 before any submit, 1 while the request
        /// runs, 2 after success, 3 after a rejected reply; an exception during the request leaves
        /// it at 1.
        /// </summary>
        private int reg_state = 0;

        private int vtSc = 0;
        private int tcxSc = 0;

        [Inject] private _BRIVOLIA_Competitive_Wallboard.Settings.IUserSettings _mysettings { get; set; } = null!;

        /// <summary>
        /// Runs once when the component initializes, so the form opens already filled with the
        /// stored registration details.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                await ReadSettings();
            }
            catch (Exception) { }
        }

        private async Task HandleValidSubmit()
        {
            try
            {
                reg_state = 1;
                reg_text = "Registering...";
                // Forces a render now so "Registering..." is visible while the network call below
                // is awaited.
                StateHasChanged();

                // Combines the form fields as typed (untrimmed), fixed product constants, the
                // stored phone-system values and hardware identifiers read from this machine.
                LicenseRegisterRequest request = new LicenseRegisterRequest
                {
                    Key = licenseModel.Key, CustomerName = licenseModel.CustName, ContactName = licenseModel.ContactName,
                    Address1 = licenseModel.Address1, Address2 = licenseModel.Address2, Address3 = licenseModel.Address3,
                    City = licenseModel.City, State = licenseModel.State, Zip = licenseModel.ZipCode, Country = licenseModel.Country,
                    Phone = licenseModel.Phone, Email = licenseModel.Email, Reseller = licenseModel.Reseller,
                    VTProduct = ProjectConstants.ProductCode, VTVersion = ProjectConstants.ProductVersionNumber,
                    PBXProduct = _mysettings.Prod3CX, PBXVersion = ProjectConstants.PBX, PBXSimCalls = _mysettings.TCXScString,
                    CPU = LanvoLixLicenseManager.GetCPU(), HD = LanvoLixLicenseManager.GetHardDisk(), MAC = LanvoLixLicenseManager.GetMAC(),
                    PC = LanvoLixLicenseManager.GetPCName(), IP = LanvoLixLicenseManager.GetLocalNicProperties().IpAddress
                };
                // The key manager address comes from configuration and is set again before every
                // registration.
                RestClient.Init(Configuration["Licensing:KeyManagerUrl"]!);
                // The request is encrypted with KeyManagerKey and then URI-escaped, so characters
                // reserved in URIs survive transport; the reply is decrypted with the same key.
                string encryptedResponse = await RestClient.RegisterLicense(Uri.EscapeDataString(LanvoLixLicenseManager.EncryptLicenseRequest(request, KeyManagerKey)));
                LicenseRegisterResponse response = LanvoLixLicenseManager.DecryptLicenseResponse(encryptedResponse, KeyManagerKey);
                // Success needs an empty Err and a non-empty Key: Err "" with Key "K1" succeeds,
                // while Err null with Key null fails and leaves errors as "".
                if (string.IsNullOrEmpty(response.Err) && !string.IsNullOrEmpty(response.Key))
                {
                    _mysettings.Licenses = response.LicQTY;
                    _mysettings.ActiveDate = response.LicAct;
                    _mysettings.ExpireDate = response.LicExp;
                    _mysettings.VTProduct = response.VTProduct;
                    _mysettings.TCXProduct = response.PBXProduct;
                    _mysettings.TCXScString = response.PBXSimCalls;
                    // Reloads the display fields from the updated settings; this also resets
                    // licenseModel to the stored values, replacing what was typed in the form.
                    await ReadSettings();
                    reg_state = 2;
                    reg_text = "Registered.";
                }
                else
                {
                    reg_state = 3;
                    reg_text = "Registration failed.";
                    errors = response.Err ?? string.Empty;
                }
                // Renders the final state and message after either branch.
                StateHasChanged();

            }
            catch (Exception) { }
        }

        /// <summary>
        /// Writes trimmed form values into settings; a null field throws on Trim and stops the
        /// copy, leaving only the earlier fields written.
        /// </summary>
        public void UpdateLicenseInMySettings()
        {
            try
            {
                _mysettings.Key = licenseModel.Key.Trim();
                _mysettings.CustomerName = licenseModel.CustName.Trim();
                _mysettings.ContactName = licenseModel.ContactName.Trim();
                _mysettings.Address1 = licenseModel.Address1.Trim();
                _mysettings.Address2 = licenseModel.Address2.Trim();
                _mysettings.Address3 = licenseModel.Address3.Trim();
                _mysettings.City = licenseModel.City.Trim();
                _mysettings.State = licenseModel.State.Trim();
                _mysettings.ZipCode = licenseModel.ZipCode.Trim();
                _mysettings.Country = licenseModel.Country.Trim();
                _mysettings.Phone = licenseModel.Phone.Trim();
                _mysettings.Email = licenseModel.Email.Trim();
                _mysettings.Reseller = licenseModel.Reseller.Trim();
            }
            catch (Exception) { }
        }

        public async Task ReadSettings()
        {
            try
            {
                // key keeps its own copy of the stored key, so edits to licenseModel.Key in the
                // form do not change it.
                licenseModel.Key = _mysettings.Key;
                key = _mysettings.Key;
                licenseModel.CustName = _mysettings.CustomerName;
                licenseModel.ContactName = _mysettings.ContactName;
                licenseModel.Address1 = _mysettings.Address1;
                licenseModel.Address2 = _mysettings.Address2;
                licenseModel.Address3 = _mysettings.Address3;
                licenseModel.City = _mysettings.City;
                licenseModel.State = _mysettings.State;
                licenseModel.ZipCode = _mysettings.ZipCode;
                licenseModel.Country = _mysettings.Country;
                licenseModel.Phone = _mysettings.Phone;
                licenseModel.Email = _mysettings.Email;
                licenseModel.Reseller = _mysettings.Reseller;

                // License details come only from settings, where HandleValidSubmit stores them
                // after a successful registration.
                tcxProduct = _mysettings.TCXProduct;
                pillColor = _mysettings.PillColor;
                licenses = _mysettings.Licenses;
                activation = _mysettings.ActiveDate;
                expire = _mysettings.ExpireDate;
                tcxScString = _mysettings.TCXScString;
                expireColor = _mysettings.ExpireColor;

                vtProduct = _mysettings.VTProduct;
                vtScString = _mysettings.VTScString;
            }
            catch (Exception)
            {
            }
        }


    }
}

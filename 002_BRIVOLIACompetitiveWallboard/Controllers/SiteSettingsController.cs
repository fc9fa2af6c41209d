/*
 * Receives settings changes from the browser and writes them into the shared IUserSettings object,
 * which other components read from. Date ranges, the look of the site (colours, header text, logo)
 * and culture/timezone choices arrive as form or query strings of JSON, or as a JSON body.
 * ResetChanges restores the default colours and header. SaveChanges and ResetChanges report
 * success as an empty string and failure as the exception message. Values assigned before a
 * failure stay in place, so a failed save can leave the settings partly updated.
 */
using System.Data;
using _BRIVOLIA_Competitive_Wallboard.Settings;
using Microsoft.AspNetCore.Mvc;

namespace _BRIVOLIA_Competitive_Wallboard.Controllers
{
    public class SiteSettingsController : Microsoft.AspNetCore.Mvc.Controller
    {
        public readonly _BRIVOLIA_Competitive_Wallboard.Settings.IUserSettings _mySettings;

        public SiteSettingsController(_BRIVOLIA_Competitive_Wallboard.Settings.IUserSettings mySettings)
        {
            _mySettings = mySettings;
        }

        [Microsoft.AspNetCore.Mvc.Route("api/GetDateRanges")]
        [Microsoft.AspNetCore.Mvc.HttpPost]
        public string GetDateRanges(string userData)
        {
            DataTable tempFields = (DataTable)Newtonsoft.Json.JsonConvert.DeserializeObject(userData.ToString(), (typeof(DataTable)))!;
            _mySettings.StartTime = tempFields.Rows[0]["start"].ToString();
            _mySettings.EndTime = tempFields.Rows[0]["end"].ToString();

            return "";
        }

        /// <summary>
        /// Property names match the JSON keys in the request body exactly.
        /// </summary>
        public class UserData
        {
            public string zoneInfo { get; set; }
            public string cultureInfo { get; set; }
        }

        [Microsoft.AspNetCore.Mvc.Route("api/OnChangesValuesofCultureAndTimezones")]
        [Microsoft.AspNetCore.Mvc.HttpPost]
        public IActionResult OnChangesValuesofCultureAndTimezones([Microsoft.AspNetCore.Mvc.FromBody] UserData userData)
        {
            // A missing or unparsable body binds to null and yields 400.
            if (userData != null)
            {
                _mySettings.SelectedTimezone = userData.zoneInfo;
                _mySettings.SelectedCulture = userData.cultureInfo;
                return Ok();
            }

            return BadRequest("Invalid data");
        }

        [Microsoft.AspNetCore.Mvc.Route("api/SaveChanges")]
        [Microsoft.AspNetCore.Mvc.HttpPost]
        public string SaveChanges(string userData)
        {
            var rval = string.Empty;
            try
            {
                DataTable tempFields = (DataTable)Newtonsoft.Json.JsonConvert.DeserializeObject(userData.ToString(), typeof(DataTable))!;
                _mySettings.GradientTopColor = tempFields.Rows[0]["Top"].ToString();
                _mySettings.GradientBottomColor = tempFields.Rows[0]["Bottom"].ToString();
                _mySettings.DropdownLogo = tempFields.Rows[0]["Logo"].ToString();
                _mySettings.HeaderName = tempFields.Rows[0]["HeaderPrefixName"].ToString();
                _mySettings.PrefixHeader = tempFields.Rows[0]["HeaderPrefixName"].ToString();
                // With Top "#111" and Bottom "#222" this gives "linear-gradient(to top, #222 20%,
                // #111 80%)". An empty colour still appears in the string.
                _mySettings.MenuCss = "linear-gradient(to top, " + tempFields.Rows[0]["Bottom"] + " 20%, " +
                                      tempFields.Rows[0]["Top"] + " 80%)";

                // GradientTop, GridColor and GridBackgroundColor change only when a non-empty
                // value is sent. An empty cell leaves their previous values.
                if (!string.IsNullOrEmpty(tempFields.Rows[0]["Top"].ToString()))
                {
                    _mySettings.GradientTop = tempFields.Rows[0]["Top"].ToString();
                    _mySettings.GradientTopColor = tempFields.Rows[0]["Top"].ToString();
                }

                if (!string.IsNullOrEmpty(tempFields.Rows[0]["Bottom"].ToString()))
                {
                    _mySettings.GradientBottom = tempFields.Rows[0]["Bottom"].ToString();
                    _mySettings.GradientBottomColor = tempFields.Rows[0]["Bottom"].ToString();
                }

                if (!string.IsNullOrEmpty(tempFields.Rows[0]["GridColor"].ToString()))
                {
                    _mySettings.GridColor = tempFields.Rows[0]["GridColor"].ToString();
                    _mySettings.GridBackgroundColor = tempFields.Rows[0]["GridColor"].ToString();
                }

                if (!string.IsNullOrEmpty(tempFields.Rows[0]["HeaderPrefixName"].ToString()))
                {
                    _mySettings.PrefixHeader = tempFields.Rows[0]["HeaderPrefixName"].ToString();
                    _mySettings.HeaderName = tempFields.Rows[0]["HeaderPrefixName"].ToString();
                }

                // A non-empty logo name is served from the logo folder and marks the client logo
                // as active. An empty name switches back to the default image.
                if (!string.IsNullOrEmpty(tempFields.Rows[0]["Logo"].ToString()))
                {
                    _mySettings.MenuLogo = "LanvoLixImageFiles/Logo/" + tempFields.Rows[0]["Logo"];
                    _mySettings.ClintLogo = tempFields.Rows[0]["Logo"].ToString();
                    _mySettings.IsClientLogo = true;
                }
                else
                {
                    _mySettings.MenuLogo = "Images/LanvoLix.png";
                    _mySettings.ClintLogo = String.Empty;
                    _mySettings.IsClientLogo = false;
                }
            }
            catch (Exception ex)
            {
                // A missing column (for example no "GridColor" key) lands here via DataTable's
                // column lookup.
                Serilog.Log.Error("SiteSettings Controller Error:" + ex.Message);
                rval = ex.Message;
            }

            return rval;
        }

        [Microsoft.AspNetCore.Mvc.Route("api/ResetChanges")]
        [Microsoft.AspNetCore.Mvc.HttpPost]
        public string ResetChanges()
        {
            var rval = string.Empty;
            try
            {
                #region Set Default

                // Only the fields below are reset. MenuCss, ClintLogo and IsClientLogo keep their
                // current values.
                _mySettings.GradientTopColor = "#594ae2";
                _mySettings.GradientTop = "#594ae2";
                _mySettings.GradientTopColor = "#594ae2";
                _mySettings.GradientBottomColor = "#594ae2";
                _mySettings.GradientBottom = "#594ae2";
                _mySettings.GridBackgroundColor = "#594ae2";
                _mySettings.GridColor = "#594ae2";
                _mySettings.DropdownLogo = "";
                _mySettings.HeaderName = "BRIVOLIA Competitive Wallboard";
                _mySettings.MenuLogo = "";
                _mySettings.PrefixHeader = "BRIVOLIA Competitive Wallboard";

                #endregion Set Default
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("SiteSettings Controller Error:" + ex.Message);
                rval = ex.Message;
            }

            return rval;
        }
    }
}

/*
 * Lets a logged-in user change the wallboard's branding: a header name, a logo chosen from files
 * in a Logo folder under the configured file location, and four colors. On load it sends users
 * with no session login to the login page, builds the logo list, and then fills each field from
 * the injected user settings or from a default. The color drop-downs write into those settings as
 * soon as they change, while the header name and logo reach the settings only in SaveChanges. Save
 * and reset both end with a browser reload, so the layout redraws from the updated settings.
 * Uploads copy files into the Logo folder and refresh the list.
 */
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Hosting;
using Serilog;
using Microsoft.JSInterop;
using LanvoLix.Common;
using IUserSettings = _BRIVOLIA_Competitive_Wallboard.Settings.IUserSettings;

namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    [Microsoft.AspNetCore.Components.Layout(typeof(_BRIVOLIA_Competitive_Wallboard.Shared.MainLayout))]
    [Microsoft.AspNetCore.Components.Route("/SiteSettings")]
    public partial class SiteSettings : Microsoft.AspNetCore.Components.ComponentBase
    {
        /// <summary>
        /// Set together with Headertext, TextMessage and the settings' PopupColor whenever an
        /// upload fails or is rejected.
        /// </summary>
        private bool PopupVisibleSave { get; set; }

        [Inject]
        private ISessionStorageService sessionStorage { get; set; }

        [Inject]
        private NavigationManager _NavManager { get; set; }

        /// <summary>
        /// Holds the login extension read from session storage; an empty value is treated as not
        /// logged in.
        /// </summary>
        string LoginUser;
        protected override async Task OnInitializedAsync()
        {
            // Check if the user is logged in
            string storedLoginExtension = await sessionStorage.GetItemAsync<string>("LoginExtension");
            LoginUser = storedLoginExtension;
            if (string.IsNullOrEmpty(LoginUser))
            {
                // Passing true forces a full page load, and the return skips all the settings
                // reads below.
                _NavManager.NavigateTo("/Login", true);
                return;
            }
            // Must run before the logo check below, because that check looks the saved logo up in
            // fileNameInfo.
            FileList(); // Load the file list for logos
                        // Load the saved header name from user settings
            if (!string.IsNullOrEmpty(_mySettings.HeaderName))
            {
                HeaderName = _mySettings.HeaderName;
            }
            else
            {
                HeaderName = "BRIVOLIA";
            }
            // Load the saved logo from user settings
            if (!string.IsNullOrEmpty(_mySettings.ClintLogo))
            {
                // A saved logo whose file is no longer in the folder is not in the list, so the
                // fallback takes the first entry. That is normally the blank "" entry that
                // FileList puts first, which leaves no logo selected.
                if (fileNameInfo.Contains(_mySettings.ClintLogo))
                {
                    selectedLogo = _mySettings.ClintLogo;
                }
                else
                {
                    // Set the first logo in the list as default if no saved logo is found
                    selectedLogo = fileNameInfo.FirstOrDefault(); // Fallback if saved logo not found
                }
            }
            else
            {
                // selectedLogo keeps its "" initial value here.
                _log.Information("Page Name:SiteSettings.razor; Method: OnInitialized, Information: No custom logo selected, using default logo.");
            }
            // Load the saved gradient top color from user settings
            if (!string.IsNullOrEmpty(_mySettings.GradientTopColor))
            {
                GradientTopColor = _mySettings.GradientTopColor;
            }
            else
            {
                GradientTopColor = "#594ae2";
            }
            // Load the saved gradient bottom color from user settings
            if (!string.IsNullOrEmpty(_mySettings.GradientBottomColor))
            {
                GradientBottomColor = _mySettings.GradientBottomColor;
            }
            else
            {
                GradientBottomColor = "#594ae2";
            }
            // Load the saved grid background color from user settings
            if (!string.IsNullOrEmpty(_mySettings.GridBackgroundColor))
            {
                GridBackgroundColor = _mySettings.GridBackgroundColor;
            }
            else
            {
                GridBackgroundColor = "#594ae2";
            }
            // The data-access service derives the text color from the background. The same call
            // runs again in GridColorDropDownValueChanged and ResetChanges, so the preview text
            // always matches the current background.
            GridTextColor = await _dbAccess.CalculateTextColorForBackground(GridBackgroundColor?.ToString());
            // Load the saved text header color from user settings
            if (!string.IsNullOrEmpty(_mySettings.TextHeaderColor))
            {
                TextHeaderColor = _mySettings.TextHeaderColor;
            }
            else
            {
                TextHeaderColor = "#594ae2";
            }
            await InvokeAsync(StateHasChanged);
            await base.OnInitializedAsync();
        }

        public IBrowserFile uploadedFile { get; set; }
        [Inject]
        private Microsoft.AspNetCore.Hosting.IWebHostEnvironment env { get; set; }
        [Inject]
        private _BRIVOLIA_Competitive_Wallboard.Settings.IUserSettings _mySettings { get; set; }
        [Inject]
        private Microsoft.JSInterop.IJSRuntime JsRuntime { get; set; }
        private string TextMessage { get; set; } = string.Empty;
        private string Headertext { get; set; } = string.Empty;
        public List<string> fileNameInfo { get; set; } = new List<string>();
        public string selectedLogo { get; set; } = "";  // Default selected image
        public string HeaderName { get; set; } = string.Empty;
      
        /// <summary>
        /// Holds the most recent upload batch; it is only read inside OnInputFileChange.
        /// </summary>
        private IReadOnlyList<IBrowserFile> selectedFiles;

        /// <summary>
        /// Runs as async void, so its own catch is the only place upload errors surface; it reports
        /// them through the popup fields rather than to the caller.
        /// </summary>
        private async void OnInputFileChange(InputFileChangeEventArgs e)
        {
            try
            {
                string filepaath = Path.Combine(_mySettings.FileLocationPath, "Logo").Safe();
                // Only e.File, the first selected file, is checked here. Other files are bounded
                // by the OpenReadStream limit below, and exceeding that limit throws into the
                // catch.
                if (e.File.Size > 10 * 1024 * 1024) // 10MB max file size
                {
                    PopupVisibleSave = true;
                    Headertext = "Error";
                    _mySettings.PopupColor = "#F44336";
                    TextMessage = "File size should be less than 10MB.";
                    return;
                }
                if (!Directory.Exists(filepaath))
                {
                    Directory.CreateDirectory(filepaath);
                }
                // GetMultipleFiles throws when more than 10 files are picked, so such a batch
                // lands in the catch with nothing written.
                selectedFiles = e.GetMultipleFiles(10);
                string logoRoot = Path.GetFullPath(filepaath);
                // The trailing separator stops a sibling folder that shares the prefix from
                // passing. For example, with root "...\Logo\", the path "...\Logo2\a.png" fails
                // the StartsWith check.
                if (!logoRoot.EndsWith(Path.DirectorySeparatorChar))
                {
                    logoRoot += Path.DirectorySeparatorChar;
                }
                foreach (var item in selectedFiles)
                {
                    // GetFileName drops any directory part of the name the browser sends, so
                    // "dir/a.png" becomes "a.png".
                    var fileName = Path.GetFileName(item.Name);
                    if (string.IsNullOrEmpty(fileName))
                    {
                        throw new InvalidOperationException("Invalid file name.");
                    }
                    var path = Path.Combine(filepaath , fileName).Safe(); 
                    // The comparison is ordinal, so it is case-sensitive even on file systems that
                    // are not.
                    if (!Path.GetFullPath(path).StartsWith(logoRoot, StringComparison.Ordinal))
                    {
                        throw new InvalidOperationException("Invalid file name.");
                    }
                    Stream stream = item.OpenReadStream(10 * 1024 * 1024);
                    // File.Create overwrites any existing logo that has the same name.
                    FileStream fs = System.IO.File.Create(path);
                    await stream.CopyToAsync(fs);
                    stream.Close();
                    fs.Close();
                }
                // The new files appear in the drop-down but are not selected.
                FileList();// Refresh the file list after uploading
                StateHasChanged();

            }
            catch (Exception ex)
            {
                // Log the exception for debugging purposes
                _log.Error("Page Name:SiteSettings.razor; Method: OnInputFileChange, ERROR: " + ex.Message);
                PopupVisibleSave = true;
                Headertext = "Error";
                _mySettings.PopupColor = "#F44336";
                TextMessage = "File upload failed."; 
            }
        }

        /// <summary>
        /// These are typed as object but must hold strings. The drop-down getters cast with
        /// (string), which throws for any other type, and SaveChanges skips non-string values.
        /// </summary>
        object GradientTopColor { get; set; }
        object GradientBottomColor { get; set; }
        object GridBackgroundColor { get; set; }
        object TextHeaderColor { get; set; }

        [Inject]
        private _BRIVOLIA_Competitive_Wallboard.Services.IDbAccess _dbAccess { get; set; }

    

        /// <summary>
        /// The display text is the value when it is a string, and null otherwise.
        /// </summary>
        private string TopColorText(DevExpress.Blazor.DropDownBoxQueryDisplayTextContext arg) => arg.Value as string;
        private string BottomColorText(DevExpress.Blazor.DropDownBoxQueryDisplayTextContext arg) => arg.Value as string;
        private string GridValueColorText(DevExpress.Blazor.DropDownBoxQueryDisplayTextContext arg) => arg.Value as string;
        private string AccentColorText(DevExpress.Blazor.DropDownBoxQueryDisplayTextContext arg) => arg.Value as string;
        string TopGetColorDropDownValue(DevExpress.Blazor.IDropDownBox dropDownBox) => (string)GradientTopColor;
        string BottomGetColorDropDownValue(DevExpress.Blazor.IDropDownBox dropDownBox) => (string)GradientBottomColor;
        string GridGetColorDropDownValue(DevExpress.Blazor.IDropDownBox dropDownBox) => (string)GridBackgroundColor;
        string AccentGetColorDropDownValue(DevExpress.Blazor.IDropDownBox dropDownBox) => (string)TextHeaderColor;

        /// <summary>
        /// Writes both setting names right away, so the color is already live in the settings
        /// before Save; SaveChanges later writes the same pair again.
        /// </summary>
        private void TopColorDropDownValueChanged(string value1, DevExpress.Blazor.IDropDownBox dropDownBox)
        {
            // Update the value of the drop-down box
            GradientTopColor = value1;
            _mySettings.GradientTopColor = (string)GradientTopColor;
            _mySettings.GradientTop = (string)GradientTopColor;
            // Update the component
            StateHasChanged();
        }

        private void BottomColorDropDownValueChanged(string value2, DevExpress.Blazor.IDropDownBox dropDownBox)
        {
            // Update the value of the drop-down box
            GradientBottomColor = value2;
            _mySettings.GradientBottomColor = (string)GradientBottomColor;
            _mySettings.GradientBottom = (string)GradientBottomColor;
            // Update the component
            StateHasChanged();
        }
        /// <summary>
        /// Runs as async void so the StateHasChanged after the await redraws with the recomputed
        /// text color.
        /// </summary>
        private async void GridColorDropDownValueChanged(string value3, DevExpress.Blazor.IDropDownBox dropDownBox)
        {

            // Update the value of the drop-down box
            GridBackgroundColor = value3;
            _mySettings.GridColor = (string)GridBackgroundColor;
            _mySettings.GridBackgroundColor = (string)GridBackgroundColor;
            GridTextColor=(await _dbAccess.CalculateTextColorForBackground(value3));
            StateHasChanged();
        }
        private void AccentColorDropDownValueChanged(string value4, DevExpress.Blazor.IDropDownBox dropDownBox)
        {
            // Update the value of the drop-down box
            TextHeaderColor = value4;
            _mySettings.TextHeaderColor = (string)TextHeaderColor;
            _mySettings.TextColor = (string)TextHeaderColor;
            // Update the component
            StateHasChanged();
        }
        /// <summary>
        /// The list starts with "" so the drop-down can offer no logo. After that it holds bare
        /// file names, the same form stored in ClintLogo and later combined into MenuLogo.
        /// </summary>
        public void FileList() // Get the list of logo files from the specified directory
        {
            try
            {
                // If building this path throws, the error is only logged and fileNameInfo keeps
                // its previous contents, because it has not yet been reset.
                string logsRootPath = Path.Combine(_mySettings.FileLocationPath, "Logo").Safe();
                fileNameInfo = new List<string>();
                fileNameInfo.Add("");
                // Get the list of logo files from the specified directory
                foreach (var item in GetLogFiles(logsRootPath))
                {
                    fileNameInfo.Add(Path.GetFileName(item));
                }
                StateHasChanged();
            }
            catch (Exception ex)
            {
                _log.Error("Page Name:SiteSettings.razor; Method: FileList, ERROR: " + ex.Message);
            }
        }
        /// <summary>
        /// Returns an empty list when the directory is missing or unreadable, so FileList then
        /// shows only the blank entry. The "*" pattern returns every file, with no filter on type.
        /// </summary>
        private static List<string> GetLogFiles(string logsRootPath) // Get the list of files from the specified directory
        {
            var fileList = new List<string>();
            try
            {
                fileList = Directory.GetFiles(logsRootPath, "*").ToList(); // Get the list of files in the specified directory
            }
            catch (Exception)
            {

            }
            return fileList;
        }
        
        /// <summary>
        /// Writes the defaults into the settings only and leaves the page fields alone, because
        /// location.reload rebuilds the component from the settings. For example, after a reset
        /// HeaderName reads "BRIVOLIA" again.
        /// </summary>
        private async void ResetChanges()
        {
            try
            {
                _mySettings.HeaderName = "BRIVOLIA";
                _mySettings.HeaderClientText = "BRIVOLIA";
                _mySettings.ClintLogo = string.Empty;
                _mySettings.GradientTopColor = "#594ae2";
                _mySettings.GradientTop = "#594ae2";
                _mySettings.GradientBottomColor = "#594ae2";
                _mySettings.GradientBottom = "#594ae2";
                _mySettings.GridBackgroundColor = "#594ae2";
                _mySettings.GridColor = "#594ae2";
                _mySettings.TextHeaderColor = "#594ae2";
                _mySettings.TextColor = "#594ae2";
                _mySettings.MenuLogo = "Images/LanvoLix.png";
                GridTextColor = await _dbAccess.CalculateTextColorForBackground("#594ae2");
                // The text color is derived from the reset background and stored with it, so grid
                // text stays matched to the default grid color.
                _mySettings.GridTextColor = GridTextColor; // Store the grid text color in user settings
                _mySettings.IsClientLogo = false;
                await JsRuntime.InvokeVoidAsync("location.reload");
            }
            catch (Exception ex)
            {
                // Log the exception for debugging purposes
                _log.Error("Page Name:SiteSettings.razor; Method: ResetChanges, ERROR: " + ex.Message);
            }
        }
        /// <summary>
        /// Each value overwrites its setting only when it is non-empty. An empty header or color is
        /// logged, and the previous setting is kept.
        /// </summary>
        private async Task SaveChanges()
        {
            try
            {
                if (!string.IsNullOrEmpty(HeaderName))
                {
                    _mySettings.HeaderClientText = HeaderName;
                    _mySettings.HeaderName = HeaderName;
                }
                else
                {
                    _log.Information("Page Name:SiteSettings.razor; Method: SaveChanges, Information: Header Name is empty. Please provide a valid header name.");
                }
                if (!string.IsNullOrEmpty(selectedLogo))
                {
                    // Combines the fixed folder segments with the chosen file name, for example
                    // "a.png" under LanvoLixImageFiles and then Logo. ClintLogo keeps the bare
                    // name so OnInitializedAsync can find it in fileNameInfo.
                    _mySettings.MenuLogo = Path.Combine("LanvoLixImageFiles", "Logo", selectedLogo).Safe();
                    _mySettings.ClintLogo = selectedLogo;
                    _mySettings.IsClientLogo = true;
                }
                else
                {
                    _mySettings.MenuLogo = "Images/LanvoLix.png";
                    _mySettings.ClintLogo = string.Empty;
                    _mySettings.IsClientLogo = false;
                }
                if (GradientTopColor is string topLeft && !string.IsNullOrEmpty(topLeft))
                {
                    _mySettings.GradientTop = topLeft;
                    _mySettings.GradientTopColor = topLeft;
                }
                else
                {
                    _log.Information("Page Name:SiteSettings.razor; Method: SaveChanges, Information: Gradient Top Color is empty. Please provide a valid color.");
                }
                if (GradientBottomColor is string bottomRight && !string.IsNullOrEmpty(bottomRight))
                {
                    _mySettings.GradientBottom = bottomRight;
                    _mySettings.GradientBottomColor = bottomRight;
                }
                else
                {
                    _log.Information("Page Name:SiteSettings.razor; Method: SaveChanges, Information: Gradient Bottom Color is empty. Please provide a valid color.");
                }
                if (GridBackgroundColor is string gridColor && !string.IsNullOrEmpty(gridColor))
                {
                    _mySettings.GridColor = gridColor;
                    _mySettings.GridBackgroundColor = gridColor;
                    // GridTextColor is saved only together with a valid grid background, so the
                    // stored pair always matches.
                    _mySettings.GridTextColor = GridTextColor; // Store the grid text color in user settings
                }
                else
                {
                    _log.Information("Page Name:SiteSettings.razor; Method: SaveChanges, Information: Grid Background Color is empty. Please provide a valid color.");
                }
                if (TextHeaderColor is string textColor && !string.IsNullOrEmpty(textColor))
                {
                    _mySettings.TextHeaderColor = textColor;
                    _mySettings.TextColor = textColor;
                }
                else
                {
                    _log.Information("Page Name:SiteSettings.razor; Method: SaveChanges, Information: Text Header Color is empty. Please provide a valid color.");
                }
                // Update the component
                await InvokeAsync(StateHasChanged);
                await Task.Delay(100); // Simulate a delay for the preview
                // The reload makes the layout read the updated settings. Any exception before this
                // point is only logged, and the page stays as it is.
                await JsRuntime.InvokeVoidAsync("location.reload");
            }
            catch (Exception ex)
            {
                _log.Error("Page Name:SiteSettings.razor; Method: SaveChanges, ERROR: " + ex.Message);
            }


        }
        #pragma warning disable ASP0006
        /// <summary>
        /// Only changes the page's selection; the settings change when SaveChanges runs.
        /// </summary>
        public async Task OnSelectedImageChange(string value)
        {
            try
            {
                selectedLogo = value;
                StateHasChanged();

            }
            catch (Exception ex)
            {
                _log.Error("Page Name:SiteSettings.razor; Method: OnSelectedImageChange, ERROR: " + ex.Message);
            }
        }
        /// <summary>
        /// A Serilog logger tagged with SiteSettings as its source context; each message also names
        /// the page and method in its text.
        /// </summary>
        private Serilog.ILogger _log = Serilog.Log.ForContext<SiteSettings>();
        /// <summary>
        /// Stays black until OnInitializedAsync computes it from the saved background.
        /// </summary>
        string GridTextColor { get; set; } = "#000000"; // Default color for the preview, can be set dynamically based on the selected color
    }
}

/*
 * Wraps MudBlazor's dialog service so a page can show DialogTemplate with a single call. The eight
 * values are passed in DialogParameters under keys that must match DialogTemplate's parameter
 * names, because MudBlazor assigns them by name.
 */
using MudBlazor;

namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    /// <summary>
    /// Opens the DialogTemplate component (coloured header with icon and text, a content title and text, one button)
    /// through MudBlazor's dialog service.
    /// </summary>
    public class CustomDialog
    {
        private readonly IDialogService _dialogService;

        public CustomDialog(IDialogService dialogService)
        {
            _dialogService = dialogService;
        }

        public async Task<IDialogReference?> ShowCustomDialog(Color headerColor, string headerText, string headerIcon,
            string contentTitle, string contentText, string buttonText, Color buttonColor, string buttonIcon,
            MaxWidth maxWidth = MaxWidth.Small)
        {
            var parameters = new DialogParameters
            {
                { "HeaderColor", headerColor },
                { "HeaderText", headerText },
                { "HeaderIcon", headerIcon },
                { "ContentTitle", contentTitle },
                { "ContentText", contentText },
                { "ButtonText", buttonText },
                { "ButtonColor", buttonColor },
                { "ButtonIcon", buttonIcon }
            };
            // NoHeader hides MudBlazor's own title bar, which is why the title passed to ShowAsync
            // is empty. FullWidth stretches the dialog up to maxWidth, which is Small unless the
            // caller gives another size.
            var options = new DialogOptions
            {
                MaxWidth = maxWidth,
                FullWidth = true,
                CloseButton = true,
                NoHeader = true
            };
            // The reference is returned so the caller can await the dialog's result.
            return await _dialogService.ShowAsync<DialogTemplate>(string.Empty, parameters, options);
        }
    }
}

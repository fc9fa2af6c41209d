/*
 * Builds a "What's New" popup entirely in code through RenderTreeBuilder rather than Razor markup.
 * A parent fills it and opens it by calling ShowChangelog. BuildRenderTree wraps a DevExpress
 * popup whose body and footer templates hand off to RenderBody and RenderFooter. The private
 * IsVisible and DontShowAgain values are shared across those methods and the close handlers. Both
 * close buttons hide the popup and report a flag to the parent through OnDialogClose. That flag is
 * true only when the "Got it!" path runs with the checkbox ticked.
 */
using System.Linq.Expressions;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace _BRIVOLIA_Competitive_Wallboard.Helpers;

/// <summary>
/// The popup's open state is private, so a parent can only open it through ShowChangelog, not by
/// binding a parameter.
/// </summary>
public class ChangelogDialog : ComponentBase
{
    /// <summary>
    /// ShowChangelog also writes these parameters directly. If the parent binds them too, its next
    /// render can replace the values set by that call.
    /// </summary>
    [Parameter] public string? CurrentVersion { get; set; }
    [Parameter] public string? ReleaseDate { get; set; }
    [Parameter] public List<string>? Features { get; set; }
    [Parameter] public List<string>? Enhancements { get; set; }
    [Parameter] public List<string>? BugFixes { get; set; }
    [Parameter] public EventCallback<bool> OnDialogClose { get; set; }

    /// <summary>
    /// Only ShowChangelog sets this to true. It returns to false when the popup reports
    /// VisibleChanged or either close handler runs.
    /// </summary>
    private bool IsVisible { get; set; }
    /// <summary>
    /// Reset to false on every ShowChangelog call, so the checkbox starts unchecked each time the
    /// dialog opens.
    /// </summary>
    private bool DontShowAgain { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals per call site so the renderer can match elements
        // between renders; they must not be computed at runtime.
        builder.OpenComponent<DxPopup>(0);
        builder.AddComponentParameter(1, "HeaderText", "What's New");
        builder.AddComponentParameter(2, "ShowCloseButton", true);
        builder.AddComponentParameter(3, "CloseOnEscape", true);
        builder.AddComponentParameter(4, "ShowFooter", true);
        builder.AddComponentParameter(5, "Width", "600px");
        builder.AddComponentParameter(6, "BodyCssClass", "changelog-body");
        builder.AddComponentParameter(7, "FooterCssClass", "changelog-footer");
        builder.AddComponentParameter(8, "Visible", IsVisible);
        // Escape and other popup-driven closes come through here and only update IsVisible.
        // OnDialogClose is not raised on this path.
        builder.AddComponentParameter(9, "VisibleChanged",
            EventCallback.Factory.Create<bool>(this, value => { IsVisible = value; }));
        // The popup's context argument is ignored. The lambda returns the RenderBody method group
        // as the fragment to render.
        builder.AddAttribute(10, "BodyContentTemplate",
            (RenderFragment<IPopupElementInfo>)(_ => RenderBody));
        builder.AddAttribute(54, "FooterContentTemplate",
            (RenderFragment<IPopupElementInfo>)(_ => RenderFooter));
        builder.CloseComponent();
        // The style block is emitted beside the popup on every render, so the changelog classes
        // exist wherever the component is placed.
        builder.AddMarkupContent(72, "<style>\r\n    .dxbl-modal > .dxbl-modal-root > .dxbl-popup > .dxbl-modal-content > .dxbl-modal-header,\r\n    .dxbl-modal > .dxbl-modal-root > .dxbl-popup > .dxbl-modal-content .dxbl-popup-header > .dxbl-modal-header {\r\n        background-color: none !important;\r\n    }\r\n    .changelog-body {\r\n        padding: 20px;\r\n        max-height: 500px;\r\n        overflow-y: auto;\r\n    }\r\n\r\n    .changelog-footer {\r\n        padding: 12px 20px;\r\n        display: flex;\r\n        justify-content: flex-end;\r\n        border-top: 1px solid #dee2e6;\r\n    }\r\n\r\n    .changelog-gotit-button {\r\n        min-width: 120px;\r\n    }\r\n\r\n    .changelog-checkbox {\r\n        font-size: 0.875rem;\r\n        margin: 0;\r\n    }\r\n\r\n    .changelog-content {\r\n        position: relative;\r\n    }\r\n\r\n    .close-button {\r\n        position: absolute;\r\n        top: -10px;\r\n        right: -10px;\r\n        z-index: 10;\r\n    }\r\n\r\n    .changelog-list {\r\n        list-style: none;\r\n        padding-left: 0;\r\n        margin-bottom: 0;\r\n    }\r\n\r\n    .changelog-item {\r\n        display: flex;\r\n        align-items: flex-start;\r\n        margin-bottom: 8px;\r\n        font-size: 0.875rem;\r\n    }\r\n\r\n    .changelog-item i {\r\n        margin-top: 2px;\r\n        flex-shrink: 0;\r\n    }\r\n\r\n    .changelog-item span {\r\n        flex: 1;\r\n    }\r\n</style>");
    }

    private void RenderBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "changelog-content");

        // An extra close button inside the body. Unlike the footer button, it always reports
        // false, whatever the checkbox shows.
        builder.OpenComponent<DxButton>(13);
        builder.AddComponentParameter(14, "IconCssClass", "bi bi-x-lg");
        builder.AddComponentParameter(15, "RenderStyle", ButtonRenderStyle.Link);
        builder.AddComponentParameter(16, "CssClass", "close-button");
        builder.AddComponentParameter(17, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloseClicked));
        builder.AddComponentParameter(18, "aria-label", "Close");
        builder.CloseComponent();

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "mb-4");
        builder.OpenElement(22, "h5");
        builder.AddMarkupContent(23, "<i class=\"bi bi-megaphone text-primary me-2\"></i> What's New in Version ");
        // AddContent HTML-encodes the value, so a version string containing markup shows as text.
        // A null value renders nothing after the heading text.
        builder.AddContent(24, CurrentVersion);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "mb-3 text-muted small");
        builder.AddContent(28, "Released: ");
        builder.AddContent(29, ReleaseDate);
        builder.CloseElement();

        // A null or empty list skips both the heading and the list. With all three lists empty,
        // only the version and release date lines appear.
        if (Features?.Any() == true)
        {
            builder.AddMarkupContent(30, "<h6 class=\"mt-4 mb-2\"><i class=\"bi bi-stars text-success\"></i> New Features</h6>");
            builder.OpenElement(31, "ul");
            builder.AddAttribute(32, "class", "changelog-list");
            foreach (var feature in Features)
            {
                builder.OpenElement(33, "li");
                builder.AddAttribute(34, "class", "changelog-item");
                builder.AddMarkupContent(35, "<i class=\"bi bi-check-circle-fill text-success me-2\"></i>");
                builder.OpenElement(36, "span");
                // Each entry is encoded as text, unlike the fixed icon markup added just before
                // it.
                builder.AddContent(37, feature);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        if (Enhancements?.Any() == true)
        {
            builder.AddMarkupContent(38, "<h6 class=\"mt-4 mb-2\"><i class=\"bi bi-graph-up-arrow text-info\"></i> Enhancements</h6>");
            builder.OpenElement(39, "ul");
            builder.AddAttribute(40, "class", "changelog-list");
            foreach (var enhancement in Enhancements)
            {
                builder.OpenElement(41, "li");
                builder.AddAttribute(42, "class", "changelog-item");
                builder.AddMarkupContent(43, "<i class=\"bi bi-arrow-up-circle-fill text-info me-2\"></i>");
                builder.OpenElement(44, "span");
                builder.AddContent(45, enhancement);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        if (BugFixes?.Any() == true)
        {
            builder.AddMarkupContent(46, "<h6 class=\"mt-4 mb-2\"><i class=\"bi bi-bug-fill text-warning\"></i> Bug Fixes</h6>");
            builder.OpenElement(47, "ul");
            builder.AddAttribute(48, "class", "changelog-list");
            foreach (var bugFix in BugFixes)
            {
                builder.OpenElement(49, "li");
                builder.AddAttribute(50, "class", "changelog-item");
                builder.AddMarkupContent(51, "<i class=\"bi bi-wrench text-warning me-2\"></i>");
                builder.OpenElement(52, "span");
                builder.AddContent(53, bugFix);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private void RenderFooter(RenderTreeBuilder builder)
    {
        builder.OpenElement(55, "div");
        builder.AddAttribute(56, "class", "d-flex justify-content-between align-items-center w-100");

        builder.OpenComponent<DxCheckBox<bool>>(57);
        builder.AddComponentParameter(58, "CssClass", "changelog-checkbox");
        builder.AddComponentParameter(59, "Checked", DontShowAgain);
        builder.AddComponentParameter(60, "CheckedChanged",
            EventCallback.Factory.Create<bool>(this, value => { DontShowAgain = value; }));
        // Passes the expression form of the bound value, matching what two-way binding supplies
        // next to Checked and CheckedChanged.
        builder.AddComponentParameter(61, "CheckedExpression", (Expression<Func<bool>>)(() => DontShowAgain));
        builder.AddAttribute(62, "ChildContent",
            (RenderFragment)(content => content.AddMarkupContent(63, "Don't show this again for this version")));
        builder.CloseComponent();

        builder.OpenComponent<DxButton>(65);
        builder.AddComponentParameter(66, "Text", "Got it!");
        builder.AddComponentParameter(67, "RenderStyle", ButtonRenderStyle.Primary);
        builder.AddComponentParameter(68, "IconCssClass", "bi bi-hand-thumbs-up");
        builder.AddComponentParameter(69, "CssClass", "changelog-gotit-button");
        // Routes to Close, the only path that forwards the checkbox state.
        builder.AddComponentParameter(70, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// Hides the popup, then reports the user's choice. For example, with the box ticked the parent
    /// receives true.
    /// </summary>
    private async Task Close()
    {
        IsVisible = false;
        await OnDialogClose.InvokeAsync(DontShowAgain);
    }

    /// <summary>
    /// Hides the popup and always reports false, so closing with the corner button never suppresses
    /// future showings.
    /// </summary>
    private async Task OnCloseClicked()
    {
        IsVisible = false;
        await OnDialogClose.InvokeAsync(false);
    }

    /// <summary>
    /// Meant to be called on a component reference. It overwrites all displayed content, so passing
    /// null for a list hides that section.
    /// </summary>
    public void ShowChangelog(string? version, string? releaseDate,
        List<string>? features, List<string>? enhancements, List<string>? bugFixes)
    {
        CurrentVersion = version;
        ReleaseDate = releaseDate;
        Features = features;
        Enhancements = enhancements;
        BugFixes = bugFixes;
        DontShowAgain = false;
        IsVisible = true;
        // Needed because a direct method call is neither a parameter update nor an event handler,
        // so Blazor would not re-render on its own.
        StateHasChanged();
    }
}

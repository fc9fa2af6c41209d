/*
 * Provides the layout for the login pages: a page title, then a div containing a DevExpress
 * toolbar and a centred container, at most 1140px wide, that holds the page body. The toolbar's
 * gradient, logo and header text come from the injected IUserSettings. RenderItems adds four
 * toolbar items through RenderItem, each starting its own group. The Styles markup emitted after
 * the div stretches the second group (the header text) to full width and centres it, hides the
 * group separators and fixes the toolbar height at 50px.
 */
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace _BRIVOLIA_Competitive_Wallboard.Shared
{
    public class LoginLayout : LayoutComponentBase
    {
        private const string LogoStyle = "width:140px; height:23px; cursor:pointer; margin-top: 4px;";

        private const string Styles = @"<style type=""text/css"">
    .dxbl-btn-group.dxbl-toolbar-group:nth-child(2) {
        width: 100%;
        display: flex;
        justify-content: center;
    }  
    .toolbar-center-text {
        font-size: 24px;
        font-weight: bold;
        color: white;
        width: 100%;
        text-align: center;
    }
    
    div.main {
        min-height: 100vh !important;
    }
    .dxbl-btn-toolbar.dxbl-btn-plain-toolbar > .dxbl-btn-group:not(.dxbl-btn-group-first) > .dxbl-toolbar-group-separator {
        width: 0px !important;
    }
    .Toolbarclass,
    .dxbl-btn-toolbar.dxbl-btn-plain-toolbar {
        height: 50px !important;
        min-height: 50px !important;
        max-height: 50px !important;
        box-sizing: border-box;      
    }

    .dxbl-toolbar.dxbl-toolbar-adaptive .dxbl-virtual-toolbar, .dxbl-toolbar.dxbl-toolbar-adaptive > .dxbl-btn-toolbar {
        position: absolute;
        top: 10px;
        left: 15px;
        right: 15px;
        bottom: auto;
    }
    a {
        color: #0d6efd;
        text-decoration: none !important;
    }

        a:hover {
            color: white;
        }
</style>";

        [Inject]
        private _BRIVOLIA_Competitive_Wallboard.Settings.IUserSettings _mySettings { get; set; } = default!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", new RenderFragment(title => title.AddContent(0, "BRIVOLIA Competitive Wallboard")));
            builder.CloseComponent();

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "main");

            builder.OpenComponent<DxToolbar>(4);
            builder.AddComponentParameter(5, "ItemRenderStyleMode", ToolbarRenderStyleMode.Plain);
            builder.AddComponentParameter(6, "CssClass", "Toolbarclass");
            // When GradientTop and GradientBottom are equal, as in the defaults registered in
            // Program.cs, the bar is a single solid colour.
            builder.AddComponentParameter(7, "style", $"background: linear-gradient(to bottom, {_mySettings.GradientTop} 20%, {_mySettings.GradientBottom} 80%)");
            builder.AddAttribute(8, "Items", new RenderFragment(RenderItems));
            builder.CloseComponent();

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "dx-container");
            builder.AddAttribute(11, "style", "max-width: 1140px; margin: auto;");
            builder.AddContent(12, Body);
            builder.CloseElement();

            builder.CloseElement();

            // Added after the main div on every render as raw markup, so these CSS rules apply to
            // the whole page while this layout is shown.
            builder.AddMarkupContent(13, Styles);
        }

        private void RenderItems(RenderTreeBuilder builder)
        {
            RenderItem(builder, 0, ToolbarItemAlignment.Left, logo =>
            {
                logo.OpenElement(0, "img");
                logo.AddAttribute(1, "src", _mySettings.MenuLogo);
                logo.AddAttribute(2, "style", LogoStyle);
                logo.AddAttribute(3, "title", "ClientLogo");
                logo.CloseElement();
            });

            RenderItem(builder, 1, null, header =>
            {
                header.OpenElement(0, "div");
                header.AddAttribute(1, "class", "toolbar-center-text");
                // The settings text is followed by a fixed suffix; with HeaderClientText
                // "BRIVOLIA" the header reads "BRIVOLIA Competitive Wallboard".
                header.AddContent(2, _mySettings.HeaderClientText);
                header.AddContent(3, " Competitive Wallboard");
                header.CloseElement();
            });

            RenderItem(builder, 2, ToolbarItemAlignment.Right, support =>
            {
                support.OpenComponent<_BRIVOLIA_Competitive_Wallboard.Helpers.Support>(0);
                support.CloseComponent();
            });

            RenderItem(builder, 3, ToolbarItemAlignment.Right, official =>
            {
                // The check is on ClintLogo, but the image shown is always the fixed
                // Images/LanvoLix.png, not the ClintLogo value.
                if (!string.IsNullOrEmpty(_mySettings.ClintLogo))
                {
                    official.AddMarkupContent(0, $"<img src=\"Images/LanvoLix.png\" style=\"{LogoStyle}\" title=\"OfficialLogo\">");
                }
            });
        }

        private static void RenderItem(RenderTreeBuilder builder, int sequence, ToolbarItemAlignment? alignment, RenderFragment content)
        {
            // Each region gets its own sequence-number space, so the inner numbers 0 to 3 can
            // repeat across the four items. Leaving out sequence 2 when there is no alignment is
            // allowed, because the numbers only need to increase.
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxToolbarItem>(0);
            // Starting a new group with every item puts the header text in the second group, which
            // is the group the nth-child(2) rule stretches and centres.
            builder.AddComponentParameter(1, "BeginGroup", true);
            if (alignment.HasValue)
            {
                builder.AddComponentParameter(2, "Alignment", alignment.Value);
            }
            // The IToolbarItemInfo context is ignored; every item renders its fixed content.
            builder.AddAttribute(3, "Template", new RenderFragment<IToolbarItemInfo>(context => content));
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}

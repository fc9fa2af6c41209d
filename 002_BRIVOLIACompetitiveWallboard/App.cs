/*
 * Builds the app's root component in code as a render tree. BuildRenderTree writes a head element
 * and then wraps the Router in CascadingAuthenticationState, so every routed component can read
 * the current authentication state. The head holds the DevExpress theme stylesheet, whose URL
 * carries a hash from the injected IFileVersionProvider, and the DevExpress script tags. A matched
 * route goes through AuthorizeRouteView with MainLayout as the default layout, and a centred
 * MudAlert is shown while authorization runs or when it is refused. An unmatched route renders a
 * "Not found" title and message inside MainLayout.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using MudBlazor;

namespace _BRIVOLIA_Competitive_Wallboard
{
    public class App : ComponentBase
    {
        /// <summary>
        /// Centres the alert with flexbox; the min-height is the viewport height minus 140px, so on
        /// a 900px-tall window the box is at least 760px tall.
        /// </summary>
        private const string CenteredStyle = "display:flex; justify-content:center; align-items:center; text-align:center; min-height:calc(100vh - 140px);";

        [Inject]
        private IFileVersionProvider FileVersionProvider { get; set; } = default!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are counted per builder, so each RenderFragment below starts again
            // at 0 without clashing with these.
            builder.OpenElement(0, "head");
            builder.OpenElement(1, "link");
            // "/" is the path base the provider resolves the stylesheet path against, so the
            // result is a root-relative URL with the version appended.
            builder.AddAttribute(2, "href", AppendVersion("_content/DevExpress.Blazor.Themes/blazing-berry.bs5.min.css"));
            builder.AddAttribute(3, "rel", "stylesheet");
            builder.CloseElement();
            // RegisterScripts returns a fragment, which is added as content of the head element
            // after the stylesheet link.
            builder.AddContent(4, DevExpress.Blazor.DxResourceManager.RegisterScripts());
            builder.CloseElement();

            builder.OpenComponent<CascadingAuthenticationState>(5);
            builder.AddAttribute(6, "ChildContent", new RenderFragment(RenderRouter));
            builder.CloseComponent();
        }

        private void RenderRouter(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Router>(0);
            builder.AddComponentParameter(1, "AppAssembly", typeof(App).Assembly);
            // The outer lambda receives the RouteData of the matched page. The inner lambda's
            // parameter, named found, is the builder the Router passes in, and it is handed to
            // RenderFound first.
            builder.AddAttribute(2, "Found", new RenderFragment<Microsoft.AspNetCore.Components.RouteData>(routeData => found => RenderFound(found, routeData)));
            builder.AddAttribute(3, "NotFound", new RenderFragment(RenderNotFound));
            builder.CloseComponent();
        }

        private static void RenderFound(RenderTreeBuilder builder, Microsoft.AspNetCore.Components.RouteData routeData)
        {
            builder.OpenComponent<AuthorizeRouteView>(0);
            builder.AddComponentParameter(1, "RouteData", routeData);
            builder.AddComponentParameter(2, "DefaultLayout", typeof(_BRIVOLIA_Competitive_Wallboard.Shared.MainLayout));
            // The AuthenticationState passed as context is ignored, so every refused user sees the
            // same error alert.
            builder.AddAttribute(3, "NotAuthorized", new RenderFragment<AuthenticationState>(context =>
                alert => RenderAlert(alert, Severity.Error, "You are not authorized to view this page.")));
            builder.AddAttribute(4, "Authorizing", new RenderFragment(alert =>
                RenderAlert(alert, Severity.Info, "You are being authorized.  Please wait...")));
            builder.CloseComponent();

            builder.OpenComponent<FocusOnNavigate>(5);
            builder.AddComponentParameter(6, "RouteData", routeData);
            // After each navigation, focus moves to the first h1 element of the new page.
            builder.AddComponentParameter(7, "Selector", "h1");
            builder.CloseComponent();
        }

        /// <summary>
        /// Shared by the NotAuthorized and Authorizing fragments, which differ only in severity and
        /// text.
        /// </summary>
        private static void RenderAlert(RenderTreeBuilder builder, Severity severity, string message)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", CenteredStyle);
            builder.OpenComponent<MudAlert>(2);
            builder.AddComponentParameter(3, "Severity", severity);
            builder.AddComponentParameter(4, "Elevation", 5);
            builder.AddAttribute(5, "ChildContent", new RenderFragment(text => text.AddContent(0, message)));
            builder.CloseComponent();
            builder.CloseElement();
        }

        private static void RenderNotFound(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", new RenderFragment(title => title.AddContent(0, "Not found")));
            builder.CloseComponent();

            builder.OpenComponent<LayoutView>(2);
            builder.AddComponentParameter(3, "Layout", typeof(_BRIVOLIA_Competitive_Wallboard.Shared.MainLayout));
            builder.AddAttribute(4, "ChildContent", new RenderFragment(body =>
                body.AddMarkupContent(0, "<p role=\"alert\">Sorry, there's nothing at this address.</p>")));
            builder.CloseComponent();
        }

        // Generates a file URL with a content hash value that will be refreshed when the file content changes.
        private string AppendVersion(string path) => FileVersionProvider.AddFileVersionToPath(new PathString("/"), path);
    }
}

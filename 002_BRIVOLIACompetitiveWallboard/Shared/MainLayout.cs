/*
 * Renders the application shell: a toolbar with logos, header text, user name, logout and support
 * items, then either an unauthorized notice or a tab strip followed by the content for the chosen
 * tab. The tab strip's visible tabs come from role preferences read out of session storage. The
 * shared state is selectedTabIndex. OnInitializedAsync seeds it from the URL or the saved session
 * value, and OnAfterRenderAsync loads roles and the user name on the first render and subscribes
 * to navigation events. HandleLocationChanged keeps the index in step with later URL changes, and
 * each tab click saves the index and navigates to that tab's path. Colors, logos and header text
 * come from injected user settings and are written straight into inline styles. Logout clears
 * session role data, notifies the custom authentication provider and reloads the login page.
 */
#pragma warning disable 1591

namespace _BRIVOLIA_Competitive_Wallboard.Shared
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Authorization;
    using Microsoft.Extensions.Logging;
    using Blazored.SessionStorage;
    using LanvoLix.Common;
    using _BRIVOLIA_Competitive_Wallboard.Data;
    using _BRIVOLIA_Competitive_Wallboard.Settings;

    #line hidden
    #nullable restore
    /// <summary>
    /// Layout wrapped around routed pages; it either shows its own tab pages or passes through the
    /// routed Body, depending on the URL's first path segment.
    /// </summary>
    public class MainLayout : LayoutComponentBase
    {
        /// <summary>
        /// The integer passed first to each builder call is a sequence number Blazor uses to diff
        /// one render against the next. It must stay fixed for its position, so inserting markup
        /// means giving the new calls their own numbers rather than renumbering by hand.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Sets the browser tab title to a fixed string, whatever page is showing.
            __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Web.PageTitle>(0);
            __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
#nullable restore
                __builder2.AddContent(2, "BRIVOLIA Competitive Wallboard");
#nullable disable
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(3, "\r\n\r\n");
            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "class", "main");
            __builder.OpenComponent<global::DevExpress.Blazor.DxToolbar>(6);
            __builder.AddComponentParameter(7, "ItemRenderStyleMode", (DevExpress.Blazor.ToolbarRenderStyleMode)DevExpress.Blazor.ToolbarRenderStyleMode.Plain);
            __builder.AddComponentParameter(8, "CssClass", "Toolbarclass");
            // Settings values are spliced into the CSS unchanged, so they must be valid CSS
            // colors; for example, "#000" and "#333" give linear-gradient(to bottom, #000 20%,
            // #333 80%).
            __builder.AddComponentParameter(9, "style", $"background: linear-gradient(to bottom, {_mySettings.GradientTop} 20%, {_mySettings.GradientBottom} 80%)");
            // Items go in this order: client logo, centered header, then right-aligned user name,
            // logout, support and official logo. BeginGroup on each puts every item in its own
            // button group, and the static rule on the second group (nth-child(2)) stretches that
            // group to full width, which is what centers the header text.
            __builder.AddAttribute(10, "Items", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<global::DevExpress.Blazor.DxToolbarItem>(11);
                __builder2.AddComponentParameter(12, "BeginGroup", (object)(bool)(true));
                __builder2.AddComponentParameter(13, "Tooltip", (object)("ClintLogo"));
                __builder2.AddComponentParameter(14, "Alignment", (object)DevExpress.Blazor.ToolbarItemAlignment.Default);
                __builder2.AddComponentParameter(15, "IconCssClass", (object)("tb-icon tb-icon-align-left"));
                __builder2.AddAttribute(16, "Template", (Microsoft.AspNetCore.Components.RenderFragment<DevExpress.Blazor.IToolbarItemInfo>)((context) => (__builder3) => {
                    __builder3.OpenElement(17, "img");
                    // MenuLogo from settings is used as the image URL as is, so it must be a path
                    // the browser can fetch.
                    __builder3.AddAttribute(18, "src", _mySettings.MenuLogo);
                    __builder3.AddAttribute(19, "style", "width:140px; height:23px; cursor:pointer;margin-top: 4px;");
                    __builder3.AddAttribute(20, "title", "ClientLogo");
                    __builder3.CloseElement();
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(21, "\r\n\r\n\t\t\t");
                __builder2.OpenComponent<global::DevExpress.Blazor.DxToolbarItem>(22);
                __builder2.AddComponentParameter(23, "BeginGroup", (object)(bool)(true));
                __builder2.AddComponentParameter(24, "IconCssClass", (object)("tb-icon tb-icon-align-center"));
                __builder2.AddComponentParameter(25, "Tooltip", (object)("BRIVOLIA Competitive Wallboard"));
                __builder2.AddAttribute(26, "Template", (Microsoft.AspNetCore.Components.RenderFragment<DevExpress.Blazor.IToolbarItemInfo>)((context) => (__builder3) => {
                    __builder3.OpenElement(27, "div");
                    __builder3.AddAttribute(28, "class", "toolbar-center-text");
#nullable restore
                    // The client text from settings is followed by a fixed suffix; if
                    // HeaderClientText is empty, only the suffix shows.
                    __builder3.AddContent(29, _mySettings.HeaderClientText);
#nullable disable
                    __builder3.AddMarkupContent(30, " Competitive Wallboard\r\n\t\t\t\t\t");
                    __builder3.CloseElement();
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(31, "\r\n\r\n\t\t\t");
                __builder2.OpenComponent<global::DevExpress.Blazor.DxToolbarItem>(32);
                __builder2.AddComponentParameter(33, "BeginGroup", (object)(bool)(true));
                __builder2.AddComponentParameter(34, "Name", (object)("User Name"));
                // UserName starts as an empty string and is filled from session storage in
                // OnAfterRenderAsync, so the first render shows no name until the StateHasChanged
                // there triggers a second render.
                __builder2.AddComponentParameter(35, "Text", (object)((string)(UserName)));
                __builder2.AddComponentParameter(36, "IconCssClass", (object)("tb-icon tb-icon-align-right UserName"));
                __builder2.AddComponentParameter(37, "Tooltip", (object)("User Name"));
                __builder2.AddComponentParameter(38, "Alignment", (object)DevExpress.Blazor.ToolbarItemAlignment.Right);
                __builder2.AddComponentParameter(39, "style", "color: white; font-size: 13px;");
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(40, "\r\n\r\n\r\n\t\t\t");
                __builder2.OpenComponent<global::DevExpress.Blazor.DxToolbarItem>(41);
                __builder2.AddComponentParameter(42, "BeginGroup", (object)(bool)(true));
                __builder2.AddComponentParameter(43, "Name", (object)("Logout"));
                __builder2.AddComponentParameter(44, "IconCssClass", (object)("tb-icon tb-icon-align-right"));
                __builder2.AddComponentParameter(45, "Tooltip", (object)("Logout"));
                __builder2.AddComponentParameter(46, "Alignment", (object)DevExpress.Blazor.ToolbarItemAlignment.Right);
                __builder2.AddAttribute(47, "Template", (Microsoft.AspNetCore.Components.RenderFragment<DevExpress.Blazor.IToolbarItemInfo>)((context) => (__builder3) => {
                    __builder3.OpenElement(48, "img");
                    __builder3.AddAttribute(49, "src", "Images/logoutwhite.png");
                    __builder3.AddAttribute(50, "style", "width:21px; height:21px; cursor:pointer;color:white;margin-top: 6px;");
                    __builder3.AddAttribute(51, "title", "Logout");
                    // Clicking the logout image runs Logout, which ends with a forced reload, so
                    // nothing in this component survives the click.
                    __builder3.AddAttribute(52, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Logout));
                    __builder3.CloseElement();
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(53, "\r\n\r\n\t\t\t");
                __builder2.OpenComponent<global::DevExpress.Blazor.DxToolbarItem>(54);
                __builder2.AddComponentParameter(55, "BeginGroup", (object)(bool)(true));
                __builder2.AddComponentParameter(56, "Tooltip", (object)("Support"));
                __builder2.AddComponentParameter(57, "Alignment", (object)DevExpress.Blazor.ToolbarItemAlignment.Right);
                __builder2.AddComponentParameter(58, "IconCssClass", (object)("tb-icon tb-icon-align-right"));
                __builder2.AddAttribute(59, "Template", (Microsoft.AspNetCore.Components.RenderFragment<DevExpress.Blazor.IToolbarItemInfo>)((context) => (__builder3) => {
                    // The Support component is embedded directly inside the toolbar item template.
                    __builder3.OpenComponent<global::_BRIVOLIA_Competitive_Wallboard.Helpers.Support>(60);
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(61, "\r\n\r\n\t\t\t");
                __builder2.OpenComponent<global::DevExpress.Blazor.DxToolbarItem>(62);
                __builder2.AddComponentParameter(63, "BeginGroup", (object)(bool)(true));
                __builder2.AddComponentParameter(64, "Tooltip", (object)("OfficialLogo"));
                __builder2.AddComponentParameter(65, "Alignment", (object)DevExpress.Blazor.ToolbarItemAlignment.Right);
                __builder2.AddAttribute(66, "Template", (Microsoft.AspNetCore.Components.RenderFragment<DevExpress.Blazor.IToolbarItemInfo>)((context) => (__builder3) => {
#nullable restore
                    // The fixed official logo renders only when the ClintLogo setting is
                    // non-empty; otherwise this toolbar item has no content.
                    if (!string.IsNullOrEmpty(_mySettings.ClintLogo))
                    {
#nullable disable
                        __builder3.AddMarkupContent(67, "<img src=\"Images/LanvoLix.png\" style=\"width:140px; height:23px; cursor:pointer;margin-top: 4px;\" title=\"OfficialLogo\">");
#nullable restore
                    }
#nullable disable
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
#nullable restore
            // IsUnauthorized is set only in OnAfterRenderAsync on the first render. The first
            // render therefore always builds the tab strip from the initial Role_Preferences
            // instance, and the notice appears after the re-render.
            if (IsUnauthorized)
            {
#nullable disable
                __builder.AddMarkupContent(68, "<div class=\"unauth-container\"><div class=\"alert alert-danger unauth-alert\" role=\"alert\">\r\n\t\t\t\tUser not authorized.<br>\r\n\t\t\t\tPlease contact your manager for access.\r\n\t\t\t</div></div>");
#nullable restore
            }
            else
            {
#nullable disable
                __builder.OpenComponent<global::DevExpress.Blazor.DxTabs>(69);
#nullable restore
                // SelectedIndex and ActiveTabIndex are both bound to selectedTabIndex, and both
                // change callbacks write the same field, so the two parameters cannot drift apart.
                __builder.AddComponentParameter(70, "SelectedIndex", selectedTabIndex);
#nullable disable
                __builder.AddComponentParameter(71, "SelectedIndexChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => selectedTabIndex = __value, selectedTabIndex));
#nullable restore
                __builder.AddComponentParameter(72, "ActiveTabIndex", (int)(selectedTabIndex));
#nullable disable
                __builder.AddComponentParameter(73, "ActiveTabIndexChanged", (Microsoft.AspNetCore.Components.EventCallback<int>)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => selectedTabIndex = __value, selectedTabIndex))));
                __builder.AddAttribute(74, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
#nullable restore
                    // role_Preferences can be null after OnAfterRenderAsync copies a missing
                    // session value; this check then leaves the strip empty, though IsUnauthorized
                    // normally hides it first.
                    if (role_Preferences != null)
                    {
#nullable disable
                        __builder2.OpenComponent<global::DevExpress.Blazor.DxTab>(75);
                        __builder2.AddComponentParameter(76, "Text", (object)("Wallboard"));
                        // Each tab hard-codes its index, 0 to 4. These positions must match the
                        // content switch below, the path map in OnTabChanged and the segment map
                        // in GetTabIndexFromUri, or a click would show one page under another
                        // tab's URL.
                        __builder2.AddComponentParameter(77, "Click", (object)(Microsoft.AspNetCore.Components.EventCallback<DevExpress.Blazor.TabClickEventArgs>)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<DevExpress.Blazor.TabClickEventArgs>(this, async () =>
                        {
                            selectedTabIndex = 0;
                            await OnTabChanged();
                        }
                        )));
#nullable restore
                        // A tab hidden by its role flag still holds its index slot, so the indices
                        // of the other tabs don't shift.
                        __builder2.AddComponentParameter(78, "Visible", (bool)(role_Preferences.wallboard));
#nullable disable
                        __builder2.CloseComponent();
                        __builder2.OpenComponent<global::DevExpress.Blazor.DxTab>(79);
                        __builder2.AddComponentParameter(80, "Text", (object)("Queues"));
                        __builder2.AddComponentParameter(81, "Click", (object)(Microsoft.AspNetCore.Components.EventCallback<DevExpress.Blazor.TabClickEventArgs>)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<DevExpress.Blazor.TabClickEventArgs>(this, async () =>
                        {
                            selectedTabIndex = 1;
                            await OnTabChanged();
                        }
                        )));
#nullable restore
                        __builder2.AddComponentParameter(82, "Visible", (bool)(role_Preferences.queues));
#nullable disable
                        __builder2.CloseComponent();
                        __builder2.OpenComponent<global::DevExpress.Blazor.DxTab>(83);
                        __builder2.AddComponentParameter(84, "Text", (object)("Settings"));
                        __builder2.AddComponentParameter(85, "Click", (object)(Microsoft.AspNetCore.Components.EventCallback<DevExpress.Blazor.TabClickEventArgs>)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<DevExpress.Blazor.TabClickEventArgs>(this, async () =>
                        {
                            selectedTabIndex = 2;
                            await OnTabChanged();
                        }
                        )));
#nullable restore
                        __builder2.AddComponentParameter(86, "Visible", (bool)(role_Preferences.settings));
#nullable disable
                        __builder2.CloseComponent();
                        __builder2.OpenComponent<global::DevExpress.Blazor.DxTab>(87);
                        __builder2.AddComponentParameter(88, "Text", (object)("Reports"));
                        __builder2.AddComponentParameter(89, "Click", (object)(Microsoft.AspNetCore.Components.EventCallback<DevExpress.Blazor.TabClickEventArgs>)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<DevExpress.Blazor.TabClickEventArgs>(this, async () =>
                        {
                            selectedTabIndex = 3;
                            await OnTabChanged();
                        }
                        )));
#nullable restore
                        __builder2.AddComponentParameter(90, "Visible", (bool)(role_Preferences.reports));
#nullable disable
                        __builder2.CloseComponent();
                        __builder2.OpenComponent<global::DevExpress.Blazor.DxTab>(91);
                        __builder2.AddComponentParameter(92, "Text", (object)("Logs"));
                        __builder2.AddComponentParameter(93, "Click", (object)(Microsoft.AspNetCore.Components.EventCallback<DevExpress.Blazor.TabClickEventArgs>)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<DevExpress.Blazor.TabClickEventArgs>(this, async () =>
                        {
                            selectedTabIndex = 4;
                            await OnTabChanged();
                        }
                        )));
#nullable restore
                        __builder2.AddComponentParameter(94, "Visible", (bool)(role_Preferences.logs));
#nullable disable
                        __builder2.CloseComponent();
#nullable restore
                    }
#nullable disable
                }
                ));
                __builder.CloseComponent();
                __builder.OpenElement(95, "div");
                __builder.AddAttribute(96, "class", "card tabs-border-top-0 tabs-border-radius-top-0");
                __builder.AddAttribute(97, "style", "min-height: 190px");
                __builder.OpenElement(98, "div");
                __builder.AddAttribute(99, "class", "card-body");
#nullable restore
                // If the URL's first segment is not a tab name, the routed Body is shown;
                // otherwise the tab component for selectedTabIndex is shown. For example,
                // "Queues/5040" gives segment "queues", index 1, so the Queues tab renders even on
                // that deeper URL. "Login" gives -1, so the routed page renders. The URL only
                // picks between the two branches; which tab renders comes from selectedTabIndex.
                switch (GetTabIndexFromUri(_navigationManager.ToBaseRelativePath(_navigationManager.Uri)) < 0 ? -1 : selectedTabIndex)
                {
                    case -1:
                        // A page of its own (not one of the tabs): the routed page itself.
                        __builder.AddContent(106, Body);
                        break;
                    case 0:
#nullable disable
                        // Index 0 renders the Wallboard page component directly, not through the
                        // router.
                        __builder.OpenComponent<global::_BRIVOLIA_Competitive_Wallboard.Pages.Wallboard>(100);
                        __builder.CloseComponent();
#nullable restore
                        break;
                    case 1:
#nullable disable
                        __builder.OpenComponent<global::_BRIVOLIA_Competitive_Wallboard.Pages.QueueSettings>(101);
                        __builder.CloseComponent();
#nullable restore
                        break;
                    case 2:
#nullable disable
                        __builder.OpenComponent<global::_BRIVOLIA_Competitive_Wallboard.Pages.GeneralSettings>(102);
                        __builder.CloseComponent();
#nullable restore
                        break;
                    case 3:
#nullable disable
                        __builder.OpenComponent<global::_BRIVOLIA_Competitive_Wallboard.Pages.ReportsSettings>(103);
                        __builder.CloseComponent();
#nullable restore
                        break;
                    case 4:
#nullable disable
                        __builder.OpenComponent<global::_BRIVOLIA_Competitive_Wallboard.Pages.Logs>(104);
                        __builder.CloseComponent();
#nullable restore
                        break;
                    case 6:
#nullable disable
                        __builder.OpenComponent<global::_BRIVOLIA_Competitive_Wallboard.Helpers.Support>(105);
                        __builder.CloseComponent();
#nullable restore
                        break;
                }
#nullable disable
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(106, "\r\n\r\n\r\n");
            // A static style block for toolbar grouping, menu sizing, tab icons and app-bar
            // layout; it is emitted on every render of the layout.
            __builder.AddMarkupContent(107, @"<style>
	.dxbl-btn-group.dxbl-toolbar-group:nth-child(2) {
		width: 100%;
		display: flex;
		justify-content: center;
	}

	.menulogostyles {
		width: 25% !important;
	}

	.dxbl-menu.dxbl-menu-vertical {
		--dxbl-menu-item-font-size: 15px;
		--dxbl-menu-item-line-height: 8px;
		--dxbl-menu-item-padding-x: 10px;
		--dxbl-menu-item-padding-y: 10px;
		--dxbl-menu-title-padding-x: 5px;
		--dxbl-menu-title-padding-y: 0px;
		--dxbl-menu-item-image-spacing: 11px;
	}

		.dxbl-menu.dxbl-menu-vertical > .dxbl-menu-bar {
			margin-left: -20px !important;
		}

	.active-menu-item {
		background-color: #f0f0f0; /* Example background color for active state */
		font-weight: bold;
	}

	.Button {
		margin-bottom: 10px;
	}

	.Wallboard {
		background-image: url('/Images/wallboard.png');
		background-size: cover; /* Adjust as needed */
		background-repeat: no-repeat; /* Adjust as needed */
		background-color: transparent;
		width: 20px; /* Adjust width and height as needed */
		height: 20px;
	}

	.Queues {
		background-image: url('/Images/queues.png');
		background-size: cover; /* Adjust as needed */
		background-repeat: no-repeat; /* Adjust as needed */
		background-color: transparent;
		width: 20px; /* Adjust width and height as needed */
		height: 20px;
	}

	.Settings {
		background-image: url('/Images/Settings.png');
		background-size: cover; /* Adjust as needed */
		background-repeat: no-repeat; /* Adjust as needed */
		background-color: transparent;
		width: 20px; /* Adjust width and height as needed */
		height: 20px;
	}

	.Reports {
		background-image: url('/Images/report.png');
		background-size: cover; /* Adjust as needed */
		background-repeat: no-repeat; /* Adjust as needed */
		background-color: transparent;
		width: 20px; /* Adjust width and height as needed */
		height: 20px;
	}


	.icons {
		background-image: url('/Images/Navemenu.png');
		background-size: cover; /* Adjust as needed */
		background-repeat: no-repeat; /* Adjust as needed */
		background-color: transparent;
		width: 20px; /* Adjust width and height as needed */
		height: 20px;
	}

	.appbar-container {
		display: flex;
		align-items: center;
		justify-content: space-between;
		width: 100%;
		padding: 0 10px;
	}

	.appbar-title {
		font-size: 1.5rem;
		text-align: center;
		flex-grow: 1;
		white-space: nowrap; /* Prevent wrapping */
		overflow: hidden;
		text-overflow: ellipsis;
	}

	.user-info {
		display: flex;
		align-items: center;
		gap: 10px;
	}

	.menu-logo, .client-logo {
		height: 25px;
	}

	.card {
		--bs-card-border-width: 0px;
	}



	.appbar-container {
		flex-wrap: wrap;
		justify-content: center;
		text-align: center;
	}

	.user-info {
		flex-direction: row;
		justify-content: flex-end;
	}

</style>

");
            // This style element mixes fixed CSS with values from settings. GridColor sets the
            // primary button background and hover colors, GridTextColor the text, and
            // GridBackgroundColor the border of standalone primary buttons.
            __builder.OpenElement(108, "style");
            __builder.AddAttribute(109, "type", "text/css");
            __builder.AddMarkupContent(110, "\r\n\t.dxbl-btn-toolbar.dxbl-btn-plain-toolbar > .dxbl-btn-group:not(.dxbl-btn-group-first) > .dxbl-toolbar-group-separator {\r\n\t\twidth: 0px !important;\r\n\t}\r\n\r\n\t.toolbar-center-text {\r\n\t\twidth: 100%;\r\n\t\ttext-align: center;\r\n\t\tfont-size: 24px;\r\n\t\tfont-weight: bold;\r\n\t\tcolor: white; /* Or adjust as needed */\r\n\t}\r\n\r\n\r\n\tdxbl-btn-toolbar dxbl-btn-plain-toolbar {\r\n\t\ttop: 8px !important;\r\n\t}\r\n\r\n\t.Toolbarclass {\r\n\t\theight: 50px !important;\r\n\t\tdisplay: flex !important;\r\n\t\tjustify-content: center !important;\r\n\t}\r\n\r\n\t.dxbl-toolbar.dxbl-toolbar-adaptive .dxbl-virtual-toolbar, .dxbl-toolbar.dxbl-toolbar-adaptive > .dxbl-btn-toolbar {\r\n\t\tposition: absolute;\r\n\t\ttop: 10px;\r\n\t\tleft: 15px;\r\n\t\tright: 15px;\r\n\t\tbottom: auto;\r\n\t}\r\n\r\n\t.Toolbarclassdiv {\r\n\t\tposition: absolute !important;\r\n\t\ttop: 10px !important;\r\n\t\tleft: 15px !important;\r\n\t\tright: 15px !important;\r\n\t\tbottom: auto !important;\r\n\t}\r\n\r\n\t.dxbl-tabs > .dxbl-tabs-tablist.dxbl-tabs-tablist-scrollable {\r\n\t\tbackground-color: #121315 !important;\r\n\t\tcolor: white !important;\r\n\t}\r\n\r\n\t.dxbl-tabs {\r\n\t\t--dxbl-tabs-tab-selected-color: #fff !important;\r\n\t}\r\n\r\n\t\t.dxbl-tabs > .dxbl-tabs-tablist > .dxbl-scroll-viewer > .dxbl-scroll-viewer-content > ul > li > .dxbl-tabs-item:not(.dxbl-tabs-tmpl):not(.dxbl-disabled):not(:disabled).dxbl-active::after {\r\n\t\t\t/*   content: \"\";\r\n\t\t\t\t\tposition: absolute;\r\n\t\t\t\t\tz-index: 0; */\r\n\t\t\tbackground-color: #fff !important;\r\n\t\t}\r\n\r\n\tdiv.main {\r\n\t\tmin-height: 100vh;\r\n\t}\r\n\r\n\t.top-row {\r\n\t\theight: 2.5rem !important;\r\n\t}\r\n\r\n\t.dxbl-btn-standalone.dxbl-btn-primary {\r\n\t\tbackground-color: ");
#nullable restore
            // Each setting is added as text content between fixed CSS fragments, so an empty value
            // leaves a bare property such as "background-color: ;", which the browser ignores.
            __builder.AddContent(111, _mySettings.GridColor);
#nullable disable
            __builder.AddMarkupContent(112, ";\r\n\t\tcolor: ");
#nullable restore
            __builder.AddContent(113, _mySettings.GridTextColor);
#nullable disable
            __builder.AddMarkupContent(114, ";\r\n\t\tborder-color: ");
#nullable restore
            __builder.AddContent(115, _mySettings.GridBackgroundColor);
#nullable disable
            __builder.AddMarkupContent(116, ";\r\n\t\t--dxbl-btn-hover-bg: ");
#nullable restore
            __builder.AddContent(117, _mySettings.GridColor);
#nullable disable
            __builder.AddMarkupContent(118, ";\r\n\t\t--dxbl-btn-hover-border-color: ");
#nullable restore
            __builder.AddContent(119, _mySettings.GridColor);
#nullable disable
            __builder.AddMarkupContent(120, ";\r\n\t}\r\n\r\n\t.dxbl-btn dxbl-btn-primary {\r\n\t\tbackground-color: ");
#nullable restore
            __builder.AddContent(121, _mySettings.GridColor);
#nullable disable
            __builder.AddMarkupContent(122, ";\r\n\t\tborder-color: ");
#nullable restore
            __builder.AddContent(123, _mySettings.GridColor);
#nullable disable
            __builder.AddMarkupContent(124, ";\r\n\t\t--dxbl-btn-hover-bg: ");
#nullable restore
            __builder.AddContent(125, _mySettings.GridColor);
#nullable disable
            __builder.AddMarkupContent(126, ";\r\n\t\t--dxbl-btn-hover-border-color: ");
#nullable restore
            __builder.AddContent(127, _mySettings.GridColor);
#nullable disable
            __builder.AddMarkupContent(128, ";\r\n\t}\r\n\r\n\t.top-row {\r\n\t\theight: 2.5rem !important;\r\n\t}\r\n\r\n\t.nav-item-inverse a {\r\n\t\tcolor: white;\r\n\t}\r\n\r\n\t\t.nav-item-inverse a:hover {\r\n\t\t\tbackground-color: white;\r\n\t\t\tcolor: black !important;\r\n\t\t}\r\n\r\n\t.navbar-dark .navbar-nav .nav-link:focus, .navbar-dark .navbar-nav .nav-link:hover {\r\n\t\tcolor: black;\r\n\t\tbackground-color: white !important;\r\n\t}\r\n\r\n\r\n\t.nav-item:first-of-type {\r\n\t\tpadding-top: 0.5rem !important;\r\n\t}\r\n\r\n\t.nav-item {\r\n\t\tpadding-top: 0.5rem !important;\r\n\t}\r\n\r\n\t.navbar-dark .navbar-nav .nav-link {\r\n\t\tcolor: white;\r\n\t}\r\n\r\n\t.dropdown-menu {\r\n\t\tmargin: -0.875rem 0 0;\r\n\t}\r\n\r\n\ta {\r\n\t\ttext-decoration: auto !important;\r\n\t}\r\n\r\n\t.navbar-nav {\r\n\t\tmargin-bottom: 7px !important;\r\n\t}\r\n\r\n\ta:hover {\r\n\t\tpadding: 0.5rem 1rem;\r\n\t}\r\n\r\n\t.nav-menu {\r\n\t\tdisplay: flex;\r\n\t\tflex-direction: column;\r\n\t\theight: 93vh; /* Full viewport height */\r\n\t}\r\n\r\n\t.spacer {\r\n\t\tflex-grow: 1;\r\n\t}\r\n\t/* Center unauthorized alert horizontally and vertically */\r\n\t.unauth-container {\r\n\t\tdisplay: flex;\r\n\t\tjustify-content: center; /* horizontal center */\r\n\t\talign-items: center; /* vertical center */\r\n\t\twidth: 100%;\r\n\t\tmin-height: 40vh; /* adjust to control vertical centering area */\r\n\t\tpadding: 1rem;\r\n\t\tbox-sizing: border-box;\r\n\t}\r\n\r\n\t.unauth-alert {\r\n\t\tmax-width: 640px; /* prevent spanning the whole width on large screens */\r\n\t\twidth: 100%;\r\n\t\tmargin: 0; /* remove default alert margins so centering is exact */\r\n\t\ttext-align: center; /* center the text */\r\n\t\tpadding: .75rem 1.25rem;\r\n\t}\r\n\r\n\r\n\t.unauth-container {\r\n\t\tmin-height: 30vh;\r\n\t\tpadding: .5rem;\r\n\t}\r\n\r\n\t.unauth-alert {\r\n\t\tpadding: .65rem .9rem;\r\n\t\tfont-size: 0.95rem;\r\n\t}\r\n\r\n\t\t.main > div {\r\n\t\t\tpadding-left: 1.5rem !important;\r\n\t\t\tpadding-right: 1.5rem !important;\r\n\t\t\tpadding-top: 1.5rem !important;\r\n\t\t}\r\n\t.card-body {\r\n\t\tpadding: .75rem .75rem .75rem .75rem;\r\n\t}\r\n");
            __builder.CloseElement();
        }
        public MainLayout()
        {
        }
        /// <summary>
        /// Index of the active tab, 0 to 4 for the five tabs. The tab strip, the content switch,
        /// OnTabChanged and HandleLocationChanged all read and write it.
        /// </summary>
        private int selectedTabIndex;
        /// <summary>
        /// Makes sure the first-render setup, including the LocationChanged subscription, runs once
        /// per component instance.
        /// </summary>
        private bool _initialized;
        private string activeMenuItem;
        private int Level;
        private int ActiveTabIndex { get; set; }
        /// <summary>
        /// True when the session has no role preferences or none of the five flags is set; when
        /// true, the tab strip and content are replaced by the notice.
        /// </summary>
        private bool IsUnauthorized { get; set; }
        private void ToggleNavigation()
        {
            IsNavigationOpen = !IsNavigationOpen;
        }

        
        /// <summary>
        /// Saves the chosen index to session storage, maps it to a path and navigates only if the
        /// current path differs. For example, with index 1 on "queues" the trimmed, lower-cased
        /// paths match and nothing happens. On "Queues/5040" the comparison is "queues/5040"
        /// against "queues", so it navigates to "/Queues".
        /// </summary>
        private async Task OnTabChanged()
        {
            try
            {
                // The index is saved before navigating, so a later load of a non-tab URL can fall
                // back to this tab.
                await sessionStorage.SetItemAsync("ActiveTabIndex", selectedTabIndex);
                string targetRelative = selectedTabIndex switch
                {
                    0 => "/Wallboard",
                    1 => "/Queues",
                    2 => "/Settings",
                    3 => "/Reports",
                    4 => "/Logs",
                    _ => "/Wallboard"
                };

                // Compare only path portion; don't include base path (which naturally starts with '/')
                string currentRelative = _navigationManager.ToBaseRelativePath(_navigationManager.Uri).Trim('/').ToLowerInvariant();
                string targetNormalized = targetRelative.Trim('/').ToLowerInvariant();

                // Skipping navigation when already on the path avoids a LocationChanged round trip
                // and a redundant render.
                if (!string.Equals(currentRelative, targetNormalized, StringComparison.OrdinalIgnoreCase))
                {
                    // Navigation without forceLoad stays in the client and raises LocationChanged,
                    // which calls HandleLocationChanged; that handler finds the same index and
                    // doesn't re-render.
                    _navigationManager.NavigateTo(targetRelative);
                }
            }
            catch (Exception ex) 
            {
                // The interop error raised while JavaScript calls cannot yet run (for example
                // during prerendering) is swallowed without logging; any other failure is logged
                // with only its message.
                if (!ex.Message.Contains("JavaScript interop calls cannot be issued at this time"))
                {
                    _log.Error("Page:MainLayout.razor; Method:OnTabChanged;Error:" + ex.Message);
                }
                
            }
        }
       



        private string Clientlogo { get; set; }
        /// <summary>
        /// Starts as a non-null default instance and is replaced on first render by the session
        /// value, which may be null.
        /// </summary>
        private Role_Preferences role_Preferences { get; set; } = new Role_Preferences();
        private bool IsTargetContentOpen { get; set; } = true;

        private bool IsNavigationOpen { get; set; } = true;
        /// <summary>
        /// Upper bound for saved indices: values 0 to 5 are accepted as they are, and anything
        /// else, such as 7 or -2, falls back to 0.
        /// </summary>
        private int TotalTabCount = 6;

        [Inject]
        private ILogger<MainLayout> log { get; set; }
        [Inject]
        private NavigationManager _navigationManager { get; set; }
        /// <summary>
        /// A Serilog logger used by OnTabChanged, HandleLocationChanged and OnInitializedAsync;
        /// OnAfterRenderAsync logs through the injected ILogger instead.
        /// </summary>
        private Serilog.ILogger _log = Serilog.Log.ForContext<MainLayout>();
        [Inject]
        private IUserSettings _mySettings { get; set; }

        [Inject]
        private ISessionStorageService sessionStorage { get; set; } = default!;

        [Inject]
        public AuthenticationStateProvider AuthStateProvider { get; set; }
        [CascadingParameter]
        private Task<AuthenticationState> AuthState { get; set; }

        private bool collapseNavMenu = true;
        /// <summary>
        /// Bound to the toolbar's user-name item; it is replaced by whatever session storage
        /// returns, which may be null.
        /// </summary>
        private string UserName = string.Empty;
        private string UserRole = string.Empty;
        private bool _drawerOpen = true;
        private void DrawerToggle()
        {
            _drawerOpen = !_drawerOpen;
        }
        /// <summary>
        /// Maps the first path segment, ignoring case, to a tab index, or -1 for no tab.
        /// "Queues/5040" gives 1, "/Logs/" gives 4, and null, whitespace or "Login" gives -1. A
        /// query string stays on the segment, so "Queues?x=1" yields "queues?x=1" and therefore -1.
        /// </summary>
        private int GetTabIndexFromUri(string relativePath)
        {
            if (string.IsNullOrWhiteSpace(relativePath))
                return -1;

            // normalize: remove leading/trailing slashes, take first segment
            var segment = relativePath.Trim('/')
                                      .Split('/', StringSplitOptions.RemoveEmptyEntries)
                                      .FirstOrDefault()
                                      ?.ToLowerInvariant();

            return segment switch
            {
                "wallboard" => 0,
                "queues" => 1,
                "settings" => 2,
                "reports" => 3,
                "logs" => 4,
                _ => -1
            };
        }
        /// <summary>
        /// Detaches the LocationChanged handler attached on first render, so the navigation manager
        /// no longer calls into this instance.
        /// </summary>
        public void Dispose()
        {
            _navigationManager.LocationChanged -= HandleLocationChanged;

        }
        /// <summary>
        /// On the first render, this subscribes to navigation, loads role preferences, decides
        /// authorization, reconciles the tab index with the saved value, loads the user name and
        /// requests a re-render. Every later render only re-reads the user name; no StateHasChanged
        /// follows there, so a changed name appears on the next render.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            try
            {
                if (firstRender && !_initialized)
                {
                    _navigationManager.LocationChanged += HandleLocationChanged;
                    _initialized = true;

                    // Session storage needs JavaScript interop, which is available after the first
                    // render; that is why roles are read here rather than in OnInitializedAsync.
                    var userrole = await sessionStorage.GetItemAsync<Role_Preferences>("Role_Preferences");
                    role_Preferences = userrole;
                    if (role_Preferences == null)
                    {
                        IsUnauthorized = true;
                    }
                    else
                    {
                        // Access requires at least one of the five tab flags to be true; a present
                        // object with all flags false is treated like a missing one.
                        if (!(role_Preferences?.wallboard == true ||
                            role_Preferences?.queues == true ||
                            role_Preferences?.reports == true ||
                            role_Preferences?.settings == true ||
                            role_Preferences?.logs == true))
                        {
                            IsUnauthorized = true;
                        }
                    }

                    try
                    {
                        // The key is probed first, so a session without a saved index keeps the
                        // value chosen in OnInitializedAsync instead of being reset.
                        bool hasSaved = await sessionStorage.ContainKeyAsync("ActiveTabIndex");
                        if (hasSaved)
                        {
                            string currentRelative = _navigationManager.ToBaseRelativePath(_navigationManager.Uri).ToLower();
                            int savedIndex = await sessionStorage.GetItemAsync<int>("ActiveTabIndex");
                            int uriIndex = GetTabIndexFromUri(currentRelative);

                            // The URL index wins over the saved one. For example, with saved 2 on
                            // "Logs" the index becomes 4; on "Login" it becomes 2.
                            if (uriIndex >= 0)
                            {
                                // URI defines the tab (initial load or manual pasted URL)
                                selectedTabIndex = uriIndex;
                            }
                            else
                            {
                                // No tab in URI; fall back to stored tab
                                selectedTabIndex = (savedIndex >= 0 && savedIndex < TotalTabCount) ? savedIndex : 0;
                            }
                        }
                    }
                    catch
                    {
                        // ignore errors while probing session storage
                    }

                    // The LoginUserName entry is read into localtimezone and then copied to
                    // UserName.
                    var localtimezone = await sessionStorage.GetItemAsync<string>("LoginUserName");
                    UserName = localtimezone;
                    // State changed in OnAfterRenderAsync doesn't re-render on its own, so this
                    // call is what makes the unauthorized notice, role tabs and user name appear.
                    StateHasChanged();
                }
                else
                {
                    UserName = await sessionStorage.GetItemAsync<string>("LoginUserName");
                }
            }
            catch (Exception ex)
            {
                log.LogError($"Page:MainLayout; Method:OnAfterRenderAsync;Error:{ex.Message}");
            }
        }
       
        /// <summary>
        /// This is an async void event handler, so nothing awaits it; every failure must be caught
        /// inside or it would escape the event. The target index is chosen in order: URL segment,
        /// then saved index (bounded by TotalTabCount), then 0. For example, moving to "Login" with
        /// saved 3 selects 3.
        /// </summary>
        private async void HandleLocationChanged(object sender, Microsoft.AspNetCore.Components.Routing.LocationChangedEventArgs e)
        {
            try
            {
                // get current relative path (no leading slash) e.g. "Queues" or "Queues/5040"
                string currentRelative = _navigationManager.ToBaseRelativePath(e.Location).ToLower();

                int? savedIndex = null;
                try
                {
                    // Session read failures are ignored, so the handler falls back to index 0 when
                    // storage can't be reached.
                    bool hasSaved = await sessionStorage.ContainKeyAsync("ActiveTabIndex");
                    if (hasSaved)
                    {
                        savedIndex = await sessionStorage.GetItemAsync<int>("ActiveTabIndex");
                    }
                }
                catch { }

                int idx = GetTabIndexFromUri(currentRelative);
                int targetIndex;
                if (idx >= 0)
                {
                    targetIndex = idx;
                }
                else if (savedIndex.HasValue)
                {
                    targetIndex = (savedIndex.Value >= 0 && savedIndex.Value < TotalTabCount) ? savedIndex.Value : 0;
                }
                else
                {
                    targetIndex = 0;
                }

                // It re-renders only when the index actually changes, so navigation started by a
                // tab click that already set the index causes no extra render.
                if (selectedTabIndex != targetIndex)
                {
                    selectedTabIndex = targetIndex;
                    // InvokeAsync runs the re-render on the component's dispatcher, which is
                    // required because LocationChanged is raised by the navigation manager rather
                    // than by this component.
                    await InvokeAsync(StateHasChanged);
                }
            }
            catch (Exception ex)
            {
                _log.Error("HandleLocationChanged error: " + ex.Message);
            }
        }
        /// <summary>
        /// Runs before the first render. It picks the starting tab from the URL or the saved index,
        /// resolves the client logo path and sets the default culture. The session read comes
        /// first, so if it throws, the logo and culture steps are skipped for this call.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                //  get current relative path 
                string currentRelative = _navigationManager.ToBaseRelativePath(_navigationManager.Uri).ToLower();

                int sessionIndex;

                // The key is read without probing first, so the interop error during prerendering
                // surfaces here and is handled by the filtered catch below.
                sessionIndex = await sessionStorage.GetItemAsync<int>("ActiveTabIndex");

                // Now read current page URI to determine what view is requested
                int uriIndex;
                uriIndex = GetTabIndexFromUri(currentRelative);

                // The URL segment takes precedence; the session value is used only when the path
                // names no tab, and it is bounded the same way as elsewhere.
                if (uriIndex >= 0)
                {
                    selectedTabIndex = uriIndex;
                }
                else
                {
                    selectedTabIndex = (sessionIndex >= 0 && sessionIndex < TotalTabCount) ? sessionIndex : 0;
                }

                // The logo file is checked on disk under FileLocationPath/Logo/<ClintLogo>. If
                // found, the path stored is a web-relative one under a fixed image folder;
                // otherwise a fixed fallback image is used.
                var b_logo = System.IO.Path.Combine(_mySettings.FileLocationPath, "Logo", _mySettings.ClintLogo).Safe();
                if (File.Exists(b_logo))
                {
                    Clientlogo = System.IO.Path.Combine("LanvoLixImageFiles", "Logo", _mySettings.ClintLogo).Safe();
                }
                else
                {
                    Clientlogo = System.IO.Path.Combine("Images", "LanvoLix.png").Safe();

                }

                // The culture name comes from settings; an unknown name throws
                // CultureNotFoundException, which falls to the general catch and leaves the
                // default culture unchanged.
                var culture = new System.Globalization.CultureInfo(_mySettings.Culture);
                // These defaults affect threads whose culture hasn't been set explicitly, not only
                // this component.
                System.Globalization.CultureInfo.DefaultThreadCurrentCulture = culture;
                System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = culture;

                // The re-render is queued without awaiting, so OnInitializedAsync finishes without
                // waiting for it.
                _ = InvokeAsync(StateHasChanged);
            }
            catch (InvalidOperationException ex) when (ex.Message.Contains("JavaScript interop calls cannot be issued at this time"))
            {
                // expected - do not log as error
            }
            catch (Exception ex)
            {
                _log.Error("Page: MainLayout; Method: OnInitializedAsync; Error: " + ex.Message);
            }
        }
        /// <summary>
        /// The order matters: the logout flag and the null role entry are written to session first,
        /// then the authentication provider is notified, then a forced reload discards all
        /// in-memory component state.
        /// </summary>
        public async Task Logout()
        {
            // Clear login state from session
            await sessionStorage.SetItemAsync("IsLoggedOut", "true");
            await sessionStorage.SetItemAsync<Role_Preferences>("Role_Preferences", null);

            // Force AuthenticationStateProvider to re-render so AuthorizeRouteView shows Login
            var authStateProvider = (_BRIVOLIA_Competitive_Wallboard.Authentication.CustomAuthenticationStateProvider)AuthStateProvider;
            await authStateProvider.UpdateAuthenticationState(null); // Pass null to notify logout

            // Redirect to login page and bypass cache
            _navigationManager.NavigateTo("/Login", true);
        }



    }
}
#pragma warning restore 1591

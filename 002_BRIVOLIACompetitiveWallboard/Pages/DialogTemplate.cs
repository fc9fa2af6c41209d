/*
 * Renders the body of a MudBlazor dialog: a dense app bar with an icon, a title and a close icon,
 * then a titled text block and a row of action buttons. Callers set the header, content and button
 * parameters. The cascading dialog instance supplies the close-button option, which OnInitialized
 * reads, and the Close and Cancel calls that the buttons invoke. OnInitialized runs before the
 * first render, so ShowCloseButton is already set when BuildRenderTree checks it. Submit ends the
 * dialog with an Ok(true) result, while the header close icon and the optional Cancel button both
 * cancel it.
 */
#pragma warning disable 1591

namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.JSInterop;
    using System;
    using MudBlazor;
 
    public class DialogTemplate : ComponentBase
    {
      /// <summary>
      /// Builds the tree by hand with fixed sequence numbers. The renderer compares these numbers
      /// between renders, so each call site must keep its own constant number, and any new element
      /// needs a fresh number rather than a reused one.
      /// </summary>
      protected override void BuildRenderTree(RenderTreeBuilder builder)
      {
        builder.OpenComponent<MudAppBar>(0);
        builder.AddComponentParameter(1, "Dense", true);
        builder.AddComponentParameter(2, "DisableGutters", true);
        builder.AddComponentParameter(3, "Elevation", 0);
        // HeaderColor defaults to Primary, so the bar keeps the theme's primary color unless the
        // caller overrides it.
        builder.AddComponentParameter(4, "Color", HeaderColor);
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(bar =>
        {
          bar.OpenElement(6, "span");
          bar.AddAttribute(7, "style", "padding: 3px 10px 0 10px");
          bar.OpenComponent<MudIcon>(8);
          bar.AddComponentParameter(9, "Icon", HeaderIcon);
          bar.AddComponentParameter(10, "Size", Size.Medium);
          bar.AddComponentParameter(11, "Color", MudBlazor.Color.Inherit);
          bar.CloseComponent();
          bar.CloseElement();
          bar.AddMarkupContent(12, "\r\n    ");
          bar.OpenComponent<MudText>(13);
          bar.AddComponentParameter(14, "Typo", Typo.h6);
          bar.AddComponentParameter(15, "ChildContent", (RenderFragment)(title => title.AddContent(16, HeaderText)));
          bar.CloseComponent();
          bar.AddMarkupContent(17, "\r\n    ");
          bar.OpenComponent<MudSpacer>(18);
          bar.CloseComponent();
          bar.AddMarkupContent(19, "\r\n    ");
          // This header close icon is always rendered, whatever ShowCloseButton is. It cancels the
          // dialog in the same way as the optional Cancel button below.
          bar.OpenComponent<MudIconButton>(20);
          bar.AddComponentParameter(21, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 6.41L17.59 5 12 10.59 6.41 5 5 6.41 10.59 12 5 17.59 6.41 19 12 13.41 17.59 19 19 17.59 13.41 12z\"/>");
          bar.AddComponentParameter(22, "aria-label", "Close");
          bar.AddComponentParameter(23, "Size", Size.Medium);
          bar.AddComponentParameter(24, "Color", MudBlazor.Color.Inherit);
          bar.AddComponentParameter(25, "Title", "Close");
          bar.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
          bar.CloseComponent();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(27, "\r\n");
        builder.OpenComponent<MudMainContent>(28);
        builder.AddComponentParameter(29, "ChildContent", (RenderFragment)(main =>
        {
          main.OpenComponent<MudContainer>(30);
          main.AddComponentParameter(31, "Style", "padding:20px");
          main.AddComponentParameter(32, "ChildContent", (RenderFragment)(container =>
          {
            container.OpenComponent<MudStack>(33);
            container.AddComponentParameter(34, "ChildContent", (RenderFragment)(stack =>
            {
              stack.OpenComponent<MudText>(35);
              stack.AddComponentParameter(36, "Typo", Typo.h5);
              stack.AddComponentParameter(37, "ChildContent", (RenderFragment)(text => text.AddContent(38, ContentTitle)));
              stack.CloseComponent();
              stack.AddMarkupContent(39, "\r\n            ");
              stack.OpenComponent<MudText>(40);
              stack.AddComponentParameter(41, "Typo", Typo.body1);
              // Wrapping ContentText in MarkupString makes the renderer insert it as raw HTML
              // rather than escaped text. This lets callers pass formatted content such as line
              // breaks or emphasis.
              stack.AddComponentParameter(42, "ChildContent", (RenderFragment)(text => text.AddContent(43, new MarkupString(ContentText))));
              stack.CloseComponent();
              stack.AddMarkupContent(44, "\r\n            <br>");
            }));
            container.CloseComponent();
            container.AddMarkupContent(45, "\r\n        ");
            container.OpenElement(46, "div");
            container.AddAttribute(47, "style", "float:right; padding-bottom:20px;");
            // The button's frames sit inside this branch with their own sequence numbers, so
            // toggling the option only adds or removes this subtree when the renderer compares
            // renders.
            if (ShowCloseButton)
            {
              container.OpenComponent<MudButton>(48);
              container.AddComponentParameter(49, "Variant", Variant.Filled);
              container.AddComponentParameter(50, "StartIcon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\" opacity=\".87\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.530 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8zm3.59-13L12 10.59 8.41 7 7 8.41 10.59 12 7 15.59 8.41 17 12 13.41 15.59 17 17 15.59 13.41 12 17 8.41z\"/>".Replace("17.530", "17.53"));
              container.AddComponentParameter(51, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
              container.AddComponentParameter(52, "Color", MudBlazor.Color.Default);
              container.AddComponentParameter(53, "ChildContent", (RenderFragment)(label => label.AddContent(54, "Cancel")));
              container.CloseComponent();
            }
            container.AddMarkupContent(55, "            &nbsp;\r\n            ");
            // The main action button is always rendered. Its icon, color and label come from
            // parameters and default to a Primary button labelled OK.
            container.OpenComponent<MudButton>(56);
            container.AddComponentParameter(57, "Variant", Variant.Filled);
            container.AddComponentParameter(58, "StartIcon", ButtonIcon);
            container.AddComponentParameter(59, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            container.AddComponentParameter(60, "Color", ButtonColor);
            container.AddComponentParameter(61, "ChildContent", (RenderFragment)(label => label.AddContent(62, ButtonText)));
            container.CloseComponent();
            container.CloseElement();
          }));
          main.CloseComponent();
        }));
        builder.CloseComponent();
      }

      /// <summary>
      /// This is private and not a parameter because it is derived once from the dialog options
      /// rather than set by callers.
      /// </summary>
      private bool ShowCloseButton { get; set; }

      /// <summary>
      /// Supplied by the enclosing MudBlazor dialog. Outside a dialog no value cascades in, and
      /// OnInitialized, Submit and Cancel all dereference it.
      /// </summary>
      [CascadingParameter] MudDialogInstance MudDialog { get; set; }

      [Parameter]
      public string? HeaderText { get; set; }

      [Parameter]
      public MudBlazor.Color HeaderColor { get; set; } = MudBlazor.Color.Primary;

      [Parameter]
      public string HeaderIcon { get; set; } = @"<g><rect fill=""none"" height=""24"" width=""24""/></g><g><path d=""M12,2C6.48,2,2,6.48,2,12c0,5.52,4.48,10,10,10s10-4.48,10-10C22,6.48,17.52,2,12,2z M19.46,9.12l-2.78,1.15 c-0.51-1.36-1.58-2.44-2.95-2.94l1.15-2.78C16.98,5.35,18.65,7.02,19.46,9.12z M12,15c-1.66,0-3-1.34-3-3s1.34-3,3-3s3,1.34,3,3 S13.66,15,12,15z M9.13,4.54l1.17,2.78c-1.38,0.5-2.47,1.59-2.98,2.97L4.54,9.13C5.35,7.02,7.02,5.35,9.13,4.54z M4.54,14.87 l2.78-1.15c0.51,1.38,1.59,2.46,2.97,2.96l-1.17,2.78C7.02,18.65,5.35,16.98,4.54,14.87z M14.88,19.46l-1.15-2.78 c1.37-0.51,2.45-1.59,2.95-2.97l2.78,1.17C18.65,16.98,16.98,18.65,14.88,19.46z""/></g>";


      [Parameter]
      public string ButtonText { get; set; } = "OK";

      [Parameter]
      public MudBlazor.Color ButtonColor { get; set; } = MudBlazor.Color.Primary;

      [Parameter]
      public string ButtonIcon { get; set; } = @"<path d=""M0 0h24v24H0z"" fill=""none""/><path d=""M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z""/>";

      [Parameter]
      public string? ContentTitle { get; set; }

      [Parameter]
      public string? ContentText { get; set; }

      /// <summary>
      /// Closing with Ok(true) lets code that awaits the dialog's result tell a confirmation apart
      /// from Cancel, which reports the result as canceled.
      /// </summary>
      void Submit() => MudDialog.Close(DialogResult.Ok(true));
      void Cancel() => MudDialog.Cancel();

      protected override void OnInitialized()
      {
        // CloseButton is nullable in the options, and an unset value counts as false. The Cancel
        // button therefore stays hidden unless the dialog was opened with that option turned on.
        ShowCloseButton = MudDialog.Options.CloseButton ?? false;
      }
    }
}

#pragma warning restore 1591

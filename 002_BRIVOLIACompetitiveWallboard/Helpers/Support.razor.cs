using _BRIVOLIA_Competitive_Wallboard.Settings;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace _BRIVOLIA_Competitive_Wallboard.Helpers;

public class Support : ComponentBase
{
    /// <summary>
    /// The single piece of state driving the popup. It is set by ShowSupportDialog and cleared by
    /// VisibleChanged or the OK button.
    /// </summary>
    private bool SupportPopupVisible = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "img");
        builder.AddAttribute(1, "src", "Images/support.png");
        builder.AddAttribute(2, "style", "width:21px; height:21px; cursor:pointer;color:white;margin-top: 6px;");
        builder.AddAttribute(3, "title", "Support");
        // Because the callback is created with this component as receiver, the component
        // re-renders after the click, so the popup appears at once.
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowSupportDialog));
        builder.CloseElement();

        builder.OpenComponent<DxPopup>(6);
        builder.AddComponentParameter(7, "ShowFooter", true);
        // An outside click closes the popup through VisibleChanged below, without going through
        // the OK button.
        builder.AddComponentParameter(8, "CloseOnOutsideClick", true);
        builder.AddComponentParameter(9, "Width", "450px");
        builder.AddComponentParameter(10, "HeaderText", "Support Resources");
        builder.AddComponentParameter(11, "Visible", SupportPopupVisible);
        // Keeps the local flag in step when the popup hides itself. Without it, the next render
        // would pass Visible = true again.
        builder.AddComponentParameter(12, "VisibleChanged",
            EventCallback.Factory.Create<bool>(this, value => { SupportPopupVisible = value; }));
        builder.AddAttribute(13, "BodyContentTemplate",
            (RenderFragment<IPopupElementInfo>)(_ => RenderBody));
        builder.AddAttribute(35, "FooterContentTemplate",
            (RenderFragment<IPopupElementInfo>)(_ => RenderFooter));
        builder.CloseComponent();
    }

    private void RenderBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(14, "table");
        builder.AddAttribute(15, "width", "100%");
        builder.AddAttribute(16, "style", "background-color:white;");
        builder.AddMarkupContent(17, "<tr style=\"background-color:white;\"><td colspan=\"2\"><h3>BRIVOLIA Competitive Wallboard</h3></td></tr>");

        builder.OpenElement(18, "tr");
        builder.AddAttribute(19, "style", "background-color:white;");
        builder.AddMarkupContent(20, "<td>Version:</td>");
        builder.OpenElement(21, "td");
        builder.AddContent(22, "20.0.23.0");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(24, "<tr style=\"background-color:white;\"><td colspan=\"2\">&nbsp;</td></tr>");
        builder.AddMarkupContent(25, "<tr style=\"background-color:white;\"><td>Support Hours:</td><td>24/7/365</td></tr>");
        builder.AddMarkupContent(26, "<tr style=\"background-color:white;\"><td>Email:</td><td>support@vendor.example</td></tr>");
        builder.AddMarkupContent(27, "<tr style=\"background-color:white;\"><td>Live Chat:</td><td><a href=\"https://www.vendor.example\" target=\"_blank\">www.vendor.example</a></td></tr>");
        builder.AddMarkupContent(28, "<tr style=\"background-color:white;\"><td>Phone:</td><td>+1 555-0100</td></tr>");
        builder.AddMarkupContent(29, "<tr style=\"background-color:white;\"><td colspan=\"2\">&nbsp;</td></tr>");

        builder.OpenElement(30, "tr");
        builder.AddAttribute(31, "style", "background-color:white;");
        builder.OpenElement(32, "td");
        builder.AddAttribute(33, "colspan", "2");
        // Added with AddContent, so the constant is HTML-encoded and shown as plain text.
        builder.AddContent(34, ProjectConstants.CopyRights);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    private void RenderFooter(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DxButton>(36);
        builder.AddComponentParameter(37, "CssClass", "popup-button my-1 ms-2");
        builder.AddComponentParameter(38, "RenderStyle", ButtonRenderStyle.Primary);
        builder.AddComponentParameter(39, "Text", "OK");
        // Clearing the flag inside an EventCallback bound to this component triggers the re-render
        // that hides the popup.
        builder.AddComponentParameter(40, "Click",
            EventCallback.Factory.Create<MouseEventArgs>(this, () => { SupportPopupVisible = false; }));
        builder.CloseComponent();
    }

    /// <summary>
    /// When called from outside an event handler bound to this component, nothing triggers a
    /// render, so the popup stays hidden until the component next renders.
    /// </summary>
    public void ShowSupportDialog()
    {
        SupportPopupVisible = true;
    }
}

using _BRIVOLIA_Competitive_Wallboard.Settings;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;

namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    /// <summary>
    /// The login layout supplies the surrounding markup here instead of the main layout used by
    /// About.
    /// </summary>
    [Layout(typeof(Shared.LoginLayout))]
    [Route("/AboutLogin")]
    public class AboutLogin : ComponentBase
    {
        /// <summary>
        /// Added ten times before the card to push it down the page.
        /// </summary>
        private const string SpacerMarkup = "<div id=\"spacerDiv\">&nbsp;</div>\r\n";

        /// <summary>
        /// This logo markup follows the left-floated title block in the render order, so the two
        /// share one row until the clear div.
        /// </summary>
        private const string LogoMarkup =
            "<div style=\"float:right\"><img src=\"LanvoLixLight.png\"><br>\r\n" +
            "            <div style=\"text-align:center\"><a href=\"http://www.LanvoLix.com\">www.LanvoLix.com</a></div></div>\r\n\r\n        ";

        /// <summary>
        /// The table is 500px inside the 550px card and is centered with auto margins.
        /// </summary>
        private const string ContactMarkup =
            "<table style=\"width:500px; margin: 0 auto;\"><tr><td>LanvoLix, LLC</td>\r\n" +
            "                <td>&nbsp;</td>\r\n" +
            "                <td>Toll Free:</td>\r\n" +
            "                <td>&nbsp;</td>\r\n" +
            "                <td>+1 555-010-0100</td></tr>\r\n" +
            "            <tr><td>100 Example Street,</td>\r\n" +
            "                <td>&nbsp;</td>\r\n" +
            "                <td>Local:</td>\r\n" +
            "                <td>&nbsp;</td>\r\n" +
            "                <td>+1 555-010-0100</td></tr>\r\n" +
            "            <tr><td>Sampletown, Example State 00000</td>\r\n" +
            "                <td>&nbsp;</td>\r\n" +
            "                <td>Email:</td>\r\n" +
            "                <td>&nbsp;</td>\r\n" +
            "                <td>support@lanvolix.com</td></tr></table>\r\n\r\n" +
            "        <br>\r\n        ";

        /// <summary>
        /// Added last, outside the card, so it styles the whole document while this page is shown.
        /// Unlike About, the background color is active and marked !important, and flex-column
        /// elements get a negative top margin.
        /// </summary>
        private const string StyleMarkup =
            "<style type=\"text/css\">\r\n" +
            "    .flex-column {\r\n        margin-top: -5px !important;\r\n    }\r\n" +
            "    .content {\r\n        padding-top: 0.1rem !important;\r\n    }\r\n\r\n" +
            "    .form-group {\r\n        margin-bottom: 0rem !important;\r\n    }\r\n\r\n\r\n" +
            "    .pl-4, .px-4 {\r\n        padding-left: 0.5rem !important;\r\n    }\r\n\r\n" +
            "    html, body {\r\n        font-family: 'Source Sans Pro', 'Helvetica Neue', Helvetica, Arial, sans-serif !important;\r\n        font-size: 14px;\r\n        font-weight: 300;\r\n        color: rgb(88, 102, 110);\r\n        background-color: #F0F3F4 !important;\r\n    }\r\n\r\n" +
            "    ul ul a {\r\n        font-size: 0.9em !important;\r\n        padding-left: 30px !important;\r\n        background: #6d7fcc;\r\n    }\r\n\r\n" +
            "    ul.CTAs {\r\n        padding: 20px;\r\n    }\r\n\r\n" +
            "        ul.CTAs a {\r\n            text-align: center;\r\n            font-size: 0.9em !important;\r\n            display: block;\r\n            border-radius: 5px;\r\n            margin-bottom: 5px;\r\n        }\r\n\r\n" +
            "    a.download {\r\n        background: #fff;\r\n        color: #7386D5;\r\n    }\r\n\r\n" +
            "    a.article,\r\n    a.article:hover {\r\n        background: #6d7fcc !important;\r\n        color: #fff !important;\r\n    }\r\n\r\n" +
            "    /* ---------------------------------------------------\r\n                CONTENT STYLE\r\n            ----------------------------------------------------- */\r\n\r\n" +
            "    #content {\r\n        width: 100%;\r\n        padding: 20px;\r\n        min-height: 100vh;\r\n        transition: all 0.3s;\r\n    }\r\n\r\n" +
            "    /* ---------------------------------------------------\r\n                MEDIAQUERIES\r\n            ----------------------------------------------------- */\r\n\r\n\r\n" +
            "    .col-sm-3 {\r\n        max-width: 100% !important;\r\n    }\r\n" +
            "</style>";

        /// <summary>
        /// Set at creation and only read by BuildRenderTree.
        /// </summary>
        public string version = "20.0.23.0";
        /// <summary>
        /// Copied from the settings constant when the instance is created.
        /// </summary>
        public string copyright = ProjectConstants.CopyRights;

        /// <summary>
        /// The loop takes sequence numbers 0 to 9, so the element frames start at 10 and increase
        /// in order. Keeping them distinct lets the renderer diff one render against the next.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            for (int spacer = 0; spacer < 10; spacer++)
            {
                builder.AddMarkupContent(spacer, SpacerMarkup);
            }

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "card");
            builder.AddAttribute(12, "style", "width:550px; margin: 0 auto;");

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "card-body");

            // The float-left container is closed right after the nested version div.
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "style", "float:left");
            builder.AddMarkupContent(17, "<h5 style=\"color:goldenrod\">BRIVOLIA Competitive Wallboard</h5>\r\n            ");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "style", "text-align:center");
            builder.AddContent(20, "Version: ");
            builder.AddContent(21, version);
            // The first call ends the version div (18), and the second ends the left float (15).
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(22, "\r\n        ");
            builder.AddMarkupContent(23, LogoMarkup);
            // Clearing both floats starts the contact table on a new line below them.
            builder.AddMarkupContent(24, "<div style=\"clear:both\">&nbsp;</div>\r\n\r\n        ");
            builder.AddMarkupContent(25, ContactMarkup);

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "style", "text-align:center");
            // Encoded as text, not parsed as markup.
            builder.AddContent(28, copyright);
            builder.CloseElement();

            // These calls close card-body (13), then the card (10), before the trailing newline
            // and style block.
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(29, "\r\n");
            builder.AddMarkupContent(30, StyleMarkup);
        }
    }
}

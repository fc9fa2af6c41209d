/*
 * Renders a fixed page, inside the main layout at /Unauthorized, telling the user they are not
 * authorized and should contact their manager. The page has no logic. It emits an alert box and a
 * style block that centres the alert horizontally and vertically within a bounded area.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using _BRIVOLIA_Competitive_Wallboard.Shared;
using Microsoft.AspNetCore;

namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    [Layout(typeof(MainLayout))]
    [Route("/Unauthorized")]
    public class Unauthorized : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div class=\"unauth-container\"><div class=\"alert alert-danger unauth-alert\" role=\"alert\">\r\n        User not authorized.<br>\r\n        Please contact your manager for access.\r\n    </div></div>\r\n");
            // Later rules for the same two classes override the earlier ones in CSS order. The
            // container's minimum height therefore ends at 30vh, and its padding and the alert's
            // padding come from the second pair of rules.
            builder.AddMarkupContent(1, "<style>\r\n    /* Center unauthorized alert horizontally and vertically */\r\n    .unauth-container {\r\n        display: flex;\r\n        justify-content: center; /* horizontal center */\r\n        align-items: center; /* vertical center */\r\n        width: 100%;\r\n        min-height: 40vh; /* adjust to control vertical centering area */\r\n        padding: 1rem;\r\n        box-sizing: border-box;\r\n    }\r\n\r\n    .unauth-alert {\r\n        max-width: 640px; /* prevent spanning the whole width on large screens */\r\n        width: 100%;\r\n        margin: 0; /* remove default alert margins so centering is exact */\r\n        text-align: center; /* center the text */\r\n        padding: .75rem 1.25rem;\r\n    }\r\n\r\n\r\n    .unauth-container {\r\n        min-height: 30vh;\r\n        padding: .5rem;\r\n    }\r\n\r\n    .unauth-alert {\r\n        padding: .65rem .9rem;\r\n        font-size: 0.95rem;\r\n    }\r\n    </style>");
        }
    }
}

/*
 * Shows a six-item accordion to users in the Manager role. Several sections can be open at once,
 * and each opens or closes on a header click with a slide animation. The items come from a fixed
 * list that pairs a name with an index, and the index only decides that the first item starts
 * expanded. Only the Contacts item renders body text; the others render an empty padded block.
 */
#pragma warning disable 1591

namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    using System.Collections.Generic;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Routing;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.AspNetCore.Http;
    using Microsoft.JSInterop;
    using DevExpress.Blazor;
    using _BRIVOLIA_Competitive_Wallboard;
    using _BRIVOLIA_Competitive_Wallboard.Data;
    using _BRIVOLIA_Competitive_Wallboard.Shared;
    using _BRIVOLIA_Competitive_Wallboard.Models;
    using _BRIVOLIA_Competitive_Wallboard.Services;
    using Microsoft.AspNetCore.Authorization;
    using _BRIVOLIA_Competitive_Wallboard.Settings;
    /// <summary>
    /// Only authenticated users in the Manager role may open this route.
    /// </summary>
    [Authorize(Roles = "Manager")]
    [Layout(typeof(MainLayout))]
    [Route("/TestExpand")]
    public class TestExpand : ComponentBase
    {
        [Inject] private WallboardServiceLibrary _relayService { get; set; } = default!;
        [Inject] private IDataAccess _dataAccess { get; set; } = default!;
        [Inject] private IUserSettings _mySettings { get; set; } = default!;

        [Inject] private IJSRuntime JsRuntime { get; set; } = default!;
        AccordionExpandMode ExpandMode { get; set; } = AccordionExpandMode.Multiple;
        AccordionExpandCollapseAction ExpandCollapseAction { get; set; } = AccordionExpandCollapseAction.HeaderClick;

        /// <summary>
        /// Fixed accordion content: each tuple pairs an item name with a 1-based index that picks
        /// the item expanded at start.
        /// </summary>
        IEnumerable<(Expand Model, int CollapseIndex)> Items = new List<(Expand Model, int CollapseIndex)>()
        {
            (new Expand() {  Name = "Contacts"}, 1),
            (new Expand() {  Name = "Audio"}, 2),
            (new Expand() {  Name = "Email"}, 3),
            (new Expand() {  Name = "SMS"}, 4),
            (new Expand() {  Name = "Setup"}, 5),
            (new Expand() {  Name = "Run"}, 6)
        };

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "cw-480 demo-preventsel");
            builder.OpenComponent<DxAccordion>(2);
            builder.AddComponentParameter(3, "ExpandMode", ExpandMode);
            builder.AddComponentParameter(4, "ExpandCollapseAction", ExpandCollapseAction);
            builder.AddComponentParameter(5, "AnimationType", LayoutAnimationType.Slide);
            // Items is passed as a render fragment. The loop reuses sequence numbers 7 to 14 for
            // every item, which Blazor accepts for frames emitted in a loop.
            builder.AddAttribute(6, "Items", (RenderFragment)(itemsBuilder =>
            {
                foreach (var item in Items)
                {
                    Expand accordionData = item.Model;
                    itemsBuilder.OpenComponent<DxAccordionItem>(7);
                    itemsBuilder.AddComponentParameter(8, "Text", accordionData.Name ?? "");
                    // Only the item with index 1, Contacts, starts open; Audio, for example, has
                    // index 2, so it starts closed.
                    itemsBuilder.AddComponentParameter(9, "Expanded", item.CollapseIndex == 1);
                    itemsBuilder.AddComponentParameter(10, "expanded-state", "true");
                    // The content template captures accordionData from this iteration, so each
                    // item's body checks its own name.
                    itemsBuilder.AddAttribute(11, "ContentTemplate", (RenderFragment<IAccordionItemInfo>)(context => contentBuilder =>
                    {
                        contentBuilder.OpenElement(12, "div");
                        contentBuilder.AddAttribute(13, "class", "py-3 px-3");
                        if (accordionData.Name == "Contacts")
                        {
                            contentBuilder.AddMarkupContent(14, "<lable>\r\n\r\n                                Hi\r\n                            </lable>");
                        }
                        contentBuilder.CloseElement();
                    }));
                    itemsBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Minimal model holding an item's display name; the Text parameter above falls back to an
        /// empty string if Name is null.
        /// </summary>
        public class Expand
        {
            public string Name { get; set; } = null!;
        }
    }
}

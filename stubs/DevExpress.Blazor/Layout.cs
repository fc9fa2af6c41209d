// Stand-in for DevExpress.Blazor (not served here): plain HTML rendering of the layout components
// (button, toolbar, popup, accordion, tabs, form layout, loading panel).
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DevExpress.Blazor
{
    /// <summary>Context of DxButton's templated ChildContent.</summary>
    public class ButtonContentContext
    {
        public string Text { get; init; }
        public string IconCssClass { get; init; }
    }

    /// <summary>A &lt;button&gt;, or an &lt;a&gt; when NavigateUrl is set.</summary>
    public class DxButton : DxComponentBase
    {
        [Parameter] public string Text { get; set; }
        [Parameter] public string IconCssClass { get; set; }
        [Parameter] public ButtonRenderStyle RenderStyle { get; set; } = ButtonRenderStyle.Primary;
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public string NavigateUrl { get; set; }
        [Parameter] public string Target { get; set; }
        [Parameter] public bool SubmitFormOnClick { get; set; }
        [Parameter] public string Title { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> Click { get; set; }
        [Parameter] public RenderFragment<ButtonContentContext> ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            bool link = !string.IsNullOrEmpty(NavigateUrl);
            builder.OpenElement(0, link ? "a" : "button");
            AddRootAttributes(builder, "dxbl-btn btn btn-" + RenderStyle.ToString().ToLowerInvariant());
            if (link)
            {
                builder.AddAttribute(4, "href", NavigateUrl);
                if (!string.IsNullOrEmpty(Target)) builder.AddAttribute(5, "target", Target);
            }
            else
            {
                builder.AddAttribute(6, "type", SubmitFormOnClick ? "submit" : "button");
                builder.AddAttribute(7, "disabled", !Enabled);
            }
            if (!string.IsNullOrEmpty(Title)) builder.AddAttribute(8, "title", Title);
            if (Enabled) builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
            if (ChildContent != null)
            {
                builder.AddContent(10, ChildContent(new ButtonContentContext { Text = Text, IconCssClass = IconCssClass }));
            }
            else
            {
                if (!string.IsNullOrEmpty(IconCssClass))
                {
                    builder.OpenElement(11, "span");
                    builder.AddAttribute(12, "class", "dxbl-image " + IconCssClass);
                    builder.CloseElement();
                }
                if (!string.IsNullOrEmpty(Text))
                {
                    builder.OpenElement(13, "span");
                    builder.AddAttribute(14, "class", "dxbl-btn-caption");
                    builder.AddContent(15, Text);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
        }

        private Task OnClick(MouseEventArgs e) => Click.InvokeAsync(e);
    }

    /// <summary>A flex row of toolbar items; right-aligned items are pushed to the end.</summary>
    public class DxToolbar : DxComponentBase
    {
        [Parameter] public RenderFragment Items { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }
        /// <summary>
        /// ItemRenderStyleMode is accepted but never read in this stub, so every DxToolbarItem
        /// without a Template renders as a btn-light button, unlike DevExpress, where this mode
        /// sets how the toolbar's items are styled.
        /// </summary>
        [Parameter] public ToolbarRenderStyleMode ItemRenderStyleMode { get; set; }
        [Parameter] public string Title { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            AddRootAttributes(builder, "dxbl-toolbar", "display:flex; flex-wrap:wrap; align-items:center; gap:4px");
            builder.AddAttribute(4, "role", "toolbar");
            if (!string.IsNullOrEmpty(Title))
            {
                builder.OpenElement(5, "span");
                builder.AddAttribute(6, "class", "dxbl-toolbar-title");
                builder.AddContent(7, Title);
                builder.CloseElement();
            }
            builder.AddContent(8, Items);
            builder.AddContent(9, ChildContent);
            // The spacer sits between the left items (order 0) and the right items (order 2).
            builder.OpenElement(10, "span");
            builder.AddAttribute(11, "class", "dxbl-toolbar-spacer");
            builder.AddAttribute(12, "style", "order:1; flex:1 1 auto");
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    public interface IToolbarItemInfo
    {
        string Name { get; }
        string Text { get; }
        string IconCssClass { get; }
        bool Enabled { get; }
    }

    public class DxToolbarItem : DxComponentBase, IToolbarItemInfo
    {
        [Parameter] public string Name { get; set; }
        [Parameter] public string Text { get; set; }
        [Parameter] public string IconCssClass { get; set; }
        [Parameter] public string Tooltip { get; set; }
        [Parameter] public ToolbarItemAlignment Alignment { get; set; }
        [Parameter] public bool BeginGroup { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public string NavigateUrl { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> Click { get; set; }
        [Parameter] public RenderFragment<IToolbarItemInfo> Template { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!Visible) return;
            builder.OpenElement(0, "div");
            AddRootAttributes(builder, "dxbl-toolbar-item" + (BeginGroup ? " dxbl-toolbar-group-start" : ""),
                Alignment == ToolbarItemAlignment.Right ? "order:2" : "order:0");
            if (!string.IsNullOrEmpty(Tooltip)) builder.AddAttribute(4, "title", Tooltip);
            if (Template != null)
            {
                if (Click.HasDelegate && Enabled)
                {
                    builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
                }
                builder.AddContent(6, Template(this));
            }
            else
            {
                bool link = !string.IsNullOrEmpty(NavigateUrl);
                builder.OpenElement(7, link ? "a" : "button");
                builder.AddAttribute(8, "class", "dxbl-btn btn btn-light");
                if (link) builder.AddAttribute(9, "href", NavigateUrl);
                else builder.AddAttribute(10, "type", "button");
                builder.AddAttribute(11, "disabled", !Enabled);
                builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
                if (!string.IsNullOrEmpty(IconCssClass))
                {
                    builder.OpenElement(13, "span");
                    builder.AddAttribute(14, "class", "dxbl-image " + IconCssClass);
                    builder.CloseElement();
                }
                if (!string.IsNullOrEmpty(Text))
                {
                    builder.OpenElement(15, "span");
                    builder.AddAttribute(16, "class", "dxbl-btn-caption");
                    builder.AddContent(17, Text);
                    builder.CloseElement();
                }
                builder.AddContent(18, ChildContent);
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        private Task OnClick(MouseEventArgs e) => Click.InvokeAsync(e);
    }

    public interface IPopupElementInfo
    {
        /// <summary>Closes the popup that rendered this element.</summary>
        EventCallback CloseCallback { get; }
    }

    /// <summary>A modal dialog rendered only while Visible.</summary>
    public class DxPopup : DxComponentBase, IPopupElementInfo
    {
        private bool _visible;

        [Parameter] public bool Visible { get; set; }
        [Parameter] public EventCallback<bool> VisibleChanged { get; set; }
        [Parameter] public string HeaderText { get; set; }
        [Parameter] public string BodyText { get; set; }
        [Parameter] public RenderFragment<IPopupElementInfo> HeaderTemplate { get; set; }
        [Parameter] public RenderFragment<IPopupElementInfo> BodyContentTemplate { get; set; }
        [Parameter] public RenderFragment<IPopupElementInfo> FooterContentTemplate { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }
        [Parameter] public bool ShowFooter { get; set; }
        [Parameter] public bool ShowCloseButton { get; set; } = true;
        [Parameter] public bool CloseOnEscape { get; set; } = true;
        [Parameter] public bool CloseOnOutsideClick { get; set; } = true;
        [Parameter] public string Width { get; set; }
        [Parameter] public string Height { get; set; }
        [Parameter] public string MaxWidth { get; set; }
        [Parameter] public string HeaderCssClass { get; set; }
        [Parameter] public string BodyCssClass { get; set; }
        [Parameter] public string FooterCssClass { get; set; }
        [Parameter] public string Id { get; set; }
        [Parameter] public EventCallback<PopupClosedEventArgs> Closed { get; set; }
        [Parameter] public EventCallback Shown { get; set; }

        public EventCallback CloseCallback => EventCallback.Factory.Create(this, CloseAsync);

        protected override void OnParametersSet() => _visible = Visible;

        public Task ShowAsync() => SetVisibleAsync(true);
        public Task CloseAsync() => SetVisibleAsync(false);

        private async Task SetVisibleAsync(bool value)
        {
            if (_visible == value) return;
            _visible = value;
            await VisibleChanged.InvokeAsync(value);
            if (!value) await Closed.InvokeAsync(new PopupClosedEventArgs());
            else await Shown.InvokeAsync();
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!_visible) return;
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dxbl-modal-back");
            builder.AddAttribute(2, "style", "position:fixed; inset:0; background:rgba(0,0,0,.3); z-index:1050; display:flex; align-items:center; justify-content:center");
            if (CloseOnOutsideClick) builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));

            builder.OpenElement(4, "div");
            AddRootAttributes(builder, "dxbl-popup", Join("; ", "background:#fff; border-radius:4px; max-width:95vw; max-height:95vh; overflow:auto",
                "width:" + (string.IsNullOrEmpty(Width) ? "500px" : Width),
                string.IsNullOrEmpty(Height) ? null : "height:" + Height,
                string.IsNullOrEmpty(MaxWidth) ? null : "max-width:" + MaxWidth));
            if (!string.IsNullOrEmpty(Id)) builder.AddAttribute(8, "id", Id);
            builder.AddAttribute(9, "role", "dialog");
            builder.AddAttribute(10, "tabindex", "-1");
            builder.AddEventStopPropagationAttribute(11, "onclick", true);
            if (CloseOnEscape) builder.AddAttribute(12, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));

            if (HeaderTemplate != null || !string.IsNullOrEmpty(HeaderText) || ShowCloseButton)
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", Join(" ", "dxbl-popup-header", HeaderCssClass));
                builder.AddAttribute(15, "style", "display:flex; align-items:center; padding:8px 12px");
                if (HeaderTemplate != null)
                {
                    builder.OpenElement(16, "div");
                    builder.AddAttribute(17, "style", "flex:1 1 auto");
                    builder.AddContent(18, HeaderTemplate(this));
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(19, "span");
                    builder.AddAttribute(20, "class", "dxbl-popup-header-text");
                    builder.AddAttribute(21, "style", "flex:1 1 auto; font-weight:bold");
                    builder.AddContent(22, HeaderText);
                    builder.CloseElement();
                }
                if (ShowCloseButton && HeaderTemplate == null)
                {
                    builder.OpenElement(23, "button");
                    builder.AddAttribute(24, "type", "button");
                    builder.AddAttribute(25, "class", "dxbl-popup-close btn-close");
                    builder.AddAttribute(26, "aria-label", "Close");
                    builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
                    builder.AddContent(28, "\u00d7");
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", Join(" ", "dxbl-popup-body", BodyCssClass));
            builder.AddAttribute(31, "style", "padding:8px 12px");
            if (BodyContentTemplate != null) builder.AddContent(32, BodyContentTemplate(this));
            else if (ChildContent != null) builder.AddContent(33, ChildContent);
            else builder.AddContent(34, BodyText);
            builder.CloseElement();

            if (ShowFooter || FooterContentTemplate != null)
            {
                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", Join(" ", "dxbl-popup-footer", FooterCssClass));
                builder.AddAttribute(37, "style", "padding:8px 12px; display:flex; justify-content:flex-end; gap:6px");
                if (FooterContentTemplate != null) builder.AddContent(38, FooterContentTemplate(this));
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        private Task OnKeyDown(KeyboardEventArgs e) => e.Key == "Escape" ? CloseAsync() : Task.CompletedTask;
    }

    public class PopupClosedEventArgs : EventArgs
    {
    }

    public interface IAccordionItemInfo
    {
        string Text { get; }
        bool Expanded { get; }
        int VisibleIndex { get; }
    }

    /// <summary>A list of collapsible items; clicking an item's header toggles it.</summary>
    public class DxAccordion : DxComponentBase
    {
        private readonly List<DxAccordionItem> _items = new();

        [Parameter] public RenderFragment Items { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }
        [Parameter] public AccordionExpandMode ExpandMode { get; set; } = AccordionExpandMode.Single;
        /// <summary>
        /// ExpandCollapseAction, AnimationType and RootItemExpandButtonDisplayMode are accepted but
        /// ignored in this stub: a header click always toggles the item, content appears and
        /// disappears with no animation, and the expand glyph is always drawn. In DevExpress these
        /// parameters choose what triggers expanding, the expand/collapse animation, and how the
        /// expand button is shown.
        /// </summary>
        [Parameter] public AccordionExpandCollapseAction ExpandCollapseAction { get; set; }
        [Parameter] public LayoutAnimationType AnimationType { get; set; }
        [Parameter] public AccordionExpandButtonDisplayMode RootItemExpandButtonDisplayMode { get; set; }

        internal void Register(DxAccordionItem item)
        {
            if (!_items.Contains(item)) _items.Add(item);
        }

        internal void Unregister(DxAccordionItem item) => _items.Remove(item);
        internal int IndexOf(DxAccordionItem item) => _items.IndexOf(item);

        internal void OnItemExpanded(DxAccordionItem expanded)
        {
            if (ExpandMode == AccordionExpandMode.Multiple) return;
            foreach (var item in _items.Where(i => i != expanded && i.IsExpanded)) item.SetExpanded(false);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            AddRootAttributes(builder, "dxbl-accordion");
            builder.OpenComponent<CascadingValue<DxAccordion>>(4);
            builder.AddComponentParameter(5, "Value", this);
            builder.AddComponentParameter(6, "IsFixed", true);
            builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(b =>
            {
                b.AddContent(0, Items);
                b.AddContent(1, ChildContent);
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    public class DxAccordionItem : DxComponentBase, IAccordionItemInfo, IDisposable
    {
        private bool _expanded;
        private bool? _lastExpandedParameter;

        [CascadingParameter] public DxAccordion Accordion { get; set; }
        [Parameter] public string Text { get; set; }
        [Parameter] public bool Expanded { get; set; }
        [Parameter] public EventCallback<bool> ExpandedChanged { get; set; }
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public RenderFragment<IAccordionItemInfo> HeaderTextTemplate { get; set; }
        [Parameter] public RenderFragment<IAccordionItemInfo> HeaderTemplate { get; set; }
        [Parameter] public RenderFragment<IAccordionItemInfo> ContentTemplate { get; set; }
        [Parameter] public RenderFragment Items { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        internal bool IsExpanded => _expanded;
        bool IAccordionItemInfo.Expanded => _expanded;
        public int VisibleIndex => Accordion?.IndexOf(this) ?? 0;

        protected override void OnInitialized() => Accordion?.Register(this);

        protected override void OnParametersSet()
        {
            if (_lastExpandedParameter != Expanded)
            {
                _lastExpandedParameter = Expanded;
                _expanded = Expanded;
            }
        }

        internal void SetExpanded(bool value)
        {
            _expanded = value;
            _ = ExpandedChanged.InvokeAsync(value);
            StateHasChanged();
        }

        private async Task ToggleAsync()
        {
            if (!Enabled) return;
            _expanded = !_expanded;
            if (_expanded) Accordion?.OnItemExpanded(this);
            await ExpandedChanged.InvokeAsync(_expanded);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!Visible) return;
            builder.OpenElement(0, "div");
            AddRootAttributes(builder, "dxbl-accordion-item" + (_expanded ? " dxbl-expanded" : ""));
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "dxbl-accordion-item-header");
            builder.AddAttribute(6, "role", "button");
            builder.AddAttribute(7, "aria-expanded", _expanded ? "true" : "false");
            builder.AddAttribute(8, "style", "display:flex; align-items:center; cursor:pointer; padding:6px 8px");
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleAsync));
            builder.OpenElement(10, "span");
            builder.AddAttribute(11, "class", "dxbl-accordion-item-text");
            builder.AddAttribute(12, "style", "flex:1 1 auto");
            if (HeaderTemplate != null) builder.AddContent(13, HeaderTemplate(this));
            else if (HeaderTextTemplate != null) builder.AddContent(14, HeaderTextTemplate(this));
            else builder.AddContent(15, Text);
            builder.CloseElement();
            builder.OpenElement(16, "span");
            builder.AddAttribute(17, "class", "dxbl-accordion-item-expand-btn");
            builder.AddContent(18, _expanded ? "\u25b4" : "\u25be");
            builder.CloseElement();
            builder.CloseElement();
            if (_expanded)
            {
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "dxbl-accordion-item-content");
                if (ContentTemplate != null) builder.AddContent(21, ContentTemplate(this));
                builder.AddContent(22, Items);
                builder.AddContent(23, ChildContent);
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        public void Dispose() => Accordion?.Unregister(this);
    }

    public class TabClickEventArgs : EventArgs
    {
        public TabClickEventArgs(int tabIndex, MouseEventArgs mouseEventArgs)
        {
            TabIndex = tabIndex;
            MouseEventArgs = mouseEventArgs;
        }

        public int TabIndex { get; }
        public MouseEventArgs MouseEventArgs { get; }
    }

    /// <summary>A row of tab headers. ActiveTabIndex and SelectedIndex are the same value under two names.</summary>
    public class DxTabs : DxComponentBase
    {
        private readonly List<DxTab> _tabs = new();
        private int _active;

        [Parameter] public int ActiveTabIndex { get; set; }
        [Parameter] public EventCallback<int> ActiveTabIndexChanged { get; set; }
        [Parameter] public int SelectedIndex { get; set; }
        [Parameter] public EventCallback<int> SelectedIndexChanged { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        public override Task SetParametersAsync(ParameterView parameters)
        {
            // Whichever of the two index parameters was given (the later one if both) sets the active tab.
            foreach (var p in parameters)
            {
                if (p.Name.Equals(nameof(ActiveTabIndex), StringComparison.OrdinalIgnoreCase) ||
                    p.Name.Equals(nameof(SelectedIndex), StringComparison.OrdinalIgnoreCase))
                {
                    _active = (int)p.Value;
                }
            }
            return base.SetParametersAsync(parameters);
        }

        internal int ActiveIndex => _active;

        internal void Register(DxTab tab)
        {
            if (!_tabs.Contains(tab)) _tabs.Add(tab);
        }

        internal void Unregister(DxTab tab) => _tabs.Remove(tab);
        internal int IndexOf(DxTab tab) => _tabs.IndexOf(tab);

        internal async Task OnTabClickAsync(DxTab tab, MouseEventArgs e)
        {
            int index = IndexOf(tab);
            var args = new TabClickEventArgs(index, e);
            await tab.Click.InvokeAsync(args);
            if (index != _active)
            {
                _active = index;
                await ActiveTabIndexChanged.InvokeAsync(index);
                await SelectedIndexChanged.InvokeAsync(index);
            }
            foreach (var t in _tabs.ToArray()) t.Refresh();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            AddRootAttributes(builder, "dxbl-tabs");
            builder.OpenElement(4, "ul");
            builder.AddAttribute(5, "class", "nav nav-tabs");
            builder.AddAttribute(6, "role", "tablist");
            builder.OpenComponent<CascadingValue<DxTabs>>(7);
            builder.AddComponentParameter(8, "Value", this);
            builder.AddComponentParameter(9, "IsFixed", true);
            builder.AddComponentParameter(10, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override void OnAfterRender(bool firstRender)
        {
            foreach (var t in _tabs.ToArray()) t.Refresh();
        }
    }

    /// <summary>One tab header; its index is its position among the tabs of its DxTabs (hidden tabs count).</summary>
    public class DxTab : DxComponentBase, IDisposable
    {
        private bool _lastActive;

        [CascadingParameter] public DxTabs Tabs { get; set; }
        [Parameter] public string Text { get; set; }
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public string TabIconCssClass { get; set; }
        [Parameter] public EventCallback<TabClickEventArgs> Click { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void OnInitialized() => Tabs?.Register(this);

        internal void Refresh()
        {
            bool active = Tabs != null && Tabs.ActiveIndex == Tabs.IndexOf(this);
            if (active != _lastActive) StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            bool active = Tabs != null && Tabs.ActiveIndex == Tabs.IndexOf(this);
            _lastActive = active;
            if (!Visible) return;
            builder.OpenElement(0, "li");
            AddRootAttributes(builder, "nav-item dxbl-tab");
            builder.AddAttribute(4, "role", "presentation");
            builder.OpenElement(5, "button");
            builder.AddAttribute(6, "type", "button");
            builder.AddAttribute(7, "role", "tab");
            builder.AddAttribute(8, "class", "nav-link" + (active ? " active" : ""));
            builder.AddAttribute(9, "aria-selected", active ? "true" : "false");
            builder.AddAttribute(10, "disabled", !Enabled);
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => Tabs?.OnTabClickAsync(this, e) ?? Click.InvokeAsync(new TabClickEventArgs(0, e))));
            if (!string.IsNullOrEmpty(TabIconCssClass))
            {
                builder.OpenElement(12, "span");
                builder.AddAttribute(13, "class", TabIconCssClass);
                builder.CloseElement();
            }
            builder.AddContent(14, Text);
            builder.AddContent(15, ChildContent);
            builder.CloseElement();
            builder.CloseElement();
        }

        public void Dispose() => Tabs?.Unregister(this);
    }

    public class DxFormLayout : DxComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            AddRootAttributes(builder, "dxbl-fl row");
            builder.AddContent(4, ChildContent);
            builder.CloseElement();
        }
    }

    /// <summary>A captioned cell of a bootstrap row. ChildContent is templated (markup sets Context= on the item).</summary>
    public class DxFormLayoutItem : DxComponentBase
    {
        [Parameter] public string Caption { get; set; }
        [Parameter] public string CaptionCssClass { get; set; }
        [Parameter] public int ColSpanMd { get; set; }
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public RenderFragment<object> ChildContent { get; set; }
        [Parameter] public RenderFragment<object> Template { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!Visible) return;
            var cols = Join(" ", "col-12", ColSpanMd > 0 ? "col-md-" + ColSpanMd : null);
            builder.OpenElement(0, "div");
            AddRootAttributes(builder, "dxbl-fl-item mb-2 " + cols);
            if (!string.IsNullOrEmpty(Caption))
            {
                builder.OpenElement(4, "label");
                builder.AddAttribute(5, "class", Join(" ", "dxbl-fl-cpt form-label", CaptionCssClass));
                builder.AddContent(6, Caption);
                builder.CloseElement();
            }
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "dxbl-fl-ctrl");
            if (Template != null) builder.AddContent(9, Template(this));
            else if (ChildContent != null) builder.AddContent(10, ChildContent(this));
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    /// <summary>Renders its content and, while Visible, an overlay with the Text.</summary>
    public class DxLoadingPanel : DxComponentBase
    {
        [Parameter] public bool Visible { get; set; }
        [Parameter] public EventCallback<bool> VisibleChanged { get; set; }
        [Parameter] public bool IsContentBlocked { get; set; }
        [Parameter] public bool ApplyBackgroundShading { get; set; }
        /// <summary>
        /// IndicatorAreaVisible is never read in this stub, and the overlay shows only the Text
        /// with no animated indicator, unlike the DevExpress loading panel, which draws a loading
        /// indicator next to the text.
        /// </summary>
        [Parameter] public bool IndicatorAreaVisible { get; set; } = true;
        [Parameter] public string Text { get; set; } = "Loading...";
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            AddRootAttributes(builder, "dxbl-loading-panel", "position:relative");
            builder.AddContent(4, ChildContent);
            if (Visible)
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "dxbl-loading-panel-overlay");
                builder.AddAttribute(7, "style", Join("; ", "position:absolute; inset:0; display:flex; align-items:center; justify-content:center; z-index:1000; min-height:3em",
                    ApplyBackgroundShading ? "background:rgba(255,255,255,.7)" : null,
                    IsContentBlocked ? null : "pointer-events:none"));
                builder.AddAttribute(8, "role", "status");
                builder.OpenElement(9, "span");
                builder.AddAttribute(10, "class", "dxbl-loading-panel-text");
                builder.AddContent(11, Text);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }

    /// <summary>Shows the toasts that IToastNotificationService.ShowToast sends to it.</summary>
    public class DxToastProvider : DxComponentBase, IDisposable
    {
        private readonly List<(int Id, ToastOptions Options)> _toasts = new();
        private int _nextId;
        private ToastNotificationService _service;

        [Inject] private IServiceProvider Services { get; set; }
        [Parameter] public string Name { get; set; }
        [Parameter] public int MaxToastCount { get; set; } = 5;
        /// <summary>
        /// AnimationType is accepted but ignored in this stub, so toasts appear and disappear
        /// without animation, unlike DevExpress, where this parameter picks the animation used to
        /// show and hide toasts.
        /// </summary>
        [Parameter] public ToastAnimationType AnimationType { get; set; }
        [Parameter] public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Right;
        [Parameter] public VerticalEdge VerticalAlignment { get; set; } = VerticalEdge.Bottom;
        [Parameter] public TimeSpan DisplayTime { get; set; } = TimeSpan.FromSeconds(5);
        [Parameter] public string Width { get; set; }

        protected override void OnInitialized()
        {
            _service = Services.GetService(typeof(IToastNotificationService)) as ToastNotificationService;
            _service?.Register(this);
        }

        internal void Show(ToastOptions options)
        {
            int id;
            lock (_toasts)
            {
                id = ++_nextId;
                _toasts.Add((id, options));
                while (MaxToastCount > 0 && _toasts.Count > MaxToastCount) _toasts.RemoveAt(0);
            }
            _ = InvokeStateHasChangedAsync();
            var time = options.DisplayTime ?? DisplayTime;
            if (time > TimeSpan.Zero)
            {
                _ = Task.Delay(time).ContinueWith(_ => Remove(id), TaskScheduler.Default);
            }
        }

        internal void CloseAll()
        {
            lock (_toasts) _toasts.Clear();
            _ = InvokeStateHasChangedAsync();
        }

        private void Remove(int id)
        {
            lock (_toasts) _toasts.RemoveAll(t => t.Id == id);
            _ = InvokeStateHasChangedAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            (int Id, ToastOptions Options)[] toasts;
            lock (_toasts) toasts = _toasts.ToArray();
            builder.OpenElement(0, "div");
            var horizontal = HorizontalAlignment switch
            {
                HorizontalAlignment.Left => "left:12px",
                HorizontalAlignment.Center => "left:50%; transform:translateX(-50%)",
                _ => "right:12px"
            };
            AddRootAttributes(builder, "dxbl-toast-portal", Join("; ", "position:fixed; z-index:1100; display:flex; flex-direction:column; gap:6px",
                horizontal, VerticalAlignment == VerticalEdge.Top ? "top:12px" : "bottom:12px",
                "width:" + (string.IsNullOrEmpty(Width) ? "320px" : Width)));
            foreach (var (id, options) in toasts)
            {
                builder.OpenElement(4, "div");
                builder.SetKey(id);
                builder.AddAttribute(5, "class", "dxbl-toast alert alert-" + options.RenderStyle.ToString().ToLowerInvariant());
                builder.AddAttribute(6, "role", "alert");
                builder.AddAttribute(7, "style", "margin:0; display:flex; gap:6px");
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "style", "flex:1 1 auto");
                if (!string.IsNullOrEmpty(options.Title))
                {
                    builder.OpenElement(10, "strong");
                    builder.AddContent(11, options.Title);
                    builder.CloseElement();
                    builder.OpenElement(12, "br");
                    builder.CloseElement();
                }
                builder.AddContent(13, options.Text);
                builder.CloseElement();
                if (options.ShowCloseButton)
                {
                    builder.OpenElement(14, "button");
                    builder.AddAttribute(15, "type", "button");
                    builder.AddAttribute(16, "class", "btn-close");
                    builder.AddAttribute(17, "aria-label", "Close");
                    builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Remove(id)));
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        public void Dispose() => _service?.Unregister(this);
    }
}

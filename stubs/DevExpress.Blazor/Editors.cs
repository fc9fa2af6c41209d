// Stand-in for DevExpress.Blazor (not served here): plain HTML rendering of the data editors
// (combo box, list box, date/time/spin editors, check box, text box, radio, drop-down box, colour palette).
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DevExpress.Blazor
{
    /// <summary>Receives the DxListEditorColumn children of a list editor.</summary>
    internal interface IListEditorColumnOwner
    {
        void AddColumn(DxListEditorColumn column);
        void RemoveColumn(DxListEditorColumn column);
    }

    /// <summary>A column of a multi-column combo box; used to build the item text.</summary>
    public class DxListEditorColumn : ComponentBase, IDisposable
    {
        [CascadingParameter] internal IListEditorColumnOwner Owner { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public IDictionary<string, object> Attributes { get; set; }
        [Parameter] public string FieldName { get; set; }
        /// <summary>
        /// Caption and Width are never read in this stub, so no column headers or widths appear.
        /// Only FieldName and Visible shape the item text, whereas the DevExpress multi-column
        /// combo box lays the columns out in its drop-down.
        /// </summary>
        [Parameter] public string Caption { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public bool Visible { get; set; } = true;

        protected override void OnInitialized() => Owner?.AddColumn(this);
        public void Dispose() => Owner?.RemoveColumn(this);
    }

    /// <summary>A &lt;select&gt; over Data. Value is the ValueFieldName member of the item, or the item itself.</summary>
    public class DxComboBox<TData, TValue> : DxComponentBase, IListEditorColumnOwner
    {
        private readonly List<DxListEditorColumn> _columns = new();
        private List<TData> _items = new();
        private TValue _value;

        [Parameter] public IEnumerable<TData> Data { get; set; }
        [Parameter] public TValue Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
        /// <summary>Older name of Value.</summary>
        [Parameter] public TValue SelectedDataItem { get; set; }
        /// <summary>Older name of ValueChanged.</summary>
        [Parameter] public EventCallback<TValue> SelectedDataItemChanged { get; set; }
        /// <summary>Raised with the selected data item.</summary>
        [Parameter] public EventCallback<TData> SelectedItemChanged { get; set; }
        [Parameter] public string TextFieldName { get; set; }
        [Parameter] public string ValueFieldName { get; set; }
        [Parameter] public string EditFormat { get; set; }
        [Parameter] public string NullText { get; set; }
        [Parameter] public ListRenderMode ListRenderMode { get; set; }
        /// <summary>
        /// FilteringMode and ListRenderMode on the line above are stored but never read here, so
        /// typing never narrows the list. The DevExpress combo box filters its items as the user
        /// types when a filtering mode is set.
        /// </summary>
        [Parameter] public DataGridFilteringMode FilteringMode { get; set; }
        [Parameter] public string InputId { get; set; }
        [Parameter] public string Id { get; set; }
        [Parameter] public bool ReadOnly { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public RenderFragment Columns { get; set; }

        void IListEditorColumnOwner.AddColumn(DxListEditorColumn column)
        {
            if (!_columns.Contains(column))
            {
                _columns.Add(column);
                _ = InvokeStateHasChangedAsync();
            }
        }

        void IListEditorColumnOwner.RemoveColumn(DxListEditorColumn column) => _columns.Remove(column);

        public override Task SetParametersAsync(ParameterView parameters)
        {
            foreach (var p in parameters)
            {
                if (p.Name.Equals(nameof(Value), StringComparison.OrdinalIgnoreCase) ||
                    p.Name.Equals(nameof(SelectedDataItem), StringComparison.OrdinalIgnoreCase))
                {
                    _value = (TValue)p.Value;
                }
            }
            return base.SetParametersAsync(parameters);
        }

        protected override void OnParametersSet() => _items = Data?.ToList() ?? new List<TData>();

        private TValue ValueOf(TData item)
        {
            if (!string.IsNullOrEmpty(ValueFieldName) && !(item is TValue && !(FieldAccessor.GetValue(item, ValueFieldName) is TValue)))
                return ConvertValue(FieldAccessor.GetValue(item, ValueFieldName));
            return item is TValue v ? v : ConvertValue(item);
        }

        private static TValue ConvertValue(object raw)
        {
            if (raw is TValue v) return v;
            return ValueConverter.TryTo<TValue>(raw, out var converted) ? converted : default;
        }

        internal string TextOf(TData item)
        {
            if (item == null) return string.Empty;
            var visibleColumns = _columns.Where(c => c.Visible && !string.IsNullOrEmpty(c.FieldName)).ToList();
            if (visibleColumns.Count > 0)
            {
                var values = visibleColumns.Select(c => FieldAccessor.GetValue(item, c.FieldName)).ToArray();
                return string.IsNullOrEmpty(EditFormat)
                    ? string.Join(" ", values.Select(v => Convert.ToString(v, CultureInfo.CurrentCulture)))
                    : string.Format(CultureInfo.CurrentCulture, EditFormat, values);
            }
            if (!string.IsNullOrEmpty(TextFieldName)) return Convert.ToString(FieldAccessor.GetValue(item, TextFieldName), CultureInfo.CurrentCulture);
            return Convert.ToString(item, CultureInfo.CurrentCulture);
        }

        private int SelectedIndex()
        {
            var comparer = EqualityComparer<TValue>.Default;
            for (int i = 0; i < _items.Count; i++)
            {
                if (comparer.Equals(ValueOf(_items[i]), _value)) return i;
            }
            return -1;
        }

        private async Task OnChangeAsync(ChangeEventArgs e)
        {
            if (!int.TryParse(Convert.ToString(e.Value, CultureInfo.InvariantCulture), out int index)) return;
            TData item = index >= 0 && index < _items.Count ? _items[index] : default;
            _value = index >= 0 && index < _items.Count ? ValueOf(item) : default;
            await ValueChanged.InvokeAsync(_value);
            await SelectedDataItemChanged.InvokeAsync(_value);
            await SelectedItemChanged.InvokeAsync(item);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            int selected = SelectedIndex();
            // This stub renders a native select element with no text entry. The DevExpress combo
            // box shows an input box with a drop-down item list.
            builder.OpenElement(0, "select");
            AddRootAttributes(builder, "dxbl-combobox form-select");
            if (!string.IsNullOrEmpty(InputId ?? Id)) builder.AddAttribute(4, "id", InputId ?? Id);
            builder.AddAttribute(5, "disabled", !Enabled || ReadOnly);
            builder.AddAttribute(6, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
            if (selected < 0)
            {
                builder.OpenElement(7, "option");
                builder.AddAttribute(8, "value", "-1");
                builder.AddAttribute(9, "selected", true);
                builder.AddContent(10, NullText ?? string.Empty);
                builder.CloseElement();
            }
            builder.OpenRegion(11);
            for (int i = 0; i < _items.Count; i++)
            {
                builder.OpenElement(0, "option");
                builder.AddAttribute(1, "value", i.ToString(CultureInfo.InvariantCulture));
                builder.AddAttribute(2, "selected", i == selected);
                builder.AddContent(3, TextOf(_items[i]));
                builder.CloseElement();
            }
            builder.CloseRegion();
            builder.CloseElement();
            if (Columns != null)
            {
                builder.OpenComponent<CascadingValue<IListEditorColumnOwner>>(12);
                builder.AddComponentParameter(13, "Value", (IListEditorColumnOwner)this);
                builder.AddComponentParameter(14, "IsFixed", true);
                builder.AddComponentParameter(15, "ChildContent", Columns);
                builder.CloseComponent();
            }
        }
    }

    /// <summary>A list of items with check boxes. Multiple selection through Values, single through Value.</summary>
    public class DxListBox<TData, TValue> : DxComponentBase
    {
        private List<TData> _items = new();
        private List<TValue> _values = new();
        private string _search = string.Empty;

        [Parameter] public IEnumerable<TData> Data { get; set; }
        [Parameter] public IEnumerable<TValue> Values { get; set; }
        [Parameter] public EventCallback<IEnumerable<TValue>> ValuesChanged { get; set; }
        [Parameter] public TValue Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        /// <summary>Older form: the selected data items.</summary>
        [Parameter] public IEnumerable<TData> SelectedItems { get; set; }
        [Parameter] public EventCallback<IEnumerable<TData>> SelectedItemsChanged { get; set; }
        [Parameter] public string TextFieldName { get; set; }
        [Parameter] public string ValueFieldName { get; set; }
        [Parameter] public ListBoxSelectionMode SelectionMode { get; set; } = ListBoxSelectionMode.Single;
        [Parameter] public bool ShowCheckboxes { get; set; }
        [Parameter] public bool ShowSearchBox { get; set; }
        [Parameter] public bool ShowSelectAllCheckbox { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public bool ReadOnly { get; set; }
        [Parameter] public string InputId { get; set; }
        [Parameter] public RenderFragment<TData> ItemTemplate { get; set; }

        public override Task SetParametersAsync(ParameterView parameters)
        {
            foreach (var p in parameters)
            {
                if (p.Name.Equals(nameof(Values), StringComparison.OrdinalIgnoreCase))
                    _values = ((IEnumerable<TValue>)p.Value)?.ToList() ?? new List<TValue>();
                else if (p.Name.Equals(nameof(Value), StringComparison.OrdinalIgnoreCase))
                    _values = p.Value == null ? new List<TValue>() : new List<TValue> { (TValue)p.Value };
            }
            return base.SetParametersAsync(parameters);
        }

        protected override void OnParametersSet()
        {
            _items = Data?.ToList() ?? new List<TData>();
            if (SelectedItems != null) _values = SelectedItems.Select(ValueOf).ToList();
        }

        private bool Multiple => SelectionMode == ListBoxSelectionMode.Multiple;

        private TValue ValueOf(TData item)
        {
            object raw = string.IsNullOrEmpty(ValueFieldName) ? item : FieldAccessor.GetValue(item, ValueFieldName);
            if (raw is TValue v) return v;
            if (ValueConverter.TryTo<TValue>(raw, out var converted)) return converted;
            return item is TValue whole ? whole : default; // the values are the data items themselves
        }

        private string TextOf(TData item) => string.IsNullOrEmpty(TextFieldName)
            ? Convert.ToString(item, CultureInfo.CurrentCulture)
            : Convert.ToString(FieldAccessor.GetValue(item, TextFieldName), CultureInfo.CurrentCulture);

        private bool IsSelected(TData item) => _values.Contains(ValueOf(item));

        private IEnumerable<TData> VisibleItems() => string.IsNullOrEmpty(_search)
            ? _items
            : _items.Where(i => (TextOf(i) ?? string.Empty).Contains(_search, StringComparison.CurrentCultureIgnoreCase));

        private Task ToggleAsync(TData item)
        {
            if (!Enabled || ReadOnly) return Task.CompletedTask;
            var value = ValueOf(item);
            if (Multiple)
            {
                if (!_values.Remove(value)) _values.Add(value);
            }
            else
            {
                _values = new List<TValue> { value };
            }
            return NotifyAsync();
        }

        private Task SelectAllAsync(bool all)
        {
            _values = all ? _items.Select(ValueOf).ToList() : new List<TValue>();
            return NotifyAsync();
        }

        private async Task NotifyAsync()
        {
            // Keep the data order in the reported values.
            var ordered = _items.Select(ValueOf).Where(_values.Contains).Distinct().ToList();
            await ValuesChanged.InvokeAsync(ordered);
            await ValueChanged.InvokeAsync(ordered.Count > 0 ? ordered[^1] : default);
            await SelectedItemsChanged.InvokeAsync(_items.Where(IsSelected).ToList());
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            AddRootAttributes(builder, "dxbl-listbox", "overflow-y:auto");
            if (!string.IsNullOrEmpty(InputId)) builder.AddAttribute(4, "id", InputId);
            builder.AddAttribute(5, "role", "listbox");
            if (ShowSearchBox)
            {
                builder.OpenElement(6, "input");
                builder.AddAttribute(7, "type", "search");
                builder.AddAttribute(8, "class", "dxbl-listbox-search form-control");
                builder.AddAttribute(9, "placeholder", "Search");
                builder.AddAttribute(10, "value", _search);
                builder.AddAttribute(11, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => _search = Convert.ToString(e.Value, CultureInfo.CurrentCulture) ?? string.Empty));
                builder.CloseElement();
            }
            if (ShowSelectAllCheckbox && Multiple)
            {
                bool all = _items.Count > 0 && _items.All(IsSelected);
                builder.OpenElement(12, "label");
                builder.AddAttribute(13, "class", "dxbl-listbox-select-all");
                builder.AddAttribute(14, "style", "display:block");
                builder.OpenElement(15, "input");
                builder.AddAttribute(16, "type", "checkbox");
                builder.AddAttribute(17, "checked", all);
                builder.AddAttribute(18, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => SelectAllAsync(!all)));
                builder.CloseElement();
                builder.AddContent(19, " (Select All)");
                builder.CloseElement();
            }
            builder.OpenRegion(20);
            foreach (var item in VisibleItems())
            {
                bool selected = IsSelected(item);
                var current = item;
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "dxbl-listbox-item" + (selected ? " dxbl-active" : ""));
                builder.AddAttribute(2, "role", "option");
                builder.AddAttribute(3, "aria-selected", selected ? "true" : "false");
                builder.AddAttribute(4, "style", "cursor:pointer; display:flex; gap:6px; align-items:center" + (selected && !ShowCheckboxes ? "; background:#dbe9ff" : ""));
                builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleAsync(current)));
                if (ShowCheckboxes)
                {
                    builder.OpenElement(6, "input");
                    builder.AddAttribute(7, "type", "checkbox");
                    builder.AddAttribute(8, "checked", selected);
                    builder.AddAttribute(9, "tabindex", "-1");
                    builder.AddAttribute(10, "style", "pointer-events:none");
                    builder.CloseElement();
                }
                builder.OpenElement(11, "span");
                if (ItemTemplate != null) builder.AddContent(12, ItemTemplate(item));
                else builder.AddContent(13, TextOf(item));
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseRegion();
            builder.CloseElement();
        }
    }

    /// <summary>An &lt;input type="datetime-local"&gt; (or "date" without the time section). T is DateTime, DateTime?, DateOnly or DateTimeOffset.</summary>
    public class DxDateEdit<T> : DxComponentBase
    {
        [Parameter] public T Date { get; set; }
        [Parameter] public EventCallback<T> DateChanged { get; set; }
        [Parameter] public Expression<Func<T>> DateExpression { get; set; }
        [Parameter] public bool TimeSectionVisible { get; set; }
        /// <summary>Older name of TimeSectionVisible.</summary>
        [Parameter] public bool ShowTimeSection { get; set; }
        [Parameter] public string NullText { get; set; }
        [Parameter] public string InputId { get; set; }
        [Parameter] public string Id { get; set; }
        [Parameter] public bool ReadOnly { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;

        private bool WithTime => TimeSectionVisible || ShowTimeSection;

        private string InputValue()
        {
            DateTime? value = Date switch
            {
                DateTime dt => dt,
                DateTimeOffset dto => dto.DateTime,
                DateOnly d => d.ToDateTime(TimeOnly.MinValue),
                _ => null
            };
            if (value == null) return string.Empty;
            return value.Value.ToString(WithTime ? "yyyy-MM-ddTHH:mm:ss" : "yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        private async Task OnChangeAsync(ChangeEventArgs e)
        {
            var text = Convert.ToString(e.Value, CultureInfo.InvariantCulture);
            object result;
            if (string.IsNullOrEmpty(text))
            {
                result = null;
            }
            else
            {
                var dt = DateTime.Parse(text, CultureInfo.InvariantCulture);
                var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                result = type == typeof(DateOnly) ? (object)DateOnly.FromDateTime(dt)
                    : type == typeof(DateTimeOffset) ? (object)new DateTimeOffset(dt)
                    : (object)dt;
            }
            if (result == null && default(T) != null) return; // a non-nullable date cannot be cleared
            Date = (T)result;
            await DateChanged.InvokeAsync(Date);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "input");
            AddRootAttributes(builder, "dxbl-date-edit form-control");
            builder.AddAttribute(4, "type", WithTime ? "datetime-local" : "date");
            if (WithTime) builder.AddAttribute(5, "step", "1");
            if (!string.IsNullOrEmpty(InputId ?? Id)) builder.AddAttribute(6, "id", InputId ?? Id);
            if (!string.IsNullOrEmpty(NullText)) builder.AddAttribute(7, "placeholder", NullText);
            builder.AddAttribute(8, "readonly", ReadOnly);
            builder.AddAttribute(9, "disabled", !Enabled);
            builder.AddAttribute(10, "value", InputValue());
            builder.AddAttribute(11, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
            builder.CloseElement();
        }
    }

    /// <summary>An &lt;input type="time"&gt;. T is TimeSpan, TimeOnly or DateTime (or their nullable forms).</summary>
    public class DxTimeEdit<T> : DxComponentBase
    {
        [Parameter] public T Time { get; set; }
        [Parameter] public EventCallback<T> TimeChanged { get; set; }
        [Parameter] public Expression<Func<T>> TimeExpression { get; set; }
        /// <summary>
        /// DisplayFormat is never read here, so the browser's time input always shows the time
        /// itself. The DevExpress time editor formats its displayed text with this pattern.
        /// </summary>
        [Parameter] public string DisplayFormat { get; set; }
        [Parameter] public string InputId { get; set; }
        [Parameter] public bool ReadOnly { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;

        private string InputValue() => Time switch
        {
            TimeSpan ts => new DateTime(ts.Ticks % TimeSpan.TicksPerDay).ToString("HH:mm", CultureInfo.InvariantCulture),
            TimeOnly t => t.ToString("HH:mm", CultureInfo.InvariantCulture),
            DateTime dt => dt.ToString("HH:mm", CultureInfo.InvariantCulture),
            _ => string.Empty
        };

        private async Task OnChangeAsync(ChangeEventArgs e)
        {
            var text = Convert.ToString(e.Value, CultureInfo.InvariantCulture);
            object result = null;
            if (!string.IsNullOrEmpty(text))
            {
                var time = TimeSpan.Parse(text, CultureInfo.InvariantCulture);
                var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                result = type == typeof(TimeOnly) ? TimeOnly.FromTimeSpan(time)
                    : type == typeof(DateTime) ? (Time is DateTime d ? d.Date : DateTime.Today).Add(time)
                    : time;
            }
            if (result == null && default(T) != null) return;
            Time = (T)result;
            await TimeChanged.InvokeAsync(Time);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "input");
            AddRootAttributes(builder, "dxbl-time-edit form-control");
            builder.AddAttribute(4, "type", "time");
            if (!string.IsNullOrEmpty(InputId)) builder.AddAttribute(5, "id", InputId);
            builder.AddAttribute(6, "readonly", ReadOnly);
            builder.AddAttribute(7, "disabled", !Enabled);
            builder.AddAttribute(8, "value", InputValue());
            builder.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
            builder.CloseElement();
        }
    }

    /// <summary>An &lt;input type="number"&gt;.</summary>
    public class DxSpinEdit<T> : DxComponentBase
    {
        [Parameter] public T Value { get; set; }
        [Parameter] public EventCallback<T> ValueChanged { get; set; }
        [Parameter] public Expression<Func<T>> ValueExpression { get; set; }
        [Parameter] public T MinValue { get; set; }
        [Parameter] public T MaxValue { get; set; }
        [Parameter] public string NullText { get; set; }
        [Parameter] public string InputId { get; set; }
        [Parameter] public bool ReadOnly { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;

        private bool _minSet, _maxSet;

        public override Task SetParametersAsync(ParameterView parameters)
        {
            _minSet = parameters.TryGetValue<object>(nameof(MinValue), out _);
            _maxSet = parameters.TryGetValue<object>(nameof(MaxValue), out _);
            return base.SetParametersAsync(parameters);
        }

        private async Task OnChangeAsync(ChangeEventArgs e)
        {
            var text = Convert.ToString(e.Value, CultureInfo.InvariantCulture);
            if (!ValueConverter.TryTo<T>(text, out var value)) return;
            if (_minSet && Comparer<T>.Default.Compare(value, MinValue) < 0) value = MinValue;
            if (_maxSet && Comparer<T>.Default.Compare(value, MaxValue) > 0) value = MaxValue;
            Value = value;
            await ValueChanged.InvokeAsync(value);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "input");
            AddRootAttributes(builder, "dxbl-spin-edit form-control");
            builder.AddAttribute(4, "type", "number");
            builder.AddAttribute(5, "step", "any");
            if (!string.IsNullOrEmpty(InputId)) builder.AddAttribute(6, "id", InputId);
            if (_minSet) builder.AddAttribute(7, "min", Convert.ToString(MinValue, CultureInfo.InvariantCulture));
            if (_maxSet) builder.AddAttribute(8, "max", Convert.ToString(MaxValue, CultureInfo.InvariantCulture));
            if (!string.IsNullOrEmpty(NullText)) builder.AddAttribute(9, "placeholder", NullText);
            builder.AddAttribute(10, "readonly", ReadOnly);
            builder.AddAttribute(11, "disabled", !Enabled);
            builder.AddAttribute(12, "value", Convert.ToString(Value, CultureInfo.InvariantCulture));
            builder.AddAttribute(13, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
            builder.CloseElement();
        }
    }

    /// <summary>A check box. T is bool or bool?.</summary>
    public class DxCheckBox<T> : DxComponentBase
    {
        [Parameter] public T Checked { get; set; }
        [Parameter] public EventCallback<T> CheckedChanged { get; set; }
        [Parameter] public Expression<Func<T>> CheckedExpression { get; set; }
        [Parameter] public CheckType CheckType { get; set; }
        [Parameter] public LabelPosition LabelPosition { get; set; } = LabelPosition.Right;
        /// <summary>
        /// Alignment is stored but never applied in this stub.
        /// </summary>
        [Parameter] public CheckBoxContentAlignment Alignment { get; set; }
        [Parameter] public bool ReadOnly { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public string InputId { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// A null bool? renders as unchecked here, and a change can only produce true or false. The
        /// DevExpress check box shows an indeterminate state for null.
        /// </summary>
        private bool IsChecked => Checked is bool b && b;

        private async Task OnChangeAsync(ChangeEventArgs e)
        {
            if (ReadOnly) return;
            bool value = e.Value is bool b ? b : string.Equals(Convert.ToString(e.Value, CultureInfo.InvariantCulture), "true", StringComparison.OrdinalIgnoreCase);
            Checked = (T)(object)value;
            await CheckedChanged.InvokeAsync(Checked);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            bool before = LabelPosition is LabelPosition.Left or LabelPosition.Before;
            builder.OpenElement(0, "label");
            AddRootAttributes(builder, "dxbl-checkbox" + (CheckType == CheckType.Switch ? " form-switch" : ""), "display:inline-flex; align-items:center; gap:6px");
            if (before) builder.AddContent(4, ChildContent);
            builder.OpenElement(5, "input");
            builder.AddAttribute(6, "type", "checkbox");
            if (CheckType == CheckType.Switch) builder.AddAttribute(7, "role", "switch");
            if (!string.IsNullOrEmpty(InputId)) builder.AddAttribute(8, "id", InputId);
            builder.AddAttribute(9, "checked", IsChecked);
            builder.AddAttribute(10, "disabled", !Enabled || ReadOnly);
            builder.AddAttribute(11, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
            builder.CloseElement();
            if (!before) builder.AddContent(12, ChildContent);
            builder.CloseElement();
        }
    }

    /// <summary>An &lt;input&gt; for text; BindValueMode.OnInput reports every keystroke.</summary>
    public class DxTextBox : DxComponentBase
    {
        [Parameter] public string Text { get; set; }
        [Parameter] public EventCallback<string> TextChanged { get; set; }
        [Parameter] public Expression<Func<string>> TextExpression { get; set; }
        [Parameter] public BindValueMode BindValueMode { get; set; }
        /// <summary>
        /// ClearButtonDisplayMode is never read, so this stub never shows a clear button. The
        /// DevExpress text box can display one depending on this mode.
        /// </summary>
        [Parameter] public DataEditorClearButtonDisplayMode ClearButtonDisplayMode { get; set; }
        [Parameter] public string NullText { get; set; }
        [Parameter] public string InputId { get; set; }
        [Parameter] public bool ReadOnly { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public bool Password { get; set; }

        private async Task OnValueAsync(ChangeEventArgs e)
        {
            Text = Convert.ToString(e.Value, CultureInfo.CurrentCulture);
            await TextChanged.InvokeAsync(Text);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "input");
            AddRootAttributes(builder, "dxbl-text-edit form-control", defaultType: Password ? "password" : "text");
            if (!string.IsNullOrEmpty(InputId)) builder.AddAttribute(5, "id", InputId);
            if (!string.IsNullOrEmpty(NullText)) builder.AddAttribute(6, "placeholder", NullText);
            builder.AddAttribute(7, "readonly", ReadOnly);
            builder.AddAttribute(8, "disabled", !Enabled);
            builder.AddAttribute(9, "value", Text);
            builder.AddAttribute(10, BindValueMode == BindValueMode.OnLostFocus ? "onchange" : "oninput",
                EventCallback.Factory.Create<ChangeEventArgs>(this, OnValueAsync));
            builder.CloseElement();
        }
    }

    /// <summary>A radio button of a group: checked when GroupValue equals Value.</summary>
    public class DxRadio<T> : DxComponentBase
    {
        [Parameter] public T Value { get; set; }
        [Parameter] public T GroupValue { get; set; }
        [Parameter] public EventCallback<T> GroupValueChanged { get; set; }
        [Parameter] public string GroupName { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public bool ReadOnly { get; set; }
        [Parameter] public string InputId { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        private async Task OnChangeAsync()
        {
            if (ReadOnly) return;
            GroupValue = Value;
            await GroupValueChanged.InvokeAsync(Value);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "label");
            AddRootAttributes(builder, "dxbl-radio", "display:inline-flex; align-items:center; gap:6px");
            builder.OpenElement(4, "input");
            builder.AddAttribute(5, "type", "radio");
            if (!string.IsNullOrEmpty(GroupName)) builder.AddAttribute(6, "name", GroupName);
            if (!string.IsNullOrEmpty(InputId)) builder.AddAttribute(7, "id", InputId);
            builder.AddAttribute(8, "checked", EqualityComparer<T>.Default.Equals(Value, GroupValue));
            builder.AddAttribute(9, "disabled", !Enabled);
            builder.AddAttribute(10, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
            builder.CloseElement();
            builder.AddContent(11, ChildContent);
            builder.CloseElement();
        }
    }

    public interface IDropDownBox
    {
        object Value { get; set; }
        bool DropDownVisible { get; }
        void ShowDropDown();
        void HideDropDown();
    }

    public class DropDownBoxQueryDisplayTextContext
    {
        public DropDownBoxQueryDisplayTextContext(object value) => Value = value;
        public object Value { get; }
    }

    public class DropDownBoxTemplateContext
    {
        public DropDownBoxTemplateContext(IDropDownBox dropDownBox) => DropDownBox = dropDownBox;
        public IDropDownBox DropDownBox { get; }
    }

    /// <summary>An edit box showing the value's text; a click toggles DropDownBodyTemplate below it.</summary>
    public class DxDropDownBox : DxComponentBase, IDropDownBox
    {
        private object _value;
        private bool _open;

        [Parameter] public object Value { get; set; }
        [Parameter] public EventCallback<object> ValueChanged { get; set; }
        [Parameter] public Expression<Func<object>> ValueExpression { get; set; }
        [Parameter] public Func<DropDownBoxQueryDisplayTextContext, string> QueryDisplayText { get; set; }
        [Parameter] public string NullText { get; set; }
        [Parameter] public DropDownWidthMode DropDownWidthMode { get; set; }
        [Parameter] public string InputId { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public bool ReadOnly { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public RenderFragment<DropDownBoxTemplateContext> DropDownBodyTemplate { get; set; }
        [Parameter] public RenderFragment<DropDownBoxTemplateContext> EditBoxDisplayTemplate { get; set; }

        protected override void OnParametersSet() => _value = Value;

        object IDropDownBox.Value
        {
            get => _value;
            set
            {
                _value = value;
                _ = InvokeAsync(async () =>
                {
                    await ValueChanged.InvokeAsync(value);
                    StateHasChanged();
                });
            }
        }

        public bool DropDownVisible => _open;

        public void ShowDropDown()
        {
            _open = true;
            _ = InvokeStateHasChangedAsync();
        }

        public void HideDropDown()
        {
            _open = false;
            _ = InvokeStateHasChangedAsync();
        }

        internal string DisplayText =>
            QueryDisplayText?.Invoke(new DropDownBoxQueryDisplayTextContext(_value)) ?? Convert.ToString(_value, CultureInfo.CurrentCulture);

        internal void Toggle()
        {
            if (!Enabled || ReadOnly) return;
            _open = !_open;
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var context = new DropDownBoxTemplateContext(this);
            builder.OpenElement(0, "div");
            AddRootAttributes(builder, "dxbl-dropdown-box", Join("; ", "position:relative; display:inline-block",
                string.IsNullOrEmpty(Width) ? null : "width:" + Width));
            builder.OpenComponent<CascadingValue<DxDropDownBox>>(4);
            builder.AddComponentParameter(5, "Value", this);
            builder.AddComponentParameter(6, "IsFixed", false); // not fixed: the input box redraws with the box
            builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(b =>
            {
                b.OpenElement(0, "div");
                b.AddAttribute(1, "class", "dxbl-dropdown-box-edit input-group");
                b.AddAttribute(2, "style", "flex-wrap:nowrap");
                if (EditBoxDisplayTemplate != null)
                {
                    b.OpenElement(3, "div");
                    b.AddAttribute(4, "style", "flex:1 1 auto; cursor:pointer");
                    b.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Toggle));
                    b.AddContent(6, EditBoxDisplayTemplate(context));
                    b.CloseElement();
                }
                else
                {
                    b.OpenComponent<DxInputBox>(7);
                    b.CloseComponent();
                }
                b.OpenElement(8, "button");
                b.AddAttribute(9, "type", "button");
                b.AddAttribute(10, "class", "btn btn-outline-secondary dxbl-dropdown-toggle");
                b.AddAttribute(11, "aria-expanded", _open ? "true" : "false");
                b.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Toggle));
                b.AddContent(13, "\u25be");
                b.CloseElement();
                b.CloseElement();
                if (_open && DropDownBodyTemplate != null)
                {
                    b.OpenElement(14, "div");
                    b.AddAttribute(15, "class", "dxbl-dropdown-body");
                    b.AddAttribute(16, "style", Join("; ", "position:absolute; z-index:1000; background:#fff; border:1px solid #ccc; left:0; top:100%",
                        DropDownWidthMode == DropDownWidthMode.ContentWidth ? null : "min-width:100%"));
                    b.AddContent(17, DropDownBodyTemplate(context));
                    b.CloseElement();
                }
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    /// <summary>The read-only text box of the enclosing DxDropDownBox (used inside EditBoxDisplayTemplate).</summary>
    public class DxInputBox : DxComponentBase
    {
        [CascadingParameter] public DxDropDownBox DropDownBox { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "input");
            AddRootAttributes(builder, "dxbl-input-box form-control");
            builder.AddAttribute(4, "readonly", true);
            if (DropDownBox != null)
            {
                if (!string.IsNullOrEmpty(DropDownBox.InputId)) builder.AddAttribute(5, "id", DropDownBox.InputId);
                if (!string.IsNullOrEmpty(DropDownBox.NullText)) builder.AddAttribute(6, "placeholder", DropDownBox.NullText);
                builder.AddAttribute(7, "value", DropDownBox.DisplayText);
                builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DropDownBox.Toggle));
            }
            builder.CloseElement();
        }
    }

    /// <summary>A row of colour swatches plus an &lt;input type="color"&gt; for any other colour.</summary>
    public class DxColorPalette : DxComponentBase
    {
        private static readonly string[] DefaultColors =
        {
            "#000000", "#434343", "#666666", "#999999", "#CCCCCC", "#FFFFFF",
            "#C00000", "#FF0000", "#FFC000", "#FFFF00", "#92D050", "#00B050",
            "#00B0F0", "#0070C0", "#002060", "#7030A0", "#4CAF50", "#2196F3",
            "#FF9800", "#9C27B0", "#795548", "#607D8B", "#E91E63", "#009688"
        };

        [Parameter] public string Value { get; set; }
        [Parameter] public EventCallback<string> ValueChanged { get; set; }
        [Parameter] public IEnumerable<string> Colors { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;

        private async Task SelectAsync(string color)
        {
            Value = color;
            await ValueChanged.InvokeAsync(color);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            AddRootAttributes(builder, "dxbl-color-palette", "display:flex; flex-wrap:wrap; gap:4px; max-width:200px; padding:4px");
            builder.OpenRegion(4);
            foreach (var color in Colors ?? DefaultColors)
            {
                bool selected = string.Equals(color, Value, StringComparison.OrdinalIgnoreCase);
                builder.OpenElement(0, "button");
                builder.AddAttribute(1, "type", "button");
                builder.AddAttribute(2, "class", "dxbl-color-palette-item" + (selected ? " dxbl-active" : ""));
                builder.AddAttribute(3, "title", color);
                builder.AddAttribute(4, "aria-label", color);
                builder.AddAttribute(5, "style", $"width:24px; height:24px; padding:0; background-color:{color}; border:{(selected ? "2px solid #000" : "1px solid #ccc")}");
                builder.AddAttribute(6, "disabled", !Enabled);
                builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectAsync(color)));
                builder.CloseElement();
            }
            builder.CloseRegion();
            builder.OpenElement(5, "input");
            builder.AddAttribute(6, "type", "color");
            builder.AddAttribute(7, "class", "dxbl-color-palette-custom");
            builder.AddAttribute(8, "title", "Custom colour");
            builder.AddAttribute(9, "value", Value != null && Value.StartsWith('#') && Value.Length == 7 ? Value : "#000000");
            builder.AddAttribute(10, "disabled", !Enabled);
            builder.AddAttribute(11, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SelectAsync(Convert.ToString(e.Value, CultureInfo.InvariantCulture))));
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}

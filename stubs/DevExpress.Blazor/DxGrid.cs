// Stand-in for DevExpress.Blazor (not served here): plain HTML rendering of DxGrid as a <table> with sorting, a filter
// row, paging, selection, a focused row, row drag-and-drop between grids, a footer summary and a small inline editor.
using System.Collections;
using System.Globalization;
using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

// The private Render* helpers wrap their frames in a region opened at the caller's literal sequence number.
#pragma warning disable ASP0006

namespace DevExpress.Blazor
{
    public partial class DxGrid : DxComponentBase, IGrid
    {
        private readonly List<DxGridColumn> _columns = new();
        private readonly List<DxGridSummaryItem> _summaries = new();
        private readonly Dictionary<DxGridColumn, string> _filters = new();
        private readonly Dictionary<DxGridColumn, bool> _visibility = new();
        private List<object> _rows = new();
        private List<object> _selected = new();
        private int _focusedIndex = -1;
        private int _pageIndex;
        private int? _pageSizeChoice;
        private DxGridDataColumn _sortColumn;
        private GridColumnSortOrder _sortOrder;
        private bool _chooserVisible;
        private object _editItem;
        private object _editModel;
        private bool _editIsNew;
        private GridBodyStub _body;

        [Inject] private IJSRuntime JS { get; set; }

        [Parameter] public object Data { get; set; }
        [Parameter] public string KeyFieldName { get; set; }
        [Parameter] public RenderFragment Columns { get; set; }
        [Parameter] public RenderFragment TotalSummary { get; set; }
        [Parameter] public RenderFragment GroupSummary { get; set; }
        [Parameter] public RenderFragment<GridToolbarTemplateContext> ToolbarTemplate { get; set; }
        /// <summary>
        /// AllowColumnDragDrop, AllowColumnResize, ColumnResizeMode, KeyboardNavigationEnabled and
        /// ValidationEnabled are accepted but never read in this stub. Columns cannot be dragged or
        /// resized, there is no keyboard navigation, and the inline editor does no validation,
        /// unlike DevExpress, which provides all of these.
        /// </summary>
        [Parameter] public bool AllowColumnDragDrop { get; set; }
        [Parameter] public bool AllowColumnResize { get; set; }
        [Parameter] public bool AllowDragRows { get; set; }
        [Parameter] public GridAllowedDropTarget AllowedDropTarget { get; set; }
        [Parameter] public bool AllowSelectRowByClick { get; set; }
        [Parameter] public bool AllowSort { get; set; } = true;
        /// <summary>
        /// AutoCollapseDetailRow, AutoExpandAllGroupRows and ShowGroupPanel are never read, and
        /// this stub renders no group rows, detail rows or group panel. DevExpress groups rows and
        /// shows a group panel.
        /// </summary>
        [Parameter] public bool AutoCollapseDetailRow { get; set; }
        [Parameter] public bool AutoExpandAllGroupRows { get; set; }
        [Parameter] public GridColumnResizeMode ColumnResizeMode { get; set; }
        [Parameter] public Action<GridCustomizeElementEventArgs> CustomizeElement { get; set; }
        [Parameter] public EventCallback<GridCustomizeEditModelEventArgs> CustomizeEditModel { get; set; }
        [Parameter] public EventCallback<GridEditModelSavingEventArgs> EditModelSaving { get; set; }
        /// <summary>
        /// Editing here needs both an EditMode value and an EditModelSaving handler. Every mode is
        /// drawn as the same inline table row by RenderEditRow, whereas DevExpress shows an edit
        /// form or a popup form for its form modes.
        /// </summary>
        [Parameter] public GridEditMode? EditMode { get; set; }
        /// <summary>
        /// Never read: the filter row here is a plain search box per data column, with no filter
        /// menu button as in DevExpress.
        /// </summary>
        [Parameter] public GridFilterMenuButtonDisplayMode FilterMenuButtonDisplayMode { get; set; }
        [Parameter] public bool FocusedRowEnabled { get; set; }
        [Parameter] public EventCallback<int> FocusedRowChanged { get; set; }
        [Parameter] public EventCallback<GridItemsDroppedEventArgs> ItemsDropped { get; set; }
        [Parameter] public bool KeyboardNavigationEnabled { get; set; }
        [Parameter] public int PageSize { get; set; } = 10;
        [Parameter] public EventCallback<int> PageIndexChanged { get; set; }
        [Parameter] public bool PageSizeSelectorAllRowsItemVisible { get; set; }
        [Parameter] public int[] PageSizeSelectorItems { get; set; }
        [Parameter] public bool PageSizeSelectorVisible { get; set; }
        /// <summary>
        /// PagerNavigationMode and PagerVisibleNumericButtonCount are never read. RenderPager
        /// always draws previous/next buttons around a page-number input instead of the numeric
        /// page buttons DevExpress shows.
        /// </summary>
        [Parameter] public PagerNavigationMode PagerNavigationMode { get; set; }
        [Parameter] public GridPagerPosition PagerPosition { get; set; }
        [Parameter] public bool PagerVisible { get; set; } = true;
        [Parameter] public int PagerVisibleNumericButtonCount { get; set; } = 10;
        [Parameter] public bool ShowAllRows { get; set; }
        [Parameter] public bool ShowFilterRow { get; set; }
        [Parameter] public bool ShowGroupPanel { get; set; }
        [Parameter] public bool TextWrapEnabled { get; set; } = true;
        [Parameter] public bool ValidationEnabled { get; set; }
        [Parameter] public IReadOnlyList<object> SelectedDataItems { get; set; }
        [Parameter] public EventCallback<IReadOnlyList<object>> SelectedDataItemsChanged { get; set; }

        IReadOnlyList<object> IGrid.SelectedDataItems => _selected.AsReadOnly();

        public override Task SetParametersAsync(ParameterView parameters)
        {
            foreach (var p in parameters)
            {
                if (p.Name.Equals(nameof(SelectedDataItems), StringComparison.OrdinalIgnoreCase))
                    _selected = ((IEnumerable<object>)p.Value)?.ToList() ?? new List<object>();
            }
            return base.SetParametersAsync(parameters);
        }

        protected override void OnParametersSet()
        {
            // Keep the selection property readable on the component (IGrid.SelectedDataItems is what pages read).
            SelectedDataItems = _selected.AsReadOnly();
        }

        #region Column registration

        internal void RegisterColumn(DxGridColumn column)
        {
            if (!_columns.Contains(column)) _columns.Add(column);
            _body?.Refresh();
        }

        internal void UnregisterColumn(DxGridColumn column)
        {
            _columns.Remove(column);
            _filters.Remove(column);
            _visibility.Remove(column);
            if (_sortColumn == column) _sortColumn = null;
            _body?.Refresh();
        }

        internal void RegisterSummary(DxGridSummaryItem item)
        {
            if (!_summaries.Contains(item)) _summaries.Add(item);
            _body?.Refresh();
        }

        internal void UnregisterSummary(DxGridSummaryItem item)
        {
            _summaries.Remove(item);
            _body?.Refresh();
        }

        internal void OnColumnChanged() => _body?.Refresh();
        internal void AttachBody(GridBodyStub body) => _body = body;

        private bool IsVisible(DxGridColumn column) => _visibility.TryGetValue(column, out var v) ? v : column.Visible;

        /// <summary>
        /// Left- and right-fixed columns are only moved to the ends of the list. No sticky styling
        /// is emitted, so unlike DevExpress they scroll with the rest of the table.
        /// </summary>
        private List<DxGridColumn> VisibleColumns() => _columns.Where(IsVisible)
            .OrderBy(c => c.FixedPosition == GridColumnFixedPosition.Left ? 0 : c.FixedPosition == GridColumnFixedPosition.Right ? 2 : 1)
            .ThenBy(c => c.VisibleIndex >= 0 ? c.VisibleIndex : int.MaxValue)
            .ToList();

        #endregion

        #region Data

        /// <summary>The value shown in a data column: the FieldName member, or a simple item itself when there is no FieldName.</summary>
        internal static object CellValue(DxGridDataColumn column, object item)
        {
            if (!string.IsNullOrEmpty(column.FieldName)) return FieldAccessor.GetValue(item, column.FieldName);
            return item is string || (item != null && item.GetType().IsPrimitive) ? item : null;
        }

        internal static string CellText(DxGridDataColumn column, object item) => ValueFormatter.Format(CellValue(column, item), column.DisplayFormat);

        private List<object> ComputeRows()
        {
            IEnumerable<object> items = GridDataHelper.Enumerate(Data);
            foreach (var (column, text) in _filters)
            {
                if (string.IsNullOrWhiteSpace(text) || column is not DxGridDataColumn dataColumn) continue;
                var needle = text.Trim();
                items = items.Where(i => CellText(dataColumn, i).Contains(needle, StringComparison.CurrentCultureIgnoreCase));
            }
            // A header click sets _sortColumn, which replaces all SortIndex sorting with that one
            // column. This stub has no Shift+click multi-column sort as DevExpress has.
            var sorts = _sortColumn != null && _sortOrder != GridColumnSortOrder.None
                ? new List<(DxGridDataColumn Column, GridColumnSortOrder Order)> { (_sortColumn, _sortOrder) }
                : _columns.OfType<DxGridDataColumn>().Where(c => c.SortIndex >= 0 && c.SortOrder != GridColumnSortOrder.None)
                    .OrderBy(c => c.SortIndex).Select(c => (c, c.SortOrder)).ToList();
            IOrderedEnumerable<object> ordered = null;
            foreach (var (column, order) in sorts)
            {
                Func<object, object> key = i => CellValue(column, i);
                bool desc = order == GridColumnSortOrder.Descending;
                ordered = ordered == null
                    ? (desc ? items.OrderByDescending(key, ObjectComparer.Instance) : items.OrderBy(key, ObjectComparer.Instance))
                    : (desc ? ordered.ThenByDescending(key, ObjectComparer.Instance) : ordered.ThenBy(key, ObjectComparer.Instance));
            }
            return (ordered ?? items).ToList();
        }

        private int EffectivePageSize()
        {
            if (ShowAllRows) return 0;
            return _pageSizeChoice ?? (PageSize > 0 ? PageSize : 10);
        }

        private int PageCount(int rowCount)
        {
            int size = EffectivePageSize();
            return size <= 0 ? 1 : Math.Max(1, (rowCount + size - 1) / size);
        }

        #endregion

        #region IGrid members

        public void MakeRowVisible(int visibleIndex)
        {
            int size = EffectivePageSize();
            if (size > 0 && visibleIndex >= 0) _pageIndex = visibleIndex / size;
            _body?.Refresh();
        }

        public void SetFocusedRowIndex(int visibleIndex)
        {
            _focusedIndex = visibleIndex;
            _body?.Refresh();
        }

        public int GetFocusedRowIndex() => _focusedIndex;

        public object GetDataItem(int visibleIndex) => visibleIndex >= 0 && visibleIndex < _rows.Count ? _rows[visibleIndex] : null;

        public object GetRowValue(int visibleIndex, string fieldName) => FieldAccessor.GetValue(GetDataItem(visibleIndex), fieldName);

        public int GetVisibleRowCount() => _rows.Count;

        public void ShowColumnChooser()
        {
            _chooserVisible = true;
            _body?.Refresh();
        }

        public void ClearSelection()
        {
            _selected = new List<object>();
            SelectedDataItems = _selected.AsReadOnly();
            _body?.Refresh();
        }

        public void SelectDataItem(object dataItem, bool selected = true)
        {
            _selected.Remove(dataItem);
            if (selected) _selected.Add(dataItem);
            SelectedDataItems = _selected.AsReadOnly();
            _body?.Refresh();
        }

        public Task ExportToCsvAsync(string fileName) => ExportToCsvAsync(fileName, null);
        public Task ExportToXlsAsync(string fileName) => ExportToXlsAsync(fileName, null);
        public Task ExportToXlsxAsync(string fileName) => ExportToXlsxAsync(fileName, null);
        public Task ExportToPdfAsync(string fileName) => ExportToPdfAsync(fileName, null);

        #endregion

        #region Rendering

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            AddRootAttributes(builder, "dxbl-grid");
            builder.OpenComponent<CascadingValue<DxGrid>>(4);
            builder.AddComponentParameter(5, "Value", this);
            builder.AddComponentParameter(6, "IsFixed", true);
            builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(b =>
            {
                b.AddContent(0, Columns);
                b.AddContent(1, TotalSummary);
                b.AddContent(2, GroupSummary);
            }));
            builder.CloseComponent();
            if (ToolbarTemplate != null)
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "dxbl-grid-toolbar-container");
                builder.AddContent(10, ToolbarTemplate(new GridToolbarTemplateContext(this)));
                builder.CloseElement();
            }
            builder.OpenComponent<GridBodyStub>(11);
            builder.AddComponentParameter(12, nameof(GridBodyStub.Grid), this);
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Raised only for header rows, header cells, data rows and data cells. DevExpress also
        /// raises CustomizeElement for other element types, such as footer and filter-row cells.
        /// </summary>
        private (string CssClass, string Style) Customize(GridElementType type, int visibleIndex, IGridColumn column, object item)
        {
            if (CustomizeElement == null) return (null, null);
            var args = new GridCustomizeElementEventArgs
            {
                ElementType = type,
                VisibleIndex = visibleIndex,
                Column = column,
                Grid = this,
                DataItem = item
            };
            CustomizeElement(args);
            return (args.CssClass, args.Style);
        }

        private bool EditingEnabled => EditMode.HasValue && EditModelSaving.HasDelegate;

        private Type ItemType(IReadOnlyList<object> items) => GridDataHelper.ItemType(Data, items);

        private bool CanCreateItems(IReadOnlyList<object> items)
        {
            var type = ItemType(items);
            return type != null && !type.IsAbstract && !type.IsInterface && type.GetConstructor(Type.EmptyTypes) != null;
        }

        internal void RenderBody(RenderTreeBuilder builder)
        {
            _rows = ComputeRows();
            var columns = VisibleColumns();
            bool autoCommand = EditingEnabled && !_columns.OfType<DxGridCommandColumn>().Any();
            int pageSize = EffectivePageSize();
            int pageCount = PageCount(_rows.Count);
            if (_pageIndex >= pageCount) _pageIndex = pageCount - 1;
            if (_pageIndex < 0) _pageIndex = 0;
            int first = pageSize > 0 ? _pageIndex * pageSize : 0;
            int last = pageSize > 0 ? Math.Min(_rows.Count, first + pageSize) : _rows.Count;
            int colCount = columns.Count + (autoCommand ? 1 : 0);
            bool pagerShown = PagerVisible && (pageCount > 1 || PageSizeSelectorVisible) && !ShowAllRows;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dxbl-grid-body");
            if (AllowDragRows || AllowedDropTarget != GridAllowedDropTarget.None)
            {
                builder.AddEventPreventDefaultAttribute(2, "ondragover", true);
                builder.AddAttribute(3, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, () => OnDropAsync(null)));
            }

            if (_chooserVisible) RenderColumnChooser(builder, 4);
            if (pagerShown && PagerPosition != GridPagerPosition.Bottom) RenderPager(builder, 5, pageCount);

            builder.OpenElement(6, "table");
            builder.AddAttribute(7, "class", "dxbl-grid-table table table-sm table-bordered");
            builder.AddAttribute(8, "style", TextWrapEnabled ? null : "white-space:nowrap");

            // Header
            builder.OpenElement(9, "thead");
            var headerRow = Customize(GridElementType.HeaderRow, -1, null, null);
            builder.OpenElement(10, "tr");
            builder.AddAttribute(11, "class", Join(" ", "dxbl-grid-header-row", headerRow.CssClass));
            builder.AddAttribute(12, "style", headerRow.Style);
            builder.OpenRegion(13);
            foreach (var column in columns) RenderHeaderCell(builder, column);
            builder.CloseRegion();
            if (autoCommand) RenderNewButtonCell(builder, 14, "th");
            builder.CloseElement();

            if (ShowFilterRow)
            {
                builder.OpenElement(15, "tr");
                builder.AddAttribute(16, "class", "dxbl-grid-filter-row");
                builder.OpenRegion(17);
                foreach (var column in columns)
                {
                    builder.OpenElement(0, "td");
                    if (column is DxGridDataColumn dc && !string.IsNullOrEmpty(dc.FieldName))
                    {
                        var current = column;
                        builder.OpenElement(1, "input");
                        builder.AddAttribute(2, "type", "search");
                        builder.AddAttribute(3, "class", "form-control form-control-sm");
                        builder.AddAttribute(4, "aria-label", "Filter " + dc.HeaderText);
                        builder.AddAttribute(5, "value", _filters.TryGetValue(column, out var f) ? f : string.Empty);
                        builder.AddAttribute(6, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
                        {
                            _filters[current] = Convert.ToString(e.Value, CultureInfo.CurrentCulture);
                            _pageIndex = 0;
                        }));
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseRegion();
                if (autoCommand)
                {
                    builder.OpenElement(18, "td");
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();

            // Rows
            builder.OpenElement(19, "tbody");
            if (_editIsNew && _editModel != null)
            {
                builder.OpenRegion(20);
                RenderEditRow(builder, 0, columns, autoCommand);
                builder.CloseRegion();
            }
            builder.OpenRegion(21);
            for (int index = first; index < last; index++)
            {
                var item = _rows[index];
                builder.OpenRegion(0);
                if (!_editIsNew && _editModel != null && ReferenceEquals(item, _editItem)) RenderEditRow(builder, 0, columns, autoCommand);
                else RenderDataRow(builder, 1, columns, autoCommand, index, item);
                builder.CloseRegion();
            }
            builder.CloseRegion();
            if (_rows.Count == 0)
            {
                builder.OpenElement(22, "tr");
                builder.AddAttribute(23, "class", "dxbl-grid-empty-data-row");
                builder.OpenElement(24, "td");
                builder.AddAttribute(25, "colspan", Math.Max(1, colCount));
                builder.AddContent(26, "No data to display");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            // Footer summary
            if (_summaries.Any(s => s.Visible))
            {
                builder.OpenElement(27, "tfoot");
                builder.OpenElement(28, "tr");
                builder.AddAttribute(29, "class", "dxbl-grid-footer-row");
                builder.OpenRegion(30);
                foreach (var column in columns)
                {
                    var texts = column is DxGridDataColumn dc && !string.IsNullOrEmpty(dc.FieldName)
                        ? _summaries.Where(s => s.Visible && string.Equals(s.FooterColumnName ?? s.FieldName, dc.FieldName, StringComparison.OrdinalIgnoreCase))
                            .Select(SummaryText).ToList()
                        : new List<string>();
                    builder.OpenElement(0, "td");
                    builder.AddAttribute(1, "class", "dxbl-grid-footer-cell");
                    builder.AddContent(2, string.Join(" ", texts));
                    builder.CloseElement();
                }
                builder.CloseRegion();
                if (autoCommand)
                {
                    builder.OpenElement(31, "td");
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            if (pagerShown && PagerPosition != GridPagerPosition.Top) RenderPager(builder, 32, pageCount);
            builder.CloseElement();
        }

        private void RenderHeaderCell(RenderTreeBuilder builder, DxGridColumn column)
        {
            var custom = Customize(GridElementType.HeaderCell, -1, column, null);
            var dataColumn = column as DxGridDataColumn;
            bool sortable = dataColumn != null && (dataColumn.AllowSort ?? AllowSort);
            var order = dataColumn == null ? GridColumnSortOrder.None
                : _sortColumn != null ? (_sortColumn == dataColumn ? _sortOrder : GridColumnSortOrder.None)
                : dataColumn.SortIndex >= 0 ? dataColumn.SortOrder : GridColumnSortOrder.None;
            builder.OpenElement(0, "th");
            builder.AddAttribute(1, "class", Join(" ", "dxbl-grid-header-cell", column.HeaderCaptionCssClass, custom.CssClass));
            builder.AddAttribute(2, "style", Join("; ", ColumnWidthStyle(column), AlignStyle(column.TextAlignment), sortable ? "cursor:pointer" : null, custom.Style));
            if (sortable)
            {
                builder.AddAttribute(3, "aria-sort", order == GridColumnSortOrder.Ascending ? "ascending" : order == GridColumnSortOrder.Descending ? "descending" : "none");
                builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleSort(dataColumn, order)));
            }
            if (column is DxGridCommandColumn command)
            {
                if (command.HeaderTemplate != null) builder.AddContent(5, command.HeaderTemplate);
                else if (EditingEnabled && command.NewButtonVisible && command.CellDisplayTemplate == null) RenderButton(builder, 6, "New", StartNewAsync);
                else builder.AddContent(7, column.HeaderText);
            }
            else
            {
                builder.AddContent(8, column.HeaderText);
            }
            if (order != GridColumnSortOrder.None) builder.AddContent(9, order == GridColumnSortOrder.Ascending ? " \u25b2" : " \u25bc");
            builder.CloseElement();
        }

        private void RenderDataRow(RenderTreeBuilder builder, int seq, List<DxGridColumn> columns, bool autoCommand, int visibleIndex, object item)
        {
            builder.OpenRegion(seq);
            bool selected = _selected.Contains(item);
            bool focused = FocusedRowEnabled && visibleIndex == _focusedIndex;
            var custom = Customize(GridElementType.DataRow, visibleIndex, null, item);
            builder.OpenElement(0, "tr");
            builder.AddAttribute(1, "class", Join(" ", "dxbl-grid-data-row", selected ? "dxbl-grid-selected-row" : null, focused ? "dxbl-grid-focused-row" : null, custom.CssClass));
            builder.AddAttribute(2, "style", Join("; ", selected || focused ? "background-color:#dbe9ff" : null, custom.Style));
            builder.AddAttribute(3, "aria-selected", selected ? "true" : "false");
            if (AllowSelectRowByClick || FocusedRowEnabled)
            {
                builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => OnRowClickAsync(visibleIndex, item, e)));
            }
            if (AllowDragRows)
            {
                builder.AddAttribute(5, "draggable", "true");
                builder.AddAttribute(6, "ondragstart", EventCallback.Factory.Create<DragEventArgs>(this, () => OnDragStart(item)));
            }
            if (AllowDragRows || AllowedDropTarget != GridAllowedDropTarget.None)
            {
                builder.AddEventStopPropagationAttribute(7, "ondrop", true);
                builder.AddAttribute(8, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, () => OnDropAsync(item)));
            }
            builder.OpenRegion(9);
            foreach (var column in columns)
            {
                var cell = Customize(GridElementType.DataCell, visibleIndex, column, item);
                builder.OpenElement(0, "td");
                builder.AddAttribute(1, "class", Join(" ", "dxbl-grid-data-cell", cell.CssClass));
                builder.AddAttribute(2, "style", Join("; ", AlignStyle(column.TextAlignment), cell.Style));
                switch (column)
                {
                    case DxGridDataColumn dc when dc.CellDisplayTemplate != null:
                        builder.AddContent(3, dc.CellDisplayTemplate(new GridDataColumnCellDisplayTemplateContext
                        {
                            Value = CellValue(dc, item),
                            DisplayText = CellText(dc, item),
                            DataItem = item,
                            VisibleIndex = visibleIndex,
                            DataColumn = dc,
                            Grid = this
                        }));
                        break;
                    case DxGridDataColumn dc:
                        builder.AddContent(4, CellText(dc, item));
                        break;
                    case DxGridCommandColumn cc when cc.CellDisplayTemplate != null:
                        builder.AddContent(5, cc.CellDisplayTemplate(new GridCommandColumnCellDisplayTemplateContext
                        {
                            DataItem = item,
                            VisibleIndex = visibleIndex,
                            Grid = this
                        }));
                        break;
                    case DxGridCommandColumn cc when EditingEnabled && cc.EditButtonVisible:
                        RenderButton(builder, 6, "Edit", () => StartEditAsync(item));
                        break;
                }
                builder.CloseElement();
            }
            builder.CloseRegion();
            if (autoCommand)
            {
                builder.OpenElement(10, "td");
                builder.AddAttribute(11, "class", "dxbl-grid-command-cell");
                RenderButton(builder, 12, "Edit", () => StartEditAsync(item));
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderEditRow(RenderTreeBuilder builder, int seq, List<DxGridColumn> columns, bool autoCommand)
        {
            builder.OpenRegion(seq);
            builder.OpenElement(0, "tr");
            builder.AddAttribute(1, "class", "dxbl-grid-edit-row");
            builder.OpenRegion(2);
            bool buttonsPlaced = false;
            foreach (var column in columns)
            {
                builder.OpenElement(0, "td");
                if (column is DxGridDataColumn dc)
                {
                    if (!string.IsNullOrEmpty(dc.FieldName) && !dc.ReadOnly) RenderEditor(builder, 1, dc);
                    else builder.AddContent(2, CellText(dc, _editModel));
                }
                else if (column is DxGridCommandColumn && !buttonsPlaced)
                {
                    RenderEditButtons(builder, 3);
                    buttonsPlaced = true;
                }
                builder.CloseElement();
            }
            builder.CloseRegion();
            if (autoCommand || !buttonsPlaced)
            {
                builder.OpenElement(3, "td");
                RenderEditButtons(builder, 4);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderEditButtons(RenderTreeBuilder builder, int seq)
        {
            builder.OpenRegion(seq);
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "style", "display:inline-flex; gap:4px");
            RenderButton(builder, 2, "Save", SaveEditAsync);
            RenderButton(builder, 3, "Cancel", () =>
            {
                CancelEdit();
                return Task.CompletedTask;
            });
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Only DxComboBoxSettings and the MinValue of DxSpinEditSettings are honoured. Any other
        /// edit settings fall back to a plain HTML text, number, datetime-local or checkbox input
        /// chosen from the member's type, in place of DevExpress editors.
        /// </summary>
        private void RenderEditor(RenderTreeBuilder builder, int seq, DxGridDataColumn column)
        {
            var value = FieldAccessor.GetValue(_editModel, column.FieldName);
            var type = FieldAccessor.GetMemberType(_editModel.GetType(), column.FieldName) ?? typeof(string);
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            var field = column.FieldName;
            builder.OpenRegion(seq);
            if (column.EditSettingsInstance is DxComboBoxSettings combo)
            {
                var options = GridDataHelper.Enumerate(combo.Data);
                object OptionValue(object o) => string.IsNullOrEmpty(combo.ValueFieldName) ? o : FieldAccessor.GetValue(o, combo.ValueFieldName);
                string OptionText(object o) => string.IsNullOrEmpty(combo.TextFieldName) ? Convert.ToString(o, CultureInfo.CurrentCulture) : Convert.ToString(FieldAccessor.GetValue(o, combo.TextFieldName), CultureInfo.CurrentCulture);
                int selected = options.FindIndex(o => Equals(OptionValue(o), value) || Equals(Convert.ToString(OptionValue(o), CultureInfo.InvariantCulture), Convert.ToString(value, CultureInfo.InvariantCulture)));
                builder.OpenElement(0, "select");
                builder.AddAttribute(1, "class", "form-select form-select-sm");
                builder.AddAttribute(2, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
                {
                    if (int.TryParse(Convert.ToString(e.Value, CultureInfo.InvariantCulture), out int i))
                        FieldAccessor.TrySetValue(_editModel, field, i >= 0 && i < options.Count ? OptionValue(options[i]) : null);
                }));
                builder.OpenElement(3, "option");
                builder.AddAttribute(4, "value", "-1");
                builder.AddAttribute(5, "selected", selected < 0);
                builder.AddContent(6, combo.NullText ?? string.Empty);
                builder.CloseElement();
                for (int i = 0; i < options.Count; i++)
                {
                    builder.OpenElement(7, "option");
                    builder.AddAttribute(8, "value", i.ToString(CultureInfo.InvariantCulture));
                    builder.AddAttribute(9, "selected", i == selected);
                    builder.AddContent(10, OptionText(options[i]));
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            else if (underlying == typeof(bool))
            {
                builder.OpenElement(11, "input");
                builder.AddAttribute(12, "type", "checkbox");
                builder.AddAttribute(13, "checked", value is true);
                builder.AddAttribute(14, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => FieldAccessor.TrySetValue(_editModel, field, e.Value is bool b ? b : Convert.ToString(e.Value, CultureInfo.InvariantCulture))));
                builder.CloseElement();
            }
            else
            {
                bool numeric = underlying.IsPrimitive && underlying != typeof(char) || underlying == typeof(decimal);
                bool date = underlying == typeof(DateTime) || underlying == typeof(DateTimeOffset);
                string text = value switch
                {
                    null => string.Empty,
                    DateTime dt => dt.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture),
                    DateTimeOffset dto => dto.DateTime.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture),
                    IFormattable f when numeric => f.ToString(null, CultureInfo.InvariantCulture),
                    _ => Convert.ToString(value, CultureInfo.CurrentCulture)
                };
                builder.OpenElement(15, "input");
                builder.AddAttribute(16, "type", numeric ? "number" : date ? "datetime-local" : "text");
                builder.AddAttribute(17, "class", "form-control form-control-sm");
                if (numeric)
                {
                    builder.AddAttribute(18, "step", "any");
                    if (column.EditSettingsInstance is DxSpinEditSettings spin && spin.MinValue != null)
                        builder.AddAttribute(19, "min", Convert.ToString(spin.MinValue, CultureInfo.InvariantCulture));
                }
                builder.AddAttribute(20, "value", text);
                builder.AddAttribute(21, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
                {
                    var raw = Convert.ToString(e.Value, CultureInfo.InvariantCulture);
                    if (numeric && column.EditSettingsInstance is DxSpinEditSettings s && s.MinValue != null
                        && decimal.TryParse(raw, NumberStyles.Any, CultureInfo.InvariantCulture, out var d)
                        && d < Convert.ToDecimal(s.MinValue, CultureInfo.InvariantCulture))
                    {
                        raw = Convert.ToString(s.MinValue, CultureInfo.InvariantCulture);
                    }
                    FieldAccessor.TrySetValue(_editModel, field, raw);
                }));
                builder.CloseElement();
            }
            builder.CloseRegion();
        }

        private void RenderNewButtonCell(RenderTreeBuilder builder, int seq, string element)
        {
            builder.OpenRegion(seq);
            builder.OpenElement(0, element);
            builder.AddAttribute(1, "class", "dxbl-grid-command-cell");
            if (CanCreateItems(_rows)) RenderButton(builder, 2, "New", StartNewAsync);
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderButton(RenderTreeBuilder builder, int seq, string text, Func<Task> onClick)
        {
            builder.OpenRegion(seq);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", "btn btn-sm btn-link dxbl-grid-command-btn");
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddEventStopPropagationAttribute(4, "onclick", true);
            builder.AddContent(5, text);
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderPager(RenderTreeBuilder builder, int seq, int pageCount)
        {
            builder.OpenRegion(seq);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dxbl-pager");
            builder.AddAttribute(2, "style", "display:flex; align-items:center; gap:6px; flex-wrap:wrap");
            builder.OpenRegion(3);
            if (pageCount > 1)
            {
                RenderPagerButton(builder, 0, "\u00ab", "Previous page", _pageIndex > 0, _pageIndex - 1);
                builder.OpenElement(1, "span");
                builder.AddContent(2, "Page ");
                builder.CloseElement();
                builder.OpenElement(3, "input");
                builder.AddAttribute(4, "type", "number");
                builder.AddAttribute(5, "min", "1");
                builder.AddAttribute(6, "max", pageCount.ToString(CultureInfo.InvariantCulture));
                builder.AddAttribute(7, "style", "width:5em");
                builder.AddAttribute(8, "aria-label", "Page number");
                builder.AddAttribute(9, "value", (_pageIndex + 1).ToString(CultureInfo.InvariantCulture));
                builder.AddAttribute(10, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
                {
                    if (int.TryParse(Convert.ToString(e.Value, CultureInfo.InvariantCulture), out int page))
                        return GoToPageAsync(Math.Clamp(page - 1, 0, pageCount - 1));
                    return Task.CompletedTask;
                }));
                builder.CloseElement();
                builder.OpenElement(11, "span");
                builder.AddContent(12, " of " + pageCount);
                builder.CloseElement();
                RenderPagerButton(builder, 13, "\u00bb", "Next page", _pageIndex < pageCount - 1, _pageIndex + 1);
            }
            if (PageSizeSelectorVisible)
            {
                var sizes = (PageSizeSelectorItems ?? new[] { 10, 20, 50, 100 }).ToList();
                int current = EffectivePageSize();
                builder.OpenElement(14, "label");
                builder.AddAttribute(15, "style", "margin-left:auto");
                builder.AddContent(16, "Page size: ");
                builder.OpenElement(17, "select");
                builder.AddAttribute(18, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
                {
                    if (int.TryParse(Convert.ToString(e.Value, CultureInfo.InvariantCulture), out int size))
                    {
                        _pageSizeChoice = size;
                        _pageIndex = 0;
                    }
                }));
                foreach (var size in sizes)
                {
                    builder.OpenElement(19, "option");
                    builder.AddAttribute(20, "value", size.ToString(CultureInfo.InvariantCulture));
                    builder.AddAttribute(21, "selected", size == current);
                    builder.AddContent(22, size);
                    builder.CloseElement();
                }
                if (PageSizeSelectorAllRowsItemVisible)
                {
                    builder.OpenElement(23, "option");
                    builder.AddAttribute(24, "value", "0");
                    builder.AddAttribute(25, "selected", current == 0);
                    builder.AddContent(26, "All");
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseRegion();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderPagerButton(RenderTreeBuilder builder, int seq, string text, string label, bool enabled, int page)
        {
            builder.OpenRegion(seq);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", "btn btn-sm btn-light");
            builder.AddAttribute(3, "aria-label", label);
            builder.AddAttribute(4, "disabled", !enabled);
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToPageAsync(page)));
            builder.AddContent(6, text);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The chooser is an inline list of visibility checkboxes above the table, in column
        /// registration order, with no reordering. DevExpress shows its column chooser in a popup
        /// where columns can also be moved.
        /// </summary>
        private void RenderColumnChooser(RenderTreeBuilder builder, int seq)
        {
            builder.OpenRegion(seq);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dxbl-grid-column-chooser");
            builder.AddAttribute(2, "style", "border:1px solid #ccc; padding:6px; margin-bottom:6px");
            builder.OpenRegion(3);
            for (int i = 0; i < _columns.Count; i++)
            {
                var column = _columns[i];
                builder.OpenElement(0, "label");
                builder.AddAttribute(1, "style", "display:block");
                builder.OpenElement(2, "input");
                builder.AddAttribute(3, "type", "checkbox");
                builder.AddAttribute(4, "checked", IsVisible(column));
                builder.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => _visibility[column] = e.Value is true));
                builder.CloseElement();
                builder.AddContent(6, " " + (string.IsNullOrEmpty(column.HeaderText) ? "Column " + (i + 1) : column.HeaderText));
                builder.CloseElement();
            }
            builder.CloseRegion();
            RenderButton(builder, 4, "Close", () =>
            {
                _chooserVisible = false;
                return Task.CompletedTask;
            });
            builder.CloseElement();
            builder.CloseRegion();
        }

        private static string ColumnWidthStyle(DxGridColumn column) => Join("; ",
            string.IsNullOrEmpty(column.Width) ? null : "width:" + column.Width,
            column.MinWidth > 0 ? "min-width:" + column.MinWidth + "px" : null);

        private static string AlignStyle(GridTextAlignment alignment) => alignment switch
        {
            GridTextAlignment.Left => "text-align:left",
            GridTextAlignment.Center => "text-align:center",
            GridTextAlignment.Right => "text-align:right",
            _ => null
        };

        private string SummaryText(DxGridSummaryItem item)
        {
            object result = null;
            var values = _rows.Select(r => FieldAccessor.GetValue(r, item.FieldName)).Where(v => v != null).ToList();
            decimal? Number(object v)
            {
                try { return Convert.ToDecimal(v, CultureInfo.InvariantCulture); }
                catch (Exception ex) when (ex is FormatException or InvalidCastException or OverflowException) { return null; }
            }
            var numbers = values.Select(Number).Where(n => n.HasValue).Select(n => n.Value).ToList();
            switch (item.SummaryType)
            {
                case GridSummaryItemType.Count: result = _rows.Count; break;
                case GridSummaryItemType.Sum: result = numbers.Sum(); break;
                case GridSummaryItemType.Avg: result = numbers.Count > 0 ? numbers.Average() : null; break;
                case GridSummaryItemType.Min: result = values.Count > 0 ? values.Min(ObjectComparer.Instance) : null; break;
                case GridSummaryItemType.Max: result = values.Count > 0 ? values.Max(ObjectComparer.Instance) : null; break;
            }
            var formatted = ValueFormatter.Format(result, item.ValueDisplayFormat);
            if (!string.IsNullOrEmpty(item.DisplayText))
            {
                try { return string.Format(CultureInfo.CurrentCulture, item.DisplayText, formatted, item.SummaryType); }
                catch (FormatException) { return item.DisplayText; }
            }
            return item.SummaryType + ": " + formatted;
        }

        #endregion

        #region Interaction

        /// <summary>
        /// Each click cycles None → Ascending → Descending → None, so a third click clears the
        /// sort. DevExpress toggles between ascending and descending on click and clears a column's
        /// sort with Ctrl+click.
        /// </summary>
        private void ToggleSort(DxGridDataColumn column, GridColumnSortOrder current)
        {
            _sortColumn = column;
            _sortOrder = current switch
            {
                GridColumnSortOrder.None => GridColumnSortOrder.Ascending,
                GridColumnSortOrder.Ascending => GridColumnSortOrder.Descending,
                _ => GridColumnSortOrder.None
            };
        }

        private async Task GoToPageAsync(int page)
        {
            _pageIndex = Math.Max(0, page);
            await PageIndexChanged.InvokeAsync(_pageIndex);
        }

        private async Task OnRowClickAsync(int visibleIndex, object item, MouseEventArgs e)
        {
            if (FocusedRowEnabled && _focusedIndex != visibleIndex)
            {
                _focusedIndex = visibleIndex;
                await FocusedRowChanged.InvokeAsync(visibleIndex);
            }
            if (AllowSelectRowByClick)
            {
                if (e.CtrlKey || e.MetaKey)
                {
                    if (!_selected.Remove(item)) _selected.Add(item);
                }
                else
                {
                    _selected = _selected.Count == 1 && _selected[0] == item ? new List<object>() : new List<object> { item };
                }
                SelectedDataItems = _selected.AsReadOnly();
                await SelectedDataItemsChanged.InvokeAsync(SelectedDataItems);
            }
        }

        private void OnDragStart(object item)
        {
            var state = DragState.For(JS);
            state.Source = this;
            state.Items = _selected.Contains(item) ? _selected.ToList() : new List<object> { item };
        }

        /// <summary>
        /// DropPosition is only Append (dropped on the body, outside any row) or After (dropped on
        /// a row). DevExpress also reports Before, depending on where over the row the item lands.
        /// </summary>
        private async Task OnDropAsync(object targetItem)
        {
            var state = DragState.For(JS);
            var source = state.Source;
            var items = state.Items;
            state.Source = null;
            state.Items = null;
            if (source == null || items == null) return;
            bool allowed = AllowedDropTarget switch
            {
                GridAllowedDropTarget.All => true,
                GridAllowedDropTarget.Internal => source == this,
                GridAllowedDropTarget.External => source != this,
                _ => false
            };
            if (!allowed) return;
            await ItemsDropped.InvokeAsync(new GridItemsDroppedEventArgs
            {
                DroppedItems = items,
                DropPosition = targetItem == null ? GridItemDropPosition.Append : GridItemDropPosition.After,
                TargetItem = targetItem,
                SourceComponent = source,
                Grid = this
            });
            if (source != this) source._body?.Refresh();
        }

        private async Task StartEditAsync(object item)
        {
            var args = new GridCustomizeEditModelEventArgs { EditModel = FieldAccessor.ShallowCopy(item), DataItem = item, IsNew = false, Grid = this };
            await CustomizeEditModel.InvokeAsync(args);
            _editItem = item;
            _editModel = args.EditModel;
            _editIsNew = false;
        }

        private async Task StartNewAsync()
        {
            var type = ItemType(_rows);
            if (type == null) return;
            object model;
            try
            {
                model = Activator.CreateInstance(type);
            }
            catch (Exception ex) when (ex is MissingMethodException or MemberAccessException or ArgumentException)
            {
                return;
            }
            var args = new GridCustomizeEditModelEventArgs { EditModel = model, DataItem = null, IsNew = true, Grid = this };
            await CustomizeEditModel.InvokeAsync(args);
            _editItem = null;
            _editModel = args.EditModel;
            _editIsNew = true;
        }

        private async Task SaveEditAsync()
        {
            if (_editModel == null) return;
            var args = new GridEditModelSavingEventArgs { EditModel = _editModel, DataItem = _editItem, IsNew = _editIsNew, Grid = this };
            await EditModelSaving.InvokeAsync(args);
            if (!args.Cancel) CancelEdit();
        }

        private void CancelEdit()
        {
            _editItem = null;
            _editModel = null;
            _editIsNew = false;
        }

        #endregion

        /// <summary>Row drag state, one per circuit (keyed by the circuit's IJSRuntime).</summary>
        private sealed class DragState
        {
            private static readonly ConditionalWeakTable<object, DragState> States = new();
            private static readonly object Fallback = new();

            public DxGrid Source { get; set; }
            public List<object> Items { get; set; }

            public static DragState For(IJSRuntime js) => States.GetValue(js ?? Fallback, _ => new DragState());
        }

        private sealed class ObjectComparer : IComparer<object>
        {
            public static readonly ObjectComparer Instance = new();

            public int Compare(object x, object y)
            {
                if (ReferenceEquals(x, y)) return 0;
                if (x == null) return -1;
                if (y == null) return 1;
                if (x.GetType() == y.GetType() && x is IComparable comparable) return comparable.CompareTo(y);
                if (IsNumber(x) && IsNumber(y))
                    return Convert.ToDecimal(x, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(y, CultureInfo.InvariantCulture));
                return string.Compare(Convert.ToString(x, CultureInfo.CurrentCulture), Convert.ToString(y, CultureInfo.CurrentCulture), StringComparison.CurrentCulture);
            }

            private static bool IsNumber(object o) => o is byte or sbyte or short or ushort or int or uint or long or ulong or float or double or decimal;
        }
    }

    /// <summary>Renders the table part of a DxGrid, after the grid's columns have registered.</summary>
    internal sealed class GridBodyStub : ComponentBase
    {
        [Parameter] public DxGrid Grid { get; set; }

        protected override void OnParametersSet() => Grid?.AttachBody(this);

        internal void Refresh() => _ = InvokeAsync(StateHasChanged);

        protected override void BuildRenderTree(RenderTreeBuilder builder) => Grid?.RenderBody(builder);
    }
}

// Stand-in for DevExpress.Blazor (not served here): the grid's interfaces, data source wrapper, template contexts,
// event arguments and export options, as the wallboard's pages use them.
using System.Collections;
using System.Drawing;
using DevExpress.Drawing;
using DevExpress.Export;
using DevExpress.XtraPrinting;
using DevExtreme.AspNet.Data;

namespace DevExpress.Blazor
{
    public interface IGrid
    {
        IReadOnlyList<object> SelectedDataItems { get; }
        Task ExportToCsvAsync(string fileName, GridCsvExportOptions options);
        Task ExportToXlsAsync(string fileName, GridXlExportOptions options);
        Task ExportToXlsxAsync(string fileName, GridXlExportOptions options);
        Task ExportToPdfAsync(string fileName, GridPdfExportOptions options);
        void MakeRowVisible(int visibleIndex);
        void SetFocusedRowIndex(int visibleIndex);
        int GetFocusedRowIndex();
        object GetRowValue(int visibleIndex, string fieldName);
        object GetDataItem(int visibleIndex);
        int GetVisibleRowCount();
        void ShowColumnChooser();
        void ClearSelection();
        void SelectDataItem(object dataItem, bool selected = true);
    }

    public interface IGridColumn
    {
        string Caption { get; }
        bool Visible { get; }
        string Width { get; }
    }

    public interface IGridDataColumn : IGridColumn
    {
        string FieldName { get; }
        string DisplayFormat { get; }
    }

    public interface IGridCommandColumn : IGridColumn
    {
    }

    /// <summary>Marks a data source the grid can take as Data (other than a plain IEnumerable).</summary>
    internal interface IGridDataSourceStub
    {
        Type ItemType { get; }
        IReadOnlyList<object> GetItems();
    }

    /// <summary>Wraps an IQueryable for the grid. The stand-in reads the query once, in memory.</summary>
    public class GridDevExtremeDataSource<T> : IGridDataSourceStub
    {
        private readonly IQueryable<T> _query;
        private IReadOnlyList<object> _items;

        public GridDevExtremeDataSource(IQueryable<T> query) => _query = query ?? Enumerable.Empty<T>().AsQueryable();

        /// <summary>Called with the load options before the data is read.</summary>
        public Action<DataSourceLoadOptionsBase> CustomizeLoadOptions { get; set; }

        Type IGridDataSourceStub.ItemType => typeof(T);

        /// <summary>
        /// The query is read on the first call only, and the list is kept for every later call, so
        /// rows added to or changed in the source afterwards are not seen. The library's data
        /// source instead runs the query again for each load the grid makes, with the grid's
        /// paging, sorting and filtering applied to it.
        /// </summary>
        IReadOnlyList<object> IGridDataSourceStub.GetItems()
        {
            if (_items == null)
            {
                // The callback gets a new options object that is dropped right after it returns,
                // so nothing it sets changes what is read here. In the library, the customized
                // load options shape the query that the data source runs.
                CustomizeLoadOptions?.Invoke(new DataSourceLoadOptionsBase());
                _items = _query.AsEnumerable().Cast<object>().ToList();
            }
            return _items;
        }
    }

    public class GridToolbarTemplateContext
    {
        public GridToolbarTemplateContext(IGrid grid) => Grid = grid;
        public IGrid Grid { get; }
    }

    public class GridDataColumnCellDisplayTemplateContext
    {
        public object Value { get; init; }
        public string DisplayText { get; init; }
        public object DataItem { get; init; }
        public int VisibleIndex { get; init; }
        public IGridDataColumn DataColumn { get; init; }
        public IGrid Grid { get; init; }
    }

    public class GridCommandColumnCellDisplayTemplateContext
    {
        public object DataItem { get; init; }
        public int VisibleIndex { get; init; }
        public IGrid Grid { get; init; }
    }

    public class GridCustomizeElementEventArgs : EventArgs
    {
        public GridElementType ElementType { get; init; }
        public int VisibleIndex { get; init; } = -1;
        public IGridColumn Column { get; init; }
        public IGrid Grid { get; init; }
        public object DataItem { get; init; }
        public string CssClass { get; set; }
        public string Style { get; set; }
    }

    public class GridCustomizeEditModelEventArgs : EventArgs
    {
        public object EditModel { get; set; }
        public object DataItem { get; init; }
        public bool IsNew { get; init; }
        public IGrid Grid { get; init; }
    }

    public class GridEditModelSavingEventArgs : EventArgs
    {
        public object EditModel { get; init; }
        public object DataItem { get; init; }
        public bool IsNew { get; init; }
        public bool Cancel { get; set; }
        public IGrid Grid { get; init; }
    }

    public class GridItemsDroppedEventArgs : EventArgs
    {
        public IEnumerable<object> DroppedItems { get; init; }
        public GridItemDropPosition DropPosition { get; init; }
        public object TargetItem { get; init; }
        public object SourceComponent { get; init; }
        public IGrid Grid { get; init; }
    }

    /// <summary>Options shared by the grid exports.</summary>
    public abstract class GridExportOptions
    {
        public bool ExportSelectedRowsOnly { get; set; }
    }

    public class GridCsvExportOptions : GridExportOptions
    {
        public string Separator { get; set; } = ",";
        public bool ExportHeader { get; set; } = true;
    }

    public class GridXlExportOptions : GridExportOptions
    {
        public Action<GridExportCustomizeCellEventArgs> CustomizeCell { get; set; }
        public string SheetName { get; set; }
    }

    public class GridPdfExportOptions : GridExportOptions
    {
        public bool? Landscape { get; set; }
        public Action<GridDocumentExportCustomizeCellEventArgs> CustomizeCell { get; set; }
        public Action<GridDocumentExportCustomizeDocumentEventArgs> CustomizeDocument { get; set; }
        public Action<GridDocumentExportCustomizeDocumentHeaderFooterEventArgs> CustomizeDocumentHeader { get; set; }
        public Action<GridDocumentExportCustomizeDocumentHeaderFooterEventArgs> CustomizeDocumentFooter { get; set; }
        public Action<GridDocumentExportCustomizePageHeaderFooterEventArgs> CustomizePageHeader { get; set; }
        public Action<GridDocumentExportCustomizePageHeaderFooterEventArgs> CustomizePageFooter { get; set; }
    }

    /// <summary>A spreadsheet cell about to be written.</summary>
    public class GridExportCustomizeCellEventArgs : EventArgs
    {
        public SheetAreaType AreaType { get; init; }
        public string ColumnFieldName { get; init; }
        public int RowIndex { get; init; }
        public object DataItem { get; init; }
        public object Value { get; set; }
        public XlFormattingObject Formatting { get; set; } = new();
        public bool Handled { get; set; }
    }

    /// <summary>Visual settings of a PDF element.</summary>
    public class GridDocumentExportElementStyle
    {
        public DXFont Font { get; set; }
        public Color ForeColor { get; set; } = Color.Black;
        public Color BackColor { get; set; } = Color.Empty;
        public Color BorderColor { get; set; } = Color.Gray;
        public BorderDashStyle BorderDashStyle { get; set; }
        public float BorderWidth { get; set; } = 0.5f;
        public PaddingInfo Padding { get; set; } = new PaddingInfo(2, 2, 1, 1, 96);
        public TextAlignment TextAlignment { get; set; } = TextAlignment.MiddleLeft;
        public bool WordWrap { get; set; }

        internal GridDocumentExportElementStyle Clone() => (GridDocumentExportElementStyle)MemberwiseClone();
    }

    public class GridDocumentExportCustomizeCellEventArgs : EventArgs
    {
        public DocumentExportAreaType AreaType { get; init; }
        public string ColumnFieldName { get; init; }
        public int RowIndex { get; init; }
        public object DataItem { get; init; }
        public object Value { get; init; }
        public string Text { get; set; }
        public GridDocumentExportElementStyle ElementStyle { get; init; }
        public bool Handled { get; set; }
    }

    public class GridDocumentExportCustomizeDocumentEventArgs : EventArgs
    {
        public GridDocumentExportElementStyle DefaultElementStyle { get; init; }
        public bool Landscape { get; set; }
        public DXMargins Margins { get; set; }
    }

    public class GridDocumentExportCustomizeDocumentHeaderFooterEventArgs : EventArgs
    {
        public string Text { get; set; }
        public GridDocumentExportElementStyle ElementStyle { get; init; }
        public bool Handled { get; set; }
    }

    public class GridDocumentExportCustomizePageHeaderFooterEventArgs : EventArgs
    {
        /// <summary>The text; {0} is replaced by the page number and {1} by the page count.</summary>
        public string Text { get; set; }
        public GridDocumentExportElementStyle ElementStyle { get; init; }
        public bool Handled { get; set; }
    }

    internal static class GridDataHelper
    {
        public static List<object> Enumerate(object data) => data switch
        {
            null => new List<object>(),
            IGridDataSourceStub source => source.GetItems().ToList(),
            string s => new List<object> { s },
            IEnumerable enumerable => enumerable.Cast<object>().ToList(),
            _ => new List<object> { data }
        };

        public static Type ItemType(object data, IReadOnlyList<object> items)
        {
            if (data is IGridDataSourceStub source) return source.ItemType;
            if (data != null)
            {
                var enumerableType = data.GetType().GetInterfaces().Append(data.GetType())
                    .FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>));
                if (enumerableType != null && enumerableType.GetGenericArguments()[0] != typeof(object))
                    return enumerableType.GetGenericArguments()[0];
            }
            return items.FirstOrDefault(i => i != null)?.GetType();
        }
    }
}

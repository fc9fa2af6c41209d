// Stand-in for DevExpress.Blazor (not served here): the grid's column, summary and edit-settings components.
// They render nothing themselves; they register with the parent DxGrid (or column) through a CascadingValue.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DevExpress.Blazor
{
    public abstract class DxGridColumn : ComponentBase, IGridColumn, IDisposable
    {
        [CascadingParameter] public DxGrid Grid { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public IDictionary<string, object> Attributes { get; set; }
        [Parameter] public string Caption { get; set; }
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public string Width { get; set; }
        [Parameter] public int MinWidth { get; set; }
        [Parameter] public int VisibleIndex { get; set; } = -1;
        [Parameter] public GridColumnFixedPosition FixedPosition { get; set; }
        [Parameter] public GridTextAlignment TextAlignment { get; set; }
        [Parameter] public string HeaderCaptionCssClass { get; set; }

        protected override void OnInitialized() => Grid?.RegisterColumn(this);
        protected override void OnParametersSet() => Grid?.OnColumnChanged();
        public virtual void Dispose() => Grid?.UnregisterColumn(this);

        internal virtual string HeaderText => Caption ?? string.Empty;
    }

    public class DxGridDataColumn : DxGridColumn, IGridDataColumn
    {
        [Parameter] public string FieldName { get; set; }
        [Parameter] public string DisplayFormat { get; set; }
        [Parameter] public int ExportWidth { get; set; }
        [Parameter] public bool ReadOnly { get; set; }
        [Parameter] public bool? AllowSort { get; set; }
        [Parameter] public int SortIndex { get; set; } = -1;
        [Parameter] public GridColumnSortOrder SortOrder { get; set; }
        [Parameter] public bool ExportEnabled { get; set; } = true;
        [Parameter] public RenderFragment<GridDataColumnCellDisplayTemplateContext> CellDisplayTemplate { get; set; }
        [Parameter] public RenderFragment EditSettings { get; set; }

        internal IEditSettingsStub EditSettingsInstance { get; set; }

        internal override string HeaderText => Caption ?? FieldName ?? string.Empty;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (EditSettings == null) return;
            builder.OpenComponent<CascadingValue<DxGridDataColumn>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", EditSettings);
            builder.CloseComponent();
        }
    }

    /// <summary>A column of buttons: the CellDisplayTemplate, or Edit/New buttons when the grid edits.</summary>
    public class DxGridCommandColumn : DxGridColumn, IGridCommandColumn
    {
        [Parameter] public bool NewButtonVisible { get; set; } = true;
        [Parameter] public bool EditButtonVisible { get; set; } = true;
        [Parameter] public RenderFragment<GridCommandColumnCellDisplayTemplateContext> CellDisplayTemplate { get; set; }
        [Parameter] public RenderFragment HeaderTemplate { get; set; }
    }

    /// <summary>A total shown in the grid footer under the column with the same FieldName.</summary>
    public class DxGridSummaryItem : ComponentBase, IDisposable
    {
        [CascadingParameter] public DxGrid Grid { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public IDictionary<string, object> Attributes { get; set; }
        [Parameter] public string FieldName { get; set; }
        [Parameter] public string FooterColumnName { get; set; }
        [Parameter] public GridSummaryItemType SummaryType { get; set; }
        [Parameter] public string DisplayText { get; set; }
        [Parameter] public string ValueDisplayFormat { get; set; }
        [Parameter] public bool Visible { get; set; } = true;

        protected override void OnInitialized() => Grid?.RegisterSummary(this);
        protected override void OnParametersSet() => Grid?.OnColumnChanged();
        public void Dispose() => Grid?.UnregisterSummary(this);
    }

    internal interface IEditSettingsStub
    {
    }

    /// <summary>Edit settings of a column: the inline editor becomes a &lt;select&gt; over Data.</summary>
    public class DxComboBoxSettings : ComponentBase, IEditSettingsStub, IDisposable
    {
        [CascadingParameter] public DxGridDataColumn Column { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public IDictionary<string, object> Attributes { get; set; }
        [Parameter] public object Data { get; set; }
        [Parameter] public string TextFieldName { get; set; }
        [Parameter] public string ValueFieldName { get; set; }
        [Parameter] public DataGridFilteringMode FilteringMode { get; set; }
        [Parameter] public string NullText { get; set; }

        protected override void OnInitialized()
        {
            if (Column != null) Column.EditSettingsInstance = this;
        }

        public void Dispose()
        {
            if (Column != null && Column.EditSettingsInstance == this) Column.EditSettingsInstance = null;
        }
    }

    /// <summary>Edit settings of a column: the inline editor becomes an &lt;input type="number"&gt;.</summary>
    public class DxSpinEditSettings : ComponentBase, IEditSettingsStub, IDisposable
    {
        [CascadingParameter] public DxGridDataColumn Column { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public IDictionary<string, object> Attributes { get; set; }
        /// <summary>
        /// Only MinValue is bound here. DevExpress's DxSpinEditSettings also has MaxValue, but on
        /// this stub that parameter goes into Attributes instead of a property of its own.
        /// </summary>
        [Parameter] public object MinValue { get; set; }

        protected override void OnInitialized()
        {
            if (Column != null) Column.EditSettingsInstance = this;
        }

        public void Dispose()
        {
            if (Column != null && Column.EditSettingsInstance == this) Column.EditSettingsInstance = null;
        }
    }
}

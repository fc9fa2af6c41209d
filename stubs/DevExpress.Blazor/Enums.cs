// Stand-in for DevExpress.Blazor (not served here): the enums the wallboard's markup and code use.
// Only the values the project names, plus the zero defaults unset parameters rely on and the full sets pages list with Enum.GetValues.
namespace DevExpress.Blazor
{
    public enum ToolbarItemAlignment { Default, Left, Right }
    public enum ToolbarRenderStyleMode { Plain }
    public enum ButtonRenderStyle { Primary, Secondary, Link }

    public enum GridTextAlignment { Auto, Left, Center, Right }
    public enum GridElementType { DataCell, DataRow, GroupRow, HeaderCell, HeaderRow }
    /// <summary>
    /// Only PopupEditForm and EditCell exist in this stub, whereas the DevExpress GridEditMode also
    /// defines EditForm and EditRow, so markup or code that names those modes does not compile
    /// against it.
    /// </summary>
    public enum GridEditMode { PopupEditForm, EditCell }
    public enum GridPagerPosition { Bottom, Top }
    public enum PagerNavigationMode { InputBox }
    public enum GridColumnResizeMode { NextColumn }
    public enum GridFilterMenuButtonDisplayMode { Always }
    public enum GridSummaryItemType { None, Count, Sum, Min, Max, Avg }
    public enum GridColumnSortOrder { None, Ascending, Descending }
    public enum GridColumnFixedPosition { None, Left, Right }
    public enum GridAllowedDropTarget { None, Internal, External, All }
    public enum GridItemDropPosition { After, Append }
    public enum DocumentExportAreaType { Default, Cell, ColumnHeader, Header, Row, Table }

    public enum ListRenderMode { Virtual }
    public enum DataGridFilteringMode { StartsWith, Contains }
    public enum ListBoxSelectionMode { Single, Multiple }
    public enum DropDownWidthMode { ContentOrEditorWidth, ContentWidth, EditorWidth }
    public enum CheckType { Checkbox, Switch }
    public enum CheckBoxContentAlignment { Near }
    public enum LabelPosition { Right, Left, After, Before }
    public enum BindValueMode { OnLostFocus, OnInput }
    public enum DataEditorClearButtonDisplayMode { Auto }
    public enum UploadMode { Instant, OnButtonClick }

    public enum AccordionExpandMode { Single, Multiple }
    public enum AccordionExpandCollapseAction { HeaderClick, NavigationButtonClick }
    public enum AccordionExpandButtonDisplayMode { End }
    public enum LayoutAnimationType { Slide }

    public enum ToastThemeMode { Auto, Light, Dark, Saturated, Pastel }
    public enum ToastRenderStyle { Primary, Info, Success, Warning, Danger, Light, Dark }
    public enum ToastAnimationType { Fade, Slide, None }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalEdge { Top, Bottom }
}

// Stand-in for DevExpress.Blazor (not served here): the enums the wallboard's markup and code use.
// Only the values the project needs are given meaning; a few neighbours are included so the sets read naturally.
namespace DevExpress.Blazor
{
    public enum ToolbarItemAlignment { Default, Left, Right }
    public enum ToolbarRenderStyleMode { Contained, Plain }
    public enum ButtonRenderStyle { None, Primary, Secondary, Info, Link, Success, Warning, Danger, Light, Dark }
    public enum ButtonRenderStyleMode { Contained, Outline, Text }

    public enum GridTextAlignment { Auto, Left, Center, Right }
    public enum GridElementType { DataCell, DataRow, GroupRow, HeaderCell, HeaderRow, FooterCell, GroupFooterCell, FilterRow, EditRow }
    public enum GridEditMode { EditForm, PopupEditForm, EditRow, EditCell }
    public enum GridPagerPosition { Bottom, Top, TopAndBottom }
    public enum PagerNavigationMode { Auto, InputBox, NumericButtons }
    public enum GridColumnResizeMode { Disabled, NextColumn, ColumnsContainer }
    public enum GridFilterMenuButtonDisplayMode { Default, Never, Always }
    public enum GridSummaryItemType { None, Count, Sum, Min, Max, Avg }
    public enum GridColumnSortOrder { None, Ascending, Descending }
    public enum GridColumnFixedPosition { None, Left, Right }
    public enum GridAllowedDropTarget { None, Internal, External, All }
    public enum GridItemDropPosition { Before, After, Inside, Append }
    public enum DocumentExportAreaType { Default, Cell, ColumnHeader, Header, Row, Table, GroupRow, TotalFooter, GroupFooter }

    public enum ListRenderMode { Entire, Virtual }
    public enum DataGridFilteringMode { None, StartsWith, Contains }
    public enum ListBoxSelectionMode { None, Single, Multiple }
    public enum DropDownWidthMode { ContentOrEditorWidth, ContentWidth, EditorWidth }
    public enum CheckType { Checkbox, Switch }
    public enum CheckBoxContentAlignment { Default, Left, Right, Center, SpaceBetween, SpaceAround, Near, Far }
    public enum LabelPosition { Right, Left, After, Before }
    public enum BindValueMode { OnLostFocus, OnInput, OnDelayedInput }
    public enum DataEditorClearButtonDisplayMode { Auto, Never }
    public enum UploadMode { Instant, OnButtonClick }

    public enum AccordionExpandMode { Single, SingleOrNone, Multiple }
    public enum AccordionExpandCollapseAction { Default, HeaderClick, NavigationButtonClick }
    public enum AccordionExpandButtonDisplayMode { Start, End, None }
    public enum LayoutAnimationType { None, Slide }

    public enum ToastThemeMode { Auto, Light, Dark, Saturated, Pastel }
    public enum ToastRenderStyle { Primary, Info, Success, Warning, Danger, Light, Dark }
    public enum ToastAnimationType { Fade, Slide, None }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalEdge { Top, Bottom }
}

// Stand-in for DevExpress Blazor: the grid's interface, layout and event/template context types.
using DevExpress.Data.Filtering;

namespace DevExpress.Blazor;

public interface IGrid
{
    void LoadLayout(GridPersistentLayout layout);
    GridPersistentLayout SaveLayout();
    void ShowColumnChooser();
}

public class GridPersistentLayout
{
    public int PageSize { get; set; }
    public List<GridPersistentLayoutColumn> Columns { get; set; } = new();
}

public class GridPersistentLayoutColumn
{
    public bool Visible { get; set; } = true;
    public string Width { get; set; }
    public string MinWidth { get; set; }
    public string FieldName { get; set; }
}

public class GridDataColumnCellDisplayTemplateContext
{
    public object DataItem { get; init; }
    public object Value { get; init; }
    public string DisplayText { get; init; }
    public int VisibleIndex { get; init; }
}

public class GridDetailRowTemplateContext
{
    public object DataItem { get; init; }
    public int VisibleIndex { get; init; }
}

public class GridColumnHeaderCaptionTemplateContext
{
    public DxGridDataColumn DataColumn { get; init; }
}

public class GridDataColumnFilterMenuTemplateContext
{
    internal DxGrid Grid { get; init; }
    public DxGridDataColumn DataColumn { get; init; }

    public CriteriaOperator FilterCriteria
    {
        get => DataColumn.FilterCriteria;
        set => Grid.SetFilter(DataColumn, value);
    }
}

public class GridCustomizeElementEventArgs
{
    public GridElementType ElementType { get; init; }
    public int VisibleIndex { get; init; }
    public object DataItem { get; init; }
    public string CssClass { get; set; }
}

public class GridCustomizeSummaryDisplayTextEventArgs
{
    public DxGridSummaryItem Item { get; init; }
    public object Value { get; init; }
    public string DisplayText { get; set; }
}

public class GridCustomSummaryEventArgs
{
    public DxGridSummaryItem Item { get; init; }
    public IEnumerable<object> Rows { get; init; }
    public object TotalValue { get; set; }
}

// Stand-in for DevExpress Blazor's DxGrid: an HTML table of Data with its columns, a pager, a totals
// footer, detail rows, column filter menus, a column chooser and a layout that can be saved and loaded.
using System.Collections;
using DevExpress.Data.Filtering;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DevExpress.Blazor;

public class DxGrid : ComponentBase, IGrid
{
    [Parameter] public object Data { get; set; }
    [Parameter] public RenderFragment Columns { get; set; }
    [Parameter] public RenderFragment TotalSummary { get; set; }
    [Parameter] public RenderFragment<GridDetailRowTemplateContext> DetailRowTemplate { get; set; }
    [Parameter] public int PageSize { get; set; } = 10;
    [Parameter] public bool AutoCollapseDetailRow { get; set; }
    [Parameter] public Action<GridCustomizeElementEventArgs> CustomizeElement { get; set; }
    [Parameter] public Action<GridCustomizeSummaryDisplayTextEventArgs> CustomizeSummaryDisplayText { get; set; }
    [Parameter] public Action<GridCustomSummaryEventArgs> CustomSummary { get; set; }
    /// <summary>
    /// Grouping is not implemented here: ShowGroupPanel and AutoExpandAllGroupRows are never read.
    /// DevExpress's grid shows a panel where column headers can be dragged to group rows, and it
    /// can expand those groups.
    /// </summary>
    [Parameter] public bool ShowGroupPanel { get; set; }
    [Parameter] public bool AutoExpandAllGroupRows { get; set; }
    /// <summary>
    /// KeyboardNavigationEnabled is never read in this stub, unlike DevExpress, where it lets users
    /// move focus across grid elements with the keyboard.
    /// </summary>
    [Parameter] public bool KeyboardNavigationEnabled { get; set; }
    /// <summary>
    /// VirtualScrollingEnabled is ignored and rows stay paged, whereas DevExpress's grid loads rows
    /// as the user scrolls.
    /// </summary>
    [Parameter] public bool VirtualScrollingEnabled { get; set; }
    /// <summary>
    /// ColumnResizeMode is never read, so headers cannot be dragged to resize columns as they can
    /// be in DevExpress's grid.
    /// </summary>
    [Parameter] public GridColumnResizeMode ColumnResizeMode { get; set; }
    [Parameter] public GridFilterMenuButtonDisplayMode FilterMenuButtonDisplayMode { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> Attributes { get; set; }

    private readonly List<DxGridDataColumn> columns = new();
    private readonly List<DxGridSummaryItem> summaries = new();
    private readonly HashSet<object> expanded = new();
    private int? pageSizeOverride;
    private int pageIndex;
    private bool columnChooserOpen;
    private DxGridDataColumn filterMenuColumn;
    private object lastData;

    private int EffectivePageSize => Math.Max(1, pageSizeOverride ?? PageSize);

    internal void AddColumn(DxGridDataColumn column) { columns.Add(column); StateHasChanged(); }
    internal void RemoveColumn(DxGridDataColumn column) => columns.Remove(column);
    internal void AddSummary(DxGridSummaryItem item) { summaries.Add(item); StateHasChanged(); }
    internal void RemoveSummary(DxGridSummaryItem item) => summaries.Remove(item);

    internal void SetFilter(DxGridDataColumn column, CriteriaOperator criteria)
    {
        column.FilterCriteria = criteria;
        pageIndex = 0;
        filterMenuColumn = null;
        StateHasChanged();
    }

    /// <summary>
    /// Each call here flips the chooser open or shut, so a second call hides it; DevExpress's
    /// ShowColumnChooser opens the chooser.
    /// </summary>
    public void ShowColumnChooser()
    {
        columnChooserOpen = !columnChooserOpen;
        StateHasChanged();
    }

    /// <summary>
    /// Only the page size and each column's visibility and widths are saved. DevExpress's layout
    /// also holds other state, such as the page index and the filter criteria.
    /// </summary>
    public GridPersistentLayout SaveLayout() => new()
    {
        PageSize = EffectivePageSize,
        Columns = columns.Select(c => new GridPersistentLayoutColumn
        {
            FieldName = c.FieldName,
            Visible = c.IsVisible,
            Width = c.WidthOverride ?? c.Width,
            MinWidth = c.MinWidthOverride ?? (c.MinWidth > 0 ? c.MinWidth.ToString() : null)
        }).ToList()
    };

    public void LoadLayout(GridPersistentLayout layout)
    {
        if (layout == null) return;
        if (layout.PageSize > 0) pageSizeOverride = layout.PageSize;
        foreach (var saved in layout.Columns ?? new())
        {
            var column = columns.FirstOrDefault(c => c.FieldName == saved.FieldName);
            if (column == null) continue;
            column.VisibleOverride = saved.Visible;
            column.WidthOverride = saved.Width;
            column.MinWidthOverride = saved.MinWidth;
        }
        StateHasChanged();
    }

    protected override void OnParametersSet()
    {
        if (!ReferenceEquals(lastData, Data))
        {
            lastData = Data;
            pageIndex = 0;
            expanded.Clear();
        }
    }

    private List<object> FilteredRows()
    {
        var rows = (Data as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>();
        foreach (var column in columns.Where(c => c.FilterCriteria != null))
        {
            rows = rows.Where(r => column.FilterCriteria.Fit(column.GetValue(r)));
        }
        return rows.ToList();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var visible = columns.Where(c => c.IsVisible).ToList();
        var rows = FilteredRows();
        var pageCount = Math.Max(1, (rows.Count + EffectivePageSize - 1) / EffectivePageSize);
        pageIndex = Math.Min(pageIndex, pageCount - 1);
        var hasDetail = DetailRowTemplate != null;

        builder.OpenElement(0, "div");
        builder.AddMultipleAttributes(1, Attributes);
        builder.AddAttribute(2, "class", "dxbl-grid " + (Attributes?.GetValueOrDefault("class") ?? ""));

        builder.OpenComponent<CascadingValue<DxGrid>>(3);
        builder.AddComponentParameter(4, "Value", this);
        builder.AddComponentParameter(5, "IsFixed", true);
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(b => { b.AddContent(0, Columns); b.AddContent(1, TotalSummary); }));
        builder.CloseComponent();

        if (columnChooserOpen) BuildColumnChooser(builder);

        builder.OpenElement(10, "table");
        builder.AddAttribute(11, "class", "dxbl-grid-table");
        builder.OpenElement(12, "thead");
        builder.OpenElement(13, "tr");
        if (hasDetail) { builder.OpenElement(14, "th"); builder.CloseElement(); }
        foreach (var column in visible)
        {
            builder.OpenElement(15, "th");
            builder.SetKey(column);
            builder.AddAttribute(16, "style", column.Style());
            if (column.HeaderCaptionTemplate != null)
                builder.AddContent(17, column.HeaderCaptionTemplate(new GridColumnHeaderCaptionTemplateContext { DataColumn = column }));
            else
                builder.AddContent(18, column.Caption ?? column.FieldName);
            // A filter button appears only for columns with a FilterMenuTemplate, and
            // FilterMenuButtonDisplayMode is never read. DevExpress's grid also offers its own
            // filter menu for columns without a template.
            if (column.FilterMenuTemplate != null)
            {
                builder.OpenElement(19, "button");
                builder.AddAttribute(20, "type", "button");
                builder.AddAttribute(21, "class", "dxbl-grid-filter-menu-funnel-btn" + (column.FilterCriteria != null ? " active" : ""));
                builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => filterMenuColumn = filterMenuColumn == column ? null : column));
                builder.AddMarkupContent(23, "<span class=\"dxbl-image\">&#x25BE;</span>");
                builder.CloseElement();
                if (filterMenuColumn == column)
                {
                    builder.OpenElement(24, "div");
                    builder.AddAttribute(25, "class", "dxbl-grid-filter-menu");
                    builder.AddContent(26, column.FilterMenuTemplate(new GridDataColumnFilterMenuTemplateContext { Grid = this, DataColumn = column }));
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(30, "tbody");
        var start = pageIndex * EffectivePageSize;
        for (var i = start; i < Math.Min(rows.Count, start + EffectivePageSize); i++)
        {
            BuildRow(builder, rows[i], i, visible, hasDetail);
        }
        builder.CloseElement();

        if (summaries.Count > 0)
        {
            builder.OpenElement(60, "tfoot");
            builder.OpenElement(61, "tr");
            if (hasDetail) { builder.OpenElement(62, "td"); builder.CloseElement(); }
            foreach (var column in visible)
            {
                builder.OpenElement(63, "td");
                builder.SetKey(column);
                builder.AddAttribute(64, "class", "dxbl-grid-footer-cell");
                var texts = summaries.Where(s => s.FieldName == column.FieldName).Select(s => SummaryText(s, column, rows));
                builder.AddContent(65, string.Join(" ", texts));
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        if (pageCount > 1) BuildPager(builder, pageCount);
        builder.CloseElement();
    }

    private void BuildRow(RenderTreeBuilder builder, object item, int index, List<DxGridDataColumn> visible, bool hasDetail)
    {
        builder.OpenRegion(40);
        var args = new GridCustomizeElementEventArgs { ElementType = GridElementType.DataRow, VisibleIndex = index, DataItem = item };
        CustomizeElement?.Invoke(args);
        builder.OpenElement(0, "tr");
        builder.SetKey(item);
        builder.AddAttribute(1, "class", args.CssClass);
        if (hasDetail)
        {
            builder.OpenElement(2, "td");
            builder.OpenElement(3, "button");
            builder.AddAttribute(4, "type", "button");
            builder.AddAttribute(5, "class", "dxbl-grid-expand-btn");
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleDetail(item)));
            builder.AddContent(7, expanded.Contains(item) ? "−" : "+");
            builder.CloseElement();
            builder.CloseElement();
        }
        foreach (var column in visible)
        {
            var value = column.GetValue(item);
            var text = column.Format(value);
            builder.OpenElement(8, "td");
            builder.SetKey(column);
            builder.AddAttribute(9, "style", column.Style());
            if (column.CellDisplayTemplate != null)
                builder.AddContent(10, column.CellDisplayTemplate(new GridDataColumnCellDisplayTemplateContext { DataItem = item, Value = value, DisplayText = text, VisibleIndex = index }));
            else
                builder.AddContent(11, text);
            builder.CloseElement();
        }
        builder.CloseElement();
        if (hasDetail && expanded.Contains(item))
        {
            builder.OpenElement(12, "tr");
            builder.AddAttribute(13, "class", "dxbl-grid-detail-row");
            builder.OpenElement(14, "td");
            builder.AddAttribute(15, "colspan", visible.Count + 1);
            builder.AddContent(16, DetailRowTemplate(new GridDetailRowTemplateContext { DataItem = item, VisibleIndex = index }));
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseRegion();
    }

    private void ToggleDetail(object item)
    {
        if (!expanded.Remove(item))
        {
            if (AutoCollapseDetailRow) expanded.Clear();
            expanded.Add(item);
        }
    }

    private string SummaryText(DxGridSummaryItem item, DxGridDataColumn column, List<object> rows)
    {
        object value;
        switch (item.SummaryType)
        {
            case GridSummaryItemType.Count:
                value = rows.Count;
                break;
            case GridSummaryItemType.Custom:
                var custom = new GridCustomSummaryEventArgs { Item = item, Rows = rows };
                CustomSummary?.Invoke(custom);
                value = custom.TotalValue;
                break;
            default:
                var values = rows.Select(column.GetValue).Where(v => v != null).ToList();
                var numbers = values.Select(Convert.ToDecimal).ToList();
                value = item.SummaryType switch
                {
                    GridSummaryItemType.Min => numbers.Count > 0 ? numbers.Min() : null,
                    GridSummaryItemType.Max => numbers.Count > 0 ? numbers.Max() : null,
                    GridSummaryItemType.Avg => numbers.Count > 0 ? numbers.Average() : null,
                    _ => values.FirstOrDefault() is int or long ? (object)(long)numbers.Sum() : numbers.Sum()
                };
                break;
        }
        var args = new GridCustomizeSummaryDisplayTextEventArgs
        {
            Item = item,
            Value = value,
            DisplayText = item.SummaryType == GridSummaryItemType.Count ? $"{item.SummaryType}: {value}" : $"{item.SummaryType}: {column.Format(value)}"
        };
        CustomizeSummaryDisplayText?.Invoke(args);
        return args.DisplayText;
    }

    private void BuildPager(RenderTreeBuilder builder, int pageCount)
    {
        builder.OpenElement(70, "div");
        builder.AddAttribute(71, "class", "dxbl-pager");
        AddPagerButton(builder, 72, "‹", pageIndex > 0, () => pageIndex--);
        builder.OpenElement(73, "span");
        builder.AddContent(74, $" {pageIndex + 1} / {pageCount} ");
        builder.CloseElement();
        AddPagerButton(builder, 75, "›", pageIndex < pageCount - 1, () => pageIndex++);
        builder.CloseElement();
    }

    private void AddPagerButton(RenderTreeBuilder builder, int sequence, string text, bool enabled, Action onClick)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "disabled", !enabled);
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddContent(4, text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    private void BuildColumnChooser(RenderTreeBuilder builder)
    {
        builder.OpenElement(80, "div");
        builder.AddAttribute(81, "class", "dxbl-column-chooser");
        foreach (var column in columns.Where(c => !string.IsNullOrEmpty(c.Caption)))
        {
            builder.OpenElement(82, "label");
            builder.SetKey(column);
            builder.OpenElement(83, "input");
            builder.AddAttribute(84, "type", "checkbox");
            builder.AddAttribute(85, "checked", column.IsVisible);
            builder.AddAttribute(86, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => column.VisibleOverride = e.Value is true));
            builder.CloseElement();
            builder.AddContent(87, " " + column.Caption);
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}

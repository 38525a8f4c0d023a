// Stand-in for DevExpress Blazor: a grid column; it registers with its grid and renders nothing itself.
using System.Globalization;
using DevExpress.Data.Filtering;
using Microsoft.AspNetCore.Components;

namespace DevExpress.Blazor;

public class DxGridDataColumn : ComponentBase, IDisposable
{
    [CascadingParameter] internal DxGrid Grid { get; set; }

    [Parameter] public string FieldName { get; set; }
    [Parameter] public string Caption { get; set; }
    [Parameter] public string DisplayFormat { get; set; }
    [Parameter] public string Width { get; set; }
    [Parameter] public int MinWidth { get; set; }
    [Parameter] public GridTextAlignment TextAlignment { get; set; }
    [Parameter] public bool Visible { get; set; } = true;
    [Parameter] public RenderFragment<GridDataColumnCellDisplayTemplateContext> CellDisplayTemplate { get; set; }
    [Parameter] public RenderFragment<GridColumnHeaderCaptionTemplateContext> HeaderCaptionTemplate { get; set; }
    [Parameter] public RenderFragment<GridDataColumnFilterMenuTemplateContext> FilterMenuTemplate { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> Attributes { get; set; }

    internal bool? VisibleOverride { get; set; }
    internal string WidthOverride { get; set; }
    internal string MinWidthOverride { get; set; }
    internal CriteriaOperator FilterCriteria { get; set; }

    internal bool IsVisible => VisibleOverride ?? Visible;

    protected override void OnInitialized() => Grid?.AddColumn(this);

    public void Dispose() => Grid?.RemoveColumn(this);

    internal object GetValue(object item)
    {
        if (item == null || string.IsNullOrEmpty(FieldName)) return null;
        return item.GetType().GetProperty(FieldName)?.GetValue(item);
    }

    internal string Format(object value)
    {
        if (value == null) return string.Empty;
        if (string.IsNullOrEmpty(DisplayFormat)) return Convert.ToString(value, CultureInfo.CurrentCulture);
        if (DisplayFormat.Contains("{0")) return string.Format(CultureInfo.CurrentCulture, DisplayFormat, value);
        return value is IFormattable formattable ? formattable.ToString(DisplayFormat, CultureInfo.CurrentCulture) : value.ToString();
    }

    internal string Style()
    {
        var width = WidthOverride ?? Width;
        var minWidth = MinWidthOverride ?? (MinWidth > 0 ? MinWidth.ToString() : null);
        var style = "";
        if (!string.IsNullOrEmpty(width)) style += $"width:{Px(width)};";
        if (!string.IsNullOrEmpty(minWidth)) style += $"min-width:{Px(minWidth)};";
        // With Auto, no text-align is written, so numbers keep the table's default alignment;
        // DevExpress's Auto aligns numeric columns to the right.
        if (TextAlignment != GridTextAlignment.Auto) style += $"text-align:{TextAlignment.ToString().ToLowerInvariant()};";
        return style;
    }

    private static string Px(string size) => size.All(char.IsDigit) ? size + "px" : size;
}

public class DxGridSummaryItem : ComponentBase, IDisposable
{
    [CascadingParameter] internal DxGrid Grid { get; set; }

    [Parameter] public string FieldName { get; set; }
    [Parameter] public GridSummaryItemType SummaryType { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> Attributes { get; set; }

    protected override void OnInitialized() => Grid?.AddSummary(this);

    public void Dispose() => Grid?.RemoveSummary(this);
}

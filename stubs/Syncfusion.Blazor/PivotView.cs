// Stand-in for Syncfusion.Blazor.PivotView: a plain pivot table of the data source. One row per
// distinct combination of the row fields, one column per distinct combination of the column fields
// and each value field; each cell that value's sum, or a count where its Type is Count.
using System.Collections;
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.PivotView;

/// <summary>
/// SfPivotView cascades one PivotSettings object to its nested settings components, which store the
/// data source, the formats and the fields in it. Each field component adds itself once, on
/// initialization, and calls back StateHasChanged so the table is rebuilt. Unlike Syncfusion's
/// pivot view, the output is a plain HTML table with no toolbar, field list, grand totals,
/// drill-down or selection.
/// </summary>
public enum SummaryTypes { Sum, Count, Avg, Min, Max }
public enum AggregateTypes { Sum, Count, Avg, Min, Max }
public enum ToolbarItems { Export, SubTotal, GrandTotal, FieldList }
public enum SelectionMode { Cell, Row, Column, Both }
public enum PivotTableSelectionType { Single, Multiple }
public enum PivotCellSelectionMode { Box, Flow }

public class PivotField
{
    public string Name { get; init; }
    public string Caption { get; init; }
    public SummaryTypes Type { get; init; }
}

/// <summary>What the settings components nested in a pivot view declare.</summary>
public class PivotSettings
{
    public IEnumerable DataSource { get; set; }
    public string EmptyCellsTextContent { get; set; } = "";
    public List<PivotField> Rows { get; } = new();
    public List<PivotField> Columns { get; } = new();
    public List<PivotField> Values { get; } = new();
    public Dictionary<string, string> Formats { get; } = new();
    internal Action Changed { get; set; }
}

public class SfPivotView<TValue> : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }
    /// <summary>
    /// Toolbar and AggregateTypes are accepted but ignored here, while Syncfusion shows the listed
    /// toolbar items.
    /// </summary>
    [Parameter] public List<ToolbarItems> Toolbar { get; set; }
    [Parameter] public List<AggregateTypes> AggregateTypes { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> Attributes { get; set; }

    private readonly PivotSettings settings = new();

    protected override void OnInitialized() => settings.Changed = StateHasChanged;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<PivotSettings>>(0);
        builder.AddComponentParameter(1, "Value", settings);
        builder.AddComponentParameter(2, "IsFixed", true);
        builder.AddComponentParameter(3, "ChildContent", ChildContent);
        builder.CloseComponent();

        var data = settings.DataSource?.Cast<object>().ToList() ?? new List<object>();
        var rowKeys = Keys(data, settings.Rows);
        var columnKeys = Keys(data, settings.Columns);

        builder.OpenElement(10, "table");
        builder.AddAttribute(11, "class", "e-pivotview");
        builder.OpenElement(12, "thead");
        builder.OpenElement(13, "tr");
        foreach (var field in settings.Rows)
        {
            builder.OpenElement(14, "th");
            builder.AddContent(15, field.Caption ?? field.Name);
            builder.CloseElement();
        }
        foreach (var columnKey in columnKeys)
        {
            foreach (var value in settings.Values)
            {
                builder.OpenElement(16, "th");
                builder.AddContent(17, string.Join(" ", columnKey.Append(value.Caption ?? value.Name).Where(s => !string.IsNullOrEmpty(s))));
                builder.CloseElement();
            }
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(20, "tbody");
        foreach (var rowKey in rowKeys)
        {
            var rowItems = data.Where(d => Matches(d, settings.Rows, rowKey)).ToList();
            builder.OpenElement(21, "tr");
            foreach (var part in rowKey)
            {
                builder.OpenElement(22, "td");
                builder.AddContent(23, part);
                builder.CloseElement();
            }
            foreach (var columnKey in columnKeys)
            {
                var cellItems = rowItems.Where(d => Matches(d, settings.Columns, columnKey)).ToList();
                foreach (var value in settings.Values)
                {
                    builder.OpenElement(24, "td");
                    builder.AddContent(25, cellItems.Count == 0 ? settings.EmptyCellsTextContent : Format(value, Aggregate(cellItems, value)));
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    private static object Read(object item, string field) => item.GetType().GetProperty(field)?.GetValue(item);

    private static List<string[]> Keys(List<object> data, List<PivotField> fields) => data
        .Select(d => fields.Select(f => Convert.ToString(Read(d, f.Name), CultureInfo.CurrentCulture)).ToArray())
        .DistinctBy(k => string.Join("\u001f", k))
        .OrderBy(k => string.Join("\u001f", k), StringComparer.CurrentCulture)
        .ToList();

    private static bool Matches(object item, List<PivotField> fields, string[] key) =>
        fields.Select((f, i) => Convert.ToString(Read(item, f.Name), CultureInfo.CurrentCulture) == key[i]).All(x => x);

    /// <summary>
    /// Avg, Min and Max are summed the same way as Sum here, unlike Syncfusion, which computes the
    /// average, minimum or maximum.
    /// </summary>
    private static decimal Aggregate(List<object> items, PivotField value) => value.Type == SummaryTypes.Count
        ? items.Count
        : items.Select(i => Read(i, value.Name)).Where(v => v != null).Sum(Convert.ToDecimal);

    private string Format(PivotField value, decimal number) =>
        settings.Formats.TryGetValue(value.Name, out var format) ? number.ToString(format.Trim(), CultureInfo.CurrentCulture) : number.ToString("0.##", CultureInfo.CurrentCulture);
}

/// <summary>A settings component: takes its parameters and hands its content the pivot's settings.</summary>
public abstract class PivotSettingsPart : ComponentBase
{
    [CascadingParameter] public PivotSettings Settings { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> Attributes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
}

public class PivotViewDataSourceSettings<TValue> : PivotSettingsPart
{
    [Parameter] public IEnumerable<TValue> DataSource { get; set; }
    [Parameter] public string EmptyCellsTextContent { get; set; }

    protected override void OnParametersSet()
    {
        if (Settings == null) return;
        Settings.DataSource = DataSource;
        Settings.EmptyCellsTextContent = EmptyCellsTextContent ?? "";
    }
}

public class PivotViewRows : PivotSettingsPart { }
public class PivotViewColumns : PivotSettingsPart { }
public class PivotViewValues : PivotSettingsPart { }
public class PivotViewFormatSettings : PivotSettingsPart { }
public class PivotViewFieldMapping : PivotSettingsPart { }
/// <summary>
/// These sizing and selection parameters have no effect in this stub, while Syncfusion applies them
/// to its grid.
/// </summary>
public class PivotViewGridSettings : PivotSettingsPart
{
    [Parameter] public bool AllowSelection { get; set; }
    [Parameter] public double ColumnWidth { get; set; }
    [Parameter] public double RowHeight { get; set; }
}

public class PivotViewSelectionSettings : PivotSettingsPart
{
    [Parameter] public SelectionMode Mode { get; set; }
    [Parameter] public PivotTableSelectionType Type { get; set; }
    [Parameter] public PivotCellSelectionMode CellSelectionMode { get; set; }
}

public abstract class PivotFieldPart : PivotSettingsPart
{
    [Parameter] public string Name { get; set; }
    [Parameter] public string Caption { get; set; }

    protected abstract List<PivotField> Target { get; }
    protected virtual SummaryTypes FieldType => SummaryTypes.Sum;

    protected override void OnInitialized()
    {
        if (Settings == null) return;
        Target.Add(new PivotField { Name = Name, Caption = Caption, Type = FieldType });
        Settings.Changed?.Invoke();
    }
}

public class PivotViewRow : PivotFieldPart { protected override List<PivotField> Target => Settings.Rows; }
public class PivotViewColumn : PivotFieldPart { protected override List<PivotField> Target => Settings.Columns; }

public class PivotViewValue : PivotFieldPart
{
    [Parameter] public SummaryTypes Type { get; set; }
    protected override List<PivotField> Target => Settings.Values;
    protected override SummaryTypes FieldType => Type;
}

public class PivotViewField : PivotSettingsPart
{
    [Parameter] public string Name { get; set; }
    [Parameter] public string Caption { get; set; }
    [Parameter] public string DataType { get; set; }
}

public class PivotViewFormatSetting : PivotSettingsPart
{
    [Parameter] public string Name { get; set; }
    [Parameter] public string Format { get; set; }
    /// <summary>
    /// Currency is ignored here, while Syncfusion uses it for currency formats.
    /// </summary>
    [Parameter] public string Currency { get; set; }

    protected override void OnParametersSet()
    {
        if (Settings != null && Name != null && Format != null) Settings.Formats[Name] = Format;
    }
}

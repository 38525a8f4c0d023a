// Stand-in for DevExpress Blazor's charts: each series renders, as a plain list, every argument with
// its value summed from the chart's Data. Axes, legends, labels and tooltips take their parameters only.
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DevExpress.Blazor;

public abstract class DxChartBase<T> : ComponentBase
{
    [Parameter] public IEnumerable<T> Data { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }
    /// <summary>
    /// Palette is never applied in this stub, whereas DevExpress's chart colours its series from
    /// it.
    /// </summary>
    [Parameter] public string[] Palette { get; set; }
    [Parameter] public ChartPaletteExtensionMode PaletteExtensionMode { get; set; }
    /// <summary>
    /// Height and Width are accepted but never written to the rendered div, unlike DevExpress's
    /// chart, which sizes itself from them.
    /// </summary>
    [Parameter] public string Height { get; set; }
    [Parameter] public string Width { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> Attributes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddMultipleAttributes(1, Attributes);
        builder.AddAttribute(2, "class", "dx-chart " + (Attributes?.GetValueOrDefault("class") ?? ""));
        builder.OpenComponent<CascadingValue<IEnumerable<T>>>(3);
        builder.AddComponentParameter(4, "Value", Data);
        builder.AddComponentParameter(5, "Name", "ChartData");
        builder.AddComponentParameter(6, "ChildContent", ChildContent);
        builder.CloseComponent();
        builder.CloseElement();
    }
}

public class DxChart<T> : DxChartBase<T>
{
    /// <summary>
    /// Rotated is ignored here; in DevExpress it swaps the argument and value axes.
    /// </summary>
    [Parameter] public bool Rotated { get; set; }
}

public class DxPieChart<T> : DxChartBase<T>
{
    [Parameter] public double? Diameter { get; set; }
    /// <summary>
    /// Diameter and InnerDiameter are ignored here; in DevExpress's pie chart they set its size,
    /// and an InnerDiameter above zero turns the pie into a doughnut.
    /// </summary>
    [Parameter] public double InnerDiameter { get; set; }
}

public abstract class DxChartSeriesBase<T, TArgument, TValue> : ComponentBase
{
    [CascadingParameter(Name = "ChartData")] public IEnumerable<T> Data { get; set; }
    [Parameter] public string Name { get; set; }
    [Parameter] public Expression<Func<T, TArgument>> ArgumentField { get; set; }
    [Parameter] public Expression<Func<T, TValue>> ValueField { get; set; }
    [Parameter] public Func<IEnumerable<TValue>, TValue> SummaryMethod { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> Attributes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Data == null || ArgumentField == null || ValueField == null) return;
        var argument = ArgumentField.Compile();
        var value = ValueField.Compile();
        var summary = SummaryMethod ?? (values => values.FirstOrDefault());
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dx-chart-series");
        if (!string.IsNullOrEmpty(Name))
        {
            builder.OpenElement(2, "strong");
            builder.AddContent(3, Name);
            builder.CloseElement();
        }
        builder.OpenElement(4, "ul");
        foreach (var group in Data.GroupBy(argument))
        {
            builder.OpenElement(5, "li");
            builder.AddContent(6, $"{group.Key}: {string.Format(CultureInfo.CurrentCulture, "{0:#,0.##}", summary(group.Select(value)))}");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }
}

public class DxChartBarSeries<T, TArgument, TValue> : DxChartSeriesBase<T, TArgument, TValue> { }
public class DxChartStackedBarSeries<T, TArgument, TValue> : DxChartSeriesBase<T, TArgument, TValue> { }
public class DxPieChartSeries<T, TArgument, TValue> : DxChartSeriesBase<T, TArgument, TValue> { }

public class ChartTooltipPoint
{
    public object Argument { get; init; }
    public object Value { get; init; }
    public string SeriesName { get; init; }
}

public class ChartTooltipData
{
    public ChartTooltipPoint Point { get; init; }
}

/// <summary>Chart parts that only take their parameters here.</summary>
public abstract class DxChartPart : ComponentBase
{
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> Attributes { get; set; }
    protected override void BuildRenderTree(RenderTreeBuilder builder) { }
}

public class DxChartArgumentAxis : DxChartPart
{
    [Parameter] public ChartAxisTickInterval TickInterval { get; set; }
}

public class DxChartLegend : DxChartPart
{
    [Parameter] public bool Visible { get; set; } = true;
    [Parameter] public HorizontalAlignment HorizontalAlignment { get; set; }
    [Parameter] public VerticalEdge VerticalAlignment { get; set; }
    [Parameter] public RelativePosition Position { get; set; }
    [Parameter] public Orientation Orientation { get; set; }
}

public class DxChartTooltip : DxChartPart
{
    [Parameter] public bool Enabled { get; set; }
    [Parameter] public RelativePosition Position { get; set; }
    [Parameter] public RenderFragment<ChartTooltipData> ChildContent { get; set; }
}

public class DxChartSeriesLabel : DxChartPart
{
    [Parameter] public bool Visible { get; set; }
    [Parameter] public ChartElementFormat ValueFormat { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }
}

public class DxChartSeriesLabelConnector : DxChartPart
{
    [Parameter] public bool Visible { get; set; }
}

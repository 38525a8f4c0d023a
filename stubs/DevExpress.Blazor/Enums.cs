// Stand-in for DevExpress Blazor: the enums and small value types that Audit.UI names.
namespace DevExpress.Blazor;

public enum GridColumnResizeMode { Disabled, NextColumn, ColumnsContainer }
public enum GridFilterMenuButtonDisplayMode { Default, Always, Never }
public enum GridTextAlignment { Auto, Left, Center, Right }
public enum GridSummaryItemType { None, Sum, Min, Max, Count, Avg, Custom }
public enum GridElementType { DataRow, DetailRow, HeaderCell, DataCell, FooterCell }
public enum ChartPaletteExtensionMode { Alternate, Blend, Extrapolate }
public enum RelativePosition { Inside, Outside }
public enum VerticalEdge { Top, Bottom }
public enum HorizontalAlignment { Left, Center, Right }
public enum Orientation { Horizontal, Vertical }

public readonly struct ChartAxisTickInterval
{
    public double Value { get; }
    private ChartAxisTickInterval(double value) => Value = value;
    public static explicit operator ChartAxisTickInterval(double value) => new(value);
}

public class ChartElementFormat
{
    public string Format { get; private init; }
    public int Precision { get; private init; }
    public static ChartElementFormat Thousands(int precision) => new() { Format = "thousands", Precision = precision };
}

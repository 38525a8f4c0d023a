// Stand-in for Syncfusion.Blazor.Maps: no map is drawn; each bubble layer lists its data source's
// names with their values. The other map parts take their parameters only.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Maps;

/// <summary>
/// Unlike Syncfusion's SfMaps, which draws an SVG map, nothing is drawn here: SfMaps wraps its
/// content in a div, MapsBubble lists each item's Name and ValuePath value, and the other parts
/// render child content and ignore their parameters.
/// </summary>
public abstract class MapsPart : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> Attributes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
}

public class SfMaps : MapsPart
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "e-maps");
        builder.AddContent(2, ChildContent);
        builder.CloseElement();
    }
}

public class MapsLayers : MapsPart { }
public class MapsLayer<T> : MapsPart { }
public class MapsBubbleSettings : MapsPart { }

public class MapsBubble<T> : MapsPart
{
    [Parameter] public IEnumerable<object> DataSource { get; set; }
    [Parameter] public string ValuePath { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "ul");
        builder.AddAttribute(1, "class", "e-maps-bubbles");
        foreach (var item in DataSource ?? Enumerable.Empty<object>())
        {
            var name = item.GetType().GetProperty("Name")?.GetValue(item);
            var value = ValuePath == null ? null : item.GetType().GetProperty(ValuePath)?.GetValue(item);
            builder.OpenElement(2, "li");
            builder.AddContent(3, string.Format(CultureInfo.CurrentCulture, "{0}: {1:N0}", name, value));
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}

public class MapsAreaSettings : MapsPart { }
public class MapsZoomSettings : MapsPart { }
public class MapsShapeSettings : MapsPart { }
public class MapsBubbleTooltipSettings : MapsPart { }
public class MapsBubbleTooltipTextStyle : MapsPart { }
public class MapsBubbleTooltipBorder : MapsPart { }
public class MapsBubbleBorder : MapsPart { }
public class MapsBubbleHighlightSettings : MapsPart { }
public class MapsBubbleHighlightBorder : MapsPart { }

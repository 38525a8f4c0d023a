// Stand-in for DevExpress Blazor's DxButton, DxGridLayout and DxGridLayoutItem.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DevExpress.Blazor;

public class DxButton : ComponentBase
{
    [Parameter] public string CssClass { get; set; }
    [Parameter] public string Text { get; set; }
    [Parameter] public EventCallback<MouseEventArgs> Click { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> Attributes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddMultipleAttributes(1, Attributes);
        builder.AddAttribute(2, "type", "button");
        builder.AddAttribute(3, "class", CssClass);
        builder.AddAttribute(4, "onclick", Click);
        RenderFragment text = b => b.AddContent(0, Text);
        builder.AddContent(5, ChildContent ?? text);
        builder.CloseElement();
    }
}

public class DxGridLayout : ComponentBase
{
    [Parameter] public RenderFragment Items { get; set; }
    [Parameter] public string CssClass { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dxbl-gridlayout " + CssClass);
        builder.AddAttribute(2, "style", "display:grid;");
        builder.AddContent(3, Items);
        builder.CloseElement();
    }
}

public class DxGridLayoutItem : ComponentBase
{
    [Parameter] public int Row { get; set; }
    [Parameter] public int Column { get; set; }
    [Parameter] public int ColumnSpan { get; set; } = 1;
    [Parameter] public string CssClass { get; set; }
    [Parameter] public RenderFragment Template { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", CssClass);
        builder.AddAttribute(2, "style", $"grid-row:{Row + 1};grid-column:{Column + 1} / span {ColumnSpan};");
        builder.AddContent(3, Template);
        builder.CloseElement();
    }
}

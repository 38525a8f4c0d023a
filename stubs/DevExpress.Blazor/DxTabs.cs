// Stand-in for DevExpress Blazor's DxTabs and DxTabPage: tab headers and the active page's content.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DevExpress.Blazor;

public class DxTabs : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter] public int ActiveTabIndex { get; set; }
    [Parameter] public EventCallback<int> ActiveTabIndexChanged { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> Attributes { get; set; }

    private readonly List<DxTabPage> pages = new();
    private int? activeIndex;

    /// <summary>
    /// Once a tab has been clicked, activeIndex wins over ActiveTabIndex, so a later change to that
    /// parameter from the parent no longer moves the tab. DevExpress's DxTabs follows the new
    /// ActiveTabIndex.
    /// </summary>
    internal int ActiveIndex => activeIndex ?? ActiveTabIndex;

    internal int Register(DxTabPage page)
    {
        pages.Add(page);
        StateHasChanged();
        return pages.Count - 1;
    }

    internal void Unregister(DxTabPage page) => pages.Remove(page);

    private async Task Activate(int index)
    {
        activeIndex = index;
        foreach (var page in pages) page.Refresh();
        await ActiveTabIndexChanged.InvokeAsync(index);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddMultipleAttributes(1, Attributes);
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "dxbl-tabs-tablist");
        for (var i = 0; i < pages.Count; i++)
        {
            var index = i;
            builder.OpenElement(4, "button");
            builder.SetKey(pages[i]);
            builder.AddAttribute(5, "type", "button");
            builder.AddAttribute(6, "class", "dxbl-tabs-item" + (index == ActiveIndex ? " dxbl-active" : ""));
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Activate(index)));
            builder.AddContent(8, pages[i].Text);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "dxbl-tabs-content");
        builder.OpenComponent<CascadingValue<DxTabs>>(11);
        builder.AddComponentParameter(12, "Value", this);
        builder.AddComponentParameter(13, "IsFixed", true);
        builder.AddComponentParameter(14, "ChildContent", ChildContent);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }
}

public class DxTabPage : ComponentBase, IDisposable
{
    [CascadingParameter] internal DxTabs Tabs { get; set; }
    [Parameter] public string Text { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    private int index;

    protected override void OnInitialized() => index = Tabs.Register(this);

    internal void Refresh() => StateHasChanged();

    public void Dispose() => Tabs?.Unregister(this);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Tabs.ActiveIndex == index) builder.AddContent(0, ChildContent);
    }
}

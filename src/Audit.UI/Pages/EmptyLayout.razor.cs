/*
 * Wraps the routed page's Body in two nested divs with the main and content px-4 classes, with no
 * navigation or other surrounding markup.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Components.WebAssembly.Http;
using Microsoft.JSInterop;
using System.Net.Http;
using System.Net.Http.Json;


namespace Audit.UI.Pages
{
    public class EmptyLayout : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "main");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "content px-4");
            // Body is the routed page's content; pages marked with a Layout attribute naming this
            // class, such as the PDF viewer, render here.
            builder.AddContent(4, Body);
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}

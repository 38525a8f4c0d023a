/*
 * Sets a Radzen dialog under #pruebaDialog to 50% width and passes OnValidSubmit on to the parent
 * through the Evento callback.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Components.WebAssembly.Http;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Audit.UI.Pages.TributosLocales
{
    public class DialogSujetoPasivo : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<style>\r\n    #pruebaDialog .rz-dialog {\r\n        width: 50% !important;\r\n    }\r\n</style>");
        }
        [Parameter]
        public EventCallback Evento { get; set; }

        /// <summary>
        /// Invokes Evento with no argument; a default, unassigned EventCallback completes without
        /// calling anything.
        /// </summary>
        private async Task OnValidSubmit()
        {
            await Evento.InvokeAsync();
        }
    }
}

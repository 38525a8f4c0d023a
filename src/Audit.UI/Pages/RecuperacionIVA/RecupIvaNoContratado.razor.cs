using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components.Authorization;
using Audit.Model;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System.Linq.Expressions;

namespace Audit.UI.Pages.RecuperacionIVA
{
    public class RecupIvaNoContratado : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<Audit.UI.Shared.Components.NoContratado.ServicioNoContratado>(0);
            __builder.AddComponentParameter(1, "Title", global::LanguageService.SERVICIO_NO_CONTRATADO);
            __builder.AddComponentParameter(2, "HeaderMessage", global::LanguageService.RECU_IVA_NO_CONTATADO_TEXT);
            __builder.AddComponentParameter(3, "OnlyVideo", "https://www.youtube.com/embed/rN82ajOPQaU");
            __builder.CloseComponent();
        }
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private global::LanguageService LanguageService { get; set; }
    }
}

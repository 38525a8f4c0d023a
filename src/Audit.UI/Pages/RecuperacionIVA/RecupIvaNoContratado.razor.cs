/*
 * Renders the shared ServicioNoContratado component with two localized texts from LanguageService,
 * the Title and the HeaderMessage, and a fixed embedded video address as OnlyVideo. The component
 * has no state of its own, so its output depends only on LanguageService.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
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
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Audit.UI.Shared.Components.NoContratado.ServicioNoContratado>(0);
            builder.AddComponentParameter(1, "Title", LanguageService.SERVICIO_NO_CONTRATADO);
            builder.AddComponentParameter(2, "HeaderMessage", LanguageService.RECU_IVA_NO_CONTATADO_TEXT);
            // The video address is a literal and does not change with the selected language,
            // unlike the two texts above it.
            builder.AddComponentParameter(3, "OnlyVideo", "https://www.youtube.com/embed/rN82ajOPQaU");
            builder.CloseComponent();
        }
        [Inject] private LanguageService LanguageService { get; set; }
    }
}

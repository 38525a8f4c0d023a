/*
 * Renders the /digital-archive page as a "service not contracted" screen for the digital archive
 * feature. It sets a fixed page title and passes ServicioNoContratado a header message, a second
 * column with image, overlay and text, a bottom image and three cards. As on the other
 * not-contracted pages, OnInitializedAsync stores the result of HelperService.ManageAuth for the
 * ARCHIVO_DIGITAL permission in Access. BuildRenderTree uses Access only to choose the title.
 * Until initialization completes, Access is false and the not-contracted title is shown;
 * ComponentBase re-renders afterwards with the resolved value.
 */
using Audit.Model.DTOs;
using Audit.UI.Services;
using Audit.UI.Shared.Utilities;
using Audit.UI.Shared.Components.NoContratado;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Audit.UI.Pages.ArchivoDigital
{
    [Route("/digital-archive")]
    public class Index : ComponentBase
    {
        [CascadingParameter]
        private Task<AuthenticationState>? authenticationState { get; set; }

        [Inject]
        private LanguageService LanguageService { get; set; }
        [Inject]
        private UserInfoService UserInfoService { get; set; }

        [Inject]
        private IJSRuntime js { get; set; }
        [Inject]
        private NavigationManager UriHelper { get; set; }

        [Inject]
        private HttpClient client { get; set; }

        private bool Access;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // The title text is a literal here, so it does not change with the language selected
            // in LanguageService.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Archivo digital")));
            builder.CloseComponent();

            builder.OpenComponent<ServicioNoContratado>(3);
            // True selects the "not available" wording and false the "not contracted" wording.
            // Nothing else in the layout depends on Access.
            builder.AddComponentParameter(4, "Title", Access ? LanguageService.SERVICIO_NO_DISPONIBLE : LanguageService.SERVICIO_NO_CONTRATADO);
            builder.AddComponentParameter(5, "HeaderMessage", LanguageService.ARCHIVO_DIGITAL_NO_CONTRATADO_TEXT1);
            // Images come in pairs: a .webp primary and a .jpg or .png fallback that
            // ServicioNoContratado receives under the matching Fallback parameter name.
            builder.AddComponentParameter(6, "SectionCol2ImageUrl", "images/teclado-white.webp");
            builder.AddComponentParameter(7, "SectionCol2FallbackImageUrl", "images/teclado-white.jpg");
            builder.AddComponentParameter(8, "SectionCol2OverlayText", LanguageService.ARCHIVO_DIGITAL_NO_CONTRATADO_TEXT2);
            builder.AddComponentParameter(9, "SectionCol2Text", LanguageService.ARCHIVO_DIGITAL_NO_CONTRATADO_TEXT3);
            builder.AddComponentParameter(10, "SectionCol2BottomImageUrl", "images/Ordenador_no_contratado.webp");
            builder.AddComponentParameter(11, "SectionCol2BottomFallbackImageUrl", "images/Ordenador_no_contratado.png");
            // Each card also carries a FallbackImageUrl, unlike the cards on the 60-day app page,
            // which set only ImageUrl.
            builder.AddComponentParameter(12, "Cards", new List<CardItem>
            {
                new CardItem
                {
                    ImageUrl = "images/100personalizado.webp",
                    FallbackImageUrl = "images/100personalizado.jpg",
                    OverlayText = LanguageService.CIEN_PERSONALIZADO,
                    CardText = LanguageService.ARCHIVO_DIGITAL_NO_CONTRATADO_TEXT4
                },
                new CardItem
                {
                    ImageUrl = "images/integridad.webp",
                    FallbackImageUrl = "images/integridad.jpg",
                    OverlayText = LanguageService.TUS_ARCHIVOS_SEGUROS,
                    CardText = LanguageService.ARCHIVO_DIGITAL_NO_CONTRATADO_TEXT5
                },
                new CardItem
                {
                    ImageUrl = "images/0papel.webp",
                    FallbackImageUrl = "images/0papel.jpg",
                    OverlayText = LanguageService.OLVIDATE_DEL_PAPEL,
                    CardText = LanguageService.ARCHIVO_DIGITAL_NO_CONTRATADO_TEXT6
                }
            });
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            // Awaits the cascading authentication state first, which must be present, then passes
            // the ARCHIVO_DIGITAL permission selector to ManageAuth.
            bool isAccess = await HelperService.ManageAuth(await authenticationState, permisos => permisos.ARCHIVO_DIGITAL, UriHelper, UserInfoService);
            Access = isAccess;
        }
    }
}

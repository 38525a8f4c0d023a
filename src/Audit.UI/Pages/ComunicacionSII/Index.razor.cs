/*
 * Renders the SII communication page, which always shows the ServicioNoContratado component
 * whatever the user's access: a page title, header text, images and four cards. The only state is
 * Access, set once in OnInitializedAsync by HelperService.ManageAuth from the cascaded
 * authentication state and the COMUNICACION_SII permission. Access changes only the title, between
 * the service-not-available text and the service-not-contracted text.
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

namespace Audit.UI.Pages.ComunicacionSII
{
    [Route("/communication-sii")]
    public class Index : ComponentBase
    {
        [CascadingParameter]
        private Task<AuthenticationState>? authenticationState { get; set; }

        [Inject]
        private LanguageService LanguageService { get; set; }
        [Inject]
        private UserInfoService UserInfoService { get; set; }
        [Inject]
        private NavigationManager UriHelper { get; set; }

        /// <summary>
        /// Starts false, so the first render, made while OnInitializedAsync is still awaiting,
        /// shows the not-contracted title. When the check returns true, the next render shows the
        /// not-available title.
        /// </summary>
        private bool Access;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, LanguageService.COMUNICACION_SII)));
            builder.CloseComponent();

            // Each image is given as a webp file together with a jpg or png fallback for the
            // component to use.
            builder.OpenComponent<ServicioNoContratado>(3);
            builder.AddComponentParameter(4, "Title", Access ? LanguageService.SERVICIO_NO_DISPONIBLE : LanguageService.SERVICIO_NO_CONTRATADO);
            builder.AddComponentParameter(5, "HeaderMessage", LanguageService.SII_NO_CONTRATADO_TEXT1);
            builder.AddComponentParameter(6, "SectionCol2ImageUrl", "images/teclado-white.webp");
            builder.AddComponentParameter(7, "SectionCol2FallbackImageUrl", "images/teclado-white.jpg");
            builder.AddComponentParameter(8, "SectionCol2OverlayText", LanguageService.PLATAFORMA_GESTION);
            builder.AddComponentParameter(9, "SectionCol2BottomImageUrl", "images/Ordenador_no_contratado.webp");
            builder.AddComponentParameter(10, "SectionCol2BottomFallbackImageUrl", "images/Ordenador_no_contratado.png");
            // A new list of four cards is built on every render, each with an image pair, overlay
            // text and card text taken from LanguageService.
            builder.AddComponentParameter(11, "Cards", new List<CardItem>
            {
                new CardItem
                {
                    ImageUrl = "images/integridad.webp",
                    FallbackImageUrl = "images/integridad.jpg",
                    OverlayText = LanguageService.INTEGRIDAD_DOCUMENTACION,
                    CardText = LanguageService.SII_NO_CONTRATADO_TEXT2
                },
                new CardItem
                {
                    ImageUrl = "images/trading.webp",
                    FallbackImageUrl = "images/trading.jpg",
                    OverlayText = LanguageService.EN_LINEA_AEAT,
                    CardText = LanguageService.SII_NO_CONTRATADO_TEXT3
                },
                new CardItem
                {
                    ImageUrl = "images/busin.webp",
                    FallbackImageUrl = "images/busin.jpg",
                    OverlayText = LanguageService.AMBITO_NACIONAL,
                    CardText = LanguageService.SII_NO_CONTRATADO_TEXT4
                },
                new CardItem
                {
                    ImageUrl = "images/amabilidad.webp",
                    FallbackImageUrl = "images/amabilidad.jpg",
                    OverlayText = LanguageService.SERVICIO_PERSONALIZADO,
                    CardText = LanguageService.SII_NO_CONTRATADO_TEXT5
                }
            });
            builder.CloseComponent();
        }

        /// <summary>
        /// ManageAuth receives the awaited authentication state, a selector for the
        /// COMUNICACION_SII permission, the NavigationManager and the UserInfoService, and its bool
        /// result becomes Access.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            Access = await HelperService.ManageAuth(await authenticationState, permisos => permisos.COMUNICACION_SII, UriHelper, UserInfoService);
        }
    }
}

/*
 * Renders the /app-60dias page as a "service not contracted" screen: it sets the page title and
 * fills the shared ServicioNoContratado component with a header message, a bottom image and four
 * feature cards. The only state is the Access flag. OnInitializedAsync sets it from
 * HelperService.ManageAuth, using the APP60DIAS permission, and BuildRenderTree reads it to pick
 * the title. Access starts false, so the first render, which runs while initialization is still
 * awaiting, shows the not-contracted title. ComponentBase renders again once OnInitializedAsync
 * completes, and the title then follows the real result.
 */
using Audit.Model.DTOs;
using Audit.UI.Services;
using Audit.UI.Shared.Utilities;
using Audit.UI.Shared.Components.NoContratado;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Audit.UI.Pages.App60dias
{
    [Route("/app-60dias")]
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
            // The child fragment gets its own builder, so its sequence number 2 only has to be
            // unique inside that fragment.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, LanguageService.APP_60DIAS)));
            builder.CloseComponent();

            builder.OpenComponent<ServicioNoContratado>(3);
            // When Access is true the page reads "not available"; when it is false it reads "not
            // contracted". The same layout is shown in both cases.
            builder.AddComponentParameter(4, "Title", Access ? LanguageService.SERVICIO_NO_DISPONIBLE : LanguageService.SERVICIO_NO_CONTRATADO);
            builder.AddComponentParameter(5, "HeaderMessage", LanguageService.APP60_DIAS_NO_CONTRATADO_TEXT1);
            builder.AddComponentParameter(6, "SectionCol2BottomImageUrl", "images/movil.webp");
            builder.AddComponentParameter(7, "SectionCol2BottomImageHeigth", "32rem");
            // The cards appear in list order, and each pairs an image with a localized overlay
            // caption and body text.
            builder.AddComponentParameter(8, "Cards", new List<CardItem>
            {
                new CardItem
                {
                    ImageUrl = "images/elimina_papel.webp",
                    OverlayText = LanguageService.ELIMINA_EL_PAPEL,
                    CardText = LanguageService.APP60_DIAS_NO_CONTRATADO_TEXT2
                },
                new CardItem
                {
                    ImageUrl = "images/Alerta-movil.webp",
                    OverlayText = LanguageService.REVISION_DE_GASTOS,
                    CardText = LanguageService.APP60_DIAS_NO_CONTRATADO_TEXT3
                },
                new CardItem
                {
                    ImageUrl = "images/busin.webp",
                    OverlayText = LanguageService.COMUNICACION_VIAJERO_APROBADOR,
                    CardText = LanguageService.APP60_DIAS_NO_CONTRATADO_TEXT4
                },
                new CardItem
                {
                    ImageUrl = "images/Auditoria2.webp",
                    OverlayText = LanguageService.INFORMES_DE_GASTOS,
                    CardText = LanguageService.APP60_DIAS_NO_CONTRATADO_TEXT5
                }
            });
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            // Needs a cascading AuthenticationState from an ancestor, because awaiting a null task
            // throws before ManageAuth runs. The lambda tells ManageAuth which permission flag on
            // the permissions object to check.
            bool isAccess = await HelperService.ManageAuth(await authenticationState, permisos => permisos.APP60DIAS, UriHelper, UserInfoService);
            Access = isAccess;
        }
    }
}

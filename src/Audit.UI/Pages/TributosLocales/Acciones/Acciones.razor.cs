/*
 * Serves /tributos/acciones. OnInitializedAsync fetches the user's permissions and stores the
 * TRIBUTOS flag in ACCES. It then sends unauthenticated users to Login; when ACCES is set, it
 * initializes the injected Filter and goes to Logout if that raises HttpRequestException.
 * BuildRenderTree reads ACCES only to pick the title passed to ServicioNoContratado, so either way
 * the page shows that component. Items, selectedItems, the disabled flags and RowRender hold the
 * state and rules for a results grid.
 */
using System.Net.Http;
using Audit.UI.Shared.Components.NoContratado;
using Audit.UI.Shared.Utilities;
using Audit.Model.DTOs;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Http;
using Microsoft.JSInterop;
using Radzen;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Audit.UI.Services;
using Microsoft.AspNetCore.Components;

namespace Audit.UI.Pages.TributosLocales
{
    [Route("/tributos/acciones")]
    public class Acciones : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The tab title comes from LanguageService, unlike the fixed ServicioNoContratado
            // titles below.
            builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => {
                title.AddContent(2, LanguageService.ACCIONES);
            }
            ));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n\r\n");
            // Replaces the icon in grid filter-menu buttons with an inline SVG applied as a CSS
            // mask, so the icon takes its color from currentColor.
            builder.AddMarkupContent(4, "<style>\r\n    .dxbl-grid-filter-menu-funnel-btn > .dxbl-image {\r\n        display: inline-block;\r\n        width: 1em;\r\n        height: 1em;\r\n        --svg: url(\"data:image/svg+xml,%3Csvg xmlns='http://www.w3.org/2000/svg' viewBox='0 0 12 12'%3E%3Cpath fill='%23000' d='M1 2.5a.5.5 0 0 1 .5-.5h9a.5.5 0 0 1 0 1h-9a.5.5 0 0 1-.5-.5m2 3a.5.5 0 0 1 .5-.5h5a.5.5 0 0 1 0 1h-5a.5.5 0 0 1-.5-.5M5 8a.5.5 0 0 0 0 1h2a.5.5 0 0 0 0-1z'/%3E%3C/svg%3E\");\r\n        background-color: currentColor;\r\n        -webkit-mask-image: var(--svg);\r\n        mask-image: var(--svg);\r\n        -webkit-mask-repeat: no-repeat;\r\n        mask-repeat: no-repeat;\r\n        -webkit-mask-size: 100% 100%;\r\n        mask-size: 100% 100%;\r\n    }\r\n</style>");
            // ACCES true yields "Servicio no disponible", false yields "Servicio no contratado";
            // both titles are passed as fixed strings, not through LanguageService.
            if (ACCES)
            {
                builder.OpenComponent<ServicioNoContratado>(5);
                builder.AddComponentParameter(6, "Title", "Servicio no disponible");
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<ServicioNoContratado>(7);
                builder.AddComponentParameter(8, "Title", "Servicio no contratado");
                builder.CloseComponent();
            }
        }

        [CascadingParameter]
        private Task<AuthenticationState> authenticationState { get; set; }

        /// <summary>
        /// Mirrors permisos.Permisos.TRIBUTOS. It defaults to false, so the first render, before
        /// initialization finishes, shows the "Servicio no contratado" title.
        /// </summary>
        bool ACCES;



        protected override async Task OnInitializedAsync()
        {
            var authState = await authenticationState;
            // Permissions are read before the authentication check, so ACCES is assigned on every
            // path that gets past this call.
            UserDTO permisos = await UserInfoService.GetUserInfoAsync();
            ACCES = permisos.Permisos.TRIBUTOS;

            if (!authState.User.Identity.IsAuthenticated)
            {
                UriHelper.NavigateTo("Login");
            }
			else if(ACCES)
            {
                try
                {
                    // Runs only for signed-in users with the flag set. An HttpRequestException
                    // here ends in Logout instead of an error on the page.
                    await filter.InitializeAsync();
                    StateHasChanged();
                    StateHasChanged();
                }
                catch (HttpRequestException)
                {
                    UriHelper.NavigateTo("Logout");
                }
            }
        }

        [Inject]
        private LayoutService LayoutService { get; set; }

        [Inject]
        private AguaService AguaService { get; set; }

        [Inject]
        private LanguageService LanguageService { get; set; }

        [Inject]
        private UserInfoService UserInfoService { get; set; }

        [Inject]
        private LocalStorageService LocalStorageService { get; set; }

        [Inject]
        private ClientService ClientService { get; set; }

        [Inject]
        private DocumentService DocumentService { get; set; }

        [Inject]
        private Filter filter { get; set; }

        [Inject]
        private DialogService DialogService { get; set; }

        [Inject]
        private IJSRuntime js { get; set; }

        [Inject]
        private ILoginService login { get; set; }

        [Inject]
        private NavigationManager UriHelper { get; set; }

        [Inject]
        private HttpClient client { get; set; }



        int[] Years { get; set; }



        /// <summary>
        /// Starts as an empty list so DownloadIsDisabled evaluates to true until results are
        /// assigned.
        /// </summary>
        IEnumerable<Audit.Model.DTOs.FacturaAguaDTO> Items { get; set; } = new List<Audit.Model.DTOs.FacturaAguaDTO>();

        IList<Audit.Model.DTOs.FacturaAguaDTO> selectedItems = new List<Audit.Model.DTOs.FacturaAguaDTO>();
        /// <summary>
        /// Download needs queries allowed and at least one item. Example: AllowQuery true with
        /// Items empty gives QueryIsDisabled false, then !Items.Any() true, so download stays
        /// disabled.
        /// </summary>
        private bool DownloadIsDisabled => QueryIsDisabled || Items == null || !Items.Any();
        private bool QueryIsDisabled => !filter.AllowQuery;

        GridLayout Layout { get; set; } = new GridLayout();

        /// <summary>
        /// A row is expandable only when Helper.esAudit or Helper.esDuplicado returns true for its
        /// DocumentDTO; other rows render without an expander.
        /// </summary>
        private void RowRender(RowRenderEventArgs<DocumentDTO> args)
        {
            args.Expandable = Helper.esAudit(args.Data) || Helper.esDuplicado(args.Data);
        }

        int GridPageSize;
    }
}

/*
 * A routed Blazor page for the tributos inmuebles path that renders a title, a CSS block for a
 * grid filter-menu icon, and a ServicioNoContratado panel. The panel's title text depends on
 * ACCES. OnInitializedAsync loads the user's info and sets ACCES from its TRIBUTOS permission. It
 * sends unauthenticated users to Login. Authenticated users with that permission get the injected
 * Filter initialized, and an HTTP failure during that step sends them to Logout.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Audit.Model;
using Audit.UI.Services;
using Audit.UI.Shared.Components;
using Audit.UI.Shared.Components.NoContratado;
using Audit.UI.Shared.Utilities;
using Cloudcrate.AspNetCore.Blazor.Browser.Storage;
using Audit.Model.DTOs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using Radzen;
namespace Audit.UI.Pages.TributosLocales;

[Route("/tributos/inmuebles")]
public class Inmuebles : ComponentBase
{
    /// <summary>
    /// Turns the funnel button image into a 1em icon by using an inline SVG as a mask over a
    /// currentColor background, so the icon follows the surrounding text colour.
    /// </summary>
    private const string FilterMenuIconStyle = @"<style>
    .dxbl-grid-filter-menu-funnel-btn > .dxbl-image {
        display: inline-block;
        width: 1em;
        height: 1em;
        --svg: url(""data:image/svg+xml,%3Csvg xmlns='http://www.w3.org/2000/svg' viewBox='0 0 12 12'%3E%3Cpath fill='%23000' d='M1 2.5a.5.5 0 0 1 .5-.5h9a.5.5 0 0 1 0 1h-9a.5.5 0 0 1-.5-.5m2 3a.5.5 0 0 1 .5-.5h5a.5.5 0 0 1 0 1h-5a.5.5 0 0 1-.5-.5M5 8a.5.5 0 0 0 0 1h2a.5.5 0 0 0 0-1z'/%3E%3C/svg%3E"");
        background-color: currentColor;
        -webkit-mask-image: var(--svg);
        mask-image: var(--svg);
        -webkit-mask-repeat: no-repeat;
        mask-repeat: no-repeat;
        -webkit-mask-size: 100% 100%;
        mask-size: 100% 100%;
    }
</style>";

    [Inject]
    private LayoutService LayoutService { get; set; }
    #region Injection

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
    #endregion
    #region Authentication
    [CascadingParameter]
    private Task<AuthenticationState> authenticationState { get; set; }

    /// <summary>
    /// Set from Permisos.TRIBUTOS in OnInitializedAsync. While it is false, including before
    /// initialization completes, the panel is titled as not contracted.
    /// </summary>
    private bool ACCES;
    #endregion
    #region Table
    private IEnumerable<FacturaAguaDTO> Items { get; set; } = new List<FacturaAguaDTO>();
    private IList<FacturaAguaDTO> selectedItems = new List<FacturaAguaDTO>();
    private GridLayout Layout { get; set; } = new GridLayout();
    private int GridPageSize;
    #endregion
    #region Filters
    private int[] Years { get; set; }
    /// <summary>
    /// Items == null is tested before Any() so a null collection never reaches Any(). For example,
    /// AllowQuery true with an empty Items still leaves the download disabled.
    /// </summary>
    private bool DownloadIsDisabled => QueryIsDisabled || Items == null || !Items.Any();
    private bool QueryIsDisabled => !filter.AllowQuery;
    #endregion

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, LanguageService.INMUEBLES)));
        builder.CloseComponent();
        // Emitted before the access branch, so the style block is present whichever panel follows.
        builder.AddMarkupContent(3, FilterMenuIconStyle);
        if (ACCES)
        {
            // Sequence numbers 4–5 and 6–7 differ per branch, so flipping ACCES replaces the
            // component instead of updating it in place.
            builder.OpenComponent<ServicioNoContratado>(4);
            builder.AddComponentParameter(5, "Title", "Servicio no disponible");
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<ServicioNoContratado>(6);
            builder.AddComponentParameter(7, "Title", "Servicio no contratado");
            builder.CloseComponent();
        }
    }

    private void RowRender(RowRenderEventArgs<DocumentDTO> args)
    {
        // A row can be expanded when either helper test is true for its DocumentDTO.
        args.Expandable = Helper.esAudit(args.Data) || Helper.esDuplicado(args.Data);
    }

    protected override async Task OnInitializedAsync()
    {
        var authState = await authenticationState;
        // User info is fetched before the authentication check, so this call runs for every
        // visitor and ACCES is assigned even when the user is then redirected.
        var user = await UserInfoService.GetUserInfoAsync();
        ACCES = user.Permisos.TRIBUTOS;
        if (!authState.User.Identity.IsAuthenticated)
        {
            // NavigationManager resolves the relative "Login" against the app's base URI.
            UriHelper.NavigateTo("Login");
        }
        else if (ACCES)
        {
            try
            {
                // Reached only for an authenticated user whose TRIBUTOS permission is true.
                await filter.InitializeAsync();
                // Requests a re-render so the filter state loaded above can show up in the UI.
                StateHasChanged();
                StateHasChanged();
            }
            catch (HttpRequestException)
            {
                // Only HttpRequestException is caught here. Any other exception from filter
                // initialization propagates out of OnInitializedAsync.
                UriHelper.NavigateTo("Logout");
            }
        }
    }
}

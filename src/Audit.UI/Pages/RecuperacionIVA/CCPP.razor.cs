/*
 * A routed Blazor page that always renders a page title followed by one ServicioNoContratado panel
 * carrying the same header message and embedded video. OnInitializedAsync awaits the cascaded
 * authentication state and passes it to HelperService.ManageAuth with a selector for the CCPP
 * member. The boolean result is stored in Access, and it alone decides whether the panel is titled
 * as unavailable or as not contracted.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Audit.UI.Services;
using Audit.UI.Shared.Utilities;
using Audit.UI.Shared.Components.NoContratado;
using Audit.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Audit.UI.Pages.RecuperacionIVA;


[Route("/recuperacion-iva/ccpp")]
public class CCPP : ComponentBase
{
    private const string VideoUrl = "https://www.youtube.com/embed/hJPLn__e69s";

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

    [CascadingParameter]
    private Task<AuthenticationState> authenticationState { get; set; }

    /// <summary>
    /// Defaults to false, so any render before OnInitializedAsync finishes takes the not-contracted
    /// branch.
    /// </summary>
    private bool Access;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, LanguageService.COMUNIDADES)));
        builder.CloseComponent();
        // The two branches use separate sequence ranges (3–6 and 7–10), so the render diff treats
        // a change of Access as swapping one panel for another.
        if (Access)
        {
            builder.OpenComponent<ServicioNoContratado>(3);
            builder.AddComponentParameter(4, "Title", LanguageService.SERVICIO_NO_DISPONIBLE);
            builder.AddComponentParameter(5, "HeaderMessage", LanguageService.CCPP_NO_CONTATADO_TEXT1);
            builder.AddComponentParameter(6, "OnlyVideo", VideoUrl);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<ServicioNoContratado>(7);
            builder.AddComponentParameter(8, "Title", LanguageService.SERVICIO_NO_CONTRATADO);
            builder.AddComponentParameter(9, "HeaderMessage", LanguageService.CCPP_NO_CONTATADO_TEXT1);
            builder.AddComponentParameter(10, "OnlyVideo", VideoUrl);
            builder.CloseComponent();
        }
    }

     protected override async Task OnInitializedAsync()
    {
        var authState = await authenticationState;
        // The lambda picks the CCPP member of whatever object ManageAuth supplies, and the
        // returned value becomes Access.
        var autorizado = await HelperService.ManageAuth(authState, p => p.CCPP, UriHelper, UserInfoService);
          Access = autorizado;
    }
}

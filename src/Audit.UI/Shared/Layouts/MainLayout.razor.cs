/*
 * Provides the app shell: the Radzen dialog, notification and tooltip hosts, a sidebar with
 * NavMenu shown only to authorized users, a header with the account name, the page body, and the
 * CustomLanguages observer. OnInitializedAsync sends unauthenticated users to Login unless the
 * path starts with "resetpassword". For authenticated users it loads the account through
 * UserInfoService into cuentaDS, and the header shows that account's name. If loading fails, the
 * user is sent to Logout.
 */
using Audit.Model.DTOs;
using Audit.UI.Services;
using Audit.UI.Shared.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using Radzen.Blazor;

namespace Audit.UI.Shared.Layouts
{
    public class MainLayout : LayoutComponentBase
    {
        [CascadingParameter]
        private Task<AuthenticationState>? authenticationState { get; set; }

        [Inject] IJSRuntime js { get; set; }
        [Inject] private UserInfoService UserInfoService { get; set; }

        [Inject] LocalStorageService LocalStorageService { get; set; }
        [Inject] NavigationManager UriHelper { get; set; }
        private UserDTO cuentaDS;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Host components that Radzen's dialog, notification and tooltip services render into.
            // Without them in the layout, calls to those services have nowhere to display.
            builder.OpenComponent<RadzenDialog>(0);
            builder.CloseComponent();
            builder.OpenComponent<RadzenNotification>(1);
            builder.CloseComponent();
            builder.OpenComponent<RadzenTooltip>(2);
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "page");

            builder.OpenComponent<AuthorizeView>(5);
            // AuthorizeView renders this fragment only for an authorized user, so anonymous pages
            // such as password reset get no sidebar.
            builder.AddAttribute(6, "Authorized", (RenderFragment<AuthenticationState>)(context => sidebar =>
            {
                sidebar.OpenElement(7, "div");
                sidebar.AddAttribute(8, "class", "sidebar ");
                sidebar.OpenComponent<NavMenu>(9);
                sidebar.CloseComponent();
                sidebar.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenElement(10, "main");

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "top-row px-4");
            builder.AddAttribute(13, "id", "nombre-header");
            builder.OpenElement(14, "b");
            // Stays empty while cuentaDS is null: before the user info loads, when loading failed,
            // or for an unauthenticated visitor on the reset page.
            builder.AddContent(15, cuentaDS?.nombre);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(16, "article");
            builder.AddAttribute(17, "id", "main-article");
            builder.AddAttribute(18, "class", "content px-4");
            builder.AddContent(19, Body);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<CustomLanguages>(20);
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            var authState = await authenticationState;
            // Produces the path without the app base, for example "resetpassword/abc" for the
            // reset page, so the StartsWith check below does not depend on the host or base path.
            var absolutePath = UriHelper.ToBaseRelativePath(UriHelper.Uri);

            // An unauthenticated visitor whose path starts with "resetpassword" falls through both
            // branches: the visitor is not redirected and no user info is requested.
            if (!authState.User.Identity.IsAuthenticated && !absolutePath.StartsWith("resetpassword"))
            {
                // Redirigir a la página de inicio de sesión si el usuario no está autenticado
                UriHelper.NavigateTo("Login");
            }
            else if (authState.User.Identity.IsAuthenticated)
            {
                await GetUserInfo();
            }
        }

        private async Task GetUserInfo()
        {
            try
            {
                cuentaDS = await UserInfoService.GetUserInfoAsync();
                // Triggers a re-render so the header shows the name that was just loaded.
                StateHasChanged();
            }
            catch (Exception ex)
            {
                // Any failure to load the account, whatever the exception, ends the session by
                // navigating to Logout.
                UriHelper.NavigateTo("Logout");
            }
        }

    }
}

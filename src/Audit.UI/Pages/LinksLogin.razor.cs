/*
 * Shows a Logout link when AuthorizeView finds an authenticated user and a Login link otherwise;
 * both branches ignore the AuthenticationState context and emit static markup.
 */
using Audit.Model.DTOs;
using Cloudcrate.AspNetCore.Blazor.Browser.Storage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Components.WebAssembly.Http;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System.Net.Http;
using System.Net.Http.Json;

namespace Audit.UI.Pages
{
    public class LinksLogin : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // These rules are unscoped and apply document-wide while rendered: .test sizes the
            // logout icon, and .boton-logout pads the logout link and lightens its background on
            // hover.
            builder.AddMarkupContent(0, "<style>\n    .test {\r\n        width: 2rem;\r\n        font-size: 1.1rem;\r\n        vertical-align: text-top;\r\n        text-align: left;\r\n    }\r\n\r\n    .boton-logout {\r\n        padding: 1rem;\r\n    }\r\n\r\n    .boton-logout:hover {\r\n        background-color: rgba(255,255,255,0.1);\r\n        color: white;\r\n        text-decoration: none;\r\n    }\r\n</style>\n\n");
            builder.OpenComponent<AuthorizeView>(1);
            builder.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)((context) => (content) => {
                // Logout is a relative href, so this only navigates to the app's Logout route;
                // nothing here signs the user out directly.
                content.AddMarkupContent(3, "<a href=\"Logout\" class=\"nav-link btn btn-link boton-logout\"><span class=\"oi oi-account-logout test\" aria-hidden=\"true\"></span>\r\n            <span class=\"text-link-login\">Logout</span></a>");
            }
            ));
            builder.AddAttribute(4, "NotAuthorized", (RenderFragment<AuthenticationState>)((context) => (content) => {
                // The Login link lacks the boton-logout class, so it gets neither the padding nor
                // the hover background.
                content.AddMarkupContent(5, "<a href=\"Login\" class=\"nav-link btn btn-link\">\n            Login\n        </a>");
            }
            ));
            builder.CloseComponent();
        }
    }
}

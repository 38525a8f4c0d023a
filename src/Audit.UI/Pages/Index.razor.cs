/*
 * Renders the signed-in landing page: a grid of service tiles, each an image link with overlay
 * text plus a title link, followed by a contact footer. OnInitializedAsync awaits the cascaded
 * authentication state and sends anonymous users to Login. For signed-in users it loads user info
 * through UserInfoService, then fills the sections list with titles and overlay texts taken from
 * LanguageService. BuildRenderTree only reads that list, so the tiles appear on the re-render
 * Blazor performs after initialization completes. Until then, and for anonymous users, the loop
 * draws nothing.
 */
using Audit.Model.DTOs;
using Audit.UI.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Components.WebAssembly.Http;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Audit.UI.Pages
{
    /// <summary>
    /// Bound to the application root, so this page is what the router shows for the base path.
    /// </summary>
    [Route("/")]
    public class Index : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
            // The browser tab title is fixed text, unlike the tile titles, which come from
            // LanguageService.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => {
                title.AddContent(2, "Services");
            }
            ));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n\r\n");
            // The style element hides the element with id nombre-header and removes padding from
            // .page article while this page is shown, so the tile grid runs edge to edge. The
            // b-r6dt1rzvgr attribute ties these elements to the component's scoped CSS.
            builder.AddMarkupContent(4, "<style b-r6dt1rzvgr>\r\n    #nombre-header {\r\n        display: none;\r\n    }\r\n\r\n    .page article {\r\n        padding: 0 !important;\r\n    }\r\n</style>\r\n\r\n<div class=\"title-container\" b-r6dt1rzvgr></div>\r\n\r\n");
            builder.OpenElement(5, "section");
            builder.AddAttribute(6, "class", "section-container");
            builder.AddAttribute(7, "b-r6dt1rzvgr");
            // One tile per ItemSection, with the same sequence numbers reused on every iteration,
            // which Blazor's diffing accepts inside a loop. Six entries give six tiles; an empty
            // list leaves only the empty section element.
            foreach (var item in sections)
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "d-flex");
                builder.AddAttribute(10, "b-r6dt1rzvgr");
                // The image and its overlay share one anchor, so clicking anywhere on the picture
                // navigates to item.Url.
                builder.OpenElement(11, "a");
                builder.AddAttribute(12, "href", item.Url);
                builder.AddAttribute(13, "class", "link-container");
                builder.AddAttribute(14, "b-r6dt1rzvgr");
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "image-container");
                builder.AddAttribute(17, "b-r6dt1rzvgr");
                builder.OpenElement(18, "img");
                builder.AddAttribute(19, "src", item.ImageSrc);
                // The title doubles as alt text, so the image description follows the same
                // language as the heading.
                builder.AddAttribute(20, "alt", item.Title);
                builder.AddAttribute(21, "class", "imagen");
                builder.AddAttribute(22, "b-r6dt1rzvgr");
                builder.CloseElement();
                builder.AddMarkupContent(23, "\r\n                    ");
                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "overlay");
                builder.AddAttribute(26, "b-r6dt1rzvgr");
                builder.AddContent(27, item.OverlayText);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(28, "\r\n\r\n            ");
                // A second anchor to the same Url carries the heading, giving a text link
                // alongside the image link.
                builder.OpenElement(29, "a");
                builder.AddAttribute(30, "href", item.Url);
                builder.AddAttribute(31, "b-r6dt1rzvgr");
                builder.OpenElement(32, "h2");
                builder.AddAttribute(33, "b-r6dt1rzvgr");
                builder.AddContent(34, item.Title);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(35, "\r\n\r\n");
            // The footer joins a fixed prefix with LanguageService's contact-and-support string,
            // then adds two icon-only links: one opens a mail client, the other a phone dialer.
            builder.OpenElement(36, "footer");
            builder.AddAttribute(37, "b-r6dt1rzvgr");
            builder.OpenElement(38, "p");
            builder.AddAttribute(39, "style", "margin: 0;");
            builder.AddAttribute(40, "b-r6dt1rzvgr");
            builder.AddContent(41, "misatra | ");
            builder.AddContent(42, LanguageService.CONTACTO_Y_SOPORTE);
            builder.CloseElement();
            builder.AddMarkupContent(43, "\r\n    ");
            builder.AddMarkupContent(44, "<a href=\"mailto:soporte@contact.example\" class=\"icon-link\" b-r6dt1rzvgr><svg xmlns=\"http://www.w3.org/2000/svg\" width=\"1.5em\" height=\"1.5em\" viewBox=\"0 0 24 24\" b-r6dt1rzvgr><path fill=\"currentColor\" d=\"M22 6c0-1.1-.9-2-2-2H4c-1.1 0-2 .9-2 2v12c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2zm-2 0l-8 5l-8-5zm0 12H4V8l8 5l8-5z\" b-r6dt1rzvgr></path></svg></a>\r\n    ");
            builder.AddMarkupContent(45, "<a href=\"tel:+34900000000\" class=\"icon-link\" b-r6dt1rzvgr><svg xmlns=\"http://www.w3.org/2000/svg\" width=\"1.5em\" height=\"1.5em\" viewBox=\"0 0 256 256\" b-r6dt1rzvgr><path fill=\"currentColor\" d=\"M231.88 175.08A56.26 56.26 0 0 1 176 224C96.6 224 32 159.4 32 80a56.26 56.26 0 0 1 48.92-55.88a16 16 0 0 1 16.62 9.52l21.12 47.15v.12A16 16 0 0 1 117.39 96c-.18.27-.37.52-.57.77L96 121.45c7.49 15.22 23.41 31 38.83 38.51l24.34-20.71a8.12 8.12 0 0 1 .75-.56a16 16 0 0 1 15.17-1.4l.13.06l47.11 21.11a16 16 0 0 1 9.55 16.62\" b-r6dt1rzvgr></path></svg></a>");
            builder.CloseElement();
        }

        /// <summary>
        /// Supplied by an ancestor that cascades AuthenticationState; OnInitializedAsync awaits it,
        /// so this page must sit under such a provider.
        /// </summary>
        [CascadingParameter]
        private Task<AuthenticationState> authenticationState { get; set; }

        protected override async Task OnInitializedAsync()
        {
            var authState = await authenticationState;

            if (!authState.User.Identity.IsAuthenticated)
            {
                // The relative Login path resolves against the app's base URI. Returning on this
                // branch leaves sections empty, so only the style, the empty section and the
                // footer render before navigation.
                UriHelper.NavigateTo("Login");
            }
            else
            {
                // User info is loaded before the sections are built; if this call throws, the
                // exception leaves OnInitializedAsync and the list stays empty.
                await UserInfoService.LoadUserInfoAsync();
                // Entry order here sets the tile order on screen. Each Url is an app route, each
                // ImageSrc a path under images, and OverlayText and Title are read from
                // LanguageService at this moment.
                sections = new List<ItemSection>
                {
                    new ItemSection { Url = "/recuperacion-iva", ImageSrc = "images/tickets-mano.webp", OverlayText = LanguageService.RECUPERACION_IVA_OVERLAY, Title = LanguageService.RECUPERACION_IVA },
                    new ItemSection { Url = "/audit", ImageSrc = "images/Auditoria.webp", OverlayText = LanguageService.AUDIT_OVERLAY, Title = LanguageService.AUDIT_ANALYTICS },
                    new ItemSection { Url = "/tributos", ImageSrc = "images/tax-coin.webp", OverlayText = LanguageService.TRIBUTOS_LOCALES_OVERLAY, Title = LanguageService.TRIBUTOS_LOCALES },
                    new ItemSection { Url = "/app-60dias", ImageSrc = "images/Plataforma-Web-App.webp", OverlayText = LanguageService.APP_60DIAS_OVERLAY, Title = LanguageService.APP_60DIAS },
                    new ItemSection { Url = "/communication-sii", ImageSrc = "images/SII-plataforma.webp", OverlayText = LanguageService.COMUNICACION_SII_OVERLAY, Title = LanguageService.COMUNICACION_SII },
                    new ItemSection { Url = "/digital-archive", ImageSrc = "images/archivo-digital.webp", OverlayText = LanguageService.ARCHIVO_DIGITAL_OVERLAY, Title = LanguageService.ARCHIVO_DIGITAL }
                };
            }
        }

        [Inject]
        private LanguageService LanguageService { get; set; }

        [Inject]
        private IStringLocalizer<Audit.UI.Resources.Resource> Localizer { get; set; }

        [Inject]
        private UserInfoService UserInfoService { get; set; }

        [Inject]
        private IJSRuntime js { get; set; }

        [Inject]
        private NavigationManager UriHelper { get; set; }

        [Inject]
        private HttpClient client { get; set; }

        /// <summary>
        /// Starts as an empty list rather than null so the first render, which runs before
        /// OnInitializedAsync finishes, loops zero times instead of hitting a null reference.
        /// </summary>
        private List<ItemSection> sections = new List<ItemSection>();
    }
}

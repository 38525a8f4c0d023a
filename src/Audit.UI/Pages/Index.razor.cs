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
    [Route("/")]
    public class Index : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
            __builder.AddAttribute(1, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.AddContent(2, "Services");
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(3, "\r\n\r\n");
            __builder.AddMarkupContent(4, "<style b-r6dt1rzvgr>\r\n    #nombre-header {\r\n        display: none;\r\n    }\r\n\r\n    .page article {\r\n        padding: 0 !important;\r\n    }\r\n</style>\r\n\r\n<div class=\"title-container\" b-r6dt1rzvgr></div>\r\n\r\n");
            __builder.OpenElement(5, "section");
            __builder.AddAttribute(6, "class", "section-container");
            __builder.AddAttribute(7, "b-r6dt1rzvgr");
            foreach (var item in sections)
            {
                __builder.OpenElement(8, "div");
                __builder.AddAttribute(9, "class", "d-flex");
                __builder.AddAttribute(10, "b-r6dt1rzvgr");
                __builder.OpenElement(11, "a");
                __builder.AddAttribute(12, "href", item.Url);
                __builder.AddAttribute(13, "class", "link-container");
                __builder.AddAttribute(14, "b-r6dt1rzvgr");
                __builder.OpenElement(15, "div");
                __builder.AddAttribute(16, "class", "image-container");
                __builder.AddAttribute(17, "b-r6dt1rzvgr");
                __builder.OpenElement(18, "img");
                __builder.AddAttribute(19, "src", item.ImageSrc);
                __builder.AddAttribute(20, "alt", item.Title);
                __builder.AddAttribute(21, "class", "imagen");
                __builder.AddAttribute(22, "b-r6dt1rzvgr");
                __builder.CloseElement();
                __builder.AddMarkupContent(23, "\r\n                    ");
                __builder.OpenElement(24, "div");
                __builder.AddAttribute(25, "class", "overlay");
                __builder.AddAttribute(26, "b-r6dt1rzvgr");
                __builder.AddContent(27, item.OverlayText);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(28, "\r\n\r\n            ");
                __builder.OpenElement(29, "a");
                __builder.AddAttribute(30, "href", item.Url);
                __builder.AddAttribute(31, "b-r6dt1rzvgr");
                __builder.OpenElement(32, "h2");
                __builder.AddAttribute(33, "b-r6dt1rzvgr");
                __builder.AddContent(34, item.Title);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(35, "\r\n\r\n");
            __builder.OpenElement(36, "footer");
            __builder.AddAttribute(37, "b-r6dt1rzvgr");
            __builder.OpenElement(38, "p");
            __builder.AddAttribute(39, "style", "margin: 0;");
            __builder.AddAttribute(40, "b-r6dt1rzvgr");
            __builder.AddContent(41, "misatra | ");
            __builder.AddContent(42, global::LanguageService.CONTACTO_Y_SOPORTE);
            __builder.CloseElement();
            __builder.AddMarkupContent(43, "\r\n    ");
            __builder.AddMarkupContent(44, "<a href=\"mailto:soporte@contact.example\" class=\"icon-link\" b-r6dt1rzvgr><svg xmlns=\"http://www.w3.org/2000/svg\" width=\"1.5em\" height=\"1.5em\" viewBox=\"0 0 24 24\" b-r6dt1rzvgr><path fill=\"currentColor\" d=\"M22 6c0-1.1-.9-2-2-2H4c-1.1 0-2 .9-2 2v12c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2zm-2 0l-8 5l-8-5zm0 12H4V8l8 5l8-5z\" b-r6dt1rzvgr></path></svg></a>\r\n    ");
            __builder.AddMarkupContent(45, "<a href=\"tel:+34900000000\" class=\"icon-link\" b-r6dt1rzvgr><svg xmlns=\"http://www.w3.org/2000/svg\" width=\"1.5em\" height=\"1.5em\" viewBox=\"0 0 256 256\" b-r6dt1rzvgr><path fill=\"currentColor\" d=\"M231.88 175.08A56.26 56.26 0 0 1 176 224C96.6 224 32 159.4 32 80a56.26 56.26 0 0 1 48.92-55.88a16 16 0 0 1 16.62 9.52l21.12 47.15v.12A16 16 0 0 1 117.39 96c-.18.27-.37.52-.57.77L96 121.45c7.49 15.22 23.41 31 38.83 38.51l24.34-20.71a8.12 8.12 0 0 1 .75-.56a16 16 0 0 1 15.17-1.4l.13.06l47.11 21.11a16 16 0 0 1 9.55 16.62\" b-r6dt1rzvgr></path></svg></a>");
            __builder.CloseElement();
        }

        [CascadingParameter]
        private Task<AuthenticationState> authenticationState { get; set; }

        protected override async Task OnInitializedAsync()
        {
            var authState = await authenticationState;

            if (!authState.User.Identity.IsAuthenticated)
            {
                UriHelper.NavigateTo("Login");
            }
            else
            {
                await UserInfoService.LoadUserInfoAsync();
                sections = new List<ItemSection>
                {
                    new ItemSection { Url = "/recuperacion-iva", ImageSrc = "images/tickets-mano.webp", OverlayText = global::LanguageService.RECUPERACION_IVA_OVERLAY, Title = global::LanguageService.RECUPERACION_IVA },
                    new ItemSection { Url = "/audit", ImageSrc = "images/Auditoria.webp", OverlayText = global::LanguageService.AUDIT_OVERLAY, Title = global::LanguageService.AUDIT_ANALYTICS },
                    new ItemSection { Url = "/tributos", ImageSrc = "images/tax-coin.webp", OverlayText = global::LanguageService.TRIBUTOS_LOCALES_OVERLAY, Title = global::LanguageService.TRIBUTOS_LOCALES },
                    new ItemSection { Url = "/app-60dias", ImageSrc = "images/Plataforma-Web-App.webp", OverlayText = global::LanguageService.APP_60DIAS_OVERLAY, Title = global::LanguageService.APP_60DIAS },
                    new ItemSection { Url = "/communication-sii", ImageSrc = "images/SII-plataforma.webp", OverlayText = global::LanguageService.COMUNICACION_SII_OVERLAY, Title = global::LanguageService.COMUNICACION_SII },
                    new ItemSection { Url = "/digital-archive", ImageSrc = "images/archivo-digital.webp", OverlayText = global::LanguageService.ARCHIVO_DIGITAL_OVERLAY, Title = global::LanguageService.ARCHIVO_DIGITAL }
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

        private List<ItemSection> sections = new List<ItemSection>();
    }
}

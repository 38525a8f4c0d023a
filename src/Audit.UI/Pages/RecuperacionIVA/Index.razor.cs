/*
 * Serves a landing page at /recuperacion-iva that shows one linked card per entry in sections,
 * between a fixed title and style block and a fixed contact footer. On initialization it awaits
 * the cascaded authentication state: anonymous users are sent to Login, and signed-in users get
 * their user info loaded and then three entries whose texts come from LanguageService. The first
 * render runs before initialization finishes, so the card loop starts with the empty list and
 * fills in on the re-render after OnInitializedAsync completes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components.Authorization;
using Audit.Model;
using System.Net.Http.Json;
using System.ComponentModel.DataAnnotations;
using Audit.UI.Services;
using System.Text.Json;
using System.IO.Compression;
using Radzen;
using Radzen.Blazor;
using Microsoft.Extensions.Localization;
using Audit.UI.Resources;

namespace Audit.UI.Pages.RecuperacionIVA
{
    [Route("/recuperacion-iva")]
    public class Index : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The browser tab title is a fixed literal and does not come from LanguageService.
            builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => {
                title.AddContent(2, "Services");
            }
            ));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n\r\n");
            // The style block hides #nombre-header and makes the main article a full-height flex
            // column. The auto top and bottom margins on .section-container then center the card
            // section vertically in that column.
            builder.AddMarkupContent(4, "<style b-rniym16yya>\r\n    #nombre-header {\r\n        display: none;\r\n    }\r\n\r\n    .page article {\r\n        padding: 0 !important;\r\n    }\r\n    #main-article {\r\n        display: flex;\r\n        flex-direction: column;\r\n        height: 100vh;\r\n    }\r\n\r\n    .section-container {\r\n        margin-top: auto !important;\r\n        margin-bottom: auto !important;\r\n        padding-bottom: 4rem !important;\r\n    }\r\n</style>\r\n\r\n<div class=\"title-container\" b-rniym16yya></div>\r\n\r\n");
            builder.OpenElement(5, "section");
            builder.AddAttribute(6, "class", "section-container");
            builder.AddAttribute(7, "b-rniym16yya");
            // Each pass reuses sequence numbers 8 to 34, and no keys are set, so cards are matched
            // by position between renders. An empty list leaves an empty section.
            foreach (var item in sections)
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "d-flex");
                builder.AddAttribute(10, "b-rniym16yya");
                // Each card has two links to the same item.Url: this one wraps the image and its
                // overlay text, and the later one wraps the h2 title.
                builder.OpenElement(11, "a");
                builder.AddAttribute(12, "href", item.Url);
                builder.AddAttribute(13, "class", "link-container");
                builder.AddAttribute(14, "b-rniym16yya");
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "image-container");
                builder.AddAttribute(17, "b-rniym16yya");
                builder.OpenElement(18, "img");
                builder.AddAttribute(19, "src", item.ImageSrc);
                builder.AddAttribute(20, "alt", item.Title);
                builder.AddAttribute(21, "class", "imagen");
                builder.AddAttribute(22, "b-rniym16yya");
                builder.CloseElement();
                builder.AddMarkupContent(23, "\r\n                    ");
                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "overlay");
                builder.AddAttribute(26, "b-rniym16yya");
                builder.AddContent(27, item.OverlayText);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(28, "\r\n\r\n            ");
                builder.OpenElement(29, "a");
                builder.AddAttribute(30, "href", item.Url);
                builder.AddAttribute(31, "b-rniym16yya");
                builder.OpenElement(32, "h2");
                builder.AddAttribute(33, "b-rniym16yya");
                builder.AddContent(34, item.Title);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(35, "\r\n\r\n");
            // The footer is fixed markup holding a mail link and a phone link, each drawn as an
            // inline SVG icon.
            builder.AddMarkupContent(36, @"<footer b-rniym16yya><p style=""margin: 0;"" b-rniym16yya>Ejemplo | Contacto y soporte</p>
    <a href=""mailto:soporte@ejemplo.example"" class=""icon-link"" b-rniym16yya><svg xmlns=""http://www.w3.org/2000/svg"" width=""1.5em"" height=""1.5em"" viewBox=""0 0 24 24"" b-rniym16yya><path fill=""currentColor"" d=""M22 6c0-1.1-.9-2-2-2H4c-1.1 0-2 .9-2 2v12c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2zm-2 0l-8 5l-8-5zm0 12H4V8l8 5l8-5z"" b-rniym16yya></path></svg></a>
    <a href=""tel:+34000000000"" class=""icon-link"" b-rniym16yya><svg xmlns=""http://www.w3.org/2000/svg"" width=""1.5em"" height=""1.5em"" viewBox=""0 0 256 256"" b-rniym16yya><path fill=""currentColor"" d=""M231.88 175.08A56.26 56.26 0 0 1 176 224C96.6 224 32 159.4 32 80a56.26 56.26 0 0 1 48.92-55.88a16 16 0 0 1 16.62 9.52l21.12 47.15v.12A16 16 0 0 1 117.39 96c-.18.27-.37.52-.57.77L96 121.45c7.49 15.22 23.41 31 38.83 38.51l24.34-20.71a8.12 8.12 0 0 1 .75-.56a16 16 0 0 1 15.17-1.4l.13.06l47.11 21.11a16 16 0 0 1 9.55 16.62"" b-rniym16yya></path></svg></a></footer>");
        }

    /// <summary>
    /// This must be cascaded by an enclosing authentication state provider, because
    /// OnInitializedAsync awaits it before anything else.
    /// </summary>
    [CascadingParameter]
    private Task<AuthenticationState> authenticationState { get; set; }

    protected override async Task OnInitializedAsync()
    {

        var state = await authenticationState;

        if (!state.User.Identity.IsAuthenticated)
        {
            // The redirect does not assign sections, so until navigation happens the page renders
            // only the title, styles, an empty section and the footer.
            UriHelper.NavigateTo("Login");
        }
        else
        {
            // Sections are assigned only after this load completes. If it throws, the list stays
            // empty and the exception leaves OnInitializedAsync.
            await UserInfoService.LoadUserInfoAsync();
            // Replacing the list triggers the re-render, and list order is display order: the
            // first entry here becomes the first card.
            sections = new List<ItemSection>
            {
                new ItemSection
                {
                    Url = "/recuperacion-iva/gastos-viaje",
                    ImageSrc = "images/business-woman.webp",
                    OverlayText = LanguageService.GASTOS_VIAJE_OVERLAY,
                    Title = LanguageService.GASTOS_VIAJE
                },
                new ItemSection
                {
                    Url = "/recuperacion-iva/ccpp",
                    ImageSrc = "images/ciudad.webp",
                    OverlayText = LanguageService.COMUNIDADES_OVERLAY,
                    Title = LanguageService.COMUNIDADES
                },
                new ItemSection
                {
                    Url = "/recuperacion-iva/water-bills",
                    ImageSrc = "images/gota-agua.webp",
                    OverlayText = LanguageService.AGUA_OVERLAY,
                    Title = LanguageService.FACTURAS_DE_AGUA
                }

            };
        }
    }

        /// <summary>
        /// LanguageService supplies the localized title and overlay text for each section.
        /// </summary>
        [Inject] private LanguageService LanguageService { get; set; }
        [Inject] private IStringLocalizer<Resource> Localizer { get; set; }
        [Inject] private UserInfoService UserInfoService { get; set; }
        [Inject] private IJSRuntime js { get; set; }
        [Inject] private NavigationManager UriHelper { get; set; }
        [Inject] private HttpClient client { get; set; }

        /// <summary>
        /// Starts empty so the first render, which runs before initialization completes, iterates
        /// nothing instead of a null list.
        /// </summary>
        private List<ItemSection> sections = new List<ItemSection>();
    }
}

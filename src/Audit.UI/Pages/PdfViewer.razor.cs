/*
 * Shows a document's PDF at full height inside EmptyLayout for the route /Document/{id}. After
 * confirming the user is signed in, OnInitializedAsync picks a source by esFactura. When it is
 * true, it asks DocumentService.GetPdfFactura for a URL, downloads the bytes with its own
 * HttpClient and stores them as a base64 data URI in Factura; otherwise it stores the URL from
 * GetPdf in pdfURL. BuildRenderTree embeds whichever string matches esFactura, and renders only
 * the style block while both are empty.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Components.WebAssembly.Http;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Audit.UI.Services;
using Radzen;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Authorization;
using Cloudcrate.AspNetCore.Blazor.Browser.Storage;

namespace Audit.UI.Pages
{
    /// <summary>
    /// EmptyLayout removes the site's surrounding markup; the styles below then strip its content
    /// padding so the embed fills the viewport height.
    /// </summary>
    [Layout(typeof(EmptyLayout))]
    [Route("/Document/{documentId:int}")]
    public class Pdf : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<style>\r\n    #contenedor-pdf {\r\n        height: 100% !important;\r\n        margin: 0 auto !important;\r\n    }\r\n    .content {\r\n        padding: 0 !important;\r\n        height: 100vh;\r\n    }\r\n\r\n    .px-4 {\r\n        padding: 0 !important;\r\n    }\r\n\r\n    embed {\r\n        padding: 0 !important;\r\n    }\r\n</style>");
            // Either non-empty string opens the container, but the inner branch chooses by
            // esFactura. Example: esFactura true and a failed download leave Factura and pdfURL
            // both empty, so no embed renders at all.
            if (!string.IsNullOrEmpty(pdfURL) || !string.IsNullOrEmpty(Factura))
            {
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "class", "row");
                builder.AddAttribute(3, "id", "contenedor-pdf");
                if (esFactura)
                {
                    builder.OpenElement(4, "embed");
                    builder.AddAttribute(5, "src", Factura);
                    builder.AddAttribute(6, "class", "col-12");
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(7, "embed");
                    builder.AddAttribute(8, "src", pdfURL);
                    builder.AddAttribute(9, "class", "col-12");
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Filled from the {documentId:int} route segment; the int constraint keeps non-numeric ids
        /// from matching this route.
        /// </summary>
        [Parameter]
        public int DocumentId { get; set; }

        /// <summary>
        /// Not in the route template, so it keeps its default false unless a parent passes it, and
        /// false selects the GetPdf path.
        /// </summary>
        [Parameter]
        public bool esFactura { get; set; }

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
                await Token.storage.GetItemAsync(TokenProvider.TOKEN_KEY);

                if (esFactura)
                {
                    try
                    {
                        string facturaUrl = await DocumentService.GetPdfFactura(DocumentId, true);
                        // Redirects are not followed, so a 3xx reply reaches
                        // EnsureSuccessStatusCode and is treated as a failure.
                        var handler = new HttpClientHandler { AllowAutoRedirect = false };
                        var httpClient = new HttpClient(handler);
                        // The download is bounded at two minutes; exceeding it raises an exception
                        // that the catch below handles.
                        httpClient.Timeout = TimeSpan.FromMinutes(2);
                        // The using block disposes this client once the bytes are read.
                        using (HttpClient client = httpClient)
                        {
                            client.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (compatible; BlazorApp)");
                            using (HttpResponseMessage response = await client.GetAsync(facturaUrl))
                            {
                                response.EnsureSuccessStatusCode();
                                // The whole body is read into memory and base64-encoded at four
                                // characters per three bytes, so a 3 MB file becomes a data URI of
                                // about 4 MB.
                                string base64 = Convert.ToBase64String(await response.Content.ReadAsByteArrayAsync());
                                Factura = "data:application/pdf;base64," + base64;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error en la petición: " + ex.Message);
                        if (ex.InnerException != null)
                        {
                            Console.WriteLine("Detalle : " + ex.InnerException.Message);
                        }
                        await dialogService.Alert("Error en la petición: " + ex.Message, "Error");
                    }
                }
                else
                {
                    pdfURL = await DocumentService.GetPdf(DocumentId);
                }

                // Requests a re-render so the embed appears with the value just set.
                StateHasChanged();
            }
        }

        [Inject]
        private DocumentService DocumentService { get; set; }

        [Inject]
        private TokenProvider Token { get; set; }

        [Inject]
        private DialogService dialogService { get; set; }

        [Inject]
        private NavigationManager UriHelper { get; set; }

        [Inject]
        private HttpClient client { get; set; }

        private string pdfURL = string.Empty;
        private string Factura = string.Empty;
    }
}

/*
 * Fetches VAT recovery invoice rows from the backend and localizes two text fields of each row
 * before returning them. The instance constructor only stores the injected client in a static
 * field that both static methods use. An instance must therefore be created before either method
 * is called, and a later instance replaces the client for every caller. Both methods POST JSON and
 * deserialize the rows with Newtonsoft.Json. On a non-success status they throw
 * HttpRequestException carrying the response body.
 */
using Audit.Model.DTOs;
using Audit.UI.Shared.Utilities;
using Newtonsoft.Json;
using System.IO.Compression;
using System.Net.Http;
using System.Text;

namespace Audit.UI.Services
{
    public class RecuperacionIVAService
    {
        private static HttpClient _client;

        public RecuperacionIVAService(HttpClient client)
        {
            _client = client;
        }

        /// <summary>
        /// Sends the filter's customers, date range, issue id and employee, plus the two flags, as
        /// one JSON object to the RecuperacionIva endpoint, resolved against the client's base
        /// address. The response is decompressed here with GZipStream, so it has to arrive
        /// gzip-encoded, and a plain JSON body would fail in the decompressor. TipoProveedor and
        /// PaisProveedor are replaced in place by their localized text, and null values are
        /// skipped.
        /// </summary>
        public static async Task<IEnumerable<RecupIvaDTO>> GetDocumentsAsync(Filter filter, bool showOnlyIssues, bool nacional)
        {
            var content = new StringContent(JsonConvert.SerializeObject(new
            {
                customers = filter.customers,
                desde = filter.Desde,
                hasta = filter.Hasta,
                issuesOnly = showOnlyIssues,
                issueId = filter.incidenceID,
                employee = filter.Employee,
                nacional = nacional
            }), Encoding.UTF8, "application/json");

            var action = "RecuperacionIva";

            using (var httpResponse = await _client.PostAsync(action, content))
            {
                if (httpResponse.IsSuccessStatusCode)
                {

                    using (var responseStream = await httpResponse.Content.ReadAsStreamAsync())
                    using (var decompressedStream = new GZipStream(responseStream, CompressionMode.Decompress))
                    using (var streamReader = new StreamReader(decompressedStream))
                    {
                        var result = JsonConvert.DeserializeObject<IEnumerable<RecupIvaDTO>>(await streamReader.ReadToEndAsync());
                        foreach (var c in result)
                        {
                            if (c.TipoProveedor != null)
                            {
                                c.TipoProveedor = LanguageService.GetLocalizedString(c.TipoProveedor);
                            }
                            if (c.PaisProveedor != null)
                            {
                                c.PaisProveedor = LanguageService.GetLocalizedString(c.PaisProveedor);
                            }
                        }
                        return result;
                    }
                }
                else
                {
                    var str = await httpResponse.Content.ReadAsStringAsync();
                    throw new HttpRequestException($"Error obteniendo documentos: {str}");
                }
            }
        }

        public async static Task<IEnumerable<RecupIvaDTO>> GetDocumentsByFactura(int idFactura)
        {
            // The body is just the serialized integer, so 42 goes out as the JSON text 42.
            var content = new StringContent(JsonConvert.SerializeObject(idFactura), Encoding.UTF8, "application/json");

            using (var httpResponse = await _client.PostAsync($"RecuperacionIva/GetDocumentsByFactura", content))
            {
                if (httpResponse.IsSuccessStatusCode)
                {
                    // Unlike GetDocumentsAsync, the response is read as plain JSON without gzip
                    // decompression, then localized the same way.
                    using (var responseStream = await httpResponse.Content.ReadAsStreamAsync())
                    using (var streamReader = new StreamReader(responseStream))
                    {
                        var result = JsonConvert.DeserializeObject<IEnumerable<RecupIvaDTO>>(await streamReader.ReadToEndAsync());
                        foreach (var c in result)
                        {
                            if (c.TipoProveedor != null)
                            {
                                c.TipoProveedor = LanguageService.GetLocalizedString(c.TipoProveedor);
                            }
                            if (c.PaisProveedor != null)
                            {
                                c.PaisProveedor = LanguageService.GetLocalizedString(c.PaisProveedor);
                            }
                        }
                        return result;
                    }
                }
                else
                {
                    var str = await httpResponse.Content.ReadAsStringAsync();
                    throw new HttpRequestException($"Error al obtener Facturas: {str}");
                }
            }
        }
    }
}

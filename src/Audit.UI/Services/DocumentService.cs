/*
 * Calls the document, duplicate, PDF and count endpoints and turns the responses into DTOs,
 * strings or numbers for the UI. Most methods are static and use a client that the constructor
 * stores in a static field, so an instance must exist before any of them runs; GetDuplicadosAsync
 * and GetDocumentsDuplicadosAsync are instance methods on the same client. The documents list
 * arrives gzip-compressed and is decompressed by hand before deserialization, and several results
 * have a text field replaced through LanguageService.GetLocalizedString. FetchCountData combines
 * the count query with dialogs that block oversized loads or warn about long ones.
 */
using System.Collections.Generic;
using System.IO.Compression;
using System.Net.Http.Json;
using System.Text;
using Audit.Model;
using Audit.Model.DTOs;
using Audit.UI.Shared.Utilities;
using Newtonsoft.Json;
using Radzen;

namespace Audit.UI.Services;

public class DocumentService
{
    /// <summary>
    /// Overwritten by every constructor call; all methods, static or not, read the last client
    /// stored.
    /// </summary>
    private static HttpClient _client;

    public DocumentService(HttpClient client)
    {
        _client = client;
    }

    public static async Task<IEnumerable<DocumentDTO>> GetDocumentsAsync(Filter filter, bool showOnlyIssues)
    {
        // The anonymous object's property names become the JSON field names in the request body,
        // so renaming one changes what the endpoint receives.
        var data = new
        {
            FilterCustomers = filter.customers,
            onlyIssues = showOnlyIssues,
            incidenceID = filter.incidenceID,
            Employee = filter.Employee,
            Desde = filter.Desde,
            Hasta = filter.Hasta
        };
        var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");

        var url = "documents";

        // The response is disposed when the method exits, after the success branch or the error
        // branch has read it.
        using var httpResponse = await _client.PostAsync(url, content);

        if (httpResponse.IsSuccessStatusCode)
        {
            using var responseStream = await httpResponse.Content.ReadAsStreamAsync();
            // The body must be gzip data, because it is decompressed here unconditionally before
            // the JSON is read.
            using var decompressedStream = new System.IO.Compression.GZipStream(responseStream, CompressionMode.Decompress);
            using var streamReader = new StreamReader(decompressedStream);
            var content1 = await streamReader.ReadToEndAsync();
            var results = JsonConvert.DeserializeObject<IEnumerable<DocumentDTO>>(content1);

            // Incidencias is replaced with its localized string for each document that has one;
            // null values are kept.
            foreach (var item in results)
            {
                if(item.Incidencias != null)
                {
                    item.Incidencias = LanguageService.GetLocalizedString(item.Incidencias);
                }
            }
            
            return results;
        }

        // On failure, the raw body is appended to the exception message so that the server's error
        // text reaches the caller.
        var result = await httpResponse.Content.ReadAsStringAsync();
        throw new HttpRequestException($"Error obteniendo documentos: {result}");
    } 
    
    /// <summary>
    /// SendRequest yields a sequence, and only its first element is kept, so an empty result gives
    /// 0; nacional defaults to true.
    /// </summary>
    public static async Task<int> GetConteoDocumentsAsync(Filter filter, bool showOnlyIssues, bool ivaService, bool nacional = true)
    {
        var result = await HelperService.SendRequest<int>(_client, "Documents/GetConteoDocuments", filter, showOnlyIssues, ivaService, nacional);

        return result.FirstOrDefault();
    }

    public static async Task<int[]> GetYearsAsync()
    {
        var response = await _client.GetAsync("years");

        if (response.IsSuccessStatusCode)
        {
            return JsonConvert.DeserializeObject<int[]>(await response.Content.ReadAsStringAsync());
        }

        throw new HttpRequestException("Error obteniendo años");
    }

    public static async Task<IEnumerable<TipoDTO>> GetTiposIncidenciasAsync(LocalStorageService localStorageService)
    {
        var response = await _client.GetAsync("incidences");

        if (response.IsSuccessStatusCode)
        {
            var results = JsonConvert.DeserializeObject<IEnumerable<TipoDTO>>(await response.Content.ReadAsStringAsync());

            foreach (var item in results)
            {
                if (item.tipo != null)
                {
                    item.tipo = LanguageService.GetLocalizedString(item.tipo);
                }
            }

            return results;
        }

        throw new HttpRequestException("Error obteniendo tipos incidencias");
    }

    /// <summary>
    /// Builds the duplicate-check query from the document's fields. Unlike GetDuplicadoGridAsync,
    /// it returns an empty sequence instead of throwing when the request fails.
    /// </summary>
    public async Task<IEnumerable<DuplicadoDTO>> GetDuplicadosAsync(DocumentDTO doc)
    {
        // Missing dates are sent as empty parameters; present ones are formatted as dd-MM-yyyy.
        var fecha = doc.FechaTicket?.ToString("dd-MM-yyyy") ?? string.Empty;
        var fechaFactura = doc.fraFecha?.ToString("dd-MM-yyyy") ?? string.Empty;
        // Invariant culture keeps a dot as the decimal separator whatever the UI culture is: 12.5
        // is sent as 12.5, never as 12,5. A null amount is sent as 0.
        var total = doc.Importe?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? "0";
        // Free-text fields are escaped so that characters such as & or spaces cannot break the
        // query string.
        var referencia = Uri.EscapeDataString(doc.referencia ?? string.Empty);
        var fraId = Uri.EscapeDataString(doc.fraId ?? string.Empty);
        var uri = $"Duplicados?idGrupo={doc.idGrupo}&idCliente={doc.idCliente}&idTipo={doc.idTipo}&idTicket={doc.id}&idProveedor={doc.idProveedor}&idEstadoProveedor={doc.idEstadoProveedor}&referencia={referencia}&fecha={fecha}&fraFecha={fechaFactura}&fraId={fraId}&total_divisa={total}";
        var response = await _client.GetAsync(uri);

        if (response.IsSuccessStatusCode)
        {
            return JsonConvert.DeserializeObject<IEnumerable<DuplicadoDTO>>(
                await response.Content.ReadAsStringAsync());
        }

        return new List<DuplicadoDTO>().AsEnumerable();
    }


    /// <summary>
    /// Sends the same query as GetDuplicadosAsync on a lowercase path, but a non-success status
    /// throws instead of returning an empty list.
    /// </summary>
    public static async Task<IEnumerable<DuplicadoDTO>> GetDuplicadoGridAsync(DocumentDTO doc)
    {
        // Null dates give null strings here, and the interpolation below renders them as empty
        // parameter values.
        var fecha = doc.FechaTicket?.ToString("dd-MM-yyyy");
        var fechaFactura = doc.fraFecha?.ToString("dd-MM-yyyy");
        // The amount is formatted with the current culture and then its commas are turned into
        // dots, so 12,5 becomes 12.5; a null amount leaves total_divisa empty.
        var total = doc.Importe?.ToString().Replace(",", ".");
        var uri = $"duplicados?idGrupo={doc.idGrupo}&idCliente={doc.idCliente}&idTipo={doc.idTipo}&idTicket={doc.id}&idProveedor={doc.idProveedor}&idEstadoProveedor={doc.idEstadoProveedor}&referencia={Uri.EscapeDataString(doc.referencia ?? string.Empty)}&fecha={fecha}&fraFecha={fechaFactura}&fraId={Uri.EscapeDataString(doc.fraId ?? string.Empty)}&total_divisa={total}";
        var response = await _client.GetAsync(uri);

        if (response.IsSuccessStatusCode)
        {
            return JsonConvert.DeserializeObject<IEnumerable<DuplicadoDTO>>(
                await response.Content.ReadAsStringAsync());
        }

        throw new HttpRequestException($"Error obteniendo duplicados grid");
    }

    /// <summary>
    /// Asks the Validos endpoint for candidate ids and returns one picked at random, or null when
    /// the request fails or the list is empty.
    /// </summary>
    public static async Task<int?> GetValidDocumentAsync(int idProveedor, byte idTipoDoc, int? idGrupo)
    {
        var response = await _client.GetAsync($"Validos?idProveedor={idProveedor}&idTipoDoc={idTipoDoc}&idGrupo={idGrupo}");

        if (response.IsSuccessStatusCode)
        {
            var resultado = JsonConvert.DeserializeObject<IEnumerable<int>>(
                await response.Content.ReadAsStringAsync());

            if (resultado.Any())
            {
                Random rnd = new Random();
                // Ordering by a fresh random key shuffles the ids, so FirstOrDefault returns a
                // random one of them.
                return resultado.OrderBy(_ => rnd.Next()).FirstOrDefault();
            }
        }

        return null;
    }

    /// <summary>
    /// Deserializes the Pdf endpoint's JSON into a PDF object; any non-success status yields null
    /// rather than an exception.
    /// </summary>
    public static async Task<PDF> GetDocumentoAsync(int id)
    {
        var response = await _client.GetAsync($"Pdf?id={id}");

        if (response.IsSuccessStatusCode)
        {
            return JsonConvert.DeserializeObject<PDF>(
                await response.Content.ReadAsStringAsync());
        }

        return null;
    }

    /// <summary>
    /// Sends the same request as GetValidDocumentAsync, but picks the random id by index instead of
    /// by shuffling.
    /// </summary>
    public static async Task<int?> GetValidDocument(
        int idProveedor, byte idTipoDoc, int? idGrupo)
    {
        int? result = null;
        var response = await _client.GetAsync(
            $"Validos?idProveedor={idProveedor}&idTipoDoc={idTipoDoc}&idGrupo={idGrupo}");

        if (response.IsSuccessStatusCode)
        {
            var resultado = JsonConvert.DeserializeObject<IEnumerable<int>>(
                await response.Content.ReadAsStringAsync()).ToArray();
            if (resultado != null && resultado.Any())
            {
                // Next(0, n) excludes n, so with three ids the index is 0, 1 or 2 and always in
                // range.
                var rnd = new Random().Next(0, resultado.Count());
                result = resultado[rnd];
            }
        }
        return result;
    }

    public static async Task<IEnumerable<AnalisisIncidenciasDTO>> GetDataIncidenciasAsync(Filter filter)
    {
        var results = await HelperService.SendRequest<AnalisisIncidenciasDTO>(_client, "documents/GetAnalisisIncidencias", filter);

        foreach (var item in results)
        {
            if (item.Incidencia != null)
            {
                item.Incidencia = LanguageService.GetLocalizedString(item.Incidencia);
            }
        }

        return results;
    }

    public static async Task<string> GetPdf(int docId)
    {
        var response = await _client.GetAsync($"pdf?id={docId}");

        if (response.IsSuccessStatusCode)
        {
            // The raw bytes are wrapped as a base64 data URI, so the returned string carries the
            // whole PDF inline.
            var base64 = Convert.ToBase64String(await response.Content.ReadAsByteArrayAsync());
            return "data:application/pdf;base64," + base64;
        }

        throw new HttpRequestException("Error obteniendo Documento");
    }

    /// <summary>
    /// Posts the id list and invoice flag as JSON, with the property names below as field names,
    /// and returns the deserialized ItemLista entries.
    /// </summary>
    public static async Task<IEnumerable<ItemLista>> GetPdfInvoices(List<int> ids, bool esFactura)
    {
        var data = new
        {
            ListIDs = ids,
            EsFacura = esFactura
        };

        var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");

        var url = "pdf/GetPdfInvoices";

        using var httpResponse = await _client.PostAsync(url, content);

        if (httpResponse.IsSuccessStatusCode)
        {
            return JsonConvert.DeserializeObject<IEnumerable<ItemLista>>(await httpResponse.Content.ReadAsStringAsync());
        }

        var result = await httpResponse.Content.ReadAsStringAsync();
        throw new HttpRequestException($"Error obteniendo documentos: {result}");
    }

    public static async Task<int> GetMatchWitoutIncidences(int idTicket)
    {
        var response = await _client.GetAsync($"pdf/GetMatchWitoutIncidences?idTicket={idTicket}");

        if (response.IsSuccessStatusCode)
        {
            // The body must be a bare integer; anything else raises FormatException even though
            // the request succeeded.
            if (int.TryParse(await response.Content.ReadAsStringAsync(), out int result))
                return result;

            throw new FormatException("El contenido recibido no es un número válido");
        }

        throw new HttpRequestException("Error obteniendo Factura");
    }

    public static async Task<string> GetPdfFactura(int idTicket, bool esFactura)
    {
        var response = await _client.GetAsync($"pdf/factura?id={idTicket}&factura={esFactura}");

        if (response.IsSuccessStatusCode)
        {
            return (await response.Content.ReadAsStringAsync()).ToString();
            
        }

        throw new HttpRequestException("Error obteniendo Factura");
    }

    /// <summary>
    /// Counts the matching documents first and decides whether the caller should load them. Above
    /// maxDocuments it shows a rejection dialog and returns false. Otherwise it returns true, after
    /// showing an estimated wait when the count is at least warningDocuments.
    /// </summary>
    public static async Task<bool> FetchCountData(DialogService dialogService, int maxDocuments, int warningDocuments, double secondsByRegister, Filter filter, bool showOnlyIssues, bool ivaService, bool nacional)
    {
        var docsCount = await GetConteoDocumentsAsync(filter, showOnlyIssues, ivaService, nacional);

        // The limit is exclusive: a count equal to maxDocuments still loads.
        if (docsCount > maxDocuments)
        {
            await dialogService.OpenAsync("Error",
                ds => builder =>
                {
                    builder.AddContent(0, LanguageService.GetLocalizedString(LanguageService.VOLUMEN_CARGA_RECHAZADO));
                },
                new DialogOptions() { Width = "400px", Height = "150px" });
            return false;
        }
        else
        {
            if (docsCount >= warningDocuments)
            {
                // Worked example: 130 documents at 0.5 seconds each give 65 seconds, so minutes is
                // 1, seconds is 5 and the text reads 1:05 mints. Seconds under ten get a leading
                // zero.
                var totalSeconds = (docsCount * secondsByRegister); // Calcular la cantidad de segundos:

                // Convertir los segundos totales a minutos y segundos:
                double minutes = Math.Floor(totalSeconds / 60);
                double seconds = Math.Round(totalSeconds % 60);

                // Devolver el resultado como cadena en formato "minutos:segundos":
                var tiempoAproximado = minutes.ToString() + ":" + (seconds < 10 ? "0" : "") + seconds.ToString() + " mints";

                // The warning title falls back to an empty string when ADVERTENCIA is null; the
                // dialog call is awaited before true is returned.
                await dialogService.OpenAsync(LanguageService.ADVERTENCIA ?? "",
                ds => builder =>
                {
                    builder.AddContent(0, $"{LanguageService.GetLocalizedString(LanguageService.VOLUMEN_CARGA_ESPERAR)} {tiempoAproximado}");
                },
                new DialogOptions() { Width = "400px", Height = "150px" });

            }
            
        }
        return true;
    }

    /// <summary>
    /// Posts the selected ids as a bare JSON array and returns the matching documents, or an empty
    /// sequence on any non-success status.
    /// </summary>
    public async Task<IEnumerable<DocumentDTO>> GetDocumentsDuplicadosAsync(List<int> idsSelected)
    {
        var content = new StringContent(JsonConvert.SerializeObject(idsSelected), Encoding.UTF8, "application/json");
        var url = "Documents/GetDocumentsDuplicados";

        var response = await _client.PostAsync(url, content);

        if (response.IsSuccessStatusCode)
        {
            var result = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<IEnumerable<DocumentDTO>>(result);
        }else{
            return Enumerable.Empty<DocumentDTO>();
        }
    }
}

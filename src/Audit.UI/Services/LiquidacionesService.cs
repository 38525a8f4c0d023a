/*
 * Fetches report lists and report detail lines from the API using a static client set by the
 * constructor. The report list is posted with the same filter fields as the documents query and
 * comes back gzip-compressed. The detail query is a plain GET whose failure returns null instead
 * of throwing.
 */
using System.IO.Compression;
using System.Text;
using Audit.Model.DTOs;
using Audit.UI.Shared.Utilities;
using Newtonsoft.Json;

namespace Audit.UI.Services;

public class LiquidacionesService
{
    private static HttpClient _client;

    public LiquidacionesService(HttpClient client)
    {
        _client = client;
    }

    public static async Task<IEnumerable<LiquidacionDTO>> GetLiquidacionesAsync(Filter filter, bool showOnlyIssues)
    {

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

        var url = "Reports";

        using var httpResponse = await _client.PostAsync(url, content);

        if (httpResponse.IsSuccessStatusCode)
        {
            using var responseStream = await httpResponse.Content.ReadAsStreamAsync();
            // The body is decompressed as gzip unconditionally, so the endpoint's reply must be
            // compressed.
            using var decompressedStream = new System.IO.Compression.GZipStream(responseStream, CompressionMode.Decompress);
            using var streamReader = new StreamReader(decompressedStream);
            var content1 = await streamReader.ReadToEndAsync();
            return JsonConvert.DeserializeObject<IEnumerable<LiquidacionDTO>>(content1);
        }

        // Reached only on failure; the raw body goes into the exception message.
        var result = await httpResponse.Content.ReadAsStringAsync();
        throw new HttpRequestException($"Error obteniendo liquidaciones: {result}");
    }

    public static async Task<IEnumerable<DetalleDTO>> GetDetalle(int companyCode, string reportID, bool showOnlyIssues)
    {
        var response = await _client.GetAsync($"reportdetails?companyCode={companyCode}&reportID={reportID}&onlyIssues={showOnlyIssues}");

        if (response.IsSuccessStatusCode)
        {
            return JsonConvert.DeserializeObject<IEnumerable<DetalleDTO>>(await response.Content.ReadAsStringAsync());
        }

        // A failed request returns null, so callers must check for null rather than catch an
        // exception.
        return null;
    }
}

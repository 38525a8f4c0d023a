/*
 * Requests the company list from the companies endpoint and deserializes it into SociedadDTO
 * objects, throwing HttpRequestException on any non-success status.
 */
using System.Collections;
using Audit.Model.DTOs;
using Newtonsoft.Json;

namespace Audit.UI.Services;

public class ClientService
{
    /// <summary>
    /// Static and set by each constructor call, so an instance must exist before the static method
    /// runs.
    /// </summary>
    private static HttpClient _client;

    public ClientService(HttpClient client)
    {
        _client = client;
    }

    public static async Task<IEnumerable<SociedadDTO>> GetClientesAsync()
    {
        var response = await _client.GetAsync("companies");

        if (response.IsSuccessStatusCode)
        {
            return JsonConvert.DeserializeObject<IEnumerable<SociedadDTO>>(await response.Content.ReadAsStringAsync());
        }

        throw new HttpRequestException("Error obteniendo clientes");
    }
}

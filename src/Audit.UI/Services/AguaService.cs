/*
 * Fetches water bills through HelperService.SendRequest on "agua". The static GetFacturas uses the
 * client stored when an AguaService is constructed.
 */
using Audit.Model.DTOs;
using Audit.UI.Shared.Utilities;

namespace Audit.UI.Services;

public class AguaService
{
    private static HttpClient _client;

    public AguaService(HttpClient client)
    {
        _client = client;
    }

    public static async Task<IEnumerable<FacturaAguaDTO>> GetFacturas(Filter filter, bool showOnlyIssues)
        => await HelperService.SendRequest<FacturaAguaDTO>(_client, "agua", filter, showOnlyIssues);
}

/*
 * Fetches dashboard chart and table data from endpoints under dashboard/, passing the caller's
 * Filter and incidents-only flag to HelperService.SendRequest with the shared static client. Chart
 * queries all go through GetBase, which replaces each returned item's Argument and Aux text with
 * the result of LanguageService.GetLocalizedString. A few table queries localize one field of
 * their own, the month-based query fills in a month name, and the rest return the items unchanged.
 * The static client is assigned by the constructor, so an instance must be built before any static
 * method is called.
 */
using Audit.Model.DTOs;
using Audit.Model.DTOs.Dashboards;
using Audit.UI.Shared.Utilities;
using Radzen;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Web;

namespace Audit.UI.Services;

public class DashboardService
{
    /// <summary>
    /// Shared across all instances; each new DashboardService replaces it, and every static query
    /// reads whichever client was stored last.
    /// </summary>
    private static HttpClient _client;

    public DashboardService(HttpClient client)
    {
        _client = client;
    }

    /// <summary>
    /// Common path for every ChartDTO query; the chart methods differ only in the url passed here.
    /// Localization runs after the request completes, so callers get Argument and Aux already
    /// replaced by GetLocalizedString's result.
    /// </summary>
    static async Task<IEnumerable<ChartDTO>> GetBase(Filter filter, bool OnlyIncidents, string url)
    {
        var dashboardResults = await HelperService.SendRequest<ChartDTO>(_client, url, filter, OnlyIncidents);

        foreach (var item in dashboardResults)
        {
            // Null labels are left as they are, so GetLocalizedString is only called with a
            // non-null key; for example, an item with Argument set and Aux null gets only Argument
            // replaced.
            if(item.Argument != null)
            {
                item.Argument = LanguageService.GetLocalizedString(item.Argument);
            }

            if(item.Aux != null)
            {
                item.Aux = LanguageService.GetLocalizedString(item.Aux);
            }
        }

        return dashboardResults;
    }

    /// <summary>
    /// Each of the following one-line chart queries differs only in its endpoint path, so a new
    /// chart needs just another wrapper with its path.
    /// </summary>
    public static async Task<IEnumerable<ChartDTO>> GetIncidenciasPorGasto(Filter filter, bool OnlyIncidents)
        => await GetBase(filter, OnlyIncidents, "dashboard/GetIncidenciasPorGasto");

    public static async Task<IEnumerable<ChartDTO>> GetDocsPorIncidencia(Filter filter, bool OnlyIncidents)
        => await GetBase(filter, OnlyIncidents, "dashboard/GetDocsPorIncidencia");

    public static async Task<IEnumerable<ChartDTO>> GetDataSectorDTO(Filter filter, bool OnlyIncidents)
        => await GetBase(filter, OnlyIncidents, "dashboard/GetDataSectorDTO");

    public static async Task<IEnumerable<ChartDTO>> GetEmpleadosPorIncidencia(Filter filter, bool OnlyIncidents)
        => await GetBase(filter, OnlyIncidents, "dashboard/GetEmpleadosPorIncidencia");

    public static async Task<IEnumerable<ChartDTO>> GetIncidenciasPorEmpleado(Filter filter, bool OnlyIncidents)
        => await GetBase(filter, OnlyIncidents, "dashboard/GetIncidenciasPorEmpleado"); 
    
    public static async Task<IEnumerable<ChartDTO>> GetGastosConIncidenciasPorEmpleado(Filter filter, bool OnlyIncidents)
        => await GetBase(filter, OnlyIncidents, "dashboard/GetGastosConIncidenciasPorEmpleado");

    public static async Task<IEnumerable<ChartDTO>> GetImpactoPorIncidencia(Filter filter, bool OnlyIncidents)
        => await GetBase(filter, OnlyIncidents, "dashboard/GetImpactoPorIncidencia");

    public static async Task<IEnumerable<ChartDTO>> GeDocsPorImpacto(Filter filter, bool OnlyIncidents)
        => await GetBase(filter, OnlyIncidents, "dashboard/GeDocsPorImpacto");

    public static async Task<IEnumerable<ChartDTO>> GetDocsPorSociedadYGasto(Filter filter, bool OnlyIncidents)
        => await GetBase(filter, OnlyIncidents, "dashboard/GetDocsPorSociedadYGasto");

    public static async Task<IEnumerable<ChartDTO>> GetDocsPorGastoYEmpleado(Filter filter, bool OnlyIncidents)
        => await GetBase(filter, OnlyIncidents, "dashboard/GetDocsPorGastoYEmpleado");

    public static async Task<IEnumerable<ChartDTO>> GetDocsPorProveedor(Filter filter, bool OnlyIncidents)
        => await GetBase(filter, OnlyIncidents, "dashboard/GetDocsPorProveedor");

    public static async Task<IEnumerable<ChartDTO>> GetDocsPorTipologiaProveedor(Filter filter, bool OnlyIncidents)
        => await GetBase(filter, OnlyIncidents, "dashboard/GetDocsPorTipologiaProveedor");

    /// <summary>
    /// The geographic and table queries below cannot use GetBase, because it is typed to ChartDTO.
    /// They return the deserialized items without localization unless they loop over them
    /// themselves.
    /// </summary>
    public static async Task<IEnumerable<DashboardGeograficoDTO>> GetDataPorPais(Filter filter, bool OnlyIncidents)
        => await HelperService.SendRequest<DashboardGeograficoDTO>(_client, "dashboard/GetDataPorPais", filter, OnlyIncidents);

    public static async Task<IEnumerable<TableIvaSociedadesDTO>> GetTableIvaSociedadesDTO(Filter filter, bool OnlyIncidents)
        => await HelperService.SendRequest<TableIvaSociedadesDTO>(_client, "dashboard/GetTableIvaSociedadesDTO", filter, OnlyIncidents);
    /// <summary>
    /// Uses the same request pattern as the summary table but calls the detail endpoint, and
    /// replaces each row's TipoProveedor with its localized string when present.
    /// </summary>
    public static async Task<IEnumerable<TableIvaSociedadesDTO>> GetTableIvaSociedadesDetailDTO(Filter filter, bool OnlyIncidents)
    {
        var results = await HelperService.SendRequest<TableIvaSociedadesDTO>(_client, "dashboard/GetTableIvaSociedadesDetailDTO", filter, OnlyIncidents);

        foreach (var item in results)
        {
            if (item.TipoProveedor != null)
            {
                item.TipoProveedor = LanguageService.GetLocalizedString(item.TipoProveedor);
            }
        }
        return results;

    }

    public static async Task<IEnumerable<DashboardGeograficoDTO>> GetTableIvaPaisDTO(Filter filter, bool OnlyIncidents)
        => await HelperService.SendRequest<DashboardGeograficoDTO>(_client, "dashboard/GetTableIvaPaisDTO", filter, OnlyIncidents);
    public static async Task<IEnumerable<DashboardGeograficoDTO>> GetTableIvaRegionDTO(Filter filter, bool OnlyIncidents)
        => await HelperService.SendRequest<DashboardGeograficoDTO>(_client, "dashboard/GetTableIvaRegionDTO", filter, OnlyIncidents);
    public static async Task<IEnumerable<OpcionMejoraDTO>> GetTableOpcionesMejoraDTO(Filter filter, bool OnlyIncidents) 
        => await HelperService.SendRequest<OpcionMejoraDTO>(_client, "dashboard/GetTableOpcionesMejoraDTO", filter, OnlyIncidents);

    public static async Task<IEnumerable<TableSociedadDTO>> GetTableSociedadDTO(Filter filter, bool OnlyIncidents)
        => await HelperService.SendRequest<TableSociedadDTO>(_client, "dashboard/GetTableSociedadDTO", filter, OnlyIncidents);

    public static async Task<IEnumerable<TableEvolucionDTO>> GetTableEvolucionDTO(Filter filter, bool OnlyIncidents)
    {
        return await HelperService.SendRequest<TableEvolucionDTO>(_client, "dashboard/GetTableEvolucionDTO", filter, OnlyIncidents);
    }
    /// <summary>
    /// Only Provincia is localized here; the other region fields stay as SendRequest returned them.
    /// </summary>
    public static async Task<IEnumerable<DashboardGeograficoDTO>> GetDataPorRegion(Filter filter, bool OnlyIncidents)
    {
        var results = await HelperService.SendRequest<DashboardGeograficoDTO>(_client, "dashboard/GetDataPorRegion", filter, OnlyIncidents);

        foreach (var item in results)
        {
            if (item.Provincia != null)
            {
                item.Provincia = LanguageService.GetLocalizedString(item.Provincia);
            }

        }

        return results;
    }

    /// <summary>
    /// Unlike the other loops, no row is skipped: MesRemesaText is set for every returned item from
    /// its numeric MesRemesa value.
    /// </summary>
    public static async Task<IEnumerable<DataRemesaDTO>> GetDataRemesaDTO(Filter filter, bool OnlyIncidents)
    {
        var results = await HelperService.SendRequest<DataRemesaDTO>(_client, "dashboard/GetDataRemesaDTO", filter, OnlyIncidents);

        foreach (var item in results)
        {
            item.MesRemesaText = HelperService.GetTranslatedMonthName(item.MesRemesa);
        }

        return results;

    }
}

/*
 * Loads reporting datasets from the backend for a Filter and localizes chosen text fields before
 * they reach the caller. The constructor stores the injected client in a static field used by
 * every static method, so construction must come first. Four methods hand the request and
 * deserialization to HelperService.SendRequest with the same flag values; they differ only in
 * endpoint and in which fields they localize. The monthly method builds its own request and turns
 * month numbers into numbered, localized month names.
 */
using Audit.UI.Pages;
using Audit.UI.Shared.Utilities;
using Newtonsoft.Json;
using Radzen.Blazor.Rendering;
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace Audit.UI.Services
{
    public class ReportingService
    {
        private static HttpClient _client;

        public ReportingService(HttpClient client)
        {
            _client = client;
        }

        /// <summary>
        /// Gasto and TipoProveedor are localized in place; null fields are left as they are.
        /// </summary>
        public static async Task<IEnumerable<ReportingDTO>> GetDataAsync(Filter filter)
        {
            var result = await HelperService.SendRequest<ReportingDTO>(_client, "reporting", filter, false, false, true);
            foreach (var c in result)
            {
                if (c.Gasto != null)
                {
                    c.Gasto = LanguageService.GetLocalizedString(c.Gasto);
                }
                if (c.TipoProveedor != null)
                {
                    c.TipoProveedor = LanguageService.GetLocalizedString(c.TipoProveedor);
                }
            }
            return result;
        }

        /// <summary>
        /// Rows are returned as deserialized, with no localization step.
        /// </summary>
        public static async Task<IEnumerable<ReportingGastosDTO>> GetDataGastosAsync(Filter filter)
        {
            return await HelperService.SendRequest<ReportingGastosDTO>(_client, $"reporting/GetGastos", filter, false, false, true);
        }

        /// <summary>
        /// Pais and TipoProveedor are localized in place, and null values are skipped.
        /// </summary>
        public static async Task<IEnumerable<ReportingGeograficoDTO>> GetDataGeograficoAsync(Filter filter)
        {
            var result = await HelperService.SendRequest<ReportingGeograficoDTO>(_client, $"reporting/GetGeografico", filter, false, false, true);
            foreach (var c in result)
            {
                if (c.Pais != null)
                {
                    c.Pais = LanguageService.GetLocalizedString(c.Pais);
                }
                if (c.TipoProveedor != null)
                {
                    c.TipoProveedor = LanguageService.GetLocalizedString(c.TipoProveedor);
                }
            }
            return result;
        }

        /// <summary>
        /// Like GetDataGastosAsync, rows are returned without localization.
        /// </summary>
        public static async Task<IEnumerable<ReportingEmpleadoDTO>> GetDataEmpleadosAsync(Filter filter)
        {
            return await HelperService.SendRequest<ReportingEmpleadoDTO>(_client, $"reporting/GetEmpleado", filter, false, false, true);
        }

        public static async Task<List<ReportingFechaDTO>> GetDataFechasAsync(Filter filter)
        {
            var content = new StringContent(JsonConvert.SerializeObject(new
            {
                customers = filter.customers,
                incidenceId = filter.incidenceID,
                employee = filter.Employee,
                desde = filter.Desde,
                hasta = filter.Hasta
            }), Encoding.UTF8, "application/json");

            var action = $"reporting/GetFecha";

            using (var httpResponse = await _client.PostAsync(action, content))
            {
                if (httpResponse.IsSuccessStatusCode)
                {
                    using (var responseStream = await httpResponse.Content.ReadAsStreamAsync())
                    using (var streamReader = new StreamReader(responseStream))
                    {
                        var result = await streamReader.ReadToEndAsync();
                        // Each row is rebuilt with MesText derived from its month number, then
                        // ordered by Mes alone, ignoring Año, so the same month of two years ends
                        // up adjacent. OrderBy is stable, so such ties keep server order, and rows
                        // with no month sort first.
                        var resultToReturn = JsonConvert.DeserializeObject<IEnumerable<ReportingFechaDTO>>(await httpResponse.Content.ReadAsStringAsync())
                            .Select(d => new ReportingFechaDTO
                            {
                                Año = d.Año,
                                Mes = d.Mes,
                                MesText = d.Mes.HasValue ? ConvertirMesANombre(d.Mes.Value) : null, // Calcular el nombre del mes aquí
                                Empleado = d.Empleado,
                                CantidadTickets = d.CantidadTickets,
                                SumaImportes = d.SumaImportes
                            }).ToList().OrderBy(d => d.Mes).ToList();

                        // The label is split after its three-character prefix: for Mes 3, "03
                        // Marzo" gives m1 "03 " and m2 "MARZO". Only "MARZO" goes to the
                        // localizer, so the result is "03 " followed by the localized word.
                        foreach(var dato in resultToReturn.Where(d => d.MesText != null))
                        {
                            var m1 = dato.MesText.Substring(0, 3).ToUpper();
                            var m2 = dato.MesText.Substring(3).ToUpper();

                            dato.MesText = m1 + LanguageService.GetLocalizedString(m2);
                        }

                        return resultToReturn;
                    }
                }
                else
                {
                    var str = await httpResponse.Content.ReadAsStringAsync();
                    throw new HttpRequestException($"Error al obtener los datos geográficos: {str}");
                }
            }
        }

        /// <summary>
        /// Maps 1 to "01 Enero" through 12 to "12 Diciembre" by indexing with mes - 1, and any
        /// value outside 1..12 throws IndexOutOfRangeException. Each label starts with two digits
        /// and a space, the three characters the caller strips off before localizing.
        /// </summary>
        private static string ConvertirMesANombre(int mes)
        {
            // Retornar el nombre del mes
            return new[]
            {
                "01 Enero", "02 Febrero", "03 Marzo", "04 Abril", "05 Mayo", "06 Junio",
                "07 Julio", "08 Agosto", "09 Septiembre", "10 Octubre", "11 Noviembre", "12 Diciembre"
            }[mes - 1];
        }


    }
}

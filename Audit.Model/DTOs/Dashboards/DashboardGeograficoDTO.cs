/*
 * A geography row for the dashboard and its export: country, region, expense count, amount with
 * currency, taxable base, and recoverable and recovered VAT. IdPais and ISO stay out of the sheet,
 * and Divisa carries no attribute.
 */
using static Audit.Model.ExcelExportHelper;

namespace Audit.Model.DTOs.Dashboards;

/// <summary>Figures of one country (or one region of it).</summary>
public class DashboardGeograficoDTO
{
    [ExcludeFromExcel] public int? IdPais { get; set; }
    [ExcelColumnName("PAIS")] public string Pais { get; set; }
    [ExcludeFromExcel] public string ISO { get; set; }
    [ExcelColumnName("PROVINCIA")] public string Provincia { get; set; }
    [ExcelColumnName("NUM_GASTOS")] public int Gastos { get; set; }
    [ExcelColumnName("IMPORTE")] public decimal? Importe { get; set; }
    public string Divisa { get; set; }
    [ExcelColumnName("BASE_IMPONIBLE")] public decimal? BaseImponible { get; set; }
    [ExcelColumnName("IVA_RECUPERABLE")] public decimal? IvaRecuperable { get; set; }
    [ExcelColumnName("IVA_RECUPERADO")] public decimal? IvaRecuperado { get; set; }
}

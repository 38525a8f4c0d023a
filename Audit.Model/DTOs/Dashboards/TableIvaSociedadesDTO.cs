/*
 * VAT per company for the table and its export: recoverable, recovered, remitted, percentage
 * recovered, and a documentation count and amount.
 */
using static Audit.Model.ExcelExportHelper;

namespace Audit.Model.DTOs.Dashboards;

/// <summary>VAT figures of one company (and, in the detail, of one supplier type).</summary>
public class TableIvaSociedadesDTO
{
    [ExcelColumnName("SOCIEDAD")] public string Sociedad { get; set; }
    [ExcelColumnName("TIPO_PROVEEDOR")] public string TipoProveedor { get; set; }
    [ExcelColumnName("IVA_RECUPERABLE")] public decimal? IvaRecuperable { get; set; }
    [ExcelColumnName("IVA_RECUPERADO")] public decimal? IvaRecuperado { get; set; }
    [ExcelColumnName("PORCENTAJE_RECUPERADO")] public decimal? PorcentajeRecuperado { get; set; }
    [ExcelColumnName("IVA_REMESADO")] public decimal? IvaRemesado { get; set; }
    /// <summary>
    /// The documentation fields export as NUM_GASTOS and IMPORTE, headers that don't show that they
    /// belong to documentation.
    /// </summary>
    [ExcelColumnName("NUM_GASTOS")] public int? NumGastosDocumentacion { get; set; }
    [ExcelColumnName("IMPORTE")] public decimal? IvaRecuperableDocumentacion { get; set; }
}

/*
 * A pending-VAT supplier row for the table and its export: name, CIF, expense count, taxable base,
 * total VAT and pending VAT, each with its own column name.
 */
using static Audit.Model.ExcelExportHelper;

namespace Audit.Model.DTOs.Dashboards;

/// <summary>A supplier whose VAT is still pending.</summary>
public class OpcionMejoraDTO
{
    [ExcelColumnName("PROVEEDOR")] public string NombreProveedor { get; set; }
    [ExcelColumnName("CIF")] public string CifProveedor { get; set; }
    [ExcelColumnName("NUM_GASTOS")] public int? NumGastos { get; set; }
    [ExcelColumnName("BASE_IMPONIBLE")] public decimal? BaseImponible { get; set; }
    [ExcelColumnName("IVA_TOTAL")] public decimal? IvaTotal { get; set; }
    [ExcelColumnName("IVA_PENDIENTE")] public decimal? IvaPendiente { get; set; }
}

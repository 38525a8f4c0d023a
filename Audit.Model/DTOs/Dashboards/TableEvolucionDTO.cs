/*
 * One year's expense count and VAT figures for the evolution table and its export, with most
 * columns renamed by ExcelColumnName.
 */
using static Audit.Model.ExcelExportHelper;

namespace Audit.Model.DTOs.Dashboards;

/// <summary>VAT figures of one year, with the VAT recovered within three, six and nine months.</summary>
public class TableEvolucionDTO
{
    [ExcelColumnName("AÑO")] public int Año { get; set; }
    [ExcelColumnName("NUM_GASTOS")] public int? NumGastos { get; set; }
    [ExcelColumnName("BASE_IMPONIBLE")] public decimal? BaseImponible { get; set; }
    [ExcelColumnName("IVA_TOTAL")] public decimal? IvaTotal { get; set; }
    [ExcelColumnName("IVA_RECUPERABLE")] public decimal? IvaRecuperable { get; set; }
    [ExcelColumnName("IVA_RECUPERADO")] public decimal? IvaRecuperado { get; set; }
    [ExcelColumnName("PORCENTAJE_RECUPERADO")] public decimal? PorcentajeRecuperado { get; set; }
    /// <summary>
    /// TresMeses, SeisMeses and NueveMeses carry no ExcelColumnName, unlike every other property of
    /// the row.
    /// </summary>
    public decimal? TresMeses { get; set; }
    public decimal? SeisMeses { get; set; }
    public decimal? NueveMeses { get; set; }
    /// <summary>
    /// Headed OTROS in the sheet.
    /// </summary>
    [ExcelColumnName("OTROS")] public decimal? Otros { get; set; }
}

/*
 * A water bill row for listing and export: company, contract, supply, reference, date, supplier
 * and its CIF, base, VAT and total, cubic metres and the billing period.
 */
using static Audit.Model.ExcelExportHelper;

namespace Audit.Model.DTOs;

/// <summary>A water bill.</summary>
public class FacturaAguaDTO
{
    public string Sociedad { get; set; }
    /// <summary>
    /// Takes the StringFormat style, unlike the money columns, which take DecimalCellFormatIndex.
    /// </summary>
    [ExcelApplyStyle("StringFormat")] public string Contrato { get; set; }
    public string Suministro { get; set; }
    public string Referencia { get; set; }
    public DateTime? Fecha { get; set; }
    public string CIF { get; set; }
    public string Proveedor { get; set; }
    [ExcelApplyStyle("DecimalCellFormatIndex")] public decimal? Base { get; set; }
    [ExcelApplyStyle("DecimalCellFormatIndex")] public decimal? IVA { get; set; }
    [ExcelApplyStyle("DecimalCellFormatIndex")] public decimal? Total { get; set; }
    [ExcelColumnName("FECHAFRA60")] public DateTime? FechaFra60 { get; set; }
    [ExcelColumnName("CODIGO_TIENDA")] public string codTienda { get; set; }
    [ExcelColumnName("METROS_CUBICOS")] public decimal? MetrosCubicos { get; set; }
    [ExcelColumnName("FECHA_INICIO_PERIODO")] public DateTime? FechaInicioPeriodo { get; set; }
    [ExcelColumnName("FECHA_FIN_PERIODO")] public DateTime? FechaFinPeriodo { get; set; }
    /// <summary>
    /// The bill's id is exported under the DOCUMENTO header.
    /// </summary>
    [ExcelColumnName("DOCUMENTO")] public int Id { get; set; }
}

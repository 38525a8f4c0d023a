/*
 * A settlement row for listing and export: its code, employee, document count, date and the
 * TOTAL_IMPORTE, DIETAS, TOTAL_LIQUIDADO, DIFERENCIA and IMPACTO_ECONOMICO totals, each money
 * column styled DecimalCellFormatIndex. idCliente and the comment text stay out of the sheet.
 */
using static Audit.Model.ExcelExportHelper;

namespace Audit.Model.DTOs;

/// <summary>An expense settlement (liquidación) with its totals.</summary>
public class LiquidacionDTO
{
    [ExcludeFromExcel] public int idCliente { get; set; }
    [ExcelColumnName("TIENE_INCIDENCIAS")] public bool? tieneIncidencias { get; set; }
    /// <summary>
    /// Exported under COMENTARIOS, so the sheet shows only this flag while the comentarios text
    /// below stays out.
    /// </summary>
    [ExcelColumnName("COMENTARIOS")] public bool? hayComentarios { get; set; }
    [ExcelColumnName("LIQUIDACION")] public string codigo { get; set; }
    [ExcelColumnName("EMPLEADO")] public string empleado_nombre { get; set; }
    [ExcelColumnName("DOCUMENTOS")] public int docs { get; set; }
    [ExcelColumnName("FECHA_LIQUIDACION")] public DateTime? fecha { get; set; }
    [ExcelColumnName("TOTAL_IMPORTE"), ExcelApplyStyle("DecimalCellFormatIndex")] public decimal? i_tickets { get; set; }
    [ExcelColumnName("DIETAS"), ExcelApplyStyle("DecimalCellFormatIndex")] public decimal? i_dietas { get; set; }
    [ExcelColumnName("TOTAL_LIQUIDADO"), ExcelApplyStyle("DecimalCellFormatIndex")] public decimal? i_liquidado { get; set; }
    [ExcelColumnName("DIFERENCIA"), ExcelApplyStyle("DecimalCellFormatIndex")] public decimal? diferencia { get; set; }
    [ExcelColumnName("IMPACTO_ECONOMICO"), ExcelApplyStyle("DecimalCellFormatIndex")] public decimal? i_impacto { get; set; }
    [ExcludeFromExcel] public string comentarios { get; set; }
}

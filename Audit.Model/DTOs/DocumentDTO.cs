/*
 * One audited expense ticket as listed and exported. It holds group, client, supplier,
 * settlement-line and match ids that stay out of the sheet, the ticket's dates and amounts, its
 * incidences both as a list of codes and as text, and its invoice data. The attributes rename
 * columns, so id becomes IDTICKET and URL becomes DOCUMENTO, and they name the
 * DecimalCellFormatIndex style for the money columns.
 */
using static Audit.Model.ExcelExportHelper;

namespace Audit.Model.DTOs;

/// <summary>An audited expense ticket.</summary>
public class DocumentDTO
{
    [ExcelColumnName("IDTICKET")] public int id { get; set; }
    [ExcludeFromExcel] public int? idGrupo { get; set; }
    [ExcludeFromExcel] public int idCliente { get; set; }
    [ExcludeFromExcel] public byte idTipo { get; set; }
    [ExcludeFromExcel] public int idProveedor { get; set; }
    [ExcludeFromExcel] public int? idEstadoProveedor { get; set; }
    [ExcludeFromExcel] public int? idDetalleLiquidacion { get; set; }
    [ExcludeFromExcel] public int? idMatch { get; set; }
    /// <summary>
    /// Nullable byte codes, kept out of the sheet; the text Incidencias is what gets exported.
    /// </summary>
    [ExcludeFromExcel] public List<byte?> idIncidencias { get; set; }
    public string Liquidacion { get; set; }
    [ExcelColumnName("FECHA_LIQUIDACION")] public DateTime? FechaLiquidacion { get; set; }
    public string Empleado { get; set; }
    public string Gasto { get; set; }
    public string Categoria { get; set; }
    public string Proveedor { get; set; }
    [ExcelColumnName("REFERENCIA")] public string referencia { get; set; }
    public string Incidencias { get; set; }
    [ExcelColumnName("FECHA_TICKET")] public DateTime? FechaTicket { get; set; }
    [ExcelColumnName("FECHA_TRANSACCION")] public DateTime? FechaTransaccion { get; set; }
    [ExcelApplyStyle("DecimalCellFormatIndex")] public decimal? Importe { get; set; }
    public string Divisa { get; set; }
    [ExcelApplyStyle("DecimalCellFormatIndex")] public decimal? Liquidado { get; set; }
    [ExcelColumnName("DIVISA_LIQUIDADO")] public string divisaLiq { get; set; }
    [ExcelApplyStyle("DecimalCellFormatIndex")] public decimal? Diferencia { get; set; }
    /// <summary>
    /// Carries both a header name and a style, in one attribute list.
    /// </summary>
    [ExcelColumnName("IMPACTO_ECONOMICO"), ExcelApplyStyle("DecimalCellFormatIndex")] public decimal? Impacto { get; set; }
    [ExcelColumnName("FACTURA_NUMERO")] public string fraId { get; set; }
    [ExcelColumnName("FACTURA_FECHA")] public DateTime? fraFecha { get; set; }
    [ExcludeFromExcel] public string explicacionAudit { get; set; }
    public bool Revisado { get; set; }
    [ExcelColumnName("DOCUMENTO")] public string URL { get; set; }
    [ExcelColumnName("INCIDENCIA_DUPLICADOS")] public string Flag { get; set; }
    /// <summary>
    /// Flag is headed INCIDENCIA_DUPLICADOS and Origen is headed INCIDENCIA, so these headers don't
    /// follow the property names.
    /// </summary>
    [ExcelColumnName("INCIDENCIA")] public string Origen { get; set; }
    [ExcelColumnName("MATCH_IDTICKET_ORIGINAL")] public int? MatchIdTicketOriginal { get; set; }
}

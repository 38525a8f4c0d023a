/*
 * A VAT-recovery row for listing and export: invoice and ticket ids, supplier name, type and
 * country, invoice number and date, settlement and employee, CUOTA_IVA, amount with currency, and
 * the remittance. id, idGrupo, idProveedor and idTipo stay out of the sheet.
 */
using static Audit.Model.ExcelExportHelper;

namespace Audit.Model.DTOs;

/// <summary>A VAT-recovery invoice, or one of the tickets behind it.</summary>
public class RecupIvaDTO
{
    [ExcelColumnName("ID_FACTURA")] public int IdFactura { get; set; }
    [ExcelColumnName("IDTICKET")] public int IdTicket { get; set; }
    [ExcludeFromExcel] public int id { get; set; }
    [ExcludeFromExcel] public int? idGrupo { get; set; }
    [ExcludeFromExcel] public int idProveedor { get; set; }
    [ExcludeFromExcel] public byte idTipo { get; set; }
    public string Proveedor { get; set; }
    [ExcelColumnName("TIPO_PROVEEDOR")] public string TipoProveedor { get; set; }
    [ExcelColumnName("PAIS_PROVEEDOR")] public string PaisProveedor { get; set; }
    [ExcelColumnName("FACTURA_NUMERO")] public string Referencia { get; set; }
    [ExcelColumnName("FACTURA_FECHA")] public DateTime? FacturaFecha { get; set; }
    public string Liquidacion { get; set; }
    public string Empleado { get; set; }
    [ExcelColumnName("CUOTA_IVA"), ExcelApplyStyle("DecimalCellFormatIndex")] public decimal? CuotaIVA { get; set; }
    [ExcelApplyStyle("DecimalCellFormatIndex")] public decimal? Importe { get; set; }
    public string Divisa { get; set; }
    /// <summary>
    /// Both remittance fields are nullable, so a row may have no remittance.
    /// </summary>
    [ExcelColumnName("ID_REMESA")] public int? IdRemesa { get; set; }
    [ExcelColumnName("FECHA_REMESA")] public DateTime? FechaRemesa { get; set; }
    /// <summary>
    /// URL is exported under DOCUMENTO.
    /// </summary>
    [ExcelColumnName("DOCUMENTO")] public string URL { get; set; }
}

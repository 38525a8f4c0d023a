/*
 * For export, the month goes out as the text MesRemesaText, while the number MesRemesa stays out
 * of the sheet.
 */
using static Audit.Model.ExcelExportHelper;

namespace Audit.Model.DTOs.Dashboards;

/// <summary>VAT remitted in one month.</summary>
public class DataRemesaDTO
{
    [ExcelColumnName("AÑO_REMESA")] public int AñoRemesa { get; set; }
    [ExcludeFromExcel] public int MesRemesa { get; set; }
    [ExcelColumnName("MES_REMESA")] public string MesRemesaText { get; set; }
    [ExcelColumnName("IVA_REMESADO")] public decimal? IvaRemesado { get; set; }
}

/*
 * Same Argument, Value and Amount shape as ChartDTO, exported as SECTOR, NUM_GASTOS and IMPORTE.
 */
using static Audit.Model.ExcelExportHelper;

namespace Audit.Model.DTOs.Dashboards;

public class TableSectorDTO
{
    [ExcelColumnName("SECTOR")] public string Argument { get; set; }
    [ExcelColumnName("NUM_GASTOS")] public int? Value { get; set; }
    [ExcelColumnName("IMPORTE")] public decimal? Amount { get; set; }
}

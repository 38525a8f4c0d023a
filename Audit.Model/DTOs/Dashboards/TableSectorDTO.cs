namespace Audit.Model.DTOs.Dashboards;

public class TableSectorDTO
{
    public string Argument { get; set; }
    public int? Value { get; set; }
    public decimal? Amount { get; set; }
}

namespace Audit.Model.DTOs.Dashboards;

/// <summary>A dashboard point: its argument (and a secondary key in Aux), a count and an amount.</summary>
public class ChartDTO
{
    public string Argument { get; set; }
    public string Aux { get; set; }
    public int? Value { get; set; }
    public decimal? Amount { get; set; }
    public decimal? OriginalAmount { get; set; }
}

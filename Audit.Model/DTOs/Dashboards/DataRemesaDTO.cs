namespace Audit.Model.DTOs.Dashboards;

/// <summary>VAT remitted in one month.</summary>
public class DataRemesaDTO
{
    public int AñoRemesa { get; set; }
    public int MesRemesa { get; set; }
    public string MesRemesaText { get; set; }
    public decimal? IvaRemesado { get; set; }
}

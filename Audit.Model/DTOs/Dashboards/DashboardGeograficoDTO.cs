namespace Audit.Model.DTOs.Dashboards;

/// <summary>Figures of one country (or one region of it).</summary>
public class DashboardGeograficoDTO
{
    public int? IdPais { get; set; }
    public string Pais { get; set; }
    public string ISO { get; set; }
    public string Provincia { get; set; }
    public int Gastos { get; set; }
    public decimal? Importe { get; set; }
    public string Divisa { get; set; }
    public decimal? BaseImponible { get; set; }
    public decimal? IvaRecuperable { get; set; }
    public decimal? IvaRecuperado { get; set; }
}

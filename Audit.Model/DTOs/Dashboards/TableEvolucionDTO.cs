namespace Audit.Model.DTOs.Dashboards;

/// <summary>VAT figures of one year, with the VAT recovered within three, six and nine months.</summary>
public class TableEvolucionDTO
{
    public int Año { get; set; }
    public int? NumGastos { get; set; }
    public decimal? BaseImponible { get; set; }
    public decimal? IvaTotal { get; set; }
    public decimal? IvaRecuperable { get; set; }
    public decimal? IvaRecuperado { get; set; }
    public decimal? PorcentajeRecuperado { get; set; }
    public decimal? TresMeses { get; set; }
    public decimal? SeisMeses { get; set; }
    public decimal? NueveMeses { get; set; }
    public decimal? Otros { get; set; }
}

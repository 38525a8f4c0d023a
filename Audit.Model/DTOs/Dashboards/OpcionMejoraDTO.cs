namespace Audit.Model.DTOs.Dashboards;

/// <summary>A supplier whose VAT is still pending.</summary>
public class OpcionMejoraDTO
{
    public string NombreProveedor { get; set; }
    public string CifProveedor { get; set; }
    public int? NumGastos { get; set; }
    public decimal? BaseImponible { get; set; }
    public decimal? IvaTotal { get; set; }
    public decimal? IvaPendiente { get; set; }
}

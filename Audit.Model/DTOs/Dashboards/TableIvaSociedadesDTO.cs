namespace Audit.Model.DTOs.Dashboards;

/// <summary>VAT figures of one company (and, in the detail, of one supplier type).</summary>
public class TableIvaSociedadesDTO
{
    public string Sociedad { get; set; }
    public string TipoProveedor { get; set; }
    public decimal? IvaRecuperable { get; set; }
    public decimal? IvaRecuperado { get; set; }
    public decimal? PorcentajeRecuperado { get; set; }
    public decimal? IvaRemesado { get; set; }
    public int? NumGastosDocumentacion { get; set; }
    public decimal? IvaRecuperableDocumentacion { get; set; }
}

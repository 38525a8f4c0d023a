/*
 * A company's expense count, count with incidences and amount; the figures may be null.
 */
namespace Audit.Model.DTOs.Dashboards;

public class TableSociedadDTO
{
    public string Sociedad { get; set; }
    public int? CantidadGastos { get; set; }
    public int? CantidadGastosConIncidencia { get; set; }
    public decimal? Importe { get; set; }
}

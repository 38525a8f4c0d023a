namespace Audit.Model.DTOs;

/// <summary>A ticket that matches another as its duplicate.</summary>
public class DuplicadoDTO
{
    public int idTicket { get; set; }
    public DateTime? fecha { get; set; }
    public string Empleado { get; set; }
    public string Proveedor { get; set; }
    public decimal? Importe { get; set; }
}

namespace Audit.Model.DTOs;

/// <summary>A ticket related to another as its duplicate or its original.</summary>
public class DuplicadoDTO
{
    public int id { get; set; }
    public int idTicket { get; set; }
    public string liquidacion { get; set; }
    public string empleado { get; set; }
    public DateTime? fecha { get; set; }
}

namespace Audit.Model.DTOs;

/// <summary>An alert as listed: its level (modo) and frequency (tipo) come as texts.</summary>
public class AlertaDTO
{
    public int id { get; set; }
    public string nombre { get; set; }
    public string modo { get; set; }
    public string tipo { get; set; }
    public int idModo { get; set; }
    public int idTipo { get; set; }
}

namespace Audit.Model.DTOs;

/// <summary>One ticket's incidence, for the incidences pivot.</summary>
public class AnalisisIncidenciasDTO
{
    public string Incidencia { get; set; }
    public string Empleado { get; set; }
    public int Año { get; set; }
    public int Trimestre { get; set; }
    public int Incidencias { get; set; }
}

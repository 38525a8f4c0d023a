/// <summary>An employee's tickets of one month, for the date pivot.</summary>
public class ReportingFechaDTO
{
    public int? Año { get; set; }
    public int? Mes { get; set; }
    public string MesText { get; set; }
    public string Empleado { get; set; }
    public int? CantidadTickets { get; set; }
    public decimal? SumaImportes { get; set; }
}

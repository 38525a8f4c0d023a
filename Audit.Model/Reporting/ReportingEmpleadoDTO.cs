/// <summary>An employee's tickets of one settlement and quarter, for the employee pivot.</summary>
public class ReportingEmpleadoDTO
{
    public string Empleado { get; set; }
    public string Liquidacion { get; set; }
    public int Año { get; set; }
    public int Trimestre { get; set; }
    public int CantidadTickets { get; set; }
    public decimal? SumaImportes { get; set; }
}

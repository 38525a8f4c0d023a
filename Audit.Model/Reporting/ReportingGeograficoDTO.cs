/// <summary>A ticket's row for the geography pivot.</summary>
public class ReportingGeograficoDTO
{
    public string Pais { get; set; }
    public string Provincia { get; set; }
    public string Localidad { get; set; }
    public string TipoProveedor { get; set; }
    public string Proveedor { get; set; }
    /// <summary>
    /// Year and quarter may be null here, unlike in ReportingDTO.
    /// </summary>
    public int? Año { get; set; }
    public int? Trimestre { get; set; }
    /// <summary>
    /// Importe may be null, while the Gastos count may not.
    /// </summary>
    public decimal? Importe { get; set; }
    public int Gastos { get; set; }
}

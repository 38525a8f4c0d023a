/// <summary>A ticket's row for the supplier pivot.</summary>
public class ReportingDTO
{
    public int Año { get; set; }
    public int Trimestre { get; set; }
    public string Categoria { get; set; }
    public string Gasto { get; set; }
    public string Proveedor { get; set; }
    /// <summary>
    /// Supplier type, a column that ReportingGastosDTO lacks.
    /// </summary>
    public string TipoProveedor { get; set; }
    /// <summary>
    /// Non-nullable here, while ReportingGastosDTO's Importe is nullable.
    /// </summary>
    public decimal Importe { get; set; }
    public int Gastos { get; set; }
}

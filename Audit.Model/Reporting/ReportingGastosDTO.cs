/// <summary>A ticket's row for the expense-type pivot.</summary>
public class ReportingGastosDTO
{
    public int Año { get; set; }
    public int Trimestre { get; set; }
    public string Categoria { get; set; }
    public string Gasto { get; set; }
    public string Proveedor { get; set; }
    public decimal? Importe { get; set; }
    public int Gastos { get; set; }
}

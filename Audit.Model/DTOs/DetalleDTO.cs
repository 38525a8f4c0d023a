/*
 * One settlement line: concept, amount and currency, a second amount and currency (importeCV,
 * divisaCV), impact, pending value and an incidence flag.
 */
namespace Audit.Model.DTOs;

/// <summary>An expense line of a settlement.</summary>
public class DetalleDTO
{
    public int idDetalle { get; set; }
    public bool tieneIncidencias { get; set; }
    public string concepto { get; set; }
    public decimal? importe { get; set; }
    public string divisa { get; set; }
    public decimal? importeCV { get; set; }
    public string divisaCV { get; set; }
    public decimal? impacto { get; set; }
    public decimal? pendiente { get; set; }
}

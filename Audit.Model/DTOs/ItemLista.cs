/*
 * A plain id and name pair for a list entry.
 */
namespace Audit.Model.DTOs;

public class ItemLista
{
    public int Id { get; set; }
    public string Nombre { get; set; }
}

/*
 * An alert frequency's id and text, matching AlertaDTO's idTipo and tipo.
 */
namespace Audit.Model.DTOs;

public class TipoDTO
{
    public int id { get; set; }
    public string tipo { get; set; }
}

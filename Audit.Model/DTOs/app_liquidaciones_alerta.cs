/*
 * An alert to save; nullable idModo and idTipo let Required reject a missing level or frequency.
 */
using System.ComponentModel.DataAnnotations;

namespace Audit.Model.DTOs;

public class app_liquidaciones_alerta
{
    public int id { get; set; }
    public int idUsuario { get; set; }
    [Required] public string nombre { get; set; }
    [Required] public int? idModo { get; set; }
    [Required] public int? idTipo { get; set; }
}

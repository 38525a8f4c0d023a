namespace Audit.Model.DTOs;

public class app_liquidaciones_alerta
{
    public int id { get; set; }
    public int idUsuario { get; set; }
    public string nombre { get; set; }
    public int? idModo { get; set; }
    public int? idTipo { get; set; }
}

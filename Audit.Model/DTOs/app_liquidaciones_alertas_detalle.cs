using System.ComponentModel.DataAnnotations;

namespace Audit.Model.DTOs;

/// <summary>An account that an alert is sent to, with the employee it watches when its level is Employee.</summary>
public class app_liquidaciones_alertas_detalle
{
    public int id { get; set; }
    public int idAlerta { get; set; }
    [Required, EmailAddress] public string email { get; set; }
    public string empleado { get; set; }
}

namespace Audit.Model.DTOs;

/// <summary>A company (and, for the groups list, a group) with its id and name.</summary>
public class SociedadDTO
{
    public int Id { get; set; }
    public string Nombre { get; set; }
}

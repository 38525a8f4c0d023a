/*
 * An alert level's id and text, matching AlertaDTO's idModo and modo.
 */
namespace Audit.Model.DTOs;

public class ModoAlertaDTO
{
    public int id { get; set; }
    public string modo { get; set; }
}

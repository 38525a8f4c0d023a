/*
 * An empty type with no properties; it carries no data.
 */
namespace Audit.Model.DTOs;

public class DashboardFilterDTO
{
}

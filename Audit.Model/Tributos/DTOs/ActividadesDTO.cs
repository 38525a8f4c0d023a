/*
 * An empty type with no properties in the Tributos model.
 */
namespace Tributos.Model.DTOs;

public class ActividadesDTO
{
}

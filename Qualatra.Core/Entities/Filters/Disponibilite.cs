/*
 * Filter option that adds nothing to FilterEntityBase's inherited members.
 */
namespace Qualatra.Core.Entities.Filters
{
	public class Disponibilite : FilterEntityBase
	{

	}
}

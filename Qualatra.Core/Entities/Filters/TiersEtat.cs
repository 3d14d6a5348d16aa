/*
 * Filter option with no members beyond FilterEntityBase's id, label and icon.
 */
namespace Qualatra.Core.Entities.Filters
{
	public class TiersEtat : FilterEntityBase
	{

	}
}

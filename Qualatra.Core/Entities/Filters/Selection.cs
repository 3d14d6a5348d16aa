/*
 * Filter option whose only members are inherited from FilterEntityBase.
 */
namespace Qualatra.Core.Entities.Filters
{
    public class Selection : FilterEntityBase
    {
    }
}

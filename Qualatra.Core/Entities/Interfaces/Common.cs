/*
 * Small interfaces for entities that carry a vendor id, a sent flag or an integer id; ISoldeAware
 * declares no members.
 */
namespace Qualatra.Core.Entities.Interfaces
{
    public interface IVendeurAware
    {
        int VendeurId { get; set; }
    }

    public interface ISentable
    {
        bool IsSent { get; set; }
    }

    public interface IEntityEx
    {
        int Id { get; set; }
    }

    public interface ISoldeAware
    {
    }
}

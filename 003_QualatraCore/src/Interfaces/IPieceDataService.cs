using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;

namespace Qualatra.Core.Services.Data
{
    public interface IPieceDataService : IDataService
    {
        Piece GetPieceWithRelatedEntities(int pieceId);
        PriceResult GetPrice(Tiers tiers, int pieceTypeId, int produitId);
        LastInfos GetLastInfos(int tiersKey, int produitKey);
    }
}

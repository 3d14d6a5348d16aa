/*
 * Data service for Piece entities. It loads a piece with its related entities, prices a product
 * for a tiers and a piece type, reads the last infos for a tiers and product pair, and deletes or
 * approves a piece, with an optional stock check on approval.
 */
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Services.Data
{
    public interface IPieceDataService : IDataService
    {
        Piece GetPieceWithRelatedEntities(int pieceId);
        PriceResult GetPrice(Tiers tiers, int pieceTypeId, int produitId);
        LastInfos GetLastInfos(int tiersKey, int produitKey);
        OperationResultsWithData DeletePiece(int id);
        OperationResults Approve(int pieceId, bool verifStock);
    }
}

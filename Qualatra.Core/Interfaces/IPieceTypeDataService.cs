/*
 * Contract listing the PieceType entries tied to the tiers with the given id.
 */
using System.Collections.Generic;
using Qualatra.Core.Entities;

namespace Qualatra.Core.Services.Data
{
    public interface IPieceTypeDataService
    {
        IEnumerable<PieceType> GetPieceTypesFromTiers(int tiersId);
    }
}

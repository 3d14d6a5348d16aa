using System.Collections.Generic;
using System.Linq;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services.Data;

namespace Qualatra.Infrastructure.Services.Data
{
    public class PieceTypeDataService : IPieceTypeDataService
    {
        private readonly IDataService _dataService;

        public PieceTypeDataService(IDataService dataService)
        {
            _dataService = dataService;
        }

        /// <summary>
        /// Without a known tiers every type is offered. For a tiers: the types of its kind (client,
        /// supplier, or both), special only for a special tiers; loadings (23, 24) have no tiers.
        /// </summary>
        public IEnumerable<PieceType> GetPieceTypesFromTiers(int tiersId)
        {
            var types = _dataService.GetAll<PieceType>().OrderBy(a => a.Id).ToList();
            var tiers = tiersId > 0 ? _dataService.GetById<Tiers>(tiersId) : null;
            if (tiers == null)
                return types;

            return types.Where(t => t.Id != 23 && t.Id != 24 && t.IsSpecial == tiers.IsSpecial
                && (tiers.Type == (int)Constants.TiersTypeEnum.ClisFrns
                    || (int)Utils.GetTypeTiersEnumIdFromPieceTypeId(t.Id) == tiers.Type)).ToList();
        }
    }
}

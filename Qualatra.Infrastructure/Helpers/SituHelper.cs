/*
 * Computes a tiers' opening balance, movement total and closing balance from its stored Solde and
 * the sum of Montant over every transaction linked to that tiers.
 */
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Extensions;
using Qualatra.Core.Services.Data;
using System.Collections.Generic;
using System.Linq;

namespace Qualatra.Infrastructure.Helpers
{
    public static class SituHelper
    {
        public static InfosSoldeTiers GetInfosSoldes(IDataService dataService, Transact transact)
        {
            // A null transact, a non-positive Id or a missing tiers yields all-zero figures
            // without querying.
            if (transact == null || transact.Id <= 0 || transact.Tiers == null)
                return new InfosSoldeTiers(0.0m, 0.0m, 0.0m);

            var situAu = dataService.Get<Transact>(new List<System.Linq.Expressions.Expression<System.Func<Transact, bool>>>
                {
                    f => f.Tiers != null,
                    f => f.Tiers.Id > 0,
                    f => f.Tiers.Id == transact.Tiers.Id
                }, c => c.Tiers).Sum(f => f.Montant);

            decimal soldeInitial;
            // Types 2 and 3 add the movement back, and all other types subtract it. Solde 100 with
            // a sum of 30 gives 130 for type 2 and 70 otherwise.
            if (transact.Tiers.Type == 2 || transact.Tiers.Type == 3)
            {
                soldeInitial = transact.Tiers.Solde + situAu;
            }
            else
            {
                soldeInitial = transact.Tiers.Solde - situAu;
            }

            decimal soldeFinale = transact.Tiers.Solde;

            return new InfosSoldeTiers(soldeInitial, situAu, soldeFinale);
        }
    }
}

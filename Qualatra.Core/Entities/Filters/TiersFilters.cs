/*
 * Collects optional selections for filtering Tiers records and renders them as a trimmed,
 * space-separated label summary and as a list of predicate expressions over Tiers. A selection
 * takes effect only when non-null with a positive Id. Several selections map their Id to a fixed
 * condition instead of comparing it to a key.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;

namespace Qualatra.Core.Entities.Filters
{
    public class TiersFilters : FiltersBase
    {
        Solde solde;
        public Solde Solde { get => solde; set => solde = value; }
        Region region;
        public Region Region { get => region; set => region = value; }
        TypeTiers typeTiers;
        public TypeTiers TypeTiers { get => typeTiers; set => typeTiers = value; }

        TiersEtat tiersEtat;
        public TiersEtat TiersEtat { get => tiersEtat; set => tiersEtat = value; }

        ReVisite reVisite;
        public ReVisite ReVisite { get => reVisite; set => reVisite = value; }

        /// <summary>
        /// Labels are appended in the order Solde, TiersEtat, Region, TypeTiers, ReVisite, each
        /// with a leading space that the final Trim removes; an unapplied filter yields an empty
        /// summary.
        /// </summary>
        public override void SetSummary()
        {
            if (IsFiltersApplied)
            {
                StringBuilder s = new StringBuilder();
                if (Solde != null && Solde.Id > 0)
                    s.AppendFormat(" {0}", Solde.Label);

                if (TiersEtat != null && TiersEtat.Id > 0)
                    s.AppendFormat(" {0}", TiersEtat.Label);

                if (Region != null && Region.Id > 0)
                    s.AppendFormat(" {0}", Region.Label);

                if (TypeTiers != null)
                    if (TypeTiers.Id > 0)
                        s.AppendFormat(" {0}", TypeTiers.Label);

                if (ReVisite != null)
                    if (ReVisite.Id > 0)
                        s.AppendFormat(" {0}", ReVisite.Label);

                Summary = s.ToString().Trim();
            }
            else
                Summary = string.Empty;
        }

        public IList<Expression<Func<Tiers, bool>>> GetWhereFiltersArray()
        {
            var wherefilterarray = new List<Expression<Func<Tiers, bool>>>();
            // Seeded with an always-true predicate so the list is never empty.
            wherefilterarray.Add(x => true);
            if (TypeTiers != null)
                if (TypeTiers.Id > 0)
                    wherefilterarray.Add(p => p.Type == TypeTiers.Id);

            if (Region != null && Region.Id > 0)
                wherefilterarray.Add(p => p.RegionId == Region.Id);

            if (TiersEtat != null)
                if (TiersEtat.Id > 0)
                {
                    // Id 2 requires IsSpecial true and any other positive Id requires it false;
                    // the bool is copied into a local so the expression captures that value rather
                    // than reading TiersEtat later.
                    var isSpecial = TiersEtat.Id == 2;
                    wherefilterarray.Add(p => p.IsSpecial == isSpecial);
                }
            // Id 1 keeps a zero Solde, 2 a positive one, 3 a negative one; larger Ids add nothing.
            if (Solde != null)
                if (Solde.Id > 0)
                    switch (Solde.Id)
                    {
                        case 1: wherefilterarray.Add(p => p.Solde == 0); break;
                        case 2: wherefilterarray.Add(p => p.Solde > 0); break;
                        case 3: wherefilterarray.Add(p => p.Solde < 0); break;
                        default:break;
                    }

            // Id 1 keeps records with ReVisit set and 2 those without it; other Ids add no
            // condition.
            if (ReVisite != null)
                if (ReVisite.Id > 0)
                    switch (ReVisite.Id)
                    {
                        case 1:
                            wherefilterarray.Add(p => p.ReVisit);
                            break;
                        case 2:
                            wherefilterarray.Add(p => !p.ReVisit);
                            break;
                            
                        default:
                            break;
                    }
                            
            return wherefilterarray;
        }

    }
}

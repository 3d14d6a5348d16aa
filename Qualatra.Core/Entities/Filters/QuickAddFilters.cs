/*
 * Holds the optional lookup selections for narrowing a product list and turns them into a trimmed,
 * space-separated summary of their labels and a list of predicate expressions over Produit. A
 * selection takes effect only when non-null and, for most, when its Id is above zero. SetSummary
 * and GetWhereFiltersArray read the same properties independently.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;

namespace Qualatra.Core.Entities.Filters
{
    public class QuickAddFilters : FiltersBase
    {
        Famille famille;
        public Famille Famille { get => famille; set => famille = value; }
        Marque marque;
        public Marque Marque { get => marque; set => marque = value; }
        Emplacement emplacement;
        public Emplacement Emplacement { get => emplacement; set => emplacement = value; }
        Statut statut;
        public Statut Statut { get => statut; set => statut = value; }
        SousFamille sousFamille;
        public SousFamille SousFamille { get => sousFamille; set => sousFamille = value; }
        Disponibilite disponibilite;
        public Disponibilite Disponibilite { get => disponibilite; set => disponibilite = value; }
        Selection selection;
        public Selection Selection { get => selection; set => selection = value; }

        /// <summary>
        /// Appends each qualifying label with a leading space, in an order that differs from the
        /// property order; when IsFiltersApplied is false the summary is cleared instead.
        /// </summary>
        public override void SetSummary()
        {
            if (IsFiltersApplied)
            {
                StringBuilder s = new StringBuilder();
                if (Famille != null)
                {
                    if (Famille.Id > 0)
                        s.AppendFormat(" {0}", Famille.Label);
                }
                if (SousFamille != null)
                    if (SousFamille.Id > 0)
                        s.AppendFormat(" {0}", SousFamille.Label);

                if (Marque != null)
                    if (Marque.Id > 0)
                        s.AppendFormat(" {0}", Marque.Label);

                if (Statut != null && Statut.Id > 0)
                    s.AppendFormat(" {0}", Statut.Label);

                if (Emplacement != null)
                    if (Emplacement.Id > 0)
                        s.AppendFormat(" {0}", Emplacement.Label);

                if (Disponibilite != null)
                    if (Disponibilite.Id > 0)
                        s.AppendFormat(" {0}", Disponibilite.Label);

                if (Selection != null)
                    if (Selection.Id > 0)
                        s.AppendFormat(" {0}", Selection.Label);

                // Trim removes the first leading space: with only Famille at Id 4 labelled "Vis"
                // and Marque at Id 0, the builder holds " Vis" and Summary becomes "Vis".
                Summary = s.ToString().Trim();
            }
            else
                Summary = string.Empty;
        }

        public IList<Expression<Func<Produit, bool>>> GetWhereFiltersArray()
        {
            var wherefilterarray = new List<Expression<Func<Produit, bool>>>();
            // The always-true seed keeps the list non-empty when no selection is active.
            wherefilterarray.Add(x => true);

            if (Famille != null)
                if (Famille.Id > 0)
                    wherefilterarray.Add(p => p.FamKey == Famille.Id);

            if (SousFamille != null)
                if (SousFamille.Id > 0)
                    wherefilterarray.Add(s => s.SousFamKey == SousFamille.Id);

            if (Marque != null)
                if (Marque.Id > 0)
                    wherefilterarray.Add(m => m.MarqueKey == Marque.Id);

            if (Statut != null)
                if (Statut.Id > 0)
                    wherefilterarray.Add(m => m.StatutKey == Statut.Id);

            if (Emplacement != null)
                if (Emplacement.Id > 0)
                    wherefilterarray.Add(m => m.EmplKey == Emplacement.Id);

            // Only Ids 1 and 2 add a condition, on Qte above zero or at most zero; any other Id
            // leaves Qte unfiltered.
            if (Disponibilite != null)
                switch (Disponibilite.Id)
                {
                    case 0: break;
                    case 1: wherefilterarray.Add(m => m.Qte > 0); break;
                    case 2: wherefilterarray.Add(m => m.Qte <= 0); break;
                    default:
                        break;
                }
            // Ids 1 and 2 keep selected or unselected products; any other Id adds nothing.
            if (Selection != null)
                switch (Selection.Id)
                {
                    case 1: wherefilterarray.Add(x => x.IsSelected); break;
                    case 2: wherefilterarray.Add(x => !x.IsSelected); break;
                    default: break;
                }
            return wherefilterarray;
        }
    }
}

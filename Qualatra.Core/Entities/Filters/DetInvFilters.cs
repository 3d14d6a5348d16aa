/*
 * Holds optional filter choices for inventory detail rows and turns them into a readable summary
 * and a list of predicate expressions over InventaireDetail. A choice counts only when it is
 * non-null with Id > 0, and both methods test that the same way. SetSummary also checks
 * IsFiltersApplied, which callers must set first. GetWhereFiltersArray does not check that flag.
 * Its lambdas read the properties through the instance, so they use the values present when the
 * expressions are evaluated or translated, not when they were added.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;

namespace Qualatra.Core.Entities.Filters
{
    #region DetInvState

    public class DetInvState : FilterEntityBase
    {

    }

    #endregion

    public class DetInvFilters : FiltersBase
    {
        #region Propiertés
        
        private DetInvState _detInvState;
        public DetInvState DetInvState
        {
            get => _detInvState;
            set => _detInvState = value;
        }

        private Famille _famille;
        public Famille Famille
        {
            get => _famille;
            set => _famille = value;
        }

        private SousFamille _sousFamille;
        public SousFamille SousFamille
        {
            get => _sousFamille;
            set => _sousFamille = value;
        }

        private Marque _marque;
        public Marque Marque
        {
            get => _marque;
            set => _marque = value;
        }

        private Emplacement _emplacement;
        public Emplacement Emplacement
        {
            get => _emplacement;
            set => _emplacement = value;
        }

        private Statut _statut;
        public Statut Statut
        {
            get => _statut;
            set => _statut = value;
        }

        #endregion

        /// <summary>
        /// Example: Famille {Id 3, Label "Fruits"} and Marque {Id 5, Label "Bio"} give "Fruits
        /// Bio". Labels are appended in a fixed order: state, famille, sous-famille, marque,
        /// statut, emplacement. Each label is followed by a space, and the final Trim drops the
        /// trailing one.
        /// </summary>
        public override void SetSummary()
        {
            if (!IsFiltersApplied)
            {
                Summary = string.Empty;
                return;
            }

            var summary = new StringBuilder();
            if (DetInvState != null)
            {
                // An Id of 0 or below means nothing is selected, so the label is skipped.
                if (DetInvState.Id > 0) summary.AppendFormat("{0} ", DetInvState.Label);
            }
            if (Famille is { })
            {
                if (Famille.Id > 0) summary.AppendFormat("{0} ", Famille.Label);
            }
            if (
                SousFamille is { } 
                && SousFamille.Id > 0
            ) summary.AppendFormat("{0} ", SousFamille.Label);
            if (
                Marque is { }
                && Marque.Id > 0
            ) summary.AppendFormat("{0} ", Marque.Label);
            if (
                Statut is { }
                && Statut.Id > 0
            ) summary.AppendFormat("{0} ", Statut.Label);
            if (
                Emplacement is { }
                && Emplacement.Id > 0
            ) summary.AppendFormat("{0} ", Emplacement.Label);

            Summary = summary.ToString().Trim();
        }

        public IList<Expression<Func<InventaireDetail, bool>>> GetWhereFiltersArray()
        {
            // The always-true seed keeps the list from being empty when nothing is selected. Each
            // following block adds one equality test on a Produit key for each selected entity.
            // SousFamille.Id is cast to int? so that it compares as a nullable value.
            var filtersArray = new List<Expression<Func<InventaireDetail, bool>>>
            {
                detInv => true
            };

            //Fam
            if (
                Famille is { }
                && Famille.Id > 0
            ) filtersArray.Add(detInv => 
                detInv.Produit.FamKey == Famille.Id
            );

            //SousFam
            if (
                SousFamille is { }
                && SousFamille.Id > 0
            ) filtersArray.Add(detInv => 
                detInv.Produit.SousFamKey == (int?)SousFamille.Id
            );

            //Marque
            if (
                Marque is { }
                && Marque.Id > 0
            ) filtersArray.Add(detInv => 
                detInv.Produit.MarqueKey == Marque.Id
            );

            //Statut
            if (
                Statut is { }
                && Statut.Id > 0
            ) filtersArray.Add(detInv => 
                detInv.Produit.StatutKey == Statut.Id
            );

            //Emplacement
            if (
                Emplacement is { }
                && Emplacement.Id > 0
            ) filtersArray.Add(detInv => detInv.Produit.EmplKey == Emplacement.Id);

            //DetInvState
            if (
                DetInvState is { }
                && DetInvState.Id > 0
            )
            {
                // Only Id 1 (edited rows) and Id 2 (not-edited rows) produce a predicate. Any
                // other positive Id leaves edited null, so no state filter is added.
                var edited = default(bool?);

                switch (DetInvState.Id)
                {
                    case 1: edited = true; break;
                    case 2: edited = false; break;
                }

                // The local edited is not changed after this point, so the captured value stays
                // fixed. Edited is cast to bool? so it can compare with that nullable local.
                if (edited != null) filtersArray.Add(detInv => (bool?)detInv.Edited == edited);
            }
            return filtersArray;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace Qualatra.Core.Entities.Filters
{
    /// <summary>
    /// Provides filtering options for searching products.
    /// </summary>
    public class ProduitFilters : FiltersBase
    {
        #region Properties :

        #region Famille property :

        /// <summary>
        /// Represents product family
        /// </summary>
        private Famille famille;
        /// <summary>
        /// Gets or set the family of the product from the list of availables families.
        /// </summary>
        public Famille Famille
        {
            get { return this.famille; }
            set { this.famille = value; }
        }

        #endregion

        #region Disponibility property :

        /// <summary>
        /// Represents disponibility of the product
        /// </summary>
        private Disponibilite disponibilite;
        /// <summary>
        /// Gets or set the disponibility of the product.
        /// </summary>
        public Disponibilite Disponibilite
        {
            get { return this.disponibilite; }
            set { this.disponibilite = value; }
        }

        #endregion

        #region Marque property :

        /// <summary>
        /// Represents product brand
        /// </summary>
        private Marque marque;
        /// <summary>
        /// Gets or set the brand of the product from the list of availables brands.
        /// </summary>
        public Marque Marque
        {
            get { return this.marque; }
            set { this.marque = value; }
        }

        #endregion

        #region Emplacement property :

        /// <summary>
        /// Represents product placement
        /// </summary>
        private Emplacement emplacement;
        /// <summary>
        /// Gets or set the placement of the product from the list of availables placements.
        /// </summary>
        public Emplacement Emplacement
        {
            get { return this.emplacement; }
            set { this.emplacement = value; }
        }

        #endregion

        #region Statut property :

        /// <summary>
        /// Represents product state
        /// </summary>
        private Statut statut;
        /// <summary>
        /// Gets or set the state of the product from the list of availables states.
        /// </summary>
        public Statut Statut
        {
            get { return this.statut; }
            set { this.statut = value; }
        }

        #endregion

        #region SousFamille property :

        /// <summary>
        /// Represents product sub family
        /// </summary>
        private SousFamille sousFamille;
        /// <summary>
        /// Gets or set the sub family of the product from the list of availables sub families.
        /// </summary>
        public SousFamille SousFamille
        {
            get { return this.sousFamille; }
            set { this.sousFamille = value; }
        }

        #endregion

        #endregion

        #region Methods :

        #region Summary methods :

        /// <summary>
        /// Sets the summary.
        /// </summary>
        public override void SetSummary()
        {
            // With no filter applied, the summary is empty whatever the selections hold.
            if (!this.IsFiltersApplied)
            {
                this.Summary = string.Empty;
                return;
            }

            // Labels are appended in a fixed order: family, availability, sub-family, brand,
            // status, location. This order differs from the order of the query conditions.
            var summary = new StringBuilder();

            // An Id of zero or less means "nothing selected" for each lookup, so the label is
            // skipped.
            if(this.Famille != null && this.Famille.Id > 0)
            {
                summary.AppendFormat("[{0}]", this.Famille.Label);
            }

            if (this.Disponibilite != null && this.Disponibilite.Id > 0)
            {
                summary.AppendFormat("[{0}]", this.Disponibilite.Label);
            }

            if (this.SousFamille != null && this.SousFamille.Id > 0)
            {
                summary.AppendFormat("[{0}]", this.SousFamille.Label);
            }

            if (this.Marque != null && this.Marque.Id > 0)
            {
                summary.AppendFormat("[{0}]", this.Marque.Label);
            }

            if (this.Statut != null && this.Statut.Id > 0)
            {
                summary.AppendFormat("[{0}]", this.Statut.Label);
            }

            if (this.Emplacement != null && this.Emplacement.Id > 0)
            {
                summary.AppendFormat("[{0}]", this.Emplacement.Label);
            }

            this.Summary = summary.ToString().Trim();
        }

        #endregion

        #region GetWhereFiltersArray method :

        /// <summary>
        /// Gets items filters as array.
        /// </summary>
        /// <returns>The list of filters as expressions.</returns>
        public IList<Expression<Func<Produit, bool>>> GetWhereFiltersArray()
        {
            // The list always has at least one element, so callers can combine or iterate it
            // without an empty check.
            var expressions = new List<Expression<Func<Produit, bool>>>();

            // This condition always passes and never narrows the result; it only keeps the list
            // non-empty.
            Expression<Func<Produit, bool>> basic = p => true;
            expressions.Add(basic);

            if(this.Famille != null && this.Famille.Id > 0)
            {
                // The lambda captures this, so Famille.Id is read when the query is evaluated.
                // Reassigning Famille after this call alters the resulting query.
                Expression<Func<Produit, bool>> famille = p => p.FamKey == this.Famille.Id;
                expressions.Add(famille);
            }

            if(this.Disponibilite != null)
            {
                // Id 1 keeps products with stock above zero. Id 2 keeps zero or negative stock, so
                // a quantity of -3 counts as unavailable. Other Ids add no condition, while the
                // summary still shows the label of any Id above zero.
                switch(this.Disponibilite.Id)
                {
                    case 1:
                        {
                            Expression<Func<Produit, bool>> disponibilite = p => p.Qte > 0;
                            expressions.Add(disponibilite);
                            break;
                        }
                    case 2:
                        {
                            Expression<Func<Produit, bool>> disponibilite = p => p.Qte <= 0;
                            expressions.Add(disponibilite);
                            break;
                        }
                }
            }

            if (this.SousFamille != null && this.SousFamille.Id > 0)
            {
                // The sub-family is matched on its own key and not checked against the chosen
                // family. If both are set, both conditions must hold.
                Expression<Func<Produit, bool>> sousFamille = p => p.SousFamKey == this.SousFamille.Id;
                expressions.Add(sousFamille);
            }

            if (this.Marque != null && this.Marque.Id > 0)
            {
                // Brand, status and location follow the same rule: an Id above zero adds one
                // equality on the matching foreign key.
                Expression<Func<Produit, bool>> marque = p => p.MarqueKey == this.Marque.Id;
                expressions.Add(marque);
            }

            if (this.Statut != null && this.Statut.Id > 0)
            {
                Expression<Func<Produit, bool>> statut = p => p.StatutKey == this.Statut.Id;
                expressions.Add(statut);
            }

            if (this.Emplacement != null && this.Emplacement.Id > 0)
            {
                Expression<Func<Produit, bool>> emplacement = p => p.EmplKey == this.Emplacement.Id;
                expressions.Add(emplacement);
            }

            return expressions;
        }

        #endregion

        #endregion
    }
}

/*
 * Product data service. It finds a single product by exact codes or by keywords, returning the
 * match and the candidate list through out parameters. It counts or lists products from
 * ProduitSearchParams with sorting and paging, and it creates a Dechargement.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Services.Data
{
    public interface IProduitDataServiceEx : IDataService
    {
        /// <summary>
        /// On success produit holds the one match; produits holds every match whenever there is at
        /// least one.
        /// </summary>
        OperationResults FindOneByCodes(string keywords, out Produit produit, out IList<Produit> produits);
        OperationResults FindOneByKeyword(string keywords, out Produit produit, out IList<Produit> produits);
        int Count(ProduitSearchParams psp);
        IEnumerable<Produit> GetProduits(ProduitSearchParams produitSearchParams, Expression<Func<Produit, object>> orderBy, Constants.Sorted sort);
        OperationResultsWithData CreateDechargement();
    }
}

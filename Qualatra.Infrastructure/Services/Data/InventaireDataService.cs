/*
 * Keeps one selected stock count (an Inventaire, chosen by id) and runs its detail-line work
 * against it: listing lines, looking one up, checking for duplicates, resetting quantities and
 * recomputing totals. SetCurrentInv sets InvId, which every line query filters on, and loads the
 * count. InvId starts at 0, and SetCurrentInv ignores ids that are zero or negative. ImportProds
 * builds lines from products picked by optional key filters. It skips products already in the
 * count through CheckExistence and caps the insert when the license check fails. CalcTotal reloads
 * the count and writes the aggregates back onto it.
 */
using System;
using Qualatra.Core.Services.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Extensions;
using Qualatra.Core;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Entities;
using static Qualatra.Core.Helpers.Constants;
using Qualatra.Core.Security;

namespace Qualatra.Infrastructure.Services.Data
{
	public class InventaireDataService : DataService, IInventaireDataService
	{
		private readonly IAppSettings appSettings;
        readonly ILicenseManager licenseManager;

		/// <summary>
		/// Shared filter for all line queries; only a positive id passed to SetCurrentInv changes
		/// it, so an invalid call keeps the earlier selection.
		/// </summary>
		public int InvId { get; private set; }
		public Inventaire CurrentInventaire { get; private set; }

		public InventaireDataService(IDatabaseManager databaseManager, IAppSettings appSettings, ILicenseManager licenseManager) : base(databaseManager)
		{
			this.appSettings = appSettings;
			this.licenseManager = licenseManager;
			InvId = 0;
		}

		public void SetCurrentInv(int invId)
		{
			if (invId <= 0)
				return;

			InvId = invId;

			// If no row has this id, CurrentInventaire becomes null even though InvId has already
			// changed.
			CurrentInventaire = GetById<Inventaire>(invId);
		}

		/// <summary>
		/// Recomputes line count, edited and unedited counts and total value from the stored lines,
		/// then saves them on the count as it is stored now. Any exception is returned as a failed
		/// result with its message.
		/// </summary>
		public OperationResults CalcTotal()
		{
			var result = new OperationResults();
			// Reloads the count so the totals are written onto the entity as it is stored now.
			SetCurrentInv(InvId);

			if (CurrentInventaire == null)
			{
				result.Success = false;
				result.AddMessage(Constants.DataCannotBeNull);

				return result;
			}

			try
			{
				var criteriaInv = new List<System.Linq.Expressions.Expression<Func<InventaireDetail, bool>>>
				{
					d => d.Inventaire.Id == InvId
				};

				var criteriaEdited = new List<System.Linq.Expressions.Expression<Func<InventaireDetail, bool>>>
				{
					d => d.Edited
				};

				var criteriaUnEdited = new List<System.Linq.Expressions.Expression<Func<InventaireDetail, bool>>>
				{
					d => !d.Edited
				};

				var itemsCount = Get(criteriaInv, d => d.Produit, d => d.Inventaire).Count();
				// Adds the count's id filter to the edited filter, so the edited count covers only
				// this count's lines.
				criteriaEdited.AddAll(criteriaInv);
				var editedCount = Get(criteriaEdited, d => d.Produit, d => d.Inventaire).Count();

				criteriaUnEdited.AddAll(criteriaInv);

				var uneditedCount = Get(criteriaUnEdited, d => d.Produit, d => d.Inventaire).Count();

				// A fourth query over the same lines; for example, lines worth 10, 0 and 5.5 give
				// a total of 15.5, and a count with no lines gives 0.
				var sum = Get(criteriaInv, d => d.Produit, d => d.Inventaire).Sum(a => a.Valeur);

				CurrentInventaire.Items = itemsCount;
				CurrentInventaire.UneditedCount = uneditedCount;
				CurrentInventaire.EditedCount = editedCount;
				CurrentInventaire.Valeur = sum;


				if (!Update(CurrentInventaire))
				{
					result.Success = false;
					result.AddMessage(Constants.PbUpdateInv);

					return result;
				}

			}
			catch (Exception ex)
			{
				result.Success = false;
				result.AddMessage(ex.Message);
			}



			return result;
		}

		/// <summary>
		/// Each filter key is applied only when it is above zero. Every product that matches is
		/// turned into a new line on the count selected by InvId.
		/// </summary>
		public async Task<OperationResults> ImportProds(InvImportParam data, InvImportQteOption qteOpt)
        {
            var result = new OperationResults();


            var criteriaProd = new List<System.Linq.Expressions.Expression<Func<Produit, bool>>>();

            if (data.FamilleKey > 0)
                criteriaProd.Add(p => p.FamKey == data.FamilleKey);

            if (data.SousFamilleKey > 0)
                criteriaProd.Add(p => p.SousFamKey == data.SousFamilleKey);

            if (data.MarqueKey > 0)
                criteriaProd.Add(p => p.MarqueKey == data.MarqueKey);

            if (data.EmplacementKey > 0)
                criteriaProd.Add(p => p.EmplKey == data.EmplacementKey);

            if (data.StatutKey > 0)
                criteriaProd.Add(p => p.StatutKey == data.StatutKey);

            // Reads the count straight from InvId without SetCurrentInv, so the import fails when
            // nothing is selected or the id has no row.
            var inventaire = GetById<Inventaire>(InvId);

            if (inventaire == null)
            {
                result.Success = false;
                result.AddMessage(Constants.DataCannotBeNull);

                return result;
            }

            var querryResult = Get(criteriaProd).ToList();
            decimal prix;

            if (!querryResult.Any())
            {
                result.Success = false;
                result.AddMessage(Constants.NoDataToImport);

                return result;
            }

            var invDetails = new List<InventaireDetail>();
            int alreadyExist = 0;

            querryResult.ForEach(d =>
            {
                // CheckExistence returns Success false when the product already has a line here;
                // such products are counted and not added again. This runs one query per product.
                var check = CheckExistence(d.Id);
                if (!check.Success)
                {
                    alreadyExist++;
                    return;
                }


                // A PriceToLoad of 1 takes Pmp, and any other value takes Dpa. The same price goes
                // into both Prix and PrixInit.
                prix = this.appSettings.PriceToLoad == 1 ? d.Pmp : d.Dpa;

                var detInv = new InventaireDetail
                {
                    Produit = d,
                    Inventaire = inventaire,
                    Prix = prix,
                    PrixInit = prix,
                    QteInit = d.Qte
                };

                // Copy and One mark the line as counted; Unedit and any unlisted option start at
                // zero and uncounted.
                switch (qteOpt)
                {
                    case InvImportQteOption.Copy:
                        detInv.Qte = d.Qte;
                        detInv.Edited = true;
                        break;
                    case InvImportQteOption.Unedit:
                        detInv.Qte = 0;
                        detInv.Edited = false;
                        break;
                    case InvImportQteOption.One:
                        detInv.Qte = 1;
                        detInv.Edited = true;
                        break;
                    default:
                        detInv.Qte = 0;
                        detInv.Edited = false;
                        break;
                }

                // Called once Qte and Edited hold their final values for the chosen option.
                detInv.CalcValeur();

                invDetails.Add(detInv);
            });



            if (invDetails.Any())
            {
                // When the license check fails, at most MaxDetInv lines are inserted and the rest
                // are dropped without a message. For example, with 500 lines and a limit of 100,
                // the first 100 in query order are kept.
                if (!await licenseManager.IsLicValid() && invDetails.Count > Constants.MaxDetInv)
                    AddBulk(invDetails.Take(Constants.MaxDetInv));
                else 
                    AddBulk(invDetails);

            }


            // Skipped duplicates only add this message; they do not set Success to false.
            if (alreadyExist > 0)
                result.AddMessage($"{alreadyExist} produit(s) sont déjà ajouté dans l'inventaire.");

            return result;
        }

		/// <summary>
		/// Includes only the parent count, not the product, unlike the other lookups.
		/// </summary>
		public IEnumerable<InventaireDetail> GetDetails()
		{
			var criteria = new List<System.Linq.Expressions.Expression<Func<InventaireDetail, bool>>>
			{
				d => d.Inventaire.Id == InvId
			};

			return Get(criteria, d => d.Inventaire).ToList();
		}

		public InventaireDetail GetDetailByProduitId(int produitId)
		{
			var criteria = new List<System.Linq.Expressions.Expression<Func<InventaireDetail, bool>>>
			{
				d => d.Inventaire.Id == InvId && d.Produit.Id == produitId
			};

			return Get(criteria, d => d.Produit, d => d.Inventaire).FirstOrDefault();
		}

		public OperationResultsWithData CheckExistence(int produitId)
		{
			// Success is set to false only when a line already exists, and Data holds that line or
			// null.
			var result = new OperationResultsWithData();


			var criteria = new List<System.Linq.Expressions.Expression<Func<InventaireDetail, bool>>>
			{
				d => d.Inventaire.Id == InvId
			};

			criteria.Add(d => d.Produit.Id == produitId);

			var detEx = Get(criteria, d => d.Produit, d => d.Inventaire).FirstOrDefault();

			if (detEx != null)
			{
				result.Success = false;
			}

			result.Data = detEx;

			return result;
		}

		/// <summary>
		/// Sets Qte to zero and clears the counted flag and value on every line of the current count.
		/// Returns false when no count is selected.
		/// </summary>
		public bool CancelAllQtes()
		{
			if (InvId <= 0)
				return false;

			var criteria = new List<System.Linq.Expressions.Expression<Func<InventaireDetail, bool>>>
			{
				d => d.Inventaire.Id == InvId
			};

			// Loaded without related entities, since only the line's own fields are changed.
			var details = Get(criteria).ToList();

			details.ForEach(a =>
			{
				a.Qte = 0;
				a.Edited = false;
				a.Valeur = 0;
			});

			return UpdateBulk(details);
		}

		/// <summary>
		/// Flips the counted flag and recomputes the value; Qte stays as it is.
		/// </summary>
		public bool ChangeState(int detailId)
		{
			if (detailId <= 0)
				return false;

			var detail = GetById<InventaireDetail>(detailId);

			detail.Edited = !detail.Edited;

			detail.CalcValeur();

			return Update(detail);
		}

		/// <summary>
		/// Deletes the count first, and its lines only if that succeeds; if the count's delete
		/// fails, the lines are left in place.
		/// </summary>
		public bool Delete(int id)
		{
			if (DeleteById<Inventaire>(id))
			{
				var criteria = new List<System.Linq.Expressions.Expression<Func<InventaireDetail, bool>>>
				{
					d => d.Inventaire.Id == id
				};

				var itemsToDelete = Get(criteria, a => a.Inventaire).Select(a => a.Id);

				return DeleteBulk<InventaireDetail>(itemsToDelete);
			}

			return false;
		}
	}
}

/*
 * Computes and checks the running balance (Solde) of each Tiers. The two check methods project a
 * new balance from the stored Solde and the amounts of a pending piece or transaction. They
 * compare it to SoldeMax, whose sign and the tiers type decide whether it acts as a ceiling or a
 * floor. The recalculation methods reload each Tiers, let the private CalcTotaux(Tiers) rebuild
 * counts and totals from its Piece and Transact records and derive Solde from them, then save
 * through Update or UpdateBulk. Database work runs inside Task.Run while notifUserService shows a
 * loading indicator and reports missing tiers and failed updates as toasts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.Services.Data;

namespace Qualatra.Infrastructure.Services
{
    /// <summary>
    /// GetById, Get, Update, UpdateBulk and Checkpoint come from the DataService base, and
    /// notifUserService is used only for loading indicators and toasts.
    /// </summary>
    public class SituationService : DataService, ISituationService
    {
        private readonly INotifUserService notifUserService;

        public SituationService(IDatabaseManager databaseManager, INotifUserService notifUserService) :
            base(databaseManager)
        {
            this.notifUserService = notifUserService;
        }

        /// <summary>
        /// Checks whether recording a piece with net PieceNet and payment Versement would push the
        /// tiers past SoldeMax, returning a failed result with a message on a missing tiers or an
        /// exceeded limit, otherwise the results unchanged.
        /// </summary>
        public OperationResults CheckSoldeMax(ForSoldeInfos infos)
        {
            OperationResultsWithData results = new OperationResultsWithData();

            Tiers tiers = GetById<Tiers>(infos.TiersId);

            if (tiers is null || tiers.Id <= 0)
            {
                results.Success = false;
                results.AddMessage(Constants.DataCannotBeNull);
                return results;
            }

            // The direction flips with IsEntree, e.g. Solde 100, PieceNet 30, Versement 10 gives
            // 80 for an entry and 120 otherwise.
            decimal newSolde;
            if (infos.IsEntree)
                newSolde = tiers.Solde - infos.PieceNet + infos.Versement;
            else
                newSolde = tiers.Solde + infos.PieceNet - infos.Versement;
            
            // A SoldeMax within Epsilon of zero means no limit is set, so the check passes without
            // looking at the type.
            if (Math.Abs(tiers.SoldeMax) <= Constants.Epsilon)
                return results;

            bool error = false;

            // The type comes from infos rather than the stored tiers. For clients SoldeMax is a
            // ceiling and for suppliers a floor, while any other type treats a positive SoldeMax
            // as a ceiling and a negative one as a floor.
            if (infos.TypeTiers == Constants.TiersTypeEnum.Clis) {
                if (newSolde > tiers.SoldeMax)
                    error = true;
            } else if (infos.TypeTiers == Constants.TiersTypeEnum.Frns) {
                if (newSolde < tiers.SoldeMax)
                    error = true;
            } else {
                if (tiers.SoldeMax > 0) {
                    if (newSolde > tiers.SoldeMax) {
                        error = true;
                    }
                } else if (tiers.SoldeMax < 0) {
                    if (newSolde < tiers.SoldeMax) {
                        error = true;
                    }
                } else {
                    throw new Exception();
                }
            }

            if (error)
            {
                results.Success = false;
                results.AddMessage(Constants.SoldeMaxDepasse);
                return results;
            }

            return results;
        }

        /// <summary>
        /// Same limit rule as CheckSoldeMax, but for a transaction whose signed Montant is simply
        /// added to the stored balance.
        /// </summary>
        public OperationResults CheckTiersSoldeMax(ForSoldeTransactInfos infos)
        {
            OperationResults results = new OperationResults();
            int tiersId = infos.TiersId;
            // A tiers id of 0 means the transaction has no tiers, so there is nothing to check.
            if (tiersId == 0)
                return results;

            Tiers tiers = GetById<Tiers>(infos.TiersId);

            if (tiers is null || tiers.Id <= 0)
            {
                results.Success = false;
                results.AddMessage(Constants.DataCannotBeNull);
                return results;
            }

            if (Math.Abs(tiers.SoldeMax) <= Constants.Epsilon)
                return results;

            // E.g. Solde 400, Montant 150 and a client SoldeMax of 500 gives 550, which fails with
            // SoldeMaxDepasse.
            decimal newSolde = tiers.Solde + infos.Montant;

            bool error = false;

            // Unlike CheckSoldeMax, the type is read from the stored tiers and cast to compare
            // with the enum.
            if (tiers.Type == (int)Constants.TiersTypeEnum.Clis)
            {
                if (newSolde > tiers.SoldeMax)
                    error = true;
            }
            else if (tiers.Type == (int)Constants.TiersTypeEnum.Frns)
            {
                if (newSolde < tiers.SoldeMax)
                    error = true;
            }
            else
            {
                if (tiers.SoldeMax > 0)
                {
                    if (newSolde > tiers.SoldeMax)
                    {
                        error = true;
                    }
                }
                else if (tiers.SoldeMax < 0)
                {
                    if (newSolde < tiers.SoldeMax)
                    {
                        error = true;
                    }
                }
                else
                {
                    throw new Exception();
                }
            }

            if (error)
            {
                results.Success = false;
                results.AddMessage(Constants.SoldeMaxDepasse);
                return results;
            }

            return results;
        }

        /// <summary>
        /// Mise à jour du solde de chaque tiers
        /// </summary>
        /// <returns></returns>
        public async Task SituationCalcAll()
        {
            using var progress = notifUserService.DisplayLoading(Constants.Calculating);
            // Special tiers are left out of the full recalculation, so their Solde is never
            // touched here.
            List<Expression<Func<Tiers, bool>>> tiersExpressions = new List<Expression<Func<Tiers, bool>>>
            {
                x => !x.IsSpecial,
            };
            List<int> tiersIds = Get(tiersExpressions).Select(x => x.Id).ToList();
            // ConfigureAwait(true) resumes on the captured context, so Checkpoint and the success
            // toast run where the caller started.
            await UpdateSoldes(tiersIds).ConfigureAwait(continueOnCapturedContext: true);
            Checkpoint();
            notifUserService.DisplayToast(Constants.miSituationTitle, Constants.CalcSituSuccessfully, Constants.NotifType.NtSuccess);
        }

        /// <summary>
        /// Mise à jour du solde de listes de tiers
        /// </summary>
        /// <param name="lst"></param>
        /// <returns></returns>
        private async Task UpdateSoldes(List<int> lst)
        {
            // Recomputes the given tiers in batches so each UpdateBulk call saves at most count
            // rows.
            await Task.Run(() =>
            {
                var count = 31;
                // With 70 ids, i takes 0, 31 and 62, giving batches of 31, 31 and 8.
                for (int i = 0; i < lst.Count; i += count)
                {
                    var subLst = lst.Skip(i).Take(count);
                    var tiersLst = new List<Tiers>();
                    foreach (var id in subLst)
                    {
                        var res = GetById<Tiers>(id);
                        if (res is null)
                        {
                            notifUserService.DisplayToast(Constants.Appname, Constants.DataCannotBeNull, Constants.NotifType.NtProblem);
                            // Returning from the lambda ends the whole Task.Run, so later batches
                            // are skipped while earlier ones stay saved.
                            return;
                        }
                        CalcTotaux(res);
                        tiersLst.Add(res);
                    }
                    // A batch is written only if at least one tiers was loaded.
                    if (tiersLst.Any())
                        UpdateBulk(tiersLst);
                }
            }).ConfigureAwait(continueOnCapturedContext: true);
        }

        public async Task SituationCalc(int tiersId)
        {
            using var progress = notifUserService.DisplayLoading(Constants.Calculating);
            await CalcTotaux(tiersId).ConfigureAwait(continueOnCapturedContext: true);
        }

        /// <summary>
        /// An empty list returns before any loading indicator is shown, and each tiers is
        /// recalculated and saved one after another.
        /// </summary>
        public async Task SituationCalc(IList<int> tiersIds)
        {
            if (!tiersIds.Any())
                return;
            using var progress = notifUserService.DisplayLoading(Constants.Calculating);
            foreach (int tiersId in tiersIds)
            {
                await CalcTotaux(tiersId).ConfigureAwait(continueOnCapturedContext: true);
            }
        }

        /// <summary>
        /// Recomputes and saves a single tiers. Any exception thrown inside Task.Run surfaces at
        /// the await and is caught here, so the caller only sees toasts.
        /// </summary>
        public async Task CalcTotaux(int tiersId)
        {
            try
            {
                await Task.Run(() =>
                {
                    Tiers res = GetById<Tiers>(tiersId);
                    if (res is null)
                    {
                        notifUserService.DisplayToast(Constants.Appname, Constants.DataCannotBeNull, Constants.NotifType.NtProblem);
                        return;
                    }
                    CalcTotaux(res);
                    // A false result from Update is reported as a toast rather than raised.
                    if (!Update(res))
                    {
                        notifUserService.DisplayToast(Constants.Appname, Constants.PbUpdateSoldeTiers, Constants.NotifType.NtProblem);
                    }
                }).ConfigureAwait(continueOnCapturedContext: true);
            }
            catch (Exception exc)
            {
                notifUserService.DisplayToast(Constants.Appname, exc.Message, Constants.NotifType.NtProblem);
            }
        }

        /// <summary>
        /// Fills the counts and totals of the given tiers from its pieces and transactions and sets
        /// Solde from them. It does not save, so callers must Update or UpdateBulk afterwards.
        /// </summary>
        private void CalcTotaux(Tiers tiers)
        {
            int tiersId = tiers.Id;

            List<Expression<Func<Piece, bool>>> expressions = new List<Expression<Func<Piece, bool>>>
            {
                x => x.Tiers.Id == tiersId,
                x => x.Type.Id == (int)Constants.EnumPieceType.Livraison,
            };

            var selectors = new Expression<Func<Piece, object>>[]
            {
                x => x.Type,
                x => x.Tiers
            };

            var versSelectors = new Expression<Func<Piece, object>>[]
            {
                x => x.Type
            };

            // Count, net total and payment total each run their own Get with the same filters, so
            // every piece type costs three queries.
            tiers.CountLivraison = Get(expressions, selectors).Count();
            tiers.TotalLivraison = Get(expressions, selectors).Sum(a => a.Net);
            tiers.TotalVersLiv = Get(expressions, versSelectors).Sum(a => a.Versement);

            expressions = new List<Expression<Func<Piece, bool>>>
            {
                x => x.Tiers.Id == tiersId,
                x => x.Type.Id == (int)Constants.EnumPieceType.RetClient,
            };
            tiers.CountRetCli = Get(expressions, selectors).Count();
            tiers.TotalRetCli = Get(expressions, selectors).Sum(a => a.Net);
            tiers.TotalVersRetcli = Get(expressions, versSelectors).Sum(a => a.Versement);

            expressions = new List<Expression<Func<Piece, bool>>>
            {
                x => x.Tiers.Id == tiersId,
                x => x.Type.Id == (int)Constants.EnumPieceType.Reception,
            };
            tiers.CountReception = Get(expressions, selectors).Count();
            tiers.TotalReception = Get(expressions, selectors).Sum(a => a.Net);
            tiers.TotalVersReception = Get(expressions, versSelectors).Sum(a => a.Versement);

            expressions = new List<Expression<Func<Piece, bool>>>
            {
                x => x.Tiers.Id == tiersId,
                x => x.Type.Id == (int)Constants.EnumPieceType.RetFournisseur,
            };
            tiers.CountRetFournisseur = Get(expressions, selectors).Count();
            tiers.TotalRetFournisseur = Get(expressions, selectors).Sum(a => a.Net);
            tiers.TotalVersRetFrns = Get(expressions, versSelectors).Sum(a => a.Versement);

            expressions = new List<Expression<Func<Piece, bool>>>
            {
                x=>x.Tiers.Id == tiersId,
                x=>x.Type.Id==(int)Constants.EnumPieceType.BonEntree,
            };
            // Bon d'entrée and bon de sortie totals are stored but take no part in the Solde
            // formulas below.
            tiers.CountBe = Get(expressions, selectors).Count();
            tiers.TotalBe = Get(expressions, selectors).Sum(a => a.Net);

            expressions = new List<Expression<Func<Piece, bool>>>
            {
                x=>x.Tiers.Id == tiersId,
                x=>x.Type.Id==(int)Constants.EnumPieceType.BonSortie,
            };
            tiers.CountBs = Get(expressions, selectors).Count();
            tiers.TotalBs = Get(expressions, selectors).Sum(a => a.Net);

            var transacSelectors = new Expression<Func<Transact, object>>[]
            {
                x => x.Tiers
            };

            var transacExpressions = new List<Expression<Func<Transact, bool>>>
            {
                x=>x.Tiers.Id == tiersId,
                x=>x.Type == (int)Constants.TransactType.Enc,
            };
            // ToList materialises the transactions before summing their amounts in memory.
            tiers.TotalEnc = Get(transacExpressions, transacSelectors).ToList().Sum(a => a.Montant);

            transacExpressions = new List<Expression<Func<Transact, bool>>>
            {
                x=>x.Tiers.Id == tiersId,
                x=>x.Type == (int)Constants.TransactType.Dec,
            };

            tiers.TotalDec = Get(transacExpressions, transacSelectors).ToList().Sum(a => a.Montant);

            var tiersType = (Constants.TiersTypeEnum)tiers.Type;
            switch (tiersType)
            {
                // E.g. a supplier with SoldeInit 0, Reception 1000, RetFournisseur 100, Dec 500,
                // VersReception 200 and VersRetFrns 0 ends with 0 − 1000 + 100 + 500 + 200 = −200.
                case Constants.TiersTypeEnum.Frns:
                    tiers.Solde = tiers.SoldeInit - tiers.TotalReception + tiers.TotalRetFournisseur +
                     tiers.TotalDec + tiers.TotalVersReception - tiers.TotalVersRetFrns;
                    break;
                case Constants.TiersTypeEnum.Clis:
                    tiers.Solde = tiers.SoldeInit + tiers.TotalLivraison - tiers.TotalRetCli - tiers.TotalEnc 
                        - tiers.TotalVersLiv + tiers.TotalVersRetcli;
                    break;
                // A mixed tiers combines the supplier and client formulas over the same SoldeInit,
                // which is counted only once.
                case Constants.TiersTypeEnum.ClisFrns:
                    tiers.Solde = tiers.SoldeInit - tiers.TotalReception + tiers.TotalRetFournisseur +
                        tiers.TotalDec + tiers.TotalVersReception - tiers.TotalVersRetFrns + tiers.TotalLivraison - 
                        tiers.TotalRetCli - tiers.TotalEnc - tiers.TotalVersLiv + tiers.TotalVersRetcli;
                    break;
                // Any other type keeps its previous Solde, though its totals above are still
                // refreshed.
                default:
                    break;
            }
        }
    }
}

/*
 * Builds the document that the edit page works on from the navigation parameters. Depending on the
 * parameters, it clones a document, derives a delivery from another document, creates one by fast
 * entry or by batch, creates a charge document, or creates a blank one; LoadPiece loads an
 * existing one. Most paths build a Piece, wrap it with AsTrackable into CurrentEntity, apply the
 * stamp rate and its ceiling from AppSettings, and subscribe OnEntityPropertyChanged. Several
 * paths set SelectedIndex from Modes or take Modes.First(), so LoadModes must have filled Modes
 * first. Changes to ModePaiement or RistPourcent recompute totals, and changes to the names in
 * _totalsPropertyNames refresh the commands.
 */
using ChangeTracking;
using CSharpVitamins;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Qualatra.Core.Entities;
using Qualatra.Core.Events;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using Xamarin.Essentials;

namespace Qualatra.ViewModels {
    public partial class PieceEditPageViewModel : NavigationViewModel, IDestructible {

        #region private methodes
        /// <summary>
        /// Keys are tested in a fixed order and the first match wins, returning at once, so later
        /// keys are ignored. For example, parameters holding both CloneIdParam and TypePieceParam
        /// clone a document and never reach the blank-creation path.
        /// </summary>
        private void LoadParam(INavigationParameters parameters) {
            #region Traitements des paramètres venant de la vue
            // Cloning needs a customer: ClonerPiece calls SetTiers with _selectedTiers, so it is
            // loaded before the call, and a missing TiersIdParam throws ArgumentNullException.
            if (parameters.ContainsKey(Constants.CloneIdParam)) {
                if (parameters.ContainsKey(Constants.TiersIdParam))
                    _selectedTiers = _pieceDataService.GetById<Tiers>((int)parameters[Constants.TiersIdParam]);
                else
                    throw new ArgumentNullException(Constants.DataMustBeGtZero);

                ClonerPiece((int)parameters[Constants.CloneIdParam]);
                return;
            }

            if (parameters.ContainsKey(Constants.CreateFromPieceIdParam)) {
                CreateFromPiece((int)parameters[Constants.CreateFromPieceIdParam]);
                return;
            }

            if (parameters.ContainsKey(Constants.CreateFromOrdinaryCmdParam)) {
                CreateFromOrdinaryCmd((int)parameters[Constants.CreateFromOrdinaryCmdParam]);
                return;
            }


            // The fast-entry path casts TypePieceParam to int without checking the key, so callers
            // must send it with FastCreateDataParam. TypeChrgParam then picks the branch: without
            // it, a single document with a required customer is filled; with it, a batch charge
            // document is built.
            if (parameters.ContainsKey(Constants.FastCreateDataParam)) {

                _pieceTypeId = (int)parameters[Constants.TypePieceParam];

                if (!parameters.ContainsKey(Constants.TypeChrgParam)) {

                    if (parameters.ContainsKey(Constants.TiersIdParam))
                        _selectedTiers = _pieceDataService.GetById<Tiers>((int)parameters[Constants.TiersIdParam]);
                    else
                        throw new ArgumentNullException(Constants.DataMustBeGtZero);

                    FillPieceForCreateNew();
                    return;
                }

                CreateByBatch();
                return;
            }

            // The value of TypeChrgParam itself is used as the document type id.
            if (parameters.ContainsKey(Constants.TypeChrgParam)) {

                _pieceTypeId = (int)parameters[Constants.TypeChrgParam];

                if (!parameters.ContainsKey(Constants.TypeChrgParam))
                    throw new ArgumentNullException(Constants.DataMustBeGtZero);

                CreateChargeProd();
                return;
            }


            // A missing or non-positive type only shows a toast and returns, so CurrentEntity
            // keeps whatever it held before.
            if (!parameters.ContainsKey(Constants.TypePieceParam)) {
                _notifUserService.
                    DisplayToast(Constants.DataTitle, Constants.DataCannotBeNull, Constants.NotifType.NtProblem);
                return;
            }

            _pieceTypeId = (int)parameters[Constants.TypePieceParam];

            if (_pieceTypeId <= 0) {
                _notifUserService.DisplayToast(
                    Constants.DataTitle,
                    Constants.DataMustBeGtZero,
                    Constants.NotifType.NtProblem);
                return;
            }

            // The customer is optional here; SetTiers then receives whatever _selectedTiers already holds.
            if (parameters.ContainsKey(Constants.TiersIdParam))
                _selectedTiers = _pieceDataService.GetById<Tiers>((int)parameters[Constants.TiersIdParam]);

            // The document must exist before selected products are added, since they are added to
            // the current document.
            CreatePiece();

            // Each selected product is added with its QaQte as quantity; this loop has no
            // LineCountNotExceed check, unlike the fast-entry loops.
            foreach (var produit in _pieceDataService.Get((Produit p) => p.IsSelected))
                AddNewLineAndScan(CreatePieceDetailForProdId(produit.Id, produit.QaQte));
            #endregion
        }

        /// <summary>
        /// A non-positive _defaultModeId falls back to the first mode, so Modes must be filled first or First()
        /// throws. A mode id that is not in Modes gives SelectedIndex -1.
        /// </summary>
        private void CreatePiece() {
            Mode mode = _defaultModeId <= 0 ? Modes.First() : _pieceDataService.GetById<Mode>(_defaultModeId);
            if (mode != null && mode.Id > 0)
                SelectedIndex = Modes.IndexOf(Modes.FirstOrDefault(e => e.Id == mode.Id));

            // The new document takes today's date, the current seller, and the type found by
            // _pieceTypeId; its line list starts empty.
            var p = new Piece {
                Date = DateTime.Today,
                VendeurId = AppSettings.VendeurId,
                Type = _pieceDataService.GetById<PieceType>(_pieceTypeId),
                Details = new List<PieceDetail>(),
                ModePaiement = mode,
            };
            // Stamp settings are applied right after wrapping, before lines are added or totals
            // are computed.
            CurrentEntity = p.AsTrackable();
            CurrentEntity.SetTauxTimbre(AppSettings.TauxTimbre);
            CurrentEntity.SetMaxTauxTimbre(AppSettings.MaxValueTimbre);
            CurrentEntity.SetTiers(_selectedTiers);
            RaisePropertyChangedEvents();
        }

        /// <summary>
        /// Builds a charge document with no payment mode and no customer, marked IsChrgDechrg with
        /// PieceOrigKey 0, its sync and approval flags left at their defaults. It then adds the
        /// selected products and publishes AfterPieceFastCreatedEvent.
        /// </summary>
        private void CreateByBatch() {
            var p = new Piece {
                Date = DateTime.Today,
                VendeurId = AppSettings.VendeurId,
                Type = _pieceDataService.GetById<PieceType>(_pieceTypeId),
                IsChrgDechrg = true,
                PieceOrigKey = 0,
                IsSynchronized = default,
                IsApproved = default,
                Details = new List<PieceDetail>(),
            };
            CurrentEntity = p.AsTrackable();
            CurrentEntity.SetTauxTimbre(AppSettings.TauxTimbre);
            CurrentEntity.SetMaxTauxTimbre(AppSettings.MaxValueTimbre);
            RaisePropertyChangedEvents();

            // The loop stops once the line cap is reached (LineCountNotExceed); the event below is
            // still published.
            foreach (var produit in _pieceDataService.Get((Produit P) => P.IsSelected)) {
                if (!LineCountNotExceed())
                    break;

                PieceDetail det = CreatePieceDetailForProdId(produit.Id, produit.QaQte);

                AddNewLineAndScan(det);

            }
            // The event is published even when no product is selected or the cap stopped the loop.
            _eventAggregator.GetEvent<AfterPieceFastCreatedEvent>().Publish();
        }

        /// <summary>
        /// Same header as CreateByBatch, with the type taken from TypeChrgParam, but no lines are
        /// added and no event is published.
        /// </summary>
        private void CreateChargeProd() {
            var p = new Piece {
                Date = DateTime.Today,
                VendeurId = AppSettings.VendeurId,
                Type = _pieceDataService.GetById<PieceType>(_pieceTypeId),
                IsChrgDechrg = true,
                PieceOrigKey = 0,
                IsSynchronized = default,
                IsApproved = default,
                Details = new List<PieceDetail>(),
            };
            CurrentEntity = p.AsTrackable();
            CurrentEntity.SetTauxTimbre(AppSettings.TauxTimbre);
            CurrentEntity.SetMaxTauxTimbre(AppSettings.MaxValueTimbre);
            RaisePropertyChangedEvents();
        }

        public ObservableCollection<Mode> Modes {
            get => _modes;
            set => SetProperty(ref _modes, value);
        }

        /// <summary>
        /// The property names whose change must refresh the commands.
        /// </summary>
        private List<string> _ResetTotals => _totalsPropertyNames;

        /// <summary>
        /// A name not in the list is ignored, so ordinary edits do not re-evaluate the commands.
        /// </summary>
        private void InvalidateTotalsCommand(string PropertyName) {
            if (_ResetTotals.Contains(PropertyName))
                InvalidateCommands();
        }

        /// <summary>
        /// Copies the date, type, payment mode, lines, Timbre and Versement of the source. The
        /// seller is the current one, and the customer is _selectedTiers set by LoadParam, not the
        /// source's. A non-positive id or a missing source shows a toast and leaves CurrentEntity
        /// unchanged.
        /// </summary>
        private void ClonerPiece(int id) {
            if (id <= 0) {
                _notifUserService.DisplayToast(
                    Constants.DataTitle,
                    Constants.DataMustBeGtZero,
                    Constants.NotifType.NtProblem);
                return;
            }

            var p = _pieceDataService.GetPieceWithRelatedEntities(id);
            if (p == null) {
                _notifUserService.DisplayToast(
                    Constants.DataTitle,
                    Constants.DataCannotBeNull,
                    Constants.NotifType.NtProblem);
                return;
            }

            // Assumes the source has a payment mode; the mode is read again by id so the new
            // document holds the stored Mode.
            var mode = _pieceDataService.GetById<Mode>(p.ModePaiement.Id);
            // A mode not found in Modes gives IndexOf(null), which is -1.
            SelectedIndex = Modes.IndexOf(Modes.FirstOrDefault(e => e.Id == mode.Id));
            var piece = new Piece() {
                Date = p.Date,
                VendeurId = AppSettings.VendeurId,
                Type = p.Type,
                ModePaiement = mode,
                Details = new List<PieceDetail>(),
            };
            CurrentEntity = piece.AsTrackable();
            CurrentEntity.SetTauxTimbre(AppSettings.TauxTimbre);
            CurrentEntity.SetMaxTauxTimbre(AppSettings.MaxValueTimbre);
            CurrentEntity.SetTiers(_selectedTiers);
            p.Details.ForEach(e => CurrentEntity.Details.Add(e));
            CurrentEntity.Timbre = p.Timbre;
            CurrentEntity.Versement = p.Versement;
            // The handler is attached before CalcTotals, so the property changes that CalcTotals
            // raises reach OnEntityPropertyChanged.
            RaisePropertyChangedEvents();
            CurrentEntity.CalcTotals();
        }

        /// <summary>
        /// Unlike CreateFromPiece, a bad id or a missing source returns silently with no toast, and
        /// no CmdId is set.
        /// </summary>
        private void CreateFromOrdinaryCmd(int id) {
            if (id <= 0)
                return;
            var p = _pieceDataService.GetPieceWithRelatedEntities(id);
            if (p == null)
                return;
            var mode = _pieceDataService.GetById<Mode>(p.ModePaiement.Id);
            SelectedIndex = Modes.IndexOf(Modes.FirstOrDefault(e => e.Id == mode.Id));
            // The new document always gets type id 6 whatever the source type was; the customer
            // comes from the source, not from _selectedTiers.
            var piece = new Piece() {
                Date = p.Date,
                VendeurId = AppSettings.VendeurId,
                Type = _pieceDataService.GetById<PieceType>((int)Constants.EnumPieceType.Livraison),
                ModePaiement = mode,
                Details = new List<PieceDetail>(),
            };
            CurrentEntity = piece.AsTrackable();
            CurrentEntity.SetTauxTimbre(AppSettings.TauxTimbre);
            CurrentEntity.SetMaxTauxTimbre(AppSettings.MaxValueTimbre);

            // The source lines are added to the new document before SetTiers and CalcTotals.
            p.Details.
                ForEach(a => CurrentEntity.Details.Add(a));
            CurrentEntity.SetTiers(p.Tiers);
            RaisePropertyChangedEvents();
            CurrentEntity.CalcTotals();
        }

        /// <summary>
        /// Replaces the contents of Modes with AuxHelpers.Modes. The creation paths rely on it for
        /// SelectedIndex, and on CreatePiece and FillPieceForCreateNew for First().
        /// </summary>
        private void LoadModes() {
            Modes.Clear();
            Modes.AddAll(AuxHelpers.Modes);
        }

        /// <summary>
        /// Unlike CreatePiece, the default mode is looked up in AuxHelpers.Modes. For example,
        /// _defaultModeId 0 takes Modes.First(). An id of 3 takes the mode with id 3, or null if
        /// there is none; with null, SelectedIndex is left as it was and the document has no mode.
        /// </summary>
        private void FillPieceForCreateNew() {
            Mode mode = _defaultModeId <= 0 ? Modes.First() : AuxHelpers.Modes.FirstOrDefault(a => a.Id == _defaultModeId);
            if (mode != null && mode.Id > 0)
                SelectedIndex = Modes.IndexOf(Modes.FirstOrDefault(e => e.Id == mode.Id));

            CurrentEntity = new Piece() {
                Date = DateTime.Today,
                VendeurId = AppSettings.VendeurId,
                Type = _pieceDataService.GetById<PieceType>(_pieceTypeId),
                ModePaiement = mode,
                Details = new List<PieceDetail>(),
            }.AsTrackable();
            CurrentEntity.SetTauxTimbre(AppSettings.TauxTimbre);
            CurrentEntity.SetMaxTauxTimbre(AppSettings.MaxValueTimbre);
            CurrentEntity.SetTiers(_selectedTiers);
            RaisePropertyChangedEvents();

            // Same stop rule as in CreateByBatch: selected products are added only while the
            // line cap is not reached.
            foreach (var produit in _pieceDataService.Get((Produit P) => P.IsSelected)) {
                // The cap is checked before each product, so a document already at the limit gets
                // no more lines.
                if (!LineCountNotExceed())
                    break;

                PieceDetail det = CreatePieceDetailForProdId(produit.Id, produit.QaQte);

                AddNewLineAndScan(det);

            }
            // Lets listeners react once the fast-created document and its lines are in place.
            _eventAggregator.GetEvent<AfterPieceFastCreatedEvent>().Publish();
        }

        //Create from pieceId
        private void CreateFromPiece(int pieceId) {
            // A non-positive id or a missing source shows a toast and returns without touching
            // CurrentEntity.
            if (pieceId <= 0) {
                _notifUserService.DisplayToast(
                    Constants.DataTitle,
                    Constants.DataMustBeGtZero,
                    Constants.NotifType.NtProblem);
                return;
            }

            var p = _pieceDataService.GetPieceWithRelatedEntities(pieceId);
            if (p == null) {
                _notifUserService.DisplayToast(
                    Constants.DataTitle,
                    Constants.DataCannotBeNull,
                    Constants.NotifType.NtProblem);
                return;
            }

            // Assumes the source has a payment mode; a mode missing from Modes gives SelectedIndex
            // -1.
            var mode = _pieceDataService.GetById<Mode>(p.ModePaiement.Id);
            SelectedIndex = Modes.IndexOf(Modes.FirstOrDefault(e => e.Id == mode.Id));
            // CmdId keeps the source document's id on the new delivery; the customer and the lines
            // come from the source.
            var piece = new Piece() {
                Date = p.Date,
                VendeurId = AppSettings.VendeurId,
                Type = _pieceDataService.GetById<PieceType>((int)Constants.EnumPieceType.Livraison),
                ModePaiement = mode,
                Details = new List<PieceDetail>(),
                CmdId = pieceId
            };
            CurrentEntity = piece.AsTrackable();
            CurrentEntity.SetTauxTimbre(AppSettings.TauxTimbre);
            CurrentEntity.SetMaxTauxTimbre(AppSettings.MaxValueTimbre);

            p.Details.ForEach(a => CurrentEntity.Details.Add(a));
            CurrentEntity.SetTiers(p.Tiers);
            RaisePropertyChangedEvents();
            CurrentEntity.CalcTotals();
        }

        /// <summary>
        /// Edits an existing document instead of building a new one; the id is not checked, and a
        /// missing document only shows a toast.
        /// </summary>
        private void LoadPiece(int id) {
            var piece = _pieceDataService.GetPieceWithRelatedEntities(id);
            if (piece == null) {
                _notifUserService.DisplayToast(
                    Constants.DataTitle,
                    Constants.DataCannotBeNull,
                    Constants.NotifType.NtProblem);
                return;
            }

            // The seller is overwritten with the current one, even on an existing document.
            piece.VendeurId = AppSettings.VendeurId;

            // A charge document has no payment mode: the selector is reset to index 0 and the mode
            // is cleared.
            if (piece.IsChrgDechrg) {
                SelectedIndex = 0;
                piece.ModePaiement = null;
            }
            else {
                // Any other document must have a mode with a positive id, or loading throws.
                if (piece.ModePaiement == null || piece.ModePaiement.Id <= 0)
                    throw new Exception(Constants.DataCannotBeNull);

                var mode = _pieceDataService.GetById<Mode>(piece.ModePaiement.Id);
                // The index is searched by the stored mode id, and the mode object is then
                // replaced by the one read from the data service.
                SelectedIndex = Modes.IndexOf(Modes.FirstOrDefault(e => e.Id == piece.ModePaiement.Id));
                piece.ModePaiement = mode;
            }

            CurrentEntity = piece.AsTrackable();
            CurrentEntity.SetTauxTimbre(AppSettings.TauxTimbre);
            CurrentEntity.SetMaxTauxTimbre(AppSettings.MaxValueTimbre);
            RaisePropertyChangedEvents();
        }

        /// <summary>
        /// Called after each assignment of CurrentEntity, so the handler is attached to the entity
        /// just created or loaded.
        /// </summary>
        private void RaisePropertyChangedEvents() {
            CurrentEntity.PropertyChanged += OnEntityPropertyChanged;
        }

        private void OnEntityPropertyChanged(object sender, PropertyChangedEventArgs e) {
            // A change of payment mode or of the discount can change the totals, so they are
            // recomputed before the commands are refreshed.
            if (e.PropertyName == nameof(CurrentEntity.ModePaiement) || e.PropertyName == nameof(CurrentEntity.RistPourcent))
                CurrentEntity.CalcTotals();
            // Every property change, not only the two above, goes through the totals-name filter.
            InvalidateTotalsCommand(e.PropertyName);
        }
        #endregion
    }
}

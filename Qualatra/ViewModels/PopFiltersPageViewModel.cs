/*
 * Drives a filter page shared by several list pages. Initialize reads the one filter object passed
 * under a context key, fills only the option lists that context uses, turns on its filter flags
 * and restores the earlier selections and date range. Changes to selections and dates recompute
 * IsFiltersApplied, which is true once any selection has an Id above 0 or a date bound is enabled.
 * ApplyCommand builds a new filter object of the same type from the current state, has it build
 * its summary, and navigates back with it under the same key. Choosing a family reloads the
 * sub-family list from the data service.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Filters;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;

namespace Qualatra.ViewModels
{
    /// <summary>
    /// State lives in three layers: option collections, the Selected* item for each, and flags that
    /// mark which filters the current context offers. Only the Set method for the context that
    /// opened the page fills collections, so lists for other contexts stay empty and their
    /// selections stay null.
    /// </summary>
    public class PopFiltersPageViewModel : NavigationViewModel
    {
        /// <summary>
        /// Used only to load the sub-families of the chosen family; every other option list comes
        /// from AuxHelpers.
        /// </summary>
        private readonly IDataService _dataService;

        /// <summary>
        /// Each flag marks whether the matching filter is offered in the current context.
        /// InitFiltersFlags clears them at the start of Initialize, and the context's Set method
        /// turns on the ones it uses; IsFilterSousFamilleUsed is then driven by
        /// SelectedFamilleChanged.
        /// </summary>
        private bool _isFilterFamilleUsed;
        private bool _isFilterSousFamilleUsed;
        private bool _isFilterMarqueUsed;
        private bool _isFilterEmplacementUsed;
        private bool _isFilterStatutUsed;
        private bool _isFilterDisponibiliteUsed;
        private bool _isFilterSelectionUsed;
        private bool _isFilterPeriodeUsed;
        private bool _isFilterTypeTransactUsed;
        private bool _isFilterTypeTiersUsed;
        private bool _isFilterTypePieceUsed;
        private bool _isFilterTypeChargementUsed;
        private bool _isFilterCmdStatusUsed;
        private bool _isFilterRegionUsed;
        private bool _isFilterDetInvStateUsed;
        private bool _isFilterSoldeUsed;
        private bool _isFilterTiersEtatUsed;
        private bool _isFilterRevistUsed;
        /// <summary>
        /// In most lists an item with Id 0 is an "all" entry, and OnFilterChanged counts only Ids
        /// above 0 as active, so Id 0 and null both mean no restriction.
        /// </summary>
        private Famille _selectedFamille;
        private SousFamille _selectedSousFamille;
        private Marque _selectedMarque;
        private Statut _selectedStatut;
        private Emplacement _selectedEmplacement;
        private Region _selectedRegion;
        private Solde _selectedSolde;
        private TiersEtat _selectedTiersEtat;
        private CmdStatus _selectedCmdStatus;
        private TypeChargement _selectedTypeCharg;
        private PieceType _selectedTypePiece;
        private TypeTiers _selectedTypeTiers;
        private DetInvState _selectedDetInvState;
        private TypeTrans _selectedTypeTrans;
        private Disponibilite _selectedDispo;
        private Selection _selectedSelection;
        private ReVisite _selectedRevisit;
        private bool _isStartDateUsed;
        private bool _isEndDateUsed;
        private ReVisite _reVisite;
        /// <summary>
        /// Derived value, recomputed by OnFilterChanged and copied into every filter object sent
        /// back by the Configure methods.
        /// </summary>
        private bool _isFiltersApplied;
        private DelegateCommand _clearAllSelectionCommand;
        private DelegateCommand _applyCommand;

        /// <summary>
        /// Option lists are filled from AuxHelpers, except SousFamilles, which is rebuilt from the
        /// data service each time the family changes.
        /// </summary>
        public ObservableRangeCollection<Famille> Familles { get; } = new();
        public ObservableRangeCollection<SousFamille> SousFamilles { get; } = new();
        public ObservableRangeCollection<Marque> Marques { get; } = new();
        public ObservableRangeCollection<Statut> Statuts { get; } = new();
        public ObservableRangeCollection<Emplacement> Emplacements { get; } = new();
        public ObservableRangeCollection<Region> Regions { get; } = new();
        public ObservableRangeCollection<PieceType> PieceTypes { get; } = new();
        public ObservableRangeCollection<Disponibilite> Dispos { get; } = new();
        public ObservableRangeCollection<TypeTrans> TypesTrans { get; } = new();
        public ObservableRangeCollection<TypeTiers> TypesTiers { get; } = new();
        public ObservableRangeCollection<TypeChargement> TypesChargements { get; } = new();
        public ObservableRangeCollection<CmdStatus> CmdStatuts { get; } = new();
        public ObservableRangeCollection<Solde> Soldes { get; } = new();
        public ObservableRangeCollection<TiersEtat> TiersEtats { get; } = new();
        public ObservableRangeCollection<DetInvState> DetInvStates { get; } = new();
        public ObservableRangeCollection<Selection> Selections { get; } = new();
        public ObservableRangeCollection<ReVisite> ReVisites { get; } = new();

        public bool IsFilterFamilleUsed
        {
            get => _isFilterFamilleUsed;
            set => SetProperty(ref _isFilterFamilleUsed, value);
        }

        public bool IsFilterSousFamilleUsed
        {
            get => _isFilterSousFamilleUsed;
            set => SetProperty(ref _isFilterSousFamilleUsed, value);
        }
        public bool IsFilterMarqueUsed
        {
            get => _isFilterMarqueUsed;
            set => SetProperty(ref _isFilterMarqueUsed, value);
        }
        public bool IsFilterEmplacementUsed
        {
            get => _isFilterEmplacementUsed;
            set => SetProperty(ref _isFilterEmplacementUsed, value);
        }
        public bool IsFilterStatutUsed
        {
            get => _isFilterStatutUsed;
            set => SetProperty(ref _isFilterStatutUsed, value);
        }
        public bool IsFilterDisponibiliteUsed
        {
            get => _isFilterDisponibiliteUsed;
            set => SetProperty(ref _isFilterDisponibiliteUsed, value);
        }
        public bool IsFilterSelectionUsed
        {
            get => _isFilterSelectionUsed;
            set => SetProperty(ref _isFilterSelectionUsed, value);
        }
        public bool IsFilterPeriodeUsed
        {
            get => _isFilterPeriodeUsed;
            set => SetProperty(ref _isFilterPeriodeUsed, value);
        }
        public bool IsFilterTypeTransactUsed
        {
            get => _isFilterTypeTransactUsed;
            set => SetProperty(ref _isFilterTypeTransactUsed, value);
        }
        public bool IsFilterTypeTiersUsed
        {
            get => _isFilterTypeTiersUsed;
            set => SetProperty(ref _isFilterTypeTiersUsed, value);
        }
        public bool IsFilterTypePieceUsed
        {
            get => _isFilterTypePieceUsed;
            set => SetProperty(ref _isFilterTypePieceUsed, value);
        }
        public bool IsFilterTypeChargementUsed
        {
            get => _isFilterTypeChargementUsed;
            set => SetProperty(ref _isFilterTypeChargementUsed, value);
        }
        public bool IsFilterCmdStatusUsed
        {
            get => _isFilterCmdStatusUsed;
            set => SetProperty(ref _isFilterCmdStatusUsed, value);
        }
        public bool IsFilterRegionUsed
        {
            get => _isFilterRegionUsed;
            set => SetProperty(ref _isFilterRegionUsed, value);
        }
        public bool IsFilterDetInvStateUsed
        {
            get => _isFilterDetInvStateUsed;
            set => SetProperty(ref _isFilterDetInvStateUsed, value);
        }
        public bool IsFilterSoldeUsed
        {
            get => _isFilterSoldeUsed;
            set => SetProperty(ref _isFilterSoldeUsed, value);
        }
        public bool IsFilterTiersEtatUsed
        {
            get => _isFilterTiersEtatUsed;
            set => SetProperty(ref _isFilterTiersEtatUsed, value);
        }
        public bool IsFilterRevistUsed
        {
            get => _isFilterRevistUsed;
            set => SetProperty(ref _isFilterRevistUsed, value);
        }
        /// <summary>
        /// The setter runs SelectedFamilleChanged after every assignment, even when SetProperty
        /// sees the same value and raises no change, so assigning the current family again still
        /// reloads SousFamilles.
        /// </summary>
        public Famille SelectedFamille
        {
            get => _selectedFamille;
            set
            {
                SetProperty(ref _selectedFamille, value);
                SelectedFamilleChanged();
            }
        }

        /// <summary>
        /// Keeps SousFamilles in step with the chosen family. A real family (Id not 0) gets its
        /// children from the data service, sorted by label, with an "all" entry put in front. Null
        /// or the Id 0 family empties the list, drops the sub-family selection and hides that
        /// filter.
        /// </summary>
        private void SelectedFamilleChanged()
        {
            switch (SelectedFamille)
            {
                case { Id: not 0 }:
                    {
                        // The list is cleared before loading so that children of an earlier family
                        // never mix with those of the new one.
                        SousFamilles.Clear();
                        // Children are matched on ParentId equal to the selected family's Id, then
                        // added one at a time through AddSousFamille in label order.
                        _dataService.Get<SousFamille>(x => x.ParentId == SelectedFamille.Id, false)
                            .OrderBy(x => x.Label)
                            .ForEach(AddSousFamille);
                        // The "all" entry goes in at index 0 after sorting, so it stays first
                        // whatever the labels are, and its Id 0 is the one the Set methods and
                        // ResetAllFilters look up.
                        SousFamilles.Insert(0,
                            new SousFamille()
                            {
                                Id = 0,
                                Code = string.Empty,
                                Label = "---Toutes Sous-Familles---"
                            });
                        break;
                    }
                // Both cases leave SousFamilles empty, so any later lookup for an Id 0 sub-family
                // returns null rather than the "all" entry.
                case null:
                case { Id: 0 }:
                    {
                        SousFamilles.Clear();
                        SelectedSousFamille = null;
                        IsFilterSousFamilleUsed = false;
                        // The early return skips the count check below, which would give false
                        // anyway for an empty list.
                        return;
                    }
            }
            // The "all" entry always makes the count at least 1, so the filter is shown only when
            // at least one real child exists. For example, a family with 3 sub-families gives a
            // count of 4, which sets the flag to true, while a family with none gives 1, which
            // sets it to false.
            IsFilterSousFamilleUsed = SousFamilles.Count > 1;
        }

        public SousFamille SelectedSousFamille
        {
            get => _selectedSousFamille;
            set => SetProperty(ref _selectedSousFamille, value);
        }
        public Marque SelectedMarque
        {
            get => _selectedMarque;
            set => SetProperty(ref _selectedMarque, value);
        }
        public Statut SelectedStatut
        {
            get => _selectedStatut;
            set => SetProperty(ref _selectedStatut, value);
        }
        public Emplacement SelectedEmplacement
        {
            get => _selectedEmplacement;
            set => SetProperty(ref _selectedEmplacement, value);
        }
        public Region SelectedRegion
        {
            get => _selectedRegion;
            set => SetProperty(ref _selectedRegion, value);
        }
        public Solde SelectedSolde
        {
            get => _selectedSolde;
            set => SetProperty(ref _selectedSolde, value);
        }
        public TiersEtat SelectedTiersEtat
        {
            get => _selectedTiersEtat;
            set => SetProperty(ref _selectedTiersEtat, value);
        }
        public CmdStatus SelectedCmdStatus
        {
            get => _selectedCmdStatus;
            set => SetProperty(ref _selectedCmdStatus, value);
        }
        public TypeChargement SelectedTypeCharg
        {
            get => _selectedTypeCharg;
            set => SetProperty(ref _selectedTypeCharg, value);
        }
        public PieceType SelectedTypePiece
        {
            get => _selectedTypePiece;
            set => SetProperty(ref _selectedTypePiece, value);
        }
        public TypeTiers SelectedTypeTiers
        {
            get => _selectedTypeTiers;
            set => SetProperty(ref _selectedTypeTiers, value);
        }
        public DetInvState SelectedDetInvState
        {
            get => _selectedDetInvState;
            set => SetProperty(ref _selectedDetInvState, value);
        }
        public TypeTrans SelectedTypeTrans
        {
            get => _selectedTypeTrans;
            set => SetProperty(ref _selectedTypeTrans, value);
        }
        public Disponibilite SelectedDispo
        {
            get => _selectedDispo;
            set => SetProperty(ref _selectedDispo, value);
        }
        public Selection SelectedSelection
        {
            get => _selectedSelection;
            set => SetProperty(ref _selectedSelection, value);
        }
        public ReVisite SelectedRevisit
        {
            get => _selectedRevisit;
            set => SetProperty(ref _selectedRevisit, value);
        }

        public bool IsStartDateUsed
        {
            get => _isStartDateUsed;
            set => SetProperty(ref _isStartDateUsed, value);
        }

        public bool IsEndDateUsed
        {
            get => _isEndDateUsed;
            set => SetProperty(ref _isEndDateUsed, value);
        }

        /// <summary>
        /// Starts at today's date from the field initializer and keeps that value unless the
        /// incoming filter enables a start date; the same holds for EndDateTime.
        /// </summary>
        public DateTime StartDateTime
        {
            get => _startDateTime;
            set => SetProperty(ref _startDateTime, value);
        }

        public DateTime EndDateTime
        {
            get => _endDateTime;
            set => SetProperty(ref _endDateTime, value);
        }

        public ReVisite ReVisite
        {
            get => _reVisite;
            set => SetProperty(ref _reVisite, value);
        }

        private DateTime _startDateTime = DateTime.Today;
        private DateTime _endDateTime = DateTime.Today;
        /// <summary>
        /// Each key is the string form of a FilterContext value. The same string serves both to
        /// find the incoming filter in the navigation parameters and as the key of the result
        /// passed back, which lets the caller find its filter under its own key.
        /// </summary>
        private readonly string _fusFilters = $"{Constants.FilterContext.Produits}";
        private readonly string _fcfFilters = $"{Constants.FilterContext.Pieces}";
        private readonly string _ftaFilters = $"{Constants.FilterContext.Trans}";
        private readonly string _fqaFilters = $"{Constants.FilterContext.QuickAdd}";
        private readonly string _fccFilters = $"{Constants.FilterContext.Cmds}";
        private readonly string _fvdFilters = $"{Constants.FilterContext.Visites}";
        private readonly string _fteFilters = $"{Constants.FilterContext.Tiers}";
        private readonly string _fblFilters = $"{Constants.FilterContext.Chargs}";
        private readonly string _fdiFilters = $"{Constants.FilterContext.DetInv}";
        /// <summary>
        /// Holds the key matched in Initialize. OnApply compares it against the keys above to pick
        /// the Configure method. It stays null when no key matched, and then Apply does nothing.
        /// </summary>
        private string _selectedFilter;

        /// <summary>
        /// Takes the data service from the dependency aggregate and passes the navigation service
        /// and app settings on to the base class.
        /// </summary>
        public PopFiltersPageViewModel(IDependencyAg dependencyAg) : base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
            _dataService = dependencyAg.DataService;
        }

        /// <summary>
        /// Runs when the page is reached with navigation parameters. Keys are checked in a fixed
        /// order and only the first match is used. The value under a matched key must be the
        /// matching filter type and not null, since each Set method reads its members directly.
        /// </summary>
        protected override void Initialize(INavigationParameters parameters)
        {
            // Flags are cleared first so that only the filters the matched context turns on below
            // stay set.
            InitFiltersFlags();
            if (parameters.ContainsKey(_fusFilters))
            {
                //  P A G E  P R O D U I T s
                _selectedFilter = _fusFilters;
                SetProduitFilter(parameters[_fusFilters] as ProduitFilters);
            }
            else if (parameters.ContainsKey(_fqaFilters))
            {
                // P A G E  Q U I C K - A D D
                _selectedFilter = _fqaFilters;
                SetQuickAddFilter(parameters[_fqaFilters] as QuickAddFilters);
            }
            else if (parameters.ContainsKey(_ftaFilters))
            {
                //  P A G E  T R A N S A C T
                _selectedFilter = _ftaFilters;
                SetTransactFilter(parameters[_ftaFilters] as TransactFilters);
            }
            else if (parameters.ContainsKey(_fcfFilters))
            {
                //  P A G E  C A L C U L   D E   D E T A I L s
                _selectedFilter = _fcfFilters;
                SetPiecesFilter(parameters[_fcfFilters] as PiecesFilters);
            }
            else if (parameters.ContainsKey(_fccFilters))
            {
                //  P A G E  C O M M A N D E s
                _selectedFilter = _fccFilters;
                SetCmdsFilter(parameters[_fccFilters] as CmdsFilters);
            }
            else if (parameters.ContainsKey(_fblFilters))
            {
                //  P A G E  B O N  C M D
                _selectedFilter = _fblFilters;
                SetBonCmdFilter(parameters[_fblFilters] as ChargFilters);
            }
            else if (parameters.ContainsKey(_fvdFilters))
            {
                //  P A G E  V I S I T e s
                _selectedFilter = _fvdFilters;
                SetVisitesFilter(parameters[_fvdFilters] as VisitesFilters);
            }
            else if (parameters.ContainsKey(_fteFilters))
            {
                //  P A G E  T I E R s
                _selectedFilter = _fteFilters;
                SetTiersFilter(parameters[_fteFilters] as TiersFilters);
            }
            else if (parameters.ContainsKey(_fdiFilters))
            {
                //  P A G E  I n v e n t a i r e
                _selectedFilter = _fdiFilters;
                SetDetInvFilter(parameters[_fdiFilters] as DetInvFilters);
            }

            // The handler is attached only after the Set method has finished, so the many property
            // assignments made during setup do not each recompute IsFiltersApplied.
            PropertyChanged += OnPropertyChanged;
            // One explicit recompute gives IsFiltersApplied its starting value from the restored
            // selections and dates.
            OnFilterChanged();
        }

        /// <summary>
        /// Sets up the loading context: a loading-type list with a "Tous" entry at Id 0 plus the
        /// period filter. The previous type is found again by Id among the freshly built items, so
        /// the selection is an item from this list and not the incoming object.
        /// </summary>
        private void SetBonCmdFilter(ChargFilters chargFilters)
        {
            IsFilterTypeChargementUsed = true;
            IsFilterPeriodeUsed = true;
            TypesChargements.AddRange(AuxHelpers.TypesChargements);
            TypesChargements.Insert(0, new TypeChargement()
            {
                Id = 0,
                Label = "Tous"
            });
            // SingleOrDefault returns null when no item has the Id and throws if two items share
            // it, so each list must hold at most one item per Id, including the inserted Id 0
            // entry.
            SelectedTypeCharg = chargFilters.TypeChargement is not null
                ? TypesChargements.SingleOrDefault(f => f.Id == chargFilters.TypeChargement.Id)
                : TypesChargements.SingleOrDefault(f => f.Id == 0);
            // A date bound counts only when both the period and that bound are enabled. For
            // example, a period with only the end date enabled sets IsStartDateUsed false and
            // IsEndDateUsed true, copies EndDate, and leaves StartDateTime at today.
            if (chargFilters.IsPeriodEnabled)
            {
                if (chargFilters.IsStartDateEnabled)
                {
                    IsStartDateUsed = true;
                    StartDateTime = chargFilters.StartDate;
                }
                else
                {
                    IsStartDateUsed = false;
                }

                if (chargFilters.IsEndDateEnabled)
                {
                    IsEndDateUsed = true;
                    EndDateTime = chargFilters.EndDate;
                }
                else
                {
                    IsEndDateUsed = false;
                }
            }
            else
            {
                IsStartDateUsed = false;
                IsEndDateUsed = false;
            }
        }

        /// <summary>
        /// Sets up the visits context: third-party type plus period. The flags are set at the end
        /// here rather than first, which makes no difference because the change handler is not yet
        /// attached.
        /// </summary>
        private void SetVisitesFilter(VisitesFilters visitesFilters)
        {
            TypesTiers.AddRange(AuxHelpers.TypesTiers);
            TypesTiers.Insert(0, new TypeTiers()
            {
                Id = 0,
                Label = "Tous"
            });
            // Same Id lookup as the other contexts: a missing incoming type selects the "Tous"
            // entry.
            SelectedTypeTiers = visitesFilters.TypeTiers is not null
                ? TypesTiers.SingleOrDefault(f => f.Id == visitesFilters.TypeTiers.Id)
                : TypesTiers.SingleOrDefault(f => f.Id == 0);
            if (visitesFilters.IsPeriodEnabled)
            {
                if (visitesFilters.IsStartDateEnabled)
                {
                    IsStartDateUsed = true;
                    StartDateTime = visitesFilters.StartDate;
                }
                else
                {
                    IsStartDateUsed = false;
                }

                if (visitesFilters.IsEndDateEnabled)
                {
                    IsEndDateUsed = true;
                    EndDateTime = visitesFilters.EndDate;
                }
                else
                {
                    IsEndDateUsed = false;
                }
            }
            else
            {
                IsStartDateUsed = false;
                IsEndDateUsed = false;
            }

            IsFilterTypeTiersUsed = true;
            IsFilterPeriodeUsed = true;
        }

        /// <summary>
        /// Sets up the third-party context with type, region, balance, state and revisit filters.
        /// Each list is filled before its selection is looked up, because the lookup searches only
        /// what the list already holds.
        /// </summary>
        private void SetTiersFilter(TiersFilters tiersFilters)
        {
            TypesTiers.AddRange(AuxHelpers.TypesTiers);
            TypesTiers.Insert(0, new TypeTiers()
            {
                Id = 0,
                Label = "Tous"
            });
            Regions.AddRange(AuxHelpers.Regions);
            Regions.Insert(0, new Region()
            {
                Id = 0,
                Label = "Toutes Régions"
            });
            // Soldes gets no inserted entry, so the Id 0 lookup below finds an item only if
            // AuxHelpers.Soldes supplies one.
            Soldes.AddRange(AuxHelpers.Soldes);
            TiersEtats.AddRange(AuxHelpers.TiersEtats);
            TiersEtats.Insert(0,
                new TiersEtat()
                {
                    Id = 0,
                    Label = "Tous"
                });
            IsFilterRevistUsed = true;
            SelectedRegion = tiersFilters.Region is not null
                ? Regions.SingleOrDefault(f => f.Id == tiersFilters.Region.Id)
                : Regions.SingleOrDefault(f => f.Id == 0);
            IsFilterTiersEtatUsed = true;
            SelectedSolde = tiersFilters.Solde is not null
                ? Soldes.SingleOrDefault(f => f.Id == tiersFilters.Solde.Id)
                : Soldes.SingleOrDefault(f => f.Id == 0);
            IsFilterSoldeUsed = true;
            SelectedTiersEtat = tiersFilters.TiersEtat is not null
                ? TiersEtats.SingleOrDefault(f => f.Id == tiersFilters.TiersEtat.Id)
                : TiersEtats.SingleOrDefault(f => f.Id == 0);
            IsFilterRegionUsed = true;
            SelectedTypeTiers = tiersFilters.TypeTiers is not null
                ? TypesTiers.SingleOrDefault(f => f.Id == tiersFilters.TypeTiers.Id)
                : TypesTiers.SingleOrDefault(f => f.Id == 0);
            IsFilterTypeTiersUsed = true;
            // ReVisites is likewise used as AuxHelpers gives it, without an added "all" entry.
            ReVisites.AddRange(AuxHelpers.ReVisites);
            SelectedRevisit = tiersFilters.ReVisite is not null
                ? ReVisites.SingleOrDefault(f => f.Id == tiersFilters.ReVisite.Id)
                : ReVisites.SingleOrDefault(f => f.Id == 0);
        }

        /// <summary>
        /// Sets up the inventory-detail context: family, sub-family, brand, status, location and
        /// detail state.
        /// </summary>
        private void SetDetInvFilter(DetInvFilters detInvFilters)
        {
            Familles.AddRange(AuxHelpers.Familles);
            Familles.Insert(0, new Famille()
            {
                Id = 0,
                Label = "Toutes"
            });
            // Assigning the family runs SelectedFamilleChanged through the setter, which fills
            // SousFamilles for that family.
            SelectedFamille = detInvFilters.Famille is not null
                ? Familles.SingleOrDefault(f => f.Id == detInvFilters.Famille.Id)
                : Familles.SingleOrDefault(f => f.Id == 0);
            // SousFamilles must hold the chosen family's children before the sub-family lookup
            // that follows, since that lookup searches only SousFamilles.
            SelectedFamilleChanged();
            // With the Id 0 family chosen, SousFamilles is empty here, so the sub-family selection
            // ends up null whatever the incoming filter held.
            SelectedSousFamille = detInvFilters.SousFamille is not null
                ? SousFamilles.SingleOrDefault(f => f.Id == detInvFilters.SousFamille.Id)
                : SousFamilles.SingleOrDefault(f => f.Id == 0);
            Marques.AddRange(AuxHelpers.Marques);
            Marques.Insert(0, new Marque()
            {
                Id = 0,
                Label = "Toutes"
            });
            IsFilterMarqueUsed = true;
            SelectedMarque = detInvFilters.Marque is not null
                ? Marques.SingleOrDefault(f => f.Id == detInvFilters.Marque.Id)
                : Marques.SingleOrDefault(f => f.Id == 0);
            Statuts.AddRange(AuxHelpers.Statuts);
            Statuts.Insert(0, new Statut()
            {
                Id = 0,
                Label = "Tous"
            });
            IsFilterStatutUsed = true;
            SelectedStatut = detInvFilters.Statut is not null
                ? Statuts.SingleOrDefault(f => f.Id == detInvFilters.Statut.Id)
                : Statuts.SingleOrDefault(f => f.Id == 0);
            Emplacements.AddRange(AuxHelpers.Emplacements);
            IsFilterEmplacementUsed = true;
            Emplacements.Insert(0, new Emplacement()
            {
                Id = 0,
                Label = "Tous"
            });
            IsFilterFamilleUsed = true;
            SelectedEmplacement = detInvFilters.Emplacement is not null
                ? Emplacements.SingleOrDefault(f => f.Id == detInvFilters.Emplacement.Id)
                : Emplacements.SingleOrDefault(f => f.Id == 0);
            // DetInvStates gets no inserted entry, so a null incoming state resolves through an Id
            // 0 item only if AuxHelpers provides one.
            DetInvStates.AddRange(AuxHelpers.DetInvStates);
            IsFilterDetInvStateUsed = true;
            SelectedDetInvState = detInvFilters.DetInvState is not null
                ? DetInvStates.SingleOrDefault(f => f.Id == detInvFilters.DetInvState.Id)
                : DetInvStates.SingleOrDefault(f => f.Id == 0);
        }

        /// <summary>
        /// Listens to this view model's own PropertyChanged and recomputes IsFiltersApplied
        /// whenever a selection, a date or a date flag changes. Other properties, including
        /// IsFiltersApplied itself, fall through without action, so the recompute cannot loop back
        /// into this handler.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            switch (propertyChangedEventArgs.PropertyName)
            {
                case (nameof(SelectedRevisit)):
                case (nameof(SelectedDetInvState)):
                case (nameof(SelectedTiersEtat)):
                case (nameof(SelectedSolde)):
                case (nameof(SelectedRegion)):
                case (nameof(SelectedCmdStatus)):
                case (nameof(SelectedTypeCharg)):
                case (nameof(SelectedTypePiece)):
                case (nameof(SelectedTypeTiers)):
                case (nameof(SelectedTypeTrans)):
                case (nameof(SelectedSelection)):
                case (nameof(SelectedStatut)):
                case (nameof(SelectedDispo)):
                case (nameof(SelectedEmplacement)):
                case (nameof(SelectedMarque)):
                case (nameof(SelectedSousFamille)):
                case (nameof(SelectedFamille)):
                case (nameof(IsStartDateUsed)):
                case (nameof(IsEndDateUsed)):
                case (nameof(StartDateTime)):
                case (nameof(EndDateTime)):
                // This flag is not part of the IsFiltersApplied expression, but a change to it
                // still triggers a recompute.
                case (nameof(IsFilterPeriodeUsed)):
                {
                    OnFilterChanged();
                    break;
                }
            }
        }

        /// <summary>
        /// Sets up the transactions context: transaction type plus period, with the same rule that
        /// each date bound needs both the period and its own flag enabled.
        /// </summary>
        private void SetTransactFilter(TransactFilters transactFilters)
        {
            IsFilterTypeTransactUsed = true;
            IsFilterPeriodeUsed = true;
            TypesTrans.AddRange(AuxHelpers.TypesTrans);
            TypesTrans.Insert(0, new TypeTrans()
            {
                Id = 0,
                Label = "Tous"
            });
            SelectedTypeTrans = transactFilters.TypesTrans is not null
                ? TypesTrans.SingleOrDefault(f => f.Id == transactFilters.TypesTrans.Id)
                : TypesTrans.SingleOrDefault(f => f.Id == 0);
            if (transactFilters.IsPeriodEnabled)
            {
                if (transactFilters.IsStartDateEnabled)
                {
                    IsStartDateUsed = true;
                    StartDateTime = transactFilters.StartDate;
                }
                else
                {
                    IsStartDateUsed = false;
                }

                if (transactFilters.IsEndDateEnabled)
                {
                    IsEndDateUsed = true;
                    EndDateTime = transactFilters.EndDate;
                }
                else
                {
                    IsEndDateUsed = false;
                }
            }
            else
            {
                IsStartDateUsed = false;
                IsEndDateUsed = false;
            }
        }

        /// <summary>
        /// Sets up the document context: document type, revisit and period. The "all" document type
        /// fills Abr as well as Label.
        /// </summary>
        private void SetPiecesFilter(PiecesFilters piecesFilters)
        {
            IsFilterTypePieceUsed = true;
            IsFilterPeriodeUsed = true;
            IsFilterRevistUsed = true;
            PieceTypes.AddRange(AuxHelpers.PieceTypes);
            PieceTypes.Insert(0, new PieceType() { Id = 0, Abr = "Tous", Label = "Tous" });
            SelectedTypePiece = piecesFilters.PieceType is not null
                ? PieceTypes.SingleOrDefault(f => f.Id == piecesFilters.PieceType.Id)
                : PieceTypes.SingleOrDefault(f => f.Id == 0);
            ReVisites.AddRange(AuxHelpers.ReVisites);
            SelectedRevisit = piecesFilters.ReVisite is not null
                ? ReVisites.SingleOrDefault(f => f.Id == piecesFilters.ReVisite.Id)
                : ReVisites.SingleOrDefault(f => f.Id == 0);
            if (piecesFilters.IsPeriodEnabled)
            {
                if (piecesFilters.IsStartDateEnabled)
                {
                    IsStartDateUsed = true;
                    StartDateTime = piecesFilters.StartDate;
                }
                else
                {
                    IsStartDateUsed = false;
                }

                if (piecesFilters.IsEndDateEnabled)
                {
                    IsEndDateUsed = true;
                    EndDateTime = piecesFilters.EndDate;
                }
                else
                {
                    IsEndDateUsed = false;
                }
            }
            else
            {
                IsStartDateUsed = false;
                IsEndDateUsed = false;
            }
        }

        /// <summary>
        /// Sets up the orders context: order status plus period.
        /// </summary>
        private void SetCmdsFilter(CmdsFilters cmdsFilters)
        {
            IsFilterCmdStatusUsed = true;
            IsFilterPeriodeUsed = true;
            // CmdStatuts is used as AuxHelpers supplies it, with no inserted entry, so the Id 0
            // lookup relies on that source to hold one.
            CmdStatuts.AddRange(AuxHelpers.CmdStatuts);
            
            SelectedCmdStatus = cmdsFilters.CmdStatus is not null
                ? CmdStatuts.SingleOrDefault(f => f.Id == cmdsFilters.CmdStatus.Id)
                : CmdStatuts.SingleOrDefault(f => f.Id == 0);

            if (cmdsFilters.IsPeriodEnabled)
            {
                if (cmdsFilters.IsStartDateEnabled)
                {
                    IsStartDateUsed = true;
                    StartDateTime = cmdsFilters.StartDate;
                }
                else
                {
                    IsStartDateUsed = false;
                }

                if (cmdsFilters.IsEndDateEnabled)
                {
                    IsEndDateUsed = true;
                    EndDateTime = cmdsFilters.EndDate;
                }
                else
                {
                    IsEndDateUsed = false;
                }
            }
            else
            {
                IsStartDateUsed = false;
                IsEndDateUsed = false;
            }
        }

        /// <summary>
        /// Sets up the products context: family, sub-family, availability, brand, status and
        /// location, each list built and then matched by Id against the incoming ProduitFilters.
        /// </summary>
        private void SetProduitFilter(ProduitFilters produitFilters)
        {
            IsFilterFamilleUsed = true;
            Familles.AddRange(AuxHelpers.Familles);
            Familles.Insert(0, new Famille()
            {
                Id = 0,
                Label = "Tous"
            });
            SelectedFamille = produitFilters.Famille is not null
                ? Familles.SingleOrDefault(f => f.Id == produitFilters.Famille.Id)
                : Familles.SingleOrDefault(f => f.Id == 0);
            // Fills SousFamilles for the chosen family before the sub-family lookup that follows
            // reads it.
            SelectedFamilleChanged();
            SelectedSousFamille = produitFilters.SousFamille is not null
                ? SousFamilles.SingleOrDefault(f => f.Id == produitFilters.SousFamille.Id)
                : SousFamilles.SingleOrDefault(f => f.Id == 0);
            IsFilterDisponibiliteUsed = true;
            // Dispos gets no added "all" entry, so a null incoming availability maps to an Id 0
            // item only if AuxHelpers.Dispos contains one.
            Dispos.AddRange(AuxHelpers.Dispos);
            SelectedDispo = produitFilters.Disponibilite is not null
                ? Dispos.SingleOrDefault(f => f.Id == produitFilters.Disponibilite.Id)
                : Dispos.SingleOrDefault(f => f.Id == 0);
            IsFilterMarqueUsed = true;
            Marques.AddRange(AuxHelpers.Marques);
            Marques.Insert(0, new Marque()
            {
                Id = 0,
                Label = "Tous"
            });
            SelectedMarque = produitFilters.Marque is not null
                ? Marques.SingleOrDefault(f => f.Id == produitFilters.Marque.Id)
                : Marques.SingleOrDefault(f => f.Id == 0);
            IsFilterStatutUsed = true;
            Statuts.AddRange(AuxHelpers.Statuts);
            Statuts.Insert(0, new Statut()
            {
                Id = 0,
                Label = "Tous"
            });
            SelectedStatut = produitFilters.Statut is not null
                ? Statuts.SingleOrDefault(f => f.Id == produitFilters.Statut.Id)
                : Statuts.SingleOrDefault(f => f.Id == 0);
            IsFilterEmplacementUsed = true;
            Emplacements.AddRange(AuxHelpers.Emplacements);
            Emplacements.Insert(0, new Emplacement()
            {
                Id = 0,
                Label = "Tous"
            });
            SelectedEmplacement = produitFilters.Emplacement is not null
                ? Emplacements.SingleOrDefault(f => f.Id == produitFilters.Emplacement.Id)
                : Emplacements.SingleOrDefault(f => f.Id == 0);
        }

        /// <summary>
        /// Sets up the quick-add context. It uses the same product fields as the products context
        /// plus a selection filter, and turns on all its flags up front.
        /// </summary>
        private void SetQuickAddFilter(QuickAddFilters quickAddFilters)
        {
            IsFilterFamilleUsed = true;
            IsFilterMarqueUsed = true;
            IsFilterEmplacementUsed = true;
            IsFilterStatutUsed = true;
            IsFilterDisponibiliteUsed = true;
            IsFilterSelectionUsed = true;
            Familles.AddRange(AuxHelpers.Familles);
            Familles.Insert(0, new Famille()
            {
                Id = 0,
                Label = "Toutes"
            });
            SelectedFamille = quickAddFilters.Famille is not null
                ? Familles.SingleOrDefault(f => f.Id == quickAddFilters.Famille.Id)
                : Familles.SingleOrDefault(f => f.Id == 0);
            // SousFamilles has to match the chosen family before the sub-family selection is
            // looked up in it.
            SelectedFamilleChanged();
            SelectedSousFamille = quickAddFilters.SousFamille is not null
                ? SousFamilles.SingleOrDefault(f => f.Id == quickAddFilters.SousFamille.Id)
                : SousFamilles.SingleOrDefault(f => f.Id == 0);
            Marques.AddRange(AuxHelpers.Marques);
            Marques.Insert(0, new Marque()
            {
                Id = 0,
                Label = "Toutes"
            });
            SelectedMarque = quickAddFilters.Marque is not null
                ? Marques.SingleOrDefault(f => f.Id == quickAddFilters.Marque.Id)
                : Marques.SingleOrDefault(f => f.Id == 0);
            Statuts.AddRange(AuxHelpers.Statuts);
            Statuts.Insert(0, new Statut()
            {
                Id = 0,
                Label = "Tous"
            });
            SelectedStatut = quickAddFilters.Statut is not null
                ? Statuts.SingleOrDefault(f => f.Id == quickAddFilters.Statut.Id)
                : Statuts.SingleOrDefault(f => f.Id == 0);
            Emplacements.AddRange(AuxHelpers.Emplacements);
            Emplacements.Insert(0, new Emplacement()
            {
                Id = 0,
                Label = "Tous"
            });
            SelectedEmplacement = quickAddFilters.Emplacement is not null
                ? Emplacements.SingleOrDefault(f => f.Id == quickAddFilters.Emplacement.Id)
                : Emplacements.SingleOrDefault(f => f.Id == 0);
            Dispos.AddRange(AuxHelpers.Dispos);
            SelectedDispo = quickAddFilters.Disponibilite is not null
                ? Dispos.SingleOrDefault(f => f.Id == quickAddFilters.Disponibilite.Id)
                : Dispos.SingleOrDefault(f => f.Id == 0);
            // Selections is used as AuxHelpers gives it, without an inserted entry.
            Selections.AddRange(AuxHelpers.Selections);
            SelectedSelection = quickAddFilters.Selection is not null
                ? Selections.SingleOrDefault(f => f.Id == quickAddFilters.Selection.Id)
                : Selections.SingleOrDefault(f => f.Id == 0);
        }

        /// <summary>
        /// Resets the filter and date flags so that a context turns on only what it sets itself.
        /// IsFilterTiersEtatUsed is not among them and keeps its field default until a context sets
        /// it.
        /// </summary>
        private void InitFiltersFlags()
        {
            IsFilterFamilleUsed = false;
            IsFilterSousFamilleUsed = false;
            IsFilterDisponibiliteUsed = false;
            IsFilterMarqueUsed = false;
            IsFilterStatutUsed = false;
            IsFilterEmplacementUsed = false;
            IsFilterPeriodeUsed = false;
            IsFilterTypeTransactUsed = false;
            IsFilterTypeTiersUsed = false;
            IsFilterTypePieceUsed = false;
            IsFilterTypeChargementUsed = false;
            IsFilterCmdStatusUsed = false;
            IsFilterSelectionUsed = false;
            IsFilterRegionUsed = false;
            IsFilterSoldeUsed = false;
            IsFilterDetInvStateUsed = false;
            IsFilterRevistUsed = false;
            IsStartDateUsed = false;
            IsEndDateUsed = false;
        }

        public bool IsFiltersApplied
        {
            get => _isFiltersApplied;
            set => SetProperty(ref _isFiltersApplied, value);
        }

        /// <summary>
        /// Ids are compared through the null-conditional operator, and a null item makes the
        /// comparison false, so unset selections never count. For example, a brand with Id 3 makes
        /// the result true, while every selection at Id 0 or null with both date flags off makes it
        /// false.
        /// </summary>
        protected void OnFilterChanged()
        {
            IsFiltersApplied = SelectedFamille?.Id > 0 || SelectedSousFamille?.Id > 0 || SelectedMarque?.Id > 0 ||
                               SelectedStatut?.Id > 0 || SelectedEmplacement?.Id > 0 || SelectedRegion?.Id > 0 ||
                               SelectedCmdStatus?.Id > 0 || SelectedDispo?.Id > 0 || SelectedSelection?.Id > 0 ||
                               SelectedSolde?.Id > 0 || SelectedTiersEtat?.Id > 0 || SelectedTypeCharg?.Id > 0 ||
                               SelectedTypePiece?.Id > 0 || SelectedTypeTrans?.Id > 0 || SelectedTypeTiers?.Id > 0 ||
                               SelectedDetInvState?.Id > 0 || SelectedRevisit?.Id > 0 || IsStartDateUsed || IsEndDateUsed;
        }

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public DelegateCommand ClearAllSelectionCommand => _clearAllSelectionCommand ??= new DelegateCommand(OnClearAllSelection);

        /// <summary>
        /// Resets only when something is active. When nothing is active, every selection is already
        /// at Id 0 or null and the dates are off.
        /// </summary>
        private void OnClearAllSelection()
        {
            if (IsFiltersApplied)
            {
                ResetAllFilters();
            }
        }

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public DelegateCommand ApplyCommand => _applyCommand ??= new DelegateCommand(OnApply);

        /// <summary>
        /// Picks the Configure method for the context chosen in Initialize. Each case compares
        /// _selectedFilter with one key in its guard. A null or unknown value matches no case, and
        /// the page then stays open.
        /// </summary>
        private async void OnApply()
        {
            switch (_selectedFilter)
            {
                case (var _) when _selectedFilter == _fusFilters:
                {
                    await ConfigureProduit();
                    break;
                }
                case (var _) when _selectedFilter == _fqaFilters:
                {
                    await ConfigureQuickAdd();
                    break;
                }
                case (var _) when _selectedFilter == _ftaFilters:
                {
                    await ConfigureTransact();
                    break;
                }
                case (var _) when _selectedFilter == _fcfFilters:
                {
                    await ConfigurePiece();
                    break;
                }
                case (var _) when _selectedFilter == _fccFilters:
                {
                    await ConfigureCmd();
                    break;
                }
                case (var _) when _selectedFilter == _fvdFilters:
                {
                    await ConfigureVisite();
                    break;
                }
                case (var _) when _selectedFilter == _fteFilters:
                {
                    await ConfigureTiers();
                    break;
                }
                case (var _) when _selectedFilter == _fdiFilters:
                {
                    await ConfigureDet();
                    break;
                }
                case (var _) when _selectedFilter == _fblFilters:
                {
                    await ConfigureCharg();
                    break;
                }
            }
        }

        /// <summary>
        /// Builds a ChargFilters from the current loading type and dates. The date values are
        /// copied even when their flags are off, so the receiver must check IsStartDateEnabled and
        /// IsEndDateEnabled before using them.
        /// </summary>
        private async Task ConfigureCharg()
        {
            ChargFilters chargFilters = new()
            {
                IsFiltersApplied = IsFiltersApplied,
                TypeChargement = SelectedTypeCharg,
                StartDate = StartDateTime,
                EndDate = EndDateTime,
                IsStartDateEnabled = IsStartDateUsed,
                IsEndDateEnabled = IsEndDateUsed
            };
            // The summary is built here, after every property is set, so it reflects the final
            // state sent back.
            chargFilters.SetSummary();
            NavigationParameters navigationParameters = new();
            // Using _selectedFilter as the key returns the result under the same key the calling
            // page used to send its filter.
            navigationParameters.Add(_selectedFilter, chargFilters);
            // Going back closes this page and hands the new filter to the previous page.
            await NavigationService.GoBackAsync(navigationParameters);
        }

        /// <summary>
        /// Builds a DetInvFilters from the inventory selections; no dates are carried for this
        /// context.
        /// </summary>
        private async Task ConfigureDet()
        {
            DetInvFilters detInvFilters = new()
            {
                IsFiltersApplied = IsFiltersApplied,
                DetInvState = SelectedDetInvState,
                Famille = SelectedFamille,
                SousFamille = SelectedSousFamille,
                Marque = SelectedMarque,
                Statut = SelectedStatut,
                Emplacement = SelectedEmplacement
            };
            detInvFilters.SetSummary();
            NavigationParameters navigationParameters = new();
            navigationParameters.Add(_selectedFilter, detInvFilters);
            await NavigationService.GoBackAsync(navigationParameters);
        }

        /// <summary>
        /// Builds a TiersFilters from the third-party selections; this context carries no dates.
        /// </summary>
        private async Task ConfigureTiers()
        {
            TiersFilters tiersFilters = new()
            {
                IsFiltersApplied = IsFiltersApplied,
                ReVisite = SelectedRevisit,
                TypeTiers = SelectedTypeTiers,
                Region = SelectedRegion,
                Solde = SelectedSolde,
                TiersEtat = SelectedTiersEtat
            };
            tiersFilters.SetSummary();
            NavigationParameters navigationParameters = new();
            navigationParameters.Add(_selectedFilter, tiersFilters);
            await NavigationService.GoBackAsync(navigationParameters);
        }

        /// <summary>
        /// Builds a TransactFilters from the transaction type and the date range with its flags.
        /// </summary>
        private async Task ConfigureTransact()
        {
            TransactFilters transactFilters = new()
            {
                IsFiltersApplied = IsFiltersApplied,
                TypesTrans = SelectedTypeTrans,
                StartDate = StartDateTime,
                EndDate = EndDateTime,
                IsStartDateEnabled = IsStartDateUsed,
                IsEndDateEnabled = IsEndDateUsed
            };
            transactFilters.SetSummary();
            NavigationParameters navigationParameters = new();
            navigationParameters.Add(_selectedFilter, transactFilters);
            await NavigationService.GoBackAsync(navigationParameters);
        }

        /// <summary>
        /// Builds a VisitesFilters from the third-party type and the date range with its flags.
        /// </summary>
        private async Task ConfigureVisite()
        {
            VisitesFilters visitesFilters = new()
            {
                IsFiltersApplied = IsFiltersApplied,
                TypeTiers = SelectedTypeTiers,
                StartDate = StartDateTime,
                EndDate = EndDateTime,
                IsStartDateEnabled = IsStartDateUsed,
                IsEndDateEnabled = IsEndDateUsed
            };
            visitesFilters.SetSummary();
            NavigationParameters navigationParameters = new();
            navigationParameters.Add(_selectedFilter, visitesFilters);
            await NavigationService.GoBackAsync(navigationParameters);
        }

        /// <summary>
        /// Builds a CmdsFilters from the order status and the date range with its flags.
        /// </summary>
        private async Task ConfigureCmd()
        {
            CmdsFilters cmdsFilters = new()
            {
                IsFiltersApplied = IsFiltersApplied,
                CmdStatus = SelectedCmdStatus,
                StartDate = StartDateTime,
                EndDate = EndDateTime,
                IsStartDateEnabled = IsStartDateUsed,
                IsEndDateEnabled = IsEndDateUsed
            };
            cmdsFilters.SetSummary();
            NavigationParameters navigationParameters = new();
            navigationParameters.Add(_selectedFilter, cmdsFilters);
            await NavigationService.GoBackAsync(navigationParameters);
        }

        /// <summary>
        /// Builds a PiecesFilters from the document type, revisit and the date range with its
        /// flags.
        /// </summary>
        private async Task ConfigurePiece()
        {
            PiecesFilters piecesFilters = new()
            {
                IsFiltersApplied = IsFiltersApplied,
                PieceType = SelectedTypePiece,
                ReVisite = SelectedRevisit,
                StartDate = StartDateTime,
                EndDate = EndDateTime,
                IsStartDateEnabled = IsStartDateUsed,
                IsEndDateEnabled = IsEndDateUsed
            };
            piecesFilters.SetSummary();
            NavigationParameters navigationParameters = new();
            navigationParameters.Add(_selectedFilter, piecesFilters);
            await NavigationService.GoBackAsync(navigationParameters);
        }

        /// <summary>
        /// Builds a ProduitFilters from the product selections; no dates are carried for products.
        /// </summary>
        private async Task ConfigureProduit()
        {
            ProduitFilters produitFilters = new()
            {
                Famille = SelectedFamille,
                SousFamille = SelectedSousFamille,
                Marque = SelectedMarque,
                Statut = SelectedStatut,
                Emplacement = SelectedEmplacement,
                Disponibilite = SelectedDispo,
                IsFiltersApplied = IsFiltersApplied,
            };
            produitFilters.SetSummary();
            NavigationParameters navigationParameters = new();
            navigationParameters.Add(_selectedFilter, produitFilters);
            await NavigationService.GoBackAsync(navigationParameters);
        }

        /// <summary>
        /// Builds a QuickAddFilters from the product selections plus the selection filter.
        /// </summary>
        private async Task ConfigureQuickAdd()
        {
            QuickAddFilters quickAddFilters = new()
            {
                Famille = SelectedFamille,
                SousFamille = SelectedSousFamille,
                Marque = SelectedMarque,
                Statut = SelectedStatut,
                Emplacement = SelectedEmplacement,
                Disponibilite = SelectedDispo,
                Selection = SelectedSelection,
                IsFiltersApplied = IsFiltersApplied
            };
            quickAddFilters.SetSummary();
            NavigationParameters navigationParameters = new();
            navigationParameters.Add(_selectedFilter, quickAddFilters);
            await NavigationService.GoBackAsync(navigationParameters);
        }
        
        /// <summary>
        /// Moves every selection back to its Id 0 item with FirstOrDefault, which gives null for
        /// lists this context left empty. Each assignment raises PropertyChanged and recomputes
        /// IsFiltersApplied, and the flag is set false at the end to settle the final value.
        /// </summary>
        public void ResetAllFilters()
        {
            // Choosing the Id 0 family runs SelectedFamilleChanged, which empties SousFamilles and
            // sets the sub-family to null.
            SelectedFamille = Familles.FirstOrDefault(f=>f.Id == 0);
            SelectedDispo = Dispos.FirstOrDefault(f=>f.Id == 0);
            // SousFamilles was just emptied by the family reset, so this lookup yields null.
            SelectedSousFamille = SousFamilles.FirstOrDefault(f=>f.Id == 0);
            SelectedMarque = Marques.FirstOrDefault(f=>f.Id == 0);
            SelectedStatut = Statuts.FirstOrDefault(f=>f.Id == 0);
            SelectedEmplacement = Emplacements.FirstOrDefault(f=>f.Id == 0);
            SelectedCmdStatus = CmdStatuts.FirstOrDefault(f=>f.Id == 0);
            SelectedTypeCharg = TypesChargements.FirstOrDefault(f=>f.Id == 0);
            SelectedTypePiece = PieceTypes.FirstOrDefault(f=>f.Id == 0);
            SelectedDetInvState = DetInvStates.FirstOrDefault(f=>f.Id == 0);
            SelectedTypeTiers = TypesTiers.FirstOrDefault(f=>f.Id == 0);
            SelectedTiersEtat = TiersEtats.FirstOrDefault(f=>f.Id == 0);
            SelectedTypeTrans = TypesTrans.FirstOrDefault(f=>f.Id == 0);
            SelectedSelection = Selections.FirstOrDefault(f=>f.Id == 0);
            SelectedRegion = Regions.FirstOrDefault(f=>f.Id == 0);
            SelectedRevisit = ReVisites.FirstOrDefault(f=>f.Id == 0);
            SelectedSolde = Soldes.FirstOrDefault(f=>f.Id == 0);
            IsStartDateUsed = false;
            IsEndDateUsed = false;
            IsFiltersApplied = false;
        }

        /// <summary>
        /// Used as the per-item action when loading sub-families from the data service.
        /// </summary>
        private void AddSousFamille(SousFamille s)
        {
            SousFamilles.Add(s);
        }
    }
}

/*
 * Collects filters for an inventory import in a popup and hands them back to the calling page.
 * Initialize fills five pick lists, four from AuxHelpers and sub-families from the data service,
 * each headed by an Id 0 "All" entry that starts selected. Each selection setter copies the chosen
 * Id into one key of the shared DataImportParam, and the quantity option index is cast into
 * OptQte. OK returns that same InvImportParam object as the navigation parameter on GoBackAsync,
 * while Cancel goes back with no parameters.
 */
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;
using Prism.Commands;
using Prism.Navigation;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace Qualatra.ViewModels
{
    public class PopInventaireImportParamsPageViewModel : NavigationViewModel
    {
        /// <summary>
        /// Queried only for the sub-families of the chosen family; the other lists come from
        /// AuxHelpers.
        /// </summary>
        readonly IDataService dataService;

        #region Properties

        #region Bindables

        ObservableRangeCollection<Emplacement> empls;
        /// <summary>
        /// Created on first read, so bindings get an empty list rather than null before Populate
        /// runs.
        /// </summary>
        public ObservableRangeCollection<Emplacement> Empls
        {
            get { return empls ?? (empls = new ObservableRangeCollection<Emplacement>()); }
        }

        ObservableRangeCollection<Famille> familles;
        public ObservableRangeCollection<Famille> Familles
        {
            get { return familles ?? (familles = new ObservableRangeCollection<Famille>()); }
        }

        ObservableRangeCollection<SousFamille> sousFamilles;
        public ObservableRangeCollection<SousFamille> SousFamilles
        {
            get { return sousFamilles ?? (sousFamilles = new ObservableRangeCollection<SousFamille>()); }
        }

        ObservableRangeCollection<Marque> marques;
        public ObservableRangeCollection<Marque> Marques
        {
            get { return marques ?? (marques = new ObservableRangeCollection<Marque>()); }
        }

        ObservableRangeCollection<Statut> statuts;
        public ObservableRangeCollection<Statut> Statuts
        {
            get { return statuts ?? (statuts = new ObservableRangeCollection<Statut>()); }
        }

        DelegateCommand onOkCommand;
        public DelegateCommand OnOkCommand =>
            onOkCommand ?? (onOkCommand = new DelegateCommand(OnOkCommandExecute, CanOkCommandExecute));

        /// <summary>
        /// OK stays disabled until a location is chosen and the quantity picker has a selection, -1
        /// being its no-selection index; the PropertyChanged handler in the constructor re-runs
        /// this check.
        /// </summary>
        bool CanOkCommandExecute()
        {
            return SelectedEmplacement != null && QteOptSelectedIndex != -1;
        }

        /// <summary>
        /// The caller receives the DataImportParam instance itself under Constants.DataParam, with
        /// every key the selections wrote.
        /// </summary>
        void OnOkCommandExecute()
        {
            var navigationParams = new NavigationParameters
                {
                    { Constants.DataParam, DataImportParam }
                };

            NavigationService.GoBackAsync(navigationParams);
        }

        DelegateCommand onCancelCommand;
        public DelegateCommand OnCancelCommand =>
            onCancelCommand ?? (onCancelCommand = new DelegateCommand(OnCancelCommandExecute));

        /// <summary>
        /// Goes back with no parameters, so the caller gets no import settings.
        /// </summary>
        void OnCancelCommandExecute()
        {
            NavigationService.GoBackAsync();
        }


        Marque selectedMarque;
        public Marque SelectedMarque
        {
            get { return selectedMarque; }
            set
            {
                // A null from the picker, for example while its list is being cleared, is ignored,
                // so the matching key in DataImportParam keeps its last value; the other selection
                // setters follow the same rule.
                if (value == null) return;

                SetProperty(ref selectedMarque, value);
                // Runs even when SetProperty finds the value unchanged, which just writes the same
                // key again.
                OnMarqueChanged();
            }
        }


        Famille selectedFamille;
        public Famille SelectedFamille
        {
            get { return selectedFamille; }
            set
            {
                if (value == null) return;

                SetProperty(ref selectedFamille, value);
                // Changing the family rebuilds the sub-family list and selects its "no preference"
                // entry, so the old sub-family key is dropped.
                OnFamilleChanged();
            }
        }

        SousFamille selectedSousFamille;
        public SousFamille SelectedSousFamille
        {
            get { return selectedSousFamille; }
            set
            {
                if (value == null) return;

                SetProperty(ref selectedSousFamille, value);
                OnSousFamilleChanged();
            }
        }

        Statut selectedStatut;
        public Statut SelectedStatut
        {
            get { return selectedStatut; }
            set
            {
                if (value == null) return;

                SetProperty(ref selectedStatut, value);
                OnStatutChanged();
            }
        }

        Emplacement selectedEmplacement;
        public Emplacement SelectedEmplacement
        {
            get { return selectedEmplacement; }
            set
            {
                if (value == null) return;

                SetProperty(ref selectedEmplacement, value);
                OnEmplacementChanged();
            }
        }

        /// <summary>
        /// The object every selection writes into and the one OK sends back.
        /// </summary>
        public InvImportParam DataImportParam //Bindable
        {
            get { return dataImportParam; }
            set { SetProperty(ref dataImportParam, value); }
        }

        #endregion


        InvImportParam dataImportParam;
        /// <summary>
        /// Holds the quantity picker position; changes go through QteOptSelectedIndex, which turns
        /// it into OptQte.
        /// </summary>
        int qteOptSelectedIndex; //Bindable

        #endregion

        public PopInventaireImportParamsPageViewModel(IDependencyAg dependencyAg) : base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
            dataService = dependencyAg.DataService;
            Title = Constants.TitleImport;

            // OptQte is set directly here; QteOptSelectedIndex starts at 0 and only overwrites
            // OptQte once its setter runs.
            DataImportParam = new InvImportParam
            {
                OptQte = Constants.InvImportQteOption.Unedit
            };

            // Any change to a selection or to the quantity index re-evaluates CanOkCommandExecute,
            // so the OK button's enabled state follows the form.
            PropertyChanged += (a, b) =>
            {
                switch (b.PropertyName)
                {
                    case nameof(QteOptSelectedIndex):
                    case nameof(SelectedStatut):
                    case nameof(SelectedFamille):
                    case nameof(SelectedSousFamille):
                    case nameof(SelectedEmplacement):
                    case nameof(SelectedMarque):
                        OnOkCommand.RaiseCanExecuteChanged();
                        break;
                    default:
                        break;
                }
            };
        }

        /// <summary>
        /// The lists are filled here rather than in the constructor; the incoming parameters are
        /// not used.
        /// </summary>
        protected override void Initialize(INavigationParameters parameters)
        {
            Populate();
        }

        /// <summary>
        /// Each list is loaded, then an Id 0 "All" entry is put in front and selected, which
        /// through its setter sets the matching key in DataImportParam to 0.
        /// </summary>
        void Populate()
        {
            Empls.AddRange(AuxHelpers.Emplacements, System.Collections.Specialized.NotifyCollectionChangedAction.Add);
            Empls.Insert(0, new Emplacement() { Id = 0, Label = Constants.All });
            // SingleOrDefault throws if the loaded list also holds an entry with Id 0.
            SelectedEmplacement = Empls.SingleOrDefault(e => e.Id == 0);

            Familles.AddRange(AuxHelpers.Familles, System.Collections.Specialized.NotifyCollectionChangedAction.Add);
            Familles.Insert(0, new Famille() { Id = 0, Label = Constants.All });
            SelectedFamille = Familles.SingleOrDefault(e => e.Id == 0);
            // Selecting the family above already reloaded sub-families through OnFamilleChanged;
            // this call loads them again for the same family.
            PopulateSousFamilles();

            Marques.AddRange(AuxHelpers.Marques, System.Collections.Specialized.NotifyCollectionChangedAction.Add);
            Marques.Insert(0, new Marque() { Id = 0, Label = Constants.All });
            SelectedMarque = Marques.SingleOrDefault(e => e.Id == 0);

            Statuts.AddRange(AuxHelpers.Statuts, System.Collections.Specialized.NotifyCollectionChangedAction.Add);
            Statuts.Insert(0, new Statut() { Id = 0, Label = Constants.All });
            SelectedStatut = Statuts.SingleOrDefault(e => e.Id == 0);
        }

        void OnEmplacementChanged()
        {
            DataImportParam.EmplacementKey = SelectedEmplacement.Id;
        }

        void OnFamilleChanged()
        {
            // With the "All" family the key is 0, and the sub-family query below then matches
            // entries whose ParentId is 0.
            DataImportParam.FamilleKey = SelectedFamille.Id;

            PopulateSousFamilles();
        }

        /// <summary>
        /// Rebuilds SousFamilles for the current family: family Id 5, for example, gives the
        /// sub-families with ParentId 5 sorted by Label, then the "All" entry at index 0.
        /// </summary>
        void PopulateSousFamilles()
        {
            var selectedFamille = SelectedFamille;
            if (selectedFamille == null) return;

            // Clearing first keeps sub-families of the earlier family out of the list.
            SousFamilles.Clear();
            // Items are added one by one through Add, so each raises its own collection change.
            dataService.Get<SousFamille>(e => e.ParentId == SelectedFamille.Id, false).OrderBy(e => e.Label).ForEach(Add);
            // The "no preference" entry is selected after the reload, so SousFamilleKey goes back
            // to 0 until staff pick again.
            SousFamilles.Insert(0, new SousFamille { Id = 0, Code = string.Empty, Label = Constants.All });
            SelectedSousFamille = SousFamilles[0];
        }

        void OnSousFamilleChanged()
        {
            DataImportParam.SousFamilleKey = SelectedSousFamille.Id;
        }

        void OnStatutChanged()
        {
            DataImportParam.StatutKey = SelectedStatut.Id;
        }

        void OnMarqueChanged()
        {
            DataImportParam.MarqueKey = SelectedMarque.Id;
        }

        /// <summary>
        /// Bound to the quantity picker's index; -1 is the no-selection state that disables OK.
        /// </summary>
        public int QteOptSelectedIndex
        {
            get { return qteOptSelectedIndex; }
            set
            {
                SetProperty(ref qteOptSelectedIndex, value);
                OnQteOptSelectedIndexChanged();
            }
        }

        void OnQteOptSelectedIndexChanged()
        {
            // Cast by position: index 1 becomes the enum value whose underlying number is 1, so
            // the picker items have to follow the enum's order.
            DataImportParam.OptQte = (Constants.InvImportQteOption)QteOptSelectedIndex;
        }

        #region Tools

        /// <summary>
        /// Target of the ForEach in PopulateSousFamilles.
        /// </summary>
        void Add(SousFamille sousFamille) => SousFamilles.Add(sousFamille);

        #endregion
    }
}

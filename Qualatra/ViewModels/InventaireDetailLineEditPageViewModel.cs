/*
 * Edits one inventory detail line on a JSON clone of the entity passed in through navigation,
 * wrapped for change tracking. At initialization the clone's property changes are subscribed to,
 * and the product's location, family, brand and status are looked up by key in the AuxHelpers
 * lists for display. A change to quantity or price recomputes the line value and refreshes command
 * state. OK validates the line; errors are joined into one dialog, otherwise the page navigates
 * back with the tracked entity's current values.
 */
using System.ComponentModel;
using System.Linq;
using ChangeTracking;
using Prism.Navigation;
using Prism.Services;
using Qualatra.Core.Entities;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using System;
using System.Threading.Tasks;
using Qualatra.Infrastructure.ViewModels;
using Qualatra.Infrastructure.Interfaces;
using System.Text;
using Qualatra.Core.Services;
using Qualatra.Infrastructure.Validations;

namespace Qualatra.ViewModels
{
    public class InventaireDetailLineEditPageViewModel : BasicEntityEditPageViewModel<InventaireDetail>
    {
        private readonly IUserManagerService userManager;
        private Emplacement currentEmpl;

        public Emplacement CurrentEmpl
        {
            get => currentEmpl;
            set => SetProperty(ref currentEmpl, value);
        }

        private Statut currentStatus;

        public Statut CurrentStatus
        {
            get => currentStatus;
            set => SetProperty(ref currentStatus, value);
        }

        private Marque currentMarque;

        public Marque CurrentMarque
        {
            get => currentMarque;
            set => SetProperty(ref currentMarque, value);
        }

        private Famille currentFamille;

        public Famille CurrentFamille
        {
            get => currentFamille;
            set => SetProperty(ref currentFamille, value);
        }

        private SousFamille currentSousFamille;

        public SousFamille CurrentSousFamille
        {
            get => currentSousFamille;
            set => SetProperty(ref currentSousFamille, value);
        }

        public InventaireDetailLineEditPageViewModel(IDependencyAg dependencyAg, InvDetailValidator validator) : base(dependencyAg, validator)
        {
            Title = Constants.TitleModify;
            userManager = dependencyAg.UserManager;
        }

        protected override void Initialize(INavigationParameters parameters)
        {
            // When the entity parameter is missing, neither CurrentEntity nor IsDisplayPmp is set
            // here.
            if (parameters.ContainsKey(Constants.EntityDataParam))
            {
                // Cloning comes before AsTrackable, so edits land on the copy; the tracking
                // wrapper is what raises the PropertyChanged handled below.
                CurrentEntity = ((InventaireDetail)parameters[Constants.EntityDataParam]).CloneJson().AsTrackable();
                ((INotifyPropertyChanged)CurrentEntity.CastToIChangeTrackable()).PropertyChanged += P_PropertyChanged;
                // Runs after CurrentEntity is assigned, because the lookups read keys from its
                // Produit.
                DefaultizeItems();
                // Average cost is shown only to users with the show-PMP right.
                IsDisplayPmp = userManager.CanAccess(Constants.PermShowPmp);
            }
        }

        private bool isDisplayPmp;
        public bool IsDisplayPmp
        {
            get => isDisplayPmp;
            set => SetProperty(ref isDisplayPmp, value);
        }

        void DefaultizeItems()
        {
            if (CurrentEntity is null) return;
            // FirstOrDefault leaves each Current property null when no list item has the matching
            // Id.
            var empl = AuxHelpers.Emplacements.FirstOrDefault(a => a.Id == CurrentEntity.Produit.EmplKey);
            CurrentEmpl = empl;

            CurrentFamille = AuxHelpers.Familles.FirstOrDefault(a => a.Id == CurrentEntity.Produit.FamKey);

            CurrentMarque = AuxHelpers.Marques.FirstOrDefault(a => a.Id == CurrentEntity.Produit.MarqueKey);

            CurrentStatus = AuxHelpers.Statuts.FirstOrDefault(a => a.Id == CurrentEntity.Produit.StatutKey);
        }

        private void P_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only quantity and price feed the computed value; other property changes do
            // not trigger a recompute.
            if (e.PropertyName == nameof(CurrentEntity.Qte) ||
                e.PropertyName == nameof(CurrentEntity.Prix))
            {
                // CalcValeur runs before command state is refreshed, so CanExecute checks see the
                // new value.
                CurrentEntity.CalcValeur();
                InvalidateCanExecuteCommands();
            }
        }

        protected override async void OnOk()
        {
            // ConfigureAwait(true) resumes on the captured context, so the dialog and navigation
            // that follow run there.
            ValidationResults = await Validator.ValidateAsync(CurrentEntity).ConfigureAwait(true);

            if (!ValidationResults.IsValid)
            {
                // Each validation message goes on its own line, so all errors appear together in a
                // single dialog.
                var sb = new StringBuilder();
                foreach (var error in ValidationResults.Errors)
                    sb.AppendLine(error.ErrorMessage);
                await NotifUserService.DisplayDialogAsync(Constants.DetailInventaireTitle,sb.ToString()).ConfigureAwait(true);
            }
            else
                GoBack( CurrentEntity.CastToIChangeTrackable().GetCurrent() );
        }
    }
}

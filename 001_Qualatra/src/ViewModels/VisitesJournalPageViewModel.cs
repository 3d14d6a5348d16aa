using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Qualatra.Core;
using Qualatra.Core.Helpers;
using Prism.Commands;
using Prism.Navigation;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Filters;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Infrastructure.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Qualatra.Infrastructure.Interfaces;

namespace Qualatra.ViewModels
{
    /// <summary>
    /// Detail view for a single visit; it loads the visit together with its contact and visit
    /// status.
    /// </summary>
    public class VisiteShowPageViewModel : ShowEntityViewModel<Visite>
    {
        public VisiteShowPageViewModel(IDependencyAg dependencyAg) : base(dependencyAg)
        {
            this.Title = Constants.TitleVisite;
        }

        protected override Expression<Func<Visite, object>>[] GetIncludes() { return new Expression<Func<Visite, object>>[] { (x) => x.Tiers, (x) => x.StatutVisite }; }
    }

    public partial class VisitesJournalPageViewModel : ListViewModel<Visite>
    {
        #region Commands

        public DelegateCommand AskForTiersTypeCommand => _askForTiersTypeCommand ?? (_askForTiersTypeCommand = new DelegateCommand(AskForTiersType));
        private DelegateCommand _askForTiersTypeCommand;

        #endregion Commands

        protected override string AddPageName => Pages.VisiteEditPage;
        protected override string EditPageName => Pages.VisiteEditPage;
        protected override string ShowPageName => Pages.VisiteShowPage;
        protected override Constants.SrcSynch DataToSynch => Constants.SrcSynch.VisitesJournal;

        public VisitesJournalPageViewModel(IDependencyAg dependencyAg) : base(dependencyAg)
        {
            this.Title = Constants.TitleVisites;
            Filters = new VisitesFilters();
        }

        protected override Expression<Func<Visite, object>>[] GetIncludes() { return new Expression<Func<Visite, object>>[] { (x) => x.Tiers }; }


        #region public

        /// <summary>
        /// Opens the contact-type picker in pick mode; the picker is told to continue to the visit
        /// edit page and gets the last chosen type id, which is zero until one is set.
        /// </summary>
        private async void AskForTiersType()
        {
            var parameters = new NavigationParameters { { Constants.IsPickMode, true }, { "TiersTypeId", _tiersTypeId }, { Constants.NextPage, Pages.VisiteEditPage } };
            var navigationResult = await this.NavigationService.NavigateAsync(Pages.TiersTypePickerPage, parameters);
        }

        /// <summary>
        /// A caller that passes an action parameter starts a new visit straight away: with a
        /// contact id it goes through ShowOrAdd, otherwise it asks for a contact type first.
        /// </summary>
        protected async override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            if (parameters.ContainsKey(Constants.ActionParam))
            {
                if (parameters.ContainsKey(Constants.TiersIdParam))
                {
                    _tiersId = (int)parameters[Constants.TiersIdParam];
                    await ShowOrAdd();
                    return;
                }
                AskForTiersType();
            }
        }

        /// <summary>
        /// A contact of type 3 cannot set the visit type itself, so the user is asked to pick one;
        /// any other type is used directly. An unknown contact id does nothing.
        /// </summary>
        private async Task ShowOrAdd()
        {
            var tiers = this.DataService.GetById<Tiers>(_tiersId);
            if (tiers != null)
                if (tiers.Type == 3)
                    AskForTiersType();
                else
                {
                    _tiersTypeId = tiers.Type;
                    await NavigateToEditPage();
                }
        }

        /// <summary>
        /// Two kinds of return values are handled here. A picked contact type opens the edit page
        /// and skips filter handling; filters sent back under the journal's child navigation key
        /// replace the current ones and reload the list.
        /// </summary>
        protected async override void CollectData(INavigationParameters parameters)
        {
            base.CollectData(parameters);
            if (parameters.Any())
            {

                if (parameters.ContainsKey(Constants.TiersTypeId))
                {
                    _tiersTypeId = (int)parameters[Constants.TiersTypeId];
                    await NavigateToEditPage();
                    return;
                }

                // The key is the journal filter context followed by the child navigation suffix,
                // and it has to match the key used by the filters page when it sends results back.
                var navigationKey = $"{Constants.FilterContext.VisitesJournal}{Constants.ChildNavigationKey}";
                if (parameters.ContainsKey(navigationKey))
                {
                    Filters = (VisitesFilters)parameters[navigationKey];
                    OnFiltersDataChanged();
                }
            }
        }

        private void OnFiltersDataChanged()
        {
            Load();
        }
        #endregion public

        #region Private

        private int _tiersId;
        private int _tiersTypeId;
        private VisitesFilters filters;
        #endregion Private

        #region properties
        /// <summary>
        /// The change notification carries the type name instead of the property name, so bindings
        /// to Filters only update if the base class raises a general refresh.
        /// </summary>
        public VisitesFilters Filters { get => filters; set => SetProperty(ref filters, value, nameof(VisitesFilters)); }

        #endregion

        #region Overriden
        /// <summary>
        /// The filters page receives the current filter object under "KeyValue"; the edited copy
        /// comes back through CollectData.
        /// </summary>
        public async override void DisplayFilers() { 
          var result = await NavigationService.NavigateAsync(Pages.VisiteFiltersPage, new NavigationParameters { { "KeyValue", Filters } });
        }

        protected override IList<Expression<Func<Visite, bool>>> GetWhereArray()
        {
            return Filters.GetWhereFilters();
        }
    }
    #endregion Overriden 
}

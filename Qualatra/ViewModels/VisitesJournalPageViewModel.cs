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
        protected override Constants.SrcSynch DataToSynch => Constants.SrcSynch.Visites;

        public VisitesJournalPageViewModel(IDependencyAg dependencyAg) : base(dependencyAg)
        {
            this.Title = Constants.TitleVisites;
            Filters = new VisitesFilters();
        }

        protected override Expression<Func<Visite, object>>[] GetIncludes() { return new Expression<Func<Visite, object>>[] { (x) => x.Tiers, (x) => x.StatutVisite }; }


        #region public

        /// <summary>
        /// Opens the contact-type picker; the picked type comes back as TiersTypeId and
        /// CollectData then opens the visit edit page.
        /// </summary>
        private async void AskForTiersType()
        {
            var navigationResult = await this.NavigationService.NavigateAsync(Pages.PopTypeTiersOptions);
        }

        /// <summary>
        /// Opens the visit edit page for the chosen contact type, with the contact when one is
        /// known.
        /// </summary>
        private async Task NavigateToEditPage()
        {
            var parameters = new NavigationParameters { { Constants.TiersTypeId, _tiersTypeId } };
            if (_tiersId > 0)
                parameters.Add(Constants.TiersIdParam, _tiersId);
            await NavigationService.NavigateAsync(AddPageName, parameters, false, UseAnimation);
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
                if (tiers.Type == (int)Constants.TiersTypeEnum.ClisFrns)
                    AskForTiersType();
                else
                {
                    _tiersTypeId = tiers.Type;
                    await NavigateToEditPage();
                }
        }

        /// <summary>
        /// Two kinds of return values are handled here. A picked contact type opens the edit page
        /// and skips filter handling; filters sent back under the visits filter context's name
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

                // The key is the filter context's name, the key the filters page sends back.
                var navigationKey = $"{Constants.FilterContext.Visites}";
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
        public VisitesFilters Filters { get => filters; set => SetProperty(ref filters, value); }

        #endregion

        #region Overriden
        /// <summary>
        /// The filters page receives the current filter object under the context's name; the
        /// edited copy comes back through CollectData.
        /// </summary>
        public async override void DisplayFilers() { 
          var result = await NavigationService.NavigateAsync(Pages.FiltersPage, new NavigationParameters { { $"{Constants.FilterContext.Visites}", Filters } });
        }

        protected override IList<Expression<Func<Visite, bool>>> GetWhereArray()
        {
            return Filters.GetWhereFilters();
        }
    }
    #endregion Overriden 
}

/*
 * Lists inventories and routes the user from the list to the edit page for both add and edit, to a
 * show page, or to a detail page. Both detail commands take an inventory id from the command
 * argument, or else from the selected entity, and do nothing unless the id is positive. On back
 * navigation the data service recalculates totals before the list reloads. Deletion asks for
 * confirmation, deletes through the data service and reloads. During initialization a permission
 * check sets IsDisplayPmp.
 */
using Prism.Commands;
using Prism.Navigation;
using System;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;

namespace Qualatra.ViewModels
{
    public class InventairesJournalPageViewModel : ListViewModel<Inventaire>
    {
        private readonly IInventaireDataService _inventaireDataService;
        private readonly IUserManagerService userManager;
        private DelegateCommand<object> _displayDetailInventaireCommand;
        private DelegateCommand<object> _showDetailInventaireCommand;

        protected override string AddPageName => Pages.InventaireEdit;
        protected override string EditPageName => Pages.InventaireEdit;
        protected override string ShowPageName => Pages.InventaireShowPage;
        protected override Constants.SrcSynch DataToSynch => Constants.SrcSynch.Invs;

        /// <summary>
        /// Created on first access and cached, so every binding gets the same command instance.
        /// </summary>
        public DelegateCommand<object> DisplayDetailInventaireCommand => _displayDetailInventaireCommand ?? (_displayDetailInventaireCommand = new DelegateCommand<object>(new Action<object>(async a
            =>
        {
            // An Inventaire argument takes priority over the selection. For example, a null
            // argument with SelectedEntity.Id 7 navigates with 7, while no argument and no
            // selection leaves id at 0 and the command returns.
            int id = 0;
            Inventaire inventaire = a as Inventaire;
            if (inventaire != null)
                id = inventaire.Id;
            else if (SelectedEntity != null)
                id = SelectedEntity.Id;

            if (id <= 0)
                return;
            NavigationParameters parameters = new NavigationParameters
            {
                {
                  Constants.IdParam,
                    id
                }
            };
            INavigationParameters navigationParameters = parameters;
            // Opens the inventory's detail list with the id; a failure is shown as a toast.
            INavigationResult navigationResult = await NavigationService.NavigateAsync(Pages.InventaireDetail, navigationParameters, new bool?(), new bool?(true));
            if (!navigationResult.Success)
                NotifUserService.DisplayToast(Constants.ErrorDtTitle, navigationResult.Exception?.Message, Constants.NotifType.NtProblem);
            navigationResult = null;
            parameters = null;
        })));

        /// <summary>
        /// Lazily cached like DisplayDetailInventaireCommand, but it opens the show page rather
        /// than the detail page.
        /// </summary>
        public DelegateCommand<object> ShowDetailInventaireCommand => _showDetailInventaireCommand ?? (_showDetailInventaireCommand = new DelegateCommand<object>(new Action<object>(ShowDetailInventaire)));

        public InventairesJournalPageViewModel(IDependencyAg dependencyAg, IInventaireDataService inventaireDataService)
             : base(dependencyAg)
        {
            _inventaireDataService = inventaireDataService;
            Title = Constants.TitleListeInvs;
            userManager = dependencyAg.UserManager;
        }

        /// <summary>
        /// Being async void, the caller does not wait, and unlike DisplayDetailInventaireCommand
        /// the navigation result is never checked, so a failure shows no toast.
        /// </summary>
        private async void NavigateToShowPage(int id)
        {
            NavigationParameters parameters = new NavigationParameters
            {
                {
                 Constants.IdParam,
                    id
                }
            };
            INavigationParameters navigationParameters = parameters;
            await NavigationService.NavigateAsync(ShowPageName, navigationParameters, new bool?(), new bool?(true));
        }

        protected override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            // The result of the access check for this permission key is stored through
            // SetProperty, so bound views are notified of the change.
            IsDisplayPmp = userManager.CanAccess("tawsilpro.inventaire", false);
        }

        private void ShowDetailInventaire(object a)
        {
            int id = 0;
            Inventaire inventaire = a as Inventaire;
            if (inventaire != null)
                id = inventaire.Id;
            else if (SelectedEntity != null)
                id = SelectedEntity.Id;

            if (id <= 0)
                return;
            NavigateToShowPage(id);
        }

        protected override void CollectData(INavigationParameters parameters)
        {
            // Returning by back navigation calls CalcTotal before Load, so the reload reads
            // recalculated totals. Any other navigation mode uses the base collection logic.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                _inventaireDataService.CalcTotal();
                Load();
            }
            else
                base.CollectData(parameters);
        }

        /// <summary>
        /// Confirmation is awaited before anything else runs, so a declined prompt leaves the data
        /// and the list untouched.
        /// </summary>
        protected override async void DeleteItem(object obj)
        {
            if (!await AskForDelete())
                return;

            // The id is taken the same way as in the detail commands: the argument first, then the
            // selection.
            int id = 0;
            if (obj is Inventaire inventaire)
                id = inventaire.Id;
            else if (SelectedEntity != null)
                id = SelectedEntity.Id;

            _inventaireDataService.Delete(id);
            // Reloading after the delete makes the list reflect the data service's current
            // contents.
            Load();
        }
        /// <summary>
        /// Backing field for IsDisplayPmp. It is set only in Initialize.
        /// </summary>
        bool _isDisplayPmp;

        public bool IsDisplayPmp { get => _isDisplayPmp; set => SetProperty(ref _isDisplayPmp, value); }
    }


}

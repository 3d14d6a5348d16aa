/*
 * Base view model for Prism navigation. NavigateCommand hands a path string to the navigation
 * service. OnNavigatedTo splits arrivals into two cases: going back is handled by CollectData, and
 * every other mode by Initialize, which by default calls Load.
 */
using Prism.Commands;
using Prism.Navigation;
using System;
using Qualatra.Core;
using Qualatra.Core.Extensions;

namespace Qualatra.Infrastructure.ViewModels
{
    public class NavigationViewModel : ViewModelBase, INavigationAware
    {
        public DelegateCommand<string> NavigateCommand { get; private set; }

        protected readonly INavigationService NavigationService;

        public NavigationViewModel(INavigationService navigationService, IAppSettings appSettings) : base(appSettings)
        {
            NavigationService = navigationService;
            // CanNavigate becomes the command's can-execute check, so subclasses can override it
            // to disable NavigateCommand.
            NavigateCommand = new DelegateCommand<string>(OnNavigate, CanNavigate);
        }

        public virtual bool CanNavigate(string arg)
        {
            return true;
        }
        protected bool Printing;
        protected async virtual void OnNavigate(string path)
        {
            // Navigation only happens when the HasValue(1) check on the path passes; otherwise the
            // command does nothing.
            if (path.HasValue(1))
            {
                await NavigationService.NavigateAsync(path, null, false, UseAnimation);
            }
        }
        protected virtual void Initialize(INavigationParameters parameters)
        {
            Load();
        }
        protected virtual void CollectData(INavigationParameters parameters)
        {

        }
        public virtual void Load()
        {
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
            // Going back skips Initialize and Load, so the state already loaded is kept and only
            // the parameters returned by the closing page are handled. For example,
            // SelectPageViewModel's GoBackAsync lands here.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                CollectData(parameters);
            }
            else
            {
                Initialize(parameters);
            }
        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {

        }
    }
}

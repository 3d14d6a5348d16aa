/*
 * Shows one product in a popup: the caller passes a Produit under Constants.DataParam,
 * OnNavigatedTo casts it into CurrentEntity, and SetProperty raises the change notice the page
 * binds to.
 */
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;
using Prism.Commands;
using Prism.Navigation;

namespace Qualatra.ViewModels
{
    public class PopImageViewerPageViewModel : NavigationViewModel
    {
        public PopImageViewerPageViewModel(IDependencyAg dependencyAg) : base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
            Title = Constants.TitleInfosProduit;
        }

        Produit currentEntity;
        public Produit CurrentEntity
        {
            get { return currentEntity; }
            set { SetProperty(ref currentEntity, value); }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Without this key, CurrentEntity keeps whatever value it had; a value that is not a
            // Produit makes the cast throw.
            if (parameters.ContainsKey(Constants.DataParam))
            {
                CurrentEntity = (Produit)parameters[Constants.DataParam];
            }
        }
    }
}

/*
 * Lets the user pick a packaging from a list and sends its Id back to the previous page under
 * ColisageIdParam through back navigation.
 */
using System.Windows.Input;
using Xamarin.Forms.Internals;
using Prism.Commands;
using Prism.Navigation;
using Qualatra.Infrastructure.ViewModels;
using Qualatra.Core;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;
using static Qualatra.Core.Helpers.Constants;

namespace Qualatra.ViewModels
{
    public class ColisagesPageViewModel : NavigationViewModel
    {
        private ICommand selectColisageCommand;
        public ColisagesPageViewModel(INavigationService navigationService, IAppSettings appSettings) : base(navigationService, appSettings)
        {
            Title = ChooseColisage;
        }

        public ICommand SelectColisageCommand
        {
            get => selectColisageCommand ?? (selectColisageCommand = new DelegateCommand<object>(OnSelectColisage));
        }

        /// <summary>
        /// Anything that is not a Colisage, including null, is ignored and the page stays open.
        /// </summary>
        private void OnSelectColisage(object obj)
        {
            Colisage selectedSent = obj as Colisage;

            if (selectedSent == null)
                return;

            var parameters = new NavigationParameters();
            parameters.Add(ColisageIdParam, selectedSent.Id);
            NavigationService.GoBackAsync(parameters);
        }
    }
}

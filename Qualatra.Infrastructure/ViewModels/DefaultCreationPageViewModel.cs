/*
 * Offers every value of Constants.DefaultAction as a selectable lookup item. Picking one navigates
 * back and hands the chosen value's integer id to the previous page under DefaultActionIdParam.
 */
using System.Linq;
using Prism.Navigation;
using Qualatra.Core;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;

namespace Qualatra.Infrastructure.ViewModels
{
    public class DefaultCreationPageViewModel : NavigationViewModel
    {
        private ObservableRangeCollection<LookupItem> _DefaultActions = null;

        public ObservableRangeCollection<LookupItem> DefaultActions
        {
            get { return _DefaultActions ?? (_DefaultActions = new ObservableRangeCollection<LookupItem>()); }
        }
        public DefaultCreationPageViewModel(INavigationService navigationService, IAppSettings appSettings) : base(
            navigationService, appSettings)
        {
        }
        protected override void Initialize(INavigationParameters parameters)
        {
            // The list is cleared first so that initializing again does not add the items twice.
            DefaultActions.Clear();

            // Each item's Id is the enum value cast to int, and its Label comes from
            // Utils.GetActionText.
            DefaultActions.AddAll(Utils.GetValues<Constants.DefaultAction>().Select(a => new LookupItem()
            {
                Id = (int)a,
                Label = Utils.GetActionText(a)
            }).ToList(), false);

        }

        private LookupItem _SelecteDefaultAction = null;
        public LookupItem SelecteDefaultAction
        {
            get { return _SelecteDefaultAction; }
            set
            {
                // Navigation starts only when the selection actually changes to a non-null item,
                // so re-selecting the same item or clearing the selection does nothing.
                if (SetProperty(ref _SelecteDefaultAction, value))
                {
                    if (value != null)
                        SelecteDefaultActionAsync();
                }
            }
        }

        private async void SelecteDefaultActionAsync()
        {
            var param = new NavigationParameters();
            // The id is read from SelecteDefaultAction at call time, which the setter has already
            // updated.
            param.Add(Constants.DefaultActionIdParam, SelecteDefaultAction.Id);
            await NavigationService.GoBackAsync(param);
        }
    }
}

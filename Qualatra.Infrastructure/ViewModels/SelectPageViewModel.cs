/*
 * Shows a list of lookup items passed in through navigation parameters and returns the user's
 * choice to the previous page. Initialize copies the list stored under ItemsParam into Items.
 * Setting Item, as a bound selection would, immediately navigates back with the chosen item's Id
 * under SelectedEntityIdParam.
 */
using Prism.Navigation;
using System.Collections.ObjectModel;
using System;
using Qualatra.Core;
using System.Linq;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using System.Collections.Generic;

namespace Qualatra.Infrastructure.ViewModels
{
    public class SelectPageViewModel : NavigationViewModel
    {
        private ObservableCollection<LookupItem> items;
        public ObservableCollection<LookupItem> Items
        {
            // Items is created on first read, so it is never null, even before any parameters
            // arrive.
            get { return items ?? (items = new ObservableCollection<LookupItem>()); }
        }
        public SelectPageViewModel(INavigationService navigationService, IAppSettings appSettings) : base(navigationService, appSettings)
        {

        }
        protected override void Initialize(INavigationParameters parameters)
        {
            // With no parameters, Items stays empty.
            if (!parameters.Any())
            {
                return;
            }

            if (parameters.ContainsKey(Constants.ItemsParam))
            {
                // A value that is not an IList<LookupItem> becomes null through the as cast, and
                // AddItems then skips it.
                AddItems(parameters[Constants.ItemsParam] as IList<LookupItem>);
            }
        }

        private void AddItems(IList<LookupItem> items)
        {
            if (items != null)
            {
                Items.AddAll(items, false);
            }
        }

        private LookupItem item;

        public LookupItem Item
        {
            get => item;
            set
            {
                SetProperty(ref item, value);
                // The result of SetProperty is ignored, so setting the same item again still
                // navigates back. A null value does not navigate, because HandleSelect checks for
                // it.
                HandleSelect();
            }
        }
        private async void HandleSelect()
        {
            if (Item != null)
            {
                await NavigationService.GoBackAsync(new NavigationParameters()
                {
                    { Constants.SelectedEntityIdParam, Item.Id }
                });
            }
        }
    }
}

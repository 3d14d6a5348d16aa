/*
 * Shows a list of DispoInfos items handed in by the calling page. Initialize copies each item from
 * the list under Constants.DataParam into Produits. A missing key or a null list leaves Produits
 * empty.
 */
using Prism.Navigation;
using System.Collections.Generic;
using Qualatra.Core.Helpers;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Core.Entities.Extra;
using System.Collections.ObjectModel;
using Qualatra.Infrastructure.ViewModels;
using Qualatra.Core.Extensions;

namespace Qualatra.ViewModels
{
    public class PopDispoPageViewModel : NavigationViewModel
    {
        private ObservableCollection<DispoInfos> _produits;

        public ObservableCollection<DispoInfos> Produits => _produits ?? (_produits = new ObservableCollection<DispoInfos>());

        public PopDispoPageViewModel(IDependencyAg dependencyAg) : base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {

        }


        protected override void Initialize(INavigationParameters parameters)
        {
            if (!parameters.ContainsKey(Constants.DataParam)) return;

            // A non-null value of any other type makes this cast throw an InvalidCastException.
            var dd = (IList<DispoInfos>)parameters[Constants.DataParam];
            if (dd == null) return;

            // Items are appended to whatever Produits already holds.
            dd.ForEach(AddActionMethod);
        }

        private void AddActionMethod(DispoInfos dispoInfos)
        {
            Produits.Add(dispoInfos);
        }
    }
}

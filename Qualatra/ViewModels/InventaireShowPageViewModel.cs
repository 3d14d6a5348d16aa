/*
 * Read-only show page view model for one Inventaire, built on the generic show base, with a fixed
 * "Inventaire" title.
 */
using Prism.Commands;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;

namespace Qualatra.ViewModels
{
    public class InventaireShowPageViewModel : ShowEntityViewModel<Inventaire>
    {
        public InventaireShowPageViewModel(IDependencyAg dependencyAg)
            : base(dependencyAg)
        {
            Title = "Inventaire";
        }
    }
}

/*
 * Edit page view model for an Inventaire entity: it hands the dependency bundle and an
 * InventaireValidator to the generic edit base and sets the page title.
 */
using FluentValidation;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.Validations;
using Qualatra.Infrastructure.ViewModels;

namespace Qualatra.ViewModels
{
    public class InventaireEditPageViewModel : BasicEntityEditPageViewModel<Inventaire>
    {
        public InventaireEditPageViewModel(IDependencyAg dependencyAg, InventaireValidator validator)
            : base(dependencyAg, validator)
        {
            Title = Constants.TitleInventaire;
        }
    }
}

/*
 * Validates an inventory header: its Label must be non-empty, and the VendeurId from app settings
 * must be above zero.
 */
using FluentValidation;
using Qualatra.Core;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;

namespace Qualatra.Infrastructure.Validations
{
    public class InventaireValidator : AbstractValidator<Inventaire>
    {
        public InventaireValidator(IAppSettings appSettings)
        {
            var vendeurId = appSettings.VendeurId;
            RuleFor(x => x.Label).NotEmpty().WithMessage(Constants.InvLabelNotAvailable);
            // This rule tests the settings value read at construction, not a property of the
            // validated Inventaire, so it fails for every inventory while VendeurId is zero or
            // less.
            RuleFor(x => vendeurId).GreaterThan(0)
                .WithMessage(Constants.VendeurNotSpecified);
        }
    }

}

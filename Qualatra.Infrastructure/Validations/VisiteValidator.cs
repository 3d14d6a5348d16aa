using FluentValidation;
using Qualatra.Core;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;

namespace Qualatra.Infrastructure.Validations
{
    public class VisiteValidator : AbstractValidator<Visite>
    {
        public VisiteValidator(IAppSettings appSettings)
        {
            var vendeurId = appSettings.VendeurId;
            RuleFor(v => v.Tiers).NotNull().WithMessage(Constants.TiersNotAvailable);
            RuleFor(v => v.StatutVisite).NotNull().WithMessage(Constants.NotDefinedStatus);
            RuleFor(v => vendeurId).GreaterThan(0).WithMessage(Constants.VendeurNotSpecified);
        }
    }
}

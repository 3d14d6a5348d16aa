using FluentValidation;
using Qualatra.Core;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;

namespace Qualatra.Infrastructure.Validations
{
    public class TransactValidator : AbstractValidator<Transact>
    {
        public TransactValidator(IAppSettings appSettings)
        {
            var vendeurId = appSettings.VendeurId;
            RuleFor(t => t.Montant).NotEqual(0).WithMessage(Constants.MontantMustNotEqToZero);
            RuleFor(t => vendeurId).GreaterThan(0).WithMessage(Constants.VendeurNotSpecified);
            RuleFor(t => t.ModeId).GreaterThan(0).WithMessage(Constants.ModeNotSpecified);
        }
    }
}

/*
 * Rejects an inventory detail line unless its Qte is above zero, reporting the shared
 * QteMustGtZero message.
 */
using FluentValidation;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;

namespace Qualatra.Infrastructure.Validations
{
    public class InvDetailValidator : AbstractValidator<InventaireDetail>
    {
        public InvDetailValidator()
        {
            RuleFor(x => x.Qte).GreaterThan(0).WithMessage(Constants.QteMustGtZero);
        }
    }
}

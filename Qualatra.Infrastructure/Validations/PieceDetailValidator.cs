/*
 * Rejects a document detail line unless its Qte is above zero, reporting the shared QteMustGtZero
 * message.
 */
using FluentValidation;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;

namespace Qualatra.Infrastructure.Validations
{
    public class PieceDetailValidator : AbstractValidator<PieceDetail>
    {
        public PieceDetailValidator()
        {
            RuleFor(x => x.Qte).GreaterThan(0).WithMessage(Constants.QteMustGtZero);
        }
    }

}

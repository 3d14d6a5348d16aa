/*
 * Validates a Piece. It must have at least one detail line. When IsChrgDechrg is false, it must
 * also have both a Tiers and a ModePaiement.
 */
using FluentValidation;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;

namespace Qualatra.Infrastructure.Validations
{
    public class PieceValidator : AbstractValidator<Piece>
    {
        public PieceValidator()
        {
            RuleFor(x => x.Details.Count).GreaterThan(0).WithMessage(Constants.PieceMustHaveDetails);
            // if is sale document
            RuleFor(x => x.Tiers).NotNull().When(x => !x.IsChrgDechrg)
                .WithMessage(Constants.TiersNotAvailable);
            // Uses the same condition as the Tiers rule, so pieces with IsChrgDechrg set skip this
            // check.
            RuleFor(x => x.ModePaiement).NotNull().When(x => !x.IsChrgDechrg)
                .WithMessage(Constants.ModeNotAvailable);
        }
    }
}

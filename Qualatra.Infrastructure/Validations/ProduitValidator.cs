/*
 * Validates a product. Code and Designation must be non-empty, and every linked id or key must be
 * above zero, each with its own message so the user sees which field is missing.
 */
using FluentValidation;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;

namespace Qualatra.Infrastructure.Validations
{
    public class ProduitValidator : AbstractValidator<Produit>
    {
        public ProduitValidator()
        {
            RuleFor(x => x.Code).NotEmpty().WithMessage(Constants.EmptyCode);
            RuleFor(x => x.Designation).NotEmpty().WithMessage(Constants.EmptyDesign);
            // A value of zero fails here and in the key rules below, so an int key left at its
            // default counts as not chosen.
            RuleFor(x => x.TaxeId).GreaterThan(0).WithMessage(Constants.TaxeNotAvailable);
            RuleFor(x => x.EmplKey).GreaterThan(0).WithMessage(Constants.EmplNotAvailable);
            RuleFor(x => x.FamKey).GreaterThan(0).WithMessage(Constants.FamNotAvailable);
            RuleFor(x => x.MarqueKey).GreaterThan(0).WithMessage(Constants.MarqueNotAvailable);
            RuleFor(x => x.StatutKey).GreaterThan(0).WithMessage(Constants.StatutNotAvailable);
        }
    }

}

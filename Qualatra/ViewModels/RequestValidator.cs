/*
 * Validates an activation form's license request: full name and description must be non-empty, and
 * the email must pass IsValidEmail.
 */
using FluentValidation;
using Qualatra.Core.Extensions;

namespace Qualatra.ViewModels
{
    public class RequestValidator : AbstractValidator<ActivationFormPageViewModel>
    {
        public RequestValidator()
        {

            RuleFor(u => u.LicRequest.FullName).NotEmpty().WithMessage(a.k.azj(124776));

            // The rule targets the whole view model, so a failure is not attached to the Email
            // property.
            RuleFor(u => u)
                .Must(arr => arr.LicRequest.Email.IsValidEmail())
                .WithMessage("Email is not valid");

            RuleFor(u => u.LicRequest.Description).NotEmpty().WithMessage(a.k.azj(124549));
        }
    }
}

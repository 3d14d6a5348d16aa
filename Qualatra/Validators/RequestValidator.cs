/*
 * Checks the licence request on the activation form view model with FluentValidation, giving
 * localized messages for a missing full name or description and for an invalid email.
 */
using FluentValidation;
using Qualatra.Core.Extensions;
using Qualatra.Core.Resources;
using Qualatra.ViewModels;

namespace Qualatra.Validators
{
    public class RequestValidator : AbstractValidator<ActivationFormPageViewModel>
    {
        public RequestValidator()
        {
            RuleFor(x => x.LicRequest.FullName).NotEmpty().WithMessage(string.Format(AppResources.ValidationErrorRequired, AppResources.FullNameEtablissement));
            // Email is checked by a predicate over the whole view model with the IsValidEmail
            // extension, not by a property rule.
            RuleFor(arr => arr).Must(arr => arr.LicRequest.Email.IsValidEmail()).WithMessage(string.Format(AppResources.ValidationErrorInvalid, AppResources.EmailEtablissement));
            RuleFor(x => x.LicRequest.Description).NotEmpty().WithMessage(string.Format(AppResources.ValidationErrorRequired, AppResources.Description));
        }
    }
}

/*
 * Validates a Tiers. Nom is always required, and Type 2 adds further rules. A Type 2 record needs
 * a positive TarifId. It also needs a Code when the IsCodeClisRequired setting is on.
 */
using FluentValidation;
using Qualatra.Core;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;

namespace Qualatra.Infrastructure.Validations
{
    public class TiersValidator : AbstractValidator<Tiers>
    {
        private readonly IAppSettings settings;

        public TiersValidator(IAppSettings settings)
        {
            this.settings = settings;
            RuleFor(x => x.Nom).NotEmpty().WithMessage(Constants.EmptyName);
            // The rule targets the whole object because it depends on both Type and TarifId. Any
            // Type other than 2 passes at once.
            RuleFor(x => x).Must(a =>
            {
                if (a.Type != 2)
                    return true;
                else return a.TarifId > 0;
            }).WithMessage(Constants.TarifRequired);
            // IsCodeClisRequired is read each time the rule runs, so a settings change applies to
            // later validations. For example, Type 2 with the setting on and an empty Code fails
            // with EmptyCode.
            RuleFor(x => x).Must(a =>
            {
                switch (a.Type)
                {
                    case 2:
                        if (settings.IsCodeClisRequired)
                        {
                            return !string.IsNullOrEmpty(a.Code);
                        }
                        // With the setting off, control breaks out to the final return, so the
                        // record passes.
                        break;
                    default:
                        return true;
                }

                return true;
            }).WithMessage(Constants.EmptyCode);
        }

    }

}

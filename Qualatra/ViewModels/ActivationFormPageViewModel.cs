/*
 * Collects a LicRequest on a form page, validates it and hands it back to the page that opened
 * this one. Initialize swaps the empty request made in the constructor for one passed in under
 * Constants.DataParam. OnOkCommand validates the whole view model. On failure it puts the error
 * messages in ValidSummary; on success it navigates back with the request under that same key.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using FluentValidation;
using FluentValidation.Results;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Qualatra.Core;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;
using Qualatra.Infrastructure.ViewModels;

namespace Qualatra.ViewModels
{
    public class ActivationFormPageViewModel : NavigationViewModel
    {
        protected IValidator Validator;
        private LicRequest _mlicRequest;
        private DelegateCommand _moKCommand;
        protected ValidationResult ValidationResults;
        private string _mvalidSummary;


        public ActivationFormPageViewModel(INavigationService navigationService,
            IAppSettings appSettings, RequestValidator validator)
            : base(navigationService, appSettings)
        {
            Title = "تسجيل طلب اشتراك جديد";
            LicRequest = new LicRequest();
            Validator = validator;
        }

        public LicRequest LicRequest
        {
            get => _mlicRequest;
            set => SetProperty(ref _mlicRequest, value);
        }

        protected override void Initialize(INavigationParameters parameters)
        {
            // With no parameters the empty LicRequest from the constructor stays in place.
            if (!parameters.Any()) return;

            if (parameters.ContainsKey(Constants.DataParam))
                Unpacking((LicRequest)parameters[Constants.DataParam]);
        }

        private void Unpacking(LicRequest item)
        {
            LicRequest = item;
        }

        public DelegateCommand OnOkCommand => _moKCommand ??= new DelegateCommand(Ok);

        private async void Ok()
        {
            // The validator is given this view model rather than LicRequest, so its rules must
            // target this type's properties.
            ValidationResults = await Validator.ValidateAsync(new ValidationContext<ActivationFormPageViewModel>(this));

            if (!ValidationResults.IsValid)
            {
                var stringBuilder = new StringBuilder();
                // Each message ends with a line break, so two failures "A" and "B" give "A\nB\n".
                foreach (var failure in ValidationResults.Errors) stringBuilder.AppendLine(failure.ErrorMessage);
                ValidSummary = stringBuilder.ToString();
                return;
            }

            // Sending the request back under Constants.DataParam lets the previous page read it
            // with the same key that Initialize reads here.
            var paramater = new NavigationParameters
            {
                { Constants.DataParam, LicRequest }
            };

            await NavigationService.GoBackAsync(paramater);
        }

        public string ValidSummary
        {
            get => _mvalidSummary;
            set => SetProperty(ref _mvalidSummary, value);
        }
    }
}

/*
 * Drives a generic page that asks the user for one value. Navigation parameters set the prompt
 * label, whether the entry is text, and whether it is a password. OkCommand then returns the typed
 * value to the previous page.
 */
using Prism.Commands;
using Prism.Navigation;
using Qualatra.Core;
using Qualatra.Core.Helpers;

namespace Qualatra.Infrastructure.ViewModels
{
    public class UserInputPageViewModel : NavigationViewModel
    {
        public UserInputPageViewModel(INavigationService navigationService,
                                      IAppSettings appSettings)
            : base(navigationService, appSettings)
        {
        }
        protected override void Initialize(INavigationParameters parameters)
        {
            if (parameters.ContainsKey(Constants.TitleParam))
            {
                // Label and entry type are set only when both the title and the text-type flag are
                // present. Otherwise the page keeps its defaults.
                if (!parameters.ContainsKey(Constants.IsTypeTextParam)) return;
                var title = parameters.GetValue<string>(Constants.TitleParam);
                var fieldType = parameters.GetValue<bool>(Constants.IsTypeTextParam);
                Label = title;
                IsEntryTypeText = fieldType;
                // The password flag is optional; when absent, IsPassword stays false.
                if (parameters.ContainsKey(Constants.IsEntryPwdParam))
                {
                    IsPassword = parameters.GetValue<bool>(Constants.IsEntryPwdParam);
                }
            }
        }
        private bool isEntryTypeText;
        public bool IsEntryTypeText
        {
            get => isEntryTypeText;
            set => SetProperty(ref isEntryTypeText, value);
        }

        private bool isPassword;

        public bool IsPassword
        {
            get => isPassword;
            set => SetProperty(ref isPassword, value);
        }


        private string label;

        public string Label
        {
            get => label;
            set => SetProperty(ref label, value);
        }

        private DelegateCommand okCommand;

        /// <summary>
        /// The command is created on first access and cached, so bindings always get the same
        /// instance.
        /// </summary>
        public DelegateCommand OkCommand =>
            okCommand ?? (okCommand = new DelegateCommand(async () =>
            {
                INavigationParameters navigationParameters = new NavigationParameters
                {
                    { Constants.UserInput, UserInput}
                };

                // The caller receives UserInput under the Constants.UserInput key; it is null if
                // the user typed nothing.
                await NavigationService.GoBackAsync(navigationParameters);
            }));

        private string userInput;

        public string UserInput
        {
            get => userInput;
            set => SetProperty(ref userInput, value);
        }
    }

}

/*
 * Lists configuration items for the user to pick and returns the chosen one to the previous page.
 * On initialization, configs come from Dropbox when AppSettings.DataStorage equals
 * Constants.DataStorageDbx and from FTP otherwise. Each returned item is appended to the Configs
 * collection the view binds to. A failed or empty fetch, or a thrown exception, shows a problem
 * toast instead. Picking an item runs SelectConfigCommand, which navigates back with the item's
 * file path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Prism.Commands;
using Prism.Navigation;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Services;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;

namespace Qualatra.ViewModels
{
    public class ConfigsLstPageViewModel : NavigationViewModel
    {
        private readonly IFtpService _ftpService;
        private readonly IDropBoxService _drop;
        private readonly IConnectivityService _connectivityService;
        private readonly INotifUserService _notifUserService;
        private ICommand _selectConfigCommand;
        private ObservableCollection<ConfigItem> _configs;


        /// <summary>
        /// The aggregate supplies every dependency: navigation and app settings go to the base
        /// class, and the storage and notification services go into fields.
        /// </summary>
        public ConfigsLstPageViewModel(IDependencyAg dependencyAg) : base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
            _ftpService = dependencyAg.FtpService;
            _drop = dependencyAg.DropBoxService;
            _connectivityService = dependencyAg.ConnectivityService;
            _notifUserService = dependencyAg.NotifUserService;
        }

        /// <summary>
        /// Created on first access, so every binding gets the same command.
        /// </summary>
        public ICommand SelectConfigCommand => _selectConfigCommand ??= new DelegateCommand<object>(SelectConfig);

        /// <summary>
        /// Ignores a parameter that is not a ConfigItem; otherwise goes back and hands its file
        /// path to the previous page under Constants.DataParam.
        /// </summary>
        private async void SelectConfig(object a)
        {
            if (!(a is ConfigItem model)) return;
            var navParams = new NavigationParameters();
            navParams.Add(Constants.DataParam, model.FileNamePath);
            await NavigationService.GoBackAsync(navParams);
        }

        /// <summary>
        /// Created on first access and only appended to here, so the view keeps one instance and
        /// sees each addition through collection change notifications.
        /// </summary>
        public ObservableCollection<ConfigItem> Configs => _configs ??= new ObservableCollection<ConfigItem>();

        /// <summary>
        /// Because this is async void, exceptions thrown after an await cannot reach the caller, so
        /// the catch below is where load failures are reported.
        /// </summary>
        protected override async void Initialize(INavigationParameters parameters)
        {
            try
            {
                // GET ALL CONFIGS, from the storage in use
                var opGetAllConfigs = AppSettings.DataStorage == Constants.DataStorageDbx
                    ? await _drop.ReceiveConfigsFiles()
                    : await _ftpService.GetConfigsListEx();
                // Warns and stops on a failed result, no list or an empty list.
                if (!opGetAllConfigs.Success || !(opGetAllConfigs?.Data is IEnumerable<ConfigItem> allConfigs) || !allConfigs.Any())
                {
                    // The toast shows the operation's own formatted messages, so the user sees
                    // what the storage service reported.
                    _notifUserService.DisplayToast(Constants.ImportConfigsTitle, opGetAllConfigs.GetAllMessagesFormatted(), Constants.NotifType.NtProblem);
                    return;
                }

                foreach (var item in allConfigs)
                    Configs.Add(item);
            }
            catch (Exception e)
            {
                // Unexpected errors use the same title and problem type, with the exception
                // message as the text.
                _notifUserService.DisplayToast(Constants.ImportConfigsTitle, e.Message, Constants.NotifType.NtProblem);
            }
        }

        private string _connectionState;
        public string ConnectionState
        {
            get => _connectionState;
            set => SetProperty(ref _connectionState, value);
        }
    }
}

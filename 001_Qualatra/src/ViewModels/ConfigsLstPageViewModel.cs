using System;
using System.Collections.ObjectModel;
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

        public ObservableCollection<ConfigItem> Configs => _configs ??= new ObservableCollection<ConfigItem>();

        protected override async void Initialize(INavigationParameters parameters)
        {
            try
            {
                // Clears the stored connection before loading, so it stays "NULL" even when the
                // load fails and no entry is picked.
                AppSettings.DefaultConnexion = "NULL";
                // GET ALL CONFIGS
                var opGetAllConfigs = await _drop.ReadFtpConfigs();
                // Warns and stops on a failed result, non-array data or an empty list, so the
                // local data is refreshed only when there are entries to show.
                if (!opGetAllConfigs.Success || !(opGetAllConfigs?.Data is ConfigItem[] allConfigs) || allConfigs.Length <= 0)
                {
                    _notifUserService.NotifyWithTitle(AppResources.Global_OperationTitleFail, opGetAllConfigs?.Message ?? AppResources.GetAllConfig_Fail);
                    return;
                }

                // Waits for the refresh to finish before filling Configs, so the list is shown
                // only after the local data is rebuilt.
                await _drop.UpdateDb(clean: true);
                foreach (var item in allConfigs)
                    Configs.Add(item);
            }
            catch (Exception e)
            {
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

/*
 * A generic finder view model that lists entities matching the Keywords text and returns the
 * chosen one to the previous page. Keywords arrive either as a finder keyword parameter at
 * initialization or as a barcode parameter passed to CollectData, which then reloads the list. The
 * barcode command checks camera permission before opening the scanner page. Selecting an item
 * navigates back carrying only the entity's id.
 */
using System;
using System.Linq;
using Prism.Navigation;
using Qualatra.Infrastructure.ViewModels;
using Qualatra.Core.Entities.Interfaces;
using Qualatra.Core.Helpers;
using Prism.Commands;
using System.Windows.Input;
using Qualatra.Core.Extensions;
using Qualatra.Infrastructure.Interfaces;
using System.Threading.Tasks;

namespace Qualatra.ViewModels
{
    public abstract partial class EntityFinderBase<TEntity> : ListViewModel<TEntity>
        where TEntity : class, IEntityEx, ISentable
    {
        private readonly IPermissionService permissionService;
        private bool strictMode;
        private string keywords;

        public bool StrictMode
        {
            get => strictMode;
            set => SetProperty(ref strictMode, value);
        }

        public string Keywords
        {
            get => keywords;
            set => SetProperty(ref keywords, value);
        }

        ICommand selectEntityCommand;
        /// <summary>
        /// Created lazily on first access and reused afterwards; the parameter may be a whole
        /// entity or a bare id, and GoBack handles both.
        /// </summary>
        public ICommand SelectEntityCommand => selectEntityCommand
            ?? (selectEntityCommand = new DelegateCommand<object>(async id => await GoBack(id).ConfigureAwait(false)));

        protected EntityFinderBase(IDependencyAg dependencyAg) : base(dependencyAg)
        {
            permissionService = dependencyAg.PermissionService;
        }

        protected override void Initialize(INavigationParameters parameters)
        {
            // Keywords are assigned before base.Initialize runs, so any work the base does there
            // already sees them.
            if (parameters.ContainsKey(Constants.FinderKeywordParam))
                Keywords = (string)parameters[Constants.FinderKeywordParam];
            base.Initialize(parameters);
        }

        DelegateCommand barcodeSearchCommand;
        public DelegateCommand BarcodeSearchCommand => barcodeSearchCommand ?? (barcodeSearchCommand = new DelegateCommand(async () => await BarCodeScan().ConfigureAwait(false)));

        protected override void CollectData(INavigationParameters parameters)
        {
            // For null parameters the null-conditional yields null, and the comparison with true
            // treats that the same as an empty set.
            if (parameters?.Any() != true) return;
            if (parameters.ContainsKey(Constants.BarcodeParam))
            {
                Keywords = (string)parameters[Constants.BarcodeParam];
                // The scanned code replaces any typed keywords, and the list reloads through
                // InitializePage.
                InitializePage();
                return;
            }
        }

        /// <summary>
        /// Goes back with the picked entity's id; the command parameter is the entity or its id.
        /// </summary>
        private Task<INavigationResult> GoBack(object item)
            => NavigationService.GoBackAsync(new NavigationParameters { { Constants.SelectedEntityIdParam, item is TEntity entity ? entity.Id : item } });

        /// <summary>
        /// Opens the scanner when the camera is allowed; the code comes back as BarcodeParam.
        /// </summary>
        private async Task BarCodeScan()
        {
            // Any status other than Granted does nothing and shows no message.
            if (await permissionService.CheckStatus(Constants.PermissionEnum.Camera) == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                await NavigationService.NavigateAsync(Pages.PopScanPage);
        }

        void InitializePage()
        {
            // Load runs only when HasValue accepts Keywords; otherwise the current list is left as
            // it is.
            if (Keywords.HasValue())
                Load();
        }
    }
}

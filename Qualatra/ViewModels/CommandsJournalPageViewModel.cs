/*
 * Shows a list of Piece records loaded by the ListViewModel base, with Tiers and Type included and
 * filtered by the current CmdsFilters. Each piece's IsLivree flag can be switched after a
 * confirmation dialog; the change is saved through the piece data service and the list is then
 * reloaded. Creating from a piece, printing and filtering each navigate to another page, and the
 * results of printing and filtering return through CollectData. The view model subscribes to
 * BlCreatedEvent in the constructor and unsubscribes in Destroy, and the handler marks the
 * matching piece delivered without asking.
 */
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Qualatra.Core.Security;
using Qualatra.Core.Services.Data;
using Qualatra.Core.Events;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Core.Entities;
using Qualatra.Infrastructure.ViewModels;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Entities.Filters;

namespace Qualatra.ViewModels
{
    public class CommandsJournalPageViewModel : ListViewModel<Piece>
    {
        public  CommandsJournalPageViewModel(IDependencyAg dependencyAg,
                                            IPieceDataService pieceDataService)
            : base(dependencyAg)
        {
            Title = Constants.CmdsNonLivrees;
            _pieceDataService = pieceDataService;
            _licenceManager = dependencyAg.LicenseManager;
            _printingService = dependencyAg.PrintingService;
            // The setter runs Load only when SetProperty reports a change, so assigning the value
            // the field already holds does not load anything.
            SelectedIndex = 0;
            EventAggregator.GetEvent<BlCreatedEvent>().Subscribe(BlCreated);
            // GetWhereArray reads Filters, so Filters must be set before any Load runs.
            Filters = new CmdsFilters();
        }

        protected override string AddPageName => Pages.PieceEditPage;
        protected override string EditPageName => Pages.PieceEditPage;
        protected override string ShowPageName => Pages.PieceShowPage;
        protected override Constants.SrcSynch DataToSynch => Constants.SrcSynch.Piece;
        /// <summary>
        /// Where clauses are rebuilt from the current Filters on every load, so a filter returned
        /// in CollectData takes effect at the next Load.
        /// </summary>
        protected override IList<Expression<Func<Piece, bool>>> GetWhereArray()
        {
            return Filters.GetWhereFiltersArray();
        }


        int _SelectedIndex;
        public int SelectedIndex
        {
            get => _SelectedIndex;
            set
            {
                // Changing the index reloads the list; setting the same index again does nothing.
                if (SetProperty(ref _SelectedIndex, value))
                {
                    Load();
                }
            }
        }

        /// <summary>
        /// An unknown id is ignored. Because cmd is typed as Piece, the call resolves to the
        /// SetLivStatus(Piece, bool) overload with confirmRequ false, so the piece is marked
        /// delivered, saved and reloaded without a dialog.
        /// </summary>
        private void BlCreated(int id)
        {
            if (_pieceDataService.GetById<Piece>(id) is Piece cmd)
                SetLivStatus(cmd);
        }
        protected override Expression<Func<Piece, object>>[] GetIncludes()
        {
            return new Expression<Func<Piece, object>>[]
            {
                x => x.Tiers,
                x => x.Type,
            };
        }

        private DelegateCommand<object> _CreateBlCommand;
        public DelegateCommand<object> CreateBlCommand =>
            _CreateBlCommand ?? (_CreateBlCommand = new DelegateCommand<object>(CreateBl));
        /// <summary>
        /// Navigates to the edit page, which builds a delivery note from the order. The actual
        /// creation is reported back through BlCreatedEvent.
        /// </summary>
        private async void CreateBl(object obj)
        {
            // A parameter that is not a Piece makes this cast throw.
            var piece = (Piece)obj;
            var param = new NavigationParameters { { Constants.CreateFromPieceIdParam, piece.Id } };
            var result = await NavigationService.NavigateAsync(Pages.PieceEditPage, param);
        }

        private DelegateCommand<object> _SetLivStatusCommand;
        public DelegateCommand<object> SetLivStatusCommand =>
            _SetLivStatusCommand ?? (_SetLivStatusCommand = new DelegateCommand<object>(SetLivStatus));

        /// <summary>
        /// The command parameter is used when it is a Piece; otherwise the action falls back to
        /// SelectedEntity. If both are absent, nothing happens. A delivered piece is set back to
        /// not delivered, and any other piece is marked delivered. Both directions ask for
        /// confirmation first.
        /// </summary>
        private void SetLivStatus(object obj)
        {
            switch (obj)
            {
                // A type pattern never matches null, so a null parameter goes to the default
                // branch.
                case Piece cmd when cmd != null:
                    {
                        if (cmd.IsLivree) SetNotLiv(cmd);
                        else SetLivStatus(cmd, true);
                        break;
                    }
                default:
                    {
                        if (SelectedEntity != null)
                        {
                            if (SelectedEntity.IsLivree) SetNotLiv(SelectedEntity);
                            else SetLivStatus(SelectedEntity, true);
                        }
                        break;
                    }
            }
        }

        private async void SetLivStatus(Piece cmd, bool confirmRequ = false)
        {
            // When confirmRequ is false the dialog is skipped entirely, which is the path used by
            // BlCreated.
            if (!confirmRequ ||
                await NotifUserService.DisplayConfirmDialogAsync(Constants.CmdSynchTitle, Constants.CmdSynchMarkAsLiv))
            {
                // The flag is changed in memory before Update. If Update returns false, the entity
                // keeps the new value and the list is not reloaded.
                cmd.IsLivree = true;

                if (_pieceDataService.Update(cmd))
                {
                    Load();
                }
            }
        }
        private async void SetNotLiv(Piece cmd)
        {
            if (await NotifUserService.DisplayConfirmDialogAsync(Constants.CmdSynchTitle, Constants.CmdSynchMarkAsNotLiv))
            {
                cmd.IsLivree = false;

                if (_pieceDataService.Update(cmd))
                {
                    Load();
                }
            }
        }

        DelegateCommand _ImportCommandsCommand;
        public DelegateCommand ImportCommandsCommand =>
            _ImportCommandsCommand ?? (_ImportCommandsCommand = new DelegateCommand(ImportCommands));

        /// <summary>
        /// The list is reloaded only after ReceiveCommandes completes, so the imported pieces
        /// appear in it.
        /// </summary>
        async void ImportCommands()
        {
            await SynchService.ReceiveCommandes();

            Load();
        }

        async Task<bool> AreYouSureToImport()
        {
            return await NotifUserService.DisplayConfirmDialogAsync(Constants.TitleImport, Constants.ImportCmdListMessage);
        }

        public override void Destroy()
        {
            EventAggregator.GetEvent<BlCreatedEvent>().Unsubscribe(BlCreated);
        }

        /// <summary>
        /// Uses the same parameter fallback as SetLivStatus before opening the print options
        /// page. Printing itself runs when PrintParams come back through CollectData.
        /// </summary>
        protected override async void PrintItem(object obj)
        {
            // If obj is not a Piece, the print falls back to SelectedEntity, and the page opens
            // only when one of them is non-null.
            var cmd = obj as Piece ?? SelectedEntity;
            if (cmd != null)
            {
                var param = new NavigationParameters { { Constants.PrintContextParam, Constants.EnumPrintContext.Doc }, { Constants.IdParam, cmd.Id } };
                var result = await NavigationService.NavigateAsync(Pages.PopPrintParamsPage, param);
            }
        }

        /// <summary>
        /// A successful print shows nothing. A failed print shows a toast containing every message
        /// from the result.
        /// </summary>
        void PrintCmd(int id, PrintParams pParams)
        {
            var result = _printingService.PrintPiece(id, pParams);
            if (result.Success == false)
            {
                NotifUserService.DisplayToast(Constants.TitlePrint, result.GetAllMessagesFormatted());
            }
        }

        /// <summary>
        /// Parameters are handled only after the base class has processed them. The filter key is
        /// the filter context name, which the filter page sends back. A returned filter takes precedence over print parameters
        /// when both are present.
        /// </summary>
        protected override void CollectData(INavigationParameters parameters)
        {
            base.CollectData(parameters);
            // An empty parameter set returns here, after the base class has already seen it.
            if (!parameters.Any()) return;
            // The key is the string form of the enum value and matches the key DisplayFilers uses
            // when sending Filters out.
            string key = $"{Constants.FilterContext.Cmds}";

            if (parameters.ContainsKey(key))
            {
                Filters = (CmdsFilters)parameters[key];
                ReloadItems();
            }
            else if (parameters.ContainsKey(Constants.PrintParams))
            {
                var pParams = (PrintParams)parameters[Constants.PrintParams];
                // The printed id comes from PrintParams.EntityId rather than the selection, so the
                // print matches the piece that opened the print page even if the selection changed
                // since then.
                PrintCmd(pParams.EntityId, pParams);
            }
        }
        private void ReloadItems() => Load();

        private CmdsFilters _Filters;
        public CmdsFilters Filters
        {
            get => _Filters;
            set => SetProperty(ref _Filters, value);
        }
        public async override void DisplayFilers()
        {
            // The current Filters are sent under the same key that CollectData looks for, so the
            // filter page can return the edited filters under that key.
            var param = new NavigationParameters { { $"{Constants.FilterContext.Cmds}", Filters } };
            var res = await NavigationService.NavigateAsync(Pages.FiltersPage, param);
        }
        readonly IPieceDataService _pieceDataService;
        readonly ILicenseManager _licenceManager;
        readonly IPrintingService _printingService;
    }
}

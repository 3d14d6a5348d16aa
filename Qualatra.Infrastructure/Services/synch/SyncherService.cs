/*
 * Runs data synchronization strategies chosen by flags and reports their combined messages to the
 * user. Synch opens a loading indicator from the notification service and awaits
 * RunSelectedStrategies. That method calls each selected strategy one after another in a fixed
 * order, passing the same id list to each. Each strategy's formatted messages go into one buffer,
 * which is shown in a single dialog at the end; if an exception is thrown, its message is shown
 * instead. The loading indicator is hidden in a finally block, and SynchProcessor holds a strategy
 * instance created from its type parameter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Qualatra.Core.Helpers;
using static Qualatra.Core.Helpers.Constants;
using Qualatra.Core.Interfaces.Synch;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.Interfaces;

namespace Qualatra.Infrastructure.Services.synch
{
    public class SyncherService : ISyncherService
    {
        /// <summary>
        /// Each of the seven strategy fields serves one SrcSynch flag, and RunSelectedStrategies
        /// maps each flag to its field.
        /// </summary>
        private readonly IPieceSynchStrategy _pieceSynchStrategy;
        private readonly ITransactSynchStrategy _transactSynchStrategy;
        private readonly IInvsSynchStrategy _invsSynchStrategy;
        private readonly IVisiteSynchStrategy _visiteSynchStrategy;
        private readonly ITiersSynchStrategy _tiersSynchStrategy;
        private readonly IProductSynchStrategy _productSynchStrategy;
        private readonly IChargSynchStrategy _chargSynchStrategy;
        private readonly INotifUserService _notifUserService;
        private readonly IDataService _dataService;

        public SyncherService(IPieceSynchStrategy pieceSynchStrategy,
                              ITransactSynchStrategy transactSynchStrategy,
                              IInvsSynchStrategy invsSynchStrategy,
                              IVisiteSynchStrategy visiteSynchStrategy,
                              ITiersSynchStrategy tiersSynchStrategy,
                              IProductSynchStrategy productSynchStrategy,
                              IChargSynchStrategy chargSynchStrategy,                              
                              INotifUserService notifUserService,
                              IDataService dataService)
        {
            _notifUserService = notifUserService;
            _dataService = dataService;
            _pieceSynchStrategy = pieceSynchStrategy;
            _transactSynchStrategy = transactSynchStrategy;
            _invsSynchStrategy = invsSynchStrategy;
            _visiteSynchStrategy = visiteSynchStrategy;
            _tiersSynchStrategy = tiersSynchStrategy;
            _productSynchStrategy = productSynchStrategy;
            _chargSynchStrategy = chargSynchStrategy;
        }

        /// <summary>
        /// srcSynch may combine several flags. For example, Piece | Tiers runs the piece strategy
        /// and then the tiers strategy, and every other strategy is skipped.
        /// </summary>
        public async Task Synch(SrcSynch srcSynch, IList<int> ids = null)
        {
            {
                // The using declaration disposes the loading handle when this inner block ends,
                // which is after the awaited run has finished.
                using var progress = _notifUserService.DisplayLoading(Constants.Synching);

                await RunSelectedStrategies(srcSynch, ids);
            }
        }

        private async Task RunSelectedStrategies(SrcSynch srcSynch, IList<int> ids = null)
        {
            try
            {
                // Messages are appended in the order of the checks below, so the dialog lists
                // results in the order Piece, Transact, Invs, Visites, Tiers, Produits, Charg.
                var sb = new StringBuilder();

                if (srcSynch.HasFlag(SrcSynch.Piece))
                {
                    // Each strategy is awaited before the next check, so no two strategies run at
                    // the same time.
                    OperationResults operationResults = await _pieceSynchStrategy.Synch(ids);
                    sb.Append(operationResults.GetAllMessagesFormatted());
                }

                if (srcSynch.HasFlag(SrcSynch.Transact))
                {
                    OperationResults operationResults = await _transactSynchStrategy.Synch(ids);
                    sb.Append(operationResults.GetAllMessagesFormatted());
                }
                
                if (srcSynch.HasFlag(SrcSynch.Invs))
                {
                    OperationResults operationResults = await _invsSynchStrategy.Synch(ids);
                    sb.Append(operationResults.GetAllMessagesFormatted());
                }

                if (srcSynch.HasFlag(SrcSynch.Visites))
                {
                    OperationResults operationResults = await _visiteSynchStrategy.Synch(ids);
                    sb.Append(operationResults.GetAllMessagesFormatted());
                }

                if (srcSynch.HasFlag(SrcSynch.Tiers))
                {
                    var operationResults = await _tiersSynchStrategy.Synch(ids);
                    sb.Append(operationResults.GetAllMessagesFormatted());
                }

                if (srcSynch.HasFlag(SrcSynch.Produits))
                {
                    var operationResults = await _productSynchStrategy.Synch(ids);
                    sb.Append(operationResults.GetAllMessagesFormatted());
                }

                if (srcSynch.HasFlag(SrcSynch.Charg))
                {
                    var operationResults = await _chargSynchStrategy.Synch(ids);
                    sb.Append(operationResults.GetAllMessagesFormatted());
                }

                await _notifUserService.DisplayDialogAsync(Constants.TitleSynchronization, sb.ToString());
            }
            catch (Exception ex)
            {
                // A throw from any strategy skips the strategies after it, and the messages
                // already gathered in sb are not shown; only the exception message appears.
                await _notifUserService.DisplayDialogAsync(Constants.TitleSynchronization, ex.Message);
            }
            finally
            {
                // This runs after either dialog, so the indicator is hidden whether or not a
                // strategy failed.
                _notifUserService.HideLoading();
            }
        }
    }

    public class SynchProcessor<TSp> where TSp : ISynchStrategy, new()
    {
        /// <summary>
        /// The new() constraint lets each processor build its own TSp instance when it is
        /// constructed, held only through the ISynchStrategy interface.
        /// </summary>
        private ISynchStrategy _synchStrategy = new TSp();
    }
}

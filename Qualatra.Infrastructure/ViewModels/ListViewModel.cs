/*
 * Shows a paged, sortable list of one entity type and runs add, edit, show, delete, sync and
 * mark-as-not-sent actions on it. Load clears Items, fetches the first page and then takes the
 * total from a separate count query; both queries use the same where-list. LoadMoreItems appends
 * later pages, using the number of items already loaded as the offset. The sort state is read from
 * SortHelper during Initialize, can be replaced by a SortParam navigation parameter, and is sent
 * out again by ShowSortPage. The constructor subscribes to EntitySavedEvent and Destroy
 * unsubscribes, so the two must be paired.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Entities.Interfaces;
using Qualatra.Core.Events;
using Qualatra.Core.Helpers;
using static Qualatra.Core.Helpers.Constants;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.Interfaces;
using Xamarin.Forms;

namespace Qualatra.Infrastructure.ViewModels
{
    /// <summary>
    /// Subclasses supply the add, edit and show page names and the sync source through the abstract
    /// members. TEntity is used for its Id and its IsSent flag.
    /// </summary>
    public abstract class ListViewModel<TEntity> : NavigationViewModel, IDestructible
        where TEntity : class, IEntityEx, ISentable
    {
        protected readonly IUserManagerService UserManager;
        protected INotifUserService NotifUserService;
        protected readonly IEventAggregator EventAggregator;
        protected readonly ISynchService SynchService;
        protected IDataService DataService;
        protected readonly ISyncherService SyncherService;

        private TEntity _selectedEntity;
        public TEntity SelectedEntity
        {
            get => _selectedEntity;
            set
            {
                // Commands are re-evaluated after every assignment, even when the value did not
                // change, because the result of SetProperty is ignored.
                SetProperty(ref _selectedEntity, value);
                RaiseCanExecuteChanges();
            }
        }

        private ObservableRangeCollection<TEntity> _items = new ObservableRangeCollection<TEntity>();
        /// <summary>
        /// The setter raises no change notification, so Load clears and refills this same instance
        /// rather than replacing it.
        /// </summary>
        public ObservableRangeCollection<TEntity> Items
        {
            get => _items;
            set => _items = value;
        }

        private int _itemsCount;
        /// <summary>
        /// Holds the total number of matching rows from GetItemCount, not Items.Count, which covers
        /// only the pages loaded so far.
        /// </summary>
        public int ItemsCount
        {
            get => _itemsCount;
            set => SetProperty(ref _itemsCount, value);
        }

        /// <summary>
        /// The EntitySavedEvent subscription made here stays active until Destroy removes it.
        /// </summary>
        protected ListViewModel(IDependencyAg dependencyAg) : base(dependencyAg.NavigationService,dependencyAg.AppSettings)
        {
            DataService = dependencyAg.DataService;
            NotifUserService = dependencyAg.NotifUserService;
            EventAggregator = dependencyAg.EventAggregator;
            SynchService = dependencyAg.SynchService;
            EventAggregator.GetEvent<EntitySavedEvent>().Subscribe(EntityListChanged);
            SyncherService = dependencyAg.SyncherService;
            UserManager = dependencyAg.UserManager;
            
        }


        //sort
        protected string ContextSort = "Maintenance" + typeof(TEntity).Name + "VM";

        private string _sortfieldId;

        /// <summary>
        /// Id string that SortHelper.GetSortField resolves into Sortfield. ShowSortPage sends it
        /// out and OnNewSortParam takes it back.
        /// </summary>
        protected string SortfieldId
        {
            get => _sortfieldId;
            set => _sortfieldId = value;
        }

        private Constants.Sorted _sortType;

        protected Constants.Sorted SortType
        {
            get => _sortType;
            set => _sortType = value;
        }

        private Expression<Func<TEntity, object>> _sortfield;

        /// <summary>
        /// Ordering expression that OrderBy hands to every paged query, so a change here affects
        /// the next Load.
        /// </summary>
        protected Expression<Func<TEntity, object>> Sortfield
        {
            get => _sortfield;
            set => _sortfield = value;
        }

        private void EntityListChanged(string entityName)
        {
            // Compares simple type names, so an event carrying "Customer" reloads only a
            // ListViewModel whose TEntity is named Customer.
            if(entityName == typeof(TEntity).Name)
                Load();
        }
        
        
        //------------------------------------------------------------------------------
        // ListView loading (item count, and load more)
        //------------------------------------------------------------------------------
        protected virtual IList<Expression<Func<TEntity, bool>>> GetWhereArray()
        {

            // The default filter holds one lambda, x => true, so the list is never empty. A new
            // list is built on each call, and GetSynchFilterPredicate relies on that when it
            // appends to the result.
            var ret = new List<Expression<Func<TEntity, bool>>>();

            var paramExpr = Expression.Parameter(typeof(TEntity), "x");
            ret.Add(Expression.Lambda<Func<TEntity, bool>>(Expression.Constant(true),paramExpr));

            return ret;
        }
        
        protected virtual int GetItemCount()
        {
            // Uses the same where-list as GetItems, so ItemsCount matches the full result set
            // being paged.
            return DataService.Count<TEntity>(GetWhereArray());
        }

        protected virtual IEnumerable<TEntity> GetItems(int start = 0)
        {
            // start is the row offset and each page holds Constants.PageSize rows. After two pages
            // are loaded, Items.Count is twice the page size and the next page begins there.
            return DataService.Get<TEntity>(GetWhereArray(),OrderBy(), GetSortOrder(),start,Constants.PageSize,GetIncludes());
        }

        protected virtual Expression<Func<TEntity, object>> OrderBy()
        {
            return Sortfield;
        }

        protected virtual Constants.Sorted GetSortOrder()
        {
            return SortType;
        }

        protected virtual Expression<Func<TEntity, object>>[] GetIncludes()
        {
            // Null means no related data is included. Override to return the navigation
            // expressions the list needs.
            return null;
        }

        private DelegateCommand _loadMoreItemsCommand;
        public DelegateCommand LoadMoreItemsCommand => 
            _loadMoreItemsCommand ??= new DelegateCommand(LoadMoreItems);
        
        protected virtual void LoadMoreItems()
        {
            // Relies on Items growing only through these pages, because Items.Count is used as the
            // offset. The Add action lets a bound list treat the new rows as an append.
            Items.AddRange(GetItems(Items.Count),NotifyCollectionChangedAction.Add);
        }
        
        protected override void Initialize(INavigationParameters parameters)
        {
            
            // Restores the sort saved for ContextSort. The third value must be an expression over
            // TEntity for the cast below to succeed.
            var (field, sorttype, obj) = SortHelper.GetSortInfos(ContextSort);

            SortfieldId = field;
            SortType = (Constants.Sorted)sorttype;
            Sortfield = (Expression<Func<TEntity, object>>)obj;

            // ExtraInit runs after the sort state is set and before base.Initialize, so overrides
            // can already see Sortfield.
            ExtraInit();

            base.Initialize(parameters);
        }

        protected override void CollectData(INavigationParameters parameters)
        {
            base.CollectData(parameters);

            // The key is optional; navigating here without it leaves the current sort in place.
            if (parameters.ContainsKey(Constants.SortParams))
            {
                
                OnNewSortParam((SortParam) parameters[Constants.SortParams]);
            }
        }

        private void OnNewSortParam(SortParam sortParam)
        {
            // A null parameter keeps the existing sort and skips the reload.
            if (sortParam == null)
                return;

            var sorttypeId = sortParam.SorttypeId;

            SortType = (Constants.Sorted) sorttypeId;

            SortfieldId = sortParam.SortFieldId;

            // The expression is resolved again from the id within the same ContextSort, so field
            // ids belong to the context that issued them.
            Sortfield = GetSortFieldExpr(SortfieldId);

            // Reloads from offset zero, because pages already loaded were ordered under the old
            // sort.
            Load();
        }

        protected Expression<Func<TEntity,object>> GetSortFieldExpr(string sortFieldId)
            => (Expression<Func<TEntity, object>>)SortHelper.GetSortField(ContextSort, sortFieldId);

        public override void Load()
        {
            // Clearing the selection first also refreshes the command states through the
            // SelectedEntity setter.
            SelectedEntity = default(TEntity);
            
            Items.Clear();
            // Items is empty at this point, so this fetches the first page at offset zero.
            LoadMoreItems();
            // The count is a separate query that runs after the page is fetched.
            ItemsCount = GetItemCount();

        }
        
        protected virtual void ExtraInit()
        {
        }
        //------------------------------------------------------------------------------
        // CRUD operations
        //------------------------------------------------------------------------------
        protected virtual async void AddItem()
        {
            // Opens the add page non-modally, with animation controlled by UseAnimation.
            await NavigationService.NavigateAsync(AddPageName, useModalNavigation: false, animated:UseAnimation);
        }
        
        protected virtual bool CanEditItem(object arg)
        {
            return true;
        }
        
        protected virtual async void EditItem(object obj)
        {
            // An entity passed as the command argument wins; otherwise the current selection is
            // used.
            var entity = obj as TEntity ?? SelectedEntity;

            if (entity == null)
                return;

            // Entities already sent are never opened for editing; they open on the show page. When
            // AlwaysAskEntityReadOnly is set, the user must confirm first, and declining does
            // nothing.
            if (entity.IsSent)
            {
                if (AppSettings.AlwaysAskEntityReadOnly)
                {
                    var result = await NotifUserService.DisplayConfirmDialogAsync(Constants.ReadOnlyTitle,Constants.IsSentMsg);
                    if (!result)
                    {
                        return;
                    }
                }
                __commonShow(entity);
                return;
            }
            
            var param = new NavigationParameters();
            // Only the Id is passed, so the edit page loads the entity itself.
            param.Add(Constants.IdParam,entity.Id);

            if (param.Any())
            {
                await NavigationService.NavigateAsync(EditPageName, param, useModalNavigation: false, animated:UseAnimation);
            }
        }
        
        /// <summary>
        /// Shared by ShowItem and by EditItem for entities already sent. It passes the entity's Id
        /// under IdParam to the show page.
        /// </summary>
        protected async void __commonShow(TEntity entity)
        {
            var param = new NavigationParameters();
            param.Add(Constants.IdParam,entity.Id);

            if (param.Any())
            {
                await NavigationService.NavigateAsync(ShowPageName, param, useModalNavigation: false, animated:UseAnimation);
            }
        }
        
        protected virtual bool CanShowItem(object arg)
        {
            return true;
        }
        
        protected virtual void ShowItem(object obj)
        {
            var entity = obj as TEntity ?? SelectedEntity;
            if (entity == null)
                return;
            __commonShow(entity);
        }
        
        //--------------------------------------------------------------
        // DELETE ITEM
        //--------------------------------------------------------------
        protected virtual async void DeleteItem(object obj)
        {

                // Nothing is deleted unless the user confirms. If neither an argument nor a
                // selection gives an entity, the id stays 0.
                if (await AskForDelete())
                {
                    var idToDelete = 0;

                    if (obj is TEntity entity)
                    {
                        idToDelete = entity.Id;
                    } else if (SelectedEntity != null)
                    {
                        idToDelete = SelectedEntity.Id;
                    }

                    // The list reloads only when DeleteById reports success.
                    if (DataService.DeleteById<TEntity>(idToDelete))
                    {
                        Load();
                    }
                }
            
        }


        protected virtual async void DeleteAllItems()
        {

                // Declining leaves the list as it is, and so does deleting zero rows, because the
                // reload requires a count above zero.
                if (await AskForDeleteAll())
                {
                    if (DataService.DeleteAll<TEntity>() > 0)
                    {
                        Load();
                    }
                }

            
        }
        
        protected virtual bool CanDeleteItem(object obj)
        {
            return true;
        }

        protected async Task<bool> AskForDelete()
        {
            // Returns the user's answer; true means proceed with deleting the selected item.
            return await NotifUserService.DisplayConfirmDialogAsync(Constants.TitleDelete,
                Constants.DeleteSelectedItem);
        }


        protected async Task<bool> AskForDeleteAll()
        {
            // Same dialog pattern as AskForDelete, using the delete-all message.
            return await NotifUserService.DisplayConfirmDialogAsync(Constants.TitleDelete,
                Constants.DeleteAll);
        }

        
        protected virtual void RaiseCanExecuteChanges()
        {
            // Reading each command property creates the command on first use, so this works even
            // before any view has bound to them.
            EditItemCommand.RaiseCanExecuteChanged();
            ShowItemCommand.RaiseCanExecuteChanged();
            DeleteItemCommand.RaiseCanExecuteChanged();
            SynchronizeSelectionCommand.RaiseCanExecuteChanged();
            PrintItemCommand.RaiseCanExecuteChanged();
        }
        
        
        //------------------------------------------------------------------------------
        // Synchronization methods
        //------------------------------------------------------------------------------
        protected virtual async void Synchronize()
        {
            // Gathers the ids of every entity that matches the list filter and is not yet sent,
            // then syncs them and reloads to show the new sent flags.
            var ids = DataService.Get<TEntity>(GetSynchFilterPredicate()).Select(x => x.Id).ToList();
            
            await SyncherService.Synch(DataToSynch,ids);
            
            Load();
        }
        
        protected virtual IList<Expression<Func<TEntity, bool>>> GetSynchFilterPredicate()
        {

            // If an override returned a shared list instead of a new one, the IsSent condition
            // would be appended to it on every sync.
            var ret = GetWhereArray();

            var paramExpr = Expression.Parameter(typeof(TEntity), "x");
            // Builds the lambda x => !x.IsSent.
            ret.Add(Expression.Lambda<Func<TEntity, bool>>(Expression.Not(Expression.Property(paramExpr,nameof(ISentable.IsSent))),paramExpr));

            return ret;
        }
        
        protected abstract string AddPageName { get; }
        protected abstract string EditPageName { get; }
        protected abstract string ShowPageName { get; }
        protected abstract Constants.SrcSynch DataToSynch { get;  }

        
        //Synchronization Selection (Synchronize only selected ID)
        protected virtual async void SynchronizeSelection(object obj)
        {
            // The command argument takes precedence over the selection, as in EditItem.
            var entity = default(TEntity);

            if (obj is TEntity entity1)
            {
                entity = entity1;
            }
            else if (SelectedEntity != null)
            {
                entity = SelectedEntity;
            }

            if (entity == null)
                return;

            // Only this one id is synced; the whole list is then reloaded.
            await SyncherService.Synch(DataToSynch, new List<int>(){entity.Id});
            
            Load();
        }

        
        protected virtual bool CanSynchronizeSelection(object obj)
        {
            return true;
        }

        private DelegateCommand _markAllAsNotSentCommand;

        public DelegateCommand MarkAllAsNotSentCommand =>  
            _markAllAsNotSentCommand ??= new DelegateCommand(MarkAllAsNotSent);

        protected virtual void MarkAllAsNotSent()
        {
            // Collects ids for every entity that matches the where-list, not just the loaded
            // pages, and passes them on as a non-null list.
            var ids = System.Linq.Enumerable.ToList<int>(DataService.Get<TEntity>(GetWhereArray()).Select(x => x.Id));
            DoMarkAsNotSent(ids);
        }

        private DelegateCommand _markSelAsNotSentCommand;

        public DelegateCommand MarkSelAsNotSentCommand => 
            _markSelAsNotSentCommand ??= new DelegateCommand(MarkSelAsNotSent);

        protected virtual async void MarkSelAsNotSent()
        {
            // Acts only on a selection that is already marked sent; otherwise the command does
            // nothing.
            if (SelectedEntity != null && SelectedEntity.IsSent)
                await DoMarkSelAsNotSent(SelectedEntity.Id);
        }
        
        //------------------------------------------------------
        //Commands Declaration
        //------------------------------------------------------
        private DelegateCommand _addItemCommand;
        public DelegateCommand AddItemCommand => 
            _addItemCommand ??= new DelegateCommand(AddItem);

        private DelegateCommand<object> _editItemCommand;
        public DelegateCommand<object> EditItemCommand => 
            _editItemCommand ??= new DelegateCommand<object>(EditItem ,CanEditItem);

        private DelegateCommand<object> _showItemCommand;
        public DelegateCommand<object> ShowItemCommand =>  
            _showItemCommand ??= new DelegateCommand<object>(ShowItem ,CanShowItem);

        private DelegateCommand<object> _deleteItemCommand;
        public DelegateCommand<object> DeleteItemCommand => 
            _deleteItemCommand ??= new DelegateCommand<object>(DeleteItem, CanDeleteItem);

        private DelegateCommand _deleteAllItemsCommand;
        public DelegateCommand DeleteAllItemsCommand => 
            _deleteAllItemsCommand ??= new DelegateCommand(DeleteAllItems);

        private DelegateCommand _synchronizeCommand;
        public DelegateCommand SynchronizeCommand => 
            _synchronizeCommand ??= new DelegateCommand(Synchronize);

        /// <summary>
        /// Pairs with the subscription in the constructor; without it, saves would keep reaching
        /// this instance.
        /// </summary>
        public virtual void Destroy()
        {
            EventAggregator.GetEvent<EntitySavedEvent>().Unsubscribe(EntityListChanged);
        }

        private DelegateCommand<object> _synchronizeSelectionCommand;
        public DelegateCommand<object> SynchronizeSelectionCommand  => 
            _synchronizeSelectionCommand ??= new DelegateCommand<object>(SynchronizeSelection,CanSynchronizeSelection);

        protected async void DoMarkAsNotSent(IList<int> ids)
        {
            // Without the PermIsMarkItemsAsNotSent permission nothing happens and no message is
            // shown.
            if (UserManager.CanAccess(Constants.PermIsMarkItemsAsNotSent))
            {
                // After the permission check, the user must confirm. Cancelling shows a toast and
                // changes nothing.
                var result = await NotifUserService.DisplayConfirmDialogAsync(Constants.TitleSynchronization,
                    Constants.MarkAllAsNotSetMsg);

                if (!result)
                {
                    NotifUserService.DisplayToast(Constants.TitleSynchronization,Constants.OperationCancelled,
                        Constants.NotifType.NtNormal, Constants.ToastPos.Bottom);
                    return;
                }

                // A null list widens the update to every stored entity of this type, ignoring the
                // where-list.
                ids ??= DataService.GetAll<TEntity>().Select(x => x.Id).ToList();

                // The list reloads only when UpdateSentStatus reports success.
                if (DataService.UpdateSentStatus<TEntity>(false,ids))
                {
                    Load();
                }
                
            }
        }

        /// <summary>
        /// Returns a Task so that MarkSelAsNotSent can await the dialog and the update. Otherwise
        /// it follows the same confirm, toast and reload flow as DoMarkAsNotSent, for a single id.
        /// </summary>
        protected async Task DoMarkSelAsNotSent(int entityId)
        {
            // This uses the same permission as the mark-all action. Without it, nothing
            // happens silently.
            if (UserManager.CanAccess(Constants.PermIsMarkItemsAsNotSent))
            {
                var result = await NotifUserService.DisplayConfirmDialogAsync(Constants.TitleSynchronization,
                    Constants.MarkSelAsNotSetMsg);

                if (!result)
                {
                    NotifUserService.DisplayToast(Constants.TitleSynchronization,Constants.OperationCancelled,
                        Constants.NotifType.NtNormal, Constants.ToastPos.Bottom);
                    return;
                }

                if (DataService.UpdateSentStatus<TEntity>(entityId,false))
                {
                    Load();
                }
                
            }
        }
        
        
        //---------------------------------------------------------------
        // PRINT METHODS
        //---------------------------------------------------------------
        private DelegateCommand<object> _printItemCommand;
        public DelegateCommand<object> PrintItemCommand =>
            _printItemCommand ??= new DelegateCommand<object>(PrintItem);

        /// <summary>
        /// Empty hook that does nothing until a subclass overrides it.
        /// </summary>
        protected virtual void PrintItem(object obj)
        {
        }

        //--------------------------------------------
        // Share Item
        //--------------------------------------------
        private DelegateCommand<object> _shareCommand;
        public DelegateCommand<object> ShareCommand => 
            _shareCommand ??= new DelegateCommand<object>(Share);

        /// <summary>
        /// Empty hook; the command passes its argument through unchanged.
        /// </summary>
        protected virtual void Share(object obj)
        {
        }
        
        //---------------------------------------------
        // filtering and sorting
        //---------------------------------------------
        private DelegateCommand _displayFilersCommand;
        public DelegateCommand DisplayFilersCommand =>
            _displayFilersCommand ??= new DelegateCommand(DisplayFilers);

        /// <summary>
        /// Empty hook bound to DisplayFilersCommand.
        /// </summary>
        public virtual void DisplayFilers()
        {

        }

        private DelegateCommand _showSortPageCommand;

        public DelegateCommand ShowSortPageCommand => 
            _showSortPageCommand ??= new DelegateCommand(ShowSortPage);

        private async void ShowSortPage()
        {
            // Packs the current context, field id and sort type. CollectData reads a SortParam
            // under the same key and applies it through OnNewSortParam.
            var sortObject = new SortParam
            {
                Context = ContextSort,
                SortFieldId = SortfieldId,
                SorttypeId =(int)SortType
            };

            var parameters = new NavigationParameters();
            parameters.Add(Constants.SortParams,sortObject);

            // Animation here comes from AppSettings.UseAnimation, unlike the other navigations,
            // which use UseAnimation.
            await NavigationService.NavigateAsync(nameof(Views.SortPage), parameters, useModalNavigation: false,AppSettings.UseAnimation);
        }
        
    }
    
    
}

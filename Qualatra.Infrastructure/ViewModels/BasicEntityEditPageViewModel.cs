/*
 * Runs a generic edit page for one entity type. Initialize either loads the entity by id or
 * creates a new one, and wraps it for change tracking. It also subscribes to the entity's property
 * changes so the OK command's enabled state follows each edit. OK runs the vendor stamp, then
 * validation, then the save hooks and the save, which publishes EntitySavedEvent, and then
 * navigates back. Cancel discards the tracked edits and navigates back. Initialize must run before
 * either command, because both use CurrentEntity.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ChangeTracking;
using FluentValidation;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Qualatra.Core;
using Qualatra.Core.Entities.Interfaces;
using Qualatra.Core.Events;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.Interfaces;

namespace Qualatra.Infrastructure.ViewModels
{
    public class BasicEntityEditPageViewModel<TEntity> : NavigationViewModel where TEntity : class, IEntityEx, new()
    {
        protected readonly IDataService DataService;
        private readonly IEventAggregator _eventAggregator;
        protected readonly INotifUserService NotifUserService;
        protected IValidator<TEntity> Validator;
        protected FluentValidation.Results.ValidationResult ValidationResults;
        private TEntity _CurrentEntity;
        private DelegateCommand _OnOkCommand;
        public TEntity CurrentEntity { get { return _CurrentEntity; } set { SetProperty(ref _CurrentEntity, value); } }


        public BasicEntityEditPageViewModel(IDependencyAg dependencyAg,   
            IValidator<TEntity> validator) 
            : base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
            DataService = dependencyAg.DataService;
            _eventAggregator = dependencyAg.EventAggregator;
            NotifUserService = dependencyAg.NotifUserService;
            Validator = validator;
        }

        #region can Execute methods
        protected virtual bool CanOnOk()
        {
            // OK is enabled only once the tracking proxy reports an edit, so a freshly loaded or
            // freshly created entity keeps OK disabled until a property changes.
            return CurrentEntity != null && CurrentEntity.CastToIChangeTrackable().IsChanged;
        }
        #endregion


        #region handling event methods
        //When user Clicks on 'Ok' Button
        protected async virtual void OnOk()
        {
            // A subclass can return false to stop here, before anything is validated or saved.
            if (!await OnBeforeValidate()) return;

            // The result is kept in a field so subclasses can inspect it after OnOk runs.
            ValidationResults = await Validator.ValidateAsync(CurrentEntity);
            if (ValidationResults.IsValid)
            {
                // On success the steps run in a fixed order: __beforeSave, then SaveEntity, then
                // __afterSave, then GoBack; each is virtual, so a subclass can hook in at any
                // point.
                __beforeSave();

                //Validation was successfull, no errors
                SaveEntity();
                __afterSave();

                //Go back
                GoBack();
            }
            else
            {
                //Validation failed, Dispay errors to the user
                StringBuilder errors = new StringBuilder();
                // Every error message goes on its own line, so all failures appear together in one
                // dialog.
                foreach (var error in ValidationResults.Errors)
                {
                    errors.AppendLine(error.ErrorMessage);
                }

                await NotifUserService.DisplayDialogAsync(Constants.Validation, errors.ToString());
            }
        }

        protected async virtual void GoBack(TEntity entity = null)
        {
            NavigationParameters param = new NavigationParameters();
            if (entity != null)
                param.Add(Constants.EntityDataParam, entity);
            // When no entity is given, null is passed instead of an empty parameter set.
            await NavigationService.GoBackAsync(param.Any() ? param : null);

        }
        protected virtual void __afterSave()
        {
        }

        protected virtual void __beforeSave()
        {
        }

        protected virtual Task<bool> OnBeforeValidate()
        {
            //If tientity is a vendeurateware then set the vendeur id
            var vendeurTrackable = CurrentEntity as IVendeurAware;
            // VendeurId is set before validation, so the validator already sees the value from the
            // app settings.
            if (vendeurTrackable != null)
                vendeurTrackable.VendeurId = AppSettings.VendeurId;

            // The base implementation always lets validation continue.
            return Task.Run(() => { return true; });
        }

        protected virtual void OnCancel()
        {
            // RejectChanges restores the tracked original values, so the edits are undone before
            // leaving the page without saving.
            CurrentEntity.CastToIChangeTrackable().RejectChanges();
            GoBack();
        }
        #endregion


        #region inherited methods
        /// <summary>
        /// When First time created
        /// </summary>
        /// <param name="parameters"></param>
        protected override void Initialize(INavigationParameters parameters)
        {

            if (parameters.ContainsKey(Constants.IdParam))
            {
                // The parameter must hold an int, or the cast throws; an id of 0 or below, for
                // example 0, is rejected with an ArgumentException.
                var id = (int)parameters[Constants.IdParam];
                if (id <= 0) throw new ArgumentException(Constants.DataMustBeGtZero);
                var entity = DataService.GetById<TEntity>(id);
                // The loaded entity goes through CloneJson and then AsTrackable, which makes
                // IsChanged, RejectChanges and GetCurrent available to the other methods.
                CurrentEntity = entity.CloneJson().AsTrackable();
            }
            else
            {
                // A new entity takes the Add branch in SaveEntity as long as its Id stays at 0 or
                // below.
                CurrentEntity = Activator.CreateInstance<TEntity>().AsTrackable();
            }

            ((INotifyPropertyChanged)CurrentEntity.CastToIChangeTrackable()).PropertyChanged += CurrentEntityPropertyChanged;

            // This first refresh makes OK start out disabled for the unchanged entity.
            InvalidateCanExecuteCommands();
        }
        #endregion


        #region Other methods
        protected virtual void SaveEntity()
        {
            // The data service receives the entity's current values taken from the tracker.
            var ent = CurrentEntity.CastToIChangeTrackable().GetCurrent();
            // An Id of 0 or below marks an entity that has not been stored yet, so it is added;
            // any positive Id is updated.
            if (ent.Id <= 0)
                DataService.Add(ent);
            else
                DataService.Update(ent);
            // Listeners receive the entity type's class name as the payload, for example "Product"
            // for a class named Product.
            _eventAggregator.GetEvent<EntitySavedEvent>().Publish(typeof(TEntity).Name);
        }

        //Raised when current entity has been changed
        protected virtual void CurrentEntityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            InvalidateCanExecuteCommands();
        }

        protected virtual void InvalidateCanExecuteCommands()
        {
            // This re-evaluates CanOnOk; subclasses with more commands can override it to refresh
            // them too.
            OnOkCommand.RaiseCanExecuteChanged();
        }

        #endregion



        #region Commads and events
        /// <summary>
        /// The command is created on first access and reused afterwards, with CanOnOk as its guard.
        /// </summary>
        public DelegateCommand OnOkCommand => _OnOkCommand ?? (_OnOkCommand =
         new DelegateCommand(OnOk, CanOnOk));

        private DelegateCommand _OnCancelCommand;
        public DelegateCommand OnCancelCommand =>
            _OnCancelCommand ?? (_OnCancelCommand = new DelegateCommand(OnCancel));

        #endregion
    }
}

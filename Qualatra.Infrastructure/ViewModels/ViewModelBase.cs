/*
 * Serves as a bindable base for view models, holding shared IsBusy, Title, Image and Id state.
 * UseAnimation is copied from app settings once, when the view model is constructed.
 */
using Prism.Mvvm;
using Qualatra.Core;

namespace Qualatra.Infrastructure.ViewModels
{
    public class ViewModelBase : BindableBase
    {
        protected readonly IAppSettings AppSettings;

        public ViewModelBase(IAppSettings appSettings)
        {
            AppSettings = appSettings;
            UseAnimation = AppSettings.UseAnimation;
        }
        private int id;
        private bool useAnimation;
        private bool isBusy;
        private string title;
        private string image;

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                // SetProperty calls OnIsBusyChanged only when the value changes, so IsNotBusy is
                // notified only then. RaiseCmdsCanExecute runs on every set, including an
                // unchanged value.
                SetProperty(ref isBusy, value, OnIsBusyChanged);
                RaiseCmdsCanExecute();
            }
        }
        /// <summary>
        /// A hook for derived classes to refresh their commands' CanExecute when busy state
        /// changes. It does nothing here.
        /// </summary>
        protected virtual void RaiseCmdsCanExecute()
        {

        }

        public bool IsNotBusy => !IsBusy;

        void OnIsBusyChanged()
        {
            RaisePropertyChanged(nameof(IsNotBusy));
        }
        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }
        public string Image
        {
            get => image;
            set => SetProperty(ref image, value);
        }

        protected int Id
        {
            get => id;
            set => SetProperty(ref id, value);
        }

        protected bool UseAnimation
        {
            get => useAnimation;
            // Unlike the other properties, this setter raises no change notification.
            set => useAnimation = value;
        }
    }

}

/*
 * Base view model for tab pages that puts off one-time setup until the tab first becomes active.
 * Setting IsActive raises IsActiveChanged. When the value is true, it calls OnActiveTab, which
 * uses the Initialized flag to run ExtraInit only once per instance. Destroy runs the Update hook.
 */
using System;
using Prism;
using Prism.Navigation;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;

namespace Qualatra.ViewModels
{
    public class AdvPageBaseViewModel : NavigationViewModel,IDestructible, IActiveAware 
    {
        protected bool Initialized;

        public AdvPageBaseViewModel(IDependencyAg dependencyAg)
            : base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
            Initialized = false;
        }

        protected virtual void Update() {}
        public virtual void Destroy()
        {
            Update();
        }

        private bool _misAdminConnected;

        public bool IsAdminConnected
        {
            get =>_misAdminConnected;
            set => SetProperty(ref _misAdminConnected, value);
        }

        private bool _misActive;

        public bool IsActive
        {
            get => _misActive;
            set
            {
                // The field is set directly rather than through SetProperty, so this setter raises
                // no property-changed notification of its own. IsActiveChanged fires on every set,
                // even when the value does not change.
                _misActive = value;
                RaiseIsActiveChanged();
                if (!value) return;
                OnActiveTab();
            }
        }

        protected virtual void OnActiveTab()
        {
            // Later activations return here, so ExtraInit runs at most once unless a subclass
            // clears Initialized or overrides this method.
            if (Initialized) return;
            Initialized = true;
            ExtraInit();
        }

        protected virtual void ExtraInit() { }

        public event EventHandler IsActiveChanged;

        private void RaiseIsActiveChanged()
        {
            IsActiveChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

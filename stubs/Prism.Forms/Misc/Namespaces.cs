// Stand-in for small Prism contracts in namespaces the app imports (Prism, Prism.AppModel, Prism.Common,
// Prism.Services, Prism.Behaviors, Prism.Plugin.Popups).
using System;
using Prism.Ioc;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    public interface IActiveAware
    {
        bool IsActive { get; set; }
        event EventHandler IsActiveChanged;
    }
}

namespace Prism.AppModel
{
    public interface IApplicationLifecycleAware
    {
        void OnResume();
        void OnSleep();
    }
}

namespace Prism.Common
{
    /// <summary>A service bound to the page it serves (the navigation service of a view model).</summary>
    public interface IPageAware
    {
        Page Page { get; set; }
    }
}

namespace Prism.Services
{
    public interface IDependencyService
    {
        T Get<T>() where T : class;
    }

    public class DependencyService : IDependencyService
    {
        public T Get<T>() where T : class => Xamarin.Forms.DependencyService.Get<T>();
    }
}

namespace Prism.Behaviors
{
    /// <summary>A behavior that takes the binding context of the element it is attached to.</summary>
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        public T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            bindable.BindingContextChanged -= OnBindingContextChanged;
            AssociatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnBindingContextChanged(object sender, EventArgs e) => BindingContext = AssociatedObject?.BindingContext;
    }
}

namespace Prism.Plugin.Popups
{
    public static class PopupRegistrationExtensions
    {
        /// <summary>Registers Rg's popup stack; the navigation service already opens PopupPage targets as popups.</summary>
        public static void RegisterPopupNavigationService(this IContainerRegistry containerRegistry)
            => containerRegistry.RegisterInstance(typeof(IPopupNavigation), PopupNavigation.Instance);
    }
}

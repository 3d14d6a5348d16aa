// Stand-in for Prism.PrismApplicationBase (Prism.Forms) and Prism.DryIoc.PrismApplication (Prism.DryIoc.Forms):
// builds the container, runs the platform's then the app's registrations, wires view-model location, then OnInitialized.
using System;
using Prism.Common;
using Prism.Events;
using Prism.Ioc;
using Prism.Logging;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism
{
    public abstract class PrismApplicationBase : Application
    {
        private readonly IPlatformInitializer _platformInitializer;
        private IContainerExtension _containerExtension;

        public IContainerProvider Container => _containerExtension;

        protected INavigationService NavigationService { get; set; }

        protected PrismApplicationBase() : this(null) { }

        protected PrismApplicationBase(IPlatformInitializer platformInitializer)
        {
            _platformInitializer = platformInitializer;
            ConfigureViewModelLocator();
            Initialize();
            OnInitialized();
        }

        protected virtual void ConfigureViewModelLocator()
        {
            ViewModelLocationProvider.SetDefaultViewModelFactory((view, type) =>
            {
                var navigationService = _containerExtension.Resolve<INavigationService>();
                if (navigationService is IPageAware aware) aware.Page = view as Page;
                return _containerExtension.Resolve(type, (typeof(INavigationService), navigationService));
            });
        }

        protected virtual void Initialize()
        {
            _containerExtension = CreateContainerExtension();
            RegisterRequiredTypes(_containerExtension);
            _platformInitializer?.RegisterTypes(_containerExtension);
            RegisterTypes(_containerExtension);
            _containerExtension.FinalizeExtension();
            NavigationService = _containerExtension.Resolve<INavigationService>();
        }

        protected abstract IContainerExtension CreateContainerExtension();

        /// <summary>
        /// Only these four services are registered here; Prism's base also registers its page
        /// dialog, device and module services, among others.
        /// </summary>
        protected virtual void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IEventAggregator, EventAggregator>();
            containerRegistry.RegisterSingleton<ILoggerFacade, DebugLogger>();
            containerRegistry.RegisterSingleton<Services.IDependencyService, Services.DependencyService>();
            containerRegistry.Register<INavigationService, PageNavigationService>();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}

namespace Prism.DryIoc
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication() : base(null) { }

        protected PrismApplication(IPlatformInitializer platformInitializer) : base(platformInitializer) { }

        protected override IContainerExtension CreateContainerExtension() => new DryIocContainerExtension();
    }
}

// Stand-in for Prism.Mvvm.ViewModelLocator / ViewModelLocationProvider (Prism.Forms, Prism.Core): the view's
// AutowireViewModel property gives it the view model registered for it, else the one named after it
// (X.Views.YPage -> X.ViewModels.YPageViewModel), made by the factory the application sets.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Navigation.Xaml")]

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null, propertyChanged: OnAutowireViewModelChanged);

        public static bool? GetAutowireViewModel(BindableObject bindable) => (bool?)bindable.GetValue(AutowireViewModelProperty);

        public static void SetAutowireViewModel(BindableObject bindable, bool? value) => bindable.SetValue(AutowireViewModelProperty, value);

        private static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool?)newValue == true)
                ViewModelLocationProvider.AutoWireViewModelChanged(bindable, (view, vm) => ((BindableObject)view).BindingContext = vm);
        }
    }

    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<string, Type> _registered = new Dictionary<string, Type>();
        private static Func<object, Type, object> _factory = (view, type) => Activator.CreateInstance(type);

        public static void SetDefaultViewModelFactory(Func<object, Type, object> factory) => _factory = factory;

        public static void Register(string viewTypeName, Type viewModelType)
        {
            lock (_registered) _registered[viewTypeName] = viewModelType;
        }

        public static void Register<TView, TViewModel>() => Register(typeof(TView).ToString(), typeof(TViewModel));

        public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContext)
        {
            var vmType = GetViewModelType(view.GetType());
            if (vmType != null) setDataContext(view, _factory(view, vmType));
        }

        private static Type GetViewModelType(Type viewType)
        {
            lock (_registered)
                if (_registered.TryGetValue(viewType.ToString(), out var registered)) return registered;
            var viewName = viewType.FullName.Replace(".Views.", ".ViewModels.");
            var vmName = viewName + (viewName.EndsWith("View") ? "Model" : "ViewModel");
            // Prism's default naming convention looks for the view model only in the view's own
            // assembly. If this stub finds none there, it also takes the first type of that name
            // from any loaded assembly.
            return viewType.Assembly.GetType(vmName)
                ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(vmName)).FirstOrDefault(t => t != null);
        }
    }
}

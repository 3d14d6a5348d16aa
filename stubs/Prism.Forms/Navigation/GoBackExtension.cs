// Stand-in for Prism.Navigation.Xaml.GoBackExtension (Prism.Forms): {prism:GoBack} as a command that goes back from its page.
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Prism.Navigation.Xaml
{
    public class GoBackExtension : IMarkupExtension<ICommand>, ICommand
    {
        private Element _target;

        public bool? UseModalNavigation { get; set; }

        public bool Animated { get; set; } = true;

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Always true, and CanExecuteChanged is never raised; Prism's extension answers false
        /// while its navigation is running.
        /// </summary>
        public bool CanExecute(object parameter) => true;

        public async void Execute(object parameter)
        {
            Element e = _target;
            while (e != null && !(e is Page)) e = e.Parent;
            var page = e as Page ?? PageNavigationService.TopPage();
            await PageNavigationService.For(page).GoBackAsync(null, UseModalNavigation, Animated);
        }

        public ICommand ProvideValue(IServiceProvider serviceProvider)
        {
            _target = (serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget)?.TargetObject as Element;
            return this;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}

/*
 * Applies the stored theme preference to the running app: each call to SetTheme reads DefaultTheme
 * from the injected settings and sets the app's UserAppTheme from it.
 */
using Qualatra.Core;
using Qualatra.Core.Interfaces;
using Prism;
using Xamarin.Forms;

namespace Qualatra.Helpers
{
    public class TheTheme : ITheTheme
    {
        private readonly IAppSettings _settings;

        public TheTheme(IAppSettings settings)
        {
            _settings = settings;
        }

        public void SetTheme()
        {
            var theme = _settings.DefaultTheme;
            // 0 follows the operating system, 1 forces light and 2 forces dark; any other value
            // leaves UserAppTheme unchanged.
            switch (theme)
            {
                case 0:
                    Prism.PrismApplicationBase.Current.UserAppTheme = OSAppTheme.Unspecified;
                            break;
                case 1:
                    Prism.PrismApplicationBase.Current.UserAppTheme = OSAppTheme.Light;
                    break;
                case 2:
                    Prism.PrismApplicationBase.Current.UserAppTheme= OSAppTheme.Dark;
                    break;
                default:  break;
            }    
        }
    }
}

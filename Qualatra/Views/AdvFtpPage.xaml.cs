/*
 * Code-behind for a view with a web login and a password field, delegating the login work to an
 * AdvSettingsPageViewModel found in BindingContext. The button handler asks the view model to
 * prepare a login and reloads the web view. When the web view later navigates to a URL containing
 * "success=", that URL goes to ProcessCodeFlowAsync and the page is replaced with a static
 * message. Holding vLogin shows the password until release.
 */
using System;
using System.Linq;
using Dropbox.Api;
using Qualatra.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvFtpPage : ContentView
    {
        PKCEOAuthFlow pkceOAuthFlow = new PKCEOAuthFlow();
        public AdvFtpPage()
        {
            InitializeComponent();

            vLogin.Released += VLogin_Released;
            vLogin.Pressed += VLogin_Pressed;

            wbLogin.Navigated += WbLogin_Navigated;
            wbLogin.Navigating += WbLogin_Navigating;
        }

        private async void WbLogin_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if ( !(BindingContext is AdvSettingsPageViewModel ctx)) return;

            // Only a redirect carrying "success=" is handled; other pages load normally.
            if (!e.Url.Contains("success=")) return;

            try
            {
                // If this throws, the empty catch below leaves the web view unchanged and skips
                // the message.
                await ctx.ProcessCodeFlowAsync(e.Url);   
                var source = new HtmlWebViewSource();
                source.Html = (@"<!-- Heading -->
                        <h3 class=""lg-copy-danger"">Вход выполнен! Можете закрыть эту страницу!</h3>
                        <!-- End Heading -->");
                wbLogin.Source = source;

                DataReloaded();
            }
            catch (Exception) { }
        }

        private void DataReloaded()
        {
            
        }

        private void WbLogin_Navigated(object sender, WebNavigatedEventArgs e)
        {
            return;
        }

        private void VLogin_Pressed(object sender, EventArgs e)
        {
            password.IsPassword = false;
        }

        private void VLogin_Released(object sender, EventArgs e)
        {
            password.IsPassword = true;
        }

        private void ButtonOpenLogin_Clicked(object sender, EventArgs e)
        {
            // With any other binding context the click does nothing.
            if (BindingContext is AdvSettingsPageViewModel ctx)
            {
                ctx._PrepareLogin();
                wbLogin.Reload();
            }
        }
    }
}

// Stand-in for Xamarin.Forms.Platform.Android (Forms, FormsAppCompatActivity, ElementChangedEventArgs)
// and Xamarin.Forms.Visual.Material (FormsMaterial). Nothing is drawn; the host gives Xamarin.Forms its headless services.
using System;
using Android.App;
using Android.OS;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void SetFlags(params string[] flags) => Device.SetFlags(flags);

        public static void Init(Activity activity, Bundle bundle) { }
    }

    public static class FormsMaterial
    {
        public static void Init(Activity activity, Bundle bundle) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        protected void LoadApplication(Application application)
        {
            Application.Current = application;
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
    }
}

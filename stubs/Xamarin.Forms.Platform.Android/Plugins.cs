// Stand-in for Plugin.CurrentActivity (CrossCurrentActivity) and P42.Utils (its Droid namespace, only imported by review.cs).
using Android.App;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        public void Init(Activity activity, Bundle bundle) { }
    }
}

namespace P42.Utils.Droid
{
    internal static class Namespace { }
}

// Stand-in for Xamarin.CommunityToolkit.Helpers.XCT (the platform initialiser; nothing to initialise headless),
// and for the toolkit namespaces the app imports without using a type from them.
namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        public static void Init() { }
    }
}

namespace Xamarin.CommunityToolkit.Extensions { internal static class NamespaceMarker { } }
namespace Xamarin.CommunityToolkit.ObjectModel { internal static class NamespaceMarker { } }
namespace Xamarin.CommunityToolkit.Behaviors.Internals { internal static class NamespaceMarker { } }
namespace Xamarin.CommunityToolkit.Converters { internal static class NamespaceMarker { } }

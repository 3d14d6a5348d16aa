// Stand-in for the hidden string table of this assembly (ResourceStrings.GetString). It holds no
// text, table or decoder: each id gives the opaque token "." + id.
namespace App.Resources
{
    internal static class ResourceStrings
    {
        public static string GetString(int id) => "." + id;
    }
}

// Stand-in for the library's hidden string table, whose data is not in the repository and is not
// to be recovered. It holds no text, table or decoder: each id gives the opaque token "." + id.
namespace App.Licensing
{
    internal static class ResourceStrings
    {
        public static string GetString(int id)
        {
            return "." + id;
        }
    }
}

// Stand-in for the hidden string table ProtectedStrings: its data is not in the repository. It holds no text, table or
// decoder; each id gives an opaque token, "." followed by the id.
namespace Qualatra
{
    internal static class ProtectedStrings
    {
        public static string Get(int id) => "." + id;
    }
}

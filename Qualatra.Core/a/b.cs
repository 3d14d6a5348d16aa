// Stand-in for the hidden string table a.b: its data is not in the repository and stays hidden.
// No text, table or decoder here: each id gives an opaque token, a dot followed by the number.
namespace a
{
    internal static class b
    {
        public static string aes(int id) => "." + id;
    }
}

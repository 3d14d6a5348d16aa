// Stand-in for the hidden string table k (a.k.azj / k.azj): its data is not in the repository. It holds no
// text, table or decoder; each id gives an opaque token, "." followed by the id.
namespace a
{
    internal static class k
    {
        public static string azj(int id) => "." + id;
    }
}

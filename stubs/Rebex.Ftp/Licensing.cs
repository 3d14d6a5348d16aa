// Stand-in for Rebex.Licensing (Rebex.Common): the key property only. The FTP stand-in has no use for it.
namespace Rebex
{
    public static class Licensing
    {
        public static string Key { get; set; }
    }
}

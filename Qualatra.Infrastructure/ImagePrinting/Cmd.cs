namespace Qualatra.Infrastructure.ImagePrinting
{
    /// <summary> Constantes utiles pour cmd. </summary>
    public static class Cmd
    {
        /// <summary>
        /// These are the ASCII control bytes that start ESC and GS printer commands.
        /// </summary>
        public static readonly byte ESC = 27;
        public static readonly byte GS = 29;
    }
}

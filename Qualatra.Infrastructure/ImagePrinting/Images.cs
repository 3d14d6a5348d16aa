namespace Qualatra.Infrastructure.ImagePrinting
{

    /// <summary>Información sobre como usar las imágenes con diferentes impresoras. </summary>
    public static class Images
    {
        public static readonly byte ImageCmdParen;
        public static readonly byte ImageCmdLegacy;
        public static readonly byte ImageCmd8;
        public static readonly byte ImageCmdL;
        static Images()
        {
            // The values 40, 56 and 76 are the ASCII codes of '(', '8' and 'L', the characters the
            // field names refer to. All four are set once and are read-only afterwards.
            ImageCmdParen = 40;
            ImageCmdLegacy = 118;
            ImageCmd8 = 56;
            ImageCmdL = 76;
        }
    }
}

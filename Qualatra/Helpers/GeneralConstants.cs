namespace Qualatra
{
    public static class GeneralConstants
    {
        /// <summary>
        /// Marker file that keeps the photo folder out of the device's media scan.
        /// </summary>
        public const string ImgFileStorageMarkerFileName = ".nomedia";
    }
}

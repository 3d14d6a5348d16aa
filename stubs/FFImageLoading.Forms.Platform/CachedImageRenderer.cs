// Stand-in for FFImageLoading.Forms.Platform: the Android renderer's start-up call. Images are plain views here, so there is nothing to set up.
namespace FFImageLoading.Forms.Platform
{
    public class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer) { }
    }
}

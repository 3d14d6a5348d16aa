// Stand-in for the FFImageLoading core types the app names: the cache kind enum and the transformation interface.
namespace FFImageLoading.Cache
{
    public enum CacheType { None, Memory, Disk, All }
}

namespace FFImageLoading.Work
{
    public interface ITransformation { }
}

// Stand-in for FFImageLoading.Transformations.CircleTransformation: marks a CachedImage to be shown cropped to a circle (a renderer's job).
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
    }
}

// Stand-in for FFImageLoading.Transformations: the circle crop, as an item of CachedImage.Transformations.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation { }
}

// Stand-in for FFImageLoading.Forms: CachedImage is a plain Forms Image with the extra properties the
// app sets. ITransformation (FFImageLoading.Work) is the item type of its Transformations.
using System.Collections.Generic;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Work
{
    public interface ITransformation { }
}

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public ImageSource LoadingPlaceholder { get; set; }
        public ImageSource ErrorPlaceholder { get; set; }
        public bool DownsampleUseDipUnits { get; set; }
        public List<ITransformation> Transformations { get; set; } = new List<ITransformation>();
    }
}

// Stand-in for FFImageLoading.Forms (not served here): the cached image control, whose drawing is
// the platform renderer's part, and the transformation type it holds.
using System.Collections.Generic;
using Xamarin.Forms;

namespace FFImageLoading.Work
{
    public interface ITransformation
    {
    }
}

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public List<FFImageLoading.Work.ITransformation> Transformations { get; set; } = new List<FFImageLoading.Work.ITransformation>();
    }
}

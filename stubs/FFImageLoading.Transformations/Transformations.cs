// Stand-in for FFImageLoading.Transformations (not served here): the transformations the app
// puts on its images; the platform renderer applies them.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
        public double BorderSize { get; set; }

        public string BorderHexColor { get; set; }
    }

    public class GrayscaleTransformation : ITransformation
    {
    }
}

// Stand-in for FFImageLoading.Forms (not served here): the cached image control, whose loading
// and drawing are the platform renderer's part, and the transformation type it holds. Its source
// is an image source or, for SVG images, the "resource://…svg" name of an embedded image.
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
    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(object), typeof(CachedImage));

        public static readonly BindableProperty AspectProperty =
            BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);

        public object Source
        {
            get => GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public Aspect Aspect
        {
            get => (Aspect)GetValue(AspectProperty);
            set => SetValue(AspectProperty, value);
        }

        public List<FFImageLoading.Work.ITransformation> Transformations { get; set; } = new List<FFImageLoading.Work.ITransformation>();
    }
}

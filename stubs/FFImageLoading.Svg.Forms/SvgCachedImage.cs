// Stand-in for FFImageLoading.Svg.Forms (not served here): the SVG image control; its Source is
// the "resource://…svg" name of an embedded image, drawn by the platform renderer.
using Xamarin.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : FFImageLoading.Forms.CachedImage
    {
        public static new readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(string), typeof(SvgCachedImage));

        public new string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }
    }
}

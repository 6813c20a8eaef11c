// Stand-in for FFImageLoading.Svg.Forms (not served here): the SVG image control; its Source is
// the "resource://…svg" name of an embedded image, drawn by the platform renderer.
using FFImageLoading.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
    }
}

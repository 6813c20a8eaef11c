// Stand-in for Xamarin.Forms.PancakeView (not served here): a content view whose rounded corners,
// shadow and border the platform renderer draws.
using Xamarin.Forms;

namespace Xamarin.Forms.PancakeView
{
    public class PancakeView : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(PancakeView), default(CornerRadius));

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public DropShadow Shadow { get; set; }

        public Border Border { get; set; }
    }

    public class DropShadow
    {
        public float BlurRadius { get; set; }

        public Color Color { get; set; }
    }

    public class Border
    {
        public int Thickness { get; set; }

        public Color Color { get; set; }
    }
}

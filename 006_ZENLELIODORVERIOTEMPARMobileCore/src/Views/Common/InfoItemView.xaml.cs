/*
 * Draws a dashed grey line along the bottom edge of the view's Skia canvas with one static paint
 * shared by every instance. The constructor builds the XAML-compiled layout, and the paint handler
 * redraws the line each time the canvas surface is painted.
 */
using System.Diagnostics.CodeAnalysis;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [SuppressMessage("ReSharper", "UnusedMember.Local")]
    public partial class InfoItemView : ContentView
    {
        /// <summary>
        /// Intervals of 4 on and 8 off repeat every 12 pixels, and the square cap extends each dash
        /// by half the 4-pixel stroke, so dashes look about 8 long with 4-pixel gaps.
        /// </summary>
        private static readonly SKPaint Paint = new()
        {
            Style = SKPaintStyle.Stroke,
            Color = SKColor.Parse("#a3b0b9"),
            StrokeWidth = 4,
            StrokeCap = SKStrokeCap.Square,
            PathEffect = SKPathEffect.CreateDash(new[] { 4f, 8f }, 0)
        };

        public InfoItemView()
        {
            InitializeComponent();
        }
        
        private void CanvasView_OnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            var info = e.Info;
            var surface = e.Surface;
            var canvas = surface.Canvas;

            canvas.Clear();

            using var path = new SKPath();
            // The line lies on y = Height, so only the upper half of the 4-pixel stroke falls
            // inside the canvas.
            path.MoveTo(0, info.Height);
            path.LineTo(info.Width, info.Height);
            
            canvas.DrawPath(path, Paint);
        }
    }
}

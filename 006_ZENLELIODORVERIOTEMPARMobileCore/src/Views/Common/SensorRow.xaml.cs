/*
 * Renders a row whose Skia canvas draws a dashed grey line along its bottom edge, and supplies a
 * data template that wraps a new row in a ViewCell. The paint is static and shared by every row,
 * and the handler clears the surface and redraws the line on each paint.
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
    public partial class SensorRow : ContentView
    {
        private static readonly SKPaint Paint = new()
        {
            Style = SKPaintStyle.Stroke,
            Color = SKColor.Parse("#a3b0b9"),
            StrokeWidth = 4,
            StrokeCap = SKStrokeCap.Square,
            PathEffect = SKPathEffect.CreateDash(new[] { 4f, 8f }, 0)
        };

        public SensorRow()
        {
            InitializeComponent();
        }
        
        private void SKCanvasView_OnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            var info = e.Info;
            var surface = e.Surface;
            var canvas = surface.Canvas;

            // Clearing first keeps dashes from an earlier paint, such as one at another size, from
            // staying on the surface.
            canvas.Clear();

            using var path = new SKPath();
            path.MoveTo(0, info.Height);
            path.LineTo(info.Width, info.Height);
            
            canvas.DrawPath(path, Paint);
        }
    }
    
    public class SensorRowDataTemplate : DataTemplate
    {
        /// <summary>
        /// The factory runs for each cell the template creates, so each cell gets its own SensorRow
        /// instance.
        /// </summary>
        public SensorRowDataTemplate() : base(() => new ViewCell { View = new SensorRow() })
        {
        }
    }
}

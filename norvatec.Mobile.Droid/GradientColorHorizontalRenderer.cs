/*
 * Paints a left-to-right two-colour gradient behind a GradientColorHorizontal grid on Android.
 * OnElementChanged copies the element's start and end colours into private properties.
 * DispatchDraw reads them on every draw to fill the whole canvas before the grid's children are
 * drawn on top.
 */
using Android.Content;
using Android.Graphics;
using norvatec.Mobile.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System;

[assembly: ExportRenderer(typeof(GradientColorHorizontal), typeof(norvatec.Mobile.Droid.GradientColorHorizontalRenderer))]
namespace norvatec.Mobile.Droid
{
    public class GradientColorHorizontalRenderer : VisualElementRenderer<Grid>
    {
        /// <summary>
        /// Set only in OnElementChanged and read on each DispatchDraw.
        /// </summary>
        private Xamarin.Forms.Color StartColor { get; set; }
        private Xamarin.Forms.Color EndColor { get; set; }
        public GradientColorHorizontalRenderer(Context context) : base(context)
        {
        
        }
        protected override void DispatchDraw(Canvas canvas)
        {
            // The gradient line runs from x=0 to x=Width at y=0, so each column has one colour;
            // with Width 300, x=150 gets the midpoint between the two colours.
            var gradient = new LinearGradient(0, 0, Width, 0, StartColor.ToAndroid(), EndColor.ToAndroid(), Shader.TileMode.Mirror);
            Paint paint = new Paint()
            {
                Dither = true,
            };
            paint.SetShader(gradient);
            canvas.DrawPaint(paint);
            // Children are drawn after the gradient so they sit on top of it.
            base.DispatchDraw(canvas);
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Grid> e)
        {
            base.OnElementChanged(e);
            // Colours are captured only when an element is first attached; when one element
            // replaces another, the colours stay as first set.
            if (e.OldElement != null || Element == null)
            {
                return;
            }
            try
            {
                var element = e.NewElement as GradientColorHorizontal;
                StartColor = element.StartColor;
                EndColor = element.EndColor;
            }
            catch (Exception ex)
            {
        
            }
        }
    }
}

/*
 * Grid subclass that exposes StartColor and EndColor as bindable properties, so both can be set
 * from XAML or bindings. This code only stores the two colors and draws nothing itself.
 */
using Xamarin.Forms;

namespace norvatec.Mobile.Renderers
{
    public class GradientColorHorizontal : Grid
    {
        /// <summary>
        /// Both colors default to Color.Default when never set.
        /// </summary>
        public static readonly BindableProperty StartColorProperty = BindableProperty.Create(nameof(StartColor), typeof(Color), typeof(GradientColorHorizontal), Color.Default);
        public static readonly BindableProperty EndColorProperty = BindableProperty.Create(nameof(EndColor), typeof(Color), typeof(GradientColorHorizontal), Color.Default);

        public Color StartColor
        {
            get { return (Color)GetValue(StartColorProperty); }
            set { SetValue(StartColorProperty, value); }
        }

        public Color EndColor
        {
            get { return (Color)GetValue(EndColorProperty); }
            set { SetValue(EndColorProperty, value); }
        }
    }
}

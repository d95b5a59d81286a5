// Stand-in for the Plugin.InputKit plugin: what the check box and the radio button share, a mark
// and its text.
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public abstract class ToggleView : StackLayout
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(ToggleView));
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(ToggleView), false, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((ToggleView)b).OnCheckedChanged((bool)n));
        public static readonly BindableProperty TextFontSizeProperty =
            BindableProperty.Create(nameof(TextFontSize), typeof(double), typeof(ToggleView), 14d);
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(ToggleView), Color.Accent);
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ToggleView), Color.Black);
        public static readonly BindableProperty FontFamilyProperty =
            BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(ToggleView));

        // mark holds a view whose visibility follows IsChecked and whose colour is Color.
        protected ToggleView(Frame mark, BoxView check)
        {
            Orientation = StackOrientation.Horizontal;

            check.SetBinding(BoxView.ColorProperty, new Binding(nameof(Color), source: this));
            check.SetBinding(IsVisibleProperty, new Binding(nameof(IsChecked), source: this));
            mark.Content = check;

            var label = new Label { VerticalOptions = LayoutOptions.Center };
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            label.SetBinding(Label.FontSizeProperty, new Binding(nameof(TextFontSize), source: this));
            label.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
            label.SetBinding(Label.FontFamilyProperty, new Binding(nameof(FontFamily), source: this));

            Children.Add(mark);
            Children.Add(label);
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OnTapped) });
        }

        protected abstract void OnTapped();

        protected abstract void OnCheckedChanged(bool isChecked);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public double TextFontSize
        {
            get => (double)GetValue(TextFontSizeProperty);
            set => SetValue(TextFontSizeProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public string FontFamily
        {
            get => (string)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }
    }
}

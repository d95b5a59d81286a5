// Stand-in for the Plugin.InputKit plugin: a box and its text, toggled by a tap.
using System;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class CheckBox : StackLayout
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(CheckBox));
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((CheckBox)b).CheckChanged?.Invoke(b, EventArgs.Empty));
        public static readonly BindableProperty TextFontSizeProperty =
            BindableProperty.Create(nameof(TextFontSize), typeof(double), typeof(CheckBox), 14d);
        public static readonly BindableProperty BoxSizeRequestProperty =
            BindableProperty.Create(nameof(BoxSizeRequest), typeof(double), typeof(CheckBox), 25d);
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(CheckBox), Color.Accent);
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CheckBox), Color.Gray);
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(CheckBox), Color.Black);
        public static readonly BindableProperty FontFamilyProperty =
            BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(CheckBox));

        public event EventHandler CheckChanged;

        public CheckBox()
        {
            Orientation = StackOrientation.Horizontal;

            var mark = new BoxView();
            mark.SetBinding(BoxView.ColorProperty, new Binding(nameof(Color), source: this));
            mark.SetBinding(IsVisibleProperty, new Binding(nameof(IsChecked), source: this));

            var box = new Frame { Padding = 3, HasShadow = false, VerticalOptions = LayoutOptions.Center, Content = mark };
            box.SetBinding(Frame.BorderColorProperty, new Binding(nameof(BorderColor), source: this));
            box.SetBinding(WidthRequestProperty, new Binding(nameof(BoxSizeRequest), source: this));
            box.SetBinding(HeightRequestProperty, new Binding(nameof(BoxSizeRequest), source: this));

            var label = new Label { VerticalOptions = LayoutOptions.Center };
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            label.SetBinding(Label.FontSizeProperty, new Binding(nameof(TextFontSize), source: this));
            label.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
            label.SetBinding(Label.FontFamilyProperty, new Binding(nameof(FontFamily), source: this));

            Children.Add(box);
            Children.Add(label);
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => IsChecked = !IsChecked) });
        }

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

        public double BoxSizeRequest
        {
            get => (double)GetValue(BoxSizeRequestProperty);
            set => SetValue(BoxSizeRequestProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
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

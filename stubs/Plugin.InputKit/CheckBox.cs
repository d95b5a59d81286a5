// Stand-in for the Plugin.InputKit plugin: a box and its text, toggled by a tap.
using System;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class CheckBox : ToggleView
    {
        public static readonly BindableProperty BoxSizeRequestProperty =
            BindableProperty.Create(nameof(BoxSizeRequest), typeof(double), typeof(CheckBox), 25d);
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CheckBox), Color.Gray);

        public event EventHandler CheckChanged;

        public CheckBox() : base(new Frame { Padding = 3, HasShadow = false, VerticalOptions = LayoutOptions.Center }, new BoxView())
        {
            var box = (Frame)Children[0];
            box.SetBinding(Frame.BorderColorProperty, new Binding(nameof(BorderColor), source: this));
            box.SetBinding(WidthRequestProperty, new Binding(nameof(BoxSizeRequest), source: this));
            box.SetBinding(HeightRequestProperty, new Binding(nameof(BoxSizeRequest), source: this));
        }

        protected override void OnTapped() => IsChecked = !IsChecked;

        protected override void OnCheckedChanged(bool isChecked) => CheckChanged?.Invoke(this, EventArgs.Empty);

        public double BoxSizeRequest
        {
            get => (double)GetValue(BoxSizeRequestProperty);
            set => SetValue(BoxSizeRequestProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }
    }
}

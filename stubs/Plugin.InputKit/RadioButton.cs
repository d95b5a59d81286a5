// Stand-in for the Plugin.InputKit plugin: a circle and its text, checked by a tap.
using System;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class RadioButton : ToggleView
    {
        public static readonly BindableProperty CircleColorProperty =
            BindableProperty.Create(nameof(CircleColor), typeof(Color), typeof(RadioButton), Color.Gray);

        public event EventHandler Clicked;

        public RadioButton() : base(new Frame { Padding = 3, CornerRadius = 10, HasShadow = false, WidthRequest = 20, HeightRequest = 20, VerticalOptions = LayoutOptions.Center }, new BoxView { CornerRadius = 5 })
        {
            Children[0].SetBinding(Frame.BorderColorProperty, new Binding(nameof(CircleColor), source: this));
        }

        protected override void OnTapped()
        {
            IsChecked = true;
            Clicked?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnCheckedChanged(bool isChecked)
        {
            if (isChecked && Parent is RadioButtonGroupView group)
                group.UncheckOthers(this);
        }

        public Color CircleColor
        {
            get => (Color)GetValue(CircleColorProperty);
            set => SetValue(CircleColorProperty, value);
        }
    }
}

// Stand-in for Android (Mono.Android/AndroidX/Firebase/Xamarin.Forms.Platform.Android): views and the edit text, recording what is set on them.
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;

namespace Android.Views
{
    public class View
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public Drawable Background { get; private set; }

        public void Layout(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public void SetBackgroundDrawable(Drawable drawable)
        {
            Background = drawable;
        }

        public void Draw(Canvas canvas)
        {
            // Draw here only runs DispatchDraw, whereas Android's View.Draw first paints the
            // background and calls OnDraw.
            DispatchDraw(canvas);
        }

        protected virtual void DispatchDraw(Canvas canvas)
        {
        }
    }
}

namespace Android.Widget
{
    public class EditText : Android.Views.View
    {
        public EditText(Context context) : base(context)
        {
        }

        public InputTypes InputType { get; set; }

        public ColorStateList HintTextColor { get; private set; }

        public void SetRawInputType(InputTypes type)
        {
            InputType = type;
        }

        public void SetHintTextColor(ColorStateList colors)
        {
            HintTextColor = colors;
        }
    }
}

namespace Android.Text
{
    [System.Flags]
    public enum InputTypes
    {
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        TextFlagNoSuggestions = 0x80000,
    }
}

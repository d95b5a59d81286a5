/*
 * Gives every Xamarin.Forms Entry on Android a transparent background and grey hint text, and
 * turns off keyboard suggestions; the assembly-level ExportRenderer attribute registers it as the
 * renderer for Entry.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;
using Xamarin;

[assembly: ExportRenderer(typeof(Entry), typeof(norvatec.Mobile.Droid.CustomEntryRenderer))]
namespace norvatec.Mobile.Droid
{
    public class CustomEntryRenderer : EntryRenderer
    {
        public CustomEntryRenderer(Context context) : base(context)
        {

        }
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // Styling is applied only when a native EditText exists.
            if (Control != null)
            {
                // A GradientDrawable filled with Transparent replaces the default EditText
                // background, which also removes its underline.
                GradientDrawable gd = new GradientDrawable();
                gd.SetColor(Android.Graphics.Color.Transparent);
                Control.SetBackgroundDrawable(gd);

                // Turns off keyboard suggestions for the field, keeping its keyboard.
                Control.SetRawInputType(Control.InputType | Android.Text.InputTypes.TextFlagNoSuggestions);

                Control.SetHintTextColor(Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.Gray));
            }
        }
    }
}

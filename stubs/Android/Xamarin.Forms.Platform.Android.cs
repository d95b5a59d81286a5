// Stand-in for Android (Mono.Android/AndroidX/Firebase/Xamarin.Forms.Platform.Android): Forms.Init, the Forms activity and the renderer base classes.
using System;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Widget;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public static class Forms
    {
        static bool initialized;

        public static void Init(Context activity, Bundle bundle)
        {
            // Both arguments are ignored, and only the first call registers the ExportRenderer
            // types.
            if (initialized)
            {
                return;
            }
            initialized = true;
            Xamarin.Forms.Internals.Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }
    }

    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static event Action<Application> ApplicationLoaded;

        protected void LoadApplication(Application application)
        {
            // This only raises ApplicationLoaded, whereas Xamarin.Forms makes the application
            // current and renders its main page into the activity.
            ApplicationLoaded?.Invoke(application);
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public class VisualElementRenderer<TElement> : global::Android.Views.View, IRegisterable where TElement : VisualElement
    {
        public VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        public void SetElement(VisualElement element)
        {
            TElement oldElement = Element;
            Element = (TElement)element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }
    }

    public class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Views.View
    {
        public ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, EditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
            {
                SetNativeControl(new EditText(Context));
                // Only telephone and numeric keyboards get their own input class here, and every
                // other keyboard gives plain text, whereas Xamarin.Forms also maps keyboards such
                // as email and URL.
                Control.InputType = e.NewElement.Keyboard == Keyboard.Telephone ? InputTypes.ClassPhone : e.NewElement.Keyboard == Keyboard.Numeric ? InputTypes.ClassNumber : InputTypes.ClassText;
            }
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self) => new global::Android.Graphics.Color(ToByte(self.R), ToByte(self.G), ToByte(self.B), ToByte(self.A));

        // Color.Default carries -1 in every component; it comes out as transparent black.
        static byte ToByte(double component) => (byte)Math.Round(Math.Clamp(component, 0, 1) * 255);
    }
}

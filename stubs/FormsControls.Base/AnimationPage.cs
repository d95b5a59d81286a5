// Stand-in for the FormsControls.Base plugin: a page that names the transition it is shown with.
using Xamarin.Forms;

namespace FormsControls.Base
{
    public class AnimationPage : ContentPage
    {
        public IPageAnimation PageAnimation { get; set; }
    }
}

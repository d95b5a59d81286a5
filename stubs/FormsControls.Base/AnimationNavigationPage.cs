// Stand-in for the FormsControls.Base plugin: a navigation page whose pages bring their own transition.
using Xamarin.Forms;

namespace FormsControls.Base
{
    public class AnimationNavigationPage : NavigationPage
    {
        public AnimationNavigationPage(Page root) : base(root)
        {
        }
    }
}

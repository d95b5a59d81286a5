/*
 * Frame-based view whose code-behind only loads its XAML layout.
 */
using Xamarin.Forms;

namespace norvatec.Mobile.Views
{
    public partial class MainView : Frame
    {
        public MainView()
        {
            InitializeComponent();
        }
    }
}

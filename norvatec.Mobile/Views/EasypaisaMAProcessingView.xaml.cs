/*
 * Popup page code-behind whose layout is loaded from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace norvatec.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EasypaisaMAProcessingView : Rg.Plugins.Popup.Pages.PopupPage
    {
        public EasypaisaMAProcessingView()
        {
            // Builds the XAML-declared controls into this page.
            InitializeComponent();
        }
    }
}

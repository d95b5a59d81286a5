/*
 * Builds an UpcomingViewModel from this view's Navigation and sets it as the BindingContext, so
 * the view's bindings resolve against that view model.
 */
using norvatec.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace norvatec.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpcomingView : ContentView
    {
        UpcomingViewModel _vm;
        public UpcomingView()
        {
            InitializeComponent();
            _vm = new UpcomingViewModel(Navigation);
            BindingContext = _vm;
        }
    }
}

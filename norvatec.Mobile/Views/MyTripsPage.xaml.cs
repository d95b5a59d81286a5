/*
 * Builds the trips page for one user, handing back taps, list item taps and the page's Appearing
 * event to a MyTripsViewModel created with this page's Navigation and that user id.
 */
using norvatec.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace norvatec.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyTripsPage : ContentPage
    {
        public MyTripsPage(string userId)
        {
            // Must run first, since it creates BackBtn and MyTripsListView from the XAML.
            InitializeComponent();
            var viewModel = new MyTripsViewModel(Navigation, userId);
            BackBtn.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(viewModel.BackBtn_Clicked),
            });
            MyTripsListView.ItemTapped += viewModel.MyTripsListView_ItemTapped;
            Appearing += viewModel.MyTripsPage_Appearing;
            BindingContext = viewModel;
        }
    }
}

/*
 * Builds the booking screen for one trip: it creates a BookingViewModel with this page and its
 * navigation, routes taps on four buttons and the seat list to that view model's handlers, and
 * binds the page to it.
 */
using norvatec.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using norvatec.Mobile.Models;

namespace norvatec.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingPage : ContentPage
    {
        public BookingPage(Trip trip)
        {
            // This must run first, because the named controls used below only exist after the XAML
            // is loaded.
            InitializeComponent();

            var viewModel = new BookingViewModel(Navigation, this, trip);

            BackBtn.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(viewModel.BackBtn_Clicked) });
            AboutBtn.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(viewModel.AboutBtn_Clicked) });
            ScheduleBtn.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(viewModel.ScheduleBtn_Clicked) });
            BookNowBtn.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(viewModel.BookNowBtn_Clicked) });

            SeatsListView.ItemTapped += viewModel.SeatsListView_ItemTapped;

            BindingContext = viewModel;
        }
    }
}

/*
 * Shows a trip's details, building its view model either from ids or from already loaded trip and
 * booking objects. Both public constructors lead into one private constructor, which creates the
 * view model, hides the navigation bar and ties taps on five elements to view model commands.
 */
using norvatec.Mobile.Models;
using norvatec.Mobile.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace norvatec.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TripDetailsPage : ContentPage
    {
        public TripDetailsPage(int tripId, string bookingId) : this(page => new TripDetailsViewModel(page.Navigation, page, tripId, bookingId))
        {
        }

        public TripDetailsPage(Trip trip, Booking booking) : this(page => new TripDetailsViewModel(page.Navigation, page, trip, booking))
        {
        }

        /// <summary>
        /// Takes a factory instead of a view model, so the view model can be handed this page and
        /// its Navigation.
        /// </summary>
        TripDetailsPage(System.Func<TripDetailsPage, TripDetailsViewModel> createViewModel)
        {
            InitializeComponent();
            BindingContext = createViewModel(this);
           
            NavigationPage.SetHasNavigationBar(this, false);

            // Each command is read once here, so if BindingContext is replaced later, these taps
            // stay bound to the first view model's commands.
            BackBtn.GestureRecognizers.Add(new TapGestureRecognizer() { Command = (BindingContext as TripDetailsViewModel).BackPop });
            AboutBtn.GestureRecognizers.Add(new TapGestureRecognizer() { Command = (BindingContext as TripDetailsViewModel).OpenAbout });
            ScheduleBtn.GestureRecognizers.Add(new TapGestureRecognizer() { Command = (BindingContext as TripDetailsViewModel).OpenSchedule });
            MakePaymentBtn.GestureRecognizers.Add(new TapGestureRecognizer() { Command = (BindingContext as TripDetailsViewModel).OpenMakePayment });
            CancelBookingBtn.GestureRecognizers.Add(new TapGestureRecognizer() { Command = (BindingContext as TripDetailsViewModel).OpenCancelBooking });
        }
    }
}

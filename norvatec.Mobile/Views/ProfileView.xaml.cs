/*
 * Builds the profile panel: creates a ProfileViewModel with this view's Navigation, routes taps on
 * named elements to its handlers, and binds the view to it.
 */
using norvatec.Mobile.Models;
using norvatec.Mobile.Services;
using norvatec.Mobile.Views;
using norvatec.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;

namespace norvatec.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileView : ContentView
    {
        public ProfileView()
        {
            // Runs first, because the named elements used below are null until it loads the XAML.
            InitializeComponent();

            var viewModel = new ProfileViewModel(Navigation);
            
            MyTripsBtn.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(viewModel.MyTripsBtn_Clicked) });
            MyAccountBtn.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(viewModel.MyAccountBtn_Clicked) });
            BlogBtn.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(viewModel.BlogBtn_Clicked) });
            HelpBtn.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(viewModel.HelpBtn_Clicked) });
            // The profile picture reuses the account button's handler.
            ProfilePictureBtn.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(viewModel.MyAccountBtn_Clicked) });

            // XAML bindings in this view resolve against the view model.
            BindingContext = viewModel;
        }
    }
}

/*
 * Sets up the page for one trip by creating a view model from the page's navigation and the trip,
 * then sending the back button tap and web view navigation events to it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using norvatec.Mobile.Models;
using norvatec.Mobile.ViewModels;

namespace norvatec.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage(Trip trip)
        {
            // This must run first, because it creates BackBtn and AboutWebView, which the lines
            // below use.
            InitializeComponent();
            AboutViewModel aboutViewModel = new AboutViewModel(Navigation, trip);

            BackBtn.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(aboutViewModel.BackBtn_Clicked) });

            AboutWebView.Navigating += aboutViewModel.AboutWebView_Navigating;
            AboutWebView.Navigated += aboutViewModel.AboutWebView_Navigated;

            BindingContext = aboutViewModel;
        }
    }
}

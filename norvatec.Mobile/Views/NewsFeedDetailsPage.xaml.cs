/*
 * Shows the details of one news item. Each constructor builds a NewsFeedDetailsViewModel with the
 * page's Navigation, routes back-button taps and web view navigation events to it, and makes it
 * the binding context.
 */
using norvatec.Mobile.Models;
using norvatec.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace norvatec.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsFeedDetailsPage : ContentPage
    {
        public NewsFeedDetailsPage(NewsFeed newsFeed)
        {
            // InitializeComponent must run first, because it creates BackBtn and
            // NewsFeedDetailsWebView, which the following lines use.
            InitializeComponent();
            NewsFeedDetailsViewModel newsFeedDetailsViewModel = new NewsFeedDetailsViewModel(Navigation, newsFeed);

            // Wrapping the view model method in a Command lets a tap on BackBtn invoke it.
            TapGestureRecognizer backBtnTapGesture = new TapGestureRecognizer {
                Command = new Command(newsFeedDetailsViewModel.BackBtn_Clicked)
            };
            BackBtn.GestureRecognizers.Add(backBtnTapGesture);

            // Both web view events go to the view model's handlers.
            NewsFeedDetailsWebView.Navigating += newsFeedDetailsViewModel.NewsFeedDetailsWebView_Navigating;
            NewsFeedDetailsWebView.Navigated += newsFeedDetailsViewModel.NewsFeedDetailsWebView_Navigated;
            BindingContext = newsFeedDetailsViewModel;
        }

        /// <summary>
        /// Differs from the other constructor only in handing the view model an id instead of a
        /// NewsFeed object.
        /// </summary>
        public NewsFeedDetailsPage(int newsFeedId)
        {
            InitializeComponent();
            NewsFeedDetailsViewModel newsFeedDetailsViewModel = new NewsFeedDetailsViewModel(Navigation, newsFeedId);

            TapGestureRecognizer backBtnTapGesture = new TapGestureRecognizer {
                Command = new Command(newsFeedDetailsViewModel.BackBtn_Clicked)
            };
            BackBtn.GestureRecognizers.Add(backBtnTapGesture);

            NewsFeedDetailsWebView.Navigating += newsFeedDetailsViewModel.NewsFeedDetailsWebView_Navigating;
            NewsFeedDetailsWebView.Navigated += newsFeedDetailsViewModel.NewsFeedDetailsWebView_Navigated;
            BindingContext = newsFeedDetailsViewModel;
        }
    }
}

/*
 * Sets up the Xamarin.Forms application root: every constructor wraps a new MainPage in an
 * AnimationNavigationPage. The overloads that take arguments then push one detail page on top of
 * it: trip, news feed item or conversation. MainPage must be assigned before any push, because
 * each push goes through MainPage.Navigation.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using norvatec.Mobile.Views;

namespace norvatec.Mobile
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            // The navigation-page wrapper is what gives MainPage.Navigation a stack that PushAsync
            // can add to.
            MainPage = new FormsControls.Base.AnimationNavigationPage(new MainPage());
        }

        public App(int tripId, string bookingId)
        {
            InitializeComponent();

            MainPage = new FormsControls.Base.AnimationNavigationPage(new MainPage());

            // The helper is async void, so the constructor returns before the push completes, and
            // exceptions from it never reach the caller.
            OpenTripDetails(tripId, bookingId);
        }

        public App(int newsFeedId)
        {
            InitializeComponent();

            MainPage = new FormsControls.Base.AnimationNavigationPage(new MainPage());

            OpenNewsFeedDetails(newsFeedId);
        }

        public App(string conversationId, string conversationTitle)
        {
            InitializeComponent();

            MainPage = new FormsControls.Base.AnimationNavigationPage(new MainPage());

            // Convert.ToInt32 returns 0 for null and throws FormatException for non-numeric text.
            OpenConversationPage(System.Convert.ToInt32(conversationId), conversationTitle);
        }

        async void OpenTripDetails(int tripId, string bookingId)
        {
            await MainPage.Navigation.PushAsync(new TripDetailsPage(tripId, bookingId));
        }

        
        async void OpenNewsFeedDetails(int newsFeedId)
        {
            await MainPage.Navigation.PushAsync(new NewsFeedDetailsPage(newsFeedId));
        }

        async void OpenConversationPage(int conversationId, string conversationTitle)
        {
            await MainPage.Navigation.PushAsync(new ConversationPage(conversationId, conversationTitle));
        }

        /// <summary>
        /// The lifecycle hooks are left empty, so starting, sleeping and resuming add no behaviour
        /// here.
        /// </summary>
        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}

/*
 * Builds the main page and hands its behaviour to a view model that receives this page and its
 * Navigation. The constructor wires tap gestures on four buttons to view model handlers and
 * forwards the page's Appearing and Disappearing events. The calendar, custom-trip and profile
 * tabs start empty, and public methods fill each one with its view on the first call.
 */
using FormsControls.Base;
using norvatec.Mobile.ViewModels;
using norvatec.Mobile.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace norvatec.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : AnimationPage
    {
        public MainPage()
        {
            InitializeComponent();
            var mainpageviemodel = new MainPageViewModel(this, Navigation);

            UpcomingBtn.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(mainpageviemodel.UpcomingBtn_Clicked)
            });
            CalendarBtn.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(mainpageviemodel.CalendarBtn_Clicked)
            });
            BookOfYourChoiceBtn.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(mainpageviemodel.PlanCustomizedTripBtn_Clicked)
            });

            ProfileBtn.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(mainpageviemodel.ProfileBtn_Clicked)
            });
            this.Appearing += mainpageviemodel.MainPage_Appearing;
            this.Disappearing += mainpageviemodel.MainPage_Disappearing;
            // Binding is set after all wiring, so XAML bindings resolve against the same view
            // model instance the taps use.
            this.BindingContext = mainpageviemodel;
        }

        public void AddCalendarTab()
        {
            // Checking for no children keeps one view per tab, so repeated calls add nothing.
            if (this.CalendarTab.Children.Count == 0)
            {
                this.CalendarTab.Children.Add(
                    new CalenderView());
            }
        }
        public void AddPlanCustomizedTripTab()
        {
            if (this.PlanCustomizedTripTab.Children.Count == 0)
            {
                this.PlanCustomizedTripTab.Children.Add(
                    new PlanCustomizedTripView());
            }
        }
        public void AddProfileTab()
        {
            if (ProfileTab.Children.Count == 0)
            {
                ProfileTab.Children.Add(
                    new ProfileView());
            }
            else
            {
                ((ProfileViewModel)ProfileTab.Children[0].BindingContext).LoadProfile();
            }
        }
    }
}

/*
 * Drives a four-tab bottom bar and an offline banner. Every button goes through SelectTab, which
 * sets exactly one tab flag, picks selected or plain icons for all four tabs and notifies each
 * bound property. Tabs other than upcoming first ask MainPage to add their content. While the page
 * is visible it listens for connectivity changes to show or hide the banner. It subscribes on
 * appearing and unsubscribes on disappearing.
 */
using System;
using System.ComponentModel;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using norvatec.Mobile.Views;
using Xamarin.Forms;

namespace norvatec.Mobile.ViewModels
{
    public class MainPageViewModel : INotifyPropertyChanged
    {
        INavigation Navigation { get; set; }
        MainPage MainPage { get; set; }

        public bool UpcomingTab { get; set; }
        public bool CalendarTab { get; set; }
        public bool PlanCustomizedTripTab { get; set; }
        public bool ProfileTab { get; set; }
        public string UpcomingIcon { get; set; }
        public string CalendarIcon { get; set; }
        public string PlanCustomizedTripIcon { get; set; }
        public string ProfileIcon { get; set; }
        public bool IsConnectivityBarVisible { get; set; }

        public MainPageViewModel(MainPage mainPage, INavigation navigation)
        {
            MainPage = mainPage;
            Navigation = navigation;

            // The page starts on the upcoming tab.
            SelectTab(upcoming: true);
        }

        public void UpcomingBtn_Clicked()
        {
            SelectTab(upcoming: true);
        }

        public void CalendarBtn_Clicked()
        {
            // Other tabs ask MainPage to add their content before being selected; the upcoming tab
            // never makes such a call.
            MainPage.AddCalendarTab();
            SelectTab(calendar: true);
        }

        public void PlanCustomizedTripBtn_Clicked()
        {
            MainPage.AddPlanCustomizedTripTab();
            SelectTab(planCustomizedTrip: true);
        }

        public void ProfileBtn_Clicked()
        {
            MainPage.AddProfileTab();
            SelectTab(profile: true);
        }

        /// <summary>
        /// Arguments default to false, so naming one tab deselects the rest. For example,
        /// SelectTab(calendar: true) sets only CalendarTab and the calendarSelected.png icon, and
        /// leaves the other three icons plain.
        /// </summary>
        void SelectTab(bool upcoming = false, bool calendar = false, bool planCustomizedTrip = false, bool profile = false)
        {
            UpcomingTab = upcoming;
            CalendarTab = calendar;
            PlanCustomizedTripTab = planCustomizedTrip;
            ProfileTab = profile;

            UpcomingIcon = upcoming ? "upcomingSelected.png" : "upcoming.png";
            CalendarIcon = calendar ? "calendarSelected.png" : "calendar.png";
            PlanCustomizedTripIcon = planCustomizedTrip ? "planCustomizedTripSelected.png" : "planCustomizedTrip.png";
            ProfileIcon = profile ? "profileSelected.png" : "profile.png";

            // The properties have plain setters, so these explicit notifications are what update
            // the bindings.
            OnPropertyChanged("UpcomingTab");
            OnPropertyChanged("CalendarTab");
            OnPropertyChanged("PlanCustomizedTripTab");
            OnPropertyChanged("ProfileTab");
            OnPropertyChanged("UpcomingIcon");
            OnPropertyChanged("CalendarIcon");
            OnPropertyChanged("PlanCustomizedTripIcon");
            OnPropertyChanged("ProfileIcon");
        }

        public void MainPage_Appearing(object sender, EventArgs e)
        {
            // Added on each appearing and removed on each disappearing, so the two must stay
            // paired or the handler would be attached more than once.
            CrossConnectivity.Current.ConnectivityChanged += Connectivity_Changed;

            // Read directly now, because a change that happened while the page was hidden raised
            // no event here.
            IsConnectivityBarVisible = !CrossConnectivity.Current.IsConnected;
            OnPropertyChanged("IsConnectivityBarVisible");
        }

        public void MainPage_Disappearing(object sender, EventArgs e)
        {
            CrossConnectivity.Current.ConnectivityChanged -= Connectivity_Changed;
        }

        void Connectivity_Changed(object sender, ConnectivityChangedEventArgs e)
        {
            // Uses the connectivity state carried by the event itself.
            IsConnectivityBarVisible = !e.IsConnected;
            OnPropertyChanged("IsConnectivityBarVisible");
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string PropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}

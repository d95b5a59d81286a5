/*
 * Loads scheduled trips and turns them into calendar rows grouped under month headers. When
 * connected, a load fetches trips from the trip service and caches them through LocalDataService.
 * When offline, or when the fetch throws, it reads the cache instead; either way Trips is then
 * rebuilt into Items. Search text only filters the trips already loaded, so typing never starts a
 * network call. Tapping a row maps it back to its Trip by Id and opens a booking page for that
 * trip.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Plugin.Connectivity;
using norvatec.Mobile.Models;
using norvatec.Mobile.Services;
using norvatec.Mobile.Views;
using Xamarin.Forms;

namespace norvatec.Mobile.ViewModels
{
    public class CalendarPageViewModel : INotifyPropertyChanged
    {
        INavigation Navigation { get; set; }

        /// <summary>
        /// Full result of the last load. Items is always rebuilt from this list and taps are looked
        /// up here, so it must match what is shown.
        /// </summary>
        List<Trip> Trips { get; set; }
        /// <summary>
        /// Set only by the search box handler; null or empty means every trip is shown.
        /// </summary>
        string SearchText { get; set; }

        /// <summary>
        /// Cleared and refilled in place by PopulateTripsToView rather than replaced, so the bound
        /// instance never changes.
        /// </summary>
        public ObservableCollection<CalendarItem> Items { get; set; }
        public bool IsLoading { get; set; }
        public bool IsRefreshing { get; set; }
        public ICommand RefreshCommand { get; set; }
        public bool IsVisibleError { get; set; }
        public string ErrorMessage { get; set; }

        public CalendarPageViewModel(INavigation navigation)
        {
            Navigation = navigation;

            Trips = new List<Trip>();
            Items = new ObservableCollection<CalendarItem>();

            // Pull-to-refresh runs the same load as construction; LoadPage itself ignores the call
            // while a load is in progress.
            RefreshCommand = new Command(() => LoadPage());

            // LoadPage is async void, so the constructor returns before any trips arrive and load
            // errors are handled inside LoadPage.
            LoadPage();
        }

        async void LoadPage()
        {
            // Cleared at once because IsLoading, not IsRefreshing, shows progress; this also stops
            // the pull spinner when a duplicate refresh is ignored.
            IsRefreshing = false;
            OnPropertyChanged("IsRefreshing");

            // Stops overlapping loads, for example a refresh pulled while the constructor's load
            // is still awaiting.
            if (IsLoading)
                return;

            IsLoading = true;
            IsVisibleError = false;
            OnPropertyChanged("IsLoading");
            OnPropertyChanged("IsVisibleError");

            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    TripService tripService = new TripService();
                    Trips = await tripService.GetScheduledTrips();

                    SaveTripsLocally(Trips);

                    // Set ahead of time; it is only shown if the fetched list turns out empty.
                    ErrorMessage = "No scheduled trips.";
                }
                else
                {
                    LoadTripsLocally();
                    ErrorMessage = "No Internet Connection!";
                }
            }
            catch (Exception ex)
            {
                // Any failure in the fetch or the save falls back to the cache, so Trips is never
                // null afterwards.
                LoadTripsLocally();
                ErrorMessage = "Couldn't load scheduled trips.";
            }

            PopulateTripsToView();

            // Depends on Trips, not Items, so a search that hides every row does not show the
            // error text.
            IsVisibleError = Trips.Count == 0;
            IsLoading = false;
            OnPropertyChanged("ErrorMessage");
            OnPropertyChanged("IsVisibleError");
            OnPropertyChanged("IsLoading");
        }

        void PopulateTripsToView()
        {
            Items.Clear();

            string lastMonth = null;
            foreach (Trip trip in Trips)
            {
                // Case-insensitive substring match on the title; for example "lake" keeps "Lake
                // Trip" and drops every title without it.
                if (!string.IsNullOrEmpty(SearchText) && trip.Title.IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) < 0)
                    continue;

                string month = trip.DateStart.ToString("MMMM yyyy");

                // IsMonthVisible is true only when the month differs from the previous kept row.
                // For months May, May, June it gives true, false, true, so a header shows once per
                // run of adjacent equal months.
                Items.Add(new CalendarItem()
                {
                    Id = trip.Id,
                    Title = trip.Title,
                    Days = trip.Days,
                    Month = month,
                    Day = trip.DateStart.Day,
                    DayText = trip.DateStart.ToString("ddd"),
                    IsMonthVisible = month != lastMonth
                });

                lastMonth = month;
            }
        }

        /// <summary>
        /// Replaces the cached trip list and stamps the calendar load time; as everywhere here,
        /// Initialize comes before the fields are set and Save is called.
        /// </summary>
        void SaveTripsLocally(List<Trip> trips)
        {
            LocalDataService localDataService = new LocalDataService();
            localDataService.Initialize();
            localDataService.ScheduledTrips = trips;
            localDataService.WhenCalendarLoadedLastTime = DateTime.Now;
            localDataService.Save();
        }

        void LoadTripsLocally()
        {
            LocalDataService localDataService = new LocalDataService();
            localDataService.Initialize();

            // A missing cache becomes an empty list, which keeps the Count and Find calls
            // elsewhere working.
            Trips = localDataService.ScheduledTrips ?? new List<Trip>();
        }

        /// <summary>
        /// Refilters the already-loaded Trips on every text change; no reload happens.
        /// </summary>
        public void SearchTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            SearchText = e.NewTextValue;
            PopulateTripsToView();
        }

        public async void CalendarListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            (sender as ListView).SelectedItem = null;

            // Rows carry only an Id, so the full Trip is found again in Trips; if no trip matches,
            // nothing opens.
            Trip trip = Trips.Find(t => t.Id == (e.Item as CalendarItem).Id);
            if (trip != null)
            {
                await Navigation.PushAsync(new BookingPage(trip));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string PropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}

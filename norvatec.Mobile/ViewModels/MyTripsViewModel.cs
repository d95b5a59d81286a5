/*
 * Shows one user's bookings as a list of trip cards. When online it fetches them from the booking
 * and trip services; when offline, or after any failure, it reads them back from the local store.
 * Loading starts only when the page appears or on pull-to-refresh, and each load clears the list
 * before joining bookings to trips. A successful fetch overwrites the locally saved bookings and
 * trips. Property setters raise no change events, so every update is followed by an explicit
 * OnPropertyChanged call.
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
    /// <summary>
    /// Display row for one booking, already formatted: Day and Month are text pieces of the
    /// departure date, and StatusColor is a color string chosen from Status.
    /// </summary>
    public class MyTripItem
    {
        public int TripId { get; set; }
        public string BookingId { get; set; }
        public string Title { get; set; }
        public string ShortDescription { get; set; }
        public string Day { get; set; }
        public string Month { get; set; }
        public string Status { get; set; }
        public string StatusColor { get; set; }
    }

    public class MyTripsViewModel : INotifyPropertyChanged
    {
        INavigation Navigation { get; set; }
        /// <summary>
        /// Used both for the two server queries and to filter the locally saved bookings by
        /// Booking.UserId.
        /// </summary>
        string UserId { get; set; }

        public ObservableCollection<MyTripItem> Items { get; set; }
        public bool IsLoading { get; set; }
        public bool IsRefreshing { get; set; }
        public ICommand RefreshCommand { get; set; }
        public bool IsVisibleError { get; set; }
        public string ErrorMessage { get; set; }

        public MyTripsViewModel(INavigation navigation, string userId)
        {
            Navigation = navigation;
            UserId = userId;

            Items = new ObservableCollection<MyTripItem>();

            // Pull-to-refresh runs the same load as page appearance; a refresh that arrives during
            // a running load is dropped by the IsLoading guard.
            RefreshCommand = new Command(() => LoadPage());
        }

        async void LoadPage()
        {
            // The refresh spinner is cleared first, so it stops even when the load below is
            // skipped.
            IsRefreshing = false;
            OnPropertyChanged("IsRefreshing");

            // Only one load runs at a time; a second call returns here while the first is still
            // awaiting the services.
            if (IsLoading)
                return;

            IsLoading = true;
            IsVisibleError = false;
            OnPropertyChanged("IsLoading");
            OnPropertyChanged("IsVisibleError");

            // The list is emptied before the fetch, so it stays empty while waiting and after a
            // failure that finds nothing saved locally.
            Items.Clear();

            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    BookingService bookingService = new BookingService();
                    List<Booking> bookings = await bookingService.GetBookingsByUser(UserId);

                    TripService tripService = new TripService();
                    List<Trip> trips = await tripService.GetTripsByUser(UserId);

                    // Both lists are fetched before anything is shown, and the saved copy is
                    // replaced only after both fetches succeed.
                    PopulateTripsToView(bookings, trips);
                    SaveTripsLocally(bookings, trips);

                    // The message is set on every path but shown only when the list ends up empty,
                    // so here it serves as the empty-state text.
                    ErrorMessage = "You have no trips yet.";
                }
                else
                {
                    LoadTripsLocally();
                    ErrorMessage = "No Internet Connection!";
                }
            }
            catch (Exception ex)
            {
                // Any exception from the fetch or the save falls back to the last saved copy.
                LoadTripsLocally();
                ErrorMessage = "Couldn't load your trips.";
            }

            // The error row is visible exactly when no item was added; for example, online with
            // zero bookings it shows "You have no trips yet.".
            IsVisibleError = Items.Count == 0;
            IsLoading = false;
            OnPropertyChanged("ErrorMessage");
            OnPropertyChanged("IsVisibleError");
            OnPropertyChanged("IsLoading");
        }

        /// <summary>
        /// Joins each booking to its trip by TripId and skips bookings whose trip is absent from
        /// the list; a trip booked twice yields two rows. For a 5-day trip with 2 seats,
        /// ShortDescription reads "5 Days, 2 Seats".
        /// </summary>
        void PopulateTripsToView(List<Booking> bookings, List<Trip> trips)
        {
            foreach (Booking booking in bookings)
            {
                Trip trip = trips.Find(t => t.Id == booking.TripId);

                if (trip == null)
                    continue;

                Items.Add(new MyTripItem()
                {
                    TripId = trip.Id,
                    BookingId = booking.Id,
                    Title = trip.Title,
                    ShortDescription = trip.Days.ToString() + " Days, " + booking.NoOfSeats.ToString() + " Seats",
                    Day = booking.DepartureDate.ToString("dd"),
                    Month = booking.DepartureDate.ToString("MMM"),
                    Status = booking.Status,
                    StatusColor = GetStatusColor(booking.Status)
                });
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on two status texts; any other status, including null, gets
        /// the third color.
        /// </summary>
        string GetStatusColor(string status)
        {
            if (status == "Booking Confirmed")
                return "#309F5D";
            else if (status == "Booking Cancelled")
                return "#B40001";
            else
                return "#F1B42A";
        }

        /// <summary>
        /// Replaces whatever bookings and trips were saved before with the fetched lists and
        /// persists them with Save.
        /// </summary>
        void SaveTripsLocally(List<Booking> bookings, List<Trip> trips)
        {
            LocalDataService localDataService = new LocalDataService();
            localDataService.Initialize();
            localDataService.Bookings = bookings;
            localDataService.MyTrips = trips;
            localDataService.Save();
        }

        void LoadTripsLocally()
        {
            LocalDataService localDataService = new LocalDataService();
            localDataService.Initialize();

            // Both saved lists must exist; otherwise nothing is added and the empty list shows the
            // error text.
            if (localDataService.Bookings != null && localDataService.MyTrips != null)
            {
                // Saved bookings are filtered to this UserId, while the saved trips are used whole
                // for the join.
                PopulateTripsToView(localDataService.Bookings.FindAll(b => b.UserId == UserId), localDataService.MyTrips);
            }
        }

        /// <summary>
        /// Runs a fresh load each time the page appears, including on return from a pushed details
        /// page.
        /// </summary>
        public void MyTripsPage_Appearing(object sender, EventArgs e)
        {
            LoadPage();
        }

        public async void MyTripsListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            (sender as ListView).SelectedItem = null;

            // Selection was cleared above so the same row can be tapped again; the tapped item is
            // cast to MyTripItem for its two ids.
            MyTripItem item = e.Item as MyTripItem;
            await Navigation.PushAsync(new TripDetailsPage(item.TripId, item.BookingId));
        }

        public async void BackBtn_Clicked()
        {
            await Navigation.PopAsync(true);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string PropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}

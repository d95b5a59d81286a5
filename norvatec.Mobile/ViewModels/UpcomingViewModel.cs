/*
 * Loads the upcoming trips list with one picture per trip and exposes it as display-ready items,
 * each with a command that opens the booking page for its trip. When online the trips are fetched,
 * shown and cached; offline or on failure the cached list is shown instead. The error message is
 * chosen per path but is only made visible when no items ended up in the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows.Input;
using Plugin.Connectivity;
using norvatec.Mobile.Models;
using norvatec.Mobile.Services;
using norvatec.Mobile.Views;
using Xamarin.Forms;

namespace norvatec.Mobile.ViewModels
{
    /// <summary>
    /// Holds preformatted text and an image for one carousel card, so the view needs no converters.
    /// </summary>
    public class UpcomingItem
    {
        public string Title { get; set; }
        public string Dates { get; set; }
        public string Days { get; set; }
        public int TicketRate { get; set; }
        public string Discount { get; set; }
        public ImageSource Picture { get; set; }
        public ICommand DetailsBtn_Command { get; set; }
    }

    public class UpcomingViewModel : INotifyPropertyChanged
    {
        INavigation Navigation { get; set; }

        public ObservableCollection<UpcomingItem> Items { get; set; }
        public int CurrentItem { get; set; }
        public bool IsLoading { get; set; }
        public bool IsVisibleError { get; set; }
        public string ErrorMessage { get; set; }
        public ICommand RefreshCommand { get; set; }

        public UpcomingViewModel(INavigation navigation)
        {
            Navigation = navigation;

            Items = new ObservableCollection<UpcomingItem>();

            RefreshCommand = new Command(() => LoadPage());

            LoadPage();
        }

        /// <summary>
        /// Items is cleared first so a cached fallback after a partial load never duplicates
        /// entries.
        /// </summary>
        async void LoadPage()
        {
            if (IsLoading)
                return;

            IsLoading = true;
            IsVisibleError = false;
            OnPropertyChanged("IsLoading");
            OnPropertyChanged("IsVisibleError");

            Items.Clear();

            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    TripService tripService = new TripService();
                    List<Trip> trips = await tripService.GetUpcomingTrips();
                    List<byte[]> tripImages = await tripService.GetUpcomingTripImages();

                    // Images pair with trips by index, and the loop stops at the shorter list; for
                    // example 5 trips and 3 images leave trips 4 and 5 without a picture, which
                    // show the placeholder.
                    for (int i = 0; i < trips.Count && i < tripImages.Count; i++)
                    {
                        trips[i].Picture = tripImages[i];
                    }

                    PopulateTripsToView(trips);
                    SaveTripsLocally(trips);

                    // Shown only if the server returned no trips.
                    ErrorMessage = "No upcoming trips.";
                }
                else
                {
                    LoadTripsLocally();
                    ErrorMessage = "No Internet Connection!";
                }
            }
            catch (Exception ex)
            {
                LoadTripsLocally();
                ErrorMessage = "Couldn't load upcoming trips.";
            }

            // Resetting CurrentItem returns the carousel to the first card after each reload.
            CurrentItem = 0;
            IsVisibleError = Items.Count == 0;
            IsLoading = false;
            OnPropertyChanged("CurrentItem");
            OnPropertyChanged("ErrorMessage");
            OnPropertyChanged("IsVisibleError");
            OnPropertyChanged("IsLoading");
        }

        void PopulateTripsToView(List<Trip> trips)
        {
            foreach (Trip trip in trips)
            {
                // The picture is copied into a local so each stream the image source requests is a
                // fresh MemoryStream over the same bytes.
                byte[] picture = trip.Picture;

                Items.Add(new UpcomingItem()
                {
                    Title = trip.Title,
                    Dates = trip.DateStart.ToString("dd MMM") + " - " + trip.DateEnd.ToString("dd MMM yyyy"),
                    Days = trip.Days.ToString() + " Days",
                    TicketRate = trip.TicketRate,
                    Discount = trip.DiscountPercentage > 0 ? trip.DiscountPercentage.ToString() + "% OFF" : "",
                    Picture = picture != null ? ImageSource.FromStream(() => new MemoryStream(picture)) : ImageSource.FromFile("placeholder.png"),
                    DetailsBtn_Command = new Command(async () => await Navigation.PushAsync(new BookingPage(trip)))
                });
            }
        }

        /// <summary>
        /// Replaces the whole cached list, pictures included, and stamps the load time.
        /// </summary>
        void SaveTripsLocally(List<Trip> trips)
        {
            LocalDataService localDataService = new LocalDataService();
            localDataService.Initialize();
            localDataService.UpcomingTrips = trips;
            localDataService.WhenUpcomingTripsLoadedLastTime = DateTime.Now;
            localDataService.Save();
        }

        /// <summary>
        /// Does nothing when nothing has been cached, leaving Items empty so the error shows.
        /// </summary>
        void LoadTripsLocally()
        {
            LocalDataService localDataService = new LocalDataService();
            localDataService.Initialize();

            if (localDataService.UpcomingTrips != null)
            {
                PopulateTripsToView(localDataService.UpcomingTrips);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string PropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}

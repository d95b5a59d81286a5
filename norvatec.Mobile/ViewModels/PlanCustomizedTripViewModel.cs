/*
 * Lets the user build a custom trip by picking a destination and a start date, entering seats, and
 * ticking discount or honeymoon options, with the per-seat rate and total recomputed as prices
 * change. Destinations come from the service when online, saving a local copy, and from that copy
 * when offline or on failure. The destination list is shown in a popup, and the method waits on a
 * signal set when the popup disappears before reading its result. Next validates destination, date
 * and seats, then hands a new unscheduled Trip marked as customized to the booking confirmation
 * page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using norvatec.Mobile.Models;
using norvatec.Mobile.Services;
using norvatec.Mobile.Views;
using Xamarin.Forms;

namespace norvatec.Mobile.ViewModels
{
    public class PlanCustomizedTripViewModel : INotifyPropertyChanged
    {
        INavigation Navigation { get; set; }
        /// <summary>
        /// The page's date picker: its DateSelected event is subscribed in the constructor, and its
        /// Date is read when scheduling and when building the trip.
        /// </summary>
        DatePicker DatePicker { get; set; }

        CustomizedTrip CustomizedTrip { get; set; }
        /// <summary>
        /// Tracks an explicit choice, since DatePicker.Date already has a value before the user
        /// picks anything.
        /// </summary>
        bool IsDateSelected { get; set; }

        public string Destination { get; set; }
        public string Date { get; set; }
        public bool IsScheduleBtnVisible { get; set; }
        public string NoOfSeats { get; set; }
        public int TicketRate { get; set; }
        public int SelectedSeats { get; set; }
        public int Amount { get; set; }
        public bool IsSchoolCollegeDiscount { get; set; }
        public bool IsHoneymoonTrip { get; set; }
        public bool IsLoading { get; set; }

        public PlanCustomizedTripViewModel(INavigation navigation, DatePicker datePicker)
        {
            Navigation = navigation;
            DatePicker = datePicker;

            // Prompt texts shown in place of a destination and date until the user picks them.
            Destination = "Where do you want to go?";
            Date = "When do you want to go?";

            DatePicker.DateSelected += WhenDatePicker_DateSelected;
        }

        public async void WhereBtn_Clicked()
        {
            // Taps are ignored while destinations are loading.
            if (IsLoading)
                return;

            IsLoading = true;
            OnPropertyChanged("IsLoading");

            List<CustomizedTrip> customizedTrips;
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    CustomizedTripService customizedTripService = new CustomizedTripService();
                    customizedTrips = await customizedTripService.GetCustomizedTrips();
                    SaveCustomizedTripsLocally(customizedTrips);
                }
                else
                {
                    customizedTrips = LoadCustomizedTripsLocally();
                }
            }
            catch (Exception ex)
            {
                customizedTrips = LoadCustomizedTripsLocally();
            }

            IsLoading = false;
            OnPropertyChanged("IsLoading");

            // An empty list here means neither the fetch nor the saved copy had any destinations.
            if (customizedTrips.Count == 0)
            {
                await Application.Current.MainPage.DisplayAlert("Failed", "Couldn't load destinations, please try again later.", "OK");
                return;
            }

            List<string> titles = customizedTrips.ConvertAll(ct => ct.Title);

            // The auto-reset handle starts unset, and the popup's Disappearing handler sets it
            // whether the user chose or dismissed.
            EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

            CustomPickerView customPickerView = new CustomPickerView("Select Destination", titles);
            customPickerView.Disappearing += (sender, e) =>
            {
                waitHandle.Set();
            };

            await Navigation.PushPopupAsync(customPickerView, true);

            // Waits on a pool thread so the UI thread stays free to run the popup; execution
            // resumes after the popup is gone.
            await Task.Run(() =>
            {
                return waitHandle.WaitOne();
            });

            // A null result means the popup closed without a choice, and the previous destination
            // stays.
            if (customPickerView.Result == null)
                return;

            // Matched back by title, so with duplicate titles the first trip with that title is
            // taken.
            CustomizedTrip = customizedTrips.Find(ct => ct.Title == customPickerView.Result);
            Destination = CustomizedTrip.Title;
            IsScheduleBtnVisible = true;
            OnPropertyChanged("Destination");
            OnPropertyChanged("IsScheduleBtnVisible");

            // Rate and amount follow the new destination's ticket rate.
            Recompute();
        }

        void SaveCustomizedTripsLocally(List<CustomizedTrip> customizedTrips)
        {
            LocalDataService localDataService = new LocalDataService();
            localDataService.Initialize();
            localDataService.CustomizedTrips = customizedTrips;
            localDataService.WhenCustomizedTripsLoadedLastTime = DateTime.Now;
            localDataService.Save();
        }

        List<CustomizedTrip> LoadCustomizedTripsLocally()
        {
            LocalDataService localDataService = new LocalDataService();
            localDataService.Initialize();

            return localDataService.CustomizedTrips ?? new List<CustomizedTrip>();
        }

        public void WhenBtn_Clicked()
        {
            // Opens the date picker; the chosen date arrives through WhenDatePicker_DateSelected.
            DatePicker.Focus();
        }

        void WhenDatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            IsDateSelected = true;
            // Shown as text only; the trip itself later uses DatePicker.Date.
            Date = e.NewDate.ToString("dd-MMM-yyyy");
            OnPropertyChanged("Date");
        }

        public async void ScheduleBtn_Clicked()
        {
            if (CustomizedTrip == null)
                return;

            // Needs only a destination, so it uses the picker's Date even when no date was
            // explicitly selected.
            await Navigation.PushAsync(new SchedulePage(CustomizedTrip.TripId, true, DatePicker.Date));
        }

        public void NoOfSeatsTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty or non-numeric text leaves seats at 0, which Next rejects; the parsed value is
            // stored and the total updated.
            int.TryParse(e.NewTextValue, out int seats);
            SelectedSeats = seats;
            OnPropertyChanged("SelectedSeats");

            Recompute();
        }

        public void SchoolCollegeDiscountChkBox_CheckedChanged(object sender, EventArgs e)
        {
            IsSchoolCollegeDiscount = (sender as Plugin.InputKit.Shared.Controls.CheckBox).IsChecked;

            Recompute();
        }

        public void HoneymoonTripChkBox_CheckedChanged(object sender, EventArgs e)
        {
            // This flag only changes the trip title at Next and not the price, so no Recompute
            // follows.
            IsHoneymoonTrip = (sender as Plugin.InputKit.Shared.Controls.CheckBox).IsChecked;
        }

        /// <summary>
        /// Starts from the destination's rate, or 0 without one, takes 20 percent off in integer
        /// arithmetic when the discount is ticked, then multiplies by seats. For example, rate 1250
        /// with the discount gives 1250 - 25000/100 = 1000, and 3 seats give 3000; rate 99 gives 99
        /// - 1980/100 = 99 - 19 = 80.
        /// </summary>
        void Recompute()
        {
            TicketRate = CustomizedTrip != null ? CustomizedTrip.TicketRate : 0;

            if (IsSchoolCollegeDiscount)
                TicketRate = TicketRate - (20 * TicketRate) / 100;

            Amount = TicketRate * SelectedSeats;
            OnPropertyChanged("TicketRate");
            OnPropertyChanged("Amount");
        }

        public async void HonemoonTripInculdeLbl_Clicked()
        {
            await Application.Current.MainPage.DisplayAlert("Honeymoon Trip", "A honeymoon trip is booked as a trip of its own, on the date and with the seats you choose.", "OK");
        }

        public async void NextBtn_Clicked()
        {
            // Checks run in order, and each failure shows its own alert and stops at the first
            // missing input.
            if (CustomizedTrip == null)
            {
                await Application.Current.MainPage.DisplayAlert("Failed", "Please select your destination.", "OK");
                return;
            }

            if (!IsDateSelected)
            {
                await Application.Current.MainPage.DisplayAlert("Failed", "Please select the date of your trip.", "OK");
                return;
            }

            if (SelectedSeats <= 0)
            {
                await Application.Current.MainPage.DisplayAlert("Failed", "Please enter number of seats.", "OK");
                return;
            }

            // DateEnd counts the start day, so a 3-day trip ends two days after the picked date.
            // TicketRate is the already discounted rate, and DiscountPercentage records the 20
            // used for it.
            Trip trip = new Trip()
            {
                Title = IsHoneymoonTrip ? CustomizedTrip.Title + " (Honeymoon)" : CustomizedTrip.Title,
                DateStart = DatePicker.Date,
                TimeStart = CustomizedTrip.TimeStart,
                DateEnd = DatePicker.Date.AddDays(CustomizedTrip.Days - 1),
                Days = CustomizedTrip.Days,
                TicketRate = TicketRate,
                DiscountPercentage = IsSchoolCollegeDiscount ? 20 : 0,
                IsUpcoming = false,
                IsScheduled = false,
                IsCustomized = true
            };

            await Navigation.PushAsync(new ConfirmBookingPage(trip, SelectedSeats, new List<int>()));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string PropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}

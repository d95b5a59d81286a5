/*
 * Shows one booking's trip, status, seats and payment breakdown, and lets the user go back, open
 * trip info or schedule, pay, or cancel. LoadPage fetches trip, booking and payment detail from
 * the services when online and caches the payment detail; offline or on any failure it falls back
 * to locally stored data. PopulateToView then turns whatever Trip, Booking and PaymentDetail hold
 * into the bound strings, numbers and visibility flags, and raises change events by hand because
 * the setters raise none. IsLoading is the shared guard: LoadPage, payment and cancel all return
 * early while it is true.
 */
using System;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using norvatec.Mobile.Models;
using norvatec.Mobile.Services;
using norvatec.Mobile.Views;
using Xamarin.Forms;

namespace norvatec.Mobile.ViewModels
{
    /// <summary>
    /// The private Trip, Booking and PaymentDetail properties are the model state that
    /// PopulateToView projects into the public bound properties.
    /// </summary>
    public class TripDetailsViewModel : INotifyPropertyChanged
    {
        INavigation Navigation { get; set; }
        TripDetailsPage TripDetailsPage { get; set; }
        int TripId { get; set; }
        Trip Trip { get; set; }
        Booking Booking { get; set; }
        PaymentDetail PaymentDetail { get; set; }

        public string Title { get; set; }
        public string StatusIcon { get; set; }
        public string Status { get; set; }
        public string StatusColor { get; set; }
        public string SubStatus { get; set; }
        public string BookingId { get; set; }
        public string BookingDate { get; set; }
        public int NoOfSeats { get; set; }
        public string SeatNumbers { get; set; }
        public string DepartureDate { get; set; }
        public string DepartureTime { get; set; }
        public string DepartureCity { get; set; }
        public string AboutTitle { get; set; }
        public bool IsSeparateRoomVisible { get; set; }
        public int SeparateRoomCharges { get; set; }
        public bool IsDiscountVisible { get; set; }
        public int DiscountAmount { get; set; }
        public int TotalAmount { get; set; }
        public int PaidAmount { get; set; }
        public int RemainingAmount { get; set; }
        public bool IsMakePaymentVisible { get; set; }
        public bool IsCancelBookingVisible { get; set; }
        public bool IsLoading { get; set; }

        public ICommand BackPop { get; set; }
        public ICommand OpenAbout { get; set; }
        public ICommand OpenSchedule { get; set; }
        public ICommand OpenMakePayment { get; set; }
        public ICommand OpenCancelBooking { get; set; }

        /// <summary>
        /// Starts with only ids, so nothing is shown until LoadPage's fetch or local fallback
        /// completes.
        /// </summary>
        public TripDetailsViewModel(INavigation navigation, TripDetailsPage tripDetailsPage, int tripId, string bookingId)
        {
            Navigation = navigation;
            TripDetailsPage = tripDetailsPage;
            TripId = tripId;
            BookingId = bookingId;

            CreateCommands();
            LoadPage();
        }

        /// <summary>
        /// PopulateToView runs before LoadPage so the passed-in trip and booking appear at once;
        /// LoadPage repopulates when its data arrives.
        /// </summary>
        public TripDetailsViewModel(INavigation navigation, TripDetailsPage tripDetailsPage, Trip trip, Booking booking)
        {
            Navigation = navigation;
            TripDetailsPage = tripDetailsPage;
            Trip = trip;
            Booking = booking;
            TripId = trip.Id;
            BookingId = booking.Id;

            CreateCommands();
            PopulateToView();
            LoadPage();
        }

        void CreateCommands()
        {
            BackPop = new Command(() => BackBtn_Clicked());
            OpenAbout = new Command(() => AboutBtn_Clicked());
            OpenSchedule = new Command(() => ScheduleBtn_Clicked());
            OpenMakePayment = new Command(() => MakePaymentBtn_Clicked());
            OpenCancelBooking = new Command(() => CancelBookingBtn_Clicked());
        }

        /// <summary>
        /// The early return stops overlapping reloads, which matters because cancel and payment
        /// both call this after their own work.
        /// </summary>
        async void LoadPage()
        {
            if (IsLoading)
                return;

            IsLoading = true;
            OnPropertyChanged("IsLoading");

            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    TripService tripService = new TripService();
                    // Online results overwrite Trip and Booking even when models were passed in;
                    // if a call throws, LoadLocally keeps whatever was already set.
                    Trip = await tripService.GetTripById(TripId);

                    BookingService bookingService = new BookingService();
                    Booking = await bookingService.GetBookingById(BookingId);

                    PaymentDetailService paymentDetailService = new PaymentDetailService();
                    PaymentDetail = await paymentDetailService.GetPaymentDetailByBookingId(BookingId);

                    SavePaymentDetailLocally(PaymentDetail);
                }
                else
                {
                    LoadLocally();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one after Trip or Booking was already fetched, falls back
                // to the local cache for the rest.
                LoadLocally();
            }

            PopulateToView();

            IsLoading = false;
            OnPropertyChanged("IsLoading");
        }

        /// <summary>
        /// RemoveAll by the current BookingId before Add keeps at most one cached payment detail
        /// per booking, replacing the older copy.
        /// </summary>
        void SavePaymentDetailLocally(PaymentDetail paymentDetail)
        {
            LocalDataService localDataService = new LocalDataService();
            localDataService.Initialize();

            if (localDataService.PaymentDetails == null)
                localDataService.PaymentDetails = new List<PaymentDetail>();

            localDataService.PaymentDetails.RemoveAll(pd => pd.BookingId == BookingId);
            localDataService.PaymentDetails.Add(paymentDetail);
            localDataService.Save();
        }

        /// <summary>
        /// Trip and Booking are only filled when still null, so in-memory or freshly fetched values
        /// win; PaymentDetail is always replaced when a cached list exists, and becomes null if
        /// this booking isn't in it.
        /// </summary>
        void LoadLocally()
        {
            LocalDataService localDataService = new LocalDataService();
            localDataService.Initialize();

            if (Trip == null && localDataService.MyTrips != null)
                Trip = localDataService.MyTrips.Find(t => t.Id == TripId);

            if (Booking == null && localDataService.Bookings != null)
                Booking = localDataService.Bookings.Find(b => b.Id == BookingId);

            if (localDataService.PaymentDetails != null)
                PaymentDetail = localDataService.PaymentDetails.Find(pd => pd.BookingId == BookingId);
        }

        /// <summary>
        /// Each model block is skipped when its model is null, leaving the previous bound values in
        /// place.
        /// </summary>
        void PopulateToView()
        {
            if (Trip != null)
            {
                Title = Trip.Title;
                AboutTitle = "About " + Trip.Title;
            }

            if (Booking != null)
            {
                Status = Booking.Status;
                BookingDate = Booking.DateTime.ToString("dd-MMM-yyyy");
                NoOfSeats = Booking.NoOfSeats;
                SeatNumbers = Booking.SeatNumbers;
                DepartureDate = Booking.DepartureDate.ToString("dd-MMM-yyyy");
                // Wrapping the ticks in a DateTime allows an "h:mm tt" time format; for example
                // 14:30 becomes "2:30 PM" under the invariant culture.
                DepartureTime = new DateTime(Booking.DepartureTime.Ticks).ToString("h:mm tt", System.Globalization.CultureInfo.InvariantCulture);
                DepartureCity = Booking.DepartureCity;
            }

            // Status is matched to exact text; any other value, including null when no booking
            // loaded, falls to the pending branch.
            if (Status == "Booking Confirmed")
            {
                StatusIcon = "confirmed.png";
                StatusColor = "#309F5D";
                SubStatus = "Your booking is confirmed. Thank you for using Norvatec!";
            }
            else if (Status == "Booking Cancelled")
            {
                StatusIcon = "cancelled.png";
                StatusColor = "#B40001";
                SubStatus = "This booking has been cancelled.";
            }
            else
            {
                StatusIcon = "pending.png";
                StatusColor = "#F1B42A";
                SubStatus = "Your booking is reserved, please pay the advance amount at easypaisa shop within 2 days.";
            }

            if (PaymentDetail != null)
            {
                SeparateRoomCharges = PaymentDetail.SeparateRoomCharges;
                DiscountAmount = PaymentDetail.Discount;
                TotalAmount = PaymentDetail.TotalAmount;
                PaidAmount = PaymentDetail.PaidAmount;
                RemainingAmount = PaymentDetail.RemainingAmount;
            }

            // Zero hides the row; these use the last amounts even when PaymentDetail is null.
            IsSeparateRoomVisible = SeparateRoomCharges > 0;
            IsDiscountVisible = DiscountAmount > 0;
            IsCancelBookingVisible = Booking != null && Status != "Booking Cancelled";
            // Payment needs an active, uncancelled booking and money still owed; for example
            // RemainingAmount 0 hides the button while cancel stays visible.
            IsMakePaymentVisible = IsCancelBookingVisible && RemainingAmount > 0;

            OnPropertyChanged("Title");
            OnPropertyChanged("AboutTitle");
            OnPropertyChanged("Status");
            OnPropertyChanged("StatusIcon");
            OnPropertyChanged("StatusColor");
            OnPropertyChanged("SubStatus");
            OnPropertyChanged("BookingDate");
            OnPropertyChanged("NoOfSeats");
            OnPropertyChanged("SeatNumbers");
            OnPropertyChanged("DepartureDate");
            OnPropertyChanged("DepartureTime");
            OnPropertyChanged("DepartureCity");
            OnPropertyChanged("SeparateRoomCharges");
            OnPropertyChanged("DiscountAmount");
            OnPropertyChanged("TotalAmount");
            OnPropertyChanged("PaidAmount");
            OnPropertyChanged("RemainingAmount");
            OnPropertyChanged("IsSeparateRoomVisible");
            OnPropertyChanged("IsDiscountVisible");
            OnPropertyChanged("IsCancelBookingVisible");
            OnPropertyChanged("IsMakePaymentVisible");
        }

        async void BackBtn_Clicked()
        {
            await Navigation.PopAsync(true);
        }

        async void AboutBtn_Clicked()
        {
            if (Trip == null)
                return;

            await Navigation.PushAsync(new AboutPage(Trip));
        }

        /// <summary>
        /// Opens the schedule page, or does nothing while no trip is loaded.
        /// </summary>
        async void ScheduleBtn_Clicked()
        {
            if (Trip == null)
                return;

            // A customized trip follows the schedule of its destination, dated from its start
            if (Trip.IsCustomized)
            {
                // Stays null when offline or when the fetch throws, which triggers the cached list
                // below.
                List<CustomizedTrip> customizedTrips = null;

                try
                {
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        CustomizedTripService customizedTripService = new CustomizedTripService();
                        customizedTrips = await customizedTripService.GetCustomizedTrips();
                    }
                }
                catch (Exception ex) { }

                if (customizedTrips == null)
                {
                    LocalDataService localDataService = new LocalDataService();
                    localDataService.Initialize();
                    customizedTrips = localDataService.CustomizedTrips ?? new List<CustomizedTrip>();
                }

                // A customized trip matches by title, either exactly or with " (Honeymoon)"
                // appended; for example a trip titled "X (Honeymoon)" matches a customized entry
                // titled "X".
                CustomizedTrip customizedTrip = customizedTrips.Find(ct => Trip.Title == ct.Title || Trip.Title == ct.Title + " (Honeymoon)");

                if (customizedTrip != null)
                {
                    await Navigation.PushAsync(new SchedulePage(customizedTrip.TripId, true, Trip.DateStart));
                    return;
                }
            }

            // Reached for normal trips and for customized ones with no title match.
            await Navigation.PushAsync(new SchedulePage(Trip.Id));
        }

        /// <summary>
        /// Waits for the payment popup to close and for any payment it started to finish, then
        /// reloads if it reported success.
        /// </summary>
        async void MakePaymentBtn_Clicked()
        {
            if (IsLoading)
                return;

            // AutoReset releases the single WaitOne below once, whichever handler signals first.
            EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

            MakePaymentView makePaymentView = new MakePaymentView(BookingId, TotalAmount, RemainingAmount);
            MakePaymentViewModel makePaymentViewModel = (MakePaymentViewModel)makePaymentView.BindingContext;
            bool isClosed = false;

            // A card payment goes on after the popup closes: it is over once nothing is loading
            makePaymentView.Disappearing += (sender, e) =>
            {
                isClosed = true;
                if (!makePaymentViewModel.IsLoading)
                    waitHandle.Set();
            };
            // Covers a payment still loading when the popup closed: the signal comes on the later
            // change event, once IsLoading is false.
            makePaymentViewModel.PropertyChanged += (sender, e) =>
            {
                if (isClosed && !makePaymentViewModel.IsLoading)
                    waitHandle.Set();
            };

            await Navigation.PushPopupAsync(makePaymentView, true);

            // The blocking WaitOne runs on a pool thread so the UI thread stays free while the
            // popup is used.
            await Task.Run(() =>
            {
                return waitHandle.WaitOne();
            });

            if (makePaymentView.Result)
                LoadPage();
        }

        /// <summary>
        /// Does nothing while loading, without a booking, or offline, and asks for confirmation
        /// first.
        /// </summary>
        async void CancelBookingBtn_Clicked()
        {
            if (IsLoading || Booking == null)
                return;

            if (!CrossConnectivity.Current.IsConnected)
                return;

            var result = await TripDetailsPage.DisplayAlert("Cancel Booking", "Are you sure to cancel this booking?", "YES", "NO");

            if (!result)
                return;

            IsLoading = true;
            OnPropertyChanged("IsLoading");

            try
            {
                BookingService bookingService = new BookingService();
                await bookingService.CancelBookingById(BookingId);

                // Seat numbers are kept as "#1, #2"
                SeatService seatService = new SeatService();
                // For example "#1, #2" splits into "#1" and " #2", which Trim and TrimStart('#')
                // turn into seats 1 and 2. If the cancel call or any seat call throws, the
                // remaining seats are skipped and the error is shown.
                foreach (string seatNumber in Booking.SeatNumbers.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    await seatService.UnbookSeatByNumberAndTripId(Booking.TripId, Convert.ToInt32(seatNumber.Trim().TrimStart('#')));
                }
            }
            catch (Exception ex)
            {
                await TripDetailsPage.DisplayAlert("Failed", ex.Message, "OK");
            }

            // Must be cleared before LoadPage, whose IsLoading guard would otherwise skip the
            // reload.
            IsLoading = false;
            OnPropertyChanged("IsLoading");

            LoadPage();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string PropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}

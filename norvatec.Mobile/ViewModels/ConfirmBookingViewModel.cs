/*
 * Drives the booking-confirmation screen. It prices the chosen seats, collects and checks the
 * traveller's details, takes payment and records the booking. The constructor sets the base price:
 * ticket rate times seats, with a 20% advance as the default amount to pay. LoadPage then decides
 * which contact fields can be edited, based on the locally stored login. ConfirmBtn_Clicked runs a
 * fixed chain: field checks, a confirmation dialog, CheckUserInfo, optional trip creation,
 * MakePayment and Finalize. The radio, checkbox and coupon handlers all recompute TotalAmount,
 * Amount20 and PayAmount from shared state, and the view refreshes only for names passed to
 * OnPropertyChanged, since every property is a plain auto-property.
 */
using Plugin.Connectivity;
using Plugin.FirebaseAuth;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using norvatec.Mobile.Models;
using norvatec.Mobile.Services;
using norvatec.Mobile.Views;
using Xamarin.Forms;

namespace norvatec.Mobile.ViewModels
{
    /// <summary>
    /// Bound as the page's binding context; the page forwards its button, radio, checkbox and text
    /// events to the public handlers here.
    /// </summary>
    public class ConfirmBookingViewModel : INotifyPropertyChanged
    {
        INavigation Navigation { get; set; }
        ConfirmBookingPage ConfirmBookingPage { get; set; }
        /// <summary>
        /// The trip being booked; for a customized trip with Id 0 it is created on the server
        /// during confirmation and the new Id is written back here.
        /// </summary>
        Trip Trip { get; set; }
        /// <summary>
        /// Chosen seat numbers, in the order Finalize books them and GenerateBookingId and
        /// ConvertSeatsToString read them; the list may be shorter than NoOfSeats.
        /// </summary>
        List<int> SeatNumbers { get; set; }
        /// <summary>
        /// Remembers which payment radio is selected, so later recalculations for the room or a
        /// coupon choose between the full total and the 20% advance.
        /// </summary>
        bool IsFullPayment { get; set; }

        public string Title { get; set; }
        public string FullName { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public string DepartureCity { get; set; }
        public int TicketRate { get; set; }
        public int NoOfSeats { get; set; }
        /// <summary>
        /// Amount owed: ticket rate times seats, plus room charges, minus the coupon discount.
        /// </summary>
        public int TotalAmount { get; set; }
        /// <summary>
        /// The 20% advance, computed with integer division, so a 1999 total gives 39980 / 100 =
        /// 399.
        /// </summary>
        public int Amount20 { get; set; }
        /// <summary>
        /// What is charged now: Amount20 by default, TotalAmount once the full-payment radio is
        /// chosen.
        /// </summary>
        public int PayAmount { get; set; }
        public bool IsFullNameEnabled { get; set; }
        public bool IsMobileEnabled { get; set; }
        public bool IsEmailEnabled { get; set; }
        public string FullNameTextColor { get; set; }
        public string MobileTextColor { get; set; }
        public string EmailTextColor { get; set; }
        public bool SeparateRoom { get; set; }
        public int SeparateRoomCharges { get; set; }
        public bool IsDiscountVisible { get; set; }
        public int DiscountAmount { get; set; }
        public bool IsSeparateRoomVisible { get; set; }
        public bool IsChangeMobileVisible { get; set; }

        // Payment methods
        public bool EasypaisaShop { get; set; }
        public bool EasypaisaMobileAccount { get; set; }
        public bool CreditCard { get; set; }

        public string CouponCode { get; set; }
        /// <summary>
        /// Set while a confirmation or coupon lookup is running; ConfirmBtn_Clicked returns at once
        /// while it is true, so a second tap cannot start a second booking.
        /// </summary>
        public bool IsLoading { get; set; }
        public string ConfirmBtnText { get; set; }

        public ConfirmBookingViewModel(INavigation navigation, ConfirmBookingPage confirmBookingPage, Trip trip, int noOfSeats, List<int> seatNumbers)
        {
            Navigation = navigation;
            ConfirmBookingPage = confirmBookingPage;
            Trip = trip;
            NoOfSeats = noOfSeats;
            SeatNumbers = seatNumbers;

            Title = trip.Title;
            TicketRate = trip.TicketRate;
            // e.g. rate 3000 and 2 seats give TotalAmount 6000, Amount20 1200 and PayAmount 1200.
            TotalAmount = trip.TicketRate * noOfSeats;
            Amount20 = (20 * TotalAmount) / 100;
            PayAmount = Amount20;
            // The shop option starts selected, and MakePayment checks it before the other methods.
            EasypaisaShop = true;
            ConfirmBtnText = "Confirm Booking";
            // The separate-room option is hidden only for customized trips with fewer than 4
            // seats.
            IsSeparateRoomVisible = !(trip.IsCustomized && NoOfSeats < 4);

            LoadPage();
        }

        /// <summary>
        /// Reads the local login once to prefill the contact fields and set which ones are
        /// editable; the colours reach the view as colour names.
        /// </summary>
        void LoadPage()
        {
            LocalDataService localDataService = new LocalDataService();
            localDataService.Initialize();

            if (localDataService.IsLoggedIn)
            {
                FullName = localDataService.User.FullName;
                Mobile = localDataService.User.Mobile;
                Email = localDataService.User.Email;
                DepartureCity = localDataService.User.City;

                // A stored name makes the name field read-only and an empty one leaves it
                // editable; CheckUserInfo later uses that editable flag to decide whether to push
                // an update.
                if (localDataService.User.FullName == null || localDataService.User.FullName == "")
                {
                    IsFullNameEnabled = true;
                    FullNameTextColor = "Black";
                }
                else
                {
                    IsFullNameEnabled = false;
                    FullNameTextColor = "Gray";
                }

                if (localDataService.User.Email == null || localDataService.User.Email == "")
                {
                    IsEmailEnabled = true;
                    EmailTextColor = "Black";
                }
                else
                {
                    IsEmailEnabled = false;
                    EmailTextColor = "Gray";
                }

                // The mobile number is the user's key (see UserId in ConfirmBtn_Clicked), so a
                // logged-in user can change it only through ChangeMobileLbl_Clicked.
                IsMobileEnabled = false;
                MobileTextColor = "Gray";
                IsChangeMobileVisible = true;
            }
            else
            {
                IsFullNameEnabled = true;
                IsMobileEnabled = true;
                IsEmailEnabled = true;
                FullNameTextColor = "Black";
                MobileTextColor = "Black";
                EmailTextColor = "Black";
                IsChangeMobileVisible = false;
            }
        }

        public async void BackBtn_Clicked()
        {
            await Navigation.PopAsync(true);
        }

        /// <summary>
        /// Handler for the 20% advance radio; checking it sets PayAmount to Amount20 and clears
        /// IsFullPayment, and unchecking does the reverse.
        /// </summary>
        public void Payment20RdBtn_Clicked(object sender, EventArgs e)
        {
            IsFullPayment = !(sender as Plugin.InputKit.Shared.Controls.RadioButton).IsChecked;
            if ((sender as Plugin.InputKit.Shared.Controls.RadioButton).IsChecked)
            {
                PayAmount = Amount20;
            }
            else
            {
                PayAmount = TotalAmount;
            }

            OnPropertyChanged("PayAmount");
        }

        /// <summary>
        /// Mirror of Payment20RdBtn_Clicked for the full-payment radio.
        /// </summary>
        public void FullPaymentRdBtn_Clicked(object sender, EventArgs e)
        {
            IsFullPayment = (sender as Plugin.InputKit.Shared.Controls.RadioButton).IsChecked;
            if ((sender as Plugin.InputKit.Shared.Controls.RadioButton).IsChecked)
            {
                PayAmount = TotalAmount;
            }
            else
            {
                PayAmount = Amount20;
            }

            OnPropertyChanged("PayAmount");
        }

        /// <summary>
        /// Runs the whole booking; each stage sets ConfirmBtnText so the button shows progress, and
        /// the shared tail below always resets it.
        /// </summary>
        public async void ConfirmBtn_Clicked()
        {
            if (IsLoading) return;

            // With no connection it returns silently, before IsLoading is set, so there is nothing
            // to reset.
            if (!CrossConnectivity.Current.IsConnected)
                return;

            IsLoading = true;
            OnPropertyChanged("IsLoading");

            TextService textService = new TextService();
            // The city is checked with the same name rule as the full name.
            bool IsFullNameVerified = textService.VerifyName(FullName);
            bool IsEmailVerified = textService.VerifyEmail(Email);
            bool IsCityVerified = textService.VerifyName(DepartureCity);

            if (IsFullNameVerified && IsEmailVerified && IsCityVerified)
            {
                try
                {
                    // Everything from here to Finalize sits in one try block, so an error thrown
                    // at any stage, including the seat-conflict exception from Finalize, ends in a
                    // "Failed" alert showing its message.
                    var result = await ConfirmBookingPage.DisplayAlert("Confirmation", "Are you sure to proceed?", "YES", "NO");

                    if (result)
                    {
                        if (await CheckUserInfo())
                        {
                            // In case of customized trip, first Create Trip then continue
                            if (Trip.IsCustomized && Trip.Id == 0)
                            {
                                // The trip must be created first because both the booking's TripId
                                // and GenerateBookingId use Trip.Id.
                                TripService tripService = new TripService();
                                int tripId = await tripService.CreateTrip(Trip);
                                Trip.Id = tripId;
                            }

                            // UserId is the mobile number with the +92 prefix replaced by 0,
                            // matching the Mobile that CheckUserInfo stores.
                            Booking booking = new Booking()
                            {
                                Id = GenerateBookingId(),
                                TripId = Trip.Id,
                                UserId = Mobile.Replace("+92", "0"),
                                DateTime = DateTime.Now,
                                DepartureDate = Trip.DateStart,
                                DepartureTime = Trip.TimeStart,
                                DepartureCity = this.DepartureCity,
                                NoOfSeats = NoOfSeats,
                                SeatNumbers = ConvertSeatsToString(),
                                Status = EasypaisaShop ? "Pending Payment" : "Booking Confirmed"
                            };

                            // For shop payments nothing is paid yet, so the whole total stays
                            // remaining; otherwise a 6000 total with a 1200 advance records 1200
                            // paid and 4800 remaining.
                            PaymentDetail paymentDetail = new PaymentDetail()
                            {
                                BookingId = booking.Id,
                                SeparateRoomCharges = SeparateRoomCharges,
                                Discount = DiscountAmount,
                                TotalAmount = TotalAmount,
                                RemainingAmount = EasypaisaShop ? TotalAmount : TotalAmount - PayAmount,
                                PaidAmount = EasypaisaShop ? 0 : PayAmount
                            };

                            // Finalize runs only after MakePayment reports success; the booking,
                            // payment detail and seats are not written otherwise.
                            if (await MakePayment(booking))
                            {
                                await Finalize(booking, paymentDetail);
                            }
                            else
                            {
                                await ConfirmBookingPage.DisplayAlert("Failed", "We couldn't make the payment, please try again later.", "OK");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (ex.GetType() == typeof(FirebaseAuthException))
                    {
                        await ConfirmBookingPage.DisplayAlert("Failed", ex.Message, "OK");
                    }
                    else
                    {
                        await ConfirmBookingPage.DisplayAlert("Failed", ex.Message, "OK");
                    }
                }
            }
            else
            {
                await ConfirmBookingPage.DisplayAlert("Failed", "Please enter valid Full name, Email and City.", "OK");
            }

            // MakePayment pushes a processing popup for the mobile-account method and it is popped
            // here; any error from popping when no popup is shown is ignored.
            if (EasypaisaMobileAccount)
            {
                try
                {
                    await Navigation.PopPopupAsync(true);
                }
                catch (Exception ex) { }
            }

            IsLoading = false;
            ConfirmBtnText = "Confirm Booking";
            OnPropertyChanged("IsLoading");
            OnPropertyChanged("ConfirmBtnText");
        }

        /// <summary>
        /// Returns true only when the mobile is verified and the user record is ready; on false the
        /// caller stops before payment.
        /// </summary>
        async Task<bool> CheckUserInfo()
        {
            ConfirmBtnText = "Checking user info...";
            OnPropertyChanged("ConfirmBtnText");

            LocalDataService localDataService = new LocalDataService();
            localDataService.Initialize();
            TextService textService = new TextService();

            bool isMobileVerified;
            // A logged-in user's mobile was verified earlier, so the check is skipped; a guest
            // goes through VerifyMobile, which is given Navigation.
            if (localDataService.IsLoggedIn)
                isMobileVerified = true;
            else
                isMobileVerified = await textService.VerifyMobile(Mobile, Navigation);

            if (isMobileVerified)
            {
                User user = new User()
                {
                    FullName = this.FullName,
                    Mobile = Mobile.Replace("+92", "0"),
                    Email = Email,
                    City = DepartureCity,
                    DateTime = DateTime.Now,
                    FirebaseMessagingToken = localDataService.FirebaseMessagingToken
                };

                // Update existing user
                if (localDataService.IsLoggedIn)
                {
                    // Pushes an update only when name or email was editable, meaning it was empty
                    // when the page loaded; otherwise the stored record is left unchanged.
                    if (IsFullNameEnabled || IsEmailEnabled)
                    {
                        // Carries over the stored picture, which the newly built User does not
                        // set.
                        user.Picture = localDataService.User.Picture;

                        UserService userService = new UserService();
                        await userService.UpdateUser(user.Mobile, user);
                        localDataService.User = user;
                        localDataService.IsLoggedIn = true;
                        localDataService.Save();
                    }
                }
                else
                {
                    // Register new user
                    UserService userService = new UserService();
                    // The service answers with a status string: "OK" means created, "User already
                    // exists." means the mobile is already registered, and anything else aborts.
                    string result = await userService.RegisterUser(user);

                    if (result == "User already exists.")
                    {
                        // Update user's name, email and firebase messaging token in database
                        user = await userService.GetUserById(user.Mobile);
                        // The existing record is refreshed with the details typed on this page and
                        // this device's messaging token.
                        user.FullName = FullName;
                        user.Email = Email;
                        user.FirebaseMessagingToken = localDataService.FirebaseMessagingToken;
                        await userService.UpdateUser(user.Mobile, user);

                        // User is blocked
                        if (user.IsBlocked)
                        {
                            // Blocked users stop here, after the update above and before anything
                            // is saved locally.
                            await ConfirmBookingPage.DisplayAlert("Failed", "User is blocked, you can no longer book a ticket.", "OK");
                            return false;
                        }
                    }
                    else if (result == "OK")
                    {
                        SendNotification(title: "Welcome", message: "Welcome to Norvatec, feel free to contact us for any kind of assistance.");
                    }
                    else if (result != "OK")
                    {
                        await ConfirmBookingPage.DisplayAlert("Failed", "Something went wrong, please try again later.", "OK");
                        return false;
                    }

                    // Saving the user marks the device as logged in, so the next confirmation
                    // takes the logged-in branch above.
                    localDataService.User = user;
                    localDataService.IsLoggedIn = true;
                    localDataService.Save();

                    // Disable user info textviews
                    IsFullNameEnabled = false;
                    IsMobileEnabled = false;
                    IsEmailEnabled = false;
                    FullNameTextColor = "Gray";
                    MobileTextColor = "Gray";
                    EmailTextColor = "Gray";
                    IsChangeMobileVisible = true;
                    // Locks the contact fields and shows the change-mobile link, matching
                    // LoadPage's logged-in state; each change must be announced for the bindings
                    // to refresh.
                    OnPropertyChanged("IsFullNameEnabled");
                    OnPropertyChanged("IsMobileEnabled");
                    OnPropertyChanged("IsEmailEnabled");
                    OnPropertyChanged("FullNameTextColor");
                    OnPropertyChanged("MobileTextColor");
                    OnPropertyChanged("EmailTextColor");
                    OnPropertyChanged("IsChangeMobileVisible");
                }
            }
            else
            {
                await ConfirmBookingPage.DisplayAlert("Failed", "Please enter valid Mobile number and verify.", "OK");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Charges PayAmount through the first selected method, checked in the order shop, mobile
        /// account, credit card; with none selected it returns false.
        /// </summary>
        async Task<bool> MakePayment(Booking booking)
        {
            ConfirmBtnText = "Making payment...";
            OnPropertyChanged("ConfirmBtnText");

            EasypaisaPaymentService easypaisaPaymentService = new EasypaisaPaymentService();

            // Easypaisa Shop
            if (EasypaisaShop)
            {
                // The shop payment expires two days after the booking time, formatted "yyyyMMdd
                // HHmmss", matching the two-day notice shown by Finalize.
                return await easypaisaPaymentService.OTC_Payment(
                    booking.Id,
                    this.PayAmount,
                    this.Mobile,
                    this.Email,
                    booking.DateTime.AddDays(2).ToString("yyyyMMdd HHmmss"));
            }

            // Easypaisa Mobile Account
            else if (EasypaisaMobileAccount)
            {
                EasypaisaMAProcessingView status = new EasypaisaMAProcessingView();
                // This popup stays open through the payment call and is closed afterwards by
                // ConfirmBtn_Clicked.
                await Navigation.PushPopupAsync(status, true);

                return await easypaisaPaymentService.MA_Payment(booking.Id, this.PayAmount, this.Mobile, this.Email);
            }

            // Credit Card
            else if (CreditCard)
            {
                return await easypaisaPaymentService.CreditCard_Payment(booking.Id, this.PayAmount, this.Mobile, this.Email, Navigation);
            }

            return false;
        }

        /// <summary>
        /// Saves the booking and its payment detail, then books each seat; seats come last so a
        /// lost seat can roll back the booking.
        /// </summary>
        async Task Finalize(Booking booking, PaymentDetail paymentDetail)
        {
            ConfirmBtnText = "Finalizing...";
            OnPropertyChanged("ConfirmBtnText");

            BookingService bookingService = new BookingService();
            await bookingService.CreateBooking(booking);

            PaymentDetailService paymentDetailService = new PaymentDetailService();
            await paymentDetailService.CreatePaymentDetail(paymentDetail);

            SeatService seatService = new SeatService();
            foreach (int seatNumber in SeatNumbers)
            {
                // Seats are booked one at a time in list order; any answer other than "OK" stops
                // the loop.
                string seatResult = await seatService.BookSeatByNumberAndTripId(Trip.Id, seatNumber);
                if (seatResult != "OK")
                {
                    // Another booking took the seat first: this booking is cancelled and the seats it took are freed
                    await bookingService.CancelBookingById(booking.Id);
                    // Frees only the seats booked before the failed one: with seats 5, 6, 7 and 7
                    // failing, IndexOf gives 2 and frees 5 and 6. The thrown message reaches the
                    // alert in ConfirmBtn_Clicked.
                    foreach (int bookedSeat in SeatNumbers.GetRange(0, SeatNumbers.IndexOf(seatNumber)))
                        await seatService.UnbookSeatByNumberAndTripId(Trip.Id, bookedSeat);
                    throw new Exception(seatResult);
                }
            }

            ConfirmBtnText = "Done!";
            OnPropertyChanged("ConfirmBtnText");

            // Shop bookings are only reserved until paid, so they get the reservation wording;
            // other methods are reported as confirmed.
            if (EasypaisaShop)
            {
                SendNotification(title: "Booking Reserved", message: "Your booking for " + Trip.Title + " is reserved, please pay the advance amount at easypaisa shop within 2 days.", bookingId: booking.Id);
                await ConfirmBookingPage.DisplayAlert("Thank You!", "Your booking is reserved, please pay the advance amount at easypaisa shop within 2 days.", "OK");
            }
            else
            {
                SendNotification(title: "Booking Confirmed", message: "Your booking for " + Trip.Title + " is confirmed. Thank you for using Norvatec!", bookingId: booking.Id);
                await ConfirmBookingPage.DisplayAlert("Thank You!", "Your booking is confirmed.", "OK");
            }

            await Navigation.PushAsync(new TripDetailsPage(Trip, booking));
        }

        /// <summary>
        /// Joins up to NoOfSeats seat numbers as "#n" separated by ", ", so seats 5 and 6 give "#5,
        /// #6".
        /// </summary>
        string ConvertSeatsToString()
        {
            string CSV = "";

            for (int i = 0; i < NoOfSeats; i++)
            {
                if (i <= SeatNumbers.Count - 1)
                {
                    if (i == NoOfSeats - 1)
                    {
                        CSV += "#" + SeatNumbers[i].ToString();
                    }
                    else
                    {
                        CSV += "#" + SeatNumbers[i].ToString() + ", ";
                    }
                }
            }

            return CSV;
        }

        // BookingId -> AAAA + TripID + SeatNum + SeatNum
        string GenerateBookingId()
        {
            // Builds four random letters, the trip Id and up to the first two seat numbers, e.g.
            // "KQTB" + 12 + 5 + 6 = "KQTB1256"; with one seat only one number is appended.
            string result = "";

            // First 4 letters
            Random rnd = new Random();
            for (int i = 0; i < 4; i++)
            {
                // Next(65, 91) yields 65 to 90, the ASCII codes for A to Z.
                result += Convert.ToChar(rnd.Next(65, 91)).ToString();
            }

            // TripId
            result += Trip.Id.ToString();

            // Two seats
            for (int i = 0; i < 2; i++)
            {
                if (i >= NoOfSeats)
                    break;

                if (i <= SeatNumbers.Count - 1)
                {
                    result += SeatNumbers[i].ToString();
                }
                else
                {
                    // Uses the position, 1 or 2, when SeatNumbers has fewer entries than
                    // NoOfSeats.
                    result += (i + 1).ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Sends a push message to this device's own stored messaging token; with a bookingId the
        /// payload opens the booking details, otherwise the home page.
        /// </summary>
        async Task SendNotification(string title, string message, string bookingId = null)
        {
            LocalDataService localDataService = new LocalDataService();
            localDataService.Initialize();

            FirebaseMessageService firebaseMessageService = new FirebaseMessageService();
            if (bookingId != null)
            {
                var payload = new
                {
                    screen = "bookingdetails",
                    bookingId = bookingId,
                    tripId = Trip.Id
                };

                await firebaseMessageService.SendMessage(localDataService.FirebaseMessagingToken, title, message, payload);
            }
            else
            {
                var payload = new
                {
                    screen = "homepage"
                };

                await firebaseMessageService.SendMessage(localDataService.FirebaseMessagingToken, title, message, payload);
            }
        }

        /// <summary>
        /// Handler for the separate-room checkbox; recomputes every amount from the ticket total,
        /// the room charges and the discount already computed.
        /// </summary>
        public void SeparateRoomChkBtn_CheckChanged(object sender, EventArgs e)
        {
            if ((sender as Plugin.InputKit.Shared.Controls.CheckBox).IsChecked)
            {
                // One room per pair of seats at 1500 per day after the first: 3 seats on a 4-day
                // trip give 3 / 2 = 1 room and 3 * 1500 = 4500. The result is added to the
                // existing SeparateRoomCharges.
                SeparateRoomCharges = SeparateRoomCharges + (NoOfSeats / 2) * ((Trip.Days - 1) * 1500);
                TotalAmount = Trip.TicketRate * NoOfSeats + SeparateRoomCharges;
                // DiscountAmount was taken from the ticket total only, so room charges are never
                // discounted.
                TotalAmount = TotalAmount - DiscountAmount;
                Amount20 = (20 * TotalAmount) / 100;
                PayAmount = IsFullPayment ? TotalAmount : Amount20;
            }
            else
            {
                // Unchecking drops all room charges.
                SeparateRoomCharges = 0;
                TotalAmount = Trip.TicketRate * NoOfSeats;
                TotalAmount = TotalAmount - DiscountAmount;
                Amount20 = (20 * TotalAmount) / 100;
                PayAmount = IsFullPayment ? TotalAmount : Amount20;
            }

            OnPropertyChanged("SeparateRoom");
            OnPropertyChanged("SeparateRoomCharges");
            OnPropertyChanged("TotalAmount");
            OnPropertyChanged("Amount20");
            OnPropertyChanged("PayAmount");
        }

        /// <summary>
        /// Logs out locally and clears the stored user, conversation and trips, then unlocks all
        /// contact fields so the next confirmation registers or looks up the new mobile.
        /// </summary>
        public void ChangeMobileLbl_Clicked()
        {
            LocalDataService localDataService = new LocalDataService();
            localDataService.Initialize();
            localDataService.User = null;
            localDataService.Conversation = null;
            localDataService.ConversationMessages = null;
            localDataService.MyTrips = null;
            localDataService.IsLoggedIn = false;
            localDataService.Save();

            IsFullNameEnabled = true;
            IsMobileEnabled = true;
            IsEmailEnabled = true;
            FullNameTextColor = "Black";
            MobileTextColor = "Black";
            EmailTextColor = "Black";
            IsChangeMobileVisible = false;
            OnPropertyChanged("IsFullNameEnabled");
            OnPropertyChanged("IsMobileEnabled");
            OnPropertyChanged("IsEmailEnabled");
            OnPropertyChanged("FullNameTextColor");
            OnPropertyChanged("MobileTextColor");
            OnPropertyChanged("EmailTextColor");
            OnPropertyChanged("IsChangeMobileVisible");
        }

        /// <summary>
        /// Handler for the coupon box; it looks a code up only when exactly 6 characters are
        /// entered and removes any discount at every other length.
        /// </summary>
        public async void CouponCodeTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Codes are compared in uppercase; raising CouponCode at the end writes the uppercased
            // text back to the box.
            CouponCode = CouponCode.ToUpper();

            if (CouponCode.Length == 6)
            {
                IsLoading = true;
                OnPropertyChanged("IsLoading");

                try
                {
                    CouponService couponService = new CouponService();
                    Coupon coupon = await couponService.GetCouponByCode(CouponCode);

                    if (coupon != null)
                    {
                        // A coupon is accepted only if it has not expired as of today and the trip
                        // starts on or after its StartFrom date; every rejection also removes a
                        // previously applied discount.
                        if (DateTime.Today <= coupon.Expiry)
                        {
                            if (Trip.DateStart >= coupon.StartFrom)
                            {
                                ApplyDiscount(coupon.Discount);
                            }
                            else
                            {
                                await ConfirmBookingPage.DisplayAlert("Not Applicable", "Entered coupon can only be applied to the trips starting from " + coupon.StartFrom.ToString("dd-MMM-yyyy") + " or later.", "OK");
                                RemoveDiscount();
                            }
                        }
                        else
                        {
                            await ConfirmBookingPage.DisplayAlert("Expired Coupon", "Entered coupon has been expired, please try again with another.", "OK");
                            RemoveDiscount();
                        }
                    }
                    else
                    {
                        await ConfirmBookingPage.DisplayAlert("Invalid Coupon", "Entered coupon is invalid, please try again with another.", "OK");
                        RemoveDiscount();
                    }
                }
                catch (Exception ex)
                {
                    await ConfirmBookingPage.DisplayAlert("Failed", ex.Message, "OK");
                    RemoveDiscount();
                }
            }
            else
            {
                RemoveDiscount();
            }

            IsLoading = false;
            OnPropertyChanged("IsLoading");
            OnPropertyChanged("CouponCode");
        }

        /// <summary>
        /// The percentage applies to the ticket total only: 6000 at 15 gives DiscountAmount 900,
        /// TotalAmount 5100 and Amount20 1020. Room charges are added afterwards.
        /// </summary>
        void ApplyDiscount(int discountPercentage)
        {
            TotalAmount = Trip.TicketRate * NoOfSeats;
            DiscountAmount = TotalAmount * discountPercentage / 100;
            TotalAmount = TotalAmount - DiscountAmount;

            if (SeparateRoom)
            {
                TotalAmount += SeparateRoomCharges;
            }

            Amount20 = (20 * TotalAmount) / 100;
            PayAmount = IsFullPayment ? TotalAmount : Amount20;
            IsDiscountVisible = true;
            OnPropertyChanged("DiscountAmount");
            OnPropertyChanged("TotalAmount");
            OnPropertyChanged("Amount20");
            OnPropertyChanged("PayAmount");
            OnPropertyChanged("IsDiscountVisible");
        }

        /// <summary>
        /// Restores the undiscounted total, keeping room charges when SeparateRoom is set.
        /// </summary>
        void RemoveDiscount()
        {
            DiscountAmount = 0;
            TotalAmount = Trip.TicketRate * NoOfSeats;

            if (SeparateRoom)
            {
                TotalAmount += SeparateRoomCharges;
            }

            Amount20 = (20 * TotalAmount) / 100;
            PayAmount = IsFullPayment ? TotalAmount : Amount20;
            IsDiscountVisible = false;
            OnPropertyChanged("DiscountAmount");
            OnPropertyChanged("TotalAmount");
            OnPropertyChanged("Amount20");
            OnPropertyChanged("PayAmount");
            OnPropertyChanged("IsDiscountVisible");
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for one name; nothing else in this class notifies the view.
        /// </summary>
        private void OnPropertyChanged(string PropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}

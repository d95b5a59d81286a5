/*
 * End-to-end booking tests that drive the app through the phone harness. OpenConfirm turns the
 * main carousel to a trip, picks seats and reaches the confirm page. Confirm fills the user fields
 * and submits, and Verify accepts the confirmation prompt and types the last SMS code. Each test
 * then checks alerts and screen text, and reads bookings and seats back through BookingService and
 * SeatService to prove what was stored. The helpers must run in that order, because Verify waits
 * for the prompt that Confirm triggers.
 */
using System.Linq;
using Android.Text;
using CarouselView.FormsPlugin.Abstractions;
using norvatec.Mobile.Services;
using Xamarin.Forms;
using Xunit;

namespace norvatec.Mobile.Tests
{
    public class BookingTests : PhoneTest
    {
        /// <summary>
        /// Zero-based carousel positions on the main page, passed to OpenConfirm to choose the
        /// trip.
        /// </summary>
        const int Hunza = 0, Swat = 1;

        public BookingTests(PhoneFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void EasypaisaShopBookingIsReservedAfterVerifyingTheMobile()
        {
            OpenConfirm(Swat, "3", "4");
            Confirm("Sara Ahmed", "03001110001", "sara@example.com", "Lahore");
            Verify();

            WaitForAlert("Thank You!");
            Assert.Contains("Your booking is reserved", Phone.Alerts[0].Message);
            Phone.Answer("OK");
            // Single fails if this mobile number holds anything but one booking, so each test
            // books under its own number.
            var booking = new BookingService().GetBookingsByUser("03001110001").Result.Single();
            // Two seats with nothing paid yet, so the whole 24000 remains, matching the Paid
            // amount of 0 checked below.
            var screen = WaitFor("Remaining amount\n24000/-");
            Assert.Contains("== page: TripDetailsPage", screen);
            Assert.Contains("Pending Payment", screen);
            Assert.Contains("Booking Id: " + booking.Id, screen);
            // The id must be four capital letters followed by 234.
            Assert.Matches("^[A-Z]{4}234$", booking.Id);
            Assert.Equal("#3, #4", booking.SeatNumbers);
            Assert.Contains("Paid amount\n0/-", screen);
            // Every seat numbered 3 or above on trip 2, including both reserved seats, must now be
            // unavailable.
            Assert.All(new SeatService().GetSeatsByTripId(2).Result.Where(s => s.Number >= 3), s => Assert.False(s.IsAvailable));
            // The reservation notification may arrive after the screen settles, so it is polled
            // for rather than checked once.
            WaitUntil(_ => Phone.Notifications.Any(n => n.Title == "Booking Reserved" && n.Text.Contains("Swat Valley")));
        }

        [Fact]
        public void PaidCreditCardConfirmsTheBookingWithThePaidAmount()
        {
            // Makes the fake Easypaisa server report the payment as paid, so the booking ends up
            // confirmed instead of pending.
            Fixture.Servers.Easypaisa.AnswerPaid = true;
            OpenConfirm(Swat, "2");
            Phone.Tap("Credit Card");
            Confirm("Omar Ali", "03001110002", "omar@example.com", "Karachi");
            Verify();

            WaitForAlert("Thank You!");
            Assert.Equal("Your booking is confirmed.", Phone.Alerts[0].Message);
            Phone.Answer("OK");
            // One seat with 2400 paid and 9600 remaining gives a 12000 total, so the paid part is
            // 20%.
            var screen = WaitFor("Paid amount\n2400/-");
            Assert.Contains("Booking Confirmed", screen);
            Assert.Contains("Remaining amount\n9600/-", screen);
            Assert.Equal("Booking Confirmed", new BookingService().GetBookingsByUser("03001110002").Result.Single().Status);
        }

        [Fact]
        public void BookingWithA92NumberIsTheUsersInMyTripsAndTheProfileTab()
        {
            // The profile tab shows Guest before any booking exists.
            Phone.Tap("ProfileBtn");
            WaitFor("Guest");
            Phone.Tap("CalendarBtn");
            WaitFor("Murree Hills");
            // Opens the second calendar row, which holds the Murree Hills trip.
            Phone.Item(2);
            WaitFor(" Seater");
            Phone.Tap("1");
            Phone.Tap("BookNowBtn");
            WaitFor("== page: ConfirmBookingPage");
            // A +92 number is entered here, yet the booking must still appear under this user on
            // My Trips and on the profile tab.
            Confirm("Hina Khan", "+923001110005", "hina@example.com", "Lahore");
            Verify();
            WaitForAlert("Thank You!");
            Phone.Answer("OK");
            WaitFor("== page: TripDetailsPage");
            // Three back steps leave trip details, the confirm page and the booking page to reach
            // the main page.
            Phone.Back();
            Phone.Back();
            Phone.Back();

            Phone.Tap("ProfileBtn");
            Assert.Contains("== page: MainPage", WaitFor("Hina Khan"));
            Phone.Tap("MyTripsBtn");
            Assert.Contains("== page: MyTripsPage", WaitFor("| Murree Hills | 2 Days, 1 Seats | Pending Payment"));
        }

        [Fact]
        public void SeatTakenMeanwhileCancelsTheBookingAndFreesItsOtherSeat()
        {
            OpenConfirm(Hunza, "5", "6");
            // Seat 6 of trip 1 is booked straight through the service after the app has picked it,
            // so the booking collides at confirmation time; the service reports OK.
            Assert.Equal("OK", new SeatService().BookSeatByNumberAndTripId(1, 6).Result);
            Confirm("Nida Butt", "03001110020", "nida@example.com", "Lahore");
            Verify();

            WaitForAlert("Failed");
            Assert.Equal("Seat #6 is already booked.", Phone.Alerts[0].Message);
            // The booking record is kept but cancelled, and only the seat it did not lose is
            // released: seat 5 is free again, while seat 6 stays taken by the other booking.
            Assert.Equal("Booking Cancelled", new BookingService().GetBookingsByUser("03001110020").Result.Single().Status);
            var seats = new SeatService().GetSeatsByTripId(1).Result;
            Assert.True(seats.Single(s => s.Number == 5).IsAvailable);
            Assert.False(seats.Single(s => s.Number == 6).IsAvailable);
        }

        /// <summary>
        /// Both payment methods must fail the same way and leave no booking stored under the
        /// number.
        /// </summary>
        [Theory]
        [InlineData("Easypaisa Mobile Account", "03001110003")]
        [InlineData("Credit Card", "03001110004")]
        public void UnpaidPaymentBooksNothing(string method, string mobile)
        {
            OpenConfirm(Swat, "1");
            Phone.Tap(method);
            Confirm("Bilal Shah", mobile, "bilal@example.com", "Multan");
            Verify();

            WaitForAlert("Failed");
            Assert.Equal("We couldn't make the payment, please try again later.", Phone.Alerts[0].Message);
            Assert.Empty(new BookingService().GetBookingsByUser(mobile).Result);
        }

        /// <summary>
        /// The first case fails on the name, the second on a mobile number without its leading 0.
        /// </summary>
        [Theory]
        [InlineData("R2D2", "03001110010", "sara@example.com", "Lahore", "Please enter valid Full name, Email and City.")]
        [InlineData("Sara Ahmed", "3001110010", "sara@example.com", "Lahore", "Please enter valid Mobile number and verify.")]
        public void InvalidUserFieldsAreRefused(string name, string mobile, string email, string city, string message)
        {
            OpenConfirm(Hunza, "3");
            Confirm(name, mobile, email, city);

            WaitUntil(_ => Phone.Alerts.Count > 0);
            // Depending on which field fails, the confirmation prompt may come before the failure
            // alert, so it is answered when present.
            if (Phone.Alerts[0].Title == "Confirmation")
                Phone.Answer("YES");
            WaitForAlert("Failed");
            Assert.Equal(message, Phone.Alerts[0].Message);
            // The verification popup must never have opened.
            Assert.DoesNotContain("VerifyMobileView", Phone.Screen());
        }

        /// <summary>
        /// A lower-case code still applies: one seat of 10000 drops to 9000 with a 1000 discount,
        /// while every refused code raises its own alert and leaves 10000.
        /// </summary>
        [Theory]
        [InlineData("save10", null, "Total Amount: 9000/-")]
        [InlineData("OLD050", "Expired Coupon", "Total Amount: 10000/-")]
        [InlineData("FUT020", "Not Applicable", "Total Amount: 10000/-")]
        [InlineData("ABC123", "Invalid Coupon", "Total Amount: 10000/-")]
        [InlineData("NODATE", "Failed", "Total Amount: 10000/-")]
        public void CouponCodeIsAppliedOnlyWhenValid(string code, string alert, string total)
        {
            OpenConfirm(Hunza, "3");
            Phone.Type("Coupon code", code);

            if (alert != null)
            {
                WaitForAlert(alert);
                Phone.Answer("OK");
            }
            var screen = WaitFor(total);
            // The discount line must appear exactly when no alert was expected.
            Assert.Equal(alert == null, screen.Contains("Discount: 1000/-"));
        }

        /// <summary>
        /// Two Hunza seats total 20000 with a 4000 (20%) pay amount. SAVE10 takes 1000 per seat and
        /// the separate room adds 4500, so 20000 + 4500 − 2000 = 22500 whichever is applied first,
        /// and 20% of that is 4500.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SeparateRoomAndCouponAddUpInEitherOrder(bool couponFirst)
        {
            var screen = OpenConfirm(Hunza, "3", "4");
            Assert.Contains("Total Amount: 20000/-", screen);
            Assert.Contains("Pay Amount: 4000/-", screen);

            if (couponFirst)
                Phone.Type("Coupon code", "SAVE10");
            Phone.Tap("I want Separate Room");
            if (!couponFirst)
                Phone.Type("Coupon code", "SAVE10");

            screen = WaitFor("Total Amount: 22500/-");
            Assert.Contains("Separate Room: 4500/-", screen);
            Assert.Contains("Discount: 2000/-", screen);
            Assert.Contains("Pay Amount: 4500/-", screen);
            // Full payment raises the pay amount to the whole total; dropping the room then gives
            // 22500 − 4500 = 18000.
            Phone.Tap("Make full payment");
            WaitFor("Pay Amount: 22500/-");
            Phone.Tap("I want Separate Room");
            WaitFor("Pay Amount: 18000/-");
        }

        [Fact]
        public void EntriesHaveNoUnderlineNorSuggestionsAndGradientsAreDrawn()
        {
            var screen = OpenConfirm(Hunza, "3");

            Assert.Contains("gradient: #0D632B -> #309F5D (horizontal)", screen);
            // Each entry must have its underline removed, suggestions off and a gray hint; the
            // entry name is passed as the failure message.
            foreach (var entry in new[] { "Full name", "Mobile number", "Email", "Departure city", "Coupon code" })
            {
                var state = Phone.GetEntryState(entry);
                Assert.True(state.UnderlineRemoved && state.NoSuggestions && state.HintGray, entry);
            }
            // The mobile entry must use the phone keyboard class with suggestions disabled.
            Assert.Equal(InputTypes.ClassPhone | InputTypes.TextFlagNoSuggestions, Phone.GetEntryState("Mobile number").InputType);
            Phone.Back();
            Phone.Back();
            WaitFor("== page: MainPage");
            // The blog page's vertical gradient is checked after leaving the confirm page.
            Phone.Tap("ProfileBtn");
            Phone.Tap("Blog");
            WaitFor("gradient: #00FFFFFF -> #000000 (vertical)");
        }

        /// <summary>
        /// Sets the carousel position on the UI thread, opens Details, taps each seat label and
        /// books, then returns the confirm page's screen text.
        /// </summary>
        string OpenConfirm(int trip, params string[] seats)
        {
            Phone.Invoke(() => Carousel(Phone.App.MainPage).Position = trip);
            Phone.Tap("Details");
            WaitFor(" Seater");
            foreach (var seat in seats)
                Phone.Tap(seat);
            Phone.Tap("BookNowBtn");
            return WaitFor("== page: ConfirmBookingPage");
        }

        /// <summary>
        /// Depth-first search of the logical tree for the first CarouselViewControl, returning null
        /// when the tree holds none.
        /// </summary>
        static CarouselViewControl Carousel(Element element) =>
            element as CarouselViewControl ?? ((IElementController)element).LogicalChildren.Select(Carousel).FirstOrDefault(c => c != null);

        void Confirm(string name, string mobile, string email, string city)
        {
            Phone.Type("Full name", name);
            Phone.Type("Mobile number", mobile);
            Phone.Type("Email", email);
            Phone.Type("Departure city", city);
            Phone.Tap("Confirm Booking");
        }

        /// <summary>
        /// Requires the Confirmation alert raised by Confirm; the code typed is the one from the
        /// most recent SMS.
        /// </summary>
        void Verify()
        {
            WaitForAlert("Confirmation");
            Phone.Answer("YES");
            WaitFor("== popup: VerifyMobileView");
            Phone.Type("Verification code", Phone.LastSmsCode());
            Phone.Tap("VerifyBtn");
        }
    }
}

/*
 * End-to-end tests that drive the app through Phone: they tap named controls, type into labelled
 * fields and wait for the rendered screen text, which carries markers such as "== page: X" and "==
 * popup: X". ProfileTest holds the shared steps. It opens the profile screen, or opens a tile and
 * signs in along the way. It reads the app's local data and current page through Phone.Invoke,
 * fires a list refresh, and polls an async read. AccountTests checks sign-in, account editing,
 * trips, payment and cancellation, comparing the screen with what UserService, BookingService and
 * SeatService return before and after each UI step.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using norvatec.Mobile.Models;
using norvatec.Mobile.Services;
using norvatec.Mobile.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace norvatec.Mobile.Tests
{
    public abstract class ProfileTest : PhoneTest
    {
        protected ProfileTest(PhoneFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// Returns the screen text once "My Account" shows, so callers can assert on it directly,
        /// for example that a guest sees "Guest".
        /// </summary>
        protected string OpenProfile()
        {
            Phone.Tap("ProfileBtn");
            return WaitFor("My Account");
        }

        protected string Open(string tile, string page)
        {
            OpenProfile();
            Phone.Tap(tile);
            return WaitFor("== page: " + page);
        }

        /// <summary>
        /// SignIn runs between the tap and the page check because, for a guest, the tile opens the
        /// sign-in popup first. The page name is matched against the "== page: " marker only after
        /// sign-in finishes.
        /// </summary>
        protected string OpenSignedIn(string tile, string mobile, string page)
        {
            OpenProfile();
            Phone.Tap(tile);
            SignIn(mobile);
            return WaitFor("== page: " + page);
        }

        /// <summary>
        /// Each call builds and initializes a new LocalDataService inside Phone.Invoke. Tests use
        /// it to check IsLoggedIn and User after the UI has acted.
        /// </summary>
        protected LocalDataService LocalData() => Phone.Invoke(() =>
        {
            var localData = new LocalDataService();
            localData.Initialize();
            return localData;
        });

        /// <summary>
        /// Casts MainPage to NavigationPage and hands its CurrentPage to read. If MainPage is not a
        /// NavigationPage at that moment, the cast throws.
        /// </summary>
        protected T OnPage<T>(Func<Page, T> read) => Phone.Invoke(() => read(((NavigationPage)Phone.App.MainPage).CurrentPage));

        /// <summary>
        /// Raises the refresh on the named ListView as a user's pull would. The lambda returns true
        /// only because OnPage needs a result.
        /// </summary>
        protected void PullToRefresh(string listName) =>
            OnPage(page => { ((IListViewController)page.FindByName<ListView>(listName)).SendRefreshing(); return true; });

        protected Task Push(string title, object data) => new FirebaseMessageService().SendMessage(Phone.Token, title, "From Norvatec", data);

        /// <summary>
        /// Reads at least once, then re-reads every 100 ms until done accepts the value or Wait has
        /// passed. It returns the last value either way, so callers must still assert on it.
        /// Thread.Sleep blocks the calling thread between reads.
        /// </summary>
        protected static async Task<T> Eventually<T>(Func<Task<T>> read, Func<T, bool> done)
        {
            var end = DateTime.UtcNow + Wait;
            T value = await read();
            while (!done(value) && DateTime.UtcNow < end)
            {
                Thread.Sleep(100);
                value = await read();
            }
            return value;
        }
    }

    public class AccountTests : ProfileTest
    {
        /// <summary>
        /// A PNG image in Base64, written to a file for the picture picker. Its bytes must come
        /// back unchanged from UserService.
        /// </summary>
        const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==";

        public AccountTests(PhoneFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void GuestProfileAsksToSignInAndOpensBlogAndHelp()
        {
            Assert.Contains("Guest", OpenProfile());
            // For a guest, both tiles must open SigninView. Cancel must leave MainPage with no
            // popup marker at all, which is why WaitUntil waits for "== popup:" to disappear.
            foreach (var tile in new[] { "MyTripsBtn", "MyAccountBtn" })
            {
                Phone.Tap(tile);
                WaitFor("== popup: SigninView");
                Phone.Tap("CancelBtn");
                Assert.Contains("== page: MainPage", WaitUntil(screen => !screen.Contains("== popup:")));
            }
            Phone.Tap("BlogBtn");
            WaitFor("== page: NewsFeedPage");
            Phone.Back();
            WaitFor("== page: MainPage");
            Phone.Tap("HelpBtn");
            WaitFor("== page: HelpPage");
        }

        [Fact]
        public async Task SignInLoadsAndKeepsTheExistingUserWithThisPhonesToken()
        {
            // The stored token is first set to another value, so the last assert can only pass if
            // sign-in wrote this phone's token.
            var users = new UserService();
            var ali = await users.GetUserById("03001234567");
            ali.FirebaseMessagingToken = "another phone";
            await users.UpdateUser(ali.Mobile, ali);
            var screen = OpenSignedIn("MyAccountBtn", "03001234567", "MyAccountPage");

            // Waiting for the email line first ensures the account page has loaded before the name
            // is checked on that same screen.
            Assert.Contains("[Full name: Ali Khan]", WaitFor("[Email: ali@example.com]"));
            Assert.Contains("[City: Lahore]", screen);
            Phone.Back();
            WaitFor("Ali Khan");
            var localData = LocalData();
            Assert.True(localData.IsLoggedIn);
            Assert.Equal("03001234567", localData.User.Mobile);
            Assert.Equal(Phone.Token, (await users.GetUserById("03001234567")).FirebaseMessagingToken);
        }

        [Fact]
        public async Task SignInRegistersANewNumber()
        {
            // The number is typed with +92 and expected back with a leading 0, for example
            // "+923002220002" becomes "03002220002" on screen, in UserService and in local data.
            const string stored = "03002220002";
            OpenSignedIn("MyAccountBtn", "+923002220002", "MyAccountPage");

            WaitFor("[Mobile number: " + stored + "]");
            var user = await new UserService().GetUserById(stored);
            Assert.Equal(stored, user.Mobile);
            Assert.Equal(Phone.Token, user.FirebaseMessagingToken);
            Assert.Equal(stored, LocalData().User.Mobile);
        }

        [Fact]
        public void SignInRefusesABadNumber()
        {
            OpenProfile();
            Phone.Tap("MyTripsBtn");
            WaitFor("== popup: SigninView");
            // The SMS count is taken before Next. Asserting it is unchanged proves no code was
            // sent for a number starting with 04.
            int sms = Phone.Sms.Count;
            Phone.Type("Mobile number", "04001234567");
            Phone.Tap("NextBtn");

            Assert.Contains("== popup: SigninView", WaitFor("Please enter valid Mobile number and verify."));
            Assert.Equal(sms, Phone.Sms.Count);
        }

        [Fact]
        public void SignInRefusesABlockedUser()
        {
            OpenProfile();
            Phone.Tap("MyTripsBtn");
            SignIn("03009999999");

            Assert.Contains("== popup: SigninView", WaitFor("User is blocked."));
            Assert.False(LocalData().IsLoggedIn);
        }

        [Theory]
        [InlineData("12345", "Please enter the 6 digit code.")]
        [InlineData(null, "Invalid verification code.")]
        public void VerifyMobileRejectsAWrongCodeAndCancelSignsNobodyIn(string code, string error)
        {
            OpenProfile();
            Phone.Tap("MyTripsBtn");
            WaitFor("== popup: SigninView");
            Phone.Type("Mobile number", "03002220003");
            Phone.Tap("NextBtn");
            WaitFor("== popup: VerifyMobileView");
            // For the null case a six-digit code is built that cannot match the one just sent:
            // 111111 if the last code was 000000, otherwise 000000. "12345" instead fails the
            // length check.
            Phone.Type("Verification code", code ?? (Phone.LastSmsCode() == "000000" ? "111111" : "000000"));
            Phone.Tap("VerifyBtn");

            Assert.Contains("== popup: VerifyMobileView", WaitFor(error));
            Phone.Tap("CancelBtn");
            WaitFor("== popup: SigninView");
            Phone.Tap("CancelBtn");
            Assert.Contains("Guest", WaitUntil(screen => !screen.Contains("== popup:")));
            Assert.False(LocalData().IsLoggedIn);
        }

        [Fact]
        public async Task MyAccountUpdatesTheUserAndPictureThenLogsOut()
        {
            // The picture is written to the parent folder of Phone.FilesDir, and that path is
            // handed to the file picker.
            var file = Path.Combine(Path.GetDirectoryName(Phone.FilesDir), "picture.png");
            File.WriteAllBytes(file, Convert.FromBase64String(Png));
            OpenSignedIn("MyAccountBtn", "03002220004", "MyAccountPage");
            Phone.Type("Full name", "Sara Ahmed");
            Phone.Type("Email", "sara@example.com");
            Phone.Type("City", "Karachi");
            Phone.Tap("UpdatePictureBtn");
            WaitFor("== file picker: waiting for a file");
            Phone.PickFile(file);
            WaitFor("== popup: AdjustPictureView");
            Phone.Tap("AdjustBtn");
            // Update is tapped only once the view model's Picture has become a StreamImageSource,
            // that is, after AdjustBtn has applied the picked picture.
            WaitUntil(screen => OnPage(page => ((MyAccountViewModel)page.BindingContext).Picture is StreamImageSource));
            Phone.Tap("UpdateBtn");
            WaitForAlert("Updated");
            Phone.Answer("OK");
            // The newlines on both sides match the name only as a line of its own, not inside a
            // longer text.
            WaitFor("\nSara Ahmed\n");

            var user = await new UserService().GetUserById("03002220004");
            Assert.Equal(("Sara Ahmed", "sara@example.com", "Karachi"), (user.FullName, user.Email, user.City));
            // The saved picture must equal the picked file byte for byte.
            Assert.Equal(File.ReadAllBytes(file), user.Picture);
            Phone.Back();
            WaitFor("Sara Ahmed");
            Phone.Tap("MyAccountBtn");
            WaitFor("== page: MyAccountPage");
            Phone.Tap("LogoutBtn");
            Assert.Contains("Guest", WaitFor("== page: MainPage"));
            Assert.False(LocalData().IsLoggedIn);
        }

        [Fact]
        public async Task MyAccountRefusesInvalidFields()
        {
            OpenSignedIn("MyAccountBtn", "03002220005", "MyAccountPage");
            Phone.Type("Full name", "Sara");
            Phone.Type("Email", "sara.example.com");
            Phone.Type("City", "Karachi");
            Phone.Tap("UpdateBtn");

            WaitForAlert("Failed");
            Assert.Contains("Please enter valid Full name, Email and City.", Phone.Alerts[0].Message);
            // An empty FullName in UserService shows the refused update stored nothing for this
            // newly registered number.
            Assert.Equal("", (await new UserService().GetUserById("03002220005")).FullName);
        }

        [Fact]
        public async Task MyTripsListsTheUsersBookingsAndRefreshes()
        {
            OpenSignedIn("MyTripsBtn", "03002220006", "MyTripsPage");
            WaitFor("You have no trips yet.");
            // The booking is written straight through BookingService after the list showed no
            // trips. It reaches the page only after PullToRefresh.
            await new BookingService().CreateBooking(new Booking
            {
                Id = "MYTR226", TripId = 4, UserId = "03002220006", DateTime = DateTime.Now, NoOfSeats = 1, SeatNumbers = "#1",
                DepartureDate = new DateTime(2027, 11, 5), DepartureTime = new TimeSpan(9, 0, 0), DepartureCity = "Lahore", Status = "Pending Payment"
            });
            PullToRefresh("MyTripsListView");

            // Expected list line: index, day, month, trip name, duration, seats and status. For
            // example "1. 05 | Nov | Murree Hills | 2 Days, 1 Seats | Pending Payment" for the
            // booking above.
            Assert.Contains("1. 05 | Nov | Murree Hills | 2 Days, 1 Seats | Pending Payment", WaitFor("Murree Hills"));
            Phone.Item(1);
            Assert.Contains("Booking Id: MYTR226", WaitFor("== page: TripDetailsPage"));
        }

        [Fact]
        public void TripDetailsPaymentFailsUnpaidAndConfirmsPaid()
        {
            OpenSignedIn("MyTripsBtn", "03001234567", "MyTripsPage");
            WaitFor("Hunza Valley");
            Phone.Tap("Hunza Valley");
            WaitFor("Booking Id: ABCD112");
            var screen = WaitFor("Total amount\n20000/-");
            Assert.Contains("Pending Payment", screen);
            Assert.Contains("Seat numbers\n#1, #2", screen);
            Assert.Contains("Remaining amount\n20000/-", screen);

            Phone.Tap("MakePaymentBtn");
            Assert.Contains("(o) Easypaisa Mobile Account", WaitFor("Pay Amount: 20000/-"));
            Phone.Tap("PayBtn");
            WaitForAlert("Failed");
            Assert.Contains("couldn't make the payment", Phone.Alerts[0].Message);
            Phone.Answer("OK");
            // -1 means no page was pushed. The handler records the popup stack size when the card
            // page is pushed, and the assert expects 0, so every payment popup must be closed
            // before that push.
            int popupsUnderCardPage = -1;
            Phone.Invoke(() => ((NavigationPage)Phone.App.MainPage).Pushed += (sender, e) => popupsUnderCardPage = PopupNavigation.Instance.PopupStack.Count);
            Phone.Tap("Credit Card");
            Phone.Tap("PayBtn");
            WaitForAlert("Failed");
            Assert.Equal(0, popupsUnderCardPage);
            Phone.Answer("OK");
            Assert.DoesNotContain("== popup:", WaitFor("== page: TripDetailsPage"));

            // From here the fixture's Easypaisa server reports the payment as paid, so the same
            // steps now confirm the booking.
            Fixture.Servers.Easypaisa.AnswerPaid = true;
            Phone.Tap("MakePaymentBtn");
            WaitFor("Pay Amount: 20000/-");
            Phone.Tap("Credit Card");
            Phone.Tap("PayBtn");
            screen = WaitFor("Remaining amount\n0/-");
            Assert.Contains("Booking Confirmed", screen);
            Assert.Contains("Paid amount\n20000/-", screen);
            Assert.DoesNotContain("Make Payment", screen);
        }

        [Fact]
        public async Task CancelBookingFreesItsSeats()
        {
            OpenSignedIn("MyTripsBtn", "03001234567", "MyTripsPage");
            WaitFor("Murree Hills");
            Phone.Tap("Murree Hills");
            WaitFor("Cancel Booking");
            Phone.Tap("CancelBookingBtn");
            WaitForAlert("Cancel Booking");
            Phone.Answer("YES");

            Assert.DoesNotContain("Cancel Booking", WaitFor("This booking has been cancelled."));
            // Trip 4 is the Murree Hills trip, as the booking created in
            // MyTripsListsTheUsersBookingsAndRefreshes shows. Every seat numbered 3 or higher must
            // be available again after cancelling.
            var seats = await new SeatService().GetSeatsByTripId(4);
            Assert.All(seats.Where(seat => seat.Number >= 3), seat => Assert.True(seat.IsAvailable));
        }
    }
}

/*
 * UI tests for trip browsing: the upcoming carousel, calendar search, tab icons and the
 * connectivity bar, seat selection, the schedule page with its services panel, and the customized
 * trip planner. Relaunch and SetLocalData change the app's saved local data before screens read
 * it, so the offline tests can choose whether kept trips or schedules exist. Offline tests turn
 * the network off and then expect either the kept copy or the connection error.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using norvatec.Mobile.Models;
using norvatec.Mobile.Services;
using Xunit;

namespace norvatec.Mobile.Tests
{
    public class TripsTests : PhoneTest
    {
        public TripsTests(PhoneFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void UpcomingCarouselShowsTheTripAndDetailsOpensItsBookingPage()
        {
            // Waits for the 10% OFF badge, then checks the first carousel item's dates, length and
            // 10000 price.
            var screen = WaitFor("10% OFF");
            Assert.Contains("carousel: 1/2\nHunza Valley\n08 Oct - 11 Oct 2027\n4 Days", screen);
            Assert.Contains("10000/-", screen);

            Phone.Tap("Details");
            screen = WaitFor(" Seater");
            Assert.Contains("== page: BookingPage\nHunza Valley\nAbout Hunza Valley", screen);
        }

        [Fact]
        public void OfflineUpcomingShowsTheKeptTripsElseTheErrorWithReload()
        {
            Phone.Network(false);
            // With the kept upcoming trips cleared, an offline start has nothing to show except
            // the error and Reload.
            Relaunch(clearUpcomingTrips: true);
            var screen = WaitFor("(Reload)");
            Assert.Contains("No Internet Connection!\n(Reload)", screen);
            Assert.DoesNotContain("Hunza Valley", screen);

            Phone.Network(true);
            // Back online, Reload must load the carousel.
            Phone.Tap("Reload");
            WaitFor("carousel: 1/2\nHunza Valley");

            Phone.Network(false);
            // This time the kept trips remain, so an offline start shows them under the
            // network-off bar.
            Relaunch(clearUpcomingTrips: false);
            screen = WaitFor("carousel: 1/2\nHunza Valley");
            Assert.Contains("network: off", screen);
        }

        [Fact]
        public void TabsSwitchWithTheirIconsAndTheBarFollowsConnectivity()
        {
            // Image names are shown only for this test; finally restores the setting even when an
            // assertion fails.
            Phone.ShowImages = true;
            try
            {
                Phone.Tap("CalendarBtn");
                var screen = WaitFor("Naran Kaghan");
                // The selected tab shows its Selected icon while the previous tab returns to its
                // plain icon.
                Assert.Contains("<img upcoming.png>\n<img calendarSelected.png>", screen);
                Assert.DoesNotContain("carousel:", screen);

                Phone.Tap("BookOfYourChoiceBtn");
                screen = WaitFor("Plan Your Customized Trip");
                Assert.Contains("<img calendar.png>\n<img planCustomizedTripSelected.png>", screen);
                Assert.DoesNotContain("Naran Kaghan", screen);

                Phone.Tap("ProfileBtn");
                screen = WaitFor("My Account");
                Assert.Contains("<img planCustomizedTrip.png>\n<img profileSelected.png>", screen);

                // The no-connection bar follows the network on any tab and clears when it comes
                // back.
                Phone.Network(false);
                WaitFor("No Internet Connection!");
                Phone.Network(true);
                WaitUntil(s => !s.Contains("No Internet Connection!"));

                Phone.Tap("UpcomingBtn");
                screen = WaitFor("carousel: 1/2");
                Assert.Contains("<img upcomingSelected.png>", screen);
                Assert.DoesNotContain("My Account", screen);
            }
            finally
            {
                Phone.ShowImages = false;
            }
        }

        [Fact]
        public void CalendarListsTripsByMonthSearchesAndOpensTheBookingPage()
        {
            Phone.Tap("CalendarBtn");
            var screen = WaitFor("Murree Hills");
            Assert.Contains("1. October 2027 | gradient: #0D632B -> #309F5D (horizontal) | 15 | Fri | Naran Kaghan | 3 day(s) trip.", screen);
            Assert.Contains("2. November 2027 | gradient: #0D632B -> #309F5D (horizontal) | 5 | Fri | Murree Hills", screen);

            // A lower-case search still matches Naran Kaghan.
            Phone.Type("Search calendar...", "naran");
            screen = WaitUntil(s => !s.Contains("Murree Hills"));
            Assert.Contains("Naran Kaghan", screen);

            Phone.Item(1);
            // Opening the remaining row shows its booking page with four free seats.
            screen = WaitFor("Available (4)");
            Assert.Contains("== page: BookingPage\nNaran Kaghan", screen);
        }

        [Fact]
        public void BookingPageCountsSeatsAndBookNowNeedsASeat()
        {
            Phone.Tap("Details");
            // Hunza opens with 8 seats: 6 free and 2 booked.
            var screen = WaitFor("Available (6)\nSelected (0)\nBooked (2)");
            Assert.Contains("8 Seater", screen);

            Phone.Tap("BookNowBtn");
            // Book Now with no seat selected only raises an alert.
            WaitForAlert("Select Seats");
            Phone.Answer("OK");
            Phone.Tap("AboutBtn");
            WaitFor("web: http://localhost:14370/trips/1 (loaded) Hunza Valley");
            Phone.Back();
            WaitFor("== page: BookingPage");

            // Tapping 4 twice deselects it and tapping 1 adds nothing, leaving two seats selected:
            // 2 × 10000 = 20000.
            foreach (var seat in new[] { "3", "4", "4", "5", "1" })
                Phone.Tap(seat);
            screen = WaitFor("Available (4)\nSelected (2)\nBooked (2)");
            Assert.Contains("Seats\n2\nAmount\n20000/-", screen);

            Phone.Tap("BookNowBtn");
            screen = WaitFor("== page: ConfirmBookingPage");
            Assert.Contains("Total Seats: #2", screen);
            Assert.Contains("Total Amount: 20000/-", screen);
        }

        [Fact]
        public void ScheduleListsActivitiesInTimeOrderAndServicesPanelCanBeDismissedForGood()
        {
            // Clears the saved dismissal so the services panel shows on the first visit whatever
            // earlier tests saved.
            Phone.Invoke(() => SetLocalData(d => d.DontShowServicesPromptAgain = false));
            Phone.Tap("Details");
            WaitFor(" Seater");
            Phone.Tap("ScheduleBtn");
            var screen = WaitFor("Don't show again");
            Assert.Matches(@"08-Oct-2027 \|.*Day 1\n.*Departure.*8:00 AM.*\n.*Lunch stop.*1:00 PM.*\n.*09-Oct-2027 \|.*Day 2\n.*Baltit Fort", screen);

            Phone.Tap("Don't show again");
            Phone.Tap("OK");
            // Sleeps instead of waiting, because the panel must stay gone for a while, not just at
            // one moment.
            Thread.Sleep(2500);
            Assert.DoesNotContain("Don't show again", Phone.Screen());

            Phone.Back();
            Phone.Tap("ScheduleBtn");
            WaitFor("Baltit Fort");
            // On a new visit the saved dismissal must keep the panel away.
            Thread.Sleep(2500);
            Assert.DoesNotContain("Don't show again", Phone.Screen());
        }

        [Fact]
        public void OfflineScheduleShowsTheKeptCopy()
        {
            // Seeds the saved schedules with a bare entry for trip 1; the online visit must show
            // the full schedule, and offline the kept copy must still list its activities.
            Phone.Invoke(() => SetLocalData(d => d.Schedules = new List<Schedule> { new Schedule { TripId = 1 } }));
            Phone.Tap("Details");
            WaitFor(" Seater");
            Phone.Tap("ScheduleBtn");
            WaitFor("Baltit Fort");
            Phone.Back();
            WaitFor("== page: BookingPage");

            Phone.Network(false);
            Phone.Tap("ScheduleBtn");
            var screen = WaitFor("Baltit Fort");
            Assert.Contains("network: off\n== page: SchedulePage", screen);
            Assert.Contains("Lunch stop", screen);
        }

        [Fact]
        public void PlanCustomizedTripComputesTheAmountAndOpensConfirmBooking()
        {
            Phone.Tap("BookOfYourChoiceBtn");
            Phone.Tap("WhereBtn");
            var screen = WaitFor("== popup: CustomPickerView");
            Assert.Contains("Select Destination\n1. Hunza Custom", screen);
            Phone.Item(1);
            WaitFor("Hunza Custom\nWhen do you want to go?\nTrip Schedule");
            Phone.Tap("WhenBtn");
            WaitFor("== date picker:");
            Phone.PickDate(new DateTime(2027, 3, 10));
            Phone.Type("No. of seats", "3");
            screen = WaitFor("10-Mar-2027");
            // 9000 per seat × 3 = 27000; the 20% school discount below gives 7200 × 3 = 21600.
            Assert.Contains("Ticket Rate\n9000/-\nSeats\n3\nAmount\n27000/-", screen);

            Phone.Tap("Get 20% discount for School/College Trip");
            WaitFor("Ticket Rate\n7200/-\nSeats\n3\nAmount\n21600/-");
            // Honeymoon is only a checkbox here: the seats and amount stay unchanged.
            Phone.Tap("Check for Honeymoon Trip");
            Assert.Contains("[x] Check for Honeymoon Trip", Phone.Screen());
            Assert.Contains("[No. of seats: 3]\nTicket Rate\n7200/-\nSeats\n3\nAmount\n21600/-", Phone.Screen());
            Phone.Tap("(Includes)");
            WaitForAlert("Honeymoon Trip");
            // The honeymoon inclusions must not mention a room.
            Assert.DoesNotContain("room", Phone.Alerts[0].Message);
            Phone.Answer("OK");

            Phone.Tap("ScheduleBtn");
            screen = WaitFor("Baltit Fort");
            // Schedule days must start from the picked date.
            Assert.Matches(@"10-Mar-2027 \|.*Day 1\n(.*\n)*.*11-Mar-2027 \|.*Day 2", screen);
            Phone.Back();

            Phone.Tap("NextBtn");
            screen = WaitFor("== page: ConfirmBookingPage");
            Assert.Contains("Hunza Custom (Honeymoon)", screen);
            Assert.Contains("Total Seats: #3\nTicket Rate: 7200/-\nTotal Amount: 21600/-", screen);
            // Custom trips offer no separate room.
            Assert.DoesNotContain("I want Separate Room", screen);
        }

        /// <summary>
        /// Each case completes one more step; the message names the first missing one, and the app
        /// stays on MainPage.
        /// </summary>
        [Theory]
        [InlineData(false, false, "Please select your destination.")]
        [InlineData(true, false, "Please select the date of your trip.")]
        [InlineData(true, true, "Please enter number of seats.")]
        public void PlanForMeNeedsDestinationDateAndSeats(bool destination, bool date, string message)
        {
            Phone.Tap("BookOfYourChoiceBtn");
            if (destination)
            {
                Phone.Tap("WhereBtn");
                WaitFor("== popup: CustomPickerView");
                Phone.Item(1);
                WaitFor("Trip Schedule");
            }
            if (date)
            {
                Phone.Tap("WhenBtn");
                Phone.PickDate(new DateTime(2027, 4, 1));
            }

            Phone.Tap("NextBtn");
            WaitForAlert("Failed");
            Assert.Equal(message, Phone.Alerts[0].Message);
            Assert.Contains("== page: MainPage", Phone.Screen());
        }

        /// <summary>
        /// Keeps the current App, optionally clears the saved upcoming trips, starts the splash
        /// activity on the UI thread, then waits until a new App instance is showing.
        /// </summary>
        void Relaunch(bool clearUpcomingTrips)
        {
            var shown = Phone.App;
            Phone.Invoke(() =>
            {
                if (clearUpcomingTrips)
                    SetLocalData(d => d.UpcomingTrips = null);
                var context = Android.App.Application.Context;
                context.StartActivity(new Intent(context, typeof(norvatec.Mobile.Droid.SplashScreenActivity)));
            });
            WaitUntil(_ => Phone.App != shown);
        }

        /// <summary>
        /// Loads the saved data before applying the change and saving, so the other saved fields
        /// are kept.
        /// </summary>
        static void SetLocalData(Action<LocalDataService> change)
        {
            var localData = new LocalDataService();
            localData.Initialize();
            change(localData);
            localData.Save();
        }
    }
}

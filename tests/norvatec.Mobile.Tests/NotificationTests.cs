/*
 * Checks that notifications carry their data into the app: a tapped push opens the screen its
 * extras name, a data-only message still produces a notification that opens its screen, and a new
 * messaging token reaches both local data and the signed-in user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Firebase.Messaging;
using norvatec.Mobile.Droid;
using norvatec.Mobile.Services;
using Xunit;

namespace norvatec.Mobile.Tests
{
    public class NotificationTests : ProfileTest
    {
        public NotificationTests(PhoneFixture fixture) : base(fixture)
        {
        }

        [Theory]
        [InlineData("screen=bookingdetails&tripId=4&bookingId=WXYZ434", "TripDetailsPage", "Booking Id: WXYZ434")]
        [InlineData("newsFeedId=2", "NewsFeedDetailsPage", "web: http://localhost:14370/blog/1 (loaded) Ten things to pack for the northern areas")]
        [InlineData("conversation_id=1&conversation_title=Trip support", "ConversationPage", "Trip support")]
        public async Task OpeningANotificationStartsTheAppAtItsScreen(string extras, string page, string text)
        {
            // A fresh title per run lets Single find exactly this push among older notifications.
            var title = "Push " + Guid.NewGuid().ToString("N");
            // An earlier push ensures the target is not the only notification in the shade.
            await Push("Earlier " + title, new { screen = "homepage" });
            // Extras such as "a=b&c=d" become the dictionary {a: b, c: d}.
            await Push(title, extras.Split('&').Select(pair => pair.Split('=')).ToDictionary(pair => pair[0], pair => pair[1]));

            var shade = Phone.Notifications.ToList();
            var notification = shade.Single(n => n.Title == title);
            Assert.Equal("From Norvatec", notification.Text);
            // OpenNotification counts from 1, hence the +1 on the zero-based index.
            Phone.OpenNotification(shade.IndexOf(notification) + 1);
            Assert.Contains("== page: " + page + "\n", WaitFor(text));
        }

        [Fact]
        public void DataOnlyMessageStillOpensItsScreen()
        {
            var earlier = Phone.Notifications;
            Phone.Invoke(() => new NorvatecFirebaseMessagingService().OnMessageReceived(new RemoteMessage(null, null, new Dictionary<string, string> { ["newsFeedId"] = "2" })));

            var shade = Phone.Notifications.ToList();
            // The new notification is the one missing from the earlier snapshot.
            Phone.OpenNotification(shade.IndexOf(shade.Single(n => !earlier.Contains(n))) + 1);
            Assert.Contains("== page: NewsFeedDetailsPage\n", WaitFor("Ten things to pack"));
        }

        [Fact]
        public async Task NewTokenIsSavedLocallyAndOnTheSignedInUser()
        {
            Assert.Equal(Phone.Token, LocalData().FirebaseMessagingToken);
            OpenSignedIn("MyAccountBtn", "03001234567", "MyAccountPage");
            Phone.Invoke(() => new NorvatecFirebaseMessagingService().OnNewToken(Phone.Token));

            // The token may reach the user later, so the user is re-read until it matches.
            var user = await Eventually(() => new UserService().GetUserById("03001234567"), u => u.FirebaseMessagingToken == Phone.Token);
            Assert.Equal(Phone.Token, user.FirebaseMessagingToken);
        }
    }
}

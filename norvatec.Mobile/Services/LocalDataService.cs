/*
 * Keeps the app's cached state (user, trip lists, bookings, payments, conversation, load
 * timestamps, token and flags) as one JSON object in a file named norvatec.binary under the path
 * from ICurrentPath. Initialize must run before the properties are read. It creates the file with
 * defaults when absent, deserializes it into a temporary instance and copies each property onto
 * this one. Save writes every public property back and replaces the file, so changes held only in
 * memory are lost unless Save is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Xamarin.Forms;
using norvatec.Mobile.DependencyServices;
using norvatec.Mobile.Models;

namespace norvatec.Mobile.Services
{
    [Serializable]
    public class LocalDataService
    {
        public User User { get; set; }
        public List<Trip> UpcomingTrips { get; set; }
        public List<Trip> ScheduledTrips { get; set; }
        public List<CustomizedTrip> CustomizedTrips { get; set; }
        public List<NewsFeed> NewsFeeds { get; set; }
        public List<Schedule> Schedules { get; set; }
        public List<Trip> MyTrips { get; set; }
        public List<Booking> Bookings { get; set; }
        public List<PaymentDetail> PaymentDetails { get; set; }
        public Conversation Conversation { get; set; }
        public List<ConversationMessage> ConversationMessages { get; set; }
        public bool IsLoggedIn { get; set; }
        public DateTime WhenUpcomingTripsLoadedLastTime { get; set; }
        public DateTime WhenCalendarLoadedLastTime { get; set; }
        public DateTime WhenCustomizedTripsLoadedLastTime { get; set; }
        public DateTime WhenNewsFeedsLoadedLastTime { get; set; }
        public string FirebaseMessagingToken { get; set; }
        public bool DontShowServicesPromptAgain { get; set; }

        public void Initialize()
        {
            // The file holds the JSON text written by Save or CreateFile. The same path expression
            // appears in Save, so both must change together.
            var filePath = Path.Combine(DependencyService.Get<ICurrentPath>().GetCurrentPath(), "norvatec.binary");
            if (!File.Exists(filePath))
            {
                CreateFile(filePath);
            }

            // FileShare.None means no other handle may have the file open at the same time. The
            // using declaration releases it when the method returns.
            using var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None);
            var streamReader = new StreamReader(fileStream);

            // Each property is copied by hand. A property added to the class stays at its default
            // after loading unless a line is added here too, even though Save would still write
            // it.
            var localDataService = JsonConvert.DeserializeObject<LocalDataService>(streamReader.ReadToEnd());
            this.User = localDataService.User;
            this.UpcomingTrips = localDataService.UpcomingTrips;
            this.ScheduledTrips = localDataService.ScheduledTrips;
            this.CustomizedTrips = localDataService.CustomizedTrips;
            this.NewsFeeds = localDataService.NewsFeeds;
            this.Schedules = localDataService.Schedules;
            this.MyTrips = localDataService.MyTrips;
            this.Bookings = localDataService.Bookings;
            this.PaymentDetails = localDataService.PaymentDetails;
            this.Conversation = localDataService.Conversation;
            this.ConversationMessages = localDataService.ConversationMessages;
            this.IsLoggedIn = localDataService.IsLoggedIn;
            this.WhenUpcomingTripsLoadedLastTime = localDataService.WhenUpcomingTripsLoadedLastTime;
            this.WhenCalendarLoadedLastTime = localDataService.WhenCalendarLoadedLastTime;
            this.WhenCustomizedTripsLoadedLastTime = localDataService.WhenCustomizedTripsLoadedLastTime;
            this.WhenNewsFeedsLoadedLastTime = localDataService.WhenNewsFeedsLoadedLastTime;
            this.FirebaseMessagingToken = localDataService.FirebaseMessagingToken;
            this.DontShowServicesPromptAgain = localDataService.DontShowServicesPromptAgain;

            fileStream.Close();
        }

        public void Save()
        {
            var filePath = Path.Combine(DependencyService.Get<ICurrentPath>().GetCurrentPath(), "norvatec.binary");
            // FileMode.Create truncates an existing file, so every Save fully replaces the
            // previous snapshot rather than merging with it.
            var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None);
            var streamWriter = new StreamWriter(fileStream);
            streamWriter.Write(JsonConvert.SerializeObject(this));
            // Flush moves the writer's buffered text into the FileStream. Closing the FileStream
            // alone would not drain the StreamWriter's own buffer, leaving the file short.
            streamWriter.Flush();

            fileStream.Close();
        }

        private void CreateFile(string fileName)
        {
            var fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
            var streamWriter = new StreamWriter(fileStream);
            // A fresh file starts logged out, with every list null, an empty token and all four
            // load timestamps set to the moment of creation. Code reading the lists after the
            // first Initialize therefore gets null, not empty lists.
            streamWriter.Write(JsonConvert.SerializeObject(new LocalDataService()
            {
                User = null,
                UpcomingTrips = null,
                ScheduledTrips = null,
                CustomizedTrips = null,
                NewsFeeds = null,
                Schedules = null,
                MyTrips = null,
                Bookings = null,
                PaymentDetails = null,
                Conversation = null,
                ConversationMessages = null,
                IsLoggedIn = false,
                WhenUpcomingTripsLoadedLastTime = DateTime.Now,
                WhenCalendarLoadedLastTime = DateTime.Now,
                WhenCustomizedTripsLoadedLastTime = DateTime.Now,
                WhenNewsFeedsLoadedLastTime = DateTime.Now,
                FirebaseMessagingToken = "",
                DontShowServicesPromptAgain = false
            }));
            streamWriter.Flush();

            fileStream.Close();
        }
    }
}

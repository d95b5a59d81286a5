// Stand-in for Android (Mono.Android/AndroidX/Firebase/Xamarin.Forms.Platform.Android): Firebase messaging service, messages and topics.
using System.Collections.Generic;
using System.Linq;

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnNewToken(string token)
        {
        }

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }

    public class RemoteMessage
    {
        readonly Notification notification;

        public RemoteMessage(string title, string body, IDictionary<string, string> data)
        {
            if (title != null || body != null)
            {
                notification = new Notification(title, body);
            }
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; }

        public Notification GetNotification() => notification;

        public class Notification
        {
            internal Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }

            public string Title { get; }

            public string Body { get; }
        }
    }

    public class FirebaseMessaging
    {
        readonly HashSet<string> topics = new HashSet<string>();

        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        public IReadOnlyCollection<string> Topics
        {
            get
            {
                lock (topics)
                {
                    return topics.ToList();
                }
            }
        }

        public void SubscribeToTopic(string topic)
        {
            // The topic is only recorded locally and nothing is returned, whereas Firebase returns
            // a task that completes once the server registers the subscription.
            lock (topics)
            {
                topics.Add(topic);
            }
        }
    }
}

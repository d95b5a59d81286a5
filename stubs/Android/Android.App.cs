// Stand-in for Android (Mono.Android/AndroidX/Firebase/Xamarin.Forms.Platform.Android): application, activities, services and notifications.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.Core.App;

namespace Android.App
{
    public class Application : Context
    {
        readonly string filesDir;
        readonly NotificationManager notificationManager = new NotificationManager();

        public Application(string filesDir)
        {
            this.filesDir = filesDir;
        }

        public static Context Context { get; set; }

        public override Context ApplicationContext => this;

        public override Java.IO.File FilesDir
        {
            get
            {
                Directory.CreateDirectory(filesDir);
                return new Java.IO.File(filesDir);
            }
        }

        /// <summary>
        /// Only the notification service name is answered here, and any other name gives null,
        /// whereas Android returns the matching system service.
        /// </summary>
        public override object GetSystemService(string name) => name == NotificationService ? notificationManager : null;
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        /// <summary>
        /// Finish does nothing in this stub, whereas on Android it ends the activity.
        /// </summary>
        public void Finish()
        {
        }
    }

    public abstract class Service : Context
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Label { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    public enum NotificationImportance
    {
        Default = 3,
    }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
    }

    public class Notification
    {
        internal Notification()
        {
        }

        public string ChannelId { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
        public int SmallIcon { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public NotificationCompat.Style Style { get; internal set; }
    }

    public class NotificationManager
    {
        readonly object gate = new object();
        readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();
        readonly List<(int Id, Notification Notification)> shade = new List<(int Id, Notification Notification)>();

        public IReadOnlyList<(int Id, Notification Notification)> Shade
        {
            get
            {
                lock (gate)
                {
                    return shade.ToList();
                }
            }
        }

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (gate)
            {
                channels.TryAdd(channel.Id, channel);
            }
        }

        public void Notify(int id, Notification notification)
        {
            lock (gate)
            {
                // No small-icon check is made here, whereas Android rejects a notification posted
                // without a valid small icon.
                if (notification.ChannelId == null || !channels.ContainsKey(notification.ChannelId))
                {
                    return;
                }
                shade.RemoveAll(n => n.Id == id);
                shade.Add((id, notification));
            }
        }

        public void Cancel(int id)
        {
            lock (gate)
            {
                shade.RemoveAll(n => n.Id == id);
            }
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
    }

    public sealed class PendingIntent
    {
        static readonly Dictionary<(int, Type), PendingIntent> active = new Dictionary<(int, Type), PendingIntent>();

        readonly Context context;
        readonly Intent intent;
        readonly PendingIntentFlags flags;
        readonly (int, Type) key;
        bool sent;

        PendingIntent(Context context, Intent intent, PendingIntentFlags flags, (int, Type) key)
        {
            this.context = context;
            this.intent = intent;
            this.flags = flags;
            this.key = key;
        }

        // As on the device: an intent for the same activity under the same request code gets the pending
        // intent already made, with that one's extras, until a one-shot pending intent is sent.
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (active)
            {
                // Only the request code and component class form the key here, whereas Android
                // also compares the intent's action, data, type and categories when matching
                // pending intents.
                var key = (requestCode, intent.Component);
                if (!active.TryGetValue(key, out var pending))
                {
                    active[key] = pending = new PendingIntent(context, intent, flags, key);
                }
                return pending;
            }
        }

        public void Send()
        {
            lock (active)
            {
                if (sent && flags.HasFlag(PendingIntentFlags.OneShot))
                {
                    throw new CanceledException();
                }
                sent = true;
                if (flags.HasFlag(PendingIntentFlags.OneShot))
                {
                    active.Remove(key);
                }
            }
            context.StartActivity(intent);
        }

        public class CanceledException : Exception
        {
        }
    }
}

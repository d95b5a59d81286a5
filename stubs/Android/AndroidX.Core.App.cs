// Stand-in for Android (Mono.Android/AndroidX/Firebase/Xamarin.Forms.Platform.Android): NotificationCompat builder and styles.
using Android.App;
using Android.Content;
using Android.Graphics;

namespace AndroidX.Core.App
{
    /// <summary>
    /// Unlike AndroidX, no platform notification is built here: each setter only stores its value,
    /// and Build copies the stored fields into a new Notification; the styles just keep their
    /// title, summary and picture.
    /// </summary>
    public class NotificationCompat
    {
        public class Builder
        {
            readonly Notification notification = new Notification();

            /// <summary>
            /// The context is ignored in this stub, while AndroidX keeps it for building the
            /// notification.
            /// </summary>
            public Builder(Context context, string channelId)
            {
                notification.ChannelId = channelId;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                notification.SmallIcon = icon;
                return this;
            }

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                notification.AutoCancel = autoCancel;
                return this;
            }

            public Builder SetStyle(Style style)
            {
                notification.Style = style;
                return this;
            }

            public Notification Build() => new Notification
            {
                ChannelId = notification.ChannelId,
                Title = notification.Title,
                Text = notification.Text,
                ContentIntent = notification.ContentIntent,
                SmallIcon = notification.SmallIcon,
                AutoCancel = notification.AutoCancel,
                Style = notification.Style,
            };
        }

        public abstract class Style
        {
            public string BigContentTitle { get; protected set; }

            public string SummaryText { get; protected set; }
        }

        public class BigPictureStyle : Style
        {
            public Bitmap Picture { get; private set; }

            public BigPictureStyle BigPicture(Bitmap picture)
            {
                Picture = picture;
                return this;
            }

            public BigPictureStyle SetBigContentTitle(string title)
            {
                BigContentTitle = title;
                return this;
            }

            public BigPictureStyle SetSummaryText(string text)
            {
                SummaryText = text;
                return this;
            }
        }

        public class BigTextStyle : Style
        {
            public BigTextStyle SetBigContentTitle(string title)
            {
                BigContentTitle = title;
                return this;
            }

            public BigTextStyle SetSummaryText(string text)
            {
                SummaryText = text;
                return this;
            }
        }
    }
}

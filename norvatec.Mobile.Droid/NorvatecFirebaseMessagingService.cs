/*
 * Handles Firebase Cloud Messaging events on Android. A new registration token subscribes the
 * device to the "all" topic and is saved locally. For a logged-in user, the token is also written
 * to the user's server record. An incoming message becomes a system notification that opens
 * SplashScreenActivity and carries the message data as intent extras. Messages with a
 * conversation_id are not shown while the conversation page is open. An image_url entry is
 * downloaded and shown as a big picture; without one, a big-text style is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using AndroidX.Core.App;
using Firebase.Messaging;
using norvatec.Mobile.Models;
using norvatec.Mobile.Services;

using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;

namespace norvatec.Mobile.Droid
{
	[Service(Name = "com.norvatec.app.NorvatecFirebaseMessagingService")]
	[IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT", "com.google.firebase.INSTANCE_ID_EVENT" })]
	public class NorvatecFirebaseMessagingService : FirebaseMessagingService
	{
		public override void OnNewToken(string token)
		{
			SendRegistrationToServer(token);
		}

		public override void OnMessageReceived(RemoteMessage message)
        {
			// Title and body are null for a data-only message; the data dictionary is passed on in
			// either case.
			this.SendNotification(message.GetNotification()?.Title, message.GetNotification()?.Body, message.Data);
		}

		private async void SendRegistrationToServer(string token)
		{
			Firebase.Messaging.FirebaseMessaging.Instance.SubscribeToTopic("all");

			// The token is saved locally before any server update, so it is kept even when no user
			// is logged in.
			LocalDataService dataService = new LocalDataService();
			dataService.Initialize();
			dataService.FirebaseMessagingToken = token;
			dataService.Save();
            if (dataService.IsLoggedIn)
            {
                // The update is repeated until it returns without throwing; after an exception the
                // next attempt starts 10 seconds later.
                while (true)
                {
                    try
                    {
						Models.User user = dataService.User;
						user.FirebaseMessagingToken = token;
						Services.UserService userService = new Services.UserService();
						// The user's Mobile value identifies the record to update.
						await userService.UpdateUser(user.Mobile, user);
						
						break;
					}
                    catch (Exception)
                    {
						await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(10));
						continue;
                    }
                }
            }
        }

		private void SendNotification(string title, string text, IDictionary<string, string> data)
        {
			string imageUrl = data.Keys.Contains("image_url") ? data["image_url"] : null;

			//open from conversation page
			if (data.Keys.Contains("conversation_id") && ViewModels.ConversationPageViewModel.IsOpen)
			{
				return;
			}

			var intent = new Intent(this, typeof(SplashScreenActivity));
			intent.AddFlags(ActivityFlags.ClearTop);
			// Every data entry except image_url becomes a string extra, so a conversation_id entry
			// can be read by the launched activity.
			foreach (string key in data.Keys)
            {
                if (key != "image_url")
                {
					intent.PutExtra(key, data[key]);
				}
            }

			// OneShot lets this pending intent be sent only once; a request code of its own keeps
			// this notification's extras from being replaced by those of an earlier one.
			var pendingIntent = PendingIntent.GetActivity(ApplicationContext, new Random().Next(), intent, PendingIntentFlags.OneShot);

			// On Android 8 and later, a channel with this id must exist for the notification to
			// appear.
			var notificationBuilder = new NotificationCompat.Builder(this, "norvatec_notification_channel")
				.SetContentIntent(pendingIntent)
				.SetSmallIcon(Resource.Drawable.ic_stat_name)
				.SetContentTitle(title)
				.SetContentText(text)
				.SetAutoCancel(true);

			if (imageUrl != null && imageUrl != "")
            {
				NotificationCompat.BigPictureStyle style = new NotificationCompat.BigPictureStyle();
				WebClient wc = new WebClient();
				var imageBytes = wc.DownloadData(imageUrl);
				style.BigPicture(BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length));
				style.SetBigContentTitle(title);
				style.SetSummaryText(text);
				notificationBuilder.SetStyle(style);
			}
			else
            {
				NotificationCompat.BigTextStyle style = new NotificationCompat.BigTextStyle();
				style.SetBigContentTitle(title);
				style.SetSummaryText(title);
				notificationBuilder.SetStyle(style);
			}

			var notification = notificationBuilder.Build();
			var notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;
			var rnd = new Random();
			// The id is picked at random from 0 to 999; reusing an id that is still showing
			// replaces that notification.
			int notificationId = rnd.Next(0, 1000);
			notificationManager.Notify(notificationId, notification);
		}
	}
}

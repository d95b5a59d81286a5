/*
 * Starts the Android activity. It initialises the popup library and Xamarin.Forms, registers a
 * notification channel, and then builds the shared App with constructor arguments chosen from the
 * launching intent's extras.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace norvatec.Mobile.Droid
{
	/// <summary>
	/// ConfigurationChanges keeps the activity alive through rotation and screen-size changes
	/// instead of recreating it and rerunning OnCreate.
	/// </summary>
	[Activity(Label = "Norvatec", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
	public class MainActivity : FormsAppCompatActivity
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			Rg.Plugins.Popup.Popup.Init(this);
			Forms.Init(this, savedInstanceState);

			var channel = new NotificationChannel("norvatec_notification_channel", "Norvatec", NotificationImportance.Default);
			var notificationManager = GetSystemService(NotificationService) as NotificationManager;
			notificationManager.CreateNotificationChannel(channel);

			// The extras come from a tapped notification's data and choose the screen to open.
			string newsFeedId = Intent.GetStringExtra("newsFeedId");
			string conversationId = Intent.GetStringExtra("conversation_id");
			// The screen extra is checked first, so booking details wins over any news feed or
			// conversation extras. int.Parse throws if tripId is missing or not numeric.
			if (Intent.GetStringExtra("screen") == "bookingdetails")
			{
				LoadApplication(new App(int.Parse(Intent.GetStringExtra("tripId")), Intent.GetStringExtra("bookingId")));
			}
			else if (newsFeedId != null)
			{
				LoadApplication(new App(int.Parse(newsFeedId)));
			}
			else if (conversationId != null)
			{
				LoadApplication(new App(conversationId, Intent.GetStringExtra("conversation_title")));
			}
			else
			{
				LoadApplication(new App());
			}
		}
	}
}

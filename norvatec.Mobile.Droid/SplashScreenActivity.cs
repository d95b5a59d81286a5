using Android.App;
using Android.Content;
using Android.OS;

namespace norvatec.Mobile.Droid
{
	/// <summary>
	/// The launcher: it hands the extras it was started with (a tapped notification's data) on to
	/// MainActivity.
	/// </summary>
	[Activity(MainLauncher = true, NoHistory = true, Label = "Norvatec")]
	public class SplashScreenActivity : Activity
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			var intent = new Intent(this, typeof(MainActivity));
			intent.PutExtras(Intent);
			StartActivity(intent);
			Finish();
		}
	}
}

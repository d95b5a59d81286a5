/*
 * Android implementation of ICurrentPath, registered with the Xamarin.Forms DependencyService,
 * that returns the app's private files directory.
 */
using norvatec.Mobile.DependencyServices;

[assembly: Xamarin.Forms.Dependency(typeof(norvatec.Mobile.Droid.CurrentPath))]
namespace norvatec.Mobile.Droid
{
	public class CurrentPath : ICurrentPath
	{
		public string GetCurrentPath()
		{
			return Android.App.Application.Context.FilesDir.AbsolutePath;
		}
	}
}

/*
 * Backs a page that shows a trip's web page in a WebView. It keeps a loading indicator on and the
 * WebView hidden until the first navigation completes.
 */
using System.ComponentModel;
using norvatec.Mobile.Models;
using Xamarin.Forms;

namespace norvatec.Mobile.ViewModels
{
    public class AboutViewModel : INotifyPropertyChanged
    {
        INavigation Navigation { get; set; }

        public string Title { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// The setters raise no change notification; only the explicit OnPropertyChanged calls
        /// update bound views.
        /// </summary>
        public bool IsWebViewVisible { get; set; }
        public bool IsLoading { get; set; }

        public AboutViewModel(INavigation navigation, Trip trip)
        {
            Navigation = navigation;

            Title = "About " + trip.Title;
            // Appends trips/ and the trip Id directly to WebsiteUrl with no separator added. For
            // example, trip 7 gives WebsiteUrl followed by trips/7.
            Url = Properties.Resources.WebsiteUrl + "trips/" + trip.Id.ToString();
            IsWebViewVisible = false;
            IsLoading = true;
        }

        public async void BackBtn_Clicked()
        {
            await Navigation.PopAsync(true);
        }

        /// <summary>
        /// Each new navigation turns the indicator back on but leaves the WebView visible once it
        /// has been shown.
        /// </summary>
        public void AboutWebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            IsLoading = true;
            OnPropertyChanged("IsLoading");
        }

        public void AboutWebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            IsWebViewVisible = true;
            IsLoading = false;
            OnPropertyChanged("IsWebViewVisible");
            OnPropertyChanged("IsLoading");
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string PropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}

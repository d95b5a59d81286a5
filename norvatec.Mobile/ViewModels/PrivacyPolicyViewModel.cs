/*
 * Backs a page that shows the privacy policy web page, whose address is the website URL resource
 * plus a fixed path. The web view stays hidden with the loading indicator on until its first
 * Navigated event; later navigations turn the indicator on and off again.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace norvatec.Mobile.ViewModels
{
    public class PrivacyPolicyViewModel : INotifyPropertyChanged
    {
        INavigation Navigation { get; set; }

        public string Url { get; set; }
        public bool IsWebViewVisible { get; set; }
        public bool IsLoading { get; set; }

        public PrivacyPolicyViewModel(INavigation navigation)
        {
            Navigation = navigation;

            // Plain concatenation, so the resource must end with a slash for the path to join
            // correctly.
            Url = Properties.Resources.WebsiteUrl + "privacy-policy";
            IsWebViewVisible = false;
            IsLoading = true;
        }

        public async void BackBtn_Clicked()
        {
            await Navigation.PopAsync(true);
        }

        public void PrivacyPolicyWebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            IsLoading = true;
            OnPropertyChanged("IsLoading");
        }

        public void PrivacyPolicyWebView_Navigated(object sender, WebNavigatedEventArgs e)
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

/*
 * Shows the current user's picture and name on the profile screen, read from the local store, with
 * a placeholder and "Guest" when nobody is signed in. The My trips and My account buttons first go
 * through sign-in, which may show the sign-in popup, and continue only with a user. The profile is
 * reloaded after sign-in and when the account or help page closes, so changes made there appear.
 */
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using norvatec.Mobile.Models;
using norvatec.Mobile.Services;
using norvatec.Mobile.Views;
using Xamarin.Forms;

namespace norvatec.Mobile.ViewModels
{
    public class ProfileViewModel : INotifyPropertyChanged
    {
        INavigation Navigation { get; set; }

        public ImageSource Picture { get; set; }
        public string FullName { get; set; }

        public ProfileViewModel(INavigation navigation)
        {
            Navigation = navigation;

            LoadProfile();
        }

        public void LoadProfile()
        {
            LocalDataService localDataService = new LocalDataService();
            localDataService.Initialize();

            // A stored User is ignored unless IsLoggedIn is set.
            User user = localDataService.IsLoggedIn ? localDataService.User : null;
            byte[] picture = user?.Picture;

            Picture = picture != null ? ImageSource.FromStream(() => new MemoryStream(picture)) : ImageSource.FromFile("placeholder.png");
            // An empty or missing name also falls back to "Guest".
            FullName = string.IsNullOrEmpty(user?.FullName) ? "Guest" : user.FullName;
            OnPropertyChanged("Picture");
            OnPropertyChanged("FullName");
        }

        /// <summary>
        /// Reloads the profile even when sign-in is cancelled, in which case the result is null.
        /// </summary>
        async Task<User> SignIn()
        {
            User user = await SigninViewModel.SignIn(Navigation);
            LoadProfile();
            return user;
        }

        public async void MyTripsBtn_Clicked()
        {
            User user = await SignIn();
            if (user == null)
                return;

            // The user's Mobile is what My trips uses as its user id.
            await Navigation.PushAsync(new MyTripsPage(user.Mobile));
        }

        public async void MyAccountBtn_Clicked()
        {
            User user = await SignIn();
            if (user == null)
                return;

            MyAccountPage myAccountPage = new MyAccountPage(user);
            myAccountPage.Disappearing += (sender, e) => LoadProfile();

            await Navigation.PushAsync(myAccountPage);
        }

        public async void BlogBtn_Clicked()
        {
            await Navigation.PushAsync(new NewsFeedPage());
        }

        public async void HelpBtn_Clicked()
        {
            HelpPage helpPage = new HelpPage();
            helpPage.Disappearing += (sender, e) => LoadProfile();

            await Navigation.PushAsync(helpPage);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string PropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}

/*
 * Edits the signed-in user's profile: name, email, city and picture, with the mobile number used
 * as the key. The fields are copied from the given User at construction. UpdateBtn_Clicked
 * validates them, builds a new User from the edited fields plus the unchanged ones, sends it to
 * the user service and caches it. Changing the picture picks a file, waits for an adjust popup to
 * close and keeps the resulting bytes until the next update sends them. Logout clears the cached
 * account data and pops the page.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Rg.Plugins.Popup.Extensions;
using norvatec.Mobile.Models;
using norvatec.Mobile.Services;
using norvatec.Mobile.Views;
using Xamarin.Forms;

namespace norvatec.Mobile.ViewModels
{
    public class MyAccountViewModel : INotifyPropertyChanged
    {
        INavigation Navigation { get; set; }
        MyAccountPage MyAccountPage { get; set; }
        /// <summary>
        /// Last saved user. It supplies the fields the form does not edit, DateTime and IsBlocked,
        /// and is replaced after each successful update.
        /// </summary>
        User User { get; set; }
        /// <summary>
        /// Bytes of the current picture, which may be chosen but not yet sent; only
        /// UpdateBtn_Clicked uploads them.
        /// </summary>
        byte[] PictureBytes { get; set; }

        public ImageSource Picture { get; set; }
        public string FullName { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public string City { get; set; }
        public bool IsLoading { get; set; }

        public MyAccountViewModel(INavigation navigation, MyAccountPage myAccountPage, User user)
        {
            Navigation = navigation;
            MyAccountPage = myAccountPage;
            User = user;

            FullName = user.FullName;
            Mobile = user.Mobile;
            Email = user.Email;
            City = user.City;
            PictureBytes = user.Picture;
            // The factory makes a fresh MemoryStream each time the image loads; when there are no
            // bytes, a placeholder file is shown instead.
            Picture = PictureBytes != null ? ImageSource.FromStream(() => new MemoryStream(PictureBytes)) : ImageSource.FromFile("placeholder.png");
        }

        public async void UpdateBtn_Clicked()
        {
            if (IsLoading)
                return;

            if (!CrossConnectivity.Current.IsConnected)
            {
                await MyAccountPage.DisplayAlert("Failed", "No Internet Connection!", "OK");
                return;
            }

            TextService textService = new TextService();
            // The name rule is also applied to the city.
            if (!textService.VerifyName(FullName) || !textService.VerifyEmail(Email) || !textService.VerifyName(City))
            {
                await MyAccountPage.DisplayAlert("Failed", "Please enter valid Full name, Email and City.", "OK");
                return;
            }

            IsLoading = true;
            OnPropertyChanged("IsLoading");

            try
            {
                LocalDataService localDataService = new LocalDataService();
                localDataService.Initialize();

                // The messaging token is taken from the local cache rather than from the old User,
                // so the cached device token is what gets sent.
                User user = new User()
                {
                    Mobile = Mobile,
                    FullName = FullName,
                    Email = Email,
                    City = City,
                    Picture = PictureBytes,
                    DateTime = User.DateTime,
                    FirebaseMessagingToken = localDataService.FirebaseMessagingToken,
                    IsBlocked = User.IsBlocked
                };

                UserService userService = new UserService();
                // The mobile number identifies which record is updated.
                await userService.UpdateUser(user.Mobile, user);

                // Local state and the cache change only after the service call succeeds; a failure
                // leaves both as they were.
                User = user;
                localDataService.User = user;
                localDataService.Save();
                // Only FullName is re-announced; the other fields already show the values typed
                // into their bound inputs.
                OnPropertyChanged("FullName");

                await MyAccountPage.DisplayAlert("Updated", "Your account has been updated.", "OK");
            }
            catch (Exception ex)
            {
                await MyAccountPage.DisplayAlert("Failed", ex.Message, "OK");
            }

            IsLoading = false;
            OnPropertyChanged("IsLoading");
        }

        public async void UpdatePictureBtn_Clicked()
        {
            if (IsLoading)
                return;

            try
            {
                FileData fileData = await CrossFilePicker.Current.PickFile();

                if (fileData == null)
                    return;

                // AutoReset handle that is set when the popup disappears; this is how the method
                // learns the adjust popup has closed.
                EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

                AdjustPictureView adjustPictureView = new AdjustPictureView(fileData);

                adjustPictureView.Disappearing += (sender, e) =>
                {
                    waitHandle.Set();
                };

                await Navigation.PushPopupAsync(adjustPictureView, true);

                // The wait runs on a thread-pool thread so the UI thread stays free to show and
                // close the popup; blocking the UI thread would stop the popup from ever closing.
                await Task.Run(() =>
                {
                    return waitHandle.WaitOne();
                });

                // A null Picture means the popup closed without a result, so the old picture
                // stays.
                if (adjustPictureView.Picture != null)
                {
                    // Copied into a local so the stream factory keeps these bytes even if
                    // PictureBytes changes later.
                    byte[] picture = adjustPictureView.Picture;
                    PictureBytes = picture;
                    Picture = ImageSource.FromStream(() => new MemoryStream(picture));
                    OnPropertyChanged("Picture");
                }
            }
            catch (Exception ex)
            {
                await MyAccountPage.DisplayAlert("Failed", ex.Message, "OK");
            }
        }

        public async void LogoutBtn_Clicked()
        {
            // Every account-bound cache field is nulled and IsLoggedIn cleared in a single Save
            // before the page pops.
            LocalDataService localDataService = new LocalDataService();
            localDataService.Initialize();
            localDataService.User = null;
            localDataService.Conversation = null;
            localDataService.ConversationMessages = null;
            localDataService.MyTrips = null;
            localDataService.IsLoggedIn = false;
            localDataService.Save();

            await Navigation.PopAsync(true);
        }

        public async void BackBtn_Clicked()
        {
            await Navigation.PopAsync(true);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string PropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}

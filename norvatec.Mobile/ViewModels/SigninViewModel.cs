/*
 * Handles signing in by mobile number. The static SignIn returns the stored user, or shows
 * SigninView as a popup and waits on a handle until it disappears. In the popup, Next verifies the
 * number through the text service, looks the user up, then registers a new user or refreshes the
 * messaging token of an existing one. It saves the user as logged in, passes it to the view and
 * closes the popup. Cancel passes null instead, and either way the Disappearing event releases the
 * waiting SignIn, which then reads the view's User.
 */
using System;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using norvatec.Mobile.Models;
using norvatec.Mobile.Services;
using norvatec.Mobile.Views;
using Xamarin.Forms;

namespace norvatec.Mobile.ViewModels
{
    public class SigninViewModel : INotifyPropertyChanged
    {
        INavigation Navigation { get; set; }
        /// <summary>
        /// The popup that owns this view model; results go back through its UpdateResult.
        /// </summary>
        SigninView SigninView { get; set; }

        public string Mobile { get; set; }
        public string ErrorMessage { get; set; }
        public bool IsVisibleError { get; set; }
        public bool IsLoading { get; set; }

        public SigninViewModel(INavigation navigation, SigninView signinView)
        {
            Navigation = navigation;
            SigninView = signinView;
        }

        // The signed-in user, else the one SigninView hands back (null when it is cancelled).
        public static async Task<User> SignIn(INavigation navigation)
        {
            LocalDataService localDataService = new LocalDataService();
            localDataService.Initialize();

            if (localDataService.IsLoggedIn)
                return localDataService.User;

            // The handle is set when the popup disappears, and the wait below runs on a pool
            // thread so the UI thread can still run the popup.
            EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

            SigninView signinView = new SigninView();
            signinView.Disappearing += (sender, e) =>
            {
                waitHandle.Set();
            };

            await navigation.PushPopupAsync(signinView, true);

            await Task.Run(() =>
            {
                return waitHandle.WaitOne();
            });

            return signinView.User;
        }

        public async void NextBtn_Clicked()
        {
            // Repeated taps during a sign-in are ignored, and the offline check shows its error
            // without starting the spinner.
            if (IsLoading) return;

            if (!CrossConnectivity.Current.IsConnected)
            {
                ShowError("No Internet Connection!");
                return;
            }

            IsLoading = true;
            IsVisibleError = false;
            OnPropertyChanged("IsLoading");
            OnPropertyChanged("IsVisibleError");

            try
            {
                TextService textService = new TextService();

                if (await textService.VerifyMobile(Mobile, Navigation))
                {
                    LocalDataService localDataService = new LocalDataService();
                    localDataService.Initialize();

                    // The number with its "+92" text replaced by "0" is the id used for lookup,
                    // registration and storage.
                    string mobile = Mobile.Replace("+92", "0");

                    UserService userService = new UserService();
                    // Expected to return a user object even for an unknown id; a null Mobile on it
                    // is what marks the number as new below.
                    User user = await userService.GetUserById(mobile);

                    // Not registered yet
                    if (user.Mobile == null)
                    {
                        user = new User()
                        {
                            Mobile = mobile,
                            FullName = "",
                            Email = "",
                            City = "",
                            DateTime = DateTime.Now,
                            FirebaseMessagingToken = localDataService.FirebaseMessagingToken
                        };

                        // Any reply other than "OK" is shown as the error, and the popup stays
                        // open.
                        string result = await userService.RegisterUser(user);

                        if (result != "OK")
                        {
                            ShowError(result);
                            return;
                        }
                    }
                    else if (user.IsBlocked)
                    {
                        ShowError("User is blocked.");
                        return;
                    }
                    else
                    {
                        // Existing users get the messaging token held in the local store on every
                        // sign-in.
                        user.FirebaseMessagingToken = localDataService.FirebaseMessagingToken;
                        await userService.UpdateUser(user.Mobile, user);
                    }

                    // Saved only after registration or update went through, so a step that fails
                    // or throws never marks the user logged in.
                    localDataService.User = user;
                    localDataService.IsLoggedIn = true;
                    localDataService.Save();

                    // The result is set before closing, because closing raises Disappearing and
                    // SignIn then reads the view's User.
                    SigninView.UpdateResult(user);
                    await Navigation.PopPopupAsync(true);
                }
                else
                {
                    ShowError("Please enter valid Mobile number and verify.");
                }
            }
            catch (Exception ex)
            {
                // Any exception's message is shown in the popup, which stays open for another try.
                ShowError(ex.Message);
            }
            finally
            {
                // Runs on every exit from the try, including the early returns after an error.
                IsLoading = false;
                OnPropertyChanged("IsLoading");
            }
        }

        public async void CancelBtn_Clicked()
        {
            SigninView.UpdateResult(null);
            await Navigation.PopPopupAsync(true);
        }

        void ShowError(string message)
        {
            ErrorMessage = message;
            IsVisibleError = true;
            OnPropertyChanged("ErrorMessage");
            OnPropertyChanged("IsVisibleError");
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string PropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}

/*
 * Drives the popup that checks the SMS code sent during Firebase phone sign-in. A 60-second
 * countdown, started on creation and after each resend, blocks resending until it reaches zero.
 * Verifying signs in with the code and the stored verification id, reports true to the view and
 * closes the popup; cancel reports false. IsLoading keeps verify and resend from overlapping.
 */
using System;
using System.Linq;
using Plugin.Connectivity;
using Plugin.FirebaseAuth;
using Rg.Plugins.Popup.Extensions;
using System.ComponentModel;
using norvatec.Mobile.Views;
using Xamarin.Forms;

namespace norvatec.Mobile.ViewModels
{
    public class VerifyMobileViewModel : INotifyPropertyChanged
    {
        const int ResendCodeSeconds = 60;

        INavigation Navigation { get; set; }
        VerifyMobileView VerifyMobileView { get; set; }
        /// <summary>
        /// Replaced after each successful resend, so a code is checked against the latest request.
        /// </summary>
        PhoneNumberVerificationResult VerificationResult { get; set; }
        string Mobile { get; set; }
        int SecondsLeft { get; set; }

        public string ResendCode { get; set; }
        public string ResendCodeColor { get; set; }
        public string VerificationCode { get; set; }
        public string ErrorMessage { get; set; }
        public bool IsVisibleError { get; set; }
        public bool IsLoading { get; set; }

        public VerifyMobileViewModel(INavigation navigation, VerifyMobileView verifyMobileView, PhoneNumberVerificationResult verificationResult, string mobile)
        {
            Navigation = navigation;
            VerifyMobileView = verifyMobileView;
            VerificationResult = verificationResult;
            Mobile = mobile;

            StartCountdown();
        }

        /// <summary>
        /// The timer returns false once SecondsLeft reaches zero, which stops it; for example from
        /// 60 the label counts 59 down to 1, then switches to a green "Resend code".
        /// </summary>
        void StartCountdown()
        {
            SecondsLeft = ResendCodeSeconds;
            ResendCode = "Resend code in " + SecondsLeft.ToString() + "s";
            ResendCodeColor = "Gray";
            OnPropertyChanged("ResendCode");
            OnPropertyChanged("ResendCodeColor");

            // A new timer is only started when the previous one has already stopped, because
            // resend is only allowed at zero.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                SecondsLeft--;

                if (SecondsLeft > 0)
                {
                    ResendCode = "Resend code in " + SecondsLeft.ToString() + "s";
                }
                else
                {
                    ResendCode = "Resend code";
                    ResendCodeColor = "#309F5D";
                    OnPropertyChanged("ResendCodeColor");
                }

                OnPropertyChanged("ResendCode");
                return SecondsLeft > 0;
            });
        }

        public async void VerifyBtn_Clicked()
        {
            if (IsLoading) return;

            // Rejects null, wrong-length or non-digit input before any network call; for example
            // "12345" or "12a456" fails here.
            if (VerificationCode == null || VerificationCode.Length != 6 || !VerificationCode.All(char.IsDigit))
            {
                ShowError("Please enter the 6 digit code.");
                return;
            }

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
                var credential = CrossFirebaseAuth.Current.PhoneAuthProvider.GetCredential(VerificationResult.VerificationId, VerificationCode);
                await CrossFirebaseAuth.Current.Instance.SignInWithCredentialAsync(credential);

                // The result is set before the popup closes so the view has it when it is
                // dismissed.
                VerifyMobileView.UpdateResult(true);
                await Navigation.PopPopupAsync(true);
            }
            catch (FirebaseAuthException)
            {
                ShowError("Invalid verification code.");
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }

            IsLoading = false;
            OnPropertyChanged("IsLoading");
        }

        public async void ResendCodeBtn_Clicked()
        {
            // Allowed only after the countdown has ended and while nothing is loading.
            if (IsLoading || SecondsLeft > 0) return;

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
                // Rebuilds the number as +92 plus the local digits: a leading 0 is dropped, and an
                // input already starting with +92 first has that prefix turned into 0 so it ends
                // up with the same form.
                VerificationResult = await CrossFirebaseAuth.Current.PhoneAuthProvider.VerifyPhoneNumberAsync("+92" + Mobile.Replace("+92", "0").Substring(1));
                StartCountdown();
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }

            IsLoading = false;
            OnPropertyChanged("IsLoading");
        }

        public async void CancelBtn_Clicked()
        {
            VerifyMobileView.UpdateResult(false);
            await Navigation.PopPopupAsync(true);
        }

        /// <summary>
        /// Sets only the error fields; callers reset IsLoading themselves.
        /// </summary>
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

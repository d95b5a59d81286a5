/*
 * Popup page for confirming a phone verification: it builds a view model from the verification
 * result and number, passes itself along, routes taps on three controls to that model's handlers,
 * and keeps the outcome in Result.
 */
using Plugin.FirebaseAuth;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using norvatec.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace norvatec.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerifyMobileView : PopupPage
    {
        public bool Result { get; set; }
        public VerifyMobileView(PhoneNumberVerificationResult verificationResult, string mobile)
        {
            // Must run first so the named controls exist before gestures are attached to them.
            InitializeComponent();
            var viewModel = new VerifyMobileViewModel(Navigation, this, verificationResult, mobile);

            CancelBtn.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(viewModel.CancelBtn_Clicked)
            });

            ResendCodeBtn.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(viewModel.ResendCodeBtn_Clicked)
            });

            VerifyBtn.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(viewModel.VerifyBtn_Clicked)
            });

            BindingContext = viewModel;
        }

        public void UpdateResult(bool result)
        {
            // Result stays false until this is called.
            Result = result;
        }
    }
}

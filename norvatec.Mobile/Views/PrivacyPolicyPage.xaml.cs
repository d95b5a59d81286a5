/*
 * Builds the privacy policy page, handing the back control's taps and the web view's navigation
 * events to one view model that shares the page's navigation and is also the binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using norvatec.Mobile.ViewModels;

namespace norvatec.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyPolicyPage : ContentPage
    {
        public PrivacyPolicyPage()
        {
            // Runs first so BackBtn and PrivacyPolicyWebView exist before handlers are attached.
            InitializeComponent();
            var ViewModel = new PrivacyPolicyViewModel(Navigation);
            BackBtn.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(ViewModel.BackBtn_Clicked) });
            // Webview Events to be binded from PrivacyPolicyViewModel.cs
            PrivacyPolicyWebView.Navigating += ViewModel.PrivacyPolicyWebView_Navigating;
            PrivacyPolicyWebView.Navigated += ViewModel.PrivacyPolicyWebView_Navigated;
            BindingContext = ViewModel;
        }
    }
}

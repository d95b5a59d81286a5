/*
 * Popup sign-in page that hands its navigation and itself to a view model, routes taps on the
 * cancel and next controls to that model's handlers, and keeps whatever user UpdateResult
 * receives.
 */
using Rg.Plugins.Popup.Pages;
using norvatec.Mobile.Models;
using norvatec.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace norvatec.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SigninView : PopupPage
    {
        public User User { get; set; }

        public SigninView()
        {
            InitializeComponent();
            var vm = new SigninViewModel(Navigation, this);
            // Tap recognizers wrap the view model's handler methods in commands, so the handlers
            // run on a tap.
            CancelBtn.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(vm.CancelBtn_Clicked) });
            NextBtn.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(vm.NextBtn_Clicked) });
            BindingContext = vm;
        }

        public void UpdateResult(User user)
        {
            // Only the reference is replaced; no property-change notification is raised here.
            User = user;
        }

    }
}

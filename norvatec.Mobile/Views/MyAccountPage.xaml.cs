/*
 * Sets up the account page for a given user by creating a view model that receives the page's
 * navigation, the page itself and the user, attaching tap gestures that run its handlers, and
 * making it the page's binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using norvatec.Mobile.ViewModels;
using norvatec.Mobile.Models;

namespace norvatec.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyAccountPage : ContentPage
    {
        public MyAccountPage(User user)
        {
            // Must run before the gesture wiring, because it creates the named elements referenced
            // below.
            InitializeComponent();

            var MyAccountModel = new MyAccountViewModel(Navigation, this, user);

            BackBtn.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(MyAccountModel.BackBtn_Clicked) });
            LogoutBtn.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(MyAccountModel.LogoutBtn_Clicked) });
            // Tapping the profile picture or the update-picture button runs the same handler.
            ProfilePictureBtn.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(MyAccountModel.UpdatePictureBtn_Clicked) });
            UpdatePictureBtn.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(MyAccountModel.UpdatePictureBtn_Clicked) });
            UpdateBtn.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(MyAccountModel.UpdateBtn_Clicked) });

            this.BindingContext = MyAccountModel;
        }
    }
}

/*
 * Builds the help screen: one HelpViewModel, given this page and its Navigation, handles all six
 * tap gestures wired below and also serves as the binding context.
 */
using norvatec.Mobile.ViewModels;
using Plugin.FirebaseAuth;
using norvatec.Mobile.Models;
using System.Runtime.CompilerServices;

using Xamarin.Essentials;
using RestSharp;

using Newtonsoft.Json;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace norvatec.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPage : ContentPage
    {

        public HelpPage()
        {
            // Must run first, because it creates the named XAML elements (BackBtn, CallBtn and the
            // rest) that the gesture wiring below uses.
            InitializeComponent();

            // This one instance is shared by every tap command and the bindings, so they all see
            // the same view model state.
            var viewmodel = new HelpViewModel(Navigation,this);
            
            // Each recognizer wraps a view model method in a Command, so tapping the element calls
            // that method.
            BackBtn.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(viewmodel.BackBtn_Clicked)
            });

            CallBtn.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(viewmodel.CallBtn_Clicked)
            });

            LiveChatBtn.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(viewmodel.LiveChatBtn_Clicked)
            });

            EmailBtn.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(viewmodel.EmailBtn_Clicked)
            });

            FaqBtn.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(viewmodel.FaqBtn_Clicked)
            });
            

            PrivacyPolicyBtn.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(viewmodel.PrivacyPolicyBtn_Clicked)
            });

            // Set last, so XAML bindings resolve against the same view model that handles the
            // taps.
            BindingContext = viewmodel;

        }
    }
}

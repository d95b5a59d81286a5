/*
 * Builds the FAQ page, hands its Navigation to a new view model, routes taps on the back button to
 * that model's handler, and binds the page to it.
 */
using norvatec.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace norvatec.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FaqPage : ContentPage
    {
        public FaqPage()
        {
            // Must run first, because it creates the XAML-named BackBtn that the gesture setup
            // below uses.
            InitializeComponent();

            var faqViewModel = new FaqViewModel(Navigation);

            BackBtn.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(faqViewModel.BackBtn_Clicked)
            });

            BindingContext = faqViewModel;
        }
    }
}

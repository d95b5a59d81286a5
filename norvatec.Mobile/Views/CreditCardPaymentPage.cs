/*
 * Shows a card payment web view whose logic lives in a view model that is given this page and its
 * navigation stack. The view model reports back through UpdateResult and UpdateIsClosed, and the
 * outcome is exposed as Result and IsClosed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Runtime.CompilerServices;
using System.Net.Http;
using RestSharp;
using norvatec.Mobile.Models;
using Xamarin.Essentials;
using norvatec.Mobile.ViewModels;

namespace norvatec.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreditCardPaymentPage : ContentPage
    {
        public bool Result { get; set; }

        public bool IsClosed { get; set; }

        public CreditCardPaymentPage(string orderId, double transactionAmount, string mobileAccountNo,
                                     string emailAddress)
        {
            InitializeComponent();

            CreditCardPaymentViewModel viewModel = new CreditCardPaymentViewModel(this.Navigation, this,
                                                                                  orderId, transactionAmount,
                                                                                  mobileAccountNo, emailAddress);

            // The back control is tapped rather than clicked, so a tap gesture routes it to the
            // view model's handler.
            BackBtn.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(viewModel.BackBtn_Clicked)
            });

            // Every completed web view navigation is passed to the view model.
            CreditCardPaymentWebView.Navigated += viewModel.CreditCardPaymentWebView_Navigated;

            this.BindingContext = viewModel;
        }

        protected override bool OnBackButtonPressed()
        {
            // A hardware back press marks the page closed without touching Result, then keeps the
            // default back behaviour.
            IsClosed = true;
            return base.OnBackButtonPressed();
        }

        public void UpdateResult(bool result)
        {
            Result = result;
        }

        public void UpdateIsClosed(bool isClosed)
        {
            IsClosed = isClosed;
        }
    }
}

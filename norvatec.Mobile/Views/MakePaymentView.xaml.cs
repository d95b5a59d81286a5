/*
 * Popup page that builds a view model from the booking id and amounts, routes taps on its cancel
 * and pay controls to that model, and binds to it; the model receives this page, and Result holds
 * whatever UpdateResult last stored.
 */
using Newtonsoft.Json;
using Rg.Plugins.Popup.Pages;
using RestSharp;
using norvatec.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace norvatec.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MakePaymentView : PopupPage
    {
		public bool Result { get; set; }
		public MakePaymentView (string bookingId, int totalAmount, int remainingAmount)
		{
			// Must run first so CancelBtn and PayBtn exist before gestures are attached.
			InitializeComponent ();
            MakePaymentViewModel makePaymentViewModel = new MakePaymentViewModel(this.Navigation, this, bookingId,totalAmount,remainingAmount);
			CancelBtn.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(makePaymentViewModel.CancelBtn_Clicked) });
			PayBtn.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(makePaymentViewModel.PayBtn_Clicked) });

			BindingContext = makePaymentViewModel;

		}
		public void UpdateResult(bool result)
		{
			this.Result = result;
		}
	}
}

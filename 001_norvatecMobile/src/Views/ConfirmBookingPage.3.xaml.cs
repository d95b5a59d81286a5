using Plugin.InputKit.Shared.Controls;
using System;
using norvatec.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace norvatec.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmBookingPage : ContentPage
    {
        /// <summary>
        /// Wires each control to the view model by hand instead of through XAML bindings, so every
        /// control named here must keep its x:Name in the XAML.
        /// </summary>
        public ConfirmBookingPage()
        {
            InitializeComponent();
            ConfirmBookingViewModel LoginVM = new ConfirmBookingViewModel(this.Navigation, this);
            BackBtn.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(LoginVM.BackBtn_Clicked)
            });
            ChangeMobileLbl.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(LoginVM.ChangeMobileLbl_Clicked)
            });
            SeparateRoomChkBtn.CheckedChanged += new System.EventHandler<TappedEventArgs>(LoginVM.SeparateRoomChkBtn_CheckedChanged);
            // Both radio buttons share one command, and the parameter tells them apart: "20" for
            // the deposit, "100" for full payment.
            Payment20RdBtn.CommandParameter = "20";
            Payment20RdBtn.Command = LoginVM.payment_CheckedChanged;
            FullPaymentRdBtn.CommandParameter = "100";
            FullPaymentRdBtn.Command = LoginVM.payment_CheckedChanged;
            CouponCodeTxt.Unfocused += new System.EventHandler<FocusEventArgs>(LoginVM.CouponCodeTxt_Unfocused);
            ConfirmBtn.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(LoginVM.ConfirmBtn_Clicked)
            });
            // The binding context is set last, after every handler is attached.
            this.BindingContext = LoginVM;
        }
    }
}

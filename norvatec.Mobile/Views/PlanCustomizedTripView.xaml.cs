/*
 * Wires the trip-planning form to one view model, passing it the view's navigation and the date
 * picker, then routes each control's taps, text edits and check changes to that view model's
 * handlers and makes it the binding context.
 */
using norvatec.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace norvatec.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanCustomizedTripView : ContentView
    {
        public PlanCustomizedTripView()
        {
            InitializeComponent();
            // This must come after InitializeComponent, which is what assigns WhenDatePicker and
            // the other named controls.
            var vm = new PlanCustomizedTripViewModel(this.Navigation, WhenDatePicker);
            // Taps are wrapped in parameterless Commands, so each handler runs without the tapped
            // element or tap arguments.
            WhereBtn.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(vm.WhereBtn_Clicked) });
            WhenBtn.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(vm.WhenBtn_Clicked) });
            ScheduleBtn.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(vm.ScheduleBtn_Clicked) });
            NoOfSeatsTxt.TextChanged += vm.NoOfSeatsTxt_TextChanged;
            SchoolCollegeDiscountChkBox.CheckChanged += vm.SchoolCollegeDiscountChkBox_CheckedChanged;
            HoneymoonTripChkBox.CheckChanged += vm.HoneymoonTripChkBox_CheckedChanged;
            HonemoonTripInculdeLbl.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(vm.HonemoonTripInculdeLbl_Clicked) });
            NextBtn.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(vm.NextBtn_Clicked) });
            this.BindingContext = vm;
        }
    }
}

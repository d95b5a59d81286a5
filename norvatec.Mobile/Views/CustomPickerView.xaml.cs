using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using norvatec.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace norvatec.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]



    public partial class CustomPickerView : Rg.Plugins.Popup.Pages.PopupPage
    {

        /// <summary>
        /// Result holds the picked string and stays null until UpdateResult or the public setter
        /// assigns it.
        /// </summary>
        public string Result { get; set; }
        public CustomPickerView(string title, List<string> items)
        {

            // InitializeComponent must run first so CancelBtn and CustomPickerListView are
            // assigned before the handlers below are attached to them.
            InitializeComponent();

            // The view model receives this page's Navigation and the page itself, so the handlers
            // wired below can reach both.
            var viewModel = new CustomPickerViewModel(Navigation, this, title, items);

            //Cancel Button Actions
            CancelBtn.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Xamarin.Forms.Command(viewModel.CancelBtn_Clicked) });

            //ListView Item Selected Action
            CustomPickerListView.ItemTapped += viewModel.CustomPickerListView_ItemTapped;

            //Set Viewmodel as BindingContext
            BindingContext = viewModel; 

        }

        public void UpdateResult(string result)
        {
            // Stores the value as given, with no checks, so null or empty strings are kept too.
            Result = result;
        }


    }
}

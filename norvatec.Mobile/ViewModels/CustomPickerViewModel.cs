/*
 * Backs a popup that lists string choices under a title. Tapping a choice passes it to the owning
 * CustomPickerView through UpdateResult and then closes the popup. Cancelling closes the popup
 * without reporting anything, so the view keeps whatever result it already had.
 */
using Rg.Plugins.Popup.Extensions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using norvatec.Mobile.Views;
using Xamarin.Forms;

namespace norvatec.Mobile.ViewModels
{
    public class CustomPickerViewModel : INotifyPropertyChanged
    {
        INavigation Navigation { get; set; }
        CustomPickerView CustomPickerView { get; set; }

        public string Title { get; set; }
        public ObservableCollection<string> Items { get; set; }

        public CustomPickerViewModel(INavigation navigation, CustomPickerView customPickerView, string title, List<string> items)
        {
            Navigation = navigation;
            CustomPickerView = customPickerView;
            Title = title;
            // Copies the given list into a bound collection; later changes to the caller's list do
            // not appear here.
            Items = new ObservableCollection<string>(items);
        }

        public async void CustomPickerListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            (sender as ListView).SelectedItem = null;

            // The choice is reported before the popup is dismissed, so the view already has it
            // when the pop completes.
            CustomPickerView.UpdateResult(e.Item as string);
            await Navigation.PopPopupAsync(true);
        }

        public async void CancelBtn_Clicked()
        {
            await Navigation.PopPopupAsync(true);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string PropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}

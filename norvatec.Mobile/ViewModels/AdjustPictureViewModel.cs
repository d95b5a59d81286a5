/*
 * Drives a popup that previews a picked image file. Adjust asks the view to produce its result and
 * then closes the popup, while Cancel just closes it.
 */
using System;
using System.ComponentModel;
using System.IO;
using Plugin.FilePicker.Abstractions;
using Rg.Plugins.Popup.Extensions;
using norvatec.Mobile.Views;
using Xamarin.Forms;

namespace norvatec.Mobile.ViewModels
{
    public class AdjustPictureViewModel : INotifyPropertyChanged
    {
        INavigation Navigation { get; set; }
        AdjustPictureView AdjustPictureView { get; set; }

        public ImageSource Picture { get; set; }
        public bool IsLoading { get; set; }

        public AdjustPictureViewModel(INavigation navigation, AdjustPictureView adjustPictureView, FileData fileData)
        {
            Navigation = navigation;
            AdjustPictureView = adjustPictureView;

            byte[] picture = fileData.DataArray;
            // The factory opens a new MemoryStream over the same bytes each time it is called, so
            // the image can be loaded again.
            Picture = ImageSource.FromStream(() => new MemoryStream(picture));
        }

        public async void AdjustBtn_Clicked()
        {
            // Ignores taps while an adjustment is running.
            if (IsLoading)
                return;

            IsLoading = true;
            OnPropertyChanged("IsLoading");

            try
            {
                await AdjustPictureView.UpdateResult();
            }
            catch (Exception ex)
            {
                // A failure is shown, and the popup still closes afterwards.
                await AdjustPictureView.DisplayAlert("Failed", ex.Message, "OK");
            }

            IsLoading = false;
            OnPropertyChanged("IsLoading");

            // The popup is popped after IsLoading is cleared, whether or not UpdateResult
            // succeeded.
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

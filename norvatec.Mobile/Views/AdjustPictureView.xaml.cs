/*
 * Shows a popup whose cancel and adjust taps go to a view model, and on request exports the
 * CropImage control's image as JPEG into the Picture byte array.
 */
using DLToolkit.Forms.Controls;
using Plugin.FilePicker.Abstractions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using norvatec.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace norvatec.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdjustPictureView : PopupPage
    {
        /// <summary>
        /// Stays null until UpdateResult completes, and each call replaces the array.
        /// </summary>
        public byte[] Picture { get; set; }
        public AdjustPictureView(FileData fileData)
        {
            InitializeComponent();

            AdjustPictureViewModel vm = new AdjustPictureViewModel(
                 base.Navigation,
                 this,
                 fileData);
            // The lambdas capture vm, so the taps reach the same instance that becomes the
            // BindingContext.
            CancelBtn.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => vm.CancelBtn_Clicked()) });
            AdjustBtn.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => vm.AdjustBtn_Clicked()) });

            this.BindingContext = vm;
        }

        public async Task UpdateResult()
        {
            // The using declaration disposes the JPEG stream when the method ends, after its bytes
            // are copied.
            using var jpg = await CropImage.GetImageAsJpegAsync(90);
       
            // ToArray gathers the copied stream into one array.
            using (var ms = new MemoryStream())
            {
                jpg.CopyTo(ms);
                Picture = ms.ToArray();
            }
        }
    }
}

// Stand-in for the DLToolkit.Forms.Controls.ImageCropView plugin: shows a picture whose crop the platform draws, and hands the picture back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    public class ImageCropView : ContentView
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(ImageCropView));

        public ImageCropView()
        {
            var image = new Image { Aspect = Aspect.AspectFit };
            image.SetBinding(Image.SourceProperty, new Binding(nameof(Source), source: this));
            Content = image;
        }

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public List<ITransformation> PreviewTransformations { get; } = new List<ITransformation>();

        /// <summary>
        /// Unlike the plugin, which crops the picture and encodes it as JPEG, this stub ignores
        /// quality and the crop, returns the source's bytes unchanged, and throws for any source
        /// that is not a stream.
        /// </summary>
        public async Task<Stream> GetImageAsJpegAsync(int quality = 90)
        {
            switch (Source)
            {
                case IStreamImageSource streamSource:
                    var copy = new MemoryStream();
                    using (var stream = await streamSource.GetStreamAsync())
                        await stream.CopyToAsync(copy);
                    copy.Position = 0;
                    return copy;
                default:
                    throw new NotSupportedException("The picture has no stream source.");
            }
        }
    }
}

// Stand-in for the Xamarin.Forms.PancakeView plugin: the colors of a background gradient.
using System.Collections.ObjectModel;

namespace Xamarin.Forms.PancakeView
{
    public class GradientStopCollection : ObservableCollection<GradientStop>
    {
    }
}

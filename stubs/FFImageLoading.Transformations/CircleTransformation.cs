// Stand-in for the FFImageLoading.Transformations plugin: asks the platform to draw a picture as a circle.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
    }
}

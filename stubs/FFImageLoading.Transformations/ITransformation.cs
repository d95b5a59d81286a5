// Stand-in for the FFImageLoading plugin: a transformation applied when a picture is drawn.
namespace FFImageLoading.Work
{
    public interface ITransformation
    {
    }
}

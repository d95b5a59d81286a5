// Stand-in for the FormsControls.Base plugin: a page transition the platform plays.
namespace FormsControls.Base
{
    public interface IPageAnimation
    {
        AnimationDuration Duration { get; set; }
        AnimationSubtype Subtype { get; set; }
    }

    public enum AnimationDuration
    {
        Short
    }

    public enum AnimationSubtype
    {
        FromBottom
    }
}

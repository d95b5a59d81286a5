// Stand-in for the FormsControls.Base plugin: a rotating page transition.
namespace FormsControls.Base
{
    public class RotatePageAnimation : IPageAnimation
    {
        public AnimationDuration Duration { get; set; }
        public AnimationSubtype Subtype { get; set; }
    }
}

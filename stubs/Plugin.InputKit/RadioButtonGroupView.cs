// Stand-in for the Plugin.InputKit plugin: a column of radio buttons of which one is checked.
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class RadioButtonGroupView : StackLayout
    {
        internal void UncheckOthers(RadioButton selected)
        {
            foreach (var child in Children)
            {
                if (child is RadioButton radio && radio != selected)
                    radio.IsChecked = false;
            }
        }
    }
}

/*
 * Entry subclass that adds no members, only a distinct type.
 */
using Xamarin.Forms;

namespace norvatec.Mobile.Renderers
{
    public class CustomEntry : Entry
    {
    }
}

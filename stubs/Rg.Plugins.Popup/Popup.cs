// Stand-in for the Rg.Plugins.Popup plugin: records that the platform initialized popups.
namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(object context)
        {
            IsInitialized = true;
        }
    }
}

// Stand-in for the Plugin.Connectivity plugin: holds the connection state the device reports.
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        static readonly DeviceConnectivity current = new DeviceConnectivity();

        public static IConnectivity Current => current;

        public static void SetIsConnected(bool isConnected)
        {
            if (current.IsConnected == isConnected)
                return;

            current.IsConnected = isConnected;
            current.RaiseConnectivityChanged();
        }

        class DeviceConnectivity : IConnectivity
        {
            /// <summary>
            /// Starts true and changes only by SetIsConnected; the plugin reads the real network
            /// state.
            /// </summary>
            public bool IsConnected { get; set; } = true;

            public event ConnectivityChangedEventHandler ConnectivityChanged;

            public void RaiseConnectivityChanged()
            {
                ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = IsConnected });
            }
        }
    }
}

// Stand-in for Xamarin.Essentials Connectivity: answers from the machine's network interfaces.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Bluetooth and Cellular, which Xamarin.Essentials can report, never appear here. Any
    /// interface with a gateway counts as Internet.
    /// </summary>
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public enum ConnectionProfile { Unknown, Bluetooth, Cellular, Ethernet, WiFi }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> profiles)
        {
            NetworkAccess = access;
            ConnectionProfiles = profiles;
        }
        public NetworkAccess NetworkAccess { get; }
        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    public static class Connectivity
    {
        static event EventHandler<ConnectivityChangedEventArgs> changed;

        static IEnumerable<NetworkInterface> Up => NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);

        public static NetworkAccess NetworkAccess
        {
            get
            {
                var up = Up.ToList();
                if (up.Count == 0) return NetworkAccess.None;
                return up.Any(n => n.GetIPProperties().GatewayAddresses.Count > 0) ? NetworkAccess.Internet : NetworkAccess.Local;
            }
        }

        public static IEnumerable<ConnectionProfile> ConnectionProfiles => Up.Select(n =>
            n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ? ConnectionProfile.WiFi
            : n.NetworkInterfaceType == NetworkInterfaceType.Ethernet ? ConnectionProfile.Ethernet
            : ConnectionProfile.Unknown).Distinct().ToList();

        /// <summary>
        /// Every machine address change raises ConnectivityChanged, even when access and profiles
        /// are unchanged, unlike Xamarin.Essentials, which raises it only on a change.
        /// </summary>
        static void OnAddressChanged(object sender, EventArgs e) => changed?.Invoke(null, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles));

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                if (changed == null) NetworkChange.NetworkAddressChanged += OnAddressChanged;
                changed += value;
            }
            remove
            {
                changed -= value;
                if (changed == null) NetworkChange.NetworkAddressChanged -= OnAddressChanged;
            }
        }
    }
}

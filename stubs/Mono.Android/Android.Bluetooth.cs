// Stand-in for Mono.Android: Android.Bluetooth. The paired device is named by QUALATRA_BT_DEVICE (else none is paired);
// what a socket to it receives is appended to <data folder>/bluetooth/<device name>.bin.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Runtime;
using Java.Util;

namespace Android.Bluetooth
{
    public class BluetoothManager
    {
        public BluetoothAdapter Adapter { get; } = new BluetoothAdapter();
    }

    public class BluetoothAdapter
    {
        /// <summary>
        /// Always true here, while Android reports whether the adapter is switched on.
        /// </summary>
        public bool IsEnabled => true;

        public ICollection<BluetoothDevice> BondedDevices
        {
            get
            {
                var devices = new List<BluetoothDevice>();
                var name = Environment.GetEnvironmentVariable("QUALATRA_BT_DEVICE");
                if (!string.IsNullOrEmpty(name)) { devices.Add(new BluetoothDevice(name)); }
                return devices;
            }
        }

        public void CancelDiscovery() { }
    }

    // The stand-in device's address is its name.
    public class BluetoothDevice
    {
        internal BluetoothDevice(string name) { Name = name; }

        public string Name { get; }
        public string Address => Name;

        /// <summary>
        /// The uuid is ignored here; on Android it picks the service record the socket connects to.
        /// </summary>
        public BluetoothSocket CreateRfcommSocketToServiceRecord(UUID uuid) => new BluetoothSocket(this);
        public BluetoothSocket CreateInsecureRfcommSocketToServiceRecord(UUID uuid) => new BluetoothSocket(this);
    }

    public class BluetoothSocket : IDisposable
    {
        private readonly BluetoothDevice device;

        internal BluetoothSocket(BluetoothDevice device) { this.device = device; }

        // Null until Connect.
        public Stream OutputStream { get; private set; }

        public void Connect()
        {
            var fileName = string.Join("_", device.Name.Split(Path.GetInvalidFileNameChars())) + ".bin";
            OutputStream = new FileStream(Path.Combine(DataFolder.Sub("bluetooth"), fileName), FileMode.Append, FileAccess.Write);
        }

        public void Close()
        {
            OutputStream?.Dispose();
            OutputStream = null;
        }

        public void Dispose() => Close();
    }
}

/*
 * Wraps the Android Bluetooth adapter to list bonded devices and open an RFCOMM connection to one
 * of them by address. The adapter is fetched once in the constructor and may be null, so every
 * method checks it first. Connect keeps the socket and its output stream in fields for later use
 * by the same instance.
 */
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Java.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;

namespace Qualatra.Droid.Services
{
    public class Blue2Th : IBlue2Th
    {
        private readonly BluetoothAdapter _adapter;
        /// <summary>
        /// Fixed service UUID passed to both RFCOMM socket factories in Connect.
        /// </summary>
        private readonly UUID _uuid = UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");

        private BluetoothSocket _socket;
        private Stream _stream;

        public Blue2Th()
        {
            var manager = (BluetoothManager)Android.App.Application.Context.GetSystemService(Context.BluetoothService);

            // Null when the system returns no Bluetooth manager; the methods below treat that as
            // Bluetooth being unavailable.
            _adapter = manager?.Adapter;
        }

        public IList<Blue2thDevice> GetPairedDevices()
        {
            try
            {
                var devices = new List<Blue2thDevice>();

                // Null, not an empty list, means there is no adapter. A missing bonded set instead
                // yields an empty list.
                if (_adapter is null) { return null; }

                _adapter.BondedDevices?.ToList().ForEach(device =>
                {
                    var deviceElements = new Blue2thDevice
                    {
                        Name = device.Name,
                        Address = device.Address
                    };

                    devices.Add(deviceElements);
                });

                return devices;
            }
            catch (Exception) { return null; }
        }

        public OperationResults Connect(string deviceAddress)
        {
            var results = new OperationResults();

            if (_adapter is null)
            {
                results.Success = false;
                results.AddMessage(Constants.BluetoothNotAvailable);
                return results;
            }

            if (string.IsNullOrEmpty(deviceAddress))
            {
                results.Success = false;
                results.AddMessage(Constants.PeriphNotSpecified);
                return results;
            }

            try
            {
                // Exact, case-sensitive match against bonded devices only, so an unpaired device
                // is reported as not found.
                var device = _adapter.BondedDevices.FirstOrDefault(a => a.Address == deviceAddress);

                if (device is null)
                {
                    results.Success = false;
                    results.AddMessage(Constants.PeriphNotFound);
                    return results;
                }

                // API level 10 or above selects the insecure socket variant.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 10)
                {
                    _socket = device?.CreateInsecureRfcommSocketToServiceRecord(_uuid);
                }
                else
                {
                    _socket = device?.CreateRfcommSocketToServiceRecord(_uuid);
                }

                if (_socket != null)
                {
                    // The stream is taken before Connect, so it belongs to the socket that Connect
                    // then opens.
                    _stream = _socket.OutputStream;
                }

                // Discovery is cancelled first because an active scan slows a connection attempt.
                _adapter.CancelDiscovery();

                _socket?.Connect();

                // On success the results are returned unchanged.
                return results;
            }
            catch (Exception ex)
            {
                results.Success = false;
                results.AddMessage(ex.Message);
                return results;
            }
        }
    }
}

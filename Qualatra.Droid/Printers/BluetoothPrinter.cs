/*
 * Sends a byte buffer to an already paired Bluetooth device over an RFCOMM socket, writing it once
 * per requested copy. PrintData checks the adapter, its enabled state and the bonded device list
 * in turn, then takes the target address from the print parameters or, failing that, from the
 * stored settings. Each failed check returns an OperationResults with Success false and one
 * message, and any exception becomes a failure carrying the exception's message. Once the socket
 * has been created, the finally block closes it on every path.
 */
using System.Linq;
using System;
using Android;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Qualatra.Core;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Java.Lang;
using Java.Util;

namespace Qualatra.Droid.Printers
{
    public class BluetoothPrinter : IBluetoothPrinter, ISdvPrinter
    {
        /// <summary>
        /// Supplies the fallback device address when the print parameters carry none.
        /// </summary>
        private readonly IAppSettings appSettings;

        public BluetoothPrinter(IAppSettings appSettings)
        {
            this.appSettings = appSettings;
        }

        public OperationResults PrintData(byte[] data, PrintParams printParams)
        {
            var operResults = new OperationResults();
            // Service UUID passed to whichever RFCOMM socket factory is chosen below.
            UUID uuid = UUID.FromString("00001101-0000-1000-8000-00805f9b34fb");
            BluetoothSocket socket = null;

            try
            {
                BluetoothManager manager = (BluetoothManager)Application.Context.GetSystemService(Context.BluetoothService);
                BluetoothAdapter adapter = manager?.Adapter;

                if (adapter == null)
                {
                    operResults.Success = false;
                    operResults.AddMessage(Constants.BluetoothNotAvailable);
                    return operResults;
                }

                if (!adapter.IsEnabled)
                {
                    operResults.Success = false;
                    operResults.AddMessage(Constants.BluetoothDisabled);
                    return operResults;
                }

                if (adapter.BondedDevices == null)
                {
                    operResults.Success = false;
                    operResults.AddMessage(Constants.EmptyPeriph);
                    return operResults;
                }

                if (adapter.BondedDevices == null || !adapter.BondedDevices.Any())
                {
                    operResults.Success = false;
                    operResults.AddMessage(Constants.ListPeripthEmpty);
                    return operResults;
                }

                // A DeviceId on the print parameters takes precedence over the saved address.
                string deviceAddress = printParams.DeviceId.HasValue() ? printParams.DeviceId : appSettings.BluetoothDeviceAddress;
                if (!deviceAddress.HasValue())
                {
                    operResults.Success = false;
                    operResults.AddMessage(Constants.InvalidAdr);
                    return operResults;
                }
                // Matching is exact string equality on the device address, so a difference in
                // letter case means no match.
                BluetoothDevice pairedDevice = adapter.BondedDevices.ToList().FirstOrDefault(a => a.Address == deviceAddress);

                if (pairedDevice == null)
                {
                    operResults.Success = false;
                    operResults.AddMessage(Constants.PeriphNotFound);
                    return operResults;
                }

                // On API level 10 and above the insecure RFCOMM socket is used; older versions use
                // the secure one.
                socket =
                    (int)Build.VERSION.SdkInt >= 10 ?
                    pairedDevice.CreateInsecureRfcommSocketToServiceRecord(uuid)
                    : pairedDevice.CreateRfcommSocketToServiceRecord(uuid);
                
                adapter.CancelDiscovery();

                if (socket != null)
                {
                    socket.Connect();
                    
                    if (socket.OutputStream != null)
                    {
                        // A Copies value of zero or less writes nothing, yet the result is still
                        // returned unchanged.
                        for (int i = 0; i < printParams.Copies; i++)
                        {
                            socket.OutputStream.Write(data, 0, data.Length);
                        }
                        // Waits one second after the last write before flushing; the finally block
                        // then closes the socket.
                        Java.Lang.Thread.Sleep(1000);
                        socket.OutputStream.Flush();
                    }

                }
                return operResults;
            }
            catch (System.Exception exc)
            {
                // Catches connect and write failures, as well as a null data buffer or null print
                // parameters.
                operResults.Success = false;
                operResults.AddMessage(exc.Message);
                return operResults;
            }
            finally
            {
                socket?.Close();
                socket?.Dispose();
            }
        }
    }
}

/*
 * PrintData rejects an empty buffer and builds the endpoint from the stored IP address and port.
 * It then connects a TCP socket, sends the buffer once per copy and shuts the socket down. Socket
 * failures come back as an unsuccessful result carrying the exception message.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Services;

namespace Qualatra.Droid.Printers
{
    /// <summary>
    /// Sends raw bytes over TCP to the printer address and port of the settings.
    /// </summary>
    public class NetworkPrinter : INetworkPrinter, ISdvPrinter
    {
        private readonly Qualatra.Core.IAppSettings appSettings;

        public NetworkPrinter(Qualatra.Core.IAppSettings appSettings)
        {
            this.appSettings = appSettings;
        }

        public OperationResults PrintData(byte[] data, PrintParams printParams)
        {
            var operResults = new OperationResults();

            // A null buffer throws here, outside the try, instead of producing a failed result.
            if (data.Length == 0)
            {
                operResults.Success = false;
                operResults.AddMessage(Constants.NoDataToPrint);
                return operResults;
            }

            // A malformed address makes Parse throw; this sits outside the try, so it reaches the caller.
            var endpoint = new IPEndPoint(IPAddress.Parse(appSettings.PrinterIpAddress), appSettings.PrinterPort);

            // The 3.5 second timeout applies to each Send only; Connect is not bounded by it.
            var sock = new Socket(endpoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp)
            {
                SendTimeout = 3500
            };

            try
            {
                sock.Connect(endpoint);
                for (int i = 0; i < printParams.Copies; i++)
                {
                    sock.Send(data);
                }
                // Shutdown runs before Close, so both directions are ended before the connection
                // is released.
                sock.Shutdown(SocketShutdown.Both);
                sock.Close();
            }
            catch (Exception exp)
            {
                operResults.Success = false;
                operResults.AddMessage(exp.Message);
                return operResults;
            }
            return operResults;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ExitGames.Client.Photon;
using Photon.MmoDemo.Common;

namespace Tests.Client
{
    /// <summary>
    /// A game server of the test's own on 127.0.0.1:5055, for replies the stand-in never sends: answers
    /// each request of one client with the given return code and no parameters.
    /// </summary>
    public sealed class LoopbackGameServer : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 5055);
        private TcpClient client;

        public LoopbackGameServer(Func<OperationRequest, ReturnCode> reply)
        {
            this.listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            this.listener.Start();
            Task.Run(() => this.Serve(reply));
        }

        public void Dispose()
        {
            this.listener.Stop();
            if (this.client != null)
            {
                this.client.Close();
            }
        }

        private void Serve(Func<OperationRequest, ReturnCode> reply)
        {
            try
            {
                this.client = this.listener.AcceptTcpClient();
                var stream = this.client.GetStream();
                byte[] message;
                while ((message = Protocol.ReadFrame(stream)) != null)
                {
                    if (Protocol.KindOf(message) == Protocol.RequestMessage)
                    {
                        var request = Protocol.DecodeRequest(message);
                        var response = new OperationResponse { OperationCode = request.OperationCode, ReturnCode = (short)reply(request), Parameters = new Dictionary<byte, object>() };
                        Protocol.WriteFrame(stream, Protocol.EncodeResponse(response));
                    }
                }
            }
            catch (Exception)
            {
                // The test ended the connection or the server.
            }
        }
    }
}

using System;
using System.Buffers.Binary;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LANVAZA;
using Newtonsoft.Json;
using UnitySocket;

namespace GameFramework
{
    /// <summary>
    /// The one connection to the game server. A frame is a 4-byte big-endian length, then UTF-8
    /// "name\nJSON body", the name being the message's class name. Connect raises the element's
    /// OnSocketCompleted or OnSocketError on the connecting thread; ConnectCompleted (or
    /// ReconnectCompleted) then starts the session: receiving, and the heartbeat every Init
    /// interval in ms. When the session's socket fails or closes, the ReceiveInvokeElement raises
    /// OnSocketError once. Sends while there is no session are dropped.
    /// </summary>
    public class TcpSocketManager
    {
        // Not readonly: the tests start each case from a new manager.
        static TcpSocketManager instance = new TcpSocketManager();

        public static TcpSocketManager Instance { get { return instance; } }

        ReceiveInvokeElement receiveInvokeElement;
        c2s_heartbeat heartbeat;
        int heartbeatInterval;

        string host;
        int port;
        TcpClient connected;
        TcpClient session;
        Timer heartbeatTimer;
        readonly object sync = new object();

        public void Init(ReceiveInvokeElement receiveInvokeElement, c2s_heartbeat heartbeat, int heartbeatInterval)
        {
            this.receiveInvokeElement = receiveInvokeElement;
            this.heartbeat = heartbeat;
            this.heartbeatInterval = heartbeatInterval;
        }

        public void Connect(string host, int port, TcpSocketInvokeElement invokeElement)
        {
            this.host = host;
            this.port = port;
            TcpClient client = new TcpClient();
            client.ConnectAsync(host, port).ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    client.Dispose();
                    SocketException e = task.Exception.InnerException as SocketException;
                    invokeElement.RaiseError(e != null ? e.SocketErrorCode : SocketError.SocketError);
                }
                else
                {
                    connected = client;
                    invokeElement.RaiseCompleted();
                }
            });
        }

        /// <summary>
        /// Connects again to the last address; false when there has been none.
        /// </summary>
        public bool RetryReconnect(TcpSocketInvokeElement invokeElement)
        {
            if (host == null)
            {
                return false;
            }
            Connect(host, port, invokeElement);
            return true;
        }

        public void ConnectCompleted()
        {
            TcpClient client = connected;
            lock (sync)
            {
                session = client;
                heartbeatTimer = new Timer((object state) => Send(heartbeat), null, heartbeatInterval, heartbeatInterval);
            }
            new Thread(() => Receive(client)) { IsBackground = true }.Start();
        }

        public void ReconnectCompleted()
        {
            ConnectCompleted();
        }

        public void Send(object message)
        {
            byte[] body = Encoding.UTF8.GetBytes(message.GetType().Name + "\n" + JsonConvert.SerializeObject(message));
            byte[] frame = new byte[4 + body.Length];
            BinaryPrimitives.WriteInt32BigEndian(frame, body.Length);
            body.CopyTo(frame, 4);

            TcpClient client;
            lock (sync)
            {
                client = session;
                if (client == null)
                {
                    return;
                }
                try
                {
                    client.GetStream().Write(frame, 0, frame.Length);
                    return;
                }
                catch (IOException)
                {
                }
            }
            Drop(client);
        }

        void Receive(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                byte[] length = new byte[4];
                while (true)
                {
                    stream.ReadExactly(length);
                    byte[] frame = new byte[BinaryPrimitives.ReadInt32BigEndian(length)];
                    stream.ReadExactly(frame);
                    string text = Encoding.UTF8.GetString(frame);
                    int newline = text.IndexOf('\n');
                    receiveInvokeElement.Receive(text.Substring(0, newline), text.Substring(newline + 1));
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                Drop(client);
            }
        }

        /// <summary>
        /// Ends the session of this socket, once: the receiving and a failed send may both see it fail.
        /// </summary>
        void Drop(TcpClient client)
        {
            lock (sync)
            {
                if (session != client)
                {
                    return;
                }
                session = null;
                heartbeatTimer.Dispose();
            }
            client.Dispose();
            receiveInvokeElement.RaiseError(SocketError.ConnectionReset);
        }
    }
}

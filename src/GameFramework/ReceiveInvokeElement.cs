using System;
using System.Net.Sockets;
using LANVAZA;

namespace GameFramework
{
    /// <summary>
    /// Receives the game server's frames of a connected session.
    /// </summary>
    public class ReceiveInvokeElement
    {
        public event Action<SocketError> OnSocketError;

        readonly TcpReceiveMsgFactory factory;

        public ReceiveInvokeElement(TcpReceiveMsgFactory factory)
        {
            this.factory = factory;
        }

        /// <summary>
        /// A frame arrives on the receiving thread; its handlers are view scripts, which touch the
        /// scene, so the message goes out on the main thread.
        /// </summary>
        internal void Receive(string name, string body)
        {
            Singleton<ThreadPoolManager>.Instance.QueueOnU3DThread(null, (object obj) => factory.SendMessage(name, body));
        }

        internal void RaiseError(SocketError error)
        {
            if (OnSocketError != null)
            {
                OnSocketError(error);
            }
        }
    }
}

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

        /// <summary>
        /// Made on the main thread (GameStateLogin.Enter), which also makes the thread pool manager
        /// here: its first use otherwise comes from a network thread, which must not touch the scene.
        /// </summary>
        public ReceiveInvokeElement(TcpReceiveMsgFactory factory)
        {
            this.factory = factory;
            _ = Singleton<ThreadPoolManager>.Instance;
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

/*
 * Two events, success or a SocketError, that code in the same assembly raises through internal
 * methods; raising with no handler attached does nothing.
 */
using System;
using System.Net.Sockets;

namespace UnitySocket
{
    /// <summary>
    /// The callbacks of one connect attempt.
    /// </summary>
    public class TcpSocketInvokeElement
    {
        public event Action OnSocketCompleted;
        public event Action<SocketError> OnSocketError;

        internal void RaiseCompleted()
        {
            if (OnSocketCompleted != null)
            {
                OnSocketCompleted();
            }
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

using Newtonsoft.Json.Linq;

namespace LANVAZA
{
    /// <summary>
    /// Turns a frame received from the game server into a message sent through Facade.
    /// </summary>
    public class TcpReceiveMsgFactory
    {
        /// <summary>
        /// The message is named as the frame is; its body is the parsed JSON.
        /// </summary>
        public void SendMessage(string name, string body)
        {
            Facade.Instance.SendMessageCommand(name, JToken.Parse(body));
        }
    }
}

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LANVAZA
{
    /// <summary>
    /// Turns a frame received from the game server into a message sent through Facade.
    /// </summary>
    public class TcpReceiveMsgFactory
    {
        static readonly JsonSerializerSettings replace = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };

        /// <summary>
        /// The profile and rank replies are stored where their views read them, then the view's
        /// refresh goes out; any other message is named as the frame is, its body the parsed JSON.
        /// </summary>
        public void SendMessage(string name, string body)
        {
            switch (name)
            {
                case "s2c_player_profile":
                    JsonConvert.PopulateObject(body, ProfileData.Instance, replace);
                    Facade.Instance.SendMessageCommand("RefreshHangarMainView");
                    break;
                case "s2c_rank_svc_team_rank":
                    JsonConvert.PopulateObject(body, GameData.MainMenuStateData, replace);
                    Facade.Instance.SendMessageCommand("RefreshCurView");
                    break;
                default:
                    Facade.Instance.SendMessageCommand(name, JToken.Parse(body));
                    break;
            }
        }
    }
}

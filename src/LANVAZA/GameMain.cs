using UnityEngine;
using LANVAZA.GameState;

namespace LANVAZA
{
    /// <summary>
    /// The start: the object the player puts in the first scene.
    /// </summary>
    public class GameMain : MonoBehaviour
    {
        void Start()
        {
            // AgoraGamingManager's Start makes the voice engine, which must exist before any call
            // to JoinChannel.
            _ = AgoraGamingManager.Instance;
            new GameStateLogin().Enter();
        }
    }
}

using UnityEngine;

namespace GameFramework
{
    /// <summary>
    /// A battle character: the component on its GameObject, with its data.
    /// </summary>
    public class Character : MonoBehaviour
    {
        public CharacterData CharacterData { get; protected set; }

        public virtual void InitCompleted()
        {
        }

        /// <summary>
        /// One lockstep turn of the given length in ms.
        /// </summary>
        public virtual void OnLockstepTurn(int lockstepTurnLength)
        {
        }
    }
}

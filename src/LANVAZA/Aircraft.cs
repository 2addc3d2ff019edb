/*
 * An aircraft character that counts as alive while its current HP is above zero. It can be marked
 * as the self player, and it attaches behaviour trees from AI configs to its GameObject.
 */
using GameFramework;

namespace LANVAZA
{
    public class Aircraft : CharacterLANVAZA
    {
        bool isSelfPlayer;
        bool initCompleted;

        public Aircraft()
        {
            // Swapping in an AircraftData here is what lets the typed CharacterData property cast
            // the base value without failing.
            base.CharacterData = new AircraftData();
        }

        public new AircraftData CharacterData { get { return (AircraftData)base.CharacterData; } }

        public bool IsAlive { get { return CharacterData.attribute.currHp > 0; } }

        /// <summary>
        /// Shown, and so a target, from InitCompleted on while alive.
        /// </summary>
        public bool IsShow { get { return initCompleted && IsAlive; } }

        public bool IsSelfPlayer { get { return isSelfPlayer; } }

        public override void InitCompleted()
        {
            initCompleted = true;
        }

        public void SetSelfPlayer()
        {
            isSelfPlayer = true;
        }

        /// <summary>
        /// Each config adds its tree to this GameObject, where CharacterLANVAZA ticks every
        /// BehaviorTree once per lockstep turn.
        /// </summary>
        public void SetAircraftAI(CharacterBehaviorConfig<Aircraft>[] configs)
        {
            foreach (CharacterBehaviorConfig<Aircraft> config in configs)
            {
                config.AddBehaviorTree(gameObject);
            }
        }
    }
}

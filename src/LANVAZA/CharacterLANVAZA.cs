using BehaviorDesigner.Runtime;
using GameFramework;

namespace LANVAZA
{
    /// <summary>
    /// A character with health, buffs, triggers and behaviour trees; each lockstep turn checks its
    /// triggers, then ticks its trees once.
    /// </summary>
    public class CharacterLANVAZA : Character
    {
        public CharacterBuff CharacterBuff { get; protected set; }

        public CharacterTrigger CharacterTrigger { get; protected set; }

        public CharacterLANVAZA()
        {
            CharacterBuff = new CharacterBuff();
            CharacterTrigger = new CharacterTrigger();
        }

        public override void OnLockstepTurn(int lockstepTurnLength)
        {
            CharacterTrigger.Check(this, lockstepTurnLength);
            foreach (BehaviorTree tree in gameObject.GetComponents<BehaviorTree>())
            {
                tree.Tick();
            }
        }
    }
}

using GameFramework;

namespace LANVAZA
{
    public class Monster : CharacterLANVAZA
    {
        public Monster()
        {
            base.CharacterData = new MonsterData();
        }

        public new MonsterData CharacterData { get { return (MonsterData)base.CharacterData; } }

        public bool IsAlive { get { return CharacterData.attribute.currHp > 0; } }

        bool bossBorn;

        /// <summary>
        /// A boss (boss_ai_id set) sends "TRIGGER_BOSS_BORN" on its first lockstep turn, not here:
        /// the battle makes the monsters before the aircraft whose BossBornTriggerInfo listens.
        /// </summary>
        public override void InitCompleted()
        {
            bossBorn = CharacterData.monster.boss_ai_id != 0;
        }

        public override void OnLockstepTurn(int lockstepTurnLength)
        {
            if (bossBorn)
            {
                bossBorn = false;
                Facade.Instance.SendMessageCommand("TRIGGER_BOSS_BORN");
            }
            base.OnLockstepTurn(lockstepTurnLength);
        }

        public void SetMonsterAI(CharacterBehaviorConfig<Monster>[] configs)
        {
            foreach (CharacterBehaviorConfig<Monster> config in configs)
            {
                config.AddBehaviorTree(gameObject);
            }
        }
    }
}

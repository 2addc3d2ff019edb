/*
 * Carries one bot's decision for a turn. Each ProcessAction sends the Facade command
 * "CHARACTER_NOTIFY_BY_ID" with the player id, "AI_ACTION" and the action object itself, so the
 * character with that id receives the whole object.
 */
using GameFramework;

namespace LANVAZA
{
    /// <summary>
    /// A bot aircraft's action of one turn, handed to its character as the joystick hands its input.
    /// </summary>
    public class AIAircraftAction
    {
        public int PlayerID;
        public int X;
        public int Y;
        public bool Attack;
        public int Skill;

        public void ProcessAction()
        {
            Facade.Instance.SendMessageCommand("CHARACTER_NOTIFY_BY_ID", new object[] { PlayerID, "AI_ACTION", this });
        }
    }

    public class AIMonsterAction
    {
        public int PlayerID;
        public int X;
        public int Y;
        public int RecoverHpPercent;
        public BattleSkillSlot[] Skillinfo;

        public void ProcessAction()
        {
            // Same command and tag as the aircraft action, so a receiver can tell the two apart
            // only by the payload's type.
            Facade.Instance.SendMessageCommand("CHARACTER_NOTIFY_BY_ID", new object[] { PlayerID, "AI_ACTION", this });
        }
    }

    public class BattleSkillSlot
    {
        public IntVector2 dir;
        public int index;
        public bool isCast;
        public CharacterLANVAZA target;
    }
}

/*
 * Pairs a skill config row with its owner and caster aircraft.
 */
namespace LANVAZA
{
    public class BattleSkill
    {
        public Aircraft owner;
        public Aircraft caster;
        public lanvaza_skill skill;
    }

    public static class BattleSkillFactory
    {
        public static BattleSkill CreateBattleSkill(Aircraft owner, Aircraft caster, int skillId)
        {
            // skill is null when no lanvaza_skills row has that id, because Array.Find returns the
            // default.
            return new BattleSkill { owner = owner, caster = caster, skill = LANVAZAUtil.Find(ConfigData.Instance.lanvaza_skills, c => c.id == skillId) };
        }
    }
}

/*
 * Holds a character's trigger infos and runs them in array order. Every trigger whose OnCheck
 * returns true gets OnTrigger in the same call, before the next trigger is checked.
 */
namespace LANVAZA
{
    /// <summary>
    /// The trigger infos of a character, checked once a lockstep turn.
    /// </summary>
    public class CharacterTrigger
    {
        /// <summary>
        /// Starting with an empty array makes Check do nothing before SetTriggerInfos has been
        /// called.
        /// </summary>
        TriggerInfoLANVAZA[] triggerInfos = new TriggerInfoLANVAZA[0];

        public void SetTriggerInfos(TriggerInfoLANVAZA[] triggerInfos)
        {
            this.triggerInfos = triggerInfos;
        }

        public void Check(CharacterLANVAZA character, int lockstepTurnLength)
        {
            foreach (TriggerInfoLANVAZA triggerInfo in triggerInfos)
            {
                if (triggerInfo.OnCheck(character, lockstepTurnLength))
                {
                    triggerInfo.OnTrigger(character);
                }
            }
        }
    }
}

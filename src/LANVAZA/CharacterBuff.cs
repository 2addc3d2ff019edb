using System.Collections.Generic;

namespace LANVAZA
{
    /// <summary>
    /// The buffs pushed on a character.
    /// </summary>
    public class CharacterBuff
    {
        public readonly List<BuffInfoLANVAZA> Buffs = new List<BuffInfoLANVAZA>();

        public void PushBuff(BuffInfoLANVAZA buff)
        {
            Buffs.Add(buff);
        }
    }
}

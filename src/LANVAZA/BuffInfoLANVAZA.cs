namespace LANVAZA
{
    public class BuffInfoLANVAZA
    {
        public lanvaza_buff buff;
    }

    public static class BuffInfoFactory
    {
        /// <summary>
        /// A buff from its config row; null when no row has that id.
        /// </summary>
        public static BuffInfoLANVAZA CreateBuffInfo(int buffId)
        {
            lanvaza_buff buff = LANVAZAUtil.Find(ConfigData.Instance.lanvaza_buffs, c => c.id == buffId);
            return buff == null ? null : new BuffInfoLANVAZA { buff = buff };
        }
    }
}

using System;

namespace LANVAZA
{
    public static class TriggerInfoFactory
    {
        /// <summary>
        /// One new trigger info per lanvaza_trigger row, of the class the row names.
        /// </summary>
        public static TriggerInfoLANVAZA[] GetTriggerInfos(Aircraft character)
        {
            lanvaza_trigger[] rows = ConfigData.Instance.lanvaza_triggers;
            TriggerInfoLANVAZA[] infos = new TriggerInfoLANVAZA[rows.Length];
            for (int i = 0; i < rows.Length; i++)
            {
                Type type = typeof(TriggerInfoLANVAZA).Assembly.GetType(rows[i].trigger_class);
                infos[i] = (TriggerInfoLANVAZA)Activator.CreateInstance(type, rows[i]);
            }
            return infos;
        }
    }
}

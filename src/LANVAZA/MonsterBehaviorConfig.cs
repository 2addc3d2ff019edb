using GameFramework;

namespace LANVAZA
{
    /// <summary>
    /// Same as the aircraft config, but built from lanvaza_boss_ai fields. Each field name becomes a
    /// tree variable name.
    /// </summary>
    public class MonsterBehaviorConfig : CharacterBehaviorConfig<Monster>
    {
        public MonsterBehaviorConfig(lanvaza_boss_ai aiConfig)
        {
            behaviorTreeConfig = LoadAssetManager.Instance.LoadAsset<BehaviorDesigner.Runtime.ExternalBehaviorTree>(aiConfig.asset);
            this.name = behaviorTreeConfig.name;
            behaviorVariablesMap = new System.Collections.Generic.Dictionary<string, object>();

            //反射出 object
            var fieldInfos = typeof(lanvaza_boss_ai).GetFields(System.Reflection.BindingFlags.Public 
                | System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance);
            foreach (var item in fieldInfos)
            {
                behaviorVariablesMap.Add(item.Name, item.GetValue(aiConfig));
            }
        }
    }

}

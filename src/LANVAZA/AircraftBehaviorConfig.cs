using GameFramework;

namespace LANVAZA
{
    /// <summary>
    /// Loads the tree asset and maps every public instance field declared on lanvaza_aircraft_ai to
    /// its value, keyed by field name.
    /// </summary>
    public class AircraftBehaviorConfig : CharacterBehaviorConfig<Aircraft>
    {
        public AircraftBehaviorConfig(lanvaza_aircraft_ai aiConfig)
        {
            behaviorTreeConfig = LoadAssetManager.Instance.LoadAsset<BehaviorDesigner.Runtime.ExternalBehaviorTree>(aiConfig.asset);
            this.name = behaviorTreeConfig.name;

            behaviorVariablesMap = new System.Collections.Generic.Dictionary<string, object>();
            var fieldInfos = typeof(lanvaza_aircraft_ai).GetFields(System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance);
            foreach (var item in fieldInfos)
            {
                // Add throws on a duplicate key. Field names are unique, so this cannot happen.
                behaviorVariablesMap.Add(item.Name, item.GetValue(aiConfig));
            }
        }
    }
}

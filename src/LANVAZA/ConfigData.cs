/*
 * Keeps every config table as a public field of one shared instance, filled from a JSON text asset
 * by LoadConfigData. The lookups in BattleSkillFactory, BuffInfoFactory and LANVAZAUtil search
 * these arrays, so LoadConfigData must run before any of them. Until then the arrays are null, and
 * Array.Find rejects a null array.
 */
using GameFramework;
using Newtonsoft.Json;
using UnityEngine;

namespace LANVAZA
{
    /// <summary>
    /// The config tables, read from Assets/Resources/Config/ConfigData.json.
    /// </summary>
    public class ConfigData : SingletonPtr<ConfigData>
    {
        public const string ConfigAssetPath = "Assets/Resources/Config/ConfigData.json";

        /// <summary>
        /// Field names double as the JSON keys, since Json.NET maps public fields by name.
        /// </summary>
        public lanvaza_global lanvaza_global;
        public lanvaza_helptip[] lanvaza_helptips;
        public lanvaza_aircraft[] lanvaza_aircrafts;
        public lanvaza_goods[] lanvaza_goodss;
        public lanvaza_weather[] lanvaza_weathers;
        public lanvaza_monster[] lanvaza_monsters;
        public lanvaza_boss_ai[] lanvaza_boss_ais;
        public lanvaza_aircraft_ai[] lanvaza_aircraft_ais;
        public lanvaza_aircraft_skin[] lanvaza_aircraft_skins;
        public lanvaza_aircraft_bullet[] lanvaza_aircraft_bullets;
        public lanvaza_skin_level[] lanvaza_skin_levels;
        public lanvaza_aircraft_level[] lanvaza_aircraft_levels;
        public lanvaza_bullet_level[] lanvaza_bullet_levels;
        public lanvaza_level_experience[] lanvaza_level_experiences;
        public lanvaza_wingplane_level[] lanvaza_wingplane_levels;
        public lanvaza_dropout[] lanvaza_dropouts;
        public lanvaza_dropout_item[] lanvaza_dropout_items;
        public lanvaza_medicine[] lanvaza_medicines;
        public lanvaza_skill[] lanvaza_skills;
        public lanvaza_skill_bullet[] lanvaza_skill_bullets;
        public lanvaza_buff[] lanvaza_buffs;
        public lanvaza_trigger[] lanvaza_triggers;

        public static void LoadConfigData()
        {
            TextAsset config = Singleton<LoadAssetManager>.Instance.LoadAsset<TextAsset>(ConfigAssetPath);
            // PopulateObject writes into the existing Instance, so references to it stay valid.
            // With Replace, each table or object read from the JSON is created anew instead of
            // being filled into the old value. Keys missing from the JSON keep whatever value they
            // already had.
            JsonConvert.PopulateObject(config.text, Instance, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
        }
    }
}

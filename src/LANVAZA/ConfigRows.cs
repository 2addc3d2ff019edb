/*
 * Row types that the config JSON is read into, one class per table or nested object. Their field
 * names must match the JSON keys. Area bounds and points are in config units, which the character
 * data multiplies by 1000 to get positions. Rows are looked up elsewhere by matching an id field
 * against a requested id. A miss gives null, not an error.
 */
namespace LANVAZA
{
    public class lanvaza_global
    {
        public battle_area battle_aircraft_activity_area;
        public background_element[] battle_background_islands;
        public background_element[] battle_background_clouds;
        public weather_data weather_data;
        public battle_monster_respawn_area[] battle_monster_born_areas;
        /// <summary>
        /// Chaos mode reads this list and Team mode the next one, each holding born areas in
        /// battle_area units.
        /// </summary>
        public battle_area[] battle_aircraft_chaos_mode_born_areas;
        public battle_area[] battle_aircraft_team_mode_born_areas;
        public int battle_aircraft_revive_time;
        public int battle_energy_maximum;
        public int battle_energy_recover_rate;
        public int battle_energy_consume_rate;
        public int battle_aircraft_revive_buff_id;
        public int battle_aircraft_levelup_buff_id;
        public int battle_energy_buff_id;
        public battle_medicine_respawn_area battle_medicine_born_area;
    }

    public class weather_data
    {
        public int total_maxnum;
        public int maxnum;
    }

    /// <summary>
    /// AircraftData takes the midpoint of these bounds scaled by 1000. For example, left 0, right
    /// 10, top 0, bottom 6 gives (5000, 3000).
    /// </summary>
    public class battle_area
    {
        public int left;
        public int right;
        public int top;
        public int bottom;
    }

    public class background_element
    {
        public int x1;
        public int x2;
        public int y1;
        public int y2;
        public string asset;
    }

    /// <summary>
    /// A single spawn point rather than an area; MonsterData multiplies x and y by 1000.
    /// </summary>
    public class battle_monster_respawn_area
    {
        public int monster_id;
        public int x;
        public int y;
    }

    public class battle_medicine_respawn_area
    {
        public int medicine_id;
        public int left;
        public int right;
        public int top;
        public int bottom;
        public int spacing;
        public int respawn_time;
    }

    public class lanvaza_helptip
    {
        public string helptip_content;
    }

    public class lanvaza_aircraft
    {
        /// <summary>
        /// Searched by LANVAZAUtil's avatar and girl lookups. Those read the row's fields directly,
        /// so the requested id must exist.
        /// </summary>
        public int id;
        public int skill_id;
        /// <summary>
        /// Sprite asset paths that LANVAZAUtil loads and puts on an Image when one is given.
        /// </summary>
        public string avatar;
        public string girl;
    }

    public class lanvaza_goods
    {
        public int item_id;
        /// <summary>
        /// Used by LANVAZAUtil.SetMoneyIcon to build the icon path ending money_&lt;type&gt;.png.
        /// </summary>
        public int money_type;
        public int money_number;
        public string confirm_agin_content;
    }

    public class lanvaza_weather
    {
        public int id;
        public int type;
        public string asset;
    }

    public class lanvaza_monster
    {
        public int id;
        public string asset;
        /// <summary>
        /// Copied into both max and current HP when MonsterData is initialised.
        /// </summary>
        public int hp;
        public int boss_ai_id;
        public int dropout_id;
        public int[] skill_ids;
    }

    /// <summary>
    /// Every field is also a variable of the tree (MonsterBehaviorConfig).
    /// </summary>
    public class lanvaza_boss_ai
    {
        public int id;
        public string asset;
        public bool IsCastSkill1;
        public bool IsCastSkill2;
        public bool IsCastSkill3;
    }

    /// <summary>
    /// Every field is also a variable of the tree (AircraftBehaviorConfig).
    /// </summary>
    public class lanvaza_aircraft_ai
    {
        public int id;
        public string asset;
        public int CheckRadius;
        public int EscapePercent;
        public bool IsFire;
        public bool IsCastSkill;
    }

    public class lanvaza_aircraft_skin
    {
        public int id;
    }

    public class lanvaza_aircraft_bullet
    {
        public int id;
        public string boom_asset;
    }

    public class lanvaza_skin_level
    {
        public int skin_id;
        public string battle_asset;
    }

    public class lanvaza_aircraft_level
    {
        public int aircraft_id;
        public int hp;
    }

    public class lanvaza_bullet_level
    {
        public int bullet_id;
        public string battle_asset;
    }

    public class lanvaza_level_experience
    {
    }

    public class lanvaza_wingplane_level
    {
        /// <summary>
        /// Prefab path that BattleWingPlane loads and instantiates beside the aircraft, under the
        /// aircraft's parent.
        /// </summary>
        public string asset;
        public string bullet_asset;
        public string bullet_boom_asset;
        public int skill_id;
    }

    public class lanvaza_dropout
    {
        public int id;
        public int count;
    }

    public class lanvaza_dropout_item
    {
        public int dropout_id;
        public int item_id;
        public int weight;
        public int count;
    }

    public class lanvaza_medicine
    {
        public int id;
        public medicine_asset asset;
    }

    public class medicine_asset
    {
        public string atlas;
        public string sprite;
    }

    public class lanvaza_skill
    {
        /// <summary>
        /// Matched against the requested skill id by BattleSkillFactory.
        /// </summary>
        public int id;
        public int skill_bullet_id;
    }

    public class lanvaza_skill_bullet
    {
        public int id;
        public string asset;
        public string boom_asset;
    }

    public class lanvaza_buff
    {
        /// <summary>
        /// Matched by BuffInfoFactory.CreateBuffInfo, which returns null when no row has the id.
        /// </summary>
        public int id;
    }

    public class lanvaza_trigger
    {
        public string trigger_class;
        public string ui_asset;
        public string ui_content;
        public string sound_asset;
        public int[] buff_ids;
        public int[] conditions;
    }
}

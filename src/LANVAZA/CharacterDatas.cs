/*
 * Battle data for aircraft, monsters, weather and medicine pickups, each a CharacterData filled
 * from config rows by its Init methods. Aircraft and monster data keep max and current HP in a
 * CharacterAttribute. Both set the inherited position at init, scaling config units by 1000.
 * Aircraft setup is split across several Init calls that each store only their own fields, so a
 * field stays at its default until its call has run.
 */
using GameFramework;
using UnityEngine;

namespace LANVAZA
{
    /// <summary>
    /// Hp is the maximum and currHp the current value. Each Init that sets them makes the two
    /// equal, and Aircraft.IsAlive reads currHp &gt; 0.
    /// </summary>
    public class CharacterAttribute
    {
        public int Hp;
        public int currHp;
    }

    public class AircraftData : CharacterData
    {
        public CharacterAttribute attribute = new CharacterAttribute();
        public battle_area bornArea;
        public battle_area liveArea;
        public int reviveTime;
        public BuffInfoLANVAZA reviveBuff;
        public BuffInfoLANVAZA levelUpBuff;
        public BattleSkill skill;
        public int energyMaximum;
        public BuffInfoLANVAZA energyBuff;
        public int recoveryRate;
        public int consumeRate;
        public lanvaza_aircraft_skin skin;
        public lanvaza_aircraft_bullet bullet;
        public lanvaza_aircraft_level[] levels;
        public lanvaza_skin_level[] skinLevels;
        public lanvaza_bullet_level[] bulletLevels;
        public lanvaza_level_experience[] experiences;
        public BattleWingPlane[] wingPlanes;
        public int PlayerAvatarId;
        public string PlayerName;

        /// <summary>
        /// The aircraft starts at the centre of its born area (position units: x1000).
        /// </summary>
        public void InitConfigData(battle_area bornArea, battle_area liveArea, int reviveTime, BuffInfoLANVAZA reviveBuff, BuffInfoLANVAZA levelUpBuff)
        {
            this.bornArea = bornArea;
            this.liveArea = liveArea;
            this.reviveTime = reviveTime;
            this.reviveBuff = reviveBuff;
            this.levelUpBuff = levelUpBuff;
            // The centre times 1000 equals the sum of the bounds times 500, which keeps the
            // half-units exact. For example, left 2, right 7, top 4, bottom 9 gives (4500, 6500).
            // bornArea must not be null.
            position = new IntVector2((bornArea.left + bornArea.right) * 500, (bornArea.top + bornArea.bottom) * 500);
        }

        public void InitSkillData(BattleSkill skill)
        {
            this.skill = skill;
        }

        public void InitEnergyData(int energyMaximum, BuffInfoLANVAZA energyBuff, int recoveryRate, int consumeRate)
        {
            this.energyMaximum = energyMaximum;
            this.energyBuff = energyBuff;
            this.recoveryRate = recoveryRate;
            this.consumeRate = consumeRate;
        }

        /// <summary>
        /// Hp comes from the first level row.
        /// </summary>
        public void InitAttributeData(lanvaza_aircraft_skin skin, lanvaza_aircraft_bullet bullet, lanvaza_aircraft_level[] levels, lanvaza_skin_level[] skinLevels, lanvaza_bullet_level[] bulletLevels, lanvaza_level_experience[] experiences)
        {
            this.skin = skin;
            this.bullet = bullet;
            this.levels = levels;
            this.skinLevels = skinLevels;
            this.bulletLevels = bulletLevels;
            this.experiences = experiences;
            // An empty levels array leaves Hp and currHp at 0, so the aircraft counts as dead and
            // IsShow stays false.
            attribute.Hp = levels.Length > 0 ? levels[0].hp : 0;
            attribute.currHp = attribute.Hp;
        }

        public void InitWingPlaneData(BattleWingPlane[] wingPlanes)
        {
            this.wingPlanes = wingPlanes;
        }
    }

    public class MonsterData : CharacterData
    {
        public CharacterAttribute attribute = new CharacterAttribute();
        public battle_monster_respawn_area bornArea;
        public lanvaza_monster monster;
        public GameObject model;
        public DropOutInfo[] dropOutInfos;

        public void InitConfigData(battle_monster_respawn_area bornArea, lanvaza_monster monster)
        {
            this.bornArea = bornArea;
            this.monster = monster;
            attribute.Hp = monster.hp;
            attribute.currHp = monster.hp;
            // A monster is born on a single point, not at an area centre. For example, x 3, y 7
            // gives (3000, 7000). Both bornArea and monster must be non-null.
            position = new IntVector2(bornArea.x * 1000, bornArea.y * 1000);
        }

        /// <summary>
        /// The model and drop-out infos are set separately from the config, so they stay null until
        /// this method runs.
        /// </summary>
        public void InitModelAssets(GameObject model, DropOutInfo[] dropOutInfos)
        {
            this.model = model;
            this.dropOutInfos = dropOutInfos;
        }
    }

    public class WeatherData : CharacterData
    {
        public lanvaza_weather weather;
        public battle_area area;
        public int zOrder;

        public void InitConfigData(lanvaza_weather weather, battle_area area, int zOrder)
        {
            this.weather = weather;
            this.area = area;
            this.zOrder = zOrder;
        }
    }

    public class MedicineData : CharacterData
    {
        public DropOutInfo dropOutInfo;
        public int respawnTime;

        public void InitConfigData(DropOutInfo dropOutInfo, int respawnTime)
        {
            this.dropOutInfo = dropOutInfo;
            this.respawnTime = respawnTime;
        }
    }
}

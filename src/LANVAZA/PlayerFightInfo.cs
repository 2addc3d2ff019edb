namespace LANVAZA
{
    /// <summary>
    /// A battle seat as the match reply gives it, with its config rows.
    /// </summary>
    public class PlayerFightInfo
    {
        public int seat_id;
        public int Faction;
        public bool is_ai;
        public int cur_avatar_id;
        public string nickname;
        public lanvaza_aircraft AircraftConfig;
        public lanvaza_aircraft_skin AircraftSkinConfig;
        public lanvaza_aircraft_bullet AircraftBulletConfig;
        public lanvaza_wingplane_level[] WingPlaneLevelConfig;
        public AircraftAiRobot AircraftAiRobot;
    }

    public class AircraftAiRobot
    {
        public int ai_tree_id;
    }

    public class StepAction
    {
    }
}

/*
 * UI types: an empty leaderboard class, four wall-side tips, and hangar tabs 0–2 with None at -1.
 */
namespace LANVAZA.UI
{
    public class BattleChaosLeaderBoardInfo
    {
    }

    public enum CloseToWallDir
    {
        Top_Tip,
        Bottom_Tip,
        Left_Tip,
        Right_Tip
    }

    public enum HangarViewState
    {
        Hangar_Description = 0,
        Hangar_Skin = 1,
        Hangar_Bullet = 2,
        None = -1
    }
}

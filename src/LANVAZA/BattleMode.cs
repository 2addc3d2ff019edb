/*
 * Match modes; lanvaza_global lists born areas for Chaos and Team.
 */
namespace LANVAZA
{
    public enum BattleMode
    {
        Chaos,
        Team,
        Tfare
    }
}

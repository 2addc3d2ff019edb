/*
 * Holds a character's identity and lockstep position; InitIdentity sets id, faction and type
 * together and leaves position unchanged.
 */
namespace GameFramework
{
    public class CharacterData
    {
        public int id;
        public int faction;
        public string type;
        // Fixed point: 1 unit = 1000.
        public IntVector2 position;

        public void InitIdentity(int id, int faction, string type)
        {
            this.id = id;
            this.faction = faction;
            this.type = type;
        }
    }
}

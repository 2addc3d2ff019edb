/*
 * DropOutInfo groups DropOutItems with a count and a drop-out id as given to its constructor.
 * MonsterData holds an array of them and MedicineData holds one.
 */
namespace LANVAZA
{
    public class DropOutInfo
    {
        public DropOutItem[] dropOutItems;
        public int count;
        public int dropOutId;

        public DropOutInfo(DropOutItem[] dropOutItems, int count, int dropOutId)
        {
            this.dropOutItems = dropOutItems;
            this.count = count;
            this.dropOutId = dropOutId;
        }
    }

    public class DropOutItem
    {
        public int weight;
        public int itemCount;
        public object itemData;
        public UnityEngine.Object[] uObjs;
    }
}

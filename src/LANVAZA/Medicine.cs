/*
 * A Character whose constructor gives it a MedicineData, exposed through a typed CharacterData.
 */
using GameFramework;

namespace LANVAZA
{
    public class Medicine : Character
    {
        public Medicine()
        {
            base.CharacterData = new MedicineData();
        }

        public new MedicineData CharacterData { get { return (MedicineData)base.CharacterData; } }
    }
}

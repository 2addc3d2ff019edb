using System;

namespace GameFramework
{
    /// <summary>
    /// A pair of vectors, ordered by the angle turned clockwise from a to b (0 up to 360 degrees):
    /// CalEscapeDir sorts enemies clockwise and takes the widest gap between neighbours, so a gap
    /// over 180 degrees must sort above the others (its cross product then flips the bisector).
    /// </summary>
    public class IntVecGroup
    {
        public IntVector2 a;
        public IntVector2 b;

        double Angle()
        {
            double angle = -Math.Atan2(IntVector2.Cross(a, b), (double)a.x * b.x + (double)a.y * b.y);
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        public int CompareTo(IntVecGroup other)
        {
            return Angle().CompareTo(other.Angle());
        }
    }
}

/*
 * Holds whole numbers on the fixed-point scale. The long-returning helpers widen before
 * multiplying, so squares and cross products of large coordinates do not overflow int. Equality
 * compares both components.
 */
using System;
using UnityEngine;

namespace GameFramework
{
    /// <summary>
    /// Integer vector for lockstep positions (fixed point: 1 unit = 1000).
    /// </summary>
    public struct IntVector2
    {
        public int x;
        public int y;

        public IntVector2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public IntVector2(Vector2 v)
        {
            // Math.Round rounds halves to the even neighbour, so 2.5 becomes 2 and 3.5 becomes 4.
            x = (int)Math.Round(v.x);
            y = (int)Math.Round(v.y);
        }

        /// <summary>
        /// Keeps the direction and sets the length; a zero vector stays zero.
        /// </summary>
        public void Set(int length)
        {
            double magnitude = Math.Sqrt((double)x * x + (double)y * y);
            if (magnitude == 0)
            {
                return;
            }
            // For (3000, 4000) and length 1000 the magnitude is 5000, giving (600, 800).
            x = (int)Math.Round(x * length / magnitude);
            y = (int)Math.Round(y * length / magnitude);
        }

        public static long SqrScaleDistance(IntVector2 a, IntVector2 b)
        {
            long dx = (long)a.x - b.x;
            long dy = (long)a.y - b.y;
            return dx * dx + dy * dy;
        }

        public static long Cross(IntVector2 a, IntVector2 b)
        {
            // Positive when b lies counter-clockwise of a: Cross((1,0),(0,1)) is 1.
            return (long)a.x * b.y - (long)a.y * b.x;
        }

        public static IntVector2 operator +(IntVector2 a, IntVector2 b) { return new IntVector2(a.x + b.x, a.y + b.y); }
        public static IntVector2 operator -(IntVector2 a, IntVector2 b) { return new IntVector2(a.x - b.x, a.y - b.y); }
        public static IntVector2 operator -(IntVector2 a) { return new IntVector2(-a.x, -a.y); }
        public static bool operator ==(IntVector2 a, IntVector2 b) { return a.x == b.x && a.y == b.y; }
        public static bool operator !=(IntVector2 a, IntVector2 b) { return !(a == b); }

        public override bool Equals(object obj) { return obj is IntVector2 && this == (IntVector2)obj; }
        /// <summary>
        /// Hashed collections use this with Equals, so equal vectors share a hash.
        /// </summary>
        public override int GetHashCode() { return x * 31 + y; }
        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }
}

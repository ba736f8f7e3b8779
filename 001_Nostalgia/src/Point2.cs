/*
 * An integer cell coordinate compared by value, with both x and y used in equality and hashing.
 * Converting from Vector2 floors each part, so (-0.5, 1.7) becomes (-1, 1). Division is integer
 * division, which truncates toward zero, so (-1, 5) / 32 is (0, 0) and (-33, 0) / 32 is (-1, 0).
 */
using System;
using UnityEngine;

namespace Nostalgia
{
    /// <summary>
    /// Integer cell position; converts to and from Vector2 (flooring).
    /// </summary>
    [Serializable]
    public struct Point2 : IEquatable<Point2>
    {
        public int x;
        public int y;

        public Point2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public static Point2 zero
        {
            get { return new Point2(0, 0); }
        }

        public static Point2 operator /(Point2 a, int d)
        {
            return new Point2(a.x / d, a.y / d);
        }

        public static bool operator ==(Point2 a, Point2 b)
        {
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(Point2 a, Point2 b)
        {
            return !(a == b);
        }

        public static implicit operator Vector2(Point2 p)
        {
            return new Vector2(p.x, p.y);
        }

        public static implicit operator Point2(Vector2 v)
        {
            return new Point2(Mathf.FloorToInt(v.x), Mathf.FloorToInt(v.y));
        }

        public bool Equals(Point2 other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            // False for null and for any object that is not a Point2.
            return obj is Point2 && Equals((Point2)obj);
        }

        public override int GetHashCode()
        {
            // Equal points give equal hashes because both sides use the same two fields.
            return x * 73856093 ^ y * 19349663;
        }

        public override string ToString()
        {
            return "(" + x + "," + y + ")";
        }
    }
}

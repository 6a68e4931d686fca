/*
 * Identifies a cell on the reel grid by row Y and column X, and compares positions by value
 * through Equals and the == and != operators.
 */
using System;

namespace TallaZa.SlotMachine
{
    public struct ReelPosition
    {
        /// <summary>
        /// Takes Y before X; ToString prints them in the same order.
        /// </summary>
        public ReelPosition(int y, int x)
            : this() {
            Y = y;
            X = x;
        }

        /// <summary>
        /// Returns a new -1, -1 value, which GetRichiCombination reports when a line has no richi.
        /// </summary>
        public static ReelPosition Unknown {
            get {
                return new ReelPosition { X = -1, Y = -1 };
            }
        }

        public int Y { get; set; }
        public int X { get; set; }

        public override bool Equals(object obj) {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != typeof(ReelPosition)) return false;
            var other = (ReelPosition)obj;
            return X == other.X && Y == other.Y;
        }
        public override int GetHashCode() {
            return X.GetHashCode() ^ Y.GetHashCode();
        }
        public override string ToString() {
            return string.Format("({0}, {1})", Y, X);
        }
        public static bool operator == (ReelPosition a, ReelPosition b) { return a.Equals(b); }
        public static bool operator != (ReelPosition a, ReelPosition b) { return !a.Equals(b); }
    }
}

/*
 * A value carrying no data: every instance equals every other under Equals, both overloads and the
 * operators, and all share hash code 0, so as a dictionary key every instance falls into one
 * entry.
 */
using System;

namespace QuaveZa
{
    public struct EmptyType : IEquatable<EmptyType>
    {
        public static readonly EmptyType Instance = new EmptyType();

        #region IEquatable<EmptyType> メンバ

        public bool Equals(EmptyType other)
        {
            return true;
        }

        #endregion

        public override bool Equals(object obj)
        {
            return true;
        }

        public override int GetHashCode()
        {
            return 0;
        }

        public static bool operator ==(EmptyType left, EmptyType right)
        {
            return true;
        }

        public static bool operator !=(EmptyType left, EmptyType right)
        {
            return false;
        }
    }
}

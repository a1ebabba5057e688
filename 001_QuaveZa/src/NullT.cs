/*
 * An optional value as a struct, usable with any T, reference types included. The default instance
 * has no value. Equality between two instances compares the has-value flag and the stored value.
 * Compared with a plain T, an instance matches only when it has a value. The non-generic NullT
 * converts implicitly to the empty instance of any NullT<T>.
 */
namespace QuaveZa
{
	using System;
	using System.Collections.Generic;

	public struct NullT<T> : IEquatable<NullT<T>>, IEquatable<T>
	{
		public static NullT<T> Null
		{
			get
			{
				return new NullT<T>();
			}
		}
		/// <summary>
		/// Widens the value type. An empty source yields an empty result, because default(U) is
		/// carried over with the flag false.
		/// </summary>
		public static NullT<T> From<U>(NullT<U> value) where U : T
		{
			return new NullT<T>((T)value.value, value.hasValue);
		}


		#region Methods

		#region Property

		private readonly T value;
		private readonly bool hasValue;

		public NullT(T value)
			: this(value, true)
		{
		}

		private NullT(T value, bool hasValue)
		{
			this.value = value;
			this.hasValue = hasValue;
		}

		public bool HasValue
		{
			get
			{
				return this.hasValue;
			}
		}

		public T Value
		{
			get
			{
				// Reading an empty instance throws instead of returning default(T).
				if (!this.hasValue)
				{
					throw new InvalidOperationException();
				}
				return this.value;
			}
		}

		#endregion

		/// <summary>
		/// This lets NullT.Null be assigned where any NullT&lt;T&gt; is expected.
		/// </summary>
		public static implicit operator NullT<T>(NullT value)
		{
			return NullT<T>.Null;
		}

		public static implicit operator NullT<T>(T value)
		{
			return new NullT<T>(value);
		}

		public static bool operator ==(NullT<T> l, NullT<T> r)
		{
			return l.Equals(r);
		}

		public static bool operator !=(NullT<T> l, NullT<T> r)
		{
			return !(l == r);
		}


		public bool Equals(NullT<T> other)
		{
			// Two empty instances are equal, since both store default(T).
			return this.hasValue == other.hasValue && EqualityComparer<T>.Default.Equals(this.value, other.value);
		}

		public bool Equals(T other)
		{
			return this.hasValue && EqualityComparer<T>.Default.Equals(this.value, other);
		}

		public override bool Equals(object obj)
		{
			// A boxed NullT<T> matches this test and is compared on both the flag and the value.
			if (obj is NullT<T>?)
			{
				return this.Equals(((NullT<T>?)obj).Value);
			}
			// A null obj fails both tests and gives false.
			return obj is T && this.Equals((T)obj);
		}

		public override string ToString()
		{
			return BasicUtility.MemberToString(this);
		}

		public override int GetHashCode()
		{
			return BasicUtility.MemberToHash(this);
		}

		#endregion
	}

	public struct NullT
	{
		public static NullT Null
		{
			get
			{
				return new NullT();
			}
		}
	}
}

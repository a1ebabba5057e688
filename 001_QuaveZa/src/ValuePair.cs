using System;

namespace QuaveZa {
	/// <summary>
	/// 値の組を表します。
	/// </summary>
	/// <typeparam name = "TFirst">最初の値の型を指定します。</typeparam>
	/// <typeparam name = "TSecond">2 番目の値の型を指定します。</typeparam>
	public struct ValuePair<TFirst, TSecond> : IValuePair, IEquatable<ValuePair<TFirst, TSecond>> {
		/// <summary>
		/// 1 番目の値を格納しています。
		/// </summary>
		private TFirst first;
		/// <summary>
		/// 2 番目の値を格納しています。
		/// </summary>
		private TSecond second;

		/// <summary>
		/// 指定した値を使用して、<see cref = "ValuePair{TFirst,TSecond}" /> クラスの新しいインスタンスに初期化します。
		/// </summary>
		/// <param name = "first">1 番目の値。</param>
		/// <param name = "second">2 番目の値。</param>
		public ValuePair(TFirst first, TSecond second) {
			this.first = first;
			this.second = second;
		}
		/// <summary>
		/// 値の組の 1 番目の値を設定したり、取得したりします。
		/// </summary>
		public TFirst First {
			get {
				return this.first;
			}
			set {
				this.first = value;
			}
		}
		/// <summary>
		/// 値の組の 2 番目の値を設定したり、取得したりします。
		/// </summary>
		public TSecond Second {
			get {
				return this.second;
			}
			set {
				this.second = value;
			}
		}
		/// <override></override>
		object IValuePair.FirstObject {
			get {
				return this.First;
			}
		}
		/// <override></override>
		object IValuePair.SecondObject {
			get {
				return this.Second;
			}
		}
		/// <override></override>
		public override bool Equals(object other) {
			// Any IValuePair compares equal when both values match via object.Equals, even pairs
			// of other generic types.
			var otherValuePair = other as IValuePair;
			if (otherValuePair == null) {
				return false;
			}
			return this.Equals(otherValuePair);
		}
		/// <override></override>
		public bool Equals(IValuePair other) {
			// Throws when other is null.
			return object.Equals(this.First, other.FirstObject) && object.Equals(this.Second, other.SecondObject);
		}
		/// <summary>
		/// 指定した <see cref = "ValuePair{TFirst,TSecond}" /> オブジェクトが等しいかどうかを判断します。
		/// </summary>
		/// <typeparam name = "UFirst">比較対象の <paramref name = "other" /> の最初の型を指定します。</typeparam>
		/// <typeparam name = "USecond">比較対象の <paramref name = "other" /> の 2 番目の型を指定します。</typeparam>
		/// <param name = "other">判定するオブジェクトです。</param>
		/// <returns><paramref name = "other" /> に指定された <see cref = "ValuePair{TFirst,TSecond}" /> のすべてのデータメンバー値が、後者 <see cref = "ValuePair{TFirst,TSecond}" /> のすべてのデータメンバー値に等しい場合は <see langword = "true" />、それ以外の場合は <see langword = "false" />。</returns>
		public bool Equals<UFirst, USecond>(ValuePair<UFirst, USecond> other) {
			return object.Equals(this.First, other.First) && object.Equals(this.Second, other.Second);
		}
		/// <override></override>
		public bool Equals(ValuePair<TFirst, TSecond> other) {
			return object.Equals(this.First, other.First) && object.Equals(this.Second, other.Second);
		}

		/// <override></override>
		public override int GetHashCode() {
			// XOR makes pairs with swapped equal values, and pairs whose two values hash alike,
			// collide.
			return BasicUtility.ToHashCode(this.First) ^ BasicUtility.ToHashCode(this.Second);
		}
		/// <doc path='members[@name="Object.ToString"]/*' />
		public override string ToString() {
			// A null value is shown as empty text.
			return "{" + this.First + "," + this.Second + "}";
		}
		/// <summary>
		/// 2 つの <see cref = "ValuePair{TFirst,TSecond}" /> が等しいかどうかを判断します。
		/// </summary>
		/// <param name = "left">比較する最初の <see cref = "ValuePair{TFirst,TSecond}" />。</param>
		/// <param name = "right">比較する 2 番目の <see cref = "ValuePair{TFirst,TSecond}" />。</param>
		/// <returns>2 つの <see cref = "ValuePair{TFirst,TSecond}" /> オブジェクトの <see cref = "First" /> と <see cref = "Second" /> のすべてのデータメンバー値がそれぞれ等しい場合は <see langword = "true" />、それ以外の場合 は <see langword = "false" />。</returns>
		public static bool operator ==(
			ValuePair<TFirst, TSecond> left,
			ValuePair<TFirst, TSecond> right) {
			return left.Equals(right);
		}
		/// <summary>
		/// 2 つの <see cref = "ValuePair{TFirst,TSecond}" /> が等しくないかどうかを判断します。
		/// </summary>
		/// <param name = "left">比較する最初の <see cref = "ValuePair{TFirst,TSecond}" />。</param>
		/// <param name = "right">比較する 2 番目の <see cref = "ValuePair{TFirst,TSecond}" />。</param>
		/// <returns>2 つの値が異なっている場合は <see langword = "true" />、それ以外の場合は <see langword = "false" />。</returns>
		public static bool operator !=(
			ValuePair<TFirst, TSecond> left,
			ValuePair<TFirst, TSecond> right) {
			return !left.Equals(right);
		}
	}
}

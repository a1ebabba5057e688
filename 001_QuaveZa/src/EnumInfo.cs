using System;

namespace QuaveZa
{
	/// <summary>
	/// 列挙型の関数を定義する。
	/// </summary>
	public class EnumInfo
	{
		/// <summary>
		/// 列挙型の要素に対応するインデックスを算出する。
		/// </summary>
		public static int IndexOf<T>(T value)
		{
			// Compares with the default equality over the declared values; an enum that has two
			// names for the same number gives the first index for both.
			return Array.IndexOf(EnumInfo<T>.Values, value);
		}
		/// <summary>
		/// 列挙型の要素に対応するインデックスを算出する。要素が見つからないとき、例外を発生させる。
		/// </summary>
		public static int ToIndex<T>(T value)
		{
			int result = IndexOf(value);
			if (result == -1) throw new ArgumentOutOfRangeException("value");
			return result;
		}
	}

	/// <summary>
	/// ジェネリックスの引数に列挙型の情報を格納する。
	/// </summary>
	/// <typeparam name="T">列挙型。</typeparam>
	public class EnumInfo<T> : EnumInfo
	{
		/// <summary>
		/// Enum.GetValues returns the members sorted by underlying value, and that order fixes each
		/// member's index.
		/// </summary>
		public static readonly T[] Values = (T[])Enum.GetValues(typeof(T));
	}
}

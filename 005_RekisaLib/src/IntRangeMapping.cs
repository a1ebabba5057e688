using System.Collections.Generic;
using System;

namespace RekisaLib {
	/// <summary>
	/// 整数値を別の範囲へ移す対応表を構成する要素を表します。
	/// </summary>
	public struct IntRangeMapping {
		
		/// <summary>
		/// Src と Dest を指定して、新しいインスタンスを初期化します。
		/// </summary>
		public IntRangeMapping(int src, int dest, int length) {
			// Maps the range [src, src+length) onto [dest, dest+length), one to one.
			this.Src		= src;
			this.Dest		= dest;
			this.Length		= length;
		}
		
		/// <summary>
		/// Exclusive end of the source range.
		/// </summary>
		public int SrcEnd {
			get {
				return Src + Length;
			}
		}
		/// <summary>
		/// Exclusive end of the destination range.
		/// </summary>
		public int DestEnd {
			get {
				return Dest + Length;
			}
		}
		
		/// <summary>
		/// 値を移す範囲の開始位置を表します。
		/// </summary>
		public int Src;
		
		/// <summary>
		/// 移すことができる値の範囲の開始位置を表します。
		/// </summary>
		public int Dest;
		
		/// <summary>
		/// この要素が表す対応の長さを表します。
		/// </summary>
		public int Length;
		
		
		/// <summary>
		/// <see cref="RekisaLib.IntRangeMapping"/> オブジェクトの配列の要素を Dest によってソートする時に使用します。
		/// </summary>
		public class CompByDest : IComparer<IntRangeMapping> {
			/// <summary>
			/// Instance can be shared because the comparer holds no state.
			/// </summary>
			public CompByDest() {}
			
			/// <summary>
			/// 比較対象の2つのオブジェクトを Dest によって比較します。
			/// </summary>
			/// <returns>
			/// <para>x が y より小さい場合 0未満</para>
			/// <para>x が y と等しい場合 0</para>
			/// <para>x が y より大きい場合 0より大きい値</para>
			/// </returns>
			public int Compare(IntRangeMapping x, IntRangeMapping y) {
				// Only Dest is compared, so entries with equal Dest compare equal regardless of
				// Src.
				return x.Dest.CompareTo(y.Dest);
			}
			
			/// <summary>
			/// ソートする時に使用するインスタンスを取得します。
			/// </summary>
			public static CompByDest Instance = new CompByDest();
		}
	}
}

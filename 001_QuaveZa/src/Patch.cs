/*
 * Patch<T> replays an edit script of SedResult segments. Each segment keeps Common elements,
 * removes X elements from the source and inserts Y elements taken from the destination. The
 * constructor copies the inserted elements out of the destination into its own array. Apply
 * rebuilds the destination from any source of the recorded length. StringPatch does the same for
 * strings.
 */
using System;

namespace QuaveZa
{
	namespace Algorithm
	{
		/// <summary>
		/// パッチを表現する。
		/// </summary>
		/// <typeparam name="T">要素の型。</typeparam>
		public class Patch<T>
		{
			internal Patch(SedResult[] items, int srcLength, System.Collections.Generic.IList<T> dest)
			{
				this.items = items;
				this.srcLength = srcLength;

				// スコアを算出
				int scoreAdd = 0;
				this.removeLength = 0;
				foreach(SedResult result in items)
				{
					// removeLength is the total of removed elements and scoreAdd the total of
					// inserted ones.
					this.removeLength += result.X;
					scoreAdd += result.Y;
				}

				// データ本体を取得
				this.values = new T[scoreAdd];
				int srcOffset=0;
				int destOffset=0;
				for(int i=0;i< items.Length;i++)
				{
					SedResult result = items[i];
					// This offset walks the destination, moving by Common and Y. For dest "axc"
					// with segments {Common 1, X 1, Y 1} and {Common 1, X 0, Y 0}, it copies 'x'.
					srcOffset += result.Common;
					for(int k=0;k< result.Y;k++)
						values[destOffset+k]=dest[srcOffset+k];
					destOffset += result.Y;
					srcOffset += result.Y;
				}
			}

			/// <summary>
			/// 指定したリストにパッチを適用したリストを取得する。
			/// </summary>
			public T[] Apply(System.Collections.Generic.IList<T> src)
			{
				if(src == null) throw new ArgumentNullException("src");
				if(src.Count != srcLength) throw new ArgumentException("src");
				// The size assumes the Common and X totals cover all of src. Otherwise trailing
				// slots keep default values.
				T[] result = new T[src.Count-removeLength+values.Length];
				int srcOffset = 0;
				int destOffset = 0;
				int valuesOffset = 0;
				for(int i=0;i< items.Length;i++)
				{
					SedResult l = items[i];
					for(int k = 0;k < l.Common;k++)
						result[destOffset+k] = src[srcOffset+k];
					destOffset += l.Common;
					srcOffset += l.Common;
					// Removed elements are skipped in the source and never copied. With the
					// segments above, "abc" becomes "axc".
					srcOffset += l.X;
					for(int k=0;k< l.Y;k++)
						result[destOffset+k]=values[valuesOffset+k];
					destOffset += l.Y;
					valuesOffset += l.Y;
				}
				return result;
			}

			readonly SedResult[] items;
			readonly int srcLength;
			readonly int removeLength;
			readonly T[] values;
		}


		/// <summary>
		/// 文字列のパッチを表現する。
		/// </summary>
		public class StringPatch : Patch<char>
		{
			internal StringPatch(SedResult[] items, int srcLength, System.Collections.Generic.IList<char> dest) : base(items, srcLength, dest) { }

			/// <summary>
			/// 指定した文字列にパッチを適用した文字列を取得する。
			/// </summary>
			public string ApplyString(string src)
			{
				return new string(Apply(Collections.ListFactory.CreateByString(src)));
			}
		}
	}
}

/*
 * Builds a mapping of integer ranges by composition. prevData is an existing mapping sorted by
 * Dest, and each Add maps a range of those Dest values onward, storing pieces that run from
 * prevData's Src straight to the new Dest. MappingData anchors the list at 0, sorts it by Dest,
 * merges contiguous pieces and returns a copy. The static DestToSrc and SrcToDest then use that
 * copy for lookups.
 */
using System.Collections.Generic;

namespace RekisaLib {
	/// <summary>
	/// 整数値を別の範囲へ移す対応表を作るときに使用します。
	/// </summary>
	public class IntRangeMappingList {
		
		/// <summary>
		/// 新しいインスタンスを初期化します。
		/// </summary>
		public IntRangeMappingList() {
			// その他
			this.prevData = new IntRangeMapping[1] {new IntRangeMapping(0,0,int.MaxValue)};
			// Only this constructor also seeds list with the identity, so an unused instance
			// yields an identity mapping.
			this.list.Add(new IntRangeMapping(0,0,int.MaxValue));
		}
		
		/// <summary>
		/// リストを使用して新しいインスタンスを初期化します。既に対応が登録されているのでそれを初期状態にします。
		/// <para>null を指定すると恒等の対応が初期状態となります。</para>
		/// </summary>
		public IntRangeMappingList(IntRangeMappingList list) {
			if (list == null) {
				this.prevData = new IntRangeMapping[1] {new IntRangeMapping(0,0,int.MaxValue)};
			}
			else {
				// Finishes and sorts the given list in place before copying its data.
				list.SortByDest();
				this.prevData = list.MappingData;
			}
		}
		
		/// <summary>
		/// 対応に新しく要素を追加します。
		/// </summary>
		public void Add(IntRangeMapping mapping) {
			// Finds the prevData entry whose Dest range may hold mapping.Src. For example, with
			// prevData (0→0, length 10) and (20→10, length 5), Add(8→100, 5) stores (8→100, 2) and
			// (20→102, 3).
			int i = System.Array.BinarySearch(prevData, new IntRangeMapping(0, mapping.Src, 0), IntRangeMapping.CompByDest.Instance);
			
			if (i < 0) {
				i = ~i;
				if (i != 0) {
					--i;
				}
			}
			
			for (int j = i; (j < prevData.Length && mapping.SrcEnd > prevData[j].Dest); ++j) {
				IntRangeMapping m;
				int s = System.Math.Max(prevData[j].Dest, mapping.Src);
				
				m.Length = System.Math.Min(prevData[j].DestEnd, mapping.SrcEnd) - s;
				m.Src    = s - prevData[j].Dest + prevData[j].Src;
				m.Dest   = s - mapping.Src     + mapping.Dest;
				
				if (m.Length >= 0) {
					this.list.Add(m);
				}
			}
			this.isSorted = false;
		}
		
		/// <summary>
		/// 対応を確定させます。
		/// </summary>
		public void Finish() {
			if (list.Count != 0) {
				IntRangeMapping r = list[0];
				if (r.Src != 0 || r.Dest != 0) {
					// A zero-length anchor at 0 gives DestToSrc an entry to fall back on for small
					// values.
					list.Insert(0, new IntRangeMapping(0,0,0));
				}
			}
		}
		
		/// <summary>
		/// 対応の要素を Dest によってソートし、連続しているものがあったら結合します。
		/// </summary>
		public void SortByDest() {
			if (!this.isSorted) {
				if (list.Count != 0) {
					// 並び替えを行う
					list.Sort(IntRangeMapping.CompByDest.Instance);
					
					// 連続しているものを探して、前のデータと結合する
					int j = 0;
					IntRangeMapping r0 = list[0];
					
					for (int i=1; i<list.Count; ++i) {
						IntRangeMapping r1 = list[i];
						
						// Merges pieces that are contiguous on both sides; for example, (0→0, 5)
						// and (5→5, 3) become (0→0, 8).
						if (r0.Src + r0.Length == r1.Src && r0.Dest + r0.Length == r1.Dest) {
							r0.Length += r1.Length;
						}
						else {
							list[j] = r0;
							++j;
							r0 = r1;
						}
					}
					
					list[j] = r0;
					++j;
					
					list.RemoveRange(j, list.Count-j);
				}
				
				this.isSorted = true;
			}
		}
		
		/// <summary>
		/// 対応リストによって Dest から Src に変換します。
		/// </summary>
		public static int DestToSrc(IntRangeMapping[] mappingList, int dest) {
			if (mappingList.Length == 0) {
				return dest;
			}
			
			IntRangeMapping key;
			
			key.Dest   = dest;
			key.Src    = 0;
			key.Length = 0;
			
			int i = System.Array.BinarySearch(mappingList, key, new IntRangeMapping.CompByDest());
			
			if (i < 0) {
				// When the key is missing, the entry before it is used, and a dest past that
				// entry's end clamps to its SrcEnd. For example, (20→102, 3) maps 104 to 22 and
				// 110 to 23.
				i = ~i-1;
			}
			
			IntRangeMapping d = mappingList[i];
			return (d.Src + System.Math.Min(dest - d.Dest, d.Length));
		}
		
		/// <summary>
		/// 対応リストによって Src から Dest に変換します。
		/// </summary>
		public static int SrcToDest(IntRangeMapping[] mappingList, int src) {
			if (mappingList.Length == 0) {
				return src;
			}
			
			IntRangeMapping k = mappingList[0];
			
			for (int i=1; i<mappingList.Length; ++i) {
				// Picks the entry with the greatest Src not above src and extends it without
				// clamping.
				if (mappingList[i].Src <= src && mappingList[i].Src > k.Src) {
					k = mappingList[i];
				}
			}
			
			return src - k.Src + k.Dest;
		}
		
		/// <summary>
		/// 対応の入ったリストを .NET コード用の配列データにして返します。
		/// </summary>
		public IntRangeMapping[] MappingData {
			get {
				this.Finish();
				this.SortByDest();
				return list.ToArray();
			}
		}
		
		
		private IntRangeMapping[]			prevData;
		private List<IntRangeMapping>		list		= new List<IntRangeMapping>();
		private bool						isSorted	= true;
	}
}

/*
 * Holds a fixed array of items, each a position pos and a count sameCount whose sum diffPos is the
 * new text's difference position. The array has one slot beyond Count, and the indexer can reach
 * that slot too.
 */
using System.Xml.Serialization;

namespace RekisaLib.TextLayout {
	public class DiffData_Single {
		public ItemType[] items;

		public DiffData_Single(int count) {
			this.items = new ItemType[count + 1];
		}

		public int Count {
			get {
				return items.Length - 1;
			}
		}

		public ItemType this[int n] {
			get {
				return items[n];
			}
		}

		[XmlType("DiffData_Single_ItemType")]
		public struct ItemType {
			/// <summary>
			/// 差分位置。
			/// </summary>
			public int pos;

			/// <summary>
			/// 任意の文字列の場合、この値はキャッシュ不可だが、出力時に行単位で区切られる文字列の場合は、この値をキャッシュすることが可能。
			/// </summary>
			public int sameCount;

			public ItemType(int pos, int sameCount) {
				this.pos = pos;
				this.sameCount = sameCount;
			}

            /// <summary>
            /// 新テキストの差分位置を返します。
            /// </summary>
            public int diffPos {
				get {
					return pos + sameCount;
				}
			}
		}
	}
}

/*
 * Adapts a three-way comparison delegate to IComparer<T> by forwarding every Compare call to it.
 */
namespace QuaveZa {
	using System.Collections.Generic;

	public class Comparer_ByDelegate<T> : IComparer<T> {
		private FunctionT<T, T, int> comp;

		public Comparer_ByDelegate(FunctionT<T, T, int> comp) {
			this.comp = comp;
		}
		public int Compare(T x, T y) {
			return comp(x, y);
		}
	}
}

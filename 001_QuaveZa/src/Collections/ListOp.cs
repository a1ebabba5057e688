using System.Collections.Generic;

namespace QuaveZa.Collections
{
	/// <summary>
	/// リストに対する操作を公開する。
	/// </summary>
	public static class ListOp
	{
		/// <summary>
		/// 指定されたリストに対する<see cref="QuaveZa.Collections.ListOp`1"/>を生成する。
		/// </summary>
		public static ListOp<T> Of<T>(IEnumerable<T> list)
		{
			// Wraps the sequence without enumerating it.
			return new ListOp<T>(list);
		}
	}
}

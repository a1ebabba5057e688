namespace QuaveZa.Forms.Chart
{
	/// <summary>
	/// 表示領域内へ表示領域を拡大・縮小する方法を指定します。
	/// </summary>
	public enum ExpandMode
	{
		/// <summary>
		/// 表示倍率は変更ない。
		/// </summary>
		FixLength,
		/// <summary>
		/// 常に始点に合わせて拡大縮小を試みます。
		/// </summary>
		FixBegin,
		/// <summary>
		/// 常に終点に合わせて拡大縮小を試みます。
		/// </summary>
		FixEnd,
		/// <summary>
		/// The view range stays as it is, so the scale follows the control's size.
		/// </summary>
		Free
	};
}

using System;
namespace QuaveZa.Forms.Chart
{
	/// <summary>
	/// スクロールするEditControlなどで利用できるよう、
	/// 表示できる領域が存在するオブジェクトが従うインターフェイスです。
	/// </summary>
	public interface IViewSource
	{
		/// <summary>
		/// 表示できる領域が変更された時に呼び出されます。
		/// </summary>
		event EventHandler BoundsChanged;

		/// <summary>
		/// 表示できる領域。
		/// </summary>
		System.Drawing.RectangleF Bounds { get; }

	}

}

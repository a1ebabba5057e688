using System.Windows.Forms;

namespace QuaveZa.Forms
{
	/// <summary>
	/// フォーカス時の動きを定義するインタフェースです。
	/// </summary>
	public interface IFocusClient
	{
		/// <summary>
		/// フォーカスを初期状態に戻す関数です。
		/// </summary>
		void InitFocus();
	}
}
